/*
 * Shows a level's scripted dialog in a panel while game time is paused. MainStart reads the dialog
 * key and speaker list and opens the first line; Next moves on only while the panel is current.
 * Line n uses the key DialogKey + n and speaker n - 1. Every exit path goes through HidePanel,
 * which restores Time.timeScale to 1.
 */
using System;
using UnityEngine;


namespace game
{
    public class CDialog : MonoBehaviour
    {
        [SerializeField]
        private Panel _dialogPanel;

        private ActiveReplicaController _replicaController;
        private string _stringsKey;
        private int _currentString;
        AudioSource audioSource;
        [SerializeField]
        AudioClip _writeClip;
        private LevelDialog _dialogInfo;

        private void Awake()
        {
            _replicaController = _dialogPanel.GetComponent<ActiveReplicaController>();

        }

        public void MainStart(LevelDialog levelDialog)
        {
            // Time is paused before validation; every early return below calls HidePanel, which
            // sets the time scale back to 1.
            Time.timeScale = 0;
            _dialogInfo = levelDialog;
            if (_dialogInfo == null)
            {
                HidePanel();
                return;
            }
            // The AudioSource is added once and reused by later dialogs.
            if (audioSource == null)
                audioSource = gameObject.AddComponent<AudioSource>();
            _stringsKey = _dialogInfo.DialogKey;
            if (!TextReplaceController.IsInstance || _stringsKey == "" || _dialogInfo.DialogSpeakers.Count <= 0)
            {
                HidePanel();
                return;
            }
            _dialogPanel.Open();
            _currentString = 0;
            _replicaController.SetFirstSide(true);

            ShowNextString();
        }

        public void Next()
        {
            if (_dialogPanel.IsCurrent)
            {
                ShowNextString();
            }
        }

        private void ShowNextString()
        {
            if (_writeClip)
                SoundManager.StartSound(this, audioSource, _writeClip, 0f);
            // Line numbers start at 1. Example: the key "intro" with two speakers shows "intro1"
            // for speaker 0 and "intro2" for speaker 1, and the third call closes the panel.
            _currentString++;

            string key = _stringsKey + _currentString;

            // A key with no translation comes back unchanged, which marks the end of the dialog;
            // so does a line past the last speaker.
            string text = key;
            if (TextReplaceController.IsInstance)
                text = TextReplaceController.GetTextByKey(key);
            if (text == key || _currentString > _dialogInfo.DialogSpeakers.Count)
            {
                HidePanel();
                return;
            }

            // _currentString is at most DialogSpeakers.Count here, so the index is in range.
            _replicaController.SetReplica(text, _dialogInfo.DialogSpeakers[_currentString - 1]);
        }

        public void HidePanel()
        {
            StopAllCoroutines();
            _dialogPanel.Close();
            Time.timeScale = 1;
        }

        public bool IsActive
        {
            get
            {
                return _dialogPanel.IsCurrent;
            }
        }




    }
}
