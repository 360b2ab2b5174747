/*
 * Debug cheat keys for a level, polled every frame. Number keys add 50 of a matching sprite
 * resource, C wipes and saves the profile, and keypad Enter completes the level. The 0 key
 * re-selects the cameras, and keypad plus or minus doubles or halves the time scale. The component
 * removes itself at Start unless gameplay cheats are on or the current level number is 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CLevelCheats : MonoBehaviour
    {
        public Sprite[] cheatsResources;
        private ResourceList addCheatRes;
        void Start()
        {
            // Destroy(this) removes only this component, not its GameObject, and the rest of Start
            // still runs because destruction takes effect after the current frame.
            if(!(GameController.IsGamePlayCheats || GameController.CurrentLevelNumber == 0))
                Destroy(this);
            addCheatRes = new ResourceList();
        }


        // Update is called once per frame
        void Update()
        {

            for (int i = 0; i < cheatsResources.Length; i++)
            {
                Sprite sprite = cheatsResources[i];
                // The key for index i is Alpha1 + i, so sprite 0 is key 1 and sprite 2 is key 3.
                if (Input.GetKeyUp((KeyCode)((int)KeyCode.Alpha1 + i)))//for (KeyCode.Alpha1)
                {
                    addCheatRes.AddResource(sprite, 50);
                }
            }
            if (!addCheatRes.IsEmpty())
            {
                ResourseLevelManager.Instance.AddResource(addCheatRes);
                // Pending amounts are pushed once and then cleared, so the same additions are not
                // sent again next frame.
                addCheatRes.RemovePositiveValues();
            }
            //for (KeyCode.C)
            if (Input.GetKeyUp(KeyCode.C))
            {
                ProfileManager.DeleteAllProperty();
                ProfileManager.SaveProfile();
            }
            if (Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                CLevelController.Instance.SetLevelComplete();
            }
            if (Input.GetKeyUp(KeyCode.Alpha0))
            {
                Camera.SetupCurrent(GameObject.Find("Main Camera").GetComponent<Camera>());
                GameObject.Find("BG Camera").GetComponent<Camera>().enabled = false;
                GameObject.Find("BG Camera").GetComponent<Camera>().enabled = true;
            }
            if (Input.GetKeyUp(KeyCode.KeypadPlus))
            {
                Time.timeScale *= 2f;
            }
            if (Input.GetKeyUp(KeyCode.KeypadMinus))
            {
                Time.timeScale /= 2f;
            }

        }

    }
}
