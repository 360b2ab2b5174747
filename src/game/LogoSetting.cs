/*
 * Holds one startup logo's image, display time and skippability; the XML constructor sets all
 * three to defaults.
 */
using UnityEngine;


namespace game
{
    public struct LogoSetting
    {
        public Sprite _sprite;
        public bool _isSkippable;
        public int _time;

        public LogoSetting(System.Xml.XmlAttributeCollection attributeCollection)
        {
            _sprite = null;
            _isSkippable = false;
            _time = 0;
        }
    }
}
