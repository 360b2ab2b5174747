/*
 * Drives two mini-games end to end, a nut-catching game and a target-shooting game, building each
 * scene in code instead of loading it from a file. Each test calls PlayNuts or PlayBang, which
 * hands Load a builder delegate that the Driver runs when the level's scene loads. The builder
 * stores the objects it creates in this class's fields, and the test then reads those fields.
 * Tests advance simulated time, click buttons and fire trigger contacts, then check score, lives,
 * timers, medals and scene changes. Each new scene load runs the builder again and refills the
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BangGame;
using MiniGame;
using NutsGame;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using game;
using static Host.Scenes;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    public class MiniGameTests : GameTest
    {
        /// <summary>
        /// The level number serves as the scene name suffix, the random seed in Load and the key
        /// for the saved medal.
        /// </summary>
        const int NutLevel = 21, BangLevel = 22;

        // The nut game's objects, as its scene file would hold them (filled when the scene loads).
        NutsGameController _nuts;
        StartPanel _start;
        Button _close, _replay, _continue;
        Transform _bucket, _lives;
        Collider2D _catcher, _ground;
        CLevelResult _result;
        Image _timeline;
        Text _score;
        /// <summary>
        /// Cleared at the top of BuildNuts, because a replay runs the builder again and would
        /// otherwise append a second set of corner buttons after the old ones.
        /// </summary>
        readonly List<Button> _corners = new List<Button>();

        // The shooting game's objects.
        BangGameController _bang;
        StarScore _stars;
        ResultPanel _bangResult;
        Button _play;

        /// <summary>
        /// Difficulty is reset to NORMAL before the scene is built, so a setup delegate that sets
        /// another difficulty during the build wins. Seeding the random generator with the level
        /// number makes nut spawning repeat from run to run. The builder is registered under
        /// "Level_&lt;n&gt;" before that name is loaded, and two frames pass before the test
        /// continues.
        /// </summary>
        void Load(int level, Action build)
        {
            Boot();
            ProfileManager.CurrentProfileDifficulty = DIFFICULTY_NAMES.NORMAL;
            Random.InitState(level);
            Driver.RegisterScene("Level_" + level, build);
            GameController.CurrentLevelNumber = level;
            Driver.LoadScene("Level_" + level);
            Driver.Frames(2);
        }

        /// <summary>
        /// Unlike a bare Driver.Object, the result is forced active. The builders activate their
        /// Driver.Object containers (ui, root, squirrel, stars) explicitly once their children are
        /// in place.
        /// </summary>
        static GameObject Go(string name, Transform parent, bool ui = false)
        {
            var go = Driver.Object(name, parent, ui);
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// The result panels take their medal images as children of "medals": six for the nut
        /// panel, three for the shooting panel. MedalLit reads them by child index.
        /// </summary>
        static Transform Medals(Transform panel, int count)
        {
            var medals = Go("medals", panel, true).transform;
            for (int i = 0; i < count; i++) Ui<Image>("medal" + i, medals);
            return medals;
        }

        // ---- the nut game ----------------------------------------------------------------------

        void PlayNuts(Action<NutsGameController> setup = null)
        {
            // An empty Objectives asset is registered at the level's path before Load, so it is in
            // place when the scene is built. PlayBang registers none.
            Driver.RegisterAsset("Objectives/Level_" + NutLevel, ScriptableObject.CreateInstance<Objectives>());
            Load(NutLevel, () => BuildNuts(setup));
        }

        /// <summary>
        /// Assembly order matters: the HUD and result panel come first, then the start panel,
        /// squirrel, ground, trees and controller. The setup delegate runs after the controller
        /// exists but before ui and root are activated, so its field overrides are in place when
        /// they activate.
        /// </summary>
        void BuildNuts(Action<NutsGameController> setup)
        {
            _corners.Clear();
            var prefabs = Driver.Object("prefabs");
            var ui = Driver.Object("Minigame_Interface", null, true);
            var panel = Driver.Object("level_result_panel", ui.transform, true);
            // Driver.Add takes (member name, value) pairs and assigns those members on the new
            // component.
            _result = Driver.Add<CLevelResult>(panel, ("title", Ui<Text>("title", panel.transform)), ("time_text", Ui<Text>("text", panel.transform)));
            Medals(panel.transform, 6);
            var stats = Go("stats", ui.transform, true);
            _timeline = Ui<Image>("timeline", stats.transform);
            _score = Ui<Text>("score-text", stats.transform);
            _lives = Go("lives-panel", stats.transform, true).transform;
            // Each life starts with its Animator disabled. LivesLost counts the active lives whose
            // Animator has since been enabled.
            for (int i = 0; i < 5; i++) Ui<Animator>("life" + i, _lives).enabled = false;
            var hud = Driver.Add<NutsGameInterfaceController>(ui, ("LevelResultPanel", _result), ("GameStatsPanel", stats));
            _replay = Ui<Button>("replay", panel.transform);
            _replay.onClick.AddListener(hud.Replay);
            _continue = Ui<Button>("continue", panel.transform);
            _continue.onClick.AddListener(hud.Continue);

            var root = Driver.Object("NutsGame", null, true);
            var canvas = root.AddComponent<Panel>();
            var start = Driver.Object("start_panel", root.transform, true);
            var content = Go("content", start.transform, true).transform;
            Ui<Text>("Episode", content);
            Ui<Text>("Level_text", content);
            Ui<Text>("goal1", Go("Goals", content, true).transform);
            _close = Ui<Button>("close", start.transform);
            _start = Driver.Add<StartPanel>(start, ("Parent", canvas));
            _close.onClick.AddListener(_start.ClosePanel);

            var squirrel = Driver.Object("squirrel", root.transform);
            // Corners are created in button order: 0 at (-3,-2), 1 at (-3,0), 2 at (3,0), 3 at
            // (3,-2). The bucket starts at corner 0.
            foreach (var at in new[] { new Vector3(-3, -2), new Vector3(-3, 0), new Vector3(3, 0), new Vector3(3, -2) })
                Go("corner", squirrel.transform).transform.position = at;
            _bucket = Go("Bucket", squirrel.transform).transform;
            _bucket.position = new Vector3(-3, -2);
            _catcher = _bucket.gameObject.AddComponent<BoxCollider2D>();
            _catcher.tag = "nuts_catcher";
            Driver.Object("effect", _bucket);
            var control = squirrel.AddComponent<SquirellController>();
            for (int i = 0; i < 4; i++)
            {
                // The loop variable is copied, because a C# for loop shares one variable across
                // iterations. Without the copy every lambda would pass 4 to SetState.
                int corner = i;
                _corners.Add(Ui<Button>("corner" + i, ui.transform));
                _corners[i].onClick.AddListener(() => control.SetState(corner));
            }
            squirrel.SetActive(true);
            // The tags "ground" and "nuts_catcher" tell a landing apart from a catch. Tests fire
            // Driver.Trigger against these two colliders instead of letting nuts fall onto them.
            _ground = Go("ground", null).AddComponent<BoxCollider2D>();
            _ground.tag = "ground";
            Go("tree_left", null).AddComponent<NutGenerator>();
            Go("tree_right", null).AddComponent<NutGenerator>();

            // With these defaults a level lasts 10 s, 3 catches earn gold and 2 earn silver. Both
            // special-nut chances are zero, so only common nuts (acorn or hazel sprites) spawn
            // unless setup raises them.
            _nuts = Driver.Add<NutsGameController>(root, ("CommonNutPrefab", NutPrefab(prefabs.transform, Nut.Types.COMMON)), ("GoodNutPrefab", NutPrefab(prefabs.transform, Nut.Types.GOOD)),
                ("BadNutPrefab", NutPrefab(prefabs.transform, Nut.Types.BAD)), ("CommonNutSprites", new[] { Resources.Load<Sprite>("Nuts/acorn"), Resources.Load<Sprite>("Nuts/hazel") }),
                ("TimeOnLevel", 10f), ("InitialRipeTime", 1f), ("GoldNutsMedal", 3), ("SilverNutsMedal", 2), ("BadNutChancePercent", 0f), ("GoodNutChancePercent", 0f));
            Driver.Add<CDialog>(root, ("_dialogPanel", Driver.Object("dialog", root.transform, true).AddComponent<Panel>()));
            setup?.Invoke(_nuts);
            ui.SetActive(true);
            root.SetActive(true);
        }

        /// <summary>
        /// Makes one child per Nut.Stages name, in enum order, and activates only BIG_BROWN.
        /// Stage() looks a child up by the enum's integer value, so the child order must follow the
        /// enum.
        /// </summary>
        static Nut NutPrefab(Transform prefabs, Nut.Types type)
        {
            var go = Go("nut_" + type, prefabs);
            go.AddComponent<Animator>().enabled = false;
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            foreach (var stage in Enum.GetNames(typeof(Nut.Stages)))
            {
                var child = Driver.Object(stage, go.transform);
                Go("nut", child.transform).AddComponent<SpriteRenderer>();
                child.SetActive(stage == nameof(Nut.Stages.BIG_BROWN));
            }
            return Driver.Add<Nut>(go, ("Type", type));
        }

        static bool Stage(Nut nut, Nut.Stages stage) => nut.transform.GetChild((int)stage).gameObject.activeSelf;
        /// <summary>
        /// Falling nuts are found by their active FALLING child rather than by position, so a nut
        /// counts as soon as its stage switches.
        /// </summary>
        static Nut[] Falling() => Object.FindObjectsOfType<Nut>().Where(n => Stage(n, Nut.Stages.FALLING)).ToArray();
        int LivesLost() => _lives.Cast<Transform>().Count(l => l.gameObject.activeSelf && l.GetComponent<Animator>().enabled);

        /// <summary>Runs until a nut hangs in its falling stage and returns it.</summary>
        static Nut NextFalling()
        {
            // Fails the test if no nut reaches its falling stage within 10 s of simulated time.
            Assert.True(Driver.RunUntil(() => Falling().Length > 0, 10f));
            return Falling()[0];
        }

        [Fact]
        public void TheNutGameRunsItsTimeNutsGrowAndFallAndTheCatchesGiveTheMedal()
        {
            PlayNuts();
            Assert.True(_start.gameObject.activeSelf);
            // The start panel holds the game paused (time scale 0) until it is closed.
            Assert.Equal(0, Time.timeScale);
            Driver.Click(_close);
            Assert.False(_start.gameObject.activeSelf);
            Assert.Equal(1, Time.timeScale);

            Nut nut = null;
            Assert.True(Driver.RunUntil(() => (nut = Object.FindObjectsOfType<Nut>().FirstOrDefault(n => n.GetComponentInParent<NutGenerator>())) != null, 5f));
            Assert.True(Stage(nut, Nut.Stages.BIG_BROWN));
            Assert.Contains(nut.transform.GetChild(0).Find("nut").GetComponent<SpriteRenderer>().sprite.name, new[] { "acorn", "hazel" });
            // With InitialRipeTime 1, a nut is ripe after 0.55 s and falling after a further 0.5
            // s.
            Driver.Run(0.55f);
            Assert.True(Stage(nut, Nut.Stages.RIPE));
            Driver.Run(0.5f);
            Assert.True(Stage(nut, Nut.Stages.FALLING));
            Assert.True(nut.GetComponent<Animator>().enabled);

            int caught = 0;
            Assert.True(Driver.RunUntil(() =>
            {
                // Nuts are caught only while the timeline still has fill, so catches stop once
                // time runs out. The loop ends when the result panel appears, and the 20 s limit
                // fails the test otherwise.
                if (_timeline.fillAmount > 0.001f)
                    foreach (var falling in Falling()) { Driver.Trigger(falling.gameObject, _catcher); caught++; }
                return _result.gameObject.activeSelf;
            }, 20f));
            // At least 3 catches reach GoldNutsMedal (3), so the saved medal is 3. The score text
            // and the result text both carry the same count.
            Assert.True(caught >= 3);
            Assert.Equal(caught.ToString(), _score.text);
            Assert.Equal("Nuts caught: " + caught, _result.time_text.text);
            Assert.Equal(0f, _bucket.position.x);
            Assert.True(_bucket.GetChild(0).gameObject.activeSelf);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(3, ProfileProperty.GetLevelMedal(NutLevel));
            Assert.Empty(Driver.Exceptions);
        }

        [Fact]
        public void EachKindOfNutScoresOrCostsALifeByWhereItLands()
        {
            PlayNuts(n => { n.BadNutChancePercent = 0.4f; n.GoodNutChancePercent = 0.4f; n.InitialLives = 5; n.TimeOnLevel = 60; n.GoodNutTimeBonus = 20; });
            Driver.Click(_close);
            int score = 0, lost = 0;
            var seen = new HashSet<(Nut.Types, bool)>();
            while (seen.Count < 6)
            {
                var nut = NextFalling();
                // Chooses the outcome so that every (type, caught) pair turns up once. The first
                // nut of a type is caught and the next is missed. After both are seen, common and
                // good nuts are caught and bad nuts are missed.
                bool caught = !seen.Contains((nut.Type, true)) || (seen.Contains((nut.Type, false)) && nut.Type != Nut.Types.BAD);
                float fill = _timeline.fillAmount;
                Driver.Trigger(nut.gameObject, caught ? _catcher : _ground);
                // A second trigger against the catcher after the nut has already landed or been
                // caught must change nothing. The score and lives checks that follow prove it
                // counted once.
                Driver.Trigger(nut.gameObject, _catcher);
                if (caught && nut.Type != Nut.Types.BAD) score++;
                // A life is lost when a bad nut is caught or any other nut is missed. The loop
                // therefore ends with exactly 3 losses (bad caught, common missed, good missed),
                // below InitialLives 5.
                if (caught == (nut.Type == Nut.Types.BAD)) lost++;
                Driver.Run(0.15f);
                Assert.Equal(score.ToString(), _score.text);
                Assert.Equal(lost, LivesLost());
                // A caught good nut adds time (GoodNutTimeBonus 20), so the timeline fill must
                // rise.
                if (caught && nut.Type == Nut.Types.GOOD) Assert.True(_timeline.fillAmount > fill);
                seen.Add((nut.Type, caught));
            }
            Assert.Equal(3, lost);
            Assert.False(_result.gameObject.activeSelf);
        }

        [Fact]
        public void TheGameEndsEarlyWhenTheLivesRunOutEvenIfTheLastTwoGoAtOnce()
        {
            PlayNuts(n => n.TimeOnLevel = 60);
            Driver.Click(_close);
            Assert.True(Driver.RunUntil(() => Falling().Length >= 4, 20f));
            var nuts = Falling();
            // Two misses 0.15 s apart, then the last two in the same frame. The game must still
            // end and award the lowest medal (1).
            Driver.Trigger(nuts[0].gameObject, _ground);
            Driver.Run(0.15f);
            Driver.Trigger(nuts[1].gameObject, _ground);
            Driver.Run(0.15f);
            Driver.Trigger(nuts[2].gameObject, _ground);
            Driver.Trigger(nuts[3].gameObject, _ground);
            Assert.True(Driver.RunUntil(() => _result.gameObject.activeSelf, 6f));
            Assert.Equal(1, ProfileProperty.GetLevelMedal(NutLevel));
        }

        [Fact]
        public void OnEasyTheNutGameGivesTwoMoreLivesAndGold()
        {
            // The difficulty is set inside setup, which runs after Load has set NORMAL, so EASY
            // holds for this play. With 1 s of play and no catches, the test expects five lives
            // and gold.
            PlayNuts(n => { ProfileManager.CurrentProfileDifficulty = DIFFICULTY_NAMES.EASY; n.TimeOnLevel = 1; });
            Driver.Click(_close);
            Assert.Equal(5, _lives.Cast<Transform>().Count(l => l.gameObject.activeSelf));
            Assert.True(Driver.RunUntil(() => _result.gameObject.activeSelf, 8f));
            Assert.Equal(3, ProfileProperty.GetLevelMedal(NutLevel));
        }

        [Fact]
        public void TheSquirrelsBucketMovesToTheCornerThePlayerPicks()
        {
            PlayNuts();
            Driver.Click(_close);
            Driver.Click(_corners[2]);
            Driver.Run(1f);
            // After 1 s the bucket has started from (-3,-2) toward corner 2 at (3,0). After 4 s
            // more at corner 3 it sits exactly at (3,-2).
            Assert.True(_bucket.position.x > -3 && _bucket.position.y > -2);
            Driver.Click(_corners[3]);
            Driver.Run(4f);
            Assert.Equal(new Vector3(3, -2), _bucket.position);
        }

        [Fact]
        public void LeavingTheNutGameReplaysItOrGoesToTheMap()
        {
            PlayNuts(n => n.TimeOnLevel = 0.5f);
            Driver.Click(_close);
            Assert.True(Driver.RunUntil(() => _result.gameObject.activeSelf, 8f));
            // Replay passes through "LoadingScene" and then reloads the same level. The reload
            // runs BuildNuts again, so _start and the buttons refer to the new scene.
            Driver.Click(_replay);
            Assert.Equal("LoadingScene", Driver.ActiveScene);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "Level_" + NutLevel, 10f));
            Driver.Frame();
            Assert.True(_start.gameObject.activeSelf);

            Driver.Click(_close);
            Assert.True(Driver.RunUntil(() => _result.gameObject.activeSelf, 8f));
            Driver.Click(_continue);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "MapScene", 10f));
            Assert.Empty(Driver.Exceptions);
        }

        // ---- the shooting game -----------------------------------------------------------------

        void PlayBang(int needToGold, Action<BangGameController> setup) => Load(BangLevel, () => BuildBang(needToGold, setup));

        /// <summary>
        /// The camera is tagged MainCamera so that Camera.main finds it. Spots sit at x = -3, 0 and
        /// 3. TargetPrefab lists the blocking good target (boar) first and the bad one (sheep)
        /// second; one test edits entry 0.
        /// </summary>
        void BuildBang(int needToGold, Action<BangGameController> setup)
        {
            var camera = Go("Main Camera", null);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            var prefabs = Driver.Object("prefabs");
            var root = Driver.Object("BangGame");
            Go("Targets", root.transform);
            Driver.Object("bang", root.transform);
            Go("clock", root.transform).AddComponent<CountDownTimer>();
            var ui = Go("Minigame_Interface", root.transform, true);
            var stars = Driver.Object("stars", ui.transform, true);
            stars.AddComponent<Animator>();
            // The silver, gold and duck star Animators start disabled. Tests check which of them
            // the score has enabled.
            foreach (var star in new[] { "silver", "gold", "duck" }) Ui<Animator>(star, stars.transform).enabled = false;
            Ui<Text>("count", stars.transform);
            _stars = Driver.Add<StarScore>(stars, ("NeedToGold", needToGold));
            stars.SetActive(true);
            var panel = Driver.Object("level_result_panel", ui.transform, true);
            _bangResult = Driver.Add<ResultPanel>(panel, ("title", Ui<Text>("title", panel.transform)));
            Medals(panel.transform, 3);
            _play = Ui<Button>("play", ui.transform);

            var spots = Enumerable.Range(0, 3).Select(i => Go("spot" + i, root.transform).transform).ToList();
            for (int i = 0; i < 3; i++) spots[i].position = new Vector3(i * 3 - 3, 0);
            _bang = Driver.Add<BangGameController>(root, ("prefabBang", root.transform.Find("bang").gameObject), ("Pattern", new List<int> { 21 }),
                ("Positions", spots), ("TargetPrefab", new List<Target> { TargetPrefab(prefabs.transform, true), TargetPrefab(prefabs.transform, false) }));
            _play.onClick.AddListener(_bang.Play);
            setup?.Invoke(_bang);
            root.SetActive(true);
        }

        /// <summary>A target that scores when shot and blocks its spot, or one that costs a point.</summary>
        static Target TargetPrefab(Transform prefabs, bool good)
        {
            var go = Driver.Object(good ? "boar" : "sheep", prefabs);
            go.AddComponent<BoxCollider2D>();
            Go("body", go.transform).AddComponent<Animator>();
            var target = go.AddComponent<Target>();
            target.Effect.AddListener(good ? target.AddScore : target.SubScore);
            target.isBlockPlace = good;
            go.SetActive(true);
            return target;
        }

        Target[] Targets() => _bang.transform.Find("Targets").GetComponentsInChildren<Target>();
        /// <summary>
        /// A target counts as up, and can be shot, while its collider is enabled.
        /// </summary>
        static bool Up(Target t) => t.GetComponent<Collider2D>().enabled;
        /// <summary>
        /// A medal counts as lit when its image alpha is exactly 1.
        /// </summary>
        bool MedalLit(int i) => _bangResult.transform.Find("medals").GetChild(i).GetComponent<Image>().color.a == 1;
        string Count => _stars.GetComponentInChildren<Text>().text;

        [Fact]
        public void ShootingTheGoodTargetsLightsTheStarsAndTheClockEndsWithGold()
        {
            PlayBang(3, null);
            Assert.Equal(0, Time.timeScale);
            // Clones of both prefabs already exist before Play, while time is still stopped.
            Assert.Equal(new[] { "boar(Clone)", "sheep(Clone)" }, Targets().Select(t => t.name).OrderBy(n => n));
            Driver.Click(_play);
            Driver.Run(1.1f);
            Assert.True(Targets().All(Up));

            Driver.Click(Targets().First(t => !t.isBlockPlace));
            // Shooting the sheep at a score of 0 leaves the count at "0" and spawns exactly one
            // "bang" effect clone.
            Assert.Equal("0", Count);
            Assert.Single(_bang.GetComponentsInChildren<Transform>(), t => t.name == "bang(Clone)");
            int shot = 0;
            Assert.True(Driver.RunUntil(() =>
            {
                // Shoots at most the remaining number of up boars in each step until three hits
                // are in. Reaching 3 equals NeedToGold, which enables the gold star.
                foreach (var target in Targets().Where(t => t.isBlockPlace && Up(t)).Take(3 - shot)) { Driver.Click(target); shot++; }
                return shot == 3;
            }, 20f));
            Assert.Equal("3", Count);
            Assert.True(_stars.transform.Find("gold").GetComponent<Animator>().enabled);

            // Waits up to 110 s in 0.1 s steps for the clock to end the round.
            Assert.True(Driver.RunUntil(() => _bangResult.gameObject.activeSelf, 110f, 0.1f));
            Assert.True(MedalLit(0) && MedalLit(1) && MedalLit(2));
            Assert.Equal(3, ProfileProperty.GetLevelMedal(BangLevel));
            Assert.Empty(Driver.Exceptions);
        }

        [Fact]
        public void AnEscapedBlockingTargetTakesTenSecondsOffTheClock()
        {
            // Pattern {1} with a long PatternTime gives one boar at spot 0 (-3,0). Its Delta (0,2)
            // lifts it to (-3,2). NeedToGold 20 keeps it out of reach.
            PlayBang(20, b => { b.Pattern = new List<int> { 1 }; b.PatternTime = 1000; b.TargetPrefab[0].Delta = new Vector3(0, 2); });
            Driver.Click(_play);
            var target = Targets().Single();
            float start = Time.time;
            Driver.Run(3.8f);
            Assert.True(Up(target));
            Assert.Equal(new Vector3(-3, 2), target.transform.position);
            Driver.Run(0.4f);
            // The unshot boar drops between 3.8 s and 4.2 s, sets "bang", and is destroyed within
            // about 2 s. The Unity equality operator reports a destroyed object as null.
            Assert.False(Up(target));
            Assert.True(target.GetComponentInChildren<Animator>().GetBool("bang"));
            Driver.Run(2.1f);
            Assert.True(target == null);

            Assert.True(Driver.RunUntil(() => _bangResult.gameObject.activeSelf, 100f, 0.1f));
            // The escape cuts the round to about 90 s, which the test checks within 89 to 91 s,
            // and leaves only the first medal.
            Assert.InRange(Time.time - start, 89f, 91f);
            Assert.True(MedalLit(0));
            Assert.False(MedalLit(1) || MedalLit(2));
            Assert.Equal(1, ProfileProperty.GetLevelMedal(BangLevel));
        }

        [Fact]
        public void TenBelowTheGoldScoreEarnsSilver()
        {
            // With NeedToGold 11, a single hit scores 1, exactly ten below gold. That lights
            // silver but not gold and saves medal 2.
            PlayBang(11, b => b.Pattern = new List<int> { 1 });
            Driver.Click(_play);
            Assert.True(Driver.RunUntil(() => Targets().Any(Up), 1f));
            Driver.Click(Targets().First(Up));
            Assert.True(_stars.transform.Find("silver").GetComponent<Animator>().enabled);
            Assert.False(_stars.transform.Find("gold").GetComponent<Animator>().enabled);
            Assert.True(Driver.RunUntil(() => _bangResult.gameObject.activeSelf, 110f, 0.1f));
            Assert.True(MedalLit(1));
            Assert.False(MedalLit(2));
            Assert.Equal(2, ProfileProperty.GetLevelMedal(BangLevel));
        }
    }
}
