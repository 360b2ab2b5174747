/*
 * Asset listing the audio clips for the main menu, level settings, collection levels, button
 * clicks and working objects. GetAudioClipBy picks the level clip by number range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    [CreateAssetMenu(fileName = "SoundManagerConfig",menuName = "SoundManager Config", order = 53)]
    public class SoundManagerConfig : ScriptableObject {
        public AudioClip MainMenu;
        //levels
        public List<AudioClip> SettingSounds;
        public List<AudioClip> SettingSoundsCollection;
        
        public AudioClip ButtonClickClip;
        public AudioClip ButtonPointerEnter;
        
        public AudioClip StartWorkingObject;
        public AudioClip EndCookingFood;
        
        public AudioClip GetAudioClipBy(int levelIndex)
        {
            // Below 100 the level number indexes SettingSounds directly; from 100 to 999 every
            // level uses entry 1.
            if (levelIndex < 100)
                return SettingSounds[levelIndex];
            if (levelIndex < 1000)
                return SettingSounds[1];
            // From 1000 on the number is offset into the collection list: level 1003 uses
            // SettingSoundsCollection[3].
            return SettingSoundsCollection[levelIndex-1000];
        }
    }
}
