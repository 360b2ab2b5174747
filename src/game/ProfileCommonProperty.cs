/*
 * Reads and writes the profile-wide settings shared through ProfileManager common properties.
 * Volumes are stored as whole percentages and read back divided by 100, so 75 becomes 0.75. Flags
 * are stored as 1 or 0 and read back as true for any non-zero value.
 */
namespace game
{
    public static class ProfileCommonProperty
    {
        private static string _soundVolumeName = "sound_volume";
        private static string _musicVolumeName = "music_volume";
        private static string _isSystemCursorName = "isSystemCursor";
        private static string _isShowHintName = "isShowHint";

        public static float GetSoundVolume()
        {
            // The cast to float comes before the division; otherwise integer division would turn
            // 75 / 100 into 0.
            return (float)ProfileManager.GetCommonProperty(_soundVolumeName) / 100;
        }

        public static void SetSoundVolume(int value)
        {
            ProfileManager.SetCommonProperty(_soundVolumeName, value);
        }

        public static float GetMusicVolume()
        {
            return (float)ProfileManager.GetCommonProperty(_musicVolumeName) / 100;
        }

        public static void SetMusicVolume(int value)
        {
            ProfileManager.SetCommonProperty(_musicVolumeName, value);
        }

        public static bool CheckSystemCursor()
        {
            return ProfileManager.GetCommonProperty(_isSystemCursorName) != 0;
        }

        public static void SetSystemCursor(bool active)
        {
            var value = active ? 1 : 0;
            ProfileManager.SetCommonProperty(_isSystemCursorName, value);
        }

        public static bool CheckShowHint()
        {
            return ProfileManager.GetCommonProperty(_isShowHintName) != 0;
        }

        public static void SetShowHint(bool active)
        {
            var value = active ? 1 : 0;
            ProfileManager.SetCommonProperty(_isShowHintName, value);
        }
    }
}
