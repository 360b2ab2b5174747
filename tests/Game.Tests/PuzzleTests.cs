/*
 * Builds small levels in code through LevelBuilder and then exercises one puzzle component per
 * test: pillars, fog, a forest, a night price change, the crystal light chain, a cloud bridge, a
 * transport, ski pieces and scenery. A test calls Play with a build callback that adds objects
 * before the level starts, then StartPlaying, then clicks and advances simulated time. The static
 * helpers create the child objects, states and fields each component expects, by name and by
 * Driver.Add pairs. Results are read from state names, resource counter texts, hover bubble rows
 * and worker targets.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.LevelBuilder;

namespace Game.Tests
{
    public class PuzzleTests : LevelTest
    {
        /// <summary>
        /// Tests treat a null current state as the object having finished its last state.
        /// </summary>
        static State Now(Component o) => o.GetComponent<StateController>().CurrentState;

        /// <summary>The object's mouse events call these instead of its own interaction.</summary>
        static void OnClicks(InteractableObject o, UnityAction left, UnityAction right = null)
        {
            // Driver.Set turns off AddHandleListener on the interaction controller and returns
            // that controller, whose left and right mouse-down events then receive these actions.
            var interaction = Driver.Set(o.GetComponent<InteractionController>(), "AddHandleListener", false);
            Driver.Get<UnityEvent>(interaction, "MouseLeftDownInteraction").AddListener(left);
            if (right != null) Driver.Get<UnityEvent>(interaction, "MouseRightDownInteraction").AddListener(right);
        }

        /// <summary>A level object kept as a prefab: inactive under the level's prefabs.</summary>
        static InteractableObject Prefab(LevelBuilder b, string name, params State[] states)
        {
            var prefab = b.Building(name, Vector3.zero, states);
            // Removed from Roots and moved under Prefabs, so it acts as a template and not a level
            // object. It is activated so copies made from it start active.
            b.Roots.Remove(prefab.gameObject);
            prefab.transform.SetParent(b.Prefabs);
            prefab.gameObject.SetActive(true);
            return prefab;
        }

        /// <summary>
        /// Reads the first text ("text0") of the named row in the hover bubble. It only holds
        /// current values after Hover has shown the bubble.
        /// </summary>
        static string Row(LevelBuilder level, string row) => level.Bubble.bubble.transform.Find(row + "/text0").GetComponent<Text>().text;

        static Button UiButton(LevelBuilder b, string name, UnityAction action)
        {
            var button = Go(name, b.Controller.transform, true).AddComponent<Button>();
            button.onClick.AddListener(action);
            return button;
        }

        /// <summary>A pillar lowered by pressing its colours in order: one state per colour, ten pillar pictures in pairs.</summary>
        static Pilar Pillar(LevelBuilder b, Vector3 position, params PilarType[] types)
        {
            // Each colour becomes one state with no price and a worker requirement, named after
            // the colour, so the state name shows which press is expected next.
            var pillar = b.Building("pillar", position, types.Select(t => State(t.ToString(), Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER)).ToArray());
            var image = Go("main_image", pillar.transform);
            image.AddComponent<Animator>();
            var pilars = Go("Pilars", image.transform);
            for (int i = 0; i < 10; i++) Go("pilar" + i, pilars.transform).AddComponent<SpriteRenderer>().sprite = Icon("pilar" + i);
            return Driver.Add<Pilar>(pillar.gameObject, ("types", types));
        }

        [Fact]
        public void PressingTheColoursInThePillarsOrderLowersItAndAWrongColourRaisesItBack()
        {
            Pilar pilar = null;
            var level = Play(1, b => pilar = Pillar(b, Points[5], PilarType.RED_PILAR, PilarType.BLUE_PILAR, PilarType.GREEN_PILAR));
            var pillar = pilar.GetComponent<InteractableObject>();
            var red = UiButton(level, "red", pilar.ButtonPressRed);
            var blue = UiButton(level, "blue", pilar.ButtonPressBlue);
            StartPlaying();
            var renderers = pillar.transform.Find("main_image/Pilars").GetComponentsInChildren<SpriteRenderer>(true);
            // For three colours, six sprites show in pairs, one pair per listed colour, and the
            // last four stay hidden.
            Assert.Equal(new[] { "pilar6", "pilar7", "pilar0", "pilar1", "pilar2", "pilar3" }, renderers.Take(6).Select(r => r.sprite.name));
            Assert.All(renderers.Take(6), r => Assert.True(r.gameObject.activeSelf));
            Assert.All(renderers.Skip(6), r => Assert.False(r.gameObject.activeSelf));
            var animator = pillar.GetComponentInChildren<Animator>();

            Click(pillar);
            // Clicking the pillar itself spends nothing and sends no worker. It changes only
            // through the colour buttons.
            Assert.Equal("10", level.Counters[1].text);
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);

            Driver.Click(red);
            Assert.True(animator.GetBool("down"));
            Driver.Run(1.1f);
            Assert.Equal("BLUE_PILAR", Now(pillar).StateName);
            Driver.Click(blue);
            Driver.Run(1.1f);
            Assert.Equal("GREEN_PILAR", Now(pillar).StateName);
            // Red is wrong while green is expected. It raises the pillar ("up") and returns it to
            // its first colour.
            Driver.Click(red);
            Assert.True(animator.GetBool("up"));
            Driver.Run(1.1f);
            Assert.Equal("RED_PILAR", Now(pillar).StateName);
            NoErrors();
        }

        /// <summary>Patches of the fog (or trees of a forest): level objects spawned at the listed places.</summary>
        static T Patches<T>(LevelBuilder b, InteractableObject owner, InteractableObject prefab, params Vector3[] places) where T : Fog
            => Driver.Add<T>(owner.gameObject, ("TreePositions", places.ToList()), ("TreePrefab", prefab));

        [Fact]
        public void WorkOnTheFogClearsItStageByStageThenItsPatchesFadeAndTheRoadOpens()
        {
            InteractableObject fog = null;
            var level = Play(1, b =>
            {
                var patch = Prefab(b, "patch", State("mist", Res(), Res(), 1f));
                fog = b.Building("fog", Points[1], State("thin", Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER), State("clear", Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER));
                Driver.Set(fog, "dangerWeight", 1);
                Patches<Fog>(b, fog, patch, new Vector3(0, 0.5f), new Vector3(0.5f, 1));
            });
            StartPlaying();
            var patches = fog.transform.Find("TreeHolder").GetComponentsInChildren<InteractableObject>();
            Assert.Equal(2, patches.Length);
            Click(level.Farm);
            Assert.Equal("10", level.Counters[1].text);

            Click(fog);
            Assert.True(Driver.RunUntil(() => Now(fog).StateName == "clear", 10f));
            // After the first stage the patches are still fully opaque. They fade only after the
            // final state.
            Assert.All(patches, p => Assert.Equal(1f, p.GetComponentInChildren<SpriteRenderer>().color.a));
            Click(fog);
            Assert.True(Driver.RunUntil(() => Now(fog) == null, 10f));
            Assert.False(fog.GetComponent<Collider2D>().enabled);
            // Once the fog's last state ends, its collider is off. Within 2.5 s every patch is
            // transparent and its collider is disabled.
            Driver.Run(2.5f);
            Assert.All(patches, p => Assert.Equal(0f, p.GetComponentInChildren<SpriteRenderer>().color.a));
            Assert.All(patches, p => Assert.False(p.GetComponent<Collider2D>().enabled));

            Click(level.Farm);
            // The counter shown after clicking the farm drops from 10 to 5 once the fog is gone.
            Assert.Equal("5", level.Counters[1].text);
            NoErrors();
        }

        /// <summary>A forest of four trees (felled for 2 wood at a price of 1 food, then a stump for 2 s) near point 5.</summary>
        static Forest Wood(LevelBuilder b)
        {
            var tree = Prefab(b, "tree", State("Alive", Res(("food", 1)), Res(("wood", 2)), 1f, E_PEOPLE_TYPE.E_WORKER), State("stump", Res(), Res(), 2f));
            // CycleIndex is set to 0 on both the tree template and the forest object. The felling
            // test expects felled trees to come back to "Alive".
            Driver.Set(tree.GetComponent<StateController>(), "CycleIndex", 0);
            var wood = b.Building("wood", Points[5], State("forest", Res(), Res(), 1f));
            Driver.Set(wood.GetComponent<StateController>(), "CycleIndex", 0);
            var forest = Patches<Forest>(b, wood, tree, new Vector3(0, 1.5f), new Vector3(-0.5f, 0.5f), new Vector3(-1, 0), new Vector3(0, 1));
            // Left and right mouse-downs on the forest object go to the forest's Click and
            // RightClick.
            OnClicks(wood, forest.Click, forest.RightClick);
            return forest;
        }

        /// <summary>The mouse rests on the object until its bubble shows, then leaves.</summary>
        static void Hover(Component o)
        {
            Driver.Enter(o.gameObject);
            // 0.3 s of hovering is enough for the bubble to fill before the mouse leaves.
            Driver.Run(0.3f);
            Driver.Exit(o.gameObject);
        }

        static string TreesLeft(LevelBuilder level, Component forest)
        {
            Hover(forest);
            return Row(level, "LeftRow");
        }

        [Fact]
        public void AClickSendsAWorkerToTheNearestStandingTreeAtMostThreeAndFelledTreesGrowAgain()
        {
            Forest forest = null;
            var level = Play(1, b =>
            {
                Driver.Set(b.Base, "InitialWorkersNumber", 3);
                forest = Wood(b);
            });
            var wood = forest.GetComponent<InteractableObject>();
            StartPlaying();
            var trees = wood.transform.Find("TreeHolder").GetComponentsInChildren<InteractableObject>();
            // The forest object's own sprite is hidden. The income row reads 2, the wood reward of
            // one tree.
            Assert.False(wood.GetComponentInChildren<SpriteRenderer>().enabled);
            Assert.Equal("4", TreesLeft(level, wood));
            Assert.Equal("2", Row(level, "IncomeRow"));

            Click(wood);
            // The first worker goes to trees[2], at offset (-1,0).
            Assert.True(trees[2].IsWorkTarget);
            Click(wood);
            Click(wood);
            Click(wood);
            // The fourth click finds no worker left out of the three, so only three trees are
            // targeted and counter 0 falls by one per tree (10 to 7). Felling three trees at 2
            // wood each raises counter 1 from 10 to 16.
            Assert.Equal(new[] { false, true, true, true }, trees.Select(t => t.IsWorkTarget));
            Assert.Equal("7", level.Counters[0].text);
            Assert.True(Driver.RunUntil(() => level.Counters[1].text == "16", 15f));
            Assert.Equal(new[] { "Alive", "stump", "stump", "stump" }, trees.Select(t => Now(t).StateName));
            Assert.Equal("1", TreesLeft(level, wood));

            // ActivateAllTree brings the stumps back, and after 2.1 s all four trees are "Alive"
            // again.
            forest.ActivateAllTree();
            Driver.Run(2.1f);
            Assert.All(trees, t => Assert.Equal("Alive", Now(t).StateName));
            Assert.Equal("4", TreesLeft(level, wood));
            NoErrors();
        }

        [Fact]
        public void ARightClickOnTheForestCallsBackAWalkingWorkerButNotAWorkingOne()
        {
            Forest forest = null;
            var level = Play(1, b => forest = Wood(b));
            var wood = forest.GetComponent<InteractableObject>();
            StartPlaying();
            var trees = wood.transform.Find("TreeHolder").GetComponentsInChildren<InteractableObject>();
            Click(wood);
            Assert.Equal("9", level.Counters[0].text);
            // A right-click while the worker is still walking cancels the job. The tree is no
            // longer a target and counter 0 returns from 9 to 10.
            Click(wood, 1);
            Assert.False(trees[2].IsWorkTarget);
            Assert.Equal("10", level.Counters[0].text);
            Assert.Equal("4", TreesLeft(level, wood));
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);

            Click(wood);
            Assert.True(Driver.RunUntil(() => trees[2].IsWorkInProgress, 10f));
            // Once work has started, a right-click leaves it running. The cost stays spent and the
            // tree left count drops to 3.
            Click(wood, 1);
            Assert.True(trees[2].IsWorkInProgress);
            Assert.Equal("9", level.Counters[0].text);
            Assert.Equal("3", TreesLeft(level, wood));
            NoErrors();
        }

        [Fact]
        public void AtNightTheStateTakesTheNightPriceAndWorkersAndWhenDayComesAWalkedToJobIsRefundedAtThatPrice()
        {
            InteractableObject forge = null;
            var level = Play(1, b =>
            {
                // Day lasts 5 and night 1, so night begins within 6 s and day returns within 2 s
                // after that.
                b.Config.WeatherCycles.Add(new WeatherData { Weather = WeatherTypes.Day, Duration = 5 });
                b.Config.WeatherCycles.Add(new WeatherData { Weather = WeatherTypes.Night, Duration = 1 });
                forge = b.Building("forge", Points[5], State("smelt", Res(("wood", 2)), Res(("gold", 1)), 1f, E_PEOPLE_TYPE.E_WORKER));
                Go("day_mark", b.Prefabs).AddComponent<SpriteRenderer>();
                Go("night_mark", b.Prefabs).AddComponent<SpriteRenderer>();
                var worker = new RequiredWorker { workerType = E_PEOPLE_TYPE.E_WORKER, Animation = "work" };
                // At night the "smelt" state's price is rewritten to 6 wood and its workers to
                // two. The day and night marks are cloned onto the forge.
                Driver.Add<WeatherStateChanger>(forge.gameObject, ("targetWeather", WeatherTypes.Night), ("targetStateName", "smelt"),
                    ("stagePriceToRewrite", new StagePrice { Resources = Res(("wood", 6)) }), ("rewriteWorker", true),
                    ("workersToRewrite", new List<RequiredWorker> { worker, worker }),
                    ("regularMark", b.Prefabs.Find("day_mark")), ("priceChangedMark", b.Prefabs.Find("night_mark")));
            });
            StartPlaying();
            var title = level.Bubble.bubble.transform.Find("Title").GetComponent<Text>();
            var dayMark = forge.transform.Find("day_mark(Clone)").gameObject;
            var nightMark = forge.transform.Find("night_mark(Clone)").gameObject;
            Hover(forge);
            // By day the title adds "\nOnly at night" to the name. At night the plain name and a
            // need of 6 show.
            Assert.Equal("forge_name\nOnly at night", title.text);
            Assert.True(dayMark.activeSelf);
            Assert.False(nightMark.activeSelf);

            Click(level.Forest);
            Assert.True(Driver.RunUntil(() => nightMark.activeSelf, 6f));
            Assert.False(dayMark.activeSelf);
            Hover(forge);
            Assert.Equal("forge_name", title.text);
            Assert.Equal("6", Row(level, "NeedRow"));

            Assert.Equal("15", level.Counters[1].text);
            Click(forge);
            // The night click spends 6 (15 to 9) and sends two workers.
            Assert.Equal("9", level.Counters[1].text);
            Assert.Equal(2, Object.FindObjectsOfType<CWorker>().Count(w => w.GetTarget() != null));
            Assert.True(Driver.RunUntil(() => dayMark.activeSelf, 2f));
            // Day returns before the workers arrive. The 6 is refunded (back to 15), the workers
            // are released and the state is back to one required worker.
            Assert.Equal("15", level.Counters[1].text);
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);
            Assert.False(forge.IsWorkTarget);
            Assert.Single(Now(forge).RequiredWorkers);
            NoErrors();
        }

        /// <summary>A crystal of the light chain on go: its ray under a pivot, aimed at target.</summary>
        static T Crystal<T>(GameObject go, CrystalChain target) where T : CrystalChain
        {
            var ray = Go("ray", Go("pivot", go.transform).transform).AddComponent<ParticleSystem>();
            // The ray sits under a "pivot" child. Aiming turns that pivot, and tests compare its
            // rotation with the chosen aim.
            return Driver.Add<T>(go, ("_target", target), ("_ray", ray));
        }

        static CrystalChain Source(LevelBuilder b, Vector3 position, CrystalChain target)
        {
            var go = Go("source", null);
            go.transform.position = position;
            b.Roots.Add(go);
            return Crystal<CrystalChainStart>(go, target);
        }

        /// <summary>A crystal to build, then to aim through the building panel (its "override" state loops).</summary>
        static InteractableObject AimedCrystal(LevelBuilder b, Vector3 position, CrystalChain target)
        {
            // Building costs 2 wood. CycleIndex 1 makes the "override" state repeat, so the
            // crystal can be re-aimed any number of times.
            var crystal = b.Building("crystal", position, State("Build", Res(("wood", 2)), Res(), 1f, E_PEOPLE_TYPE.E_WORKER),
                State("override", Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER));
            Driver.Set(crystal.GetComponent<StateController>(), "CycleIndex", 1);
            Go("glow", crystal.transform).AddComponent<Animator>();
            Crystal<CrystalChain>(crystal.gameObject, target);
            // The state generator type is looked up by name in the CrystalChain assembly. Its
            // panel action is reached through MultipleStateChoice.
            var generator = crystal.gameObject.AddComponent(typeof(CrystalChain).Assembly.GetType("Interactable.CrystalStateGenerator"));
            Driver.Set(generator, "_crystalSpriteUI", Icon("crystal"));
            OnClicks(crystal, ((MultipleStateChoice)generator).ShowBuildingPanel);
            return crystal;
        }

        /// <summary>The gate that three lit chains open: its state is blocked by a light sprite until then.</summary>
        static InteractableObject Gate(LevelBuilder b)
        {
            var gate = b.Building("gate", Points[6], State("open", Res(("wood", 1)), Res(), 1f, E_PEOPLE_TYPE.E_WORKER));
            // The light sprite marks a special requirement that blocks the gate's state. A lit
            // chain later clears it to null.
            Now(gate).Price.SpecialRequirementsSprite = Icon("light");
            Go("glow", gate.transform).AddComponent<Animator>();
            // The gate is the end of the chain, so its crystal has no target.
            Crystal<CrystalChainBlock>(gate.gameObject, null);
            return gate;
        }

        /// <summary>Clicks the crystal and picks the right aim in its panel, or a wrong one; returns the aim picked.</summary>
        static Quaternion Aim(InteractableObject crystal, BuildingPanel panel, bool right)
        {
            Click(crystal);
            var target = crystal.GetComponent<CrystalChain>().GetTargetDirection();
            // The second Image under each panel button shows that aim's rotation. The right aim
            // equals the crystal's target direction and a wrong aim does not.
            var aim = panel.GetComponentsInChildren<Button>().Select(b => b.GetComponentsInChildren<Image>()[1].transform).First(a => (a.localRotation == target) == right);
            Driver.Click(aim.parent.gameObject);
            return aim.localRotation;
        }

        [Fact]
        public void ABuiltCrystalOffersThreeAimsAndTheRightOneLightsTheChainThatWithTwoOthersOpensTheGate()
        {
            InteractableObject gate = null, crystal = null;
            BuildingPanel panel = null;
            var level = Play(1, b =>
            {
                gate = Gate(b);
                var block = gate.GetComponent<CrystalChain>();
                // Two sources shine straight at the gate. The third chain runs from a source
                // through the crystal, which lights the gate only when aimed right.
                Source(b, new Vector3(8, 5), block);
                Source(b, new Vector3(8, 1), block);
                crystal = AimedCrystal(b, Points[5], block);
                Source(b, new Vector3(2, 5), crystal.GetComponent<CrystalChain>());
                panel = b.BuildingPanel();
            });
            StartPlaying();
            var glow = crystal.transform.Find("glow").GetComponent<Animator>();
            var pivot = crystal.transform.Find("pivot");
            Click(crystal);
            // Building the crystal spends 2 of counter 1 (10 to 8). Its source lights it at once:
            // glow "Power" is set and its ray plays.
            Assert.Equal("8", level.Counters[1].text);
            Assert.True(Driver.RunUntil(() => Now(crystal).StateName == "override", 10f));
            Assert.True(glow.GetBool("Power"));
            Assert.True(crystal.GetComponentInChildren<ParticleSystem>().isPlaying);
            Click(gate);
            // With only two chains lit, the gate's requirement still blocks it, and a click spends
            // nothing.
            Assert.Equal("8", level.Counters[1].text);

            var aim = Aim(crystal, panel, true);
            // The panel must be at z 100, show the crystal icon on every aim, and hold exactly one
            // button with the chosen rotation.
            Assert.Equal(100f, panel.transform.position.z);
            var aims = panel.GetComponentsInChildren<Button>().Select(button => button.GetComponentsInChildren<Image>()[1]).ToArray();
            Assert.All(aims, a => Assert.Same(Icon("crystal"), a.sprite));
            Assert.Single(aims, a => a.transform.localRotation == aim);
            Assert.Equal("7", level.Counters[0].text);
            Assert.True(Driver.RunUntil(() => pivot.localRotation == aim, 10f));
            Assert.True(Driver.RunUntil(() => gate.GetComponentInChildren<Animator>().GetBool("Next"), 2f));
            Assert.Null(Now(gate).Price.SpecialRequirementsSprite);
            Click(gate);
            // Once the gate is lit and its requirement cleared, the click spends its 1 wood (8 to
            // 7).
            Assert.Equal("7", level.Counters[1].text);
            NoErrors();
        }

        [Fact]
        public void TheCloudBridgeComesDownWithItsOwnersProgressSettlesAndBouncesWhenAWorkerStepsOnIt()
        {
            InteractableObject bridge = null;
            var level = Play(1, b =>
            {
                bridge = b.Building("bridge", Points[5], State("raise", Res(), Res(), 2f, E_PEOPLE_TYPE.E_WORKER));
                var cloud = Go("cloud", bridge.transform);
                cloud.transform.position = Points[4];
                cloud.AddComponent<CloudBridgePart>();
                var free = Go("free_cloud", null);
                free.transform.position = Points[1];
                free.AddComponent<CloudBridgePart>();
                b.Roots.Add(free);
            });
            StartPlaying();
            var part = bridge.transform.Find("cloud");
            float rest = Points[4].y;
            // The owned cloud starts 20 units above its rest height. The free cloud starts at
            // rest, on layer 8.
            Assert.Equal(rest + 20, part.position.y, 3);
            var freePart = GameObject.Find("free_cloud");
            Assert.Equal(8, freePart.layer);
            Assert.Equal(Points[1].y, freePart.transform.position.y, 3);

            Click(bridge);
            // A worker walking out dips the free cloud below its rest height.
            Assert.True(Driver.RunUntil(() => freePart.transform.position.y < Points[1].y - 0.02f, 3f));
            Assert.True(Driver.RunUntil(() => Now(bridge).Progres >= 0.5f, 10f));
            // The owned cloud comes down with the state's progress. At half progress it is between
            // 5 and 10.5 above rest.
            Assert.InRange(part.position.y, rest + 5, rest + 10.5f);
            Assert.True(Driver.RunUntil(() => Now(bridge) == null, 10f));
            Assert.Equal(8, part.gameObject.layer);
            Assert.True(Driver.RunUntil(() => Object.FindObjectsOfType<CWorker>().All(w => w.IsInHome()), 10f));
            Driver.Run(3f);
            // After the state ends, the cloud is on layer 8, and 3 s after every worker is home it
            // has settled at rest.
            Assert.Equal(rest, part.position.y, 1);

            Click(level.Forest);
            // A worker crossing to the forest dips the owned cloud below rest again.
            Assert.True(Driver.RunUntil(() => part.position.y < rest - 0.02f, 5f));
            NoErrors();
        }

        [Fact]
        public void TheTransportCarriesACopyOfTheStatesHeroWhileTheHeroIsHiddenAndShownAgainAfterIt()
        {
            InteractableObject portal = null;
            var skin = new Texture2D(1, 1);
            var level = Play(1, b =>
            {
                var hero = b.Worker("hero", E_PEOPLE_TYPE.E_HERO_SMALL);
                var image = hero.transform.Find("image");
                image.gameObject.AddComponent<PropertyBlockHolder>();
                // The skin texture goes on the hero tool's holder. The test then checks that the
                // transport's copy holds the same texture object.
                Driver.Set(image.Find("tool").gameObject.AddComponent<PropertyBlockHolder>(), "_MainTex", skin);
                b.AddBase("hall", Points[6], hero, 1);
                portal = b.Building("portal", Points[2], State("charge", Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER),
                    State("teleport", Res(), Res(), 5f, E_PEOPLE_TYPE.E_HERO_SMALL));
                var transport = Go("boat", portal.transform).transform;
                Go("Heroes", portal.transform).SetActive(false);
                var teleport = portal.gameObject.AddComponent<TeleportFeatures>();
                var start = Driver.Get<Interactable.UnityEventFloat>(teleport, "StartWorking");
                // Each start of work glues the heroes to the boat and then runs both teleport
                // steps, in listener order.
                start.AddListener(_ => teleport.GlueHeroesTo(transport));
                start.AddListener(_ => teleport.TeleportAway());
                start.AddListener(_ => teleport.TeleportInGame());
            });
            StartPlaying();
            var hero = Object.FindObjectsOfType<CWorker>().Single(w => w.hero_type == E_PEOPLE_TYPE.E_HERO_SMALL);
            var heroes = portal.transform.Find("Heroes").gameObject;
            Click(portal);
            Assert.True(Driver.RunUntil(() => Now(portal).StateName == "teleport", 10f));
            // During "charge" nothing has been glued yet and the "Heroes" object stays hidden.
            Assert.Equal(0, portal.transform.Find("boat").childCount);
            Assert.False(heroes.activeSelf);
            Click(portal);
            Assert.True(Driver.RunUntil(() => portal.IsWorkInProgress, 10f));
            var copy = portal.transform.Find("boat").GetChild(0);
            Assert.Same(skin, copy.GetComponent<PropertyBlockHolder>().MainTex);
            Assert.False(hero.transform.Find("image").gameObject.activeSelf);
            Assert.True(heroes.activeSelf);
            // 3.6 s into the 5 s "teleport" work, the hero is visible again and "Heroes" is
            // hidden.
            Driver.Run(3.6f);
            Assert.True(hero.transform.Find("image").gameObject.activeSelf);
            Assert.True(hero.GetComponentInChildren<SpriteRenderer>().enabled);
            Assert.False(heroes.activeSelf);
            NoErrors();
        }

        /// <summary>Three ski pieces to pick up; each one picked leaves the count, and the reward is 5 gold.</summary>
        static InteractableObject[] SkiPieces(LevelBuilder b)
        {
            // One reward object on Prefabs is shared by all three pieces. Each finished pick calls
            // RemoveController.
            var reward = Driver.Add<AddResourseScript>(b.Prefabs.gameObject, ("_item", Res(("gold", 5))));
            return new[] { Points[1], Points[2], Points[4] }.Select(p =>
            {
                var piece = b.Building("ski", p, State("pick", Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER));
                piece.gameObject.AddComponent<FXActivator>();
                var ski = Driver.Add<SkiController>(piece.gameObject, ("_res", reward));
                Now(piece).interaction.EndInteraction.AddListener(ski.RemoveController);
                return piece;
            }).ToArray();
        }

        [Fact]
        public void WhenOnlyOneSkiPieceIsLeftTheRewardIsAdded()
        {
            InteractableObject[] pieces = null;
            var level = Play(1, b => pieces = SkiPieces(b));
            StartPlaying();
            Click(pieces[0]);
            Assert.True(Driver.RunUntil(() => Now(pieces[0]) == null, 10f));
            Driver.Run(1f);
            // After the first pick, counter 3 stays "0", since two pieces remain.
            Assert.Equal("0", level.Counters[3].text);
            Click(pieces[1]);
            Assert.True(Driver.RunUntil(() => Now(pieces[1]) == null, 10f));
            // The second pick leaves one piece, so the 5 gold arrives and the last piece's
            // FXActivator turns off.
            Assert.True(Driver.RunUntil(() => level.Counters[3].text == "5", 3f));
            Assert.False(pieces[2].GetComponent<FXActivator>().enabled);
            NoErrors();
        }

        [Fact]
        public void AfterARestartTheSkiPiecesOfTheLastPlayNoLongerCount()
        {
            var level = Play(1, b => SkiPieces(b));
            StartPlaying();
            var piece = Object.FindObjectsOfType<SkiController>().First().GetComponent<InteractableObject>();
            Click(piece);
            Assert.True(Driver.RunUntil(() => Now(piece) == null, 10f));
            Driver.Click(level.Controller.transform.Find("menu_button").gameObject);
            Driver.Click(level.InGameMenu.transform.Find("Restart").gameObject);
            Driver.Click(level.InGameMenu.transform.Find("simple_panel/yes_button").gameObject);
            // The restart is confirmed through the menu, and the test waits for a CLevelController
            // instance other than the old one.
            Assert.True(Driver.RunUntil(() => CLevelController.Instance != null && CLevelController.Instance != level.Controller, 10f));
            Driver.Frames(2);

            StartPlaying();
            var pieces = Object.FindObjectsOfType<SkiController>().Select(s => s.GetComponent<InteractableObject>()).ToArray();
            Click(pieces[0]);
            Assert.True(Driver.RunUntil(() => Now(pieces[0]) == null, 10f));
            Click(pieces[1]);
            // Level is read here rather than the level captured before the restart. Two picks must
            // reach 5, so the piece picked before the restart no longer counts.
            Assert.True(Driver.RunUntil(() => Level.Counters[3].text == "5", 10f));
            NoErrors();
        }

        [Fact]
        public void TheSceneryComponentsStartAndUpdateAndChangeWhatTheyDrive()
        {
            var textures = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };
            var blocked = new GameObject[3];
            Transform scenery = null, layout = null;
            var level = Play(1, b =>
            {
                scenery = Go("scenery", null).transform;
                b.Roots.Add(scenery.gameObject);
                GameObject Part(string name) => Go(name, scenery);
                Driver.Add<AlphaBlinker>(Part("blink"), ("CycleTime", 4f)).gameObject.AddComponent<SpriteRenderer>();
                Go("bg_3d", Part("bg").transform).SetActive(false);
                scenery.Find("bg").gameObject.AddComponent<BG>();
                Part("water").AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "water" };
                Driver.Add<BGWaterAnimator>(scenery.Find("water").gameObject, ("AnimationTextures", textures), ("Speed", 1f));
                Part("cone").AddComponent<Cone>();
                Part("parallax").AddComponent<Animator>();
                scenery.Find("parallax").gameObject.AddComponent<ParallaxController>();
                Driver.Add<Rotetor>(Part("mill"), ("speed", 90f));
                Part("sequoia").AddComponent<SpriteRenderer>();
                scenery.Find("sequoia").gameObject.AddComponent<BoxCollider2D>();
                scenery.Find("sequoia").gameObject.AddComponent<Sequoia>();
                Part("skip").AddComponent<Animator>();
                scenery.Find("skip").gameObject.AddComponent<AnimatorStartTimeSkiper>();
                var skewed = Go("skewed", b.Controller.transform, true).AddComponent<Image>();
                skewed.material = new Material((Shader)null);
                Go("plain", b.Controller.transform, true).AddComponent<Image>().material = skewed.material;
                Driver.Add<ImageMaterialAdapter>(skewed.gameObject, ("Skew", 0.3f));
                var tinted = Part("tinted");
                tinted.AddComponent<SpriteRenderer>();
                Go("shade", tinted.transform).AddComponent<SpriteRenderer>();
                tinted.transform.Find("shade").gameObject.AddComponent<PropertyBlockHolderOff>();
                tinted.AddComponent<PropertyBlockHolder>();

                layout = Go("layout", b.Prefabs, true).transform;
                Go("picture", layout, true).AddComponent<Image>().sprite = Sprite.Create(new Texture2D(400, 100), new Rect(0, 0, 400, 100), Vector2.zero);
                Driver.Add<UIAdvanceImageLayoutElement>(layout.Find("picture").gameObject, ("maximalWidth", 250f));
                Go("caption", layout, true).AddComponent<Text>().text = "Odin";
                Driver.Add<UIAdvanceTextLayoutElement>(layout.Find("caption").gameObject, ("minimalWidth", 120f));
            });
            // One second passes before play starts, while the time scale is 0, yet these
            // components still run.
            Driver.Run(1f);
            Assert.Equal(0f, Time.timeScale);
            // AlphaBlinker with a 4 s cycle leaves alpha near 0.8 after that second.
            Assert.Equal(0.8f, scenery.Find("blink").GetComponent<SpriteRenderer>().color.a, 1);
            Assert.True(scenery.Find("bg/bg_3d").gameObject.activeSelf);
            // The Cone component builds a mesh of 21 vertices.
            Assert.Equal(21, scenery.Find("cone").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
            Assert.InRange(scenery.Find("skip").GetComponent<Animator>().GetFloat("Speed"), 0.9f, 1.2f);
            Driver.SetMouse(new Vector3(Screen.width / 4f, 0));
            Driver.Frame();
            // A mouse at a quarter of the screen width sets the parallax animation's normalized
            // time to 0.25.
            Assert.Equal(0.25f, scenery.Find("parallax").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
            Assert.Equal(0.3f, level.Controller.transform.Find("skewed").GetComponent<Image>().material.GetFloat("_Skew"));
            // The two images start with one shared material, yet only the skewed image reads 0.3.
            // The plain one keeps 0.
            Assert.Equal(0f, level.Controller.transform.Find("plain").GetComponent<Image>().material.GetFloat("_Skew"));

            var sequoia = scenery.Find("sequoia");
            sequoia.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            StartPlaying();
            Driver.Run(0.5f);
            // A sequoia placed under the mouse fades to alpha 0.2 within 0.5 s of play.
            Assert.Equal(0.2f, sequoia.GetComponent<SpriteRenderer>().color.a, 3);
            // At 90 degrees per second, 0.5 s turns the mill 45 degrees. The range allows up to
            // 50.
            Assert.InRange(scenery.Find("mill").localRotation.eulerAngles.z, 45f, 50f);
            var water = scenery.Find("water").GetComponent<Renderer>().material;
            var shown = new HashSet<Texture>();
            // At Speed 1 the water material shows both textures within 0.2 s.
            Assert.True(Driver.RunUntil(() => shown.Add(water.GetTexture("_MainTex")) && shown.Count == 2, 0.2f));

            var tinted = scenery.Find("tinted");
            tinted.GetComponent<PropertyBlockHolder>().TintColor = Color.red;
            Color Tint(Component c) { var block = new MaterialPropertyBlock(); c.GetComponent<Renderer>().GetPropertyBlock(block); return block.GetColor(Shader.PropertyToID("_TintColor")); }
            Assert.Equal(Color.red, Tint(tinted));
            // PropertyBlockHolder tints its own renderer red, while the child with
            // PropertyBlockHolderOff keeps another tint.
            Assert.NotEqual(Color.red, Tint(tinted.Find("shade")));

            var next = ScriptableObject.CreateInstance<RandomNextAnimation>();
            next.probabilities.AddRange(new[] { 0f, 1f });
            // Awake is sent after the probabilities are filled, so it runs with them in place.
            Driver.Send(next, "Awake");
            var start = ScriptableObject.CreateInstance<StartRandomSetting>();
            var animator = scenery.Find("parallax").GetComponent<Animator>();
            next.OnStateEnter(animator, default, 0);
            // With probabilities {0, 1}, entering the state sets transitionIndex to 2.
            // StartRandomSetting then sets it to 1 and picks a speed from 0.9 to 1.2.
            Assert.Equal(2, animator.GetInteger("transitionIndex"));
            start.OnStateEnter(animator, default, 0);
            start.OnStateUpdate(animator, default, 0);
            Assert.InRange(animator.GetFloat("speed"), 0.9f, 1.2f);
            Assert.Equal(1, animator.GetInteger("transitionIndex"));

            var laidOut = Object.Instantiate(layout, level.Controller.transform);
            // The image element caps its preferred width at 250 although its sprite is 400 wide.
            // The text element keeps its 120 minimum, and still does with RowCount 1.
            Assert.Equal(250f, laidOut.GetComponentInChildren<UIAdvanceImageLayoutElement>().preferredWidth);
            var caption = laidOut.GetComponentInChildren<UIAdvanceTextLayoutElement>();
            Assert.Equal(120f, caption.preferredWidth);
            caption.RowCount = 1;
            Assert.Equal(120f, caption.preferredWidth);
            NoErrors();
        }

        [Fact]
        public void QuickPressesAreTakenInTurnByEveryPillarAndALoweredPillarIgnoresFurtherPresses()
        {
            Pilar first = null, second = null;
            Play(1, b =>
            {
                first = Pillar(b, Points[5], PilarType.RED_PILAR, PilarType.BLUE_PILAR);
                second = Pillar(b, Points[2], PilarType.BLUE_PILAR, PilarType.RED_PILAR);
            });
            StartPlaying();
            // Every press goes to every pillar in turn. Red advances the first pillar and is wrong
            // for the second. Blue then finishes the first pillar and advances the second to red.
            first.ButtonPressRed();
            second.ButtonPressBlue();
            Driver.Run(2.1f);
            Assert.Null(Now(first));
            Assert.Equal("RED_PILAR", Now(second).StateName);
            // The lowered first pillar ignores this red press, which finishes the second.
            first.ButtonPressRed();
            Driver.Run(1.1f);
            Assert.Null(Now(first));
            Assert.Null(Now(second));
            NoErrors();
        }

        [Fact]
        public void AWrongAimLeavesTheNextCrystalDarkAndTurningALitCrystalAwayDarkensItAgain()
        {
            InteractableObject first = null, second = null;
            BuildingPanel panel = null;
            var level = Play(1, b =>
            {
                second = AimedCrystal(b, Points[3], Gate(b).GetComponent<CrystalChain>());
                first = AimedCrystal(b, Points[5], second.GetComponent<CrystalChain>());
                Source(b, new Vector3(2, 5), first.GetComponent<CrystalChain>());
                panel = b.BuildingPanel();
            });
            StartPlaying();
            Click(first);
            Click(second);
            Assert.True(Driver.RunUntil(() => Now(first).StateName == "override" && Now(second).StateName == "override", 10f));
            var glow = second.transform.Find("glow").GetComponent<Animator>();
            var pivot = first.transform.Find("pivot");
            // Both crystals are built, but the second stays dark until the first is aimed at it.
            Assert.False(glow.GetBool("Power"));
            Assert.False(second.GetComponentInChildren<ParticleSystem>().isPlaying);

            var wrong = Aim(first, panel, false);
            Assert.True(Driver.RunUntil(() => pivot.localRotation == wrong, 10f));
            // 1.5 s after the pivot reaches the wrong aim, the second crystal is still dark.
            Driver.Run(1.5f);
            Assert.False(glow.GetBool("Power"));
            Aim(first, panel, true);
            Assert.True(Driver.RunUntil(() => glow.GetBool("Power"), 10f));
            // Turning the lit first crystal away again must clear the second crystal's "Power".
            Aim(first, panel, false);
            Assert.True(Driver.RunUntil(() => !glow.GetBool("Power"), 10f));
            Assert.Equal("1", level.Counters[0].text);
            NoErrors();
        }
    }
}
