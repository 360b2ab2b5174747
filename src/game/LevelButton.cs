/*
 * Base class for map level buttons. On wake it reads its level id from the digits in its object
 * name, looks up the saved medal, labels itself and shows that many medal icons. SetSettingButton
 * later decides interactability, the owl marker and the sprite, while subclasses supply the button
 * type and the sprite set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public abstract class LevelButton : MonoBehaviour
    {
        [SerializeField] protected Button _button;
        [SerializeField] Image _buttonImage;
        [SerializeField] GameObject[] _medals;
        [SerializeField] protected LevelButtonType _typeButton;
        [SerializeField] protected Image _owlImage;
        protected int _id;
        protected int _medalType;
        RectTransform _reactTransform;
        [SerializeField] Text _levelNumber;

        public int LevelID => _id;
        public LevelButtonType TypeButton => _typeButton;

        private void Awake()
        {
            _button = GetComponent<Button>();
            _buttonImage = GetComponent<Image>();
            _reactTransform = GetComponent<RectTransform>();
            SetType();
            // All digits in the name are joined, so "Level_1012" gives 1012. The name must contain
            // at least one digit for int.Parse to succeed.
            _id = int.Parse(string.Join("", name.Where(c => char.IsDigit(c))));
            _medalType = ProfileProperty.GetLevelMedal(_id);
            _owlImage = transform.Find("OwlOnLVL")?.GetComponent<Image>();
            _levelNumber = transform.Find("LevelNumber")?.GetComponent<Text>();
            if (_levelNumber)
                _levelNumber.text = $"{_id % 1000}";

            SetMedals();
        }

        private void Reset()
        {
            _owlImage = transform.Find("OwlOnLVL")?.GetComponent<Image>();
        }

        public void InvokeLevelButton() => _button.onClick.Invoke();

        public void SetSettingButton(bool isCheat, MapLevelData levelData, Dictionary<LevelButtonType, LevelButton> lastLevel)
        {
            // A level that passes AllPreviousDone gets medal type -1 and is recorded as the latest
            // button of its type. A later call for the same type replaces that entry.
            if (levelData.AllPreviousDone(_id))
            {
                _medalType = -1;
                lastLevel[_typeButton] = this;
            }

            // Medal type 0 disables the button unless cheats are on, while -1 and earned medals
            // stay clickable.
            _button.interactable = isCheat || _medalType != 0;
            if (_owlImage)
            {
                (_owlImage.transform.Find("Image")?.GetComponent<Image>()).enabled =
                    ProfileProperty.GetOwlLevel(_id) != 0;
            }

            SetSprite();
        }
        protected void SetMedals()
        {
            for (var i = 0; i < _medals.Length; i++)
            {
                // With medal type 2, the first two medal objects show; 0 or -1 hides them all.
                _medals[i].SetActive(i < _medalType);
            }
        }

        protected void SetImage(Sprite image)
        {
            _buttonImage.sprite = image;
            _buttonImage.SetNativeSize();

            var myPos = _reactTransform.localPosition;
            var deltaNotTrimmed = image.pivot;
            deltaNotTrimmed.x = image.rect.width;
            deltaNotTrimmed.y = image.rect.height;
            _reactTransform.localPosition = deltaNotTrimmed;
            _reactTransform.localPosition = myPos;
        }

        protected abstract void SetType();
        public abstract void SetSprite();
    }
}
