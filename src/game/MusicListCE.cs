/*
 * Builds a music player list from MusicTracks. Each entry gets an instantiated row whose play
 * toggle maps to its clip and whose button copies the track's mp3 out of StreamingAssets. Playback
 * borrows the AudioSource named "SoundManager" and pauses scene music while a track plays, and
 * Update advances to the next track when one finishes. The toggles share a ToggleGroup, so turning
 * toggles on and off drives play and stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MusicListCe : MonoBehaviour
    {
        public List<MusicTrackItem> MusicTracks;
        public GameObject MusicTrackPrefab;
        public MessagePanel MessagePanel;

        /// <summary>
        /// Holds one entry per generated row, mapping its play toggle to the clip it plays.
        /// </summary>
        private readonly Dictionary<Toggle, AudioClip> _playTogglesToTrackDict = new Dictionary<Toggle, AudioClip>();

        private AudioSource _audioSource;
        /// <summary>
        /// True from the moment a track starts until its toggle stops it. Update uses it to tell a
        /// finished track apart from a deliberate stop.
        /// </summary>
        bool _isAudioUnpaused;
        string _musicSourceDirectory;
        bool isGamePaused;

        public void UploadTrack(MusicTrackItem track)
        {
            Directory.CreateDirectory(GameController.AudioSavePath);
            var filePath = Path.Combine(_musicSourceDirectory, track.Filename + ".mp3");
            var saveFilePath = Path.Combine(GameController.AudioSavePath, Application.productName + " " + Path.GetFileName(filePath));
            // Copies only when no saved copy exists and the source file is present. For example,
            // Filename "Theme" becomes "<product name> Theme.mp3" in AudioSavePath. The
            // confirmation message is shown either way.
            if (!File.Exists(saveFilePath) && File.Exists(filePath))
            {
                File.Copy(filePath, saveFilePath);
            }

            var message = TextReplaceController.GetTextWithParameter("file_saved_to_folder", GameController.AudioSavePath);
            MessagePanel.ShowMessage(message);
        }

        private void Awake()
        {
            // Set before the rows are built so that every upload button has a source directory.
            _musicSourceDirectory = Path.Combine(Application.streamingAssetsPath, "Music");
            GenerateMusicList();
        }

        private void Start()
        {
            // First throws when no AudioSource is named "SoundManager".
            _audioSource = FindObjectsOfType<AudioSource>().Where(obj => obj.name == "SoundManager").First();
            Debug.Log(_audioSource.name);
        }
        private void GenerateMusicList()
        {
            MusicTracks.ForEach(track =>
            {
                var currentTrackButton = Instantiate(MusicTrackPrefab, transform);
                currentTrackButton.GetComponentInChildren<Text>().text = track.Filename;
                var playToggle = currentTrackButton.GetComponentInChildren<Toggle>();
                _playTogglesToTrackDict[playToggle] = track.MusicTrack;
                playToggle.onValueChanged.AddListener((isOn) =>
                {
                    if (isOn)
                    {
                        OnPlayTogglePressed(playToggle);
                    }
                    else
                    {
                        OnPauseTogglePressed(playToggle);
                    }
                });
                // Sharing the group means that turning one toggle on turns the others off, which
                // runs their off handlers.
                playToggle.group = GetComponent<ToggleGroup>();

                currentTrackButton.GetComponentInChildren<Button>().onClick.AddListener(() => UploadTrack(track));
            });
        }

        void OnPlayTogglePressed(Toggle toggle)
        {
            SoundManager.PauseSceneMusic();
            _audioSource.clip = _playTogglesToTrackDict[toggle];
            _audioSource.Play();
            _isAudioUnpaused = true;
        }

        void OnPauseTogglePressed(Toggle toggle)
        {
            //Take the respective audio clip to check if it is the same as the one playing so we can stop it.
            var audioClipToStop = _playTogglesToTrackDict[toggle];
            //Compare if the audio clip is the same as the one playing, if so stop it.
            if (_audioSource.clip == audioClipToStop)
            {
                _audioSource.Stop();
                _isAudioUnpaused = false;
            }
        }

        void OnDisable()
        {
            // Turning every toggle off stops the current track through the off handler before
            // scene music resumes.
            foreach (var toggle in _playTogglesToTrackDict.Keys)
            {
                toggle.isOn = false;
            }

            SoundManager.ContinueSceneMusic();
        }

        void OnDestroy()
        {
            SoundManager.StartSceneMusic();
        }

        private void Update()
        {
            // Skipped while the app is paused or unfocused, so audio that halts then is not taken
            // as a finished track.
            if (!_audioSource.isPlaying && !isGamePaused && _isAudioUnpaused)
            {
                PlayNextTrack();
            }
        }

        void PlayNextTrack()
        {
            var currentTrack = _audioSource.clip;
            KeyValuePair<Toggle, AudioClip> currentToggle =
                _playTogglesToTrackDict.FirstOrDefault(x => x.Value == currentTrack);
            // Turning the current toggle off stops it and clears the playing flag before the next
            // track starts.
            currentToggle.Key.isOn = false;

            // Advances and wraps around. With 3 tracks, the last one (index 2) gives 3, which
            // resets to 0, and a clip not in the list gives -1 + 1 = 0.
            var index = MusicTracks.FindIndex(trackItem => trackItem.MusicTrack == currentTrack) + 1;
            if (index >= MusicTracks.Count)
            {
                index = 0;
            }

            var nextTrack = MusicTracks[index].MusicTrack;
            KeyValuePair<Toggle, AudioClip> nextToggle =
                _playTogglesToTrackDict.FirstOrDefault(x => x.Value == nextTrack);
            // Switching the next toggle on starts its track through OnPlayTogglePressed.
            nextToggle.Key.isOn = true;
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            isGamePaused = !hasFocus;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            isGamePaused = pauseStatus;
        }
    }
}
