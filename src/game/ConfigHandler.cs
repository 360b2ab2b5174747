using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace game
{
    [System.Serializable]
    public abstract class ConfigHandler : ScriptableObject
    {
        public abstract void Init();
        public abstract IEnumerable<LogoSetting> LoadLogoSettingsFromXMl();

        public abstract void DeleteFile(string filename);

        public abstract READ_PROFILE_RESULT CheckProfile(string filename);

        public abstract void SaveToFile<T>(string fileName, T fileToSave);

        public abstract T LoadFromFile<T>(string fileName, out READ_PROFILE_RESULT errortype);

        public abstract bool CopyrightNeedToEnable();

        public abstract IEnumerable<(XAttribute Key, XAttribute Value)> LoadDictionaryElements();
    }
}
