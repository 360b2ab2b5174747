/*
 * Keeps two kinds of saved player data: a string settings store shared by every profile, and one
 * file per player profile. The first manager to wake loads the settings XML from a folder under My
 * Documents, survives scene loads, and loads the profile named by the last_player_name setting;
 * later copies destroy themselves. Static accessors all go through the single Instance, and
 * per-difficulty properties are stored under the property name joined to the current difficulty. A
 * profile is written as XML, Rijndael-encrypted, Base64-encoded and prefixed with a 32-character
 * MD5 hex of that text, and loading checks the prefix before decrypting. Both stores are written
 * again when the application quits.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using DIFFICULTY_NAMES = game.CLevelConfig.DIFFICULTY_NAMES;

namespace game
{
	public class CProfileManager : MonoBehaviour
	{        
		/// <summary>
		/// Starts as CUserProfile.DefaultProfile, which saveProfile refuses to write, so nothing
		/// reaches disk until a profile is loaded or created.
		/// </summary>
		private CUserProfile current_profile = CUserProfile.DefaultProfile;

        private static CProfileManager Instance;
        /// <summary>
        /// Set only by the first Awake, so isExist reports whether a manager has ever initialised.
        /// </summary>
        private static bool isInstance = false;

        /// <summary>
        /// Appended with + rather than Path.Combine, because Path.Combine treats a second argument
        /// with leading slashes as rooted and would drop full_path.
        /// </summary>
        private static string playerPrefsName = "//common_settings";
        public static XmlSerializableDictionary<string, string> playerPrefs;
        /// <summary>
        /// Set only in InstansePlayerPrefs, so every file method here needs the first Awake to have
        /// run; with no folder yet, Path.Combine gets null and throws.
        /// </summary>
        private static string full_path;

        public static bool isExist() 
        {
            return isInstance;
        }

        private void Awake()
        {            
            // The statics must be loaded before Instance is used, and Instance must be set before
            // loadProfile, which writes into Instance.current_profile.
            if (!isInstance)
            {
                // Only the first copy loads the static store from disk; a later copy would drop
                // changes not yet saved.
                InstansePlayerPrefs();
                isInstance = true;
                GameObject.DontDestroyOnLoad(gameObject);
                Instance = this;
                // If no file exists for that name, loadProfile returns FILE_NOT_FOUND and the
                // default profile stays current.
                loadProfile(GetString("last_player_name", "New Player"));
            }
            else if (Instance != this)
            {
                GameObject.Destroy(gameObject);
                return;
            }
        }

        private static void InstansePlayerPrefs()
        {
            // The path is My Documents, then a fixed folder name, then the application's company
            // and product names; CreateDirectory does nothing if the folder already exists.
            full_path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            full_path = Path.Combine(full_path, "DalvetraEntertainment");
            full_path = Path.Combine(full_path, Application.companyName);
            full_path = Path.Combine(full_path, Application.productName);
            Directory.CreateDirectory(full_path);
            playerPrefs = null;
            XmlSerializer serializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, string>));
            if (File.Exists(full_path + playerPrefsName))
            {
                using (StreamReader reader = new StreamReader(full_path + playerPrefsName))
                {
                    // The as-cast yields null if the XML holds some other type, and the check
                    // below then falls back to an empty store.
                    playerPrefs = serializer.Deserialize(reader) as XmlSerializableDictionary<string, string>;
                }
            }
            if (playerPrefs == null)
            {
                playerPrefs = new XmlSerializableDictionary<string, string>();
            }
        }

        public static void SavePlayerPrefs()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, string>));
            // Rewrites the whole settings file from the in-memory dictionary each time.
            using (StreamWriter writer = new StreamWriter(full_path + playerPrefsName))
            {
                serializer.Serialize(writer, playerPrefs);
            }
        }

        public static void SetString(string key, string value)
        {
            // Removing first lets Add act as an overwrite, since Add would throw on an existing
            // key.
            if (playerPrefs.ContainsKey(key))
            {
                playerPrefs.Remove(key);
            }
            playerPrefs.Add(key, value);
            // Every SetString writes the full store to disk immediately.
            SavePlayerPrefs();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string result = defaultValue;
            // TryGetValue sets result to null when the key is missing, so the check below restores
            // the default; a stored empty string also yields the default.
            playerPrefs.TryGetValue(key, out result);
            if (result != null && result != "")
                return result;
            return defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // The default is passed as text and parsed back, so a missing key gives defaultValue,
            // but a stored value that isn't an integer makes int.Parse throw.
            return int.Parse(CProfileManager.GetString(key, defaultValue.ToString()));
        }

        public static bool HasKey(string key)
        {
            return playerPrefs.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            // Changes only the in-memory store; the removal reaches disk on the next
            // SavePlayerPrefs or SetString.
            playerPrefs.Remove(key);
        }

        /// <summary>
        /// Reads and writes the shared Instance's profile, not this component's own field.
        /// </summary>
        public DIFFICULTY_NAMES Difficulty
        {
            get
            { return Instance.current_profile.Difficulty; }
            set
            { Instance.current_profile.Difficulty = value; }
        }

		public static string getCurrentProfileName()
		{
			return Instance.current_profile.User_name;
		}        
            
        public static DIFFICULTY_NAMES CurrentProfileDifficulty
        {
            get
            {
                // Only the getter guards a missing manager, falling back to NORMAL; the setter
                // needs Instance.
                if (Instance == null)
                {
                    return DIFFICULTY_NAMES.NORMAL;
                }
                return Instance.current_profile.Difficulty;
            }
            set
            { 
                Instance.current_profile.Difficulty = value;
            }
        }

		public static int getProperty(string name)
		{
			// The enum is appended by its name, so with the NORMAL difficulty, "stars" is stored
			// under the key "starsNORMAL"; each difficulty keeps its own value.
			return Instance.current_profile.getProperty(name + Instance.current_profile.Difficulty);
		}

		public static void setProperty(string name, int value)
		{
			Instance.current_profile.setProperty(name + Instance.current_profile.Difficulty, value);
		}

		public static int getCommonProperty(string name)
		{
			// Uses the bare name, so the value is shared across all difficulties.
			return Instance.current_profile.getProperty(name);
		}

		public static void setCommonProperty(string name, int value)
		{
			Instance.current_profile.setProperty(name, value);
		}

		public static void deleteAllProperty()
		{
			Debug.Log("All property in profile \"" + Instance.current_profile.User_name + "\" has been deleted!!!");
			Instance.current_profile.removeAllProperty();
		}
            
		/// <summary>
		/// Runs the same file and hash checks as loadProfile but never decrypts and leaves the
		/// current profile unchanged.
		/// </summary>
		public static READ_PROFILE_RESULT checkProfile(string profile_name)
		{
			string file_path = Path.Combine(full_path, profile_name + ".xml");
			if(!File.Exists(file_path))
			{
				return READ_PROFILE_RESULT.FILE_NOT_FOUND;
			}               

			// An MD5 digest is 16 bytes, which GetMd5Hash writes as 32 hex characters, the length
			// of the file's prefix.
			int hashLength = 32;
			string readHash;
			string data;

			using (StreamReader reader = new StreamReader(file_path))
			{
				data = reader.ReadToEnd();
				if (data.Length < hashLength)
				{
					// A file too short to hold even the prefix is reported as a hash mismatch.
					return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
				}
				readHash = data.Substring(0, hashLength);
				// The rest is the Base64 ciphertext, and the hash covers that text, not the
				// decrypted XML.
				data = data.Substring(hashLength, data.Length - hashLength);
			}
			
			string computedHash;
			using (MD5 md5Hash = MD5.Create())
			{
				computedHash = GetMd5Hash(md5Hash, data);
			}

			if (!readHash.Equals(computedHash))
			{
				return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;        
			}

			return READ_PROFILE_RESULT.READ_SUCCESS;                    
		}

		public static READ_PROFILE_RESULT loadProfile(string profile_name)
		{
			string file_path = Path.Combine(full_path, profile_name + ".xml");
			if(!File.Exists(file_path))
			{
				return READ_PROFILE_RESULT.FILE_NOT_FOUND;
			}                

			int hashLength = 32;
			string readHash;
			string data;

			using (StreamReader reader = new StreamReader(file_path))
			{
				data = reader.ReadToEnd();
				if (data.Length < hashLength)
				{
					return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
				}
				readHash = data.Substring(0, hashLength);
				data = data.Substring(hashLength, data.Length - hashLength);
			}

			string computedHash;
			using (MD5 md5Hash = MD5.Create())
			{
				computedHash = GetMd5Hash(md5Hash, data);
			}

			if (!readHash.Equals(computedHash))
			{
				Debug.Log("Hash does not match");
				// These log the name of the profile that is still current, not profile_name; on a
				// mismatch the current profile is left as it was.
				Debug.Log(Instance.current_profile.User_name + " FILE HASH = " + computedHash);
				Debug.Log(Instance.current_profile.User_name + " PROFILE HASH = " + readHash);
				return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;        
			}

			string decryptXML = Decrypt(data);
			Debug.Log("loadProfile: " + profile_name + "\r\n" + decryptXML);
			StringReader textReader = new StringReader(decryptXML);
			XmlSerializer serializer = new XmlSerializer(typeof(CUserProfile));
			// Replaces the current profile only after the hash matches; the decrypted XML must
			// deserialize as a CUserProfile.
			Instance.current_profile = serializer.Deserialize(textReader) as CUserProfile;
			return READ_PROFILE_RESULT.READ_SUCCESS;        
		}

		public static void ResetProfile()
		{
			// After this, saveProfile does nothing until another profile is loaded or created.
			Instance.current_profile = CUserProfile.DefaultProfile;
		}

		public static void saveProfile()
		{                        
			if(Instance.current_profile == CUserProfile.DefaultProfile)
			{
				return;
			}
			
			XmlSerializer serializer = new XmlSerializer(typeof(CUserProfile));
			StringWriter textWriter = new StringWriter();
			serializer.Serialize(textWriter, Instance.current_profile);
			string result = textWriter.ToString();
			Debug.Log("saveProfile: " + Instance.current_profile.User_name + "\r\n" + result);		
			string data = Encrypt(result);
			string computedHash;
			using (MD5 md5Hash = MD5.Create())
			{
				computedHash = GetMd5Hash(md5Hash, data);
			}
			computedHash += data;
			// The file name comes from User_name, so saving writes the file that
			// loadProfile(User_name) will read back.
			using (StreamWriter writer = new StreamWriter(Path.Combine(full_path, Instance.current_profile.User_name + ".xml")))
			{
				writer.Write(computedHash);
			}			
		}

		public static void deleteProfile(string _name)
		{
			// The settings key is removed only in memory, and current_profile is left alone, so if
			// it is the deleted profile, the next saveProfile writes the file again.
			DeleteKey(_name + "_hash");   
            string prof_path = Path.Combine(full_path, _name + ".xml");
            File.Delete(prof_path);
		}

		public static void createProfile(string _name)
		{
			// Builds a fresh profile from the current one, renames it, saves it, then reloads it
			// so current_profile is the object read back from disk.
			Instance.current_profile = new CUserProfile(Instance.current_profile);
			Instance.current_profile.User_name = _name;
			saveProfile();
			loadProfile(_name);
		}

        private static string Encrypt(string plainText)
        {
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            System.Security.Cryptography.Rfc2898DeriveBytes DerivedPassword = new System.Security.Cryptography.Rfc2898DeriveBytes(PasswordHash, System.Text.Encoding.ASCII.GetBytes(SaltKey));
            // PBKDF2 over the fixed password and salt gives 32 bytes, a 256-bit key, and Decrypt
            // derives the same key the same way.
            byte[] KeyBytes = DerivedPassword.GetBytes(32);

            System.Security.Cryptography.RijndaelManaged SymmetricKey = new System.Security.Cryptography.RijndaelManaged();
            SymmetricKey.Mode = System.Security.Cryptography.CipherMode.CBC;
            // Zero padding fills the last block with zero bytes; a 40-byte XML becomes 48 bytes of
            // ciphertext and 64 Base64 characters, and Decrypt strips the zeros.
            SymmetricKey.Padding = System.Security.Cryptography.PaddingMode.Zeros;

            // The IV is the ASCII bytes of VIKey, so its length must match the 16-byte default
            // block size of RijndaelManaged.
            System.Security.Cryptography.ICryptoTransform Encryptor = SymmetricKey.CreateEncryptor(KeyBytes, System.Text.Encoding.ASCII.GetBytes(VIKey));
            byte[] cipherTextBytes;
            using (System.IO.MemoryStream MemStream = new System.IO.MemoryStream())
            {
                using (System.Security.Cryptography.CryptoStream CryptoStream = new System.Security.Cryptography.CryptoStream(MemStream, Encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    CryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    CryptoStream.FlushFinalBlock();
                    // Read after FlushFinalBlock so the padded last block is already in the
                    // stream.
                    cipherTextBytes = MemStream.ToArray();
                    CryptoStream.Close();
                }
                MemStream.Close();
            }
            return System.Convert.ToBase64String(cipherTextBytes);
        }
        private static string Decrypt(string encryptedText)
        {
            byte[] cipherTextBytes = System.Convert.FromBase64String(encryptedText);
            System.Security.Cryptography.Rfc2898DeriveBytes DerivedPassword = new System.Security.Cryptography.Rfc2898DeriveBytes(PasswordHash, System.Text.Encoding.ASCII.GetBytes(SaltKey));
            byte[] KeyBytes = DerivedPassword.GetBytes(32);

            System.Security.Cryptography.RijndaelManaged SymmetricKey = new System.Security.Cryptography.RijndaelManaged();
            SymmetricKey.Mode = System.Security.Cryptography.CipherMode.CBC;
            SymmetricKey.Padding = System.Security.Cryptography.PaddingMode.Zeros;

            System.Security.Cryptography.ICryptoTransform Decryptor = SymmetricKey.CreateDecryptor(KeyBytes, System.Text.Encoding.ASCII.GetBytes(VIKey));
            System.IO.MemoryStream MemStream = new System.IO.MemoryStream(cipherTextBytes);
            System.Security.Cryptography.CryptoStream CryptoStream = new System.Security.Cryptography.CryptoStream(MemStream, Decryptor, System.Security.Cryptography.CryptoStreamMode.Read);
            // With zero padding the plaintext is never longer than the ciphertext, so this buffer
            // is large enough.
            byte[] PlainTextBytes = new byte[cipherTextBytes.Length];
            int DecryptedCount = CryptoStream.Read(PlainTextBytes, 0, PlainTextBytes.Length);
            MemStream.Close();
            CryptoStream.Close();
            // Trailing NULs are the zero padding; the XML text ends before them, so trimming
            // restores it.
            return System.Text.Encoding.UTF8.GetString(PlainTextBytes, 0, DecryptedCount).TrimEnd("\0".ToCharArray());
        }

        private static string GetMd5Hash(MD5 md5Hash, string input)
        {
            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // Two lowercase digits per byte, as in 10 becoming "0a"; the hash comparison is
                // case-sensitive, so stored prefixes must be lowercase.
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Key material for Encrypt and Decrypt; changing any of these leaves existing profile
        /// files unable to decrypt to their XML.
        /// </summary>
        private static readonly string PasswordHash = "PASSWORD_PLACEHOLDER";
        private static readonly string SaltKey = "SALT_PLACEHOLDER";
        private static readonly string VIKey = "IV_PLACEHOLDER16";

        private void OnApplicationQuit()
        {
            // Profile first, then settings; a default profile is skipped by saveProfile.
            saveProfile();
            SavePlayerPrefs();
		}
	}	
}
