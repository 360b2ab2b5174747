/*
 * Reads game configuration from streaming assets and stores player files in a per-user folder.
 * Init must run first: it builds every path, creates the save folder, and parses the config and
 * logo XML that later calls reuse. Saved files are XML-serialized, prefixed with an MD5 hash and
 * handed to CryptoModules; loading goes through CryptoModules.LoadFileAndCheckHash. Phrases come
 * from the dictionary named in the config, with a fallback to one named by a default config in
 * Resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "XmlConfigHandler", menuName = "Configs/XmlConfigHandler")]
    public class XmlConfigHandler : ConfigHandler
    {
        private const string ConfigFilename = "Config.xml";
        private const string StringsDirectory = "Strings";
        private const string DefaultConfigName = "DefaultConfig";
        /// <summary>
        /// Starts with a slash because it is appended straight onto the streaming assets path.
        /// </summary>
        private const string Logo = "/Logos/Logos.xml";

        private XmlDocument _xmlDocument = new XmlDocument();

        private string _logoPath;
        private string _configPath;
        private string _fullPath;
        private string _configText;
        private XElement _xmlElement;

        /// <summary>
        /// Profiles live in a per-user folder: AppData on Windows, Library/Application Support on
        /// macOS, persistent data on Android and other platforms.
        /// </summary>
        public override void Init()
        {
            _configPath = Application.streamingAssetsPath + string.Format("/{0}/{1}", StringsDirectory, ConfigFilename);
            _logoPath = Application.streamingAssetsPath + Logo;

            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                _fullPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            }
            else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                _fullPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                _fullPath = Path.Combine(_fullPath, "Library");
                _fullPath = Path.Combine(_fullPath, "Application Support");
            }
            else
            {
                // Android and every other platform: the engine's persistent data folder.
                _fullPath = Application.persistentDataPath;
            }

            // Three more folders follow: a fixed folder name, then the company and product names
            // from player settings.
            _fullPath = Path.Combine(_fullPath, "DalvetraEntertainment");
            _fullPath = Path.Combine(_fullPath, Application.companyName);
            _fullPath = Path.Combine(_fullPath, Application.productName);

            Directory.CreateDirectory(_fullPath);

            // Both files are read here without an existence check, so a missing one throws out of
            // Init.
            _configText = File.ReadAllText(_configPath);
            _xmlElement = XElement.Parse(_configText);
            string logoText = File.ReadAllText(_logoPath);
            // Without a resolver, external references in the logo XML, such as a DTD, are not
            // fetched.
            _xmlDocument.XmlResolver = null;
            _xmlDocument.LoadXml(logoText);

        }

        private string GetPathToFile(string fileName)
        {
            return Path.Combine(_fullPath, fileName + ".xml");
        }

        public override void DeleteFile(string fileName)
        {
            File.Delete(GetPathToFile(fileName));
        }

        public override IEnumerable<LogoSetting> LoadLogoSettingsFromXMl()
        {
            List<LogoSetting> settingList = new List<LogoSetting>();
            // A struct, so each Add stores a copy and reusing one variable does not alias entries.
            LogoSetting newSetting = new LogoSetting();

            if (!File.Exists(_logoPath))
            {
                // Null rather than an empty list when the file is gone, so callers must handle
                // both.
                return null;
            }

            // Only direct children of the root are visited; comments and other non-element nodes
            // fail CheckLogoFields by name or by having no attributes.
            foreach (XmlNode phrase in _xmlDocument.DocumentElement)
            {
                if (CheckLogoValues(phrase))
                {
                    // Attributes are read by position: image path relative to streaming assets,
                    // integer time (non-numeric throws), then a skip flag that is true only for a
                    // lowercase leading 't', so "true" gives true and "True" false.
                    newSetting._sprite =  CommonIncludes.LoadNewSprite(Application.streamingAssetsPath + "/" + phrase.Attributes[0].Value);
                    newSetting._time = int.Parse(phrase.Attributes[1].Value);
                    newSetting._isSkippable = phrase.Attributes[2].Value[0] == 't';
                    settingList.Add(newSetting);
                }
            }
            return settingList;
        }

        private bool CheckLogoValues(XmlNode phrase)
        {

            // Logos whose image is missing are dropped; the field check runs first, so
            // Attributes[0] is read only once it exists.
            return (CheckLogoFields(phrase) && File.Exists(Application.streamingAssetsPath + "/" + phrase.Attributes[0].Value));
        }

        private bool CheckLogoFields(XmlNode phrase)
        {
            return (phrase.Name == "Logo" && phrase.Attributes != null && phrase.Attributes.Count >= 3);
        }

        public override READ_PROFILE_RESULT CheckProfile(string fileName)
        {
            READ_PROFILE_RESULT errorType = READ_PROFILE_RESULT.READ_SUCCESS;
            // Runs the full load and hash check only for its status; the returned bytes are
            // discarded.
            CryptoModules.LoadFileAndCheckHash(GetPathToFile(fileName), out errorType);
            return errorType;
        }

        public override void SaveToFile<T>(string fileName, T fileToSave) 
        {
            string filePath = GetPathToFile(fileName);
            // Serializes in memory first so the hash covers exactly the bytes written after it.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            MemoryStream streamCode = new MemoryStream();
            serializer.Serialize(streamCode, fileToSave);
            byte[] code = streamCode.ToArray();

            var md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(code);

            Debug.Log("saveFile: " + filePath);
            // Deleting first matters: File.OpenWrite does not truncate, so a shorter new file
            // would keep the old file's tail.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            FileStream stream = File.OpenWrite(filePath);
            stream.Write(hash, 0, hash.Length);
            stream.Write(code, 0, code.Length);
            stream.Close();

            CryptoModules.BlockEncodeFile(filePath);
        }

        public override T LoadFromFile<T>(string fileName, out READ_PROFILE_RESULT errortype) 
        {
            string filePath = GetPathToFile(fileName);
            if (!File.Exists(filePath))
            {
                errortype = READ_PROFILE_RESULT.FILE_NOT_FOUND;
                return default(T);
            }

            // Null means the check failed and errortype keeps what it set; otherwise the status is
            // forced to READ_SUCCESS.
            byte[] code = CryptoModules.LoadFileAndCheckHash(filePath, out errortype);
            if (code == null)
                return default(T);
            MemoryStream streamCode = new MemoryStream(code);
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            errortype = READ_PROFILE_RESULT.READ_SUCCESS;
            return (T)serializer.Deserialize(streamCode);
        }

        IEnumerable<(XAttribute tag, XAttribute text)> GetDictionaryElements(string xmlText)
        {
            // Reads only phrase elements inside group elements directly under the root and drops
            // phrases missing tag or text; <group><phrase tag="ok" text="OK"/></group> yields one
            // pair. Filtering runs lazily on enumeration.
            return XElement.Parse(xmlText).
                Elements("group").
                Elements("phrase").
                Select(x =>
                (
                     tag: x.Attribute("tag"),
                     text: x.Attribute("text")
                )
                ).
                Where(x => x.tag != null && x.text != null);
        }

        IEnumerable<(XAttribute tag, XAttribute text)> TryLoadDictionaryElements()
        {

            if (!File.Exists(_configPath))
            {
                return null;
            }

            string fileName = GetDictionaryName(_configText);

            string path = Application.streamingAssetsPath + string.Format("/{0}/{1}", StringsDirectory, fileName);

            if (!File.Exists(path))
            {
                return null;
            }

            string xmlText = File.ReadAllText(path);
            return GetDictionaryElements(xmlText);
        }

        public override IEnumerable<(XAttribute Key, XAttribute Value)> LoadDictionaryElements()
        {
            // A null from either missing file switches to the built-in default dictionary.
            return TryLoadDictionaryElements() ?? GetDictionaryElements(LoadDefaultInstruction(DefaultConfigName));
        }

        public string LoadDefaultInstruction(string DefaultConfigName)
        {
            // Logs an error on every call; the default config's Dictionary entry names a second
            // Resources text asset, whose text is returned.
            Debug.LogError("TextReplaceController::LoadInstruction - Critical Error. Failed to load translation file! Fallback to default config.");
            var defaultConfigText = Resources.Load<TextAsset>(DefaultConfigName);
            return Resources.Load<TextAsset>(GetDictionaryName(defaultConfigText.text)).text;
        }

        public override bool CopyrightNeedToEnable()
        {
            // Returns false when the config file is gone, even though the copy parsed in Init is
            // still held.
            if (!File.Exists(_configPath))
            {
                return false;
            }

            // Any PellaRaCopyright element with Enabled="true", in any letter case, turns it on;
            // one lacking Enabled throws.
            return _xmlElement.Elements("PellaRaCopyright").Any(x => x.Attribute("Enabled").Value.ToLower() == "true");
        }

        public string GetDictionaryName(string configText)
        {
            // Takes the Name of the first Dictionary element under the root; throws when there is
            // none or it lacks Name.
            return XElement.Parse(configText).Elements("Dictionary").Select(x => x.Attribute("Name").Value).First();
        }
    }
}
