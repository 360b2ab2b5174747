/*
 * Asset pairing a music clip with its title text key and a file name.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "MusicTrackItem", menuName = "MusicTrackItem", order = 57)]
    public class MusicTrackItem : ScriptableObject
    {
        [SerializeField]
        public AudioClip MusicTrack;
        [SerializeField]
        public string TitleKey;
        [SerializeField]
        public string Filename;
    }
}
