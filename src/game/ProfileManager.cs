/*
 * Keeps a persistent singleton that owns the current user profile and a set of string settings,
 * stored as an XML dictionary in a per-user folder. Initialize must run before the static members
 * are used. It loads the settings file, stores the handler that reads and writes profiles, and on
 * the first call makes this object survive scene loads and loads the profile named by the
 * last_player_name setting. Profile members read through Instance, except
 * CurrentProfileDifficulty, which falls back to NORMAL. Settings are written on every SetString,
 * and both stores are written on quit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Interactable;

namespace game
{
    public class ProfileManager : MonoBehaviour
    {
        static private bool isInstance = false;
        static private ProfileManager Instance;
        static private ConfigHandler configHandler;
        static private string playerPrefsName = "//common_settings";
        static private string full_path;

        CUserProfile CurrentProfile = CUserProfile.Empty;

        static public bool IsExist()
        {
            return isInstance;
        }

        public void Initialize(ConfigHandler handler)
        {
            // This runs on every call, even for a duplicate that is about to be destroyed, and
            // rereads the file from disk each time.
            InstansePlayerPrefs();

            configHandler = handler;
            if (!isInstance)
            {
                isInstance = true;
                DontDestroyOnLoad(gameObject);
                Instance = this;
                LoadProfile(GetString("last_player_name", "New Player"));
            }
            else if (Instance != this)
            {
                // A later object calling Initialize destroys itself, so one manager persists.
                Destroy(gameObject);
            }
        }

        static public XmlSerializableDictionary<string, string> playerPrefs;
        static private void InstansePlayerPrefs()
        {
            // The folder sits under local application data, then a fixed folder name, then the
            // company and product names. Directory.CreateDirectory does nothing if the folder
            // already exists.
            full_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            full_path = Path.Combine(full_path, "DalvetraEntertainment");
            full_path = Path.Combine(full_path, Application.companyName);
            full_path = Path.Combine(full_path, Application.productName);
            Directory.CreateDirectory(full_path);
            playerPrefs = null;
            XmlSerializer serializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, string>));
            // The file path is formed by appending the name to the folder path as plain text.
            if (File.Exists(full_path + playerPrefsName))
            {
                using (StreamReader stream = new StreamReader(full_path + playerPrefsName))
                {
                    playerPrefs = serializer.Deserialize(stream) as XmlSerializableDictionary<string, string>;
                }
            }
            // A missing file, or content that is not this dictionary type, leaves the settings
            // empty.
            if (playerPrefs == null)
            {
                playerPrefs = new XmlSerializableDictionary<string, string>();
            }
        }

        static public void SavePlayerPrefs()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, string>));
            using (StreamWriter stream = new StreamWriter(full_path + playerPrefsName))
            {
                serializer.Serialize(stream, playerPrefs);
            }
        }


        static public void SetString(string key, string value)
        {
            // Removing before adding replaces the value, since Add on an existing key would throw.
            // Each call writes the whole file.
            if (playerPrefs.ContainsKey(key))
            {
                playerPrefs.Remove(key);
            }
            playerPrefs.Add(key, value);

            SavePlayerPrefs();
        }

        static public string GetString(string key, string defaultValue = "")
        {
            string foundValue = defaultValue;
            // When the key is missing, TryGetValue sets the out value to null, which the check
            // below turns back into the default. A stored empty string also yields the default.
            playerPrefs.TryGetValue(key, out foundValue);
            if (foundValue != null && foundValue != "")
            {
                return foundValue;
            }
            else
            {
                return defaultValue;
            }
        }
        static public void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }
        
        static public int GetInt(string key, int defaultValue = 0)
        {
            // A stored value that is not an integer makes int.Parse throw.
            return int.Parse(GetString(key, defaultValue.ToString()));
        }

        static public bool HasKey(string key)
        {
            return playerPrefs.ContainsKey(key);
        }

        static public void DeleteKey(string key)
        {            
            // The removal changes only memory; the file changes on the next save.
            playerPrefs.Remove(key);
        }

        /// <summary>
        /// Reads and writes through the static Instance, not through this object.
        /// </summary>
        public DIFFICULTY_NAMES Difficulty
        {
            get
            {
                return Instance.CurrentProfile.Difficulty;
            }
            set
            {
                Instance.CurrentProfile.Difficulty = value;
            }
        }

        static public string GetCurrentProfileName()
        {
            return Instance.CurrentProfile.User_name;
        }

        static public DIFFICULTY_NAMES CurrentProfileDifficulty
        {
            get
            {
                if (Instance == null)
                    return DIFFICULTY_NAMES.NORMAL;

                return Instance.CurrentProfile.Difficulty;
            }
            set
            {
                Instance.CurrentProfile.Difficulty = value;
            }
        }

        static public int GetProperty(string name)
        {
            // The key gets the difficulty's name appended, so each difficulty keeps its own value:
            // stars becomes starsEASY. The common variants below use the bare name.
            return Instance.CurrentProfile.GetProperty(name + Instance.CurrentProfile.Difficulty);
        }

        static public void SetProperty(string name, int value)
        {
            Instance.CurrentProfile.SetProperty(name + Instance.CurrentProfile.Difficulty, value);
        }

        static public int GetCommonProperty(string name)
        {
            return Instance.CurrentProfile.GetProperty(name);
        }

        static public void SetCommonProperty(string name, int value)
        {
            Instance.CurrentProfile.SetProperty(name, value);
        }

        static public void DeleteAllProperty()
        {
            Debug.Log("All property in profile \"" + Instance.CurrentProfile.User_name + "\" has been deleted!!!");
            Instance.CurrentProfile.RemoveAllProperty();
        }

        static public READ_PROFILE_RESULT CheckProfile(string profile_name)
        {
            return configHandler.CheckProfile(profile_name);
        }

        static public READ_PROFILE_RESULT LoadProfile(string profile_name)
        {
            READ_PROFILE_RESULT res;
            Instance.CurrentProfile = configHandler.LoadFromFile<CUserProfile>(profile_name, out res);
            // Any result other than NONE replaces the profile with a fresh one; the result is
            // still returned to the caller.
            if (res != READ_PROFILE_RESULT.NONE)
            {
                Instance.CurrentProfile = new CUserProfile();
            }
            return res;
        }

        static public void Reset()
        {
            Instance.CurrentProfile = CUserProfile.Empty;
        }

        static public void SaveProfile()
        {
            // Profiles that are not savable are skipped.
            if (!Instance.CurrentProfile.IsSavable)
            {
                return;
            }

            configHandler.SaveToFile<CUserProfile>(Instance.CurrentProfile.User_name, Instance.CurrentProfile);
        }

        static public void DeleteProfile(string _name)
        {
            configHandler.DeleteFile(_name);
        }

        static public void CreateProfile(string _name)
        {
            // The new profile is built from the current one, renamed, saved under the new name and
            // then read back from that file.
            Instance.CurrentProfile = new CUserProfile(Instance.CurrentProfile);
            Instance.CurrentProfile.User_name = _name;
            SaveProfile();
            LoadProfile(_name);
        }

        /// <summary>
        /// Both the current profile and the settings file are written on quit.
        /// </summary>
        void OnApplicationQuit()
        {
            SaveProfile();
            SavePlayerPrefs();
        }
    }
}
