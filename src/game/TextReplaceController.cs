/*
 * Loads the strings once through the config handler into two static stores that outlive the
 * component. A dictionary serves key lookups, and a list keeps file order for substring searches.
 * Every getter goes through GetTextByKey, so a missing key, or any call before Init, returns the
 * key itself instead of throwing. IsInstance reports whether Init has run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// Holds the game's texts by key, in the order of the strings file. A key that is not held
    /// reads as itself; "[value]" in a text is replaced by a parameter.
    /// </summary>
    public class TextReplaceController : MonoBehaviour
    {
        private const string ValueMark = "[value]";
        private static readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        private static readonly List<KeyValuePair<string, string>> _pairs = new List<KeyValuePair<string, string>>();

        public static bool IsInstance { get; private set; }

        public void Init(ConfigHandler configHandler)
        {
            DontDestroyOnLoad(gameObject);
            _texts.Clear();
            _pairs.Clear();
            foreach (var element in configHandler.LoadDictionaryElements())
            {
                // For a duplicate key the first entry wins. Later entries are skipped in both
                // stores, so the two stay in step.
                if (_texts.ContainsKey(element.Key.Value))
                    continue;
                _texts.Add(element.Key.Value, element.Value.Value);
                _pairs.Add(new KeyValuePair<string, string>(element.Key.Value, element.Value.Value));
            }
            IsInstance = true;
        }

        public static string GetTextByKey(string key)
        {
            string text;
            // A null key returns null, since it is returned as it is.
            return key != null && _texts.TryGetValue(key, out text) ? text : key;
        }

        public static string GetText(string key)
        {
            return GetTextByKey(key);
        }

        public static string GetTextWithParameter<T>(string key, T value)
        {
            // Every "[value]" is replaced, and a null parameter removes the mark: "Level [value]"
            // with 3 gives "Level 3".
            return GetTextByKey(key).Replace(ValueMark, value == null ? "" : value.ToString());
        }

        /// <summary>
        /// The text of the key, with the parameter in place, names the key of the text returned.
        /// </summary>
        public static string GetTextThroughParameter<T>(string key, T value)
        {
            // This does two lookups. If ToLevelName's text were "Level[value]", level 3 would
            // return the text held under "Level3", or "Level3" itself if that key is not held.
            return GetTextByKey(GetTextWithParameter(key, value));
        }

        public static string GetLevelName(int levelNumber)
        {
            return GetTextThroughParameter("ToLevelName", levelNumber);
        }

        public static IEnumerable<KeyValuePair<string, string>> GetPairsContains(string part)
        {
            // Substring match on keys, case-sensitive and in file order. ToList copies the result,
            // so a later Init does not change it.
            return _pairs.Where(pair => pair.Key.Contains(part)).ToList();
        }

        public static string[] GetStringsContains(string part)
        {
            return GetPairsContains(part).Select(pair => pair.Value).ToArray();
        }

        public static void SetTextParametr(Text text)
        {
            // The Text's current content is used as the key, so calling this twice looks up the
            // already replaced text.
            text.text = GetTextByKey(text.text);
        }

        public static void SetPanelParametr(GameObject panel)
        {
            // The true argument also reaches Text components under inactive children.
            foreach (var text in panel.GetComponentsInChildren<Text>(true))
                SetTextParametr(text);
        }
    }
}
