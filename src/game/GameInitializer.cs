/*
 * Runs once before the first scene loads. It turns off background running, loads and initializes
 * the config handler, then creates the controller objects in order. The text and profile
 * controllers receive the config handler, and the sound manager receives a separately loaded sound
 * config.
 */
using UnityEngine;

namespace game
{
public class GameInitializer
{
	//Этот метод ключ для того чтобы выполнялся код перед запуском сцены
	[RuntimeInitializeOnLoadMethod (RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void OnBeforeSceneLoadRuntimeMethod() {
		Application.runInBackground = false;
		Debug.Log("After first Scene loaded");
		//Подгружаем конфиг файл
		var configHandler = Resources.Load<ConfigHandler>("XmlConfigHandler");
		// Init runs before the handler is passed to the text and profile controllers below.
		configHandler.Init();
		new GameObject("GameController").AddComponent<GameController>().Initialize();
		
        new GameObject("TextControler").AddComponent<TextReplaceController>().Init(configHandler);

        new GameObject("SceneManager").AddComponent<SceneManager>();
        new GameObject("ProfileManager").AddComponent<ProfileManager>().Initialize(configHandler);
        SoundManagerConfig config = Resources.Load<SoundManagerConfig>("SoundManagerConfig");
        new GameObject("SoundManager").AddComponent<SoundManager>().Initialize(config);
        new GameObject("ScreenResolutionController").AddComponent<CScreenResolutionController>();
    }
}

}
