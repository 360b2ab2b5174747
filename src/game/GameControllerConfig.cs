/*
 * Holds build-wide settings as an asset: build types edited as flags, the game cursor, the build
 * language and the Steam API switch. It also maps each language to its string file and builds a
 * logo file name from language and edition.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Marker attribute with no data; a property drawer can use it to show an enum as flags.
    /// </summary>
    public class EnumFlagsAttribute : PropertyAttribute 
    {
        public EnumFlagsAttribute() { }
    }
    
    [CreateAssetMenu(fileName = "GameControllerConfig",menuName = "GameController Config", order = 52)]
    public class GameControllerConfig : ScriptableObject
    {
        [SerializeField]
        [EnumFlags]
        public BUILDS_TYPE _buildsType;

        [SerializeField]
        public Texture2D _gameCursor;


        [SerializeField]
        public BUILD_LANG BuildLanguage;

        /// <summary>
        /// File name of the string table for each build language.
        /// </summary>
        public static Dictionary<BUILD_LANG, string> LangToDictionaryFileMap = new Dictionary<BUILD_LANG, string>()
        {
            {BUILD_LANG.ENG, "strings_en.xml"},
            {BUILD_LANG.RUS, "strings_ru.xml"},
            {BUILD_LANG.DCH, "strings_de.xml"},
            {BUILD_LANG.KOR, "strings_kr.xml"},
            {BUILD_LANG.FR, "strings_fr.xml"},
            {BUILD_LANG.NL, "strings_nl.xml"}
        };
        
        public bool IsSteamApiEnabled;

        public static string GetLogoFileNameByLang(BUILD_LANG lang, bool isCollectors)
        {
            // Example: RUS for the collector's edition gives "logo_CE_RUS.png"; KOR for the
            // standard edition gives "logo_ENG.png".
            string logoFilename = "logo";
            if (isCollectors)
                logoFilename += "_CE";
            
            // Only RUS and DCH have their own suffix; every other language falls back to _ENG.
            switch (lang)
            {
                case BUILD_LANG.RUS:
                    logoFilename += "_RUS";
                    break;
                case BUILD_LANG.DCH:
                    logoFilename += "_DCH";
                    break;
                default:
                    logoFilename += "_ENG";
                    break;
            }

            logoFilename += ".png";
            return logoFilename;
        }
    }
}
