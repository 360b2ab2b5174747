/*
 * Runs a single level from setup to result screen. Awake binds the canvas to the main camera,
 * publishes this object as the static Instance and collects its view, bubble and weather
 * components. Start then seeds resources, pauses game time, spawns level objects and initialises
 * the view before playing the opening sound. During play other objects report danger and
 * object-stage changes through it. SetLevelComplete runs once: it freezes level objects, starts
 * the end dialog and finish animations, and after a computed delay shows the result panel, whose
 * buttons are routed through MoveToScene.
 */
using Interactable;
using System.Collections;
using System.Linq;
using UnityEngine;
namespace game;

public class CLevelController : MonoBehaviour
{
    public static CLevelController Instance { get; private set; }//由于永远只有一个实例，可以用这种形式设置单例。set后，外界只能得到get值
    public WeatherController WeatherController { get; private set; }

    [SerializeField] private ResourseLevelManager resourseLevelManager;

    [SerializeField] private ObjectLevelManager objectLevelManager;
    [SerializeField] private SoundLevel soundLevel;

    private LevelControllerView levelControllerView;

    /// <summary>
    /// Set once by SetLevelComplete and never cleared, so it both blocks a second completion and
    /// keeps IsUIPanelVisible true for the rest of the scene.
    /// </summary>
    private bool isLevelComplete;
    public  CBubble Bubble;

    public GameObject defaultCheckMark; // сделать другой префаб = заменить
    public IconController defaultHeroExclamation;// сделать другой префаб = заменить

    private CObjectivesController objectivesController;

    [SerializeField] internal MonoBehaviour DeathEnemyAnimationPrefab;
    internal bool Discount;

    private void Awake()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        // Assigned without a duplicate check, so whichever controller wakes last becomes Instance;
        // OnDestroy resets it to null.
        Instance = this;//实例化，当前类对象不会重复。
        levelControllerView = this.gameObject.AddComponent<LevelControllerView>();//给关卡控制器创建显示组件。
        Bubble = gameObject.GetComponent<CBubble>();
        WeatherController = GetComponent<WeatherController>();//获取控制器
    }

    //实例化后，第一帧刷新前注入
    private IEnumerator Start()
    {
        objectivesController = gameObject.GetComponentInChildren<CObjectivesController>();//给关卡控制器创建任务控制器
        CUnitController.LevelStart();

        // The value is thrown away; only the getter itself runs here.
        _ = ProfileManager.CurrentProfileDifficulty;
        resourseLevelManager.AddResource(CLevelConfig.Instance.start_resorce, new Vector3(-10, -10, -10));//初始化资源管理器：如：获取资源显示预制体等。
        resourseLevelManager.UpdateResourceStrings();//刷新资源显示UI

        Time.timeScale = 0;//暂停游戏
        objectLevelManager.AddAllObjects();//添加预制体物体

        levelControllerView.Init();//给关卡控制器显示组件传参。实例化对话框、地图切换动画、2个mene菜单树、metview对象、。

        // WaitForSeconds counts scaled time, and timeScale was set to 0 above, so this wait and
        // the start sound after it go ahead only once something restores timeScale.
        yield return new WaitForSeconds(0.01f);

        soundLevel.SetStartSoundLevel();//播放背景音乐和ABobus音效
    }

    // вызывается сторожем при смене уровня опасности пути
    public void ChangeDanger()
    {
        CUnitController.OnChangeRoadDanger(); //生成敌人
    }


    public void OnObjectStageChange(InteractableObject _obj)
    {
        objectivesController.UpdateReadyInfo(_obj.Name);
    }

    public bool IsUIPanelVisible()
    {
        // The non-short-circuit | evaluates both sides, so the view is queried even after the
        // level is complete.
        return isLevelComplete | IsBaseUIPanelVisible();
    }

    public bool IsBaseUIPanelVisible()
    {
        return levelControllerView.IsBaseUIPanelVisible();
    }
    public void SetLevelComplete()
    {
        // Guards against repeated calls, for example from several finish triggers firing in the
        // same level.
        if (isLevelComplete)
            return;
        // The timer singleton may be absent, in which case timing is simply skipped.
        CLevelTiming.Instance?.StopTimer();

        foreach (var item in ObjectLevelManager.Instance.LevelObjectsList)
        {
            item.StopAllCoroutines();
            // Disabling each collider stops the frozen objects from receiving further clicks or 2D
            // physics contacts after the level ends.
            item.GetComponent<Collider2D>().enabled = false;
        }

        // Base wait in seconds before the result panel; FinishMove may add to it.
        float endDelay = 3;
        isLevelComplete = true;

        var tutorialObject = FindObjectOfType<CTutorialControl>();
        if (tutorialObject)
            tutorialObject.gameObject.SetActive(false);
        // The end dialog asset is looked up by the active scene's name under DialogsEnd, so each
        // level scene needs a matching dialog asset there.
        var endDialog = Resources.Load<LevelDialog>("DialogsEnd/" +
        SceneManager.Instance.GetActiveSceneName());
        levelControllerView.DialogSystem.MainStart(endDialog);

        // For example, with ExtendFinalLevelTime of 2 and at least one FinishLevel present, the
        // delay becomes 3 + 5 + 2 = 10 seconds; with none present it stays 3.
        endDelay += FinishMove();

        CLevelConfig.Instance.EndLevelEvent.Invoke();

        soundLevel.SetEndCompleteLevelSound();
        Bubble.HideBubble();
        StartCoroutine(ShowLevelResultPanel(endDelay));
    }

    private float FinishMove()
    {
        // Every FinishLevel in the scene is told to play its completion, and the extra time is
        // added only when at least one exists.
        FinishLevel[] finishObjects = FindObjectsOfType<FinishLevel>();
        foreach (var item in finishObjects)
        {
            item.CompleteLevel();
        }

        if (finishObjects.Count() <= 0) return 0;
        return 5 + CLevelConfig.Instance.ExtendFinalLevelTime;
    }

    private IEnumerator ShowLevelResultPanel(float time)
    {
        // The wait uses scaled time, so a paused game also postpones the panel.
        if (time > 0)
            yield return new WaitForSeconds(time);
        levelControllerView.LevelResultPanel.Show();
    }

    public void MoveToScene(string buttonName)
    {
        // Written on every button press before branching.
        ProfileManager.SetString("AfterCartooneScene", "MapScene");
        // The button name picks the route: continue goes to the configured next cartoon or, if
        // none is set, to MapScene; Restart reloads the current scene; any other name is loaded as
        // a scene name.
        if (buttonName == "continue_button")
        {
            if (CLevelConfig.Instance.next_cartoon != "")
            {
                SceneManager.Instance.MoveToScene(CLevelConfig.Instance.next_cartoon);
                return;
            }
            SceneManager.Instance.MoveToScene("MapScene");
            return;
        }

        if (buttonName == "Restart")
		{
            SceneManager.Instance.RestartScene();
            return;
        }

        SceneManager.Instance.MoveToScene(buttonName);
    }

    public void ShowDanger(Point dangerPoint)
    {
        // Only the first object on the point with a positive danger weight raises its alarm; if
        // none qualifies nothing happens.
        BlockerObject blocker = dangerPoint.objects.Find(obj => obj.DangerWeight > 0);
        if (blocker)
            blocker.StartAlarm();
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
