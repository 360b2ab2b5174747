/*
 * Lists the music choices a level can ask for, from RANDOM at 0 through nineteen named themes.
 */
using UnityEngine;

namespace game
{
    public enum LEVEL_MUSIC_TYPE
    {
        RANDOM = 0,
        VILLAGE_THEME = 1,
        GRUNLAND_THEME = 2,
        MYSTICAL_THEME = 3,
        IGGDRASIL_THEME = 4,
        AGARA_THEME = 5,
        ASGARD_THEME = 6,
        BATTLE_THEME = 7,
        DUNGEON_THEME = 8,
        GAME_1_4_THEME = 9,
        GAME_1_6_THEME = 10,
        HEIMHEL_THEME = 11,
        MAIN_THEME = 12,
        MENU_THEME_VB6 = 13,
        MENU_THEME_VB5 = 14,
        MENU_THEME_VB4 = 15,
        MUSPELHEIM_THEME = 16,
        SWAMP_THEME = 17,
        UNDERWATER_THEME = 18,
        VALHALLA_THEME = 19,
        /// <summary>
        /// Equals the number of values before it, 20, so it can serve as an exclusive upper bound.
        /// </summary>
        LAST = 20
    };
}
