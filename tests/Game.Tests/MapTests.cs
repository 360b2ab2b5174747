/*
 * Builds the map scene in code and checks how it shows level progress, loads levels and cartoons,
 * unlocks the bonus chapter, and handles hover bubbles, gifts, scrolling and awards. BuildMap is
 * registered as the builder for MapScene and stores the objects it creates in the fields below, so
 * tests can assert against them after each load. OpenMap sets the player's progress after Boot but
 * before the scene loads, so the map is built from it. Tests that load level scenes register small
 * builders that create only the award pop-up and the in-game awards object.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using game;
using static Host.Scenes;

namespace Game.Tests
{
    public class MapTests : GameTest
    {
        // The map scene's objects, as its scene file would hold them (filled when "MapScene" loads).
        Transform _map, _move;
        /// <summary>
        /// Level buttons by level id. Each rebuild writes the same ids again, so entries from a
        /// previous load are replaced rather than kept.
        /// </summary>
        readonly Dictionary<int, LevelButton> _levels = new Dictionary<int, LevelButton>();
        MapBubble _bubble;
        BonusChapterButton _bonus;
        PresentRoom _room;
        /// <summary>
        /// Present views in build order: index 0 is level 3's gift, index 1 level 50's. BuildMap
        /// clears the list first, because otherwise a reload would add to the previous load's
        /// entries.
        /// </summary>
        readonly List<PresentView> _gifts = new List<PresentView>();
        /// <summary>
        /// Award components by achievement key, overwritten on each build.
        /// </summary>
        readonly Dictionary<string, Award> _awards = new Dictionary<string, Award>();
        GameObject _awardsWindow;
        RectTransform _popup;
        GameObject _ce;
        CMapScene _scene;
        Button _play;
        readonly Dictionary<string, Button> _cartoons = new Dictionary<string, Button>();

        /// <summary>Boots, sets up the player's progress, then opens the map.</summary>
        void OpenMap(System.Action progress = null)
        {
            Boot();
            Driver.RegisterScene("MapScene", BuildMap);
            // Runs after Boot, so the profile exists, and before loading, so the map is built from
            // this progress.
            progress?.Invoke();
            Driver.LoadScene("MapScene");
            Driver.Frame();
        }

        void BuildMap()
        {
            _gifts.Clear();
            var root = Driver.Object("Map", null, true);
            root.AddComponent<Panel>();
            _map = root.transform;
            var view = Ui<ScrollRect>("ScrollView", _map);
            view.gameObject.AddComponent<MoveImage>();
            view.gameObject.AddComponent<ScrollViewSettings>();
            _move = Node("Move", Node("Viewport", view.transform));
            // Standard levels sit at x = id x 10, y = 5 under Move, so level 3 is at (30, 5, 0).
            // The first test expects Move to be shifted by the negative of that position when
            // level 3 is the furthest open level.
            foreach (var id in new[] { 1, 2, 3, 4, 49, 50 })
                Level<StandartLevelButton>(id, _move, new Vector3(id * 10, 5, 0));
            foreach (var id in new[] { 101, 102 })
                Level<ExtraLevelButton>(id, _move, new Vector3(id, -50, 0));
            // Collection levels and their cartoons live under CE, which ce_button reveals; the
            // tests check whether the map scene starts with CE active.
            _ce = Driver.Object("CE", _map, true);
            foreach (var id in new[] { 1001, 1002 })
                Level<CollectionLevelButton>(id, _ce.transform, new Vector3(id, 0, 0));
            foreach (var name in new[] { "Cartoon_1", "Cartoon_2" }) Cartoon<StandartCartoonLevelButton>(name, _move);
            foreach (var name in new[] { "CeCartoon_1", "CeCartoon_2" }) Cartoon<CeCartoonLevelButton>(name, _ce.transform);
            Ui<Button>("ce_button", _map).onClick.AddListener(() => _ce.SetActive(true));
            _play = Ui<Button>("Play", _map);
            // Play asks the map scene for the last level to play. Tests expect the next level
            // without a medal, and 1001 once the standard levels up to 50 have one.
            _play.onClick.AddListener(() => _scene.PlayLastLevel());

            var bubbles = root.AddComponent<BubleController>();
            _bubble = Driver.Object("MapBubble", _map, true).AddComponent<MapBubble>();
            Ui<Text>("Text", Ui<Image>("Inner", _bubble.transform).transform);
            bubbles.bubble = _bubble;
            // Every level button gets pointer enter and exit entries that show and hide the shared
            // bubble for that button.
            foreach (var button in _levels.Values.Select(l => l.GetComponent<Button>()))
            {
                var trigger = button.gameObject.AddComponent<EventTrigger>();
                On(trigger, EventTriggerType.PointerEnter, () => bubbles.ShowBubble(button));
                On(trigger, EventTriggerType.PointerExit, bubbles.HideBubble);
            }

            var bonus = Driver.Object("BonusChapter", _map, true);
            bonus.AddComponent<Image>();
            // The locked sprite is set as the button's disabled sprite; the bonus test expects the
            // Image to show this same sprite while the chapter is locked.
            bonus.AddComponent<Button>().spriteState = new SpriteState { disabledSprite = Resources.Load<Sprite>("Map/bonus_locked") };
            _bonus = Driver.Add<BonusChapterButton>(bonus, ("BonusChapterRequirementsTooltip", Driver.Object("Tooltip", _map, true)));
            bonus.SetActive(true);

            var room = Driver.Object("PresentRoom", _map, true);
            // The present room is a child panel of the map panel with IsIgnoreEsc set. The gift
            // test expects Escape to be ignored at first and to close the room after five seconds.
            Driver.Add<Panel>(room, ("Parent", root.GetComponent<Panel>()), ("IsIgnoreEsc", true));
            // One gift per listed level, passed as _indexUnlock; a medal on level 3 is what the
            // gift test uses to unlock the first one.
            foreach (var level in new[] { 3, 50 })
            {
                var gift = Driver.Object("Gift" + level, room.transform, true);
                gift.AddComponent<Animator>();
                _gifts.Add(Driver.Add<PresentView>(gift, ("_image", Ui<Image>("Image", gift.transform)), ("_indexUnlock", level)));
                gift.SetActive(true);
            }
            _room = Driver.Add<PresentRoom>(room, ("_present", _gifts.ToList()));

            _awardsWindow = Driver.Object("AwardsWindow", _map, true);
            var awards = Driver.Object("Awards", Node("List", Node("Frame", _awardsWindow.transform)), true);
            // Each award has a key, the count it needs, and whether it gets the hidden sprite.
            // ach_wood needs 10, which gives the board's "Collected: 3/10" when 3 are stored.
            foreach (var (key, need, hidden) in new[] { ("ach_wood", 10, false), ("ach_stars", 2, true), ("ach_beer", 15, true) })
            {
                var go = Driver.Object(key, awards.transform, true);
                go.AddComponent<Image>();
                Ui<Image>("Image", go.transform).sprite = Resources.Load<Sprite>("Awards/" + key);
                foreach (var text in new[] { "name", "text", "result" }) Ui<Text>(text, go.transform);
                _awards[key] = Driver.Add<Award>(go, ("Level", need), ("HideSprite", hidden ? Resources.Load<Sprite>("Awards/hidden") : null));
                go.SetActive(true);
            }
            awards.AddComponent<AwardsControl>();
            awards.SetActive(true);
            _awardsWindow.SetActive(true);
            // The pop-up is made outside the map root, and level scenes build the same object.
            // Tests read its Name text as child index 2, after Icon and Frame.
            _popup = AchievmentPanel();
            var checker = Ui<AchivmentChecker>("AchivmentChecker", _map);
            Ui<CInGameAwards>("InGameAwards", _map);

            // The scene gets the checker and the present room; debug_levels_count is set to 50,
            // the highest standard level built here.
            _scene = Driver.Add<CMapScene>(root, ("achivmentChecker", checker), ("presentRoom", _room), ("debug_levels_count", 50));
            foreach (var level in _levels.Values)
                level.GetComponent<Button>().onClick.AddListener(() => _scene.MoveToGame(level.GetComponent<Button>()));
            root.SetActive(true);
        }

        /// <summary>
        /// Creates a level button of the given type with the children it uses: a number text, an
        /// owl image and three medal objects passed as _medals. The button is stored under its id
        /// and returned.
        /// </summary>
        LevelButton Level<T>(int id, Transform parent, Vector3 position) where T : LevelButton
        {
            var go = Driver.Object("Level_" + id, parent, true);
            go.transform.localPosition = position;
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            Ui<Text>("LevelNumber", go.transform);
            Ui<Image>("Image", Ui<Image>("OwlOnLVL", go.transform).transform);
            var medals = Enumerable.Range(1, 3).Select(i => Driver.Object("Medal" + i, go.transform, true)).ToArray();
            var button = Driver.Add<T>(go, ("_medals", medals));
            go.SetActive(true);
            return _levels[id] = button;
        }

        /// <summary>
        /// Adds a cartoon button whose click first stores MapScene as the scene to return to and
        /// then moves to the cartoon. UnityEvent calls listeners in the order they were added, so
        /// the stored scene is set before the move starts.
        /// </summary>
        void Cartoon<T>(string name, Transform parent) where T : CartoonLevelButton
        {
            var button = Ui<Button>(name, parent);
            Driver.Add<T>(button.gameObject, ("_cartoonButton", button));
            button.onClick.AddListener(() => _scene.SetAfterCartooneScene("MapScene"));
            button.onClick.AddListener(() => _scene.MoveToCartoon(button));
            _cartoons[name] = button;
        }

        /// <summary>
        /// The child order Icon, Frame, Name is what the GetChild(2) reads of the award name depend
        /// on.
        /// </summary>
        static RectTransform AchievmentPanel()
        {
            var panel = Driver.Object("AchievmentPanel", null, true);
            Ui<Image>("Icon", panel.transform);
            Ui<Image>("Frame", panel.transform);
            Ui<Text>("Name", panel.transform);
            panel.SetActive(true);
            return (RectTransform)panel.transform;
        }

        static Transform Node(string name, Transform parent)
        {
            var go = Driver.Object(name, parent, true);
            go.SetActive(true);
            return go.transform;
        }

        /// <summary>
        /// Wraps a parameterless action as an EventTrigger entry, ignoring the event data.
        /// </summary>
        static void On(EventTrigger trigger, EventTriggerType type, UnityEngine.Events.UnityAction action)
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(_ => action());
            trigger.triggers.Add(entry);
        }

        static bool Shown(GameObject medal) => medal.activeSelf;
        /// <summary>
        /// Reads the _medals array back from the level button, in Medal1 to Medal3 order.
        /// </summary>
        GameObject[] Medals(int id) => Driver.Get<GameObject[]>(_levels[id], "_medals");

        [Fact]
        public void TheMapShowsOpenAndLockedLevelsMedalsOwlsNumbersAndScrollsToTheFurthestOpenLevel()
        {
            OpenMap(() =>
            {
                ProfileProperty.SetLevelMedal(1, 3);
                ProfileProperty.SetLevelMedal(2, 1);
                ProfileProperty.SetOwlLevel(2, 1);
            });
            bool Open(int id) => _levels[id].GetComponent<Button>().interactable;
            Assert.True(Open(1) && Open(2) && Open(3) && Open(101) && Open(1001));
            Assert.False(Open(4) || Open(50) || Open(102) || Open(1002));
            Assert.All(Medals(1), m => Assert.True(Shown(m)));
            Assert.Equal(new[] { true, false, false }, Medals(2).Select(Shown));
            Assert.DoesNotContain(Medals(3), Shown);
            Image Owl(int id) => _levels[id].transform.Find("OwlOnLVL/Image").GetComponent<Image>();
            Assert.True(Owl(2).enabled);
            Assert.False(Owl(1).enabled);
            Assert.Equal("2", _levels[1002].transform.Find("LevelNumber").GetComponent<Text>().text);
            Assert.Equal("standart_locked", _levels[4].GetComponent<Image>().sprite.name);
            Assert.Equal("standart_next", _levels[3].GetComponent<Image>().sprite.name);
            Assert.Equal(new Vector3(-30, -5, 0), _move.position);
        }

        [Fact]
        public void ALevelButtonAndPlayLoadTheLevelThroughTheLoadingScreen()
        {
            OpenMap(() => { for (int id = 1; id < 50; id++) ProfileProperty.SetLevelMedal(id, 1); });
            Driver.Click(_play);
            Assert.Equal(50, GameController.CurrentLevelNumber);
            Assert.Equal("LoadingScene", Driver.ActiveScene);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "Level_50", 5f));

            ProfileProperty.SetLevelMedal(50, 1);
            Driver.LoadScene("MapScene");
            Driver.Frame();
            Driver.Click(_levels[2]);
            Assert.Equal(2, GameController.CurrentLevelNumber);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "Level_2", 5f));

            Driver.LoadScene("MapScene");
            Driver.Frame();
            Driver.Click(_play);
            Assert.Equal(1001, GameController.CurrentLevelNumber);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "Level_1001", 5f));
        }

        [Fact]
        public void ACartoonOpensWithItsLevelsMedalAndLoadsItsSceneRememberingTheMap()
        {
            OpenMap();
            Assert.True(_cartoons["Cartoon_1"].interactable);
            Assert.True(_cartoons["CeCartoon_1"].interactable);
            Assert.False(_cartoons["Cartoon_2"].interactable);
            Assert.False(_cartoons["CeCartoon_2"].interactable);
            Driver.Click(_cartoons["Cartoon_1"]);
            Assert.Equal("MapScene", ProfileManager.GetString("AfterCartooneScene", ""));
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "Cartoon_1", 5f));

            ProfileProperty.SetLevelMedal(8, 1);
            ProfileProperty.SetLevelMedal(1010, 2);
            Driver.LoadScene("MapScene");
            Driver.Frame();
            Assert.True(_cartoons["Cartoon_2"].interactable);
            Assert.True(_cartoons["CeCartoon_2"].interactable);
        }

        [Fact]
        public void BonusChapterIsLockedUntilLevel50HasAMedalAndTheTooltipShowsForThreeSeconds()
        {
            OpenMap();
            Assert.False(_ce.activeSelf);
            var button = _bonus.GetComponent<Button>();
            var tooltip = _bonus.BonusChapterRequirementsTooltip;
            Assert.False(button.interactable);
            Assert.Same(button.spriteState.disabledSprite, _bonus.GetComponent<Image>().sprite);
            Driver.Click(_bonus.gameObject);
            Assert.True(tooltip.activeSelf);
            Driver.Run(2f);
            Driver.Click(_bonus.gameObject);
            Driver.Run(1f);
            Assert.False(tooltip.activeSelf);

            ProfileProperty.SetLevelMedal(50, 1);
            _bonus.gameObject.SetActive(false);
            _bonus.gameObject.SetActive(true);
            Assert.True(button.interactable);
            Driver.Click(_bonus.gameObject);
            Assert.False(tooltip.activeSelf);

            GameController.CurrentLevelNumber = 1001;
            Driver.LoadScene("MapScene");
            Driver.Frame();
            Assert.True(_ce.activeSelf);
        }

        [Fact]
        public void HoveringAnOpenLevelShowsItsNameInTheBubbleAndLeavingHidesIt()
        {
            OpenMap();
            Driver.Enter(_levels[2].gameObject);
            Assert.False(_bubble.gameObject.activeSelf);
            var level1 = _levels[1].gameObject;
            Driver.Enter(level1);
            Assert.True(_bubble.gameObject.activeSelf);
            Assert.Equal("Level 1", _bubble.GetComponentInChildren<Text>().text);
            Assert.Equal(level1.transform.position, _bubble.transform.position);
            Driver.Exit(level1);
            Assert.False(_bubble.gameObject.activeSelf);
            Driver.MouseButton(0, true);
            Driver.Enter(level1);
            Assert.False(_bubble.gameObject.activeSelf);
        }

        [Fact]
        public void GiftsShowForLevelsWithMedalsAndANewOneUnlocksOnce()
        {
            OpenMap(() => ProfileProperty.SetLevelMedal(3, 2));
            Driver.Frame();
            Assert.True(_room.gameObject.activeSelf);
            Assert.True(_gifts[0].GetComponent<Animator>().IsTriggerSet("isUnlock"));
            Assert.True(_gifts[0].transform.Find("Image").gameObject.activeSelf);
            Assert.False(_gifts[1].transform.Find("Image").gameObject.activeSelf);
            Assert.True(ProfileProperty.GetUnlockItem(3));
            Driver.PressKey(KeyCode.Escape);
            Assert.True(_room.gameObject.activeSelf);
            Driver.Run(5f);
            Driver.PressKey(KeyCode.Escape);
            Assert.False(_room.gameObject.activeSelf);

            Driver.LoadScene("MapScene");
            Driver.Frame();
            Assert.False(_room.gameObject.activeSelf);
        }

        [Fact]
        public void ArrowsScrollTheMapAndTheInfoScrollShowsAKeysNameAndText()
        {
            OpenMap();
            var view = _move.parent.parent.GetComponent<ScrollRect>();
            Assert.Equal(25f, view.scrollSensitivity);
            var arrows = view.GetComponent<MoveImage>();
            arrows.LeftMove();
            Driver.Frames(3);
            Assert.Equal(new Vector2(30, 0), view.velocity);
            Driver.Frames(20);
            Assert.Equal(new Vector2(100, 0), view.velocity);
            arrows.StopMove();
            arrows.DownMove();
            Driver.Frame();
            Assert.Equal(new Vector2(0, 10), view.velocity);

            var info = Driver.Object("InfoScroll", _map, true);
            Ui<Text>("Header", info.transform);
            Ui<Text>("Text", info.transform);
            info.AddComponent<ScrollPanelMap>().SetText("map_info");
            Assert.True(info.activeSelf);
            Assert.Equal("The Nine Worlds", info.transform.Find("Header").GetComponent<Text>().text);
            Assert.StartsWith("Roads join", info.transform.Find("Text").GetComponent<Text>().text);
        }

        [Fact]
        public void AwardsCountOnTheMapAndInPlayShowAPopUpAndTheBoardShowsWhatIsEarned()
        {
            OpenMap(() =>
            {
                ProfileProperty.SetAchiment("ach_wood", 3);
                ProfileProperty.SetLevelMedal(1, 3);
                ProfileProperty.SetLevelMedal(2, 3);
                ProfileProperty.SetLevelMedal(101, 1);
            });
            Assert.Equal(2, ProfileProperty.GetAchiment("ach_stars"));
            Assert.Equal(1, ProfileProperty.GetAchiment("ach_beer"));
            Driver.Run(1.5f);
            Assert.Equal("Star Gatherer", _popup.GetChild(2).GetComponent<Text>().text);
            Assert.Equal(100f, _popup.anchoredPosition.y);
            Driver.Run(2f);
            Assert.Equal(0f, _popup.anchoredPosition.y);

            _awardsWindow.SetActive(true);
            Assert.Equal(Color.white, _awards["ach_stars"].GetComponent<Image>().color);
            Assert.Equal("Star Gatherer", _awards["ach_stars"].transform.Find("name").GetComponent<Text>().text);
            Assert.NotEqual(Color.white, _awards["ach_wood"].GetComponent<Image>().color);
            Assert.Equal("Collected: 3/10", _awards["ach_wood"].transform.Find("result").GetComponent<Text>().text);
            Assert.Equal("Secret award", _awards["ach_beer"].transform.Find("name").GetComponent<Text>().text);

            Driver.RegisterScene("Level_7", () => { AchievmentPanel(); Ui<CInGameAwards>("InGameAwards"); });
            Driver.LoadScene("Level_7");
            CInGameAwards.Instance.AddProgress("ach_wood", 7);
            Assert.Equal(10, ProfileProperty.GetAchiment("ach_wood"));
            ProfileManager.LoadProfile(ProfileManager.GetCurrentProfileName());
            Assert.Equal(10, ProfileProperty.GetAchiment("ach_wood"));
            Driver.Run(1.5f);
            Assert.Equal("Woodcutter", GameObject.Find("AchievmentPanel").transform.GetChild(2).GetComponent<Text>().text);
        }

        [Fact]
        public void MapCheatsOpenEveryLevelAndTheBonusChapterAndOnlyACollectorsBuildOpensTheCollection()
        {
            // A copy of the assets is edited so the config's COLLECTION flag becomes MAP_CHEATS
            // before Boot reads it. Every level and the bonus chapter then open, but with 1001
            // current CE stays hidden, unlike the bonus test, where the unedited config shows it.
            var config = System.IO.Path.Combine(CopyAssets(), "Resources/GameControllerConfig.json");
            System.IO.File.WriteAllText(config, System.IO.File.ReadAllText(config).Replace("\"COLLECTION\"", "\"MAP_CHEATS\""));
            OpenMap(() => GameController.CurrentLevelNumber = 1001);
            Assert.All(_levels.Values, l => Assert.True(l.GetComponent<Button>().interactable));
            Assert.True(_bonus.GetComponent<Button>().interactable);
            Assert.False(_ce.activeSelf);
        }

        [Fact]
        public void ALevelsCountersAreAddedToTheProfileWhenItsResultsAreSaved()
        {
            Boot();
            ProfileProperty.SetAchiment("ach_wood", 3);
            GameController.CurrentLevelNumber = 4;
            Driver.RegisterScene("Level_4", () => Ui<CInGameAwards>("InGameAwards"));
            Driver.LoadScene("Level_4");
            CInGameAwards.Instance.AddProgress("ach_wood", 9);
            CInGameAwards.Instance.SaveResults();
            GameController.CurrentLevelNumber = 8;
            CInGameAwards.Instance.AddProgress("ach_magicWand", 2);
            CInGameAwards.Instance.SaveResults();
            CInGameAwards.Instance.AddProgress("ach_magicWand", -1);
            CInGameAwards.Instance.SaveResults();
            GameController.CurrentLevelNumber = 4;
            CInGameAwards.Instance.SaveResults();

            ProfileManager.LoadProfile(ProfileManager.GetCurrentProfileName());
            Assert.Equal(12, ProfileProperty.GetAchiment("ach_wood"));
            Assert.Equal(2, ProfileProperty.GetAchiment("ach_1"));
            Assert.Equal(2, ProfileProperty.GetAchiment("ach_nonMagicHeat"));
            Assert.Equal(2, ProfileProperty.GetAchiment("ach_magicWand"));
        }

        [Fact]
        public void TwoAwardsReachedTogetherPopUpOneAfterTheOther()
        {
            OpenMap(() => ProfileProperty.SetAchiment("ach_wood", 3));
            Driver.RegisterScene("Level_7", () => { AchievmentPanel(); Ui<CInGameAwards>("InGameAwards"); });
            Driver.LoadScene("Level_7");
            CInGameAwards.Instance.AddProgress("ach_wood", 7);
            CInGameAwards.Instance.AddProgress("ach_stars", 2);
            var popup = GameObject.Find("AchievmentPanel").transform;
            Driver.Run(1.5f);
            Assert.Equal("Woodcutter", popup.GetChild(2).GetComponent<Text>().text);
            Driver.Run(3.2f);
            Assert.Equal("Star Gatherer", popup.GetChild(2).GetComponent<Text>().text);
            Assert.Equal(100f, ((RectTransform)popup).anchoredPosition.y);
        }
    }
}
