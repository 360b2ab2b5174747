/*
 * Holds global game state that survives scene loads: the current level number, build flags read
 * from a GameControllerConfig resource, cursor switching and folders for saved images and
 * soundtrack. Initialize has to run before the flag properties mean anything; until an Instance
 * exists, IsTypeActive reports every flag as active. During play the M and L keys clear the map
 * and gameplay cheat flags.
 */
using UnityEngine;
namespace game;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Starts at 1 and is overwritten by SceneManager when a scene name contains a level number.
    /// </summary>
    public static int CurrentLevelNumber { get; set; } = 1;

    private static GameController Instance;
    private GameControllerConfig _config;


    public static bool IsTypeActive(BUILDS_TYPE b)
    {
        if (Instance == null)
            return true;

        // Every bit in b must be set; for a combined value, one missing bit makes the result
        // false.
        return (Instance._config._buildsType & b) == b;
    }

    public static bool IsGamePlayCheats => IsTypeActive(BUILDS_TYPE.CHEATS);
    public static bool IsSurveyMessage => IsTypeActive(BUILDS_TYPE.SURVEY);
    public static bool IsCollectorMode => IsTypeActive(BUILDS_TYPE.COLLECTION);
    public static bool IsMapCheats => IsTypeActive(BUILDS_TYPE.MAP_CHEATS);
    public static bool IsSteamVersion => Instance._config.IsSteamApiEnabled;

    public void Initialize()
    {
        // A duplicate removes only this component, not its GameObject.
        if (Instance == null || Instance == this)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(this);

        // The config is loaded from Resources, so an asset named GameControllerConfig has to exist
        // there.
        _config = Resources.Load<GameControllerConfig>("GameControllerConfig");
        Application.runInBackground = false;
    }

    public static void SetSystemCursor(bool b)
    {
        if (!Instance)
            return;

        if (b)
        {
            // A null texture restores the operating system cursor; otherwise the config cursor is
            // used with its hotspot at the top-left corner.
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        else
        {
            Cursor.SetCursor(Instance._config._gameCursor, Vector2.zero, CursorMode.Auto);
        }
    }
    /// <summary>
    /// Both folders sit in the user's Documents folder, named after the product with a suffix.
    /// </summary>
    public static string ImagesSavePath => System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), Application.productName + "_Images");
    public static string AudioSavePath => System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), Application.productName + "_OST");

    private void Update()
    {
        // These keys only clear bits; nothing shown sets them again, so once turned off the cheats
        // stay off until the config is reloaded.
        if(Input.GetKeyUp(KeyCode.M))
		{
            _config._buildsType &= ~BUILDS_TYPE.MAP_CHEATS;
		}
        if (Input.GetKeyUp(KeyCode.L))
        {
            _config._buildsType &= ~BUILDS_TYPE.CHEATS;
        }
    }
}
