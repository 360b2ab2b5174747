/*
 * Manages the standalone window: on start it restores the saved full-screen choice and computes a
 * full-screen size clamped between 4:3 and 16:9 and a 16:9 windowed size sized to the screen.
 * LateUpdate watches for the player toggling full screen, saves the new choice through
 * ProfileManager and reapplies the matching size. When the screen is too small for a window of at
 * least 500 pixels high, windowed mode is refused: the game goes back to full screen and shows a
 * warning panel. Losing focus minimises the active window through the Win32 ShowWindow call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using game;

public class CScreenResolutionController : MonoBehaviour
{
    public static CScreenResolutionController Instance;
    public GameObject WarningPanelPrefab;

    private GameObject WarningPanel;
    bool IsCurentFullScreen;
    Resolution fullScreenResolution;
    Resolution lowResolution;
    /// <summary>
    /// Set when the computed windowed height falls below 500 pixels; nothing in this class clears
    /// it again.
    /// </summary>
    private bool isFailWindowed = false;
    /// <summary>
    /// Stays false until a resolution has been applied, which keeps LateUpdate idle until then.
    /// </summary>
    private bool isIntance = false;

    private readonly string fullScreenKey = "FullScreen";

    const int SW_SHOWMINIMIZED = 2;

    [DllImport("user32.dll", EntryPoint = "ShowWindow")]
    static extern bool ShowWindow(System.IntPtr hwnd, int nCmdShow);

    [DllImport("user32.dll")]
    static extern System.IntPtr GetActiveWindow();

    void Awake()
    {
        // A missing profile entry defaults to "1", so a fresh profile starts in full screen.
        IsCurentFullScreen = ProfileManager.GetString(fullScreenKey, "1") == "1";

        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        // This runs even on a copy that was just scheduled for destruction, because Destroy takes
        // effect later.
        CheckResolition(IsCurentFullScreen);
        if (IsFailWindowed)
            SetFullScreen();

        // With this off, Unity stops updating the player while the window is unfocused.
        Application.runInBackground = false;
    }

    public bool IsFailWindowed => isFailWindowed;

    /// <summary>
    /// Also stops the device from sleeping while full screen; SetWindowMode hands that back to the
    /// system setting.
    /// </summary>
    private void SetFullScreen()
    {
        IsCurentFullScreen = true;
        PlayerPrefs.SetInt("UnitySelectMonitor", 0);
        Screen.SetResolution(fullScreenResolution.width, fullScreenResolution.height, true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void SetWindowMode()
    {
        // A small screen turns a request for windowed mode into a warning plus a return to full
        // screen.
        if (isFailWindowed)
        {
            ShowWarningPanel();
            SetFullScreen();
            return;
        }
        PlayerPrefs.SetInt("UnitySelectMonitor", 0);
        Screen.SetResolution(lowResolution.width, lowResolution.height, false);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    private void ShowWarningPanel()
    {
        // The panel is created once and afterwards only reactivated.
        if (WarningPanel == null)
        {
            WarningPanel = Instantiate(WarningPanelPrefab);
            WarningPanel.GetComponent<Canvas>().worldCamera = Camera.main;
            TextReplaceController.SetPanelParametr(WarningPanel);
        }
        else
            WarningPanel.gameObject.SetActive(true);
    }

    private void CheckResolition(bool FS)
    {
        fullScreenResolution = new Resolution();
        fullScreenResolution.width = Screen.currentResolution.width;
        fullScreenResolution.height = Screen.currentResolution.height;

        // Screens narrower than 4:3 lose height; for example 1280×1024 gives 3840 < 4096, so the
        // height becomes 960.
        if (fullScreenResolution.width * 3 < fullScreenResolution.height * 4)
        {
            Debug.Log("Bad monitor (< 4/3):" + fullScreenResolution.width + "X" + fullScreenResolution.height);
            fullScreenResolution.height = fullScreenResolution.width * 3 / 4;
        }
        // Screens wider than 16:9 lose width; for example 2560×1080 gives 23040 > 17280, so the
        // width becomes 1920.
        if (fullScreenResolution.width * 9 > fullScreenResolution.height * 16)
        {
            fullScreenResolution.width = fullScreenResolution.height * 16 / 9;//Max size for any notebook
        }


        // The window unit is the smaller of height/12 and width/18, so a 9×16-unit window leaves
        // margin on both axes; for 1920×1080 the unit is min(90, 106) = 90, giving 1440×810.
        int HeightG = Screen.currentResolution.height / 12;
        int HeightG_16 = Screen.currentResolution.width / 18;
        HeightG = Mathf.Min(HeightG, HeightG_16);
        lowResolution = new Resolution();
        lowResolution.height = 9 * HeightG;
        lowResolution.width = 16 * HeightG;
        // For example 1024×600 gives a unit of min(50, 56) = 50 and a 800×450 window, which is
        // under 500, so the full-screen size is used instead.
        if (lowResolution.height < 500)
        {
            Debug.Log("Small monitor for windowed:" + lowResolution.width + "X" + lowResolution.height);
            isFailWindowed = true;
            lowResolution = fullScreenResolution;
        }
        if (FS)
        {
            Screen.SetResolution(fullScreenResolution.width, fullScreenResolution.height, true);
        }
        else
        {
            Screen.SetResolution(lowResolution.width, lowResolution.height, false);
        }
        isIntance = true;
    }

    /// <summary>
    /// Shrinks the window to 320×240, then polls for the real desktop size, checking at the end of
    /// a frame and again on the next frame, for up to 128 rounds or until a width above 320 is
    /// seen.
    /// </summary>
    IEnumerator CheckWindowHeght(bool FS)
    {
        PlayerPrefs.SetInt("UnitySelectMonitor", 0);

            fullScreenResolution = new Resolution() { width = 320, height = 240 };
            Screen.SetResolution(320, 240, false);
            Debug.Log("SetResolution 320X240 windowed");
        for (int i = 0; i < 128 && fullScreenResolution.width <= 320; i++)
        {
            yield return new WaitForEndOfFrame();
            if (fullScreenResolution.width < Screen.currentResolution.width)
            {
                fullScreenResolution = Screen.currentResolution;
            }

            yield return null;
            if (fullScreenResolution.width < Screen.currentResolution.width)
            {
                fullScreenResolution = Screen.currentResolution;
            }
        }

        // A size still under 100 pixels on either axis ends the application.
        if (fullScreenResolution.width < 100 || fullScreenResolution.height < 100)
        {
            Debug.Log("Lowest resolution:" + fullScreenResolution.width + "X" + fullScreenResolution.height);
            Application.Quit();
        }

        if (fullScreenResolution.width * 3 < fullScreenResolution.height * 4)
        {
            Debug.Log("Bad monitor (< 4/3):" + fullScreenResolution.width + "X" + fullScreenResolution.height);
            fullScreenResolution.height = fullScreenResolution.width * 3 / 4;
        }
        if (fullScreenResolution.width * 9 > fullScreenResolution.height * 16)
        {
            fullScreenResolution.width = fullScreenResolution.height * 16 / 9;//Max size for any notebook
        }


        int HeightG = Screen.currentResolution.height / 12;
        int HeightG_16 = Screen.currentResolution.width / 18;
        HeightG = Mathf.Min(HeightG, HeightG_16);
        lowResolution = new Resolution();
        lowResolution.height = 9 * HeightG;
        lowResolution.width = 16 * HeightG;

        // Unlike CheckResolition, this path keeps the computed small window size and leaves
        // SetWindowMode to refuse it.
        if (lowResolution.height < 500)
        {
            Debug.Log("Small monitor for windowed:" + lowResolution.width + "X" + lowResolution.height);
            isFailWindowed = true;
        }

        if (FS)
            SetFullScreen();
        else
            SetWindowMode();

        isIntance = true;
    }
    void LateUpdate()
    {
        if (!isIntance) return;
        // A mismatch means the player changed the mode outside this class, for example with a
        // system full-screen shortcut.
        if (Screen.fullScreen != IsCurentFullScreen)
        {
            // On a small screen any switch to windowed is undone at once and the saved choice
            // stays unchanged.
            if (isFailWindowed)
            {
                SetFullScreen();
                return;
            }
            IsCurentFullScreen = !IsCurentFullScreen;
            ProfileManager.SetString(fullScreenKey, IsCurentFullScreen ? "1" : "0");
            if (IsCurentFullScreen)
            {
                SetFullScreen();
            }
            else
            {
                SetWindowMode();
            }
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // SW_SHOWMINIMIZED (2) minimises the window that is active when focus is lost.
        if (!focus) { ShowWindow(GetActiveWindow(), SW_SHOWMINIMIZED); }
    }
}
