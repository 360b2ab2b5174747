/*
 * Creates one tutorial arrow per config beside this object and shows them once the level 5 medal
 * is earned while the madjong1322 flag is still 0, then removes the tutorial object after five
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System;
using Object = UnityEngine.Object;


namespace game
{
    public class TutorCostil : CTutorialHint
    {
        [SerializeField]
        private GameObject _tutor;

        protected override void Start ()
        {
            ActivateArowCount = TutorialArrowConfigs.Length;
            TutorialArrows = new CTutorialArrow[ActivateArowCount];
            for(int i = 0; i < ActivateArowCount; i++)
            {
                TutorialArrows[i] = Object.Instantiate(TutorialArrowPrefrab);
                TutorialArrows[i].transform.SetParent(transform.parent);
                TutorialArrows[i].InitializeByParent(this, TutorialArrowConfigs[i]);
            }

            if (ProfileProperty.GetLevelMedal(5) > 0 && ProfileProperty.GetAchiment("madjong1322") == 0)
            {
                // Setting the flag first means later starts take the else branch and remove the
                // tutorial at once.
                ProfileProperty.SetAchiment("madjong1322", 1);
                foreach (var arror in TutorialArrows)
                {
                    arror.Show();
                }

                StartCoroutine(DestroyTutor());
            }
            else
            {
                Destroy(_tutor);
            }
        }

        IEnumerator DestroyTutor()
        {
            // This counts scaled time, so while Time.timeScale is 0 the five seconds do not pass.
            yield return new WaitForSeconds(5);
            Destroy(this._tutor);
        }
    }
}
