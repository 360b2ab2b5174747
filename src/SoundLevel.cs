/*
 * Plays level start, win and loss clips on the sibling AudioSource through SoundManager, after
 * SoundManager sets all volumes at start.
 */
using UnityEngine;

public class SoundLevel : MonoBehaviour
{
    [SerializeField]
    private AudioClip _startLevelClip;
    [SerializeField] 
    private AudioClip _endLevelClip;
    [SerializeField]
    private AudioClip _endLevelSadClip;
    [SerializeField]
    private AudioSource _audioSource;
    
    private void Start()
    {
        game.SoundManager.SetAllSoundVolume();
        _audioSource = GetComponent<AudioSource>();
    }

    public void SetStartSoundLevel() {
        // Fetched here too, so this works even before Start runs.
        _audioSource = GetComponent<AudioSource>();
        game.SoundManager.StartSound(this, _audioSource, _startLevelClip);
    }

    public void SetEndCompleteLevelSound() {
        Debug.Log("WorkEndLEvel");
        _audioSource = GetComponent<AudioSource>();
        game.SoundManager.StartSound(this, _audioSource, _endLevelClip);
    }

    public void SetEndSadLevelSound() {
        
        // Unlike the other two, relies on _audioSource already being set by Start, an earlier call
        // or the Inspector.
        game.SoundManager.StartSound(this, _audioSource, _endLevelSadClip);
    }
}
