namespace game
{
    /// <summary>
    /// Result of reading a profile file. NONE, SUCCESS and READ_SUCCESS are one value: callers test
    /// success under each of these names.
    /// </summary>
    public enum READ_PROFILE_RESULT
    {
        NONE = 0,
        SUCCESS = NONE,
        READ_SUCCESS = NONE,
        FILE_NOT_FOUND,
        HASH_DOES_NOT_MATCH
    }

    /// <summary>
    /// The names are part of the stored property keys, e.g. "level3_medalHARD".
    /// </summary>
    public enum DIFFICULTY_NAMES
    {
        EASY = 0,
        NORMAL = 1,
        HARD = 2
    }

    /// <summary>
    /// E_WORKER comes first and Last last: loops and array indexes run over the values between.
    /// </summary>
    public enum E_PEOPLE_TYPE
    {
        E_WORKER,
        E_TIME,
        E_CLICK,
        E_VALKYRIE,
        E_HERO_SMALL,
        E_HERO_BIG,
        E_DRUID,
        E_RATATOSK,
        Last
    }

    [System.Flags]
    public enum BUILDS_TYPE
    {
        CHEATS = 1,
        SURVEY = 2,
        COLLECTION = 4,
        MAP_CHEATS = 8
    }

    public enum BUILD_LANG
    {
        ENG,
        RUS,
        DCH,
        KOR,
        FR,
        NL
    }
}
