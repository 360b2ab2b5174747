/*
 * Asset holding a character's image and the text keys for its name and description.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "CharacterItem", menuName = "CharacterItem", order = 59)]
    public class CharacterItem : ScriptableObject
    {
        public Sprite CharacterImage;

        public string NameKey;
        public string DescriptionKey;
    }
}
