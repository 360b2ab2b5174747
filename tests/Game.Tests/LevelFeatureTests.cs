/*
 * Plays a built level through LevelTest and checks game features one at a time: skills, tutorial
 * hints and their skip menu, map arrows, a lore scroll, the owl puzzle piece, ice, the Hati boss's
 * darkness, cheats and scripted chains. Each test adds its feature's objects in the setup action
 * passed to Play, so they exist before the level's roots are activated. It then clicks or runs
 * time through Driver and asserts on counters, objects and profile values. Helpers such as
 * SkillBar, Tutorial, Owl and Cheats build those parts. A restart rebuilds the level and reruns
 * the setup, showing what the profile kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.LevelBuilder;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class LevelFeatureTests : LevelTest
    {
        /// <summary>A press and release of the left button over a level object, with every mouse message of it.</summary>
        static void Tap(Component target)
        {
            // After the mouse click, OnMouseUp is sent to every MonoBehaviour on the target, for
            // components that act on that message.
            Click(target);
            foreach (var b in target.GetComponents<MonoBehaviour>()) Driver.Send(b, "OnMouseUp");
        }

        /// <summary>The collider a click at this point lands on: the nearest to the camera.</summary>
        static Collider2D Front(Vector3 point) => Physics2D.OverlapPointAll(point).OrderBy(c => c.transform.position.z).First();

        // ---- skills ----------------------------------------------------------------------------------

        /// <summary>The skill bar under the level's canvas, with the level config's skills; skill i lasts times[i] (default 4 s).</summary>
        static CSkillController SkillBar(LevelBuilder b, float[] times, params (E_SKILL_TYPE skill, int cost)[] skills)
        {
            // One config skill per pair, with the pair's cost going into needTime.
            b.Config.skills = skills.Select(s => new CLevelConfig.Skill { skill = s.skill, needTime = s.cost }).ToList();
            var prefab = Go("skill", b.Prefabs, true);
            prefab.AddComponent<Image>();
            prefab.AddComponent<Button>();
            // The button template holds an active image with an fx child. A test reads that fx
            // through GetChild(0).GetChild(0) to see whether a skill is still running.
            Go("fx", Go("active", prefab.transform, true).AddComponent<Image>().transform);
            var bar = Go("skills", b.Controller.transform, true);
            // The fill of Bar/Slider shows the bar's charge, as Charge reads it.
            Go("Slider", Go("Bar", bar.transform, true).transform, true).AddComponent<Image>();
            // Sprites are loaded by the enum's names, so Skill can find a skill's button by
            // comparing its sprite with Icon of that name. One list serves as both the active and
            // the inactive sprites.
            var sprites = Enum.GetNames(typeof(E_SKILL_TYPE)).Select(Icon).ToList();
            // A null times gives 13 entries of 4.
            return Driver.Add<CSkillController>(bar, ("skillButtonPrefrab", prefab.AddComponent<CSkillButton>()), ("activeSkillSprites", sprites),
                ("inactiveSkillSprites", sprites), ("SkillActiveTime", (times ?? Enumerable.Repeat(4f, 13).ToArray()).ToList()));
        }

        /// <summary>
        /// Single throws when no button, or more than one, shows the skill's sprite.
        /// </summary>
        static Button Skill(CSkillController bar, E_SKILL_TYPE skill) =>
            bar.GetComponentsInChildren<Button>().Single(x => x.GetComponent<Image>().sprite == Icon(skill.ToString()));

        static float Charge(CSkillController bar) => bar.transform.Find("Bar/Slider").GetComponent<Image>().fillAmount;

        [Fact]
        public void TheSkillBarChargesWithTimeAndAChargedSkillRunsAndSpendsTheCharge()
        {
            CSkillController bar = null;
            var level = Play(1, b => bar = SkillBar(b, null, (E_SKILL_TYPE.E_SKILL_PLUS_RES_3, 10), (E_SKILL_TYPE.E_SKILL_PLUS_STONE, 30)));
            StartPlaying();
            var plus3 = Skill(bar, E_SKILL_TYPE.E_SKILL_PLUS_RES_3);
            var stone = Skill(bar, E_SKILL_TYPE.E_SKILL_PLUS_STONE);
            // Five seconds with no click leave the bar empty, so charging is expected to wait for
            // play to begin at the first building click.
            Driver.Run(5f);
            Assert.True(Charge(bar) < 0.001f);
            Assert.False(plus3.interactable);

            Click(level.Forest);
            Driver.Run(10f);
            // The costs sum to 40, and ten seconds give a fill of 10/40 = 0.25. So plus3 at 10 is
            // affordable and stone at 30 is not.
            Assert.Equal(10f / 40f, Charge(bar), 2);
            Assert.True(plus3.interactable);
            Assert.False(stone.interactable);
            var before = level.Counters.Select(t => int.Parse(t.text)).ToArray();
            // Using plus3 should add 3 to each of the five counters and spend the charge, leaving
            // plus3 unaffordable again.
            Driver.Click(plus3);
            Assert.Equal(before.Select(n => (n + 3).ToString()), level.Counters.Select(t => t.text));
            Assert.True(Charge(bar) < 0.01f);
            Assert.False(plus3.interactable);
            NoErrors();
        }

        [Fact]
        public void FreezingRollsTheMedalTimerBackAndOnEasyGivesSixOfEveryResourceInstead()
        {
            CSkillController bar = null;
            var level = Play(1, b =>
            {
                // Difficulty is set inside the setup action, so it is in place before the level's
                // objects are activated.
                ProfileManager.CurrentProfileDifficulty = DIFFICULTY_NAMES.NORMAL;
                bar = SkillBar(b, null, (E_SKILL_TYPE.E_SKILL_FREEZE, 1), (E_SKILL_TYPE.E_SKILL_PLUS_GEM, 1));
            });
            StartPlaying();
            Click(level.Forest);
            Driver.Run(2f);
            Driver.Click(Skill(bar, E_SKILL_TYPE.E_SKILL_FREEZE));
            // On normal difficulty, freeze is expected to move the medal timer by -10 and start
            // the snow animator. The gem skill then gives 5 gems from none.
            Assert.Equal(-10f, level.Timing.externalChangedTime);
            Assert.True(level.Timing.snowParticle.GetBool("isWorking"));
            Driver.Click(Skill(bar, E_SKILL_TYPE.E_SKILL_PLUS_GEM));
            Assert.Equal("5", level.Counters[4].text);

            // Restart resets Driver and the statics. Play then registers a fresh build, and this
            // replay chooses Easy.
            Restart();
            level = Play(1, b =>
            {
                ProfileManager.CurrentProfileDifficulty = DIFFICULTY_NAMES.EASY;
                bar = SkillBar(b, null, (E_SKILL_TYPE.E_SKILL_FREEZE, 1));
            });
            StartPlaying();
            Click(level.Forest);
            Driver.Run(2f);
            // The bar is configured with freeze only, yet the test clicks PLUS_RES_6. On Easy that
            // button is expected in freeze's place, giving 6 stone from none and leaving the timer
            // untouched.
            Driver.Click(Skill(bar, E_SKILL_TYPE.E_SKILL_PLUS_RES_6));
            Assert.Equal("6", level.Counters[2].text);
            Assert.Equal(0f, level.Timing.externalChangedTime);
            NoErrors();
        }

        [Fact]
        public void TimedSkillsEndAfterTheirTimeFasterWorkersMoreIncomeABonusWorkerHalfPrices()
        {
            CSkillController bar = null;
            InteractableObject hut = null;
            var level = Play(1, b =>
            {
                // With the base marked main, the test expects a bonus worker that stays inactive
                // until the plus-worker skill.
                Driver.Set(b.Base, "IsMain", true);
                // The hut costs 4 wood, so at half price it costs 2.
                hut = b.Building("hut", Points[6], State("build", Res(("wood", 4)), Res(), 5f, E_PEOPLE_TYPE.E_WORKER));
                bar = SkillBar(b, null, (E_SKILL_TYPE.E_SKILL_FAST_SPEED, 1), (E_SKILL_TYPE.E_SKILL_MORE_RES, 1),
                    (E_SKILL_TYPE.E_SKILL_PLUS_WORKER, 1), (E_SKILL_TYPE.E_SKILL_DISCOUNT, 1));
            });
            StartPlaying();
            Click(level.Forest);
            Driver.Run(5f);
            // 10 starting wood plus one 5-wood chop gives 15.
            Assert.Equal("15", level.Counters[1].text);
            var worker = Object.FindObjectsOfType<CWorker>().First(w => w != CUnitController.BonusWorker);
            Assert.True(CUnitController.BonusWorker.isInactive);
            // All four timed skills start together, each lasting the default 4 s.
            foreach (var skill in new[] { E_SKILL_TYPE.E_SKILL_FAST_SPEED, E_SKILL_TYPE.E_SKILL_MORE_RES, E_SKILL_TYPE.E_SKILL_PLUS_WORKER, E_SKILL_TYPE.E_SKILL_DISCOUNT })
                Driver.Click(Skill(bar, skill));
            // Fast speed is expected to raise the worker's run_speed from 4 to 6.
            Assert.Equal(6f, Driver.Get<float>(worker, "run_speed"));
            Assert.False(CUnitController.BonusWorker.isInactive);
            Click(hut);
            // Half price: 15 - 2 = 13.
            Assert.Equal("13", level.Counters[1].text);
            Click(level.Forest);
            // With more income a chop yields 6, so 13 + 6 = 19.
            Assert.True(Driver.RunUntil(() => level.Counters[1].text == "19", 3.5f));

            // By now the test expects all four skills to have ended: normal speed, the bonus
            // worker inactive again, and no discount.
            Driver.Run(1f);
            Assert.Equal(4f, Driver.Get<float>(worker, "run_speed"));
            Assert.True(CUnitController.BonusWorker.isInactive);
            Assert.False(Driver.Get<bool>(level.Controller, "Discount"));
            Click(level.Forest);
            Assert.True(Driver.RunUntil(() => level.Counters[1].text != "19", 5f));
            // A chop back at its usual 5 gives 19 + 5 = 24.
            Assert.Equal("24", level.Counters[1].text);
            NoErrors();
        }

        [Fact]
        public void FasterGeneratorsLastAsLongAsTheirButtonDrains()
        {
            CSkillController bar = null;
            InteractableObject hall = null, stock = null;
            // Every skill lasts 20 s except entry 2, whose 2 s is the time this test expects fast
            // generation to use.
            var times = Enumerable.Repeat(20f, 13).ToArray();
            times[2] = 2f;
            var level = Play(1, b =>
            {
                (hall, stock) = LevelObjectTests.Mill(b, E_UPGRADE_TYPE.E_WOOD_UPGRADE);
                bar = SkillBar(b, times, (E_SKILL_TYPE.E_SKILL_FAST_RES_GENERATE, 1));
            });
            StartPlaying();
            var count = stock.GetComponentInChildren<Text>();
            Click(hall);
            // The hall first fills its stock at its normal pace, to 1.
            Assert.True(Driver.RunUntil(() => count.text == "1", 10f));
            var skill = Skill(bar, E_SKILL_TYPE.E_SKILL_FAST_RES_GENERATE);
            Driver.Click(skill);
            Driver.Run(0.5f);
            // Half a second of fast generation is expected to bring the stock to 10.
            Assert.Equal("10", count.text);
            Driver.Run(2f);
            // After 2 s more, the running effect (the fx under active) is off.
            Assert.False(skill.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
            Click(stock);
            // Once the stock is clicked and reads 5, a further second leaves it at 5 or 6, the
            // normal pace again.
            Assert.True(Driver.RunUntil(() => count.text == "5", 10f));
            Driver.Run(1f);
            Assert.InRange(int.Parse(count.text), 5, 6);
            NoErrors();
        }

        // ---- tutorial ------------------------------------------------------------------------------

        /// <summary>A tutorial arrow prefab: the arrow image under a holder.</summary>
        static CTutorialArrow ArrowPrefab(Transform prefabs)
        {
            var prefab = Go("arrow_prefab", prefabs, true);
            Go("arrow", prefab.transform, true).AddComponent<Image>();
            return prefab.AddComponent<CTutorialArrow>();
        }

        /// <summary>A tutorial hint on the tutorial canvas: its text box with its skip button, and its arrows.</summary>
        static CTutorialHint Hint(Transform tutorial, CTutorialArrow arrow, CTutorialHint next, params TutorialArrowConfig[] arrows)
        {
            var hint = Go("hint", tutorial, true);
            Go("box", hint.transform, true).AddComponent<Image>();
            // The arrows, the arrow prefab and the following hint are set by field name. nextHint
            // is null for a last hint.
            var added = Driver.Add<CTutorialHint>(hint, ("TutorialArrowConfigs", arrows), ("TutorialArrowPrefrab", arrow), ("nextHint", next));
            // The skip button sits under the hint's box; a click on it is expected to open the
            // skip menu.
            Go("skip", hint.transform.Find("box"), true).AddComponent<Button>().onClick.AddListener(added.SkipTutorial);
            return added;
        }

        /// <summary>The tutorial canvas with its skip menu (switch off, close) and two hints: the first points twice at a sign button (by the button, and by its name), the next at the forest.</summary>
        static (CTutorialHint first, CTutorialHint next, Button sign) Tutorial(LevelBuilder b)
        {
            var tutorial = Go("tutorial", null, true);
            // Added to Roots so Build activates the canvas with the level.
            b.Roots.Add(tutorial);
            tutorial.AddComponent<Canvas>();
            var menu = Go("skip_menu", tutorial.transform, true);
            var control = Driver.Add<CTutorialControl>(tutorial, ("_skipMenu", menu.AddComponent<Panel>()));
            // One action hides the menu for both buttons; on off it runs after OffTutorial.
            UnityEngine.Events.UnityAction hide = () => menu.SetActive(false);
            var off = Go("off", menu.transform, true).AddComponent<Button>();
            off.onClick.AddListener(control.OffTutorial);
            off.onClick.AddListener(hide);
            Go("close", menu.transform, true).AddComponent<Button>().onClick.AddListener(hide);
            menu.SetActive(false);
            var sign = Go("sign", b.Controller.transform, true).AddComponent<Button>();
            var arrow = ArrowPrefab(b.Prefabs);
            // The next hint, which points at the farm, is built first because the first hint needs
            // it as nextHint.
            var next = Hint(tutorial.transform, arrow, null, new TutorialArrowConfig { universalObject = b.Farm });
            // Both of the first hint's arrows land on the sign button: one by reference, one by
            // the name "sign". The named one lasts two clicks.
            var first = Hint(tutorial.transform, arrow, next, new TutorialArrowConfig { tipButton = sign },
                new TutorialArrowConfig { tipObjectName = "sign", stopCount = 2 });
            return (first, next, sign);
        }

        /// <summary>
        /// Only arrows that report themselves visible are counted.
        /// </summary>
        static CTutorialArrow[] Arrows() => Object.FindObjectsOfType<CTutorialArrow>().Where(a => a.IsVisible()).ToArray();

        [Fact]
        public void TheTutorialChainStartsAtTheFirstClickAndItsArrowsGoAfterTheirCounts()
        {
            (CTutorialHint first, CTutorialHint next, Button sign) t = default;
            var level = Play(1, b => t = Tutorial(b));
            StartPlaying();
            Driver.Run(1f);
            // No arrows show before the first click on a building.
            Assert.Empty(Arrows());
            Click(level.Forest);
            Driver.Frames(3);
            Assert.Equal(2, Arrows().Length);
            // Positions are compared in x and y only.
            Assert.All(Arrows(), a => Assert.Equal((Vector2)t.sign.transform.position, (Vector2)a.transform.position));
            Assert.True(t.first.transform.Find("box").gameObject.activeSelf);

            Driver.Click(t.sign);
            // The first click on the sign ends one arrow. The second ends the arrow that lasts two
            // clicks, and with it the first hint, handing over to the next.
            Assert.Single(Arrows());
            Driver.Click(t.sign);
            Driver.Frames(3);
            Assert.False(t.first.gameObject.activeSelf);
            var arrow = Assert.Single(Arrows());
            Assert.Equal((Vector2)level.Farm.transform.position, (Vector2)arrow.transform.position);
            var box = t.next.transform.Find("box").gameObject;
            Assert.True(box.activeSelf);
            // Hiding the hint's box is expected to leave its arrow shown.
            t.next.hideHint();
            Assert.False(box.activeSelf);
            Assert.True(arrow.IsVisible());

            Click(level.Farm);
            // Building the farm, which takes it to its field state, ends the farm arrow and the
            // last hint.
            Assert.True(Driver.RunUntil(() => level.Farm.GetComponent<StateController>().CurrentState.StateName == "field", 10f));
            Driver.Frames(2);
            Assert.Empty(Arrows());
            Assert.False(t.next.gameObject.activeSelf);
            NoErrors();
        }

        [Fact]
        public void TheSkipMenuClosesWithTheHintsRunningOrSwitchesTheTutorialOffForGood()
        {
            (CTutorialHint first, CTutorialHint next, Button sign) t = default;
            var level = Play(1, b => t = Tutorial(b));
            StartPlaying();
            Click(level.Forest);
            Driver.Frames(3);
            // The skip menu is a sibling of the hints under the tutorial canvas.
            var menu = t.first.transform.parent.Find("skip_menu");
            var skip = t.first.transform.Find("box/skip");
            Driver.Click(skip);
            Assert.True(menu.gameObject.activeSelf);
            Driver.Click(menu.Find("close"));
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(2, Arrows().Length);
            // Closing the menu leaves the hints running and the profile still set to show hints.
            Assert.True(ProfileCommonProperty.CheckShowHint());

            Driver.Click(skip);
            Driver.Click(menu.Find("off"));
            Assert.False(menu.gameObject.activeSelf);
            Assert.Empty(Arrows());
            Assert.False(t.first.gameObject.activeSelf || t.next.gameObject.activeSelf);
            // Switching off stores the choice, so CheckShowHint turns false.
            Assert.False(ProfileCommonProperty.CheckShowHint());
            level.Controller.MoveToScene("Restart");
            // The setup action runs again on the rebuild and reassigns t, so from here t names the
            // new level's hints.
            Assert.True(Driver.RunUntil(() => Level != level && Driver.ActiveScene == "Level_1", 10f));
            Driver.Frames(2);
            StartPlaying();
            Click(Level.Forest);
            Driver.Frames(5);
            // With the stored choice, the new level shows no arrows after the first click.
            Assert.Empty(Arrows());
            Assert.False(t.first.gameObject.activeSelf);
            NoErrors();
        }

        [Fact]
        public void AnArrowWhoseNamedButtonIsMissingEndsAloneAndTheHintsOtherArrowStillShows()
        {
            CTutorialHint hint = null;
            Button sign = null;
            var level = Play(1, b =>
            {
                var t = Tutorial(b);
                sign = t.sign;
                // A third hint reuses the tutorial's canvas and arrow prefab. Its second arrow
                // names an object that does not exist in the scene.
                hint = Hint(t.first.transform.parent, t.first.TutorialArrowPrefrab, null, new TutorialArrowConfig { tipButton = sign },
                    new TutorialArrowConfig { tipObjectName = "missing" });
                // Destroying the first and next hints leaves this hint as the only one.
                Object.DestroyImmediate(t.first.gameObject);
                Object.DestroyImmediate(t.next.gameObject);
            });
            StartPlaying();
            Click(level.Forest);
            Driver.Frames(3);
            // Only the sign arrow shows; the arrow with no target has ended on its own.
            Assert.Equal((Vector2)sign.transform.position, (Vector2)Assert.Single(Arrows()).transform.position);
            Driver.Click(sign);
            Driver.Frames(2);
            Assert.False(hint.gameObject.activeSelf);
            NoErrors();
        }

        [Fact]
        public void AfterAMedalOnLevelFiveTheMapShowsItsArrowsOnceAndStoresThatTheyWereShown()
        {
            // Boots without waiting for the main menu, because the map scene is built by the test
            // itself.
            Boot();
            GameObject tutor = null;
            Driver.RegisterScene("MapScene", () =>
            {
                var map = Driver.Object("Map", null, true);
                var mahjong = Go("Mahjong", map.transform, true).AddComponent<Button>();
                tutor = Go("tutor", map.transform, true);
                // The arrow prefab is made under a fresh prefabs object on each load.
                Driver.Add<TutorCostil>(Go("hint", tutor.transform, true), ("_tutor", tutor), ("TutorialArrowPrefrab", ArrowPrefab(Driver.Object("prefabs").transform)),
                    ("TutorialArrowConfigs", new[] { new TutorialArrowConfig { tipButton = mahjong } }));
                map.SetActive(true);
            });
            // The test expects a medal on level 5 to make the map show its arrows.
            ProfileProperty.SetLevelMedal(5, 1);
            Driver.LoadScene("MapScene");
            Driver.Frames(2);
            Assert.True(Assert.Single(Arrows()).transform.IsChildOf(tutor.transform));
            // Showing the arrows stores 1 in the profile under that achievement key.
            Assert.Equal(1, ProfileProperty.GetAchiment("madjong1322"));
            Driver.Run(5.1f);
            // After 5.1 s the tutor object is destroyed, which the == null check reports.
            Assert.True(tutor == null);

            Driver.LoadScene("MapScene");
            Driver.Frames(2);
            // The scene build reassigns tutor on this load too. So tutor == null means the new
            // copy was destroyed at once, because the profile says the arrows were already shown.
            Assert.True(tutor == null);
            Assert.Empty(Arrows());
            NoErrors();
        }

        // ---- lore scroll, owl piece -------------------------------------------------------------------

        [Fact]
        public void ALoreScrollOpensItsPanelWithPictureAndTextAndPausesTimeAndSoundUntilClosed()
        {
            Scroll scroll = null;
            Panel panel = null;
            var level = Play(1, b =>
            {
                // The controller's hidden scroll_panel receives its text, image, ScrollPanel and
                // close button, with the root Panel as its Parent.
                var go = b.Controller.transform.Find("scroll_panel").gameObject;
                var text = Go("text", go.transform, true).AddComponent<Text>();
                var image = Go("image", go.transform, true).AddComponent<Image>();
                panel = Driver.Add<ScrollPanel>(go, ("text", text), ("image", image), ("Parent", b.Controller.GetComponent<Panel>()));
                Go("close", go.transform, true).AddComponent<Button>().onClick.AddListener(panel.Close);
                // The scroll is a root with a collider, added to Roots so it is activated with the
                // level.
                var paper = Go("scroll", null);
                b.Roots.Add(paper);
                paper.AddComponent<BoxCollider2D>();
                scroll = Driver.Add<Scroll>(paper, ("scroll", Icon("scroll_wolves")));
            });
            StartPlaying();
            // _music is the sound manager's music source, read to see whether the open panel
            // pauses it.
            var music = Driver.Get<AudioSource>(Object.FindObjectOfType<SoundManager>(), "_music");
            Assert.True(music.isPlaying);
            Click(scroll);
            Assert.True(panel.gameObject.activeSelf);
            Assert.Same(Icon("scroll_wolves"), panel.transform.Find("image").GetComponent<Image>().sprite);
            Assert.Equal("Two wolves chase the sun and the moon across the sky.", panel.transform.Find("text").GetComponent<Text>().text);
            // While the panel is open, time stops and the music pauses; closing it restores both.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(music.isPaused);

            Driver.Click(panel.transform.Find("close").gameObject);
            Assert.False(panel.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(music.isPlaying);
            NoErrors();
        }

        /// <summary>The hidden owl: a level object whose work takes it away ("owl", then "gone").</summary>
        static InteractableObject Owl(LevelBuilder b)
        {
            // The owl is a building at Points[5] with two free, yieldless states that need no
            // workers, taking 0.5 s and then 1 s. PuzzlePart gets its fx child.
            var owl = b.Building("owl", Points[5], State("owl", Res(), Res(), 0.5f), State("gone", Res(), Res(), 1f));
            Go("fx", owl.transform);
            Driver.Add<PuzzlePart>(owl.gameObject, ("_fx", owl.transform.Find("fx").gameObject));
            var panel = Go("new_puzzle_panel", b.Controller.transform, true);
            // The puzzle panel and its first-time text start hidden under the controller.
            Go("first_text", panel.transform, true).SetActive(false);
            panel.SetActive(false);
            return owl;
        }

        [Fact]
        public void TheHiddenOwlPieceIsStoredWhenClickedAndIsGoneInAReplay()
        {
            InteractableObject owl = null;
            var level = Play(1, b => owl = Owl(b));
            StartPlaying();
            var panel = level.Controller.transform.Find("new_puzzle_panel");
            // Tap adds the OnMouseUp message to the click.
            Tap(owl);
            // The profile stores the owl for level 1 and sets the puzzle attention flag. The panel
            // shows with its first-time text and hides within 4.1 s.
            Assert.Equal(1, ProfileProperty.GetOwlLevel(1));
            Assert.Equal(1, ProfileProperty.GetPuzzleAttetion());
            Assert.True(panel.gameObject.activeSelf);
            Assert.True(panel.Find("first_text").gameObject.activeSelf);
            Driver.Run(4.1f);
            Assert.False(panel.gameObject.activeSelf);

            level.Controller.MoveToScene("Restart");
            Assert.True(Driver.RunUntil(() => Level != level && Driver.ActiveScene == "Level_1", 10f));
            Driver.Frames(3);
            // Found again by name, since the rebuild made a new owl.
            owl = Object.FindObjectsOfType<InteractableObject>().Single(o => o.name == "owl");
            // The replay starts the owl in its gone state, with its collider off and its fx and
            // PuzzlePart removed.
            Assert.Equal("gone", owl.GetComponent<StateController>().CurrentState.StateName);
            Assert.False(owl.GetComponent<Collider2D>().enabled);
            Assert.Null(owl.transform.Find("fx"));
            Assert.Null(owl.GetComponent<PuzzlePart>());
            NoErrors();
        }

        [Fact]
        public void AnOwlPieceFoundAfterTheFirstShowsNoFirstTimeText()
        {
            InteractableObject owl = null;
            // Marking the first puzzle done in setup means a find on level 2 shows the panel
            // without the first-time text and leaves the attention flag at 0.
            var level = Play(2, b => { ProfileProperty.SetCompleteFirstPuzzle(true); owl = Owl(b); });
            StartPlaying();
            Tap(owl);
            var panel = level.Controller.transform.Find("new_puzzle_panel");
            Assert.True(panel.gameObject.activeSelf);
            Assert.False(panel.Find("first_text").gameObject.activeSelf);
            Assert.Equal(0, ProfileProperty.GetPuzzleAttetion());
            Assert.Equal(1, ProfileProperty.GetOwlLevel(2));
        }

        [Fact]
        public void ThePuzzlePictureLightsThePiecesFoundAndClearsTheAttentionFlag()
        {
            Boot();
            // The profile holds the owl of level 2 as found, with the attention flag set.
            ProfileProperty.SetOwlLevel(2, 1);
            ProfileProperty.SetPuzzleAttetion(true);
            var scene = Driver.Object("puzzle", null, true);
            var parts = Go("parts", scene.transform, true);
            var grey = new Color(0.2f, 0.2f, 0.2f);
            // The pieces are named Owl(1) and Owl(2), and both start grey.
            var pieces = new[] { 1, 2 }.Select(n => Go("Owl(" + n + ")", parts.transform, true).AddComponent<Image>()).ToArray();
            foreach (var piece in pieces) piece.color = grey;
            Driver.Add<PuzzleScene>(scene, ("partsHolder", parts));
            scene.SetActive(true);
            Driver.Frame();
            // After one frame only Owl(2) is lit white, matching the level-2 owl, and the
            // attention flag is cleared.
            Assert.Equal(grey, pieces[0].color);
            Assert.Equal(Color.white, pieces[1].color);
            Assert.Equal(0, ProfileProperty.GetPuzzleAttetion());
        }

        // ---- ice, Hati ---------------------------------------------------------------------------------

        [Fact]
        public void AFreezableObjectGetsAnIceBlockEveryIntervalThatAClickBreaks()
        {
            var level = Play(1, b =>
            {
                // The tag marks the farm as an object the ice controller freezes, every 5 s.
                b.Farm.gameObject.tag = "can_freeze";
                var ice = Go("ice", b.Prefabs, true);
                ice.AddComponent<BoxCollider2D>();
                Driver.Add<Ice>(ice, ("IceParticles", Go("ice_particles", b.Prefabs, true)), ("IceBreakSound", UnityEngine.Resources.Load<AudioClip>("Sounds/ice")));
                var controller = Go("ice_controller", null);
                b.Roots.Add(controller);
                Driver.Add<IceController>(controller, ("IcePrefab", ice), ("freezeInterval", 5));
            });
            StartPlaying();
            var farm = level.Farm.transform.position;
            // Front takes the collider with the lowest z. From the start, an ice block sits at the
            // farm at a z one less than the farm's.
            var ice = Front(farm).GetComponent<Ice>();
            Assert.NotNull(ice);
            Assert.Equal(farm.z - 1, ice.transform.position.z);

            Driver.Click(ice);
            // Clicking the ice destroys it and spawns its particles at the farm with z one less,
            // so the farm's collider is the front one again.
            Assert.True(ice == null);
            Assert.Equal(farm + Vector3.back, Object.FindObjectsOfType<Transform>().Single(t => t.name == "ice_particles(Clone)").position);
            Assert.Same(level.Farm.GetComponent<Collider2D>(), Front(farm));
            Click(level.Farm);
            // The farm's build then pays 5 wood: 10 - 5 = 5.
            Assert.Equal("5", level.Counters[1].text);

            Driver.Run(5f);
            // Five seconds later a new block covers the farm.
            Assert.NotNull(Front(farm).GetComponent<Ice>());
            NoErrors();
        }

        [Fact]
        public void HatisDarknessComesAndGoesOnItsTimerFromTheFirstClickCancellingOrdersUntilTheBossIsKilled()
        {
            Hati hati = null;
            GameObject darkness = null;
            var level = Play(1, b =>
            {
                darkness = Go("darkness", null);
                b.Roots.Add(darkness);
                // The darkness blocks the farm while it is active.
                Driver.Add<DarknessActivator>(darkness, ("ObjectsToBlock", new List<GameObject> { b.Farm.gameObject }));
                var boss = Go("hati", null);
                b.Roots.Add(boss);
                boss.transform.position = Points[6];
                boss.AddComponent<Animator>();
                var bar = Go("timer", boss.transform);
                bar.AddComponent<SpriteRenderer>().size = new Vector2(2, 0.2f);
                // Darkness comes 1 s after the cycle starts and lasts 2 s.
                hati = Driver.Add<Hati>(boss, ("darknessHolders", new List<GameObject> { darkness }),
                    ("spawnTime", 1f), ("darknessActiveTime", 2f), ("timer", bar.AddComponent<CTimeBar>()));
                Driver.Set(b.Controller, "DeathEnemyAnimationPrefab", Go("death", b.Prefabs).AddComponent<PrefabLoader>());
            });
            StartPlaying();
            Driver.Run(3f);
            // Without a click the cycle has not started, even after 3 s.
            Assert.False(darkness.activeSelf);

            Click(level.Farm);
            // Clicking the farm at time 0 starts the cycle and pays 5 wood.
            Assert.Equal("5", level.Counters[1].text);
            Driver.Run(1.5f);
            // Timings: dark at 1 s, light at 3 s, dark again at 4 s, checked at 1.5, 3.5 and 4.5.
            // At the first darkness the farm's order is dropped and its 5 wood refunded, back to
            // 10.
            Assert.True(darkness.activeSelf);
            Assert.Equal("10", level.Counters[1].text);
            Assert.False(level.Farm.GetComponent<WorkerController>().IsWorkTarget);
            Driver.Run(2f);
            Assert.False(darkness.activeSelf);
            Driver.Run(1f);
            Assert.True(darkness.activeSelf);
            // Restarting the cycle lifts the darkness at once and brings it back 1 s later,
            // checked at 1.5 s.
            hati.RestartBossCycle();
            Assert.False(darkness.activeSelf);
            Driver.Run(1.5f);
            Assert.True(darkness.activeSelf);

            // Killing the boss ends the darkness for good, hides Hati and spawns the death prefab
            // at its position, Points[6].
            hati.KillBoss(true);
            Assert.False(darkness.activeSelf);
            Assert.False(hati.gameObject.activeSelf);
            Assert.Equal(Points[6], Object.FindObjectsOfType<PrefabLoader>().Single().transform.position);
            Driver.Run(5f);
            Assert.False(darkness.activeSelf);
            NoErrors();
        }

        // ---- cheats ----------------------------------------------------------------------------------

        static CLevelCheats Cheats(LevelBuilder b)
        {
            var go = Go("cheats", null);
            b.Roots.Add(go);
            // The cheats get the five base icons in BaseNames order.
            return Driver.Add<CLevelCheats>(go, ("cheatsResources", BaseNames.Select(Icon).ToArray()));
        }

        [Fact]
        public void InACheatBuildNumberKeysAddResourcesPlusAndMinusChangeTheSpeedCWipesProgressAndEnterWins()
        {
            var level = Play(2, b =>
            {
                // The cheat flag is added to the loaded config asset in setup, before the cheats
                // are activated. A medal of 2 on level 3 gives C something to wipe.
                UnityEngine.Resources.Load<GameControllerConfig>("GameControllerConfig")._buildsType |= BUILDS_TYPE.CHEATS;
                ProfileProperty.SetLevelMedal(3, 2);
                Cheats(b);
            });
            StartPlaying();
            Driver.PressKey(KeyCode.Alpha2);
            // The 2 key is expected to raise wood from 10 to 60.
            Assert.Equal("60", level.Counters[1].text);
            Driver.PressKey(KeyCode.KeypadPlus);
            // Plus doubles the speed to 2, and minus takes it back to 1.
            Assert.Equal(2f, Time.timeScale);
            Driver.PressKey(KeyCode.KeypadMinus);
            Assert.Equal(1f, Time.timeScale);

            Driver.PressKey(KeyCode.C);
            Assert.Equal(0, ProfileProperty.GetLevelMedal(3));
            Driver.PressKey(KeyCode.KeypadEnter);
            // Enter is expected to win the level, bringing up the result panel within 5 s.
            Assert.True(Driver.RunUntil(() => level.Result.gameObject.activeSelf, 5f));
            NoErrors();
        }

        [Fact]
        public void WithoutTheCheatFlagTheCheatsRemoveThemselves()
        {
            CLevelCheats cheats = null;
            var level = Play(1, b => cheats = Cheats(b));
            StartPlaying();
            // Without the flag the cheats object destroys itself, and the 2 key leaves wood at 10.
            Assert.True(cheats == null);
            Driver.PressKey(KeyCode.Alpha2);
            Assert.Equal("10", level.Counters[1].text);
        }

        // ---- scripted sequences --------------------------------------------------------------------

        [Fact]
        public void AChainFiresItsEventsAtTheirTimesAMooverJumpsAndACounterFiresAtZero()
        {
            ChainOfInteraction chain = null;
            TransformMoover moover = null;
            GameObject bridge = null;
            var level = Play(1, b =>
            {
                var go = Go("sequence", null);
                b.Roots.Add(go);
                bridge = Go("bridge", go.transform);
                bridge.SetActive(false);
                // The counter starts at 2 and shows the bridge when it reaches zero. The chain's
                // first event and each boat jump take one off.
                var counter = Driver.Add<DecreaseCounterEventTrigger>(go, ("count", 2));
                counter.OnCountEnded.AddListener(() => bridge.SetActive(true));
                moover = Go("boat", go.transform).AddComponent<TransformMoover>();
                moover.AfterJumpEvent.AddListener(counter.DecreaseCount);
                UnityEngine.Events.UnityEvent Event(UnityEngine.Events.UnityAction a) { var e = new UnityEngine.Events.UnityEvent(); e.AddListener(a); return e; }
                // Times 1 and 3 are shares of FullTime 2. The first event fires at 2 x 1/4 = 0.5
                // s, and the jump 2 x 3/4 = 1.5 s after it, at 2 s; the runs to 0.45/0.55 and
                // 1.95/2.15 straddle these.
                chain = Driver.Add<ChainOfInteraction>(go, ("Interactions", new[] { Event(counter.DecreaseCount), Event(() => moover.JumpTo(b.Farm.transform)) }),
                    ("Times", new[] { 1f, 3f }), ("FullTime", 2f));
            });
            StartPlaying();
            chain.StartInteraction();
            Driver.Run(0.45f);
            Assert.Equal(2, Driver.Get<int>(chain.GetComponent<DecreaseCounterEventTrigger>(), "count"));
            Driver.Run(0.1f);
            Assert.Equal(1, Driver.Get<int>(chain.GetComponent<DecreaseCounterEventTrigger>(), "count"));
            Driver.Run(1.4f);
            Assert.Equal(Vector3.zero, moover.transform.position);
            Driver.Run(0.2f);
            Assert.NotEqual(Vector3.zero, moover.transform.position);
            Assert.False(bridge.activeSelf);
            // The jump takes time. When it lands, the counter hits zero, the bridge shows and the
            // boat is at the farm.
            Assert.True(Driver.RunUntil(() => bridge.activeSelf, 3f));
            Assert.Equal(level.Farm.transform.position, moover.transform.position);

            // MoveTo is expected to reach the forest within 2 s.
            moover.MoveTo(level.Forest.transform);
            Driver.Run(2f);
            Assert.Equal(level.Forest.transform.position, moover.transform.position);

            int passes = 0;
            // Each pass through the first event is counted, and looping stays on for up to 50
            // passes.
            chain.Interactions[0].AddListener(() => chain.IsLoop = ++passes < 50);
            chain.IsLoop = true;
            // With no time and looping on, one frame is expected to run the first event exactly
            // twice.
            chain.StartInteraction(0f);
            Driver.Frame();
            Assert.Equal(2, passes);
            NoErrors();
        }
    }
}
