/*
 * Drives the main menu scene through clicks and key presses, then checks what happens to scenes,
 * saved profiles, settings, screen mode, cartoons and credits. Each test boots the game and may
 * store player profiles the way earlier runs would. It then waits for the menu object and keeps
 * its transform in _menu. The helpers Find, Shown, Click, Type and Slots all look up
 * slash-separated child paths under that transform, so ToMenu must run before any of them, and
 * again after any scene change that rebuilds the menu.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using game;

namespace Game.Tests
{
    public class MainMenuTests : GameTest
    {
        /// <summary>
        /// Root transform of the current CMainMenuScene, replaced by each ToMenu call; paths in the
        /// helpers below are relative to it.
        /// </summary>
        Transform _menu;

        /// <summary>
        /// Path of a player's saved profile: the name plus .xml inside the game's .config folder,
        /// so Astrid gives .config/Astrid.xml.
        /// </summary>
        string ProfileFile(string name) => Path.Combine(GameFolder(".config"), name + ".xml");

        /// <summary>Saves these players (the last one played last), as earlier runs of the game would have.</summary>
        void SavePlayers(params string[] players)
        {
            // Each pass creates the profile, records it under PlayerName0, PlayerName1 and so on,
            // and overwrites last_player_name. After ("Astrid", "Bjorn", "Sigrun") the last player
            // is therefore Sigrun, which is why the menu then opens with Sigrun as the current
            // profile.
            for (int i = 0; i < players.Length; i++)
            {
                ProfileManager.CreateProfile(players[i]);
                ProfileManager.SetString("PlayerName" + i, players[i]);
                ProfileManager.SetString("last_player_name", players[i]);
            }
        }

        void ToMenu()
        {
            // Fails the test if the menu object has not appeared within 30 seconds of run time;
            // one more frame runs before its transform is read.
            Assert.True(Driver.RunUntil(() => Object.FindObjectOfType<CMainMenuScene>() != null, 30f));
            Driver.Frame();
            _menu = Object.FindObjectOfType<CMainMenuScene>().transform;
        }

        void Menu(params string[] players)
        {
            // Profiles are saved after Boot and before the menu is reached, so the menu finds them
            // when it starts; passing no names gives a first run with no players.
            Boot();
            SavePlayers(players);
            ToMenu();
        }

        /// <summary>
        /// Unity's Transform.Find returns null for a wrong path, so a mistyped path fails here with
        /// a null reference rather than an assertion.
        /// </summary>
        T Find<T>(string path) where T : Component => _menu.Find(path).GetComponent<T>();
        bool Shown(string path) => _menu.Find(path).gameObject.activeInHierarchy;
        void Click(string path) => Driver.Click(_menu.Find(path).gameObject);
        /// <summary>
        /// Empties the create-panel field and appends the name instead of assigning text, so the
        /// field's own input handling applies; the refused-name test expects '*' and '!' to be
        /// dropped this way.
        /// </summary>
        InputField Type(string name)
        {
            var input = Find<InputField>("PlayerPanel/CreatePanel/InputField");
            input.text = "";
            input.Append(name);
            return input;
        }
        /// <summary>
        /// Texts of the three player slots in order; an empty slot reads as an empty string.
        /// </summary>
        string[] Slots => Enumerable.Range(0, 3).Select(i => Find<Text>("PlayerPanel/PlayersPanel/Slot (" + i + ")/Text").text).ToArray();

        [Fact]
        public void MenuButtonsOpenTheMapTheCartoonsAndTheExtrasThroughTheLoadingScreenAndQuitEnds()
        {
            Menu("Astrid");
            GameController.CurrentLevelNumber = 7;
            foreach (var (button, scene) in new[] { ("Play_button", "MapScene"), ("Cartoons_button", "AllCartoon"), ("Extras_button", "CollectorsContent") })
            {
                Click("Buttons/" + button);
                Assert.Equal("LoadingScene", Driver.ActiveScene);
                Assert.True(Driver.RunUntil(() => Driver.ActiveScene == scene, 5f));
                game.SceneManager.Instance.MoveToScene("MainMenuScene");
                ToMenu();
            }
            Assert.Equal(1, GameController.CurrentLevelNumber);
            Click("Buttons/Quit_button");
            Assert.True(Application.IsQuitting);
        }

        [Fact]
        public void TheCollectionStaysClosedUntilItsLevelHasAMedal()
        {
            Menu("Astrid");
            Click("Buttons/Collection_button");
            Assert.True(Shown("collection_close_panel"));
            Driver.Frames(5);
            Assert.Equal("MainMenuScene", Driver.ActiveScene);
            Driver.PressKey(KeyCode.Escape);

            ProfileProperty.SetLevelMedal(61, 1);
            Click("Buttons/Collection_button");
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "MapScene", 5f));
            Assert.Equal(1001, GameController.CurrentLevelNumber);
        }

        [Fact]
        public void CheatKeysOnTheMenuClearTheCheatFlags()
        {
            Boot();
            Resources.Load<GameControllerConfig>("GameControllerConfig")._buildsType = BUILDS_TYPE.CHEATS | BUILDS_TYPE.MAP_CHEATS;
            SavePlayers("Astrid");
            ToMenu();
            Driver.PressKey(KeyCode.M);
            Assert.False(GameController.IsMapCheats);
            Assert.True(GameController.IsGamePlayCheats);
            Driver.PressKey(KeyCode.L);
            Assert.False(GameController.IsGamePlayCheats);
            Click("Buttons/Collection_button");
            Assert.True(Shown("collection_close_panel"));
        }

        [Fact]
        public void OnAFirstStartTheNewPlayerIsSavedAndListed()
        {
            Menu();
            Assert.True(Shown("PlayerPanel/CreatePanel"));
            Assert.Equal("Player", Find<InputField>("PlayerPanel/CreatePanel/InputField").text);
            Assert.False(Find<Button>("PlayerPanel/CreatePanel/Cancel_button").interactable);
            Driver.PressKey(KeyCode.Escape);
            Assert.True(Shown("PlayerPanel/CreatePanel"));
            Type("Astrid");
            Click("PlayerPanel/CreatePanel/Ok_button");
            Assert.False(Shown("PlayerPanel/CreatePanel"));
            Assert.True(File.Exists(ProfileFile("Astrid")));
            Assert.Equal(new[] { "Astrid", "", "" }, Slots);
            Assert.Equal("Welcome, Astrid!", Find<Text>("Buttons/Player_button/Name").text);
            Assert.True(ProfileCommonProperty.CheckShowHint());
            Click("PlayerPanel/PlayersPanel/Buttons/Select_button");
            Assert.False(Shown("PlayerPanel"));
            Assert.True(Find<Button>("Buttons/Play_button").interactable);
        }

        [Fact]
        public void ANameWithOtherCharactersAnEmptyNameOrATakenNameIsRefused()
        {
            Menu("Astrid");
            Click("Buttons/Player_button");
            Click("PlayerPanel/PlayersPanel/Buttons/Create_button");
            var ok = Find<Button>("PlayerPanel/CreatePanel/Ok_button");
            Assert.Equal("Bjrn", Type("Bj*rn!").text);
            Assert.True(ok.interactable);
            Type("astrid");
            Assert.False(ok.interactable);
            Type("");
            Assert.False(ok.interactable);
            Click("PlayerPanel/CreatePanel/Ok_button");
            Assert.Equal(new[] { "Astrid", "", "" }, Slots);
        }

        [Fact]
        public void SelectingAPlayerLoadsItsProfileAndDeletingOneRemovesItsFileAndSlot()
        {
            Boot();
            SavePlayers("Astrid", "Bjorn", "Sigrun");
            ProfileManager.LoadProfile("Astrid");
            ProfileProperty.SetLevelMedal(2, 3);
            ProfileManager.SaveProfile();
            ToMenu();
            Assert.Equal("Sigrun", ProfileManager.GetCurrentProfileName());
            Click("Buttons/Player_button");
            Click("PlayerPanel/PlayersPanel/Slot (0)");
            Click("PlayerPanel/PlayersPanel/Buttons/Select_button");
            Assert.Equal("Astrid", ProfileManager.GetCurrentProfileName());
            Assert.Equal(3, ProfileProperty.GetLevelMedal(2));
            Assert.Equal("Welcome, Astrid!", Find<Text>("Buttons/Player_button/Name").text);

            Click("Buttons/Player_button");
            // The current player's slot is highlighted, and Create is disabled while all three
            // slots are full. Deleting slot 1 removes the file, moves Sigrun up, clears the key
            // for the third slot and enables Create again.
            Assert.True(Find<Image>("PlayerPanel/PlayersPanel/Slot (0)").enabled);
            Assert.False(Find<Button>("PlayerPanel/PlayersPanel/Buttons/Create_button").interactable);
            Click("PlayerPanel/PlayersPanel/Slot (1)");
            Click("PlayerPanel/PlayersPanel/Buttons/Delete_button");
            Assert.False(File.Exists(ProfileFile("Bjorn")));
            Assert.Equal(new[] { "Astrid", "Sigrun", "" }, Slots);
            Assert.False(ProfileManager.HasKey("PlayerName2"));
            Assert.True(Find<Button>("PlayerPanel/PlayersPanel/Buttons/Create_button").interactable);
        }

        [Fact]
        public void MissingOrDamagedProfilesAreDroppedFromTheListAndReported()
        {
            Boot();
            SavePlayers("Astrid", "Bjorn", "Sigrun");
            var bytes = File.ReadAllBytes(ProfileFile("Bjorn"));
            // XOR with 0x20 flips one bit of the middle byte, changing the file's content while
            // keeping its length.
            bytes[bytes.Length / 2] ^= 0x20;
            File.WriteAllBytes(ProfileFile("Bjorn"), bytes);
            File.Delete(ProfileFile("Sigrun"));
            ToMenu();
            Assert.True(Shown("PlayerPanel/MessagePanel"));
            Assert.Equal("The saved games of Bjorn, Sigrun are damaged and have been removed.", Find<Text>("PlayerPanel/MessagePanel/Text").text);
            Assert.Equal(new[] { "Astrid", "", "" }, Slots);
            Assert.False(File.Exists(ProfileFile("Bjorn")));
            Assert.Equal("Astrid", ProfileManager.GetCurrentProfileName());

            File.Delete(ProfileFile("Astrid"));
            Driver.LoadScene("MainMenuScene");
            ToMenu();
            Assert.Equal("The saved game of Astrid is damaged and has been removed.", Find<Text>("PlayerPanel/MessagePanel/Text").text);
            Assert.Equal(new[] { "", "", "" }, Slots);
        }

        [Fact]
        public void AModeToggleSetsTheDifficultyThatSuffixesThePlayersKeys()
        {
            Menu("Astrid", "Bjorn");
            Click("Buttons/Player_button");
            Assert.True(Find<Toggle>("PlayerPanel/PlayersPanel/Modes/Easy").isOn);
            Click("PlayerPanel/PlayersPanel/Modes/Hard");
            Assert.False(Find<Toggle>("PlayerPanel/PlayersPanel/Modes/Easy").isOn);
            Assert.Equal(DIFFICULTY_NAMES.HARD, ProfileManager.CurrentProfileDifficulty);
            ProfileProperty.SetLevelMedal(3, 2);
            Assert.Equal(2, ProfileManager.GetCommonProperty("level3_medalHARD"));

            ProfileManager.LoadProfile("Astrid");
            Assert.Equal(DIFFICULTY_NAMES.EASY, ProfileManager.CurrentProfileDifficulty);
            ProfileManager.LoadProfile("Bjorn");
            Assert.Equal(DIFFICULTY_NAMES.HARD, ProfileManager.CurrentProfileDifficulty);
        }

        [Fact]
        public void SettingsChangeTheLiveVolumesCursorHintsAndScreenModeAndAreSaved()
        {
            Menu("Astrid");
            var hint = Driver.Object("Hint");
            Driver.Add<CTutorialHint>(hint);
            hint.SetActive(true);
            Assert.NotNull(Cursor.Texture);
            Click("Buttons/Settings_button");
            Assert.Equal(0.5f, Find<Slider>("SettingsPanel/Sound").value);
            Find<Slider>("SettingsPanel/Sound").value = 0.8f;
            Find<Slider>("SettingsPanel/Music").value = 0.3f;
            Assert.Equal(0.8f, _menu.Find("SettingsPanel").GetComponent<AudioSource>().volume);
            Assert.Equal(0.3f, GameObject.Find("SoundManager").GetComponents<AudioSource>().Single(s => s.loop).volume);
            Click("SettingsPanel/Cursor");
            Assert.Null(Cursor.Texture);
            Click("SettingsPanel/Hints");
            Assert.False(hint.activeSelf);
            Click("SettingsPanel/FullScreen");
            Assert.False(Screen.fullScreen);
            Click("SettingsPanel/Ok_button");

            ProfileManager.LoadProfile("Astrid");
            Assert.Equal((80, 30), (ProfileManager.GetCommonProperty("sound_volume"), ProfileManager.GetCommonProperty("music_volume")));
            Assert.False(ProfileCommonProperty.CheckShowHint());
            Click("Buttons/Settings_button");
            Assert.Equal((0.8f, true, false, false), (Find<Slider>("SettingsPanel/Sound").value, Find<Toggle>("SettingsPanel/Cursor").isOn,
                Find<Toggle>("SettingsPanel/Hints").isOn, Find<Toggle>("SettingsPanel/FullScreen").isOn));
            Click("SettingsPanel/Hints");
            Assert.True(ProfileCommonProperty.CheckShowHint());
        }

        [Fact]
        public void TheSavedWindowModeIsAppliedAtStartAndAChangeFromOutsideIsSaved()
        {
            Boot();
            ProfileManager.SetString("FullScreen", "0");
            Restart();
            Boot();
            Assert.False(Screen.fullScreen);
            Assert.Equal((1440, 810), (Screen.width, Screen.height));
            Screen.fullScreen = true;
            Driver.Frame();
            Assert.Equal("1", ProfileManager.GetString("FullScreen"));
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        }

        [Fact]
        public void FullScreenFitsTheMonitorBetween4To3And16To9AndASmallMonitorGetsNoWindow()
        {
            foreach (var (w, h, windowed, expected) in new[] { (2560, 1080, false, (1920, 1080, true)), (1280, 1024, false, (1280, 960, true)), (800, 600, true, (800, 600, true)) })
            {
                // The window setting is saved in one boot, and the monitor resolution is set
                // before the next Boot, so both are in place when the game starts.
                Restart();
                Boot();
                ProfileManager.SetString("FullScreen", windowed ? "0" : "1");
                Restart();
                Screen.currentResolution = new Resolution { width = w, height = h };
                Boot();
                Assert.Equal(expected, (Screen.width, Screen.height, Screen.fullScreen));
            }
        }

        /// <summary>
        /// Builds the AllCartoon scene in code: a canvas with one Text, and two CCartoonScene
        /// objects that each read their strings by their own key prefix. Cartoon1 points to
        /// Cartoon2 as its next cartoon, and only Cartoon1 is activated here.
        /// </summary>
        void BuildCartoons()
        {
            var canvas = Host.Scenes.Ui<Canvas>("Canvas");
            Host.Scenes.Ui<Text>("Text", canvas.transform);
            var second = Driver.Object("Cartoon2");
            second.AddComponent<Animator>();
            var next = Driver.Add<CCartoonScene>(second, ("StringsKey", "Cartoon2_"));
            var first = Driver.Object("Cartoon1");
            first.AddComponent<Animator>();
            Driver.Add<CCartoonScene>(first, ("StringsKey", "Cartoon1_"), ("NextCartoon", next));
            first.SetActive(true);
        }

        [Fact]
        public void ACartoonTurnsItsPagesThenShowsTheNextCartoonThenLoadsTheStoredScene()
        {
            Menu("Astrid");
            Driver.RegisterScene("AllCartoon", BuildCartoons);
            ProfileManager.SetString("AfterCartooneScene", "MainMenuScene");
            Click("Buttons/Cartoons_button");
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "AllCartoon", 5f));
            Driver.Frame();
            var text = Object.FindObjectOfType<Canvas>().transform.Find("Text").GetComponent<Text>();
            Assert.Equal("Long ago the nine worlds were at peace.", text.text);
            Driver.Run(10.1f);
            Assert.Equal("Then the winter came and did not leave.", text.text);
            Driver.Click(text.gameObject);
            Driver.Frame();
            Assert.False(GameObject.Find("Cartoon1"));
            Assert.Equal("The village set out to rebuild what was lost.", text.text);
            Driver.Run(0.2f);
            Driver.Click(text.gameObject);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "MainMenuScene", 5f));
        }

        [Fact]
        public void CreditsMakeAHeaderOrBodyLineOfEachAuthorsTextAndScroll()
        {
            Menu("Astrid");
            Click("Buttons/Credits_button");
            var lines = _menu.Find("CreditsPanel/Lines");
            Assert.Equal(new[] { "Body:", "Header:Team", "Body:Game design", "Body:Programming", "Body:", "Header:Thanks", "Body:Everyone who played" },
                lines.GetComponentsInChildren<Text>().Select(t => t.name.Replace("(Clone)", "") + ":" + t.text));
            Driver.Frames(2);
            var y = ((RectTransform)lines).anchoredPosition.y;
            Driver.Run(1f);
            Assert.Equal(y + 100, ((RectTransform)lines).anchoredPosition.y, 0);
        }

        [Fact]
        public void EscapeClosesTheTopmostPanelOnlyAndAnOpenPanelBlocksItsParentsButtons()
        {
            Menu("Astrid", "Bjorn");
            Click("Buttons/Player_button");
            Assert.False(Find<Button>("Buttons/Play_button").interactable);
            Click("Buttons/Play_button");
            Click("PlayerPanel/PlayersPanel/Buttons/Create_button");
            Assert.False(Find<Button>("PlayerPanel/PlayersPanel/Buttons/Select_button").interactable);
            Driver.PressKey(KeyCode.Escape);
            Assert.False(Shown("PlayerPanel/CreatePanel"));
            Assert.True(Shown("PlayerPanel"));
            Driver.PressKey(KeyCode.Escape);
            Assert.False(Shown("PlayerPanel"));
            Assert.True(Find<Button>("Buttons/Play_button").interactable);
            Driver.PressKey(KeyCode.Escape);
            Assert.True(Shown("Buttons"));
            Assert.Equal("MainMenuScene", Driver.ActiveScene);
        }
    }
}
