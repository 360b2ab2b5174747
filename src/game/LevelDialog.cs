/*
 * Asset that pairs a dialog text key with the list of speakers who take part in it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "Level_", menuName = "LevelDialog")]
    public class LevelDialog : ScriptableObject
    {
        public List<Speaker> DialogSpeakers;
        public string DialogKey;
    }
}
