/*
 * Steps through CharactersData as a one-at-a-time gallery. Next and Previous move an index that is
 * clamped to the list bounds, and each move redraws the sprite, the localized "name - description"
 * text and a position counter. Awake draws the first entry, so the list must be non-empty before
 * the object wakes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CharactersPanel : MonoBehaviour
    {
        public List<CharacterItem> CharactersData;
        public Image CharacterImage;
        public Text CharacterDescription;
        public Text NavigationCounter;
        int _currentCharacterIndex = 0;
        TextReplaceController _textReplaceController;

        public void NextCharacter()
        {
            // Stops at the last entry instead of wrapping, so with 4 items the index never passes
            // 3.
            if (_currentCharacterIndex >= CharactersData.Count - 1)
            {
                return;
            }

            _currentCharacterIndex++;
            SetCharacter();
        }

        public void PreviousCharacter()
        {
            if (_currentCharacterIndex <= 0)
            {
                return;
            }

            _currentCharacterIndex--;
            SetCharacter();
        }

        void Awake()
        {
            SetCharacter();
        }

        void SetCharacter()
        {
            var character = CharactersData[_currentCharacterIndex];
            var description = TextReplaceController.GetTextByKey(character.DescriptionKey);
            var characterName = TextReplaceController.GetTextByKey(character.NameKey);
            CharacterImage.sprite = character.CharacterImage;
            CharacterDescription.text = characterName + " - " + description;
            SetNavigationCounter();
        }

        void SetNavigationCounter()
        {
            // Shows a one-based position, so index 0 of 4 reads "1/4".
            NavigationCounter.text = string.Format("{0}/{1}", _currentCharacterIndex + 1, CharactersData.Count);
        }
    }
}
