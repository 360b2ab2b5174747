/*
 * Places a tutorial arrow over a target and removes it after a set number of "stops". The target
 * comes from a config: a button given directly, a button found by name under the level controller,
 * or an interactive object. Each button click, and each state change of the interactive object,
 * counts as one stop. When the count reaches zero, the arrow tells its parent hint and deactivates
 * itself. Once shown, it is drawn only while its target is active, bobs up and down on unscaled
 * time, and keeps following an interactive object every frame.
 */
using Interactable;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CTutorialArrow : MonoBehaviour
    {
        Button tipButton;
        string tipObjectName;
        /// <summary>
        /// The object the arrow is placed on and whose active state controls visibility.
        /// </summary>
        GameObject tipObject;
        InteractableObject universalObject;
        bool isUniversalObject;

        bool isShow;

        int stopCount = 1; // Убивает стрелку, если 0
        
        CTutorialHint parent;

        Image self;

        float time;

        Transform arrowTransform;

        /// <summary>
        /// State index last seen on the interactive object; a change counts as one stop.
        /// </summary>
        int lastUOStage;
        
        public void InitializeByParent(CTutorialHint _parent, TutorialArrowConfig config)
        {
            tipButton = config.tipButton;
            tipObjectName = config.tipObjectName;
            universalObject = config.universalObject;
            stopCount = config.stopCount;
                
            self = gameObject.GetComponentInChildren<Image>();
            self.enabled = false;

            parent = _parent;

            if (tipButton)
                tipObject = tipButton.gameObject;
            else if(tipObjectName != "")
            {
                // Searches inactive buttons too; the loop does not break, so with duplicate names
                // the last match wins.
                var buttons = CLevelController.Instance.transform.GetComponentsInChildren<Button>(true);
                foreach (var button in buttons)
                {
                    if(button.name == tipObjectName)
                        tipButton = button;
                }
                if (tipButton)
                {
                    tipObject = tipButton.gameObject;
                }
            }

            if (tipButton)
            {
                // Each click of the target button counts as one stop.
                tipButton.onClick.AddListener(DecreaseStopCount);
            }


            if (universalObject)
            {
                // Points at the child "main_image" when present so the arrow sits on the visible
                // picture.
                var mi = universalObject.transform.Find("main_image");
                if (mi)
                {
                    tipObject = mi.gameObject;
                }
                else
                {
                    tipObject = universalObject.gameObject;
                }

                if (universalObject?.stateController)
                {
                    lastUOStage = universalObject.stateController.currentStateIndex;
                }
                else
                {
                   // Without a state controller, stage changes cannot be tracked, so the arrow is
                   // treated as having no target.
                   tipObject = null;
                }
                


                isUniversalObject = true;
            }

            // No resolvable target: the count is forced below zero, so the arrow reports to its
            // parent and deactivates at once.
            if (!tipObject)
            {
                stopCount = 0;
                DecreaseStopCount();
                return;
            }
            
            SetTransform();

            isShow = false;

            // A config that starts at zero or below still notifies the parent, but the arrow stays
            // active.
            if(stopCount <= 0) parent.ArowDeactiv();

            if (config.isHide)
            {
                self.gameObject.SetActive(false);
            }
            // The first child is the part that bobs; the root keeps the placement.
            arrowTransform = transform.GetChild(0);

        }

        public void Show()
        {
            isShow = true;

            // Rotation depends on world position; the y test runs second, so above 4.5 it
            // overrides the 45° turn with 120°, and otherwise the current rotation is kept.
            if (transform.position.x > 0)
            {
                transform.localRotation = Quaternion.Euler(0, 0, 45);
            }

            if (transform.position.y > 4.5)
            {
                transform.localRotation = Quaternion.Euler(0, 0, 120);
            }
        }

        private void SetTransform()
        {
            transform.localScale = Vector3.one;
            transform.position = tipObject.transform.position;
            // Copies the target's world position, then drops local z through the Vector2 cast so
            // the arrow sits on its parent's plane.
            transform.localPosition = (Vector2)transform.localPosition;
        }

        private void DecreaseStopCount()
        {
            stopCount--;
            if (stopCount <= 0)
            {
                parent.ArowDeactiv();
                gameObject.SetActive(false);
            }
            
            
        }

        void Update()
        {
            // Visibility is recomputed every frame, so the arrow hides while its target is
            // inactive.
            self.enabled = isShow && tipObject.activeInHierarchy;
            UpAndDown();

            // Only arrows on interactive objects track state changes and follow their target after
            // setup.
            if (!isUniversalObject) return;
            if (lastUOStage != universalObject.stateController.currentStateIndex)
            {
                lastUOStage = universalObject.stateController.currentStateIndex;
                DecreaseStopCount();
            }
                
            
            SetTransform();
        }

        public bool IsVisible()
        {
            return self.enabled;
        }
        
        private void UpAndDown()
        {
            // Unscaled time keeps the arrow moving while the game is paused; at 2 radians per
            // second, one bob lasts about 3.14 seconds and swings 25 units each way.
            time += Time.unscaledDeltaTime * 2;
            arrowTransform.localPosition = new Vector3(0, Mathf.Sin(time) * 25);
        }
    }
}
