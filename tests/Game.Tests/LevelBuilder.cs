/*
 * Builds a small level scene for Driver when Level_n loads, and plays it. Register hooks a build
 * into Driver.RegisterScene and returns a getter that reads whichever builder the latest load
 * made, so a reload gives a new one. Build creates the root objects, wires managers, waypoint
 * graph, base, buildings and the controller's canvas through Driver.Add and Driver.Set, runs the
 * test's setup, then activates every object in Roots. LevelTest uses this: Play registers the
 * build, boots to the main menu, enters the level and waits for it. StartPlaying and Click then
 * drive the level, and Dispose destroys every root object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using Spine.Unity;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A small level scene as a scene file would hold it, built when the scene Level_n loads: a
    /// camera, the level controller with its UI children, the managers, a waypoint graph, a base
    /// with two workers, and two buildings: a farm ("build", then "field") and a forest ("chop").
    /// The test's setup action may change or add parts before the scene is activated.
    /// </summary>
    public class LevelBuilder
    {
        // Waypoints: a lower road 0-1-2-3 and an upper detour 1-4-5-6-3 (no point at y = 0).
        public static readonly Vector3[] Points = { new Vector3(0, 1), new Vector3(2, 1), new Vector3(4, 1), new Vector3(6, 1), new Vector3(2, 3), new Vector3(4, 3), new Vector3(6, 3) };
        /// <summary>
        /// Read two at a time as start and end point indices. 0-1, 1-2 and 2-3 form the lower road,
        /// and 1-4, 4-5, 5-6 and 6-3 the detour, seven edges in all.
        /// </summary>
        static readonly int[] Edges = { 0, 1, 1, 2, 2, 3, 1, 4, 4, 5, 5, 6, 6, 3 };
        /// <summary>
        /// The order fixes indices used elsewhere. BaseResources and Counters follow it, so a test
        /// reads wood from Counters[1], stone from Counters[2] and gems from Counters[4]. Each name
        /// is also an icon under Icons/.
        /// </summary>
        public static readonly string[] BaseNames = { "food", "wood", "stone", "gold", "gem" };

        /// <summary>
        /// Parent of the template objects. It is not in Roots, so Build never activates it, and its
        /// children are handed to components as prefabs.
        /// </summary>
        public Transform Prefabs;
        /// <summary>
        /// Build activates every object in this list after setup. An object a setup action makes
        /// with no parent stays as Driver.Object made it unless the action adds it here, as the
        /// feature tests do.
        /// </summary>
        public readonly List<GameObject> Roots = new List<GameObject>();
        /// <summary>
        /// These are filled in while Build runs, so a setup action can reach any of them.
        /// Controller is the last one assigned, at the end of BuildController.
        /// </summary>
        public CLevelController Controller;
        public ResourseLevelManager Resources;
        public CLevelConfig Config;
        public CObjectivesController Objectives;
        public CLevelTiming Timing;
        public CBubble Bubble;
        public Graph Graph;
        public CUnitController Base;
        public CWorker WorkerPrefab;
        public InteractableObject Farm, Forest;
        public StartPanel StartPanel;
        public Panel DialogPanel, InGameMenu;
        public Button DialogNext, StartButton;
        public CLevelResult Result;
        public WeatherIndicator Weather;
        /// <summary>
        /// One text per BaseNames entry, in that order, and the same list goes to the resource
        /// manager. A test reads a resource's amount from its counter's text.
        /// </summary>
        public readonly List<Text> Counters = new List<Text>();
        public readonly List<Text> Goals = new List<Text>();
        public Transform Inventory, IncomeTexts;

        /// <summary>
        /// Tests compare sprites by reference against this, which relies on the same name loading
        /// the same sprite.
        /// </summary>
        public static Sprite Icon(string name) => UnityEngine.Resources.Load<Sprite>("Icons/" + name);
        /// <summary>
        /// Starts from an empty int array and adds each icon with its count. Res() with no pairs
        /// gives the empty price or income of a free or yieldless state.
        /// </summary>
        public static ResourceList Res(params (string name, int count)[] items)
        {
            var list = new ResourceList(new int[0]);
            foreach (var (name, count) in items) list.AddResource(Icon(name), count);
            return list;
        }
        /// <summary>
        /// Each listed worker type becomes one required worker playing "work". So State(...,
        /// E_WORKER) needs one worker, and a state with no types needs none.
        /// </summary>
        public static State State(string name, ResourceList price, ResourceList income, float time, params E_PEOPLE_TYPE[] workers) => new State
        {
            StateName = name, Price = new StagePrice { Resources = price }, Incom = new StageIncom { Resources = income }, WorkTime = time,
            RequiredWorkers = workers.Select(w => new RequiredWorker { workerType = w, Animation = "work" }).ToList()
        };

        /// <summary>Builds level n when its scene loads; setup runs before the objects are activated.</summary>
        public static Func<LevelBuilder> Register(int n, Action<LevelBuilder> setup = null)
        {
            // Both lambdas share this variable. Each load of Level_n replaces it with a fresh
            // builder, and the getter reads it only when called, so it gives null before the first
            // load.
            LevelBuilder level = null;
            Driver.RegisterScene("Level_" + n, () => { level = new LevelBuilder(); level.Build(setup); });
            // Returning a getter rather than a builder is what lets LevelTest.Level follow a
            // restart, which reloads the scene and runs the build and the setup again.
            return () => level;
        }

        /// <summary>
        /// A child is activated at once. An object with no parent is left as Driver.Object makes
        /// it, so roots wait for the activation loop at the end of Build.
        /// </summary>
        public static GameObject Go(string name, Transform parent, bool ui = false)
        {
            var go = Driver.Object(name, parent, ui);
            if (parent != null) go.SetActive(true);
            return go;
        }
        static T Ui<T>(string name, Transform parent) where T : Component => Go(name, parent, true).AddComponent<T>();

        /// <summary>
        /// Recording the object in Roots is what gets it activated after setup.
        /// </summary>
        GameObject Root(string name, bool ui = false)
        {
            var go = Go(name, null, ui);
            Roots.Add(go);
            return go;
        }

        void Build(Action<LevelBuilder> setup)
        {
            Prefabs = Go("prefabs", null).transform;
            var camera = Root("Main Camera");
            // Camera.main finds the camera through this tag.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            var manager = Root("ResourseLevelManager");
            Resources = manager.AddComponent<ResourseLevelManager>();
            // BaseResources is filled before OnAfterDeserialize is called directly, as a scene
            // load calls it after setting the fields. Anything the manager derives there therefore
            // sees these icons.
            Resources.BaseResources = BaseNames.Select(Icon).ToArray();
            ((ISerializationCallbackReceiver)Resources).OnAfterDeserialize();
            // The level starts with 10 food and 10 wood, and tests count from these. For example,
            // one forest chop of 5 wood makes the wood counter 15.
            Config = Driver.Add<CLevelConfig>(Root("LevelConfig"), ("start_resorce", Res(("food", 10), ("wood", 10))));
            var objects = Driver.Add<ObjectLevelManager>(Root("ObjectLevelManager"));
            var sound = Root("SoundLevel");
            sound.AddComponent<AudioSource>();
            var soundLevel = sound.AddComponent<SoundLevel>();
            Root("Awards").AddComponent<CInGameAwards>();

            // A template with two sprite children, given to CWaypoints as its stepPrefab.
            var step = Go("step", Prefabs);
            Go("near", step.transform).AddComponent<SpriteRenderer>();
            Go("far", step.transform).AddComponent<SpriteRenderer>();
            var waypoints = Root("Waypoints");
            Graph = waypoints.AddComponent<Graph>();
            // Vertices keep the order of Points, so each index in Edges names the point at that
            // index.
            Graph.points.AddRange(Points.Select(p => new GraphVertice { point = p }));
            for (int i = 0; i < Edges.Length; i += 2) Graph.edges.Add(new Edge { start = Edges[i], end = Edges[i + 1] });
            Driver.Add<CWaypoints>(waypoints, ("stepPrefab", step));

            // The base stands at Points[0], the start of the lower road, and gets two workers from
            // this template.
            WorkerPrefab = Worker("worker", E_PEOPLE_TYPE.E_WORKER);
            Base = AddBase("base", Points[0], WorkerPrefab, 2);

            var mark = Go("marker_V", Prefabs);
            mark.AddComponent<SpriteRenderer>();
            // The farm's build state costs 5 wood and yields 3 food. Its field state costs nothing
            // and yields 4 food. Both take 2 s and one worker.
            Farm = Building("farm", Points[3], State("build", Res(("wood", 5)), Res(("food", 3)), 2f, E_PEOPLE_TYPE.E_WORKER),
                State("field", Res(), Res(("food", 4)), 2f, E_PEOPLE_TYPE.E_WORKER));
            Driver.Set(Farm.GetComponent<StateController>(), "CycleIndex", 1);
            // The forest sits at the start of the detour, costs nothing and yields 5 wood per 1 s
            // chop.
            Forest = Building("forest", Points[4], State("chop", Res(), Res(("wood", 5)), 1f, E_PEOPLE_TYPE.E_WORKER));
            Driver.Set(Forest.GetComponent<StateController>(), "CycleIndex", 0);

            // Runs after the managers, the mark and the buildings exist, since the controller is
            // given the resource manager, object manager, sound and mark. Setup follows so it can
            // use Controller, and the roots are activated last.
            BuildController(mark, soundLevel, objects);
            setup?.Invoke(this);
            foreach (var root in Roots) root.SetActive(true);
        }

        /// <summary>
        /// The template carries an animator with default states Idle, InHome and Work, a tool
        /// sprite under the image, and a ToolsActivator. Its CWorker gets the type, a walk speed of
        /// 2 and an idle time after work of 0.5.
        /// </summary>
        public CWorker Worker(string name, E_PEOPLE_TYPE type)
        {
            var worker = Go(name, Prefabs);
            var image = Go("image", worker.transform);
            image.AddComponent<SpriteRenderer>();
            var animator = image.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { layerDefaultStates = new[] { "Idle", "InHome", "Work" } };
            Go("tool", image.transform).AddComponent<SpriteRenderer>();
            image.AddComponent<ToolsActivator>();
            return Driver.Add<CWorker>(worker, ("hero_type", type), ("walk_speed", 2f), ("idle_after_work_time", 0.5f));
        }

        /// <summary>
        /// Three worker icons are made whatever workers is, each holding the worker_out and
        /// worker_home sprites. workers itself goes to the CUnitController as its initial number.
        /// </summary>
        public CUnitController AddBase(string name, Vector3 position, CWorker prefab, int workers)
        {
            var go = Root(name);
            go.transform.position = position;
            var icons = Go("workers", go.transform);
            for (int i = 0; i < 3; i++)
            {
                var icon = Go("icon" + i, icons.transform);
                icon.AddComponent<SpriteRenderer>();
                icon.AddComponent<CImageHolder>().Sprites.AddRange(new[] { Icon("worker_out"), Icon("worker_home") });
            }
            return Driver.Add<CUnitController>(go, ("WorkerPrefrab", prefab), ("InitialWorkersNumber", workers));
        }

        /// <summary>The building panel of the level's canvas: three buttons, each with a picture and hover triggers.</summary>
        public BuildingPanel BuildingPanel()
        {
            // Reads Controller, so call it from a setup action or later. Sizing the area relies on
            // objects made with ui true having a RectTransform.
            var area = Go("panel_area", Controller.transform, true);
            ((RectTransform)area.transform).sizeDelta = new Vector2(1920, 1080);
            var panel = Go("building_panel", area.transform, true);
            for (int i = 0; i < 3; i++)
            {
                var button = Go("variant" + i, panel.transform, true);
                button.AddComponent<Image>();
                button.AddComponent<Button>();
                Go("picture", button.transform, true).AddComponent<Image>();
                // Each button gets pointer enter and exit entries with no listeners. BuildingPanel
                // is added only after all three buttons exist.
                button.AddComponent<EventTrigger>().triggers.AddRange(new[] { EventTriggerType.PointerEnter, EventTriggerType.PointerExit }
                    .Select(id => new EventTrigger.Entry { eventID = id }));
            }
            return panel.AddComponent<BuildingPanel>();
        }

        public InteractableObject Building(string name, Vector3 position, params State[] states) => Building<InteractionController>(name, position, states);
        /// <summary>
        /// The type parameter lets a test give a building another InteractionController. The root's
        /// collider is what clicks and Front hit. The states are set on the StateController after
        /// the InteractableObject is added.
        /// </summary>
        public InteractableObject Building<T>(string name, Vector3 position, params State[] states) where T : InteractionController
        {
            var go = Root(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<T>();
            var image = Go("image", go.transform);
            image.AddComponent<SpriteRenderer>();
            image.AddComponent<HitImage>();
            var building = Driver.Add<InteractableObject>(go, ("Name", name), ("nameTitle", name + "_name"), ("dangerWeight", 0));
            Driver.Set(go.GetComponent<StateController>(), "states", states.ToList());
            return building;
        }

        void BuildController(GameObject mark, SoundLevel soundLevel, ObjectLevelManager objects)
        {
            // The controller object is also the level's canvas and the root Panel that the menu,
            // start and dialog panels get as their Parent.
            var go = Root("LevelController", true);
            go.AddComponent<Canvas>();
            var root = go.AddComponent<Panel>();
            Bubble = go.AddComponent<CBubble>();
            go.AddComponent<WeatherController>();
            Ui<Text>("level_number_text", go.transform);
            Result = Go("level_result_panel", go.transform, true).AddComponent<CLevelResult>();
            Result.title = Ui<Text>("title", Result.transform);
            Result.time_text = Ui<Text>("time", Result.transform);
            var medals = Go("medals", Result.transform, true);
            for (int i = 0; i < 6; i++) Ui<Image>("medal" + i, medals.transform);
            foreach (var button in new[] { "continue_button", "Restart", "MapScene" })
                Ui<Button>(button, Result.transform).onClick.AddListener(() => Controller.MoveToScene(button));
            // Stays hidden until the level ends; the cheat test waits for it to become active.
            Result.gameObject.SetActive(false);

            InGameMenu = Go("in_game_menu", go.transform, true).AddComponent<Panel>();
            var menu = InGameMenu.gameObject.AddComponent<InGameMenu>();
            Driver.Set(InGameMenu, "Parent", root);
            var simple = Go("simple_panel", InGameMenu.transform, true).AddComponent<Panel>();
            Driver.Set(simple, "Parent", InGameMenu);
            Ui<Text>("title", simple.transform);
            Ui<Button>("yes_button", simple.transform);
            simple.gameObject.SetActive(false);
            foreach (var button in new[] { "Restart", "MapScene" })
                Ui<Button>(button, InGameMenu.transform).onClick.AddListener(() => menu.showSimplePanel(button));
            InGameMenu.gameObject.SetActive(false);
            Ui<Button>("menu_button", go.transform).onClick.AddListener(InGameMenu.Open);
            Go("scroll_panel", go.transform, true).SetActive(false);

            StartPanel = Go("StartPanel", go.transform, true).AddComponent<StartPanel>();
            Driver.Set(StartPanel, "Parent", root);
            var content = Go("content", StartPanel.transform, true);
            Ui<Text>("Episode", content.transform);
            Ui<Text>("Level_text", content.transform);
            var goals = Go("Goals", content.transform, true);
            Ui<Image>("icon", goals.transform);
            for (int i = 1; i <= 3; i++) Ui<Text>("goal" + i, goals.transform);
            StartButton = Ui<Button>("ok", StartPanel.transform);
            // StartPlaying clicks this button to close the start panel.
            StartButton.onClick.AddListener(StartPanel.ClosePanel);
            StartPanel.gameObject.SetActive(false);

            DialogPanel = Go("dialog", go.transform, true).AddComponent<Panel>();
            Driver.Set(DialogPanel, "Parent", root);
            DialogPanel.gameObject.AddComponent<ActiveReplicaController>();
            foreach (var side in new[] { "LeftReplica", "RightReplica" })
            {
                var replica = Go(side, DialogPanel.transform, true);
                Ui<Text>("text", replica.transform);
                Driver.Add<Replica>(replica, ("_animationPlace", Go("place", replica.transform, true).transform));
            }
            DialogNext = Ui<Button>("next", DialogPanel.transform);
            DialogPanel.gameObject.SetActive(false);
            // CDialog is added only now, after the panel it drives is built and hidden; the next
            // button then calls its Next.
            var dialog = Driver.Add<CDialog>(go, ("_dialogPanel", DialogPanel));
            DialogNext.onClick.AddListener(dialog.Next);
            Speaker("Spine/Hero");
            Speaker("Spine/Elder");

            var goalsPanel = Go("objectives", go.transform, true);
            for (int i = 0; i < 3; i++) Goals.Add(Ui<Text>("objective" + i, goalsPanel.transform));
            Objectives = Driver.Add<CObjectivesController>(goalsPanel, ("_objectivesText", Goals.ToList()));

            var timer = Go("timer", go.transform, true);
            var medalImages = Enumerable.Range(0, 3).Select(i => Ui<Image>("medal" + i, timer.transform)).ToArray();
            // medalAnimator is an array of three empty entries. The freeze image and the snow
            // animator are what the freeze skill test reads.
            Timing = Driver.Add<CLevelTiming>(timer, ("medalImages", medalImages), ("medalAnimator", new Animator[3]),
                ("freezeImage", Ui<Image>("freeze", timer.transform)), ("snowParticle", Go("snow", timer.transform).AddComponent<Animator>()));

            var counters = Go("counters", go.transform, true);
            foreach (var name in BaseNames) Counters.Add(Ui<Text>(name, counters.transform));
            IncomeTexts = Go("income_texts", go.transform, true).transform;
            var income = Go("income", Prefabs, true);
            income.AddComponent<Text>();
            income.AddComponent<CIncomeText>();
            Ui<Image>("icon", income.transform);
            // The resource manager, made earlier, gets its counters, income template and income
            // parent here, once those UI objects exist.
            Driver.Set(Resources, "_resourceText", Counters.ToList());
            Driver.Set(Resources, "_incomeTextPrefrab", income.GetComponent<CIncomeText>());
            Driver.Set(Resources, "_incomParent", IncomeTexts);

            Inventory = Go("inventory", go.transform, true).transform;
            for (int i = 0; i < 6; i++)
            {
                var slot = Ui<Image>("slot" + i, Inventory).transform;
                foreach (var part in new[] { "frame", "back", "icon" }) Ui<Image>(part, slot);
                Ui<Text>("count", slot);
                Go("flash", slot).AddComponent<ParticleSystem>();
            }
            Driver.Add<CUIinventory>(go, ("inventory_panel", Inventory.gameObject));

            var weather = Go("weather", go.transform, true);
            Weather = Driver.Add<WeatherIndicator>(weather, ("_weatherIcon", Ui<Image>("icon", weather.transform)), ("_weatherTimebar", Ui<Image>("bar", weather.transform)));

            BuildBubble(go.transform);
            // Assigned last, after every part it is given exists.
            Controller = Driver.Add<CLevelController>(go, ("resourseLevelManager", Resources), ("objectLevelManager", objects),
                ("soundLevel", soundLevel), ("defaultCheckMark", mark));
        }

        /// <summary>
        /// Each row name is both the child's name and the CBubble field set to its CBubbleLine, so
        /// the list must match those fields.
        /// </summary>
        void BuildBubble(Transform parent)
        {
            var area = Go("bubble_area", parent, true);
            ((RectTransform)area.transform).sizeDelta = new Vector2(1920, 1080);
            var bubble = Go("bubble", area.transform, true);
            Bubble.bubble = bubble;
            Driver.Set(Bubble, "Title", Ui<Text>("Title", bubble.transform));
            foreach (var row in new[] { "NeedRow", "NeedRowDeficit", "WorkerNeedRow", "WorkerNeedRowDeficit", "IncomeRow", "NowRow", "AfterRow", "LeftRow" })
            {
                var line = Go(row, bubble.transform, true);
                foreach (var part in new[] { "label", "text0", "text1" }) Ui<Text>(part, line.transform);
                foreach (var part in new[] { "image0", "image1" }) Ui<Image>(part, line.transform);
                Driver.Set(Bubble, row, line.AddComponent<CBubbleLine>());
            }
            Driver.Set(Bubble, "HeroImage", Ui<Image>("HeroImage", bubble.transform));
            Driver.Set(Bubble, "Picture", Ui<Image>("Picture", bubble.transform));
            var bar = Go("bar", bubble.transform, true);
            Driver.Set(Bubble, "ProgressBar", Ui<Image>("fill", Go("frame", bar.transform, true).transform));
            // Enum.GetNames returns names in the order of the enum's values, so sprite i belongs
            // to the type of value i when the values run from zero.
            Bubble.PeopleTypeToSprite = Enum.GetNames(typeof(E_PEOPLE_TYPE)).Select(Icon).ToArray();
        }

        /// <summary>A speaker's animation prefab (a Spine skeleton with an Animator), an asset that outlives the scene.</summary>
        static void Speaker(string path)
        {
            // If the path already loads, this returns at once, so a reload of the level adds no
            // second prefab. The holder survives loads through DontDestroyOnLoad.
            if (UnityEngine.Resources.Load<SkeletonMecanim>(path) != null) return;
            var holder = Driver.Object("spine_prefabs");
            UnityEngine.Object.DontDestroyOnLoad(holder);
            var go = Go(path, holder.transform);
            go.AddComponent<Animator>();
            var mecanim = go.AddComponent<SkeletonMecanim>();
            mecanim.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            Driver.RegisterAsset(path, mecanim);
        }
    }

    /// <summary>
    /// A test that plays a level: boots to the main menu, opens Level_n, and drives it with clicks.
    /// Ending the test ends play: every object is destroyed, as the engine does when play stops.
    /// </summary>
    public abstract class LevelTest : GameTest, IDisposable
    {
        /// <summary>
        /// Set by Play. Level calls it on each access, so it yields the latest build.
        /// </summary>
        Func<LevelBuilder> _level;
        /// <summary>The level as last built (a restart builds it again).</summary>
        protected LevelBuilder Level => _level();

        /// <summary>
        /// Registers the scene build before booting so the load finds it, then enters the level
        /// through the game's SceneManager. It fails if the scene is not active within 10 s, then
        /// runs two frames so the level's start-up has happened.
        /// </summary>
        protected LevelBuilder Play(int n, Action<LevelBuilder> setup = null)
        {
            _level = LevelBuilder.Register(n, setup);
            Boot(toMainMenu: true);
            game.SceneManager.Instance.MoveToScene("Level_" + n);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "Level_" + n, 10f));
            Driver.Frames(2);
            return Level;
        }

        /// <summary>Closes the start panel and clicks through the intro dialog, if any.</summary>
        protected void StartPlaying()
        {
            // The loop ends only when the dialog panel goes inactive, so it presumes some number
            // of Next clicks closes the dialog.
            Driver.Click(Level.StartButton);
            while (Level.DialogPanel.gameObject.activeSelf) Driver.Click(Level.DialogNext);
        }

        /// <summary>A click on a level object: pressed, then released over it.</summary>
        protected static void Click(Component target, int button = 0)
        {
            // The press comes in one frame with no pointer target. The pointer then moves over the
            // target, and the release is seen in the next frame.
            Driver.MouseButton(button, true);
            Driver.Frame();
            Driver.MouseButton(button, false);
            Driver.Over(target.gameObject);
            Driver.Frame();
        }

        /// <summary>
        /// On failure, the message lists every exception Driver caught, one per line.
        /// </summary>
        protected static void NoErrors() => Assert.True(Driver.Exceptions.Count == 0, string.Join("\n", Driver.Exceptions));

        /// <summary>
        /// new hides GameTest.Dispose. Because LevelTest names IDisposable again, the interface
        /// maps to this method. It destroys every root object, inactive ones included, before the
        /// base cleanup deletes Home.
        /// </summary>
        public new void Dispose()
        {
            foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>(true).Where(g => g.transform.parent == null))
                UnityEngine.Object.DestroyImmediate(go);
            base.Dispose();
        }
    }
}
