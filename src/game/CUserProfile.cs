/*
 * A serializable user profile. Settings and progress are integer properties in an XML-serializable
 * string-to-int dictionary, alongside difficulty, user name and a savable flag. The default
 * constructor seeds sound, music, cursor and hint values. The copy constructor starts from those
 * defaults and carries over only the two volumes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    [System.Serializable]
    public class XmlSerializableDictionaryStringInt : XmlSerializableDictionary<string, int>
    {

    }
    [System.Serializable]
    public class CUserProfile
    {
        public XmlSerializableDictionaryStringInt propertyDictionary = new XmlSerializableDictionaryStringInt();
        public CUserProfile()
        {
            propertyDictionary.Add("sound_volume", 50);
            propertyDictionary.Add("music_volume", 50);
            propertyDictionary.Add("isSystemCursor", 0);
            propertyDictionary.Add("isShowHint", 1);

        }

        public CUserProfile(CUserProfile sample) : this()
        {
            propertyDictionary["sound_volume"] = sample.GetProperty("sound_volume");
            propertyDictionary["music_volume"] = sample.GetProperty("music_volume");
        }

        public int GetProperty(string _name)
        {
            // A missing key reads as 0, so a cleared profile reports zero for every property.
            if (!propertyDictionary.ContainsKey(_name))
            {
                return 0;
            }
            return propertyDictionary[_name];
        }

        public void SetProperty(string _name, int _value)
        {
            // Remove then Add acts as insert-or-replace, since Add alone would throw on an
            // existing key.
            propertyDictionary.Remove(_name);
            propertyDictionary.Add(_name, _value);
        }

        public DIFFICULTY_NAMES Difficulty;

        public string User_name = "player";

        public bool IsSavable =true;

        /// <summary>
        /// A shared default profile marked as not savable; every use of Empty refers to this one
        /// instance.
        /// </summary>
        public static CUserProfile Empty = new CUserProfile() { IsSavable = false };

        public void ShowValues()
        {
            foreach (var item in propertyDictionary)
            {
                Debug.Log(": " + item.Key + "   " + item.Value);
            }
        }

        public void RemoveAllProperty()
        {
            propertyDictionary.Clear();
        }
    }
}
