/*
 * Persistent scene-switching helper with one live instance. MoveToScene shows LoadingScene first
 * and stores the target in next_scene; StartLoading then frees memory and begins loading that
 * scene in the background with activation held back until ActivateScene is called, while
 * GetLoadProgress reports how far it has got. MoveToSceneFast skips the loading scene and
 * activates after a delay. Each route also updates GameController.CurrentLevelNumber from level
 * scene names.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace game;

public class SceneManager : MonoBehaviour
{
    //Хелпер смены сцен 
    public static SceneManager Instance;
    public string next_scene = "";
    private AsyncOperation async;

    void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
            // Reads the level number from the scene that is open when the helper first wakes.
            TrySetCurrentLevelNumber(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void RestartScene()
    {
        MoveToScene(GetActiveSceneName());
    }

    public void MoveToSceneFast(string name, float delay = 0)
    {
        if (name == "")
        {
            return;
        }

        // Activation is held for delay seconds of scaled time, so a paused game delays the switch.
        StartCoroutine(DelayedLoad(name, delay));
        TrySetCurrentLevelNumber(name);
    }

    public void MoveToScene(string _name)
    {
        // The loading scene replaces the current one first; next_scene is filled in right
        // afterwards, before that scene starts.
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
        next_scene = _name;
        TrySetCurrentLevelNumber(_name);
    }

    private void TrySetCurrentLevelNumber(string _name)
    {
        if (_name.Contains("evel"))
        {
            // Any name containing "evel" is treated as a level: the first six characters are
            // dropped and the rest is parsed as an integer, for example "Level_12" gives 12.
            GameController.CurrentLevelNumber = int.Parse(_name.Remove(0, 6));
        }
    }

    public void StartLoading()
    {
        // Nothing loads unless MoveToScene has stored a target first.
        if (next_scene == "")
            return;

        // The collection and asset unload run before the async load starts, freeing the old
        // scene's memory first.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        Resources.UnloadUnusedAssets();
        StartCoroutine(Load());
    }

    public string GetActiveSceneName()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    IEnumerator Load()
    {
        Debug.Log("LOAD " + next_scene);
        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(next_scene);
        // While activation is held, Unity reports progress only up to 0.9, and the scene stays
        // inactive until ActivateScene.
        async.allowSceneActivation = false;
        yield return async;
    }

    IEnumerator DelayedLoad(string name, float delay)
    {
        Debug.Log("LOAD " + name);
        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name);
        async.allowSceneActivation = false;
        yield return new WaitForSeconds(delay);
        async.allowSceneActivation = true;
        yield return async;
    }

    public float GetLoadProgress()
	{
        // Returns -1 before any load has started, 1 once finished, and otherwise Unity's progress
        // value.
        if (async == null) { return -1; }
        if (async.isDone) { return 1; }
        return async.progress;
	}

    public void ActivateScene()
    {
        // Has to follow a load started by StartLoading or MoveToSceneFast, since async is null
        // until then.
        async.allowSceneActivation = true;
    }
}
