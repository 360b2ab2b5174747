/*
 * Keeps one SoundManager across scenes, with two AudioSources on its object: one for looped scene
 * music and one for button sounds. The volumes are static, so the static methods work with or
 * without an instance. Initialize makes the object the instance, reads both volumes from the
 * profile, re-picks the music on each loaded scene, and starts the current scene's music.
 * StartSound plays a clip on any source at the sound volume, now or after a delay. The SetAll
 * methods sweep every AudioSource present.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Plays the scene music on the AudioSource of its own object and the game's sounds at the
    /// player's sound volume; kept across scenes.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager _instance;
        private static float _soundVolume = 1f;
        private static float _musicVolume = 1f;

        private SoundManagerConfig _config;
        private AudioSource _music;
        private AudioSource _buttons;

        public void Initialize(SoundManagerConfig config)
        {
            // A second manager destroys its own object and returns before adding sources or
            // hooking sceneLoaded, so the hook is added only by the first.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
            DontDestroyOnLoad(gameObject);
            _config = config;
            // The first source is the one the soundtrack list takes over while the music pauses.
            _buttons = gameObject.AddComponent<AudioSource>();
            _music = gameObject.AddComponent<AudioSource>();
            // Only the music loops; the other source plays one-shot button clips.
            _music.loop = true;
            _soundVolume = ProfileCommonProperty.GetSoundVolume();
            _musicVolume = ProfileCommonProperty.GetMusicVolume();
            // Every loaded scene re-picks its music. StartSceneMusic leaves an unchanged clip
            // playing.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => StartSceneMusic();
            StartSceneMusic();
        }

        private void OnDestroy()
        {
            // Only the live instance clears the static, so a destroyed duplicate does not drop it.
            if (_instance == this)
                _instance = null;
        }

        public static void StartSound(MonoBehaviour owner, AudioSource source, AudioClip clip, float delay = 0f)
        {
            if (clip == null || source == null)
                return;
            // A coroutine needs an active owner. With no owner, an inactive owner or a zero delay,
            // the clip plays at once and the delay is dropped.
            if (delay > 0f && owner != null && owner.gameObject.activeInHierarchy)
            {
                owner.StartCoroutine(PlayDelayed(source, clip, delay));
                return;
            }
            Play(source, clip);
        }

        private static IEnumerator PlayDelayed(AudioSource source, AudioClip clip, float delay)
        {
            yield return new WaitForSeconds(delay);
            // The source may be destroyed during the wait, so it is checked again before playing.
            if (source != null)
                Play(source, clip);
        }

        private static void Play(AudioSource source, AudioClip clip)
        {
            source.clip = clip;
            // The volume is set on every play, so a new sound volume reaches a source the next
            // time it plays.
            source.volume = _soundVolume;
            source.Play();
        }

        public static void StartButtonSound(AudioClip clip)
        {
            if (_instance != null)
                StartSound(_instance, _instance._buttons, clip);
        }

        public static void SetSoundVolume(float volume)
        {
            // Clamp01 keeps the value in 0..1: 1.5 becomes 1 and -0.2 becomes 0.
            _soundVolume = Mathf.Clamp01(volume);
            SetAllSoundVolume();
        }

        public static void SetMusicVolume(float volume)
        {
            _musicVolume = Mathf.Clamp01(volume);
            if (_instance != null)
                _instance._music.volume = _musicVolume;
        }

        /// <summary>
        /// Every sound source but the music takes the sound volume.
        /// </summary>
        public static void SetAllSoundVolume()
        {
            foreach (var source in FindObjectsOfType<AudioSource>())
            {
                // The music source keeps its own volume. With no instance, every source takes the
                // sound volume.
                if (_instance == null || source != _instance._music)
                    source.volume = _soundVolume;
            }
        }

        public static void SetAllSoundPause(bool isPause)
        {
            // Unlike the volume sweep, this pauses and resumes the music source too.
            foreach (var source in FindObjectsOfType<AudioSource>())
            {
                if (isPause)
                    source.Pause();
                else
                    source.UnPause();
            }
        }

        /// <summary>
        /// A level scene plays its level's music, every other scene the main menu's.
        /// </summary>
        public static void StartSceneMusic()
        {
            if (_instance == null || _instance._config == null)
                return;
            string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            // A scene whose name contains "evel", such as "Level3", plays the clip for the current
            // level number.
            AudioClip clip = scene.Contains("evel") ? _instance._config.GetAudioClipBy(GameController.CurrentLevelNumber) : _instance._config.MainMenu;
            AudioSource music = _instance._music;
            music.volume = _musicVolume;
            // The same clip already playing is left alone, so moving between scenes that share
            // music does not restart it.
            if (music.clip == clip && music.isPlaying)
                return;
            music.clip = clip;
            // A null clip stops the music instead of playing silence.
            if (clip != null)
                music.Play();
            else
                music.Stop();
        }

        public static void PauseSceneMusic()
        {
            if (_instance != null)
                _instance._music.Pause();
        }

        public static void ContinueSceneMusic()
        {
            if (_instance != null)
                _instance._music.UnPause();
        }
    }
}
