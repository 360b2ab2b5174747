/*
 * Builds the collector's scene in code and checks its panels. The scene holds a message panel and
 * wallpaper, soundtrack, owl, character and guide panels under one panel switcher. BuildContent is
 * registered with the Driver as CollectorsContent and runs when Open loads it after Boot. The
 * fields keep handles into that tree, so tests click buttons by path and read texts.
 * CollectorsLevelTests reuses Display and OldGuide to place the same guide parts in a playing
 * level.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using game;
using static Host.Scenes;
using static Game.Tests.CollectorsTests;

namespace Game.Tests
{
    public class CollectorsTests : GameTest
    {
        // The collector's scene's objects, as its scene file would hold them (filled when it loads).
        Transform _root;
        /// <summary>
        /// Panels by name. The menu buttons and the one-panel-at-a-time check both walk this map.
        /// </summary>
        readonly Dictionary<string, GameObject> _panels = new Dictionary<string, GameObject>();
        /// <summary>
        /// The walkthrough toggles in level order, Level1 first.
        /// </summary>
        readonly List<ToggleSpriteSwap> _guides = new List<ToggleSpriteSwap>();
        /// <summary>
        /// The object carrying DisableIfNotCE, read to see whether the build config switched it
        /// off.
        /// </summary>
        GameObject _ceOnly;
        /// <summary>
        /// The message panel's text, checked after each save.
        /// </summary>
        Text _message;

        /// <summary>
        /// progress runs after Boot has set up the profile and before the scene loads, so the
        /// panels see it when they first read it. The last frame lets the new scene's components
        /// start.
        /// </summary>
        void Open(System.Action progress = null)
        {
            Boot();
            Driver.RegisterScene("CollectorsContent", BuildContent);
            progress?.Invoke();
            Driver.LoadScene("CollectorsContent");
            Driver.Frame();
        }

        void BuildContent()
        {
            // Emptied so both collections hold only the objects of the latest build.
            _panels.Clear();
            _guides.Clear();
            var canvas = Driver.Object("Canvas", null, true);
            _root = canvas.transform;
            // Templates such as the track row and owl models live under Prefabs, apart from the
            // panels.
            var prefabs = Driver.Object("Prefabs", _root, true).transform;
            // The message panel finds its text while active, then waits closed.
            var messages = Driver.Object("MessagePanel", _root, true);
            var simple = Node("SimpleMessagePanel", messages.transform);
            _message = Ui<Text>("Text", simple);
            // Each tuple pairs a field name on the added component with its value. The wallpaper
            // and soundtrack panels get this MessagePanel the same way.
            var message = Driver.Add<MessagePanel>(messages, ("SimpleMessagePanel", simple.gameObject));
            messages.SetActive(true);

            var wallpapers = Panel("Wallpapers");
            var wallpaper = Driver.Add<WallpapersPanelCE>(wallpapers, ("CurrentWallpaperImage", Ui<Image>("Image", wallpapers.transform)),
                ("CurrentWallpaperText", Ui<Text>("Counter", wallpapers.transform)), ("MessagePanel", message));
            Btn("Next", wallpapers.transform, wallpaper.NextWallpaper);
            Btn("Previous", wallpapers.transform, wallpaper.PreviousWallpaper);
            Btn("Save", wallpapers.transform, wallpaper.SaveCurrentWallpaper);

            var music = Panel("Soundtrack");
            // allowSwitchOff lets every track toggle be off at once, as happens when the playing
            // track is turned off.
            music.AddComponent<ToggleGroup>().allowSwitchOff = true;
            var row = Node("Track", prefabs);
            Ui<Text>("Title", row);
            Ui<Image>("Play", row).gameObject.AddComponent<Toggle>();
            Ui<Button>("Save", row);
            // Each clip has seconds × 44100 samples at 44100 Hz mono, so Theme is 88200 samples
            // long and lasts 2 seconds, and Battle lasts 3. The soundtrack tests time the change
            // to the next track by these lengths.
            var tracks = new[] { ("Theme", 2f), ("Battle", 3f) }.Select(t => Asset<MusicTrackItem>(t.Item1, i =>
            {
                i.MusicTrack = AudioClip.Create(t.Item1, (int)(t.Item2 * 44100), 1, 44100, false);
                i.Filename = t.Item1;
            })).ToList();
            // The row template holds Title text, a Play toggle and a Save button, which the tests
            // find by name in each row.
            Driver.Add<MusicListCe>(music, ("MusicTracks", tracks), ("MusicTrackPrefab", row.gameObject), ("MessagePanel", message));

            var owls = Panel("Owls");
            // Two owls. Each has a not-collected texture and a model prefab whose material shows
            // its own owl texture.
            Driver.Add<OwlCollectionPanel>(owls, ("Owls", Enumerable.Range(1, 2).Select(n => Asset<OwlItem>("Owl" + n, i =>
            {
                i.NotCollected = Resources.Load<Texture2D>("Owls/not_collected");
                i.Owl = Node("OwlPrefab" + n, prefabs).gameObject;
                var model = Node("Model", i.Owl.transform).gameObject;
                model.AddComponent<Animator>();
                model.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { mainTexture = Resources.Load<Texture2D>("Owls/owl" + n) };
            })).ToList()));

            var characters = Panel("Characters");
            var gallery = Driver.Add<CharactersPanel>(characters, ("CharacterImage", Ui<Image>("Image", characters.transform)),
                ("CharacterDescription", Ui<Text>("Description", characters.transform)), ("NavigationCounter", Ui<Text>("Counter", characters.transform)),
                ("CharactersData", new[] { "smith", "seer" }.Select(n => Asset<CharacterItem>(n, i =>
                {
                    i.CharacterImage = Resources.Load<Sprite>("Characters/" + n);
                    i.NameKey = "char_" + n + "_name";
                    i.DescriptionKey = "char_" + n + "_text";
                })).ToList()));
            Btn("Next", characters.transform, gallery.NextCharacter);
            Btn("Previous", characters.transform, gallery.PreviousCharacter);

            var guide = Panel("Guide");
            Display(guide.transform);
            var group = Ui<ToggleGroup>("Levels", guide.transform);
            // Level 1's walkthrough is a resource asset with its text and screenshot. Level 2 is
            // an empty asset holding only its number.
            foreach (var item in new[] { Resources.Load<WalkthroughItem>("Walkthroughs/Level1"), Asset<WalkthroughItem>("Level2", i => i.LevelNumber = 2) })
            {
                // The toggle object is named after the level number, for example Level2.
                var go = Driver.Object("Level" + item.LevelNumber, group.transform, true);
                go.AddComponent<Image>();
                var toggle = go.AddComponent<ToggleSpriteSwap>();
                toggle.group = group;
                toggle.StateOnSprite = Resources.Load<Sprite>("Guide/selected");
                Ui<Text>("Label", go.transform);
                Driver.Add<GuideButton>(go, ("WalkthroughData", item));
                go.SetActive(true);
                _guides.Add(toggle);
            }
            OldGuide(Node("OldGuide", guide.transform));

            // The wallpapers panel is the one shown first.
            var ce = Driver.Add<PanelCeController>(canvas, ("InitialActivePanel", wallpapers));
            var menu = Node("Menu", _root);
            // One menu button per panel, named like the panel, so Menu/Soundtrack shows the
            // soundtrack. MainMenu leaves the scene.
            foreach (var panel in _panels)
                Btn(panel.Key, menu, () => ce.ActiveOnscreenPanel = panel.Value);
            Btn("MainMenu", menu, ce.ToMainMenu);
            _ceOnly = Driver.Object("Extras", _root, true);
            _ceOnly.AddComponent<DisableIfNotCE>();
            _ceOnly.SetActive(true);
            canvas.SetActive(true);
            message.HideSimpleMessagePanel();
        }

        /// <summary>The panel that shows a walkthrough: screenshot, text and its scroll bar.</summary>
        internal static void Display(Transform parent)
        {
            // Shared through using static with CollectorsLevelTests, which puts this display into
            // a level's in-game menu.
            var display = Driver.Object("Display", parent, true);
            Driver.Add<GuideDisplayPanel>(display, ("WalkthroughImage", Ui<Image>("Screenshot", display.transform)),
                ("WalkthroughText", Ui<Text>("Text", display.transform)));
            Ui<Scrollbar>("Scrollbar", display.transform);
            display.SetActive(true);
        }

        /// <summary>The older guide: a page of level names, a pointer, up and down buttons, a screenshot and the texts.</summary>
        internal static void OldGuide(Transform guide)
        {
            Ui<Text>("CurentLevel", guide);
            Ui<Image>("ScreenImage", guide);
            var levels = Node("Levels", guide);
            // Five level-name rows, each 20 units below the last: Name0 at y 0 and Name4 at y -80.
            for (int i = 0; i < 5; i++)
                Ui<Text>("Name" + i, levels).rectTransform.anchoredPosition = new Vector2(0, -20 * i);
            Ui<Image>("Pointer", levels);
            Ui<Button>("ButtonUP", levels);
            Ui<Button>("ButtonDown", levels);
            var strings = Ui<ScrollRect>("Strings", guide);
            strings.verticalScrollbar = Ui<Scrollbar>("Scrollbar", strings.transform);
            Ui<Text>("task_body", strings.transform);
            Ui<Text>("strategy_body", strings.transform);
            // The guide is switched off before Driver.Add and on again after it, so the
            // controller's Unity start-up, deferred on an inactive object, sees Strings already
            // set.
            guide.gameObject.SetActive(false);
            Driver.Add<GuidePanelController>(guide.gameObject, ("Strings", strings.transform));
            guide.gameObject.SetActive(true);
        }

        /// <summary>
        /// Registers the new object in _panels under its name and returns it.
        /// </summary>
        GameObject Panel(string name) => _panels[name] = Driver.Object(name, _root, true);

        /// <summary>
        /// Creates a ScriptableObject data asset in memory, names it, and lets the caller fill its
        /// fields.
        /// </summary>
        static T Asset<T>(string name, System.Action<T> fill) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            fill(asset);
            return asset;
        }

        /// <summary>
        /// Paths are relative to the canvas, for example Wallpapers/Next.
        /// </summary>
        void Click(string path) => Driver.Click(_root.Find(path).gameObject);
        string Text(string path) => _root.Find(path).GetComponent<Text>().text;

        [Fact]
        public void WallpapersStepWithACounterAndSaveBothSizesToThePicturesFolderOnce()
        {
            Open();
            // The counter stops at the ends: Next on 2/2 and Previous on 1/2 leave it as it is.
            Assert.Equal("1/2", Text("Wallpapers/Counter"));
            var first = _root.Find("Wallpapers/Image").GetComponent<Image>().sprite;
            Click("Wallpapers/Next");
            Assert.Equal("2/2", Text("Wallpapers/Counter"));
            Click("Wallpapers/Next");
            Assert.Equal("2/2", Text("Wallpapers/Counter"));
            Click("Wallpapers/Previous");
            Click("Wallpapers/Previous");
            Assert.Equal("1/2", Text("Wallpapers/Counter"));
            Assert.Same(first, _root.Find("Wallpapers/Image").GetComponent<Image>().sprite);

            Click("Wallpapers/Save");
            var folder = GameController.ImagesSavePath;
            // The save folder has to lie inside the test home.
            Assert.StartsWith(Home, folder);
            // Sorted by name, the 16x9 file comes before the 4x3 one because '1' sorts before '4'.
            var saved = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            Assert.Equal(2, saved.Length);
            // The wallpaper's own name is cut out of the first file by dropping the product name,
            // its space and the " 16x9.png" ending. That name then finds the source picture.
            var name = saved[0].Substring(Application.productName.Length + 1).Replace(" 16x9.png", "");
            Assert.Equal(new[] { $"{Application.productName} {name} 16x9.png", $"{Application.productName} {name} 4x3.png" }, saved);
            var source = Path.Combine(Application.streamingAssetsPath, "Wallpapers/1920X1080", name + ".png");
            // The 16x9 file must be a byte-for-byte copy of the 1920X1080 source.
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(folder, saved[0])));
            Assert.Equal("The files are saved to " + folder, _message.text);
            Assert.True(_message.gameObject.activeInHierarchy);

            // A second save leaves an already existing file as it is.
            File.WriteAllText(Path.Combine(folder, saved[1]), "mine");
            Click("Wallpapers/Save");
            Assert.Equal("mine", File.ReadAllText(Path.Combine(folder, saved[1])));
        }

        [Fact]
        public void TheSoundtrackPlaysOneTrackAtATimeInPlaceOfTheMusicFollowsOnSavesAndGivesTheMusicBack()
        {
            Open();
            // _music is SoundManager's private music source, read through the Driver.
            var music = Driver.Get<AudioSource>(Object.FindObjectOfType<SoundManager>(), "_music");
            Assert.True(music.isPlaying);
            Click("Menu/Soundtrack");
            var rows = Enumerable.Range(0, 2).Select(i => _root.Find("Soundtrack").GetChild(i)).ToArray();
            Assert.Equal(new[] { "Theme", "Battle" }, rows.Select(r => r.Find("Title").GetComponent<Text>().text));
            // Playing a row pauses the game music rather than stopping it.
            Driver.Click(rows[0].Find("Play"));
            var player = Driver.Get<AudioSource>(_root.Find("Soundtrack").GetComponent<MusicListCe>(), "_audioSource");
            Assert.True(music.isPaused);
            Assert.Equal("Theme", player.clip.name);
            Assert.True(player.isPlaying);
            // Theme lasts 2 seconds, so after 2 seconds Battle plays and only its toggle is on.
            Driver.Run(2f);
            Assert.Equal("Battle", player.clip.name);
            Assert.True(player.isPlaying);
            Assert.Equal(new[] { false, true }, rows.Select(r => r.Find("Play").GetComponent<Toggle>().isOn));

            Driver.Click(rows[0].Find("Save"));
            // The saved track is named from the product name and the track's Filename and copied
            // from StreamingAssets/Music.
            var saved = Path.Combine(GameController.AudioSavePath, Application.productName + " Theme.mp3");
            Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "Music/Theme.mp3")), File.ReadAllBytes(saved));
            Assert.Equal("The file is saved to " + GameController.AudioSavePath, _message.text);

            // Leaving the panel stops the list's player and resumes the game music on its MainMenu
            // clip.
            Click("Menu/Owls");
            Assert.False(player.isPlaying);
            Assert.True(music.isPlaying);
            Assert.Equal("MainMenu", music.clip.name);
        }

        [Fact]
        public void OwlsWhosePieceWasFoundAreAliveAndTheOthersShowTheNotCollectedTexture()
        {
            // SetOwlLevel(2, 1) before the load marks owl 2 as found and leaves owl 1 not found.
            Open(() => ProfileProperty.SetOwlLevel(2, 1));
            Click("Menu/Owls");
            var owls = _root.Find("Owls");
            Assert.Equal(2, owls.childCount);
            Renderer Model(int i) => owls.GetChild(i).GetComponentInChildren<MeshRenderer>();
            Assert.False(owls.GetChild(0).GetComponentInChildren<Animator>().enabled);
            Assert.Equal("not_collected", Model(0).sharedMaterial.mainTexture.name);
            // Only the shown copy gets the not-collected texture, while the prefab's own model
            // keeps owl1.
            Assert.Equal("owl1", _root.Find("Prefabs/OwlPrefab1/Model").GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);
            Assert.True(owls.GetChild(1).GetComponentInChildren<Animator>().enabled);
            Assert.Equal("owl2", Model(1).sharedMaterial.mainTexture.name);
        }

        [Fact]
        public void CharactersStepWithTheirPictureNameDescriptionAndCounter()
        {
            Open();
            Click("Menu/Characters");
            // The description joins the character's name and description text with " - ".
            Assert.Equal("Brynja - The village smith.", Text("Characters/Description"));
            Assert.Equal("1/2", Text("Characters/Counter"));
            // Previous on the first character and a second Next on the last keep the counter in
            // range.
            Click("Characters/Previous");
            Assert.Equal("1/2", Text("Characters/Counter"));
            Click("Characters/Next");
            Click("Characters/Next");
            Assert.Equal("Olvir - He reads the runes.", Text("Characters/Description"));
            Assert.Equal("2/2", Text("Characters/Counter"));
            Assert.Equal("seer", _root.Find("Characters/Image").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void TheGuideOpensLevelsWithAMedalAndShowsTheirWalkthroughAndTheOlderGuidePagesThroughTheLevels()
        {
            // A medal on level 1, written before the load, opens that level in the guide.
            Open(() => ProfileProperty.SetLevelMedal(1, 2));
            Click("Menu/Guide");
            // One more frame lets the guide's toggles settle after the panel is shown.
            Driver.Frame();
            Assert.Equal("Level 1", _guides[0].GetComponentInChildren<Text>().text);
            Assert.True(_guides[0].isOn);
            Assert.False(_guides[1].interactable);
            Assert.Equal("selected", _guides[0].image.sprite.name);
            var display = _root.Find("Guide/Display");
            Assert.Equal("Level1_screen", display.Find("Screenshot").GetComponent<Image>().sprite.name);
            // The walkthrough text is built line by line: level name, a blank line, Goals: with
            // each goal, a blank line, the numbered steps, and a closing newline.
            Assert.Equal(new[] { "Level 1", "", "Goals:", " - Gather 10 food", " - Build the hall", "",
                "1) Send a worker to the farm.", "2) Build the hall with the wood.", "" }, Text("Guide/Display/Text").Split('\n'));
            // Level 2 has no medal, so clicking its toggle does not turn it on.
            Driver.Click(_guides[1]);
            Assert.False(_guides[1].isOn);

            var old = _root.Find("Guide/OldGuide").GetComponent<GuidePanelController>();
            Assert.Equal("Level 1", Text("Guide/OldGuide/CurentLevel"));
            Assert.Equal("Feed the village.", Text("Guide/OldGuide/Strings/task_body"));
            // The older guide is driven through its own methods. Moving one group and picking
            // index 1 must show the Level 7 page, its strategy text and screenshot.
            old.moveGroup(1);
            old.SetActivIndexByCurentGroup(1);
            Assert.Equal("Level 7", Text("Guide/OldGuide/CurentLevel"));
            Assert.Equal("Keep two workers on the wood.", Text("Guide/OldGuide/Strings/strategy_body"));
            Assert.Equal("7_VH3_Sign", _root.Find("Guide/OldGuide/ScreenImage").GetComponent<Image>().sprite.name);
            // Twelve more moves reach the end, where the last row names the last level and Down is
            // no longer interactable.
            for (int i = 0; i < 12; i++) old.moveGroup(1);
            Assert.Equal("Level B15", Text("Guide/OldGuide/Levels/Name4"));
            Assert.False(_root.Find("Guide/OldGuide/Levels/ButtonDown").GetComponent<Button>().interactable);
        }

        [Fact]
        public void OnePanelShowsAtATimeAndTheButtonGoesBackToTheMainMenu()
        {
            Open();
            Assert.True(_panels["Wallpapers"].activeSelf);
            // With the default config the extras object stays on.
            Assert.True(_ceOnly.activeSelf);
            Click("Menu/Characters");
            // Only the chosen panel is active.
            Assert.Equal(new[] { "Characters" }, _panels.Where(p => p.Value.activeSelf).Select(p => p.Key));
            Click("Menu/MainMenu");
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "MainMenuScene", 10f));
        }

        [Fact]
        public void ABuildWithoutTheCollectionFlagSwitchesCollectorOnlyObjectsOff()
        {
            // CopyAssets gives this test its own copy of the config, so renaming COLLECTION to
            // CHEATS affects only this boot.
            var config = Path.Combine(CopyAssets(), "Resources/GameControllerConfig.json");
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"COLLECTION\"", "\"CHEATS\""));
            Open();
            Assert.False(_ceOnly.activeSelf);
        }

        [Fact]
        public void TheLastTrackIsFollowedByTheFirstATrackTurnedOffStaysOffAndNothingFollowsWithoutFocus()
        {
            Open();
            Click("Menu/Soundtrack");
            var list = _root.Find("Soundtrack").GetComponent<MusicListCe>();
            Toggle Play(int i) => _root.Find("Soundtrack").GetChild(i).Find("Play").GetComponent<Toggle>();
            var player = Driver.Get<AudioSource>(list, "_audioSource");
            // Battle lasts 3 seconds, so after 3 seconds the list wraps to Theme and turns its
            // toggle on.
            Driver.Click(Play(1));
            Driver.Run(3f);
            Assert.True(Play(0).isOn);
            Assert.Equal("Theme", player.clip.name);
            // Turning off the playing track's toggle stops it, and no track follows.
            Driver.Click(Play(0));
            Driver.Run(3f);
            Assert.False(player.isPlaying || Play(0).isOn || Play(1).isOn);

            Driver.Click(Play(0));
            // Without focus no next track is turned on during 3 seconds. Once focus returns,
            // Battle follows within one frame.
            Driver.Send(list, "OnApplicationFocus", false);
            Driver.Run(3f);
            Assert.False(Play(1).isOn);
            Driver.Send(list, "OnApplicationFocus", true);
            Driver.Frame();
            Assert.True(Play(1).isOn);
            Assert.Equal("Battle", player.clip.name);
        }

        [Fact]
        public void AWallpaperWithoutItsWideFileSavesTheOtherAndStillTellsTheFolder()
        {
            // Without the 1920X1080 folder only the 4x3 file is written, and the message still
            // names the folder.
            Directory.Delete(Path.Combine(CopyAssets(), "StreamingAssets/Wallpapers/1920X1080"), true);
            Open();
            Click("Wallpapers/Save");
            Assert.EndsWith(" 4x3.png", Assert.Single(Directory.GetFiles(GameController.ImagesSavePath)));
            Assert.Equal("The files are saved to " + GameController.ImagesSavePath, _message.text);
        }

        [Fact]
        public void WithoutAMedalOnTheFirstLevelTheGuideChoosesNothing()
        {
            Open();
            Click("Menu/Guide");
            Driver.Frame();
            // Without a medal on level 1 no toggle is chosen, the screenshot is fully transparent
            // and the text is empty.
            Assert.False(_guides[0].interactable || _guides[0].isOn);
            Assert.Equal(Color.clear, _root.Find("Guide/Display/Screenshot").GetComponent<Image>().color);
            Assert.Equal("", Text("Guide/Display/Text"));
        }
    }

    /// <summary>
    /// Plays level 1 with the walkthrough, tips and older guide added by PlayWithGuides.
    /// </summary>
    public class CollectorsLevelTests : LevelTest
    {
        /// <summary>
        /// _guide holds the tips GuideController and _oldGuide the older guide. Both are set by
        /// PlayWithGuides.
        /// </summary>
        GameObject _guide, _oldGuide;

        /// <summary>Level 1 with a walkthrough in its in-game menu, the tips and the older guide, both closed.</summary>
        LevelBuilder PlayWithGuides() => Play(1, b =>
        {
            // The walkthrough sits in the in-game menu with the shared Display panel.
            var walkthrough = Node("Walkthrough", b.InGameMenu.transform);
            walkthrough.gameObject.AddComponent<InGameMenuWalkthrough>();
            Display(walkthrough);
            _guide = Driver.Object("Guide", b.Controller.transform, true);
            // Three markers, Loup0 to Loup2, for the tip pages. InactivColor black marks the pages
            // not shown.
            Driver.Add<GuideController>(_guide, ("IndexText", Ui<Text>("Index", _guide.transform)), ("CurentText", Ui<Text>("Text", _guide.transform)),
                ("Loups", Enumerable.Range(0, 3).Select(i => Ui<Image>("Loup" + i, _guide.transform)).ToList()), ("InactivColor", Color.black));
            var tips = _guide.GetComponent<GuideController>();
            // guide_button opens and closes the tips through OnOff.
            Btn("guide_button", b.Controller.transform, tips.OnOff);
            _oldGuide = Node("OldGuide", b.Controller.transform).gameObject;
            OldGuide(_oldGuide.transform);
            // The older guide starts inactive, and a test switches it on.
            _oldGuide.SetActive(false);
        });

        string Text(GameObject root, string path) => root.transform.Find(path).GetComponent<Text>().text;

        [Fact]
        public void TheInGameMenuShowsTheLevelsWalkthroughAndTheTipsPageWhilePausingTime()
        {
            var level = PlayWithGuides();
            StartPlaying();
            // Opening the in-game menu sets timeScale to 0. Escape closes it before the tips are
            // opened.
            Driver.Click(level.Controller.transform.Find("menu_button"));
            Assert.Equal(0f, Time.timeScale);
            var menu = level.InGameMenu.gameObject;
            Assert.StartsWith("Level 1\n", Text(menu, "Walkthrough/Display/Text"));
            Assert.Equal("Level1_screen", menu.transform.Find("Walkthrough/Display/Screenshot").GetComponent<Image>().sprite.name);
            Driver.PressKey(KeyCode.Escape);

            Driver.Click(level.Controller.transform.Find("guide_button"));
            Assert.Equal(0f, Time.timeScale);
            // Level 1 has two tip pages, so the counter reads 1/2 and the third marker is hidden.
            Assert.Equal("1/2", Text(_guide, "Index"));
            Assert.Equal("Click a building to send a worker.", Text(_guide, "Text"));
            Assert.False(_guide.transform.Find("Loup2").gameObject.activeSelf);
            var tips = _guide.GetComponent<GuideController>();
            // Two GoNext calls stop on the last page, 2/2. Its marker turns white and the first
            // takes InactivColor.
            tips.GoNext();
            tips.GoNext();
            Assert.Equal("2/2", Text(_guide, "Index"));
            Assert.Equal(Color.white, _guide.transform.Find("Loup1").GetComponent<Image>().color);
            Assert.Equal(Color.black, _guide.transform.Find("Loup0").GetComponent<Image>().color);
            // Closing the tips sets timeScale back to 1.
            Driver.Click(level.Controller.transform.Find("guide_button"));
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }

        [Fact]
        public void InALevelTheOlderGuideShowsThatLevelsPageWithoutTheList()
        {
            PlayWithGuides();
            _oldGuide.SetActive(true);
            Driver.Frame();
            // In a level the older guide hides its Levels list and shows only the current level's
            // page.
            Assert.False(_oldGuide.transform.Find("Levels").gameObject.activeSelf);
            Assert.Equal("Level 1", Text(_oldGuide, "CurentLevel"));
            Assert.Equal("Feed the village.", Text(_oldGuide, "Strings/task_body"));
        }
    }
}
