/*
 * Starts a level dialog, but first waits while time is frozen, such as when InGameMenu has set
 * timeScale to 0.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class InGameDialog : MonoBehaviour
    {
        [SerializeField]
        private LevelDialog _levelDialog;
        CDialog dialog;
        public void StartInGameDialog(CDialog _dialog)
        {
            this.dialog = _dialog;
            if (Time.timeScale == 0)
            {
                StartCoroutine(Awaite());
                return;
            }

            dialog.MainStart(_levelDialog);
        }

        IEnumerator Awaite()
        {
            // Yielding null waits one frame, which still advances while timeScale is 0, so the
            // loop rechecks every frame.
            while (Time.timeScale == 0)
            {
                yield return null;
            }

            dialog.MainStart(_levelDialog);
        }
    }
}
