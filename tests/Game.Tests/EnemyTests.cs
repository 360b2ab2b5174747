/*
 * Builds level 1 scenes with LevelBuilder and checks enemies, bosses and moving objects. Each test
 * adds its objects through Play's callback, then drives clicks and simulated time to see each one
 * block roads, scare workers, move along its route and die. Static helpers build each kind from a
 * plain building: Enemy adds danger and an animator, Nest wraps a raider template in an EnemyBase,
 * and Flyer adds movers, a radar zone and a time bar. Positions are indexes into
 * LevelBuilder.Points, compared in x and y by At and mapped to waypoints by Way. Heroes and Crew
 * put workers into bases at P[0], and a DeathFx in play shows a death animation was spawned.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The death animation a level's controller spawns where an enemy falls.</summary>
    public class DeathFx : MonoBehaviour
    {
    }

    public class EnemyTests : LevelTest
    {
        /// <summary>
        /// The test level's road points, indexed 0 to 6. Every base built here stands at P[0].
        /// </summary>
        static readonly Vector3[] P = LevelBuilder.Points;

        /// <summary>An enemy object as a scene holds it: a danger on its waypoint, an animated image, states for heroes.</summary>
        static InteractableObject Enemy<T>(LevelBuilder b, string name, Vector3 at, params State[] states) where T : Component
        {
            var enemy = b.Building(name, at, states);
            // dangerWeight 1 makes the enemy's place count as dangerous, as the standing-enemy
            // test reads through PlacePos.
            Driver.Set(enemy, "dangerWeight", 1);
            // The animator on image lets tests read the Attack, Roar, Stop, Bite and LosingFight
            // triggers.
            enemy.transform.Find("image").gameObject.AddComponent<Animator>();
            enemy.gameObject.AddComponent<T>();
            return enemy;
        }

        /// <summary>
        /// A fight state with no price and no reward. It lasts one second unless given another time
        /// and takes a small hero.
        /// </summary>
        static State Fight(string name, float time = 1f) => LevelBuilder.State(name, LevelBuilder.Res(), LevelBuilder.Res(), time, E_PEOPLE_TYPE.E_HERO_SMALL);

        static void Heroes(LevelBuilder b)
        {
            Crew(b, "hero", E_PEOPLE_TYPE.E_HERO_SMALL);
            // The controller's death animation prefab carries DeathFx, so its spawned copies can
            // be found.
            Driver.Set(b.Controller, "DeathEnemyAnimationPrefab", LevelBuilder.Go("death", b.Prefabs).AddComponent<DeathFx>());
        }

        /// <summary>A prefab the level instantiates: built like a scene object, kept under the level's prefabs.</summary>
        static T Prefab<T>(LevelBuilder b, T scene) where T : Component
        {
            // Taken off the scene roots and put under Prefabs, so it exists only as the template
            // that copies are made from.
            b.Roots.Remove(scene.gameObject);
            scene.transform.SetParent(b.Prefabs);
            scene.gameObject.SetActive(true);
            return scene;
        }

        /// <summary>The level clock starts with the player's first click.</summary>
        static void StartClock()
        {
            // Press and release on separate frames, as one click.
            Driver.MouseButton(0, true);
            Driver.Frame();
            Driver.MouseButton(0, false);
            Driver.Frame();
        }

        static Transform Spot(LevelBuilder b, string name, Vector3 at)
        {
            var spot = LevelBuilder.Go(name, null);
            b.Roots.Add(spot);
            spot.transform.position = at;
            return spot.transform;
        }

        /// <summary>A floating island at P5 whose two states send it off and call it back; it ends up 3 units higher.</summary>
        static FlyingIsland Island(LevelBuilder b, State off, State back)
        {
            var island = b.Building("island", P[5], off, back);
            // CycleIndex 0 lets the states go round. After the second state the first comes back,
            // as the island tests expect launch again after recall.
            Driver.Set(island.GetComponent<StateController>(), "CycleIndex", 0);
            // The move takes 2 seconds and ends 3 units above P5, so one second in, the island is
            // at P5.y + 1.5.
            var fly = Driver.Add<FlyingIsland>(island.gameObject, ("duration", 2f), ("endPoint", Spot(b, "island_end", P[5] + Vector3.up * 3)), ("startPoint", Spot(b, "island_start", Vector3.zero)));
            // Finishing off disconnects the island and sends it up. Finishing back connects it and
            // brings it down.
            off.interaction.EndInteraction.AddListener(fly.DisconnectIsland);
            back.interaction.EndInteraction.AddListener(fly.ConnectIsland);
            return fly;
        }

        /// <summary>A building whose one short job, when done, calls what the scene wired to it.</summary>
        static InteractableObject Lever(LevelBuilder b, string name, Vector3 at, UnityEngine.Events.UnityAction pulled)
        {
            // A single 0.5-second worker job whose finish calls pulled.
            var lever = b.Building(name, at, LevelBuilder.State("pull", LevelBuilder.Res(), LevelBuilder.Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER));
            lever.GetComponent<StateController>().States[0].interaction.EndInteraction.AddListener(pulled);
            return lever;
        }

        /// <summary>
        /// Only x and y count, because the Vector2 cast drops z. Within 0.05 units counts as at the
        /// point.
        /// </summary>
        static bool At(Component c, int point) => ((Vector2)(c.transform.position - P[point])).magnitude < 0.05f;

        /// <summary>
        /// The waypoint nearest the point, whose IsDangerous shows where an enemy stands.
        /// </summary>
        static Point Way(int point) => CWaypoints.Instance.GetNearPoint(P[point]);

        static Graph Route(Component owner, params int[] points)
        {
            var graph = owner.gameObject.AddComponent<Graph>();
            // Graph points are stored relative to the owner: for an owner at P5, P6 is stored as
            // P6 − P5. With no indexes the graph is empty.
            graph.points.AddRange(points.Select(i => new GraphVertice { point = P[i] - owner.transform.position }));
            return graph;
        }

        /// <summary>A base with one worker of the type, with the panic sound its animation helper plays when scared.</summary>
        static CWorker Crew(LevelBuilder b, string name, E_PEOPLE_TYPE type)
        {
            var worker = b.Worker(name, type);
            var image = worker.transform.Find("image").gameObject;
            image.AddComponent<AudioSource>();
            // The panic clip fills all nine slots of the helper's AudioClips.
            image.AddComponent<AnimationHelper>().AudioClips = Enumerable.Repeat(UnityEngine.Resources.Load<AudioClip>("Sounds/panic"), 9).ToArray();
            // Each crew gets its own base at P[0] holding one worker.
            b.AddBase(name + "s", P[0], worker, 1);
            return worker;
        }

        /// <summary>
        /// Single fails unless exactly one worker of that type is in play.
        /// </summary>
        static CWorker InPlay(E_PEOPLE_TYPE type) => Object.FindObjectsOfType<CWorker>().Single(w => w.hero_type == type);

        static game.CTimeBar TimeBar(Component owner)
        {
            var bar = LevelBuilder.Go("timebar", owner.transform);
            // A 2 by 0.2 sprite bar. Grugnir's test reads its color.
            bar.AddComponent<SpriteRenderer>().size = new Vector2(2, 0.2f);
            return bar.AddComponent<game.CTimeBar>();
        }

        [Fact]
        public void AStandingEnemyBlocksTheRoadUntilHeroesDefeatItThroughItsStates()
        {
            InteractableObject enemy = null;
            var level = Play(1, b => { Heroes(b); enemy = Enemy<EnemyStand>(b, "troll", P[1], Fight("angry"), Fight("weak")); });
            StartPlaying();
            var animator = enemy.transform.Find("image").GetComponent<Animator>();
            var states = enemy.GetComponent<StateController>();

            // The troll at P1 blocks the farm: the counter stays at 10 and no worker takes a
            // target.
            Click(level.Farm);
            Assert.Equal("10", level.Counters[1].text);
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);

            Click(enemy);
            // The first won fight leaves the enemy in its weak state with Attack set. Its place at
            // P1 stays dangerous, and nothing has died yet.
            Assert.True(Driver.RunUntil(() => states.CurrentState.StateName == "weak", 10f));
            Assert.True(animator.IsTriggerSet("Attack"));
            Assert.True(P[1] == enemy.PlacePos.position && enemy.PlacePos.IsDangerous);
            Assert.Null(Object.FindObjectOfType<DeathFx>());
            // A second's wait before the next click. The second fight ends the states, spawns the
            // death animation at P1's x, and frees the place and the collider.
            Driver.Run(1f);
            Click(enemy);
            Assert.True(Driver.RunUntil(() => states.CurrentState == null, 10f));
            Assert.Equal(P[1].x, Object.FindObjectOfType<DeathFx>().transform.position.x, 3);
            Assert.False(enemy.PlacePos.IsDangerous);
            Assert.False(enemy.GetComponent<Collider2D>().enabled);

            // With the road open the farm can be worked: the counter drops from 10 to 5 and a
            // worker gets a target.
            Click(level.Farm);
            Assert.Equal("5", level.Counters[1].text);
            Assert.Contains(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);
            NoErrors();
        }

        /// <summary>A nest at the first point of its route, whose enemy prefab (a raider with a radar zone) heroes fight.</summary>
        static InteractableObject Nest(LevelBuilder b, string name, int count, float timer, params int[] route)
        {
            // The raider template is a full enemy built at the route's first point, then moved
            // under Prefabs.
            var raider = Prefab(b, Enemy<Enemy>(b, name + "_raider", P[route[0]], Fight("raid")));
            Driver.Set(raider.GetComponent<StateController>(), "CycleIndex", 0);
            // A tall 1 × 1 × 100 box serves as the raider's radar zone.
            LevelBuilder.Go("radar_zone", raider.transform).AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 100f);
            var nest = b.Building(name, P[route[0]], Fight("burn"));
            // The route belongs to the nest, so for route 6, 5, 4 the nest stands at P6.
            Route(nest, route);
            // MaxCount copies of the raider are kept under the nest, released one at a time on
            // Timer.
            Driver.Add<EnemyBase>(nest.gameObject, ("EnemyPrefrab", raider), ("MaxCount", count), ("Timer", timer));
            return nest;
        }

        [Fact]
        public void ANestReleasesEnemiesOnItsTimerThatPatrolAndScareWorkersHomeUntilTheNestIsDestroyed()
        {
            InteractableObject nest = null, field = null;
            Play(1, b =>
            {
                Heroes(b);
                Crew(b, "clicker", E_PEOPLE_TYPE.E_CLICK);
                field = b.Building("field", P[5], LevelBuilder.State("reap", LevelBuilder.Res(), LevelBuilder.Res(("food", 2)), 20f, E_PEOPLE_TYPE.E_CLICK));
                // Three raiders with a 3-second timer on route 6, 5, 4. The field at P5 takes the
                // clicker 20 seconds.
                nest = Nest(b, "nest", 3, 3f, 6, 5, 4);
            });
            StartPlaying();
            var raiders = nest.GetComponentsInChildren<Enemy>(true);
            Assert.Equal(3, raiders.Length);
            // Every copy begins inactive under the nest.
            Assert.All(raiders, r => Assert.False(r.gameObject.activeSelf));

            Click(field);
            var clicker = InPlay(E_PEOPLE_TYPE.E_CLICK);
            Assert.True(Driver.RunUntil(() => field.IsWorkInProgress, 3f));
            // Once the clicker is working, a raider comes out within 2 seconds. The work then
            // stops and the clicker panics.
            Assert.True(Driver.RunUntil(() => raiders.Any(r => r.gameObject.activeSelf), 2f));
            var raider = raiders.Single(r => r.gameObject.activeSelf);
            Assert.True(Driver.RunUntil(() => !field.IsWorkInProgress, 2f));
            Assert.True(clicker.IsWorkerInPanic());
            // The raider reaches P4, the end of its route, then turns back to P5 while the clicker
            // runs home.
            Assert.True(Driver.RunUntil(() => At(raider, 4), 5f));
            Assert.True(Driver.RunUntil(() => At(raider, 5), 5f));
            Assert.True(Driver.RunUntil(clicker.IsInHome, 3f));
            // A second raider follows on the timer.
            Assert.True(Driver.RunUntil(() => raiders.Count(r => r.gameObject.activeSelf) == 2, 2f));

            Click(nest);
            Assert.True(Driver.RunUntil(() => nest.GetComponent<StateController>().CurrentState == null, 10f));
            // Once the nest is burned, no third raider comes out in the next 7 seconds.
            Driver.Run(7f);
            Assert.Equal(2, raiders.Count(r => r.gameObject.activeSelf));
            NoErrors();
        }

        /// <summary>A T-Rex at P5 on the road P5, P6, P3, scaring workers from P4 to P6.</summary>
        static InteractableObject TRex(LevelBuilder b, params State[] states)
        {
            var trex = Enemy<EnemyTRex>(b, "trex", P[5], states);
            // StartRotation one unit below P5 is placed for the T-Rex, whose route runs 5, 6, 3.
            LevelBuilder.Go("StartRotation", trex.transform).transform.position = P[5] + Vector3.down;
            TimeBar(trex);
            Route(trex, 5, 6, 3);
            var zone = LevelBuilder.Go("zone", trex.transform).AddComponent<BoxCollider>();
            // A 5 × 1 box on the T-Rex is set as _threatZone, the area whose workers it scares.
            zone.size = new Vector3(5f, 1f, 100f);
            Driver.Set(trex.GetComponent<EnemyTRex>(), "_threatZone", zone);
            return trex;
        }

        [Fact]
        public void TheTRexScaresWorkersInItsZoneWhileRatatoskDistractsItForAWhileUntilItsTriggerMovesItOn()
        {
            InteractableObject trex = null, field = null;
            var level = Play(1, b =>
            {
                Crew(b, "clicker", E_PEOPLE_TYPE.E_CLICK);
                Crew(b, "ratatosk", E_PEOPLE_TYPE.E_RATATOSK);
                // The field at P6 takes a clicker 60 seconds. The T-Rex's guard state takes
                // Ratatosk 100 seconds.
                field = b.Building("field", P[6], LevelBuilder.State("reap", LevelBuilder.Res(), LevelBuilder.Res(("food", 2)), 60f, E_PEOPLE_TYPE.E_CLICK));
                trex = TRex(b, LevelBuilder.State("guard", LevelBuilder.Res(), LevelBuilder.Res(), 100f, E_PEOPLE_TYPE.E_RATATOSK));
                // Finishing the forest calls SetFirtstTrigger, which the test later uses to move
                // the T-Rex on.
                b.Forest.GetComponent<StateController>().States[0].interaction.EndInteraction.AddListener(trex.GetComponent<EnemyTRex>().SetFirtstTrigger);
            });
            StartPlaying();
            var animator = trex.transform.Find("image").GetComponent<Animator>();
            var clicker = InPlay(E_PEOPLE_TYPE.E_CLICK);

            Click(field);
            // The clicker sent to the field panics, its work stops and the T-Rex roars.
            Assert.True(Driver.RunUntil(() => clicker.IsWorkerInPanic(), 5f));
            Assert.False(field.IsWorkInProgress);
            Assert.True(animator.IsTriggerSet("Roar"));
            Assert.True(Driver.RunUntil(clicker.IsInHome, 5f));

            // Roar is reset by hand so a new roar can be seen.
            animator.ResetTrigger("Roar");
            // While Ratatosk works the guard state the T-Rex attacks it. The field can then be
            // worked for at least 5 seconds without a roar.
            Click(trex);
            Assert.True(Driver.RunUntil(() => animator.IsTriggerSet("Attack"), 5f));
            Click(field);
            Assert.True(Driver.RunUntil(() => field.IsWorkInProgress, 5f));
            Driver.Run(5f);
            Assert.True(field.IsWorkInProgress);
            Assert.False(animator.IsTriggerSet("Roar"));
            // Within 25 seconds the T-Rex roars again, Ratatosk panics, the field stops, and the
            // guard state's progress goes back to 0.
            Assert.True(Driver.RunUntil(() => animator.IsTriggerSet("Roar"), 25f));
            Assert.True(InPlay(E_PEOPLE_TYPE.E_RATATOSK).IsWorkerInPanic());
            Assert.True(Driver.RunUntil(() => !field.IsWorkInProgress, 1f));
            Assert.Equal(0f, trex.GetComponent<StateController>().CurrentState.Progres);

            // The forest's trigger sends the T-Rex to P6 with no state left, after which the field
            // is worked undisturbed.
            Click(level.Forest);
            Assert.True(Driver.RunUntil(() => At(trex, 6), 10f));
            Assert.Null(trex.GetComponent<StateController>().CurrentState);
            Click(field);
            Assert.True(Driver.RunUntil(() => field.IsWorkInProgress, 5f));
            Driver.Run(2f);
            Assert.True(field.IsWorkInProgress);
            NoErrors();
        }

        /// <summary>An enemy that flies along its route: movers on it and on its image, its threat zone and return-time bar.</summary>
        static T Flyer<T>(LevelBuilder b, string name, Vector3 at, params State[] states) where T : Component
        {
            var enemy = Enemy<T>(b, name, at, states);
            // One Moover on the enemy and one on its image.
            enemy.gameObject.AddComponent<Moover>();
            enemy.transform.Find("image").gameObject.AddComponent<Moover>();
            // radar_zone keeps the default box size. Tests that rename it leave the enemy without
            // a child of that name.
            LevelBuilder.Go("radar_zone", enemy.transform).AddComponent<BoxCollider>();
            TimeBar(enemy);
            return enemy.GetComponent<T>();
        }

        [Fact]
        public void ThePatrollingTRexGoesBetweenItsFirstTwoRoadPointsOnItsTimerOpeningTheGateOnlyOnItsWayBack()
        {
            InteractableObject trex = null;
            BoxCollider gate = null;
            Play(1, b =>
            {
                trex = TRex(b, Fight("guard"));
                Driver.Set(trex.GetComponent<StateController>(), "CycleIndex", 0);
                var patrol = Spot(b, "patrol", P[5]);
                gate = LevelBuilder.Go("gate", patrol).AddComponent<BoxCollider>();
                // The patrol object at P5 holds the gate collider and its own time bar. With time
                // 3, the test sees about 3 seconds at each end of the road.
                Driver.Add<EnemyTrexPatrule>(patrol.gameObject, ("time", 3f), ("trex", trex.GetComponent<EnemyTRex>()), ("timer", TimeBar(patrol)), ("boxCollider", gate));
            });
            StartPlaying();
            // The gate is switched off by hand, so StartClock is seen to switch it on.
            gate.enabled = false;
            StartClock();
            Assert.True(gate.enabled);
            // Just before 3 seconds the T-Rex is still at P5. Shortly after, the gate goes off and
            // it walks to P6.
            Driver.Run(2.8f);
            Assert.True(At(trex, 5));
            Assert.True(Driver.RunUntil(() => !gate.enabled, 0.4f));
            Assert.True(Driver.RunUntil(() => At(trex, 6), 1f));
            // It waits at P6. The gate comes back on as it heads back to P5.
            Driver.Run(2f);
            Assert.True(At(trex, 6));
            Assert.True(Driver.RunUntil(() => gate.enabled, 1f));
            Assert.True(Driver.RunUntil(() => At(trex, 5), 1f));
            NoErrors();
        }

        [Fact]
        public void ARetreatingEnemyIsPushedAPointPerLostFightAndComesBackOnItsTimerWhileNobodyFightsIt()
        {
            RetreatingEnemy wolf = null;
            Play(1, b =>
            {
                Heroes(b);
                wolf = Flyer<RetreatingEnemy>(b, "wolf", P[1], Fight("first"), Fight("second"));
                Route(wolf, 1, 2);
                // With ReturnTime 3, the wolf waits about 3 seconds at the point it was pushed to
                // before coming back.
                Driver.Set(wolf, "ReturnTime", 3f);
            });
            StartPlaying();
            var states = wolf.GetComponent<StateController>();

            Click(wolf);
            // A lost fight pushes the wolf one point on, from P1 to P2. P2 turns dangerous, P1 is
            // freed, and the second state is active.
            Assert.True(Driver.RunUntil(() => Way(2).IsDangerous, 10f));
            Assert.True(At(wolf, 2));
            Assert.Equal("second", states.CurrentState.StateName);
            Assert.False(Way(1).IsDangerous);
            var bar = wolf.transform.Find("timebar").gameObject;
            // The return-time bar shows while it waits.
            Assert.True(Driver.RunUntil(() => bar.activeSelf, 1f));
            Driver.Run(2.5f);
            Assert.True(At(wolf, 2));
            // With nobody fighting it, the wolf comes back to P1 and its state goes back to first.
            Assert.True(Driver.RunUntil(() => Way(1).IsDangerous, 3f));
            Assert.True(At(wolf, 1));
            Assert.Equal("first", states.CurrentState.StateName);

            // Two wins in a row kill it: the image is hidden, a death animation is spawned and P2
            // is freed.
            Click(wolf);
            Assert.True(Driver.RunUntil(() => Way(2).IsDangerous, 10f));
            Click(wolf);
            Assert.True(Driver.RunUntil(() => states.CurrentState == null, 10f));
            Assert.False(wolf.transform.Find("image").gameObject.activeSelf);
            Assert.NotNull(Object.FindObjectOfType<DeathFx>());
            Assert.False(Way(2).IsDangerous);
            NoErrors();
        }

        [Fact]
        public void TheFlyingBossPushedIntoItsSetCageBitesItAndIsTrappedWhenTheCageIsWorked()
        {
            FlyBossEnemy boss = null;
            InteractableObject cage = null;
            Play(1, b =>
            {
                Heroes(b);
                // The cage's Set state has a special requirement, shown by the boss icon, that a
                // worker click cannot meet.
                var set = LevelBuilder.State("Set", LevelBuilder.Res(), LevelBuilder.Res(), 1f, E_PEOPLE_TYPE.E_WORKER);
                set.Price.SpecialRequirementsSprite = LevelBuilder.Icon("boss");
                cage = b.Building("cage", P[5], LevelBuilder.State("build", LevelBuilder.Res(), LevelBuilder.Res(), 1f, E_PEOPLE_TYPE.E_WORKER), set);
                boss = Flyer<FlyBossEnemy>(b, "boss", P[4], Fight("near"), Fight("far"));
                // An empty route. The boss is given only its cage as a target.
                Route(boss);
                Driver.Set(boss, "cage", cage);
            });
            StartPlaying();
            var animator = boss.transform.Find("image").GetComponent<Animator>();
            var cageStates = cage.GetComponent<StateController>();

            // Building the cage brings it to Set. A further click does not make it a work target
            // while the requirement stands.
            Click(cage);
            Assert.True(Driver.RunUntil(() => cageStates.CurrentState.StateName == "Set", 10f));
            Driver.Run(1f);
            Click(cage);
            Assert.False(cage.IsWorkTarget);

            Click(boss);
            // Beaten, the boss ends up at the cage at P5 and bites it, and the requirement sprite
            // is cleared.
            Assert.True(Driver.RunUntil(() => animator.IsTriggerSet("Bite"), 10f));
            Assert.True(At(boss, 5));
            Assert.Null(cageStates.CurrentState.Price.SpecialRequirementsSprite);
            Assert.False(animator.IsTriggerSet("LosingFight"));
            // Now a worker can finish Set, and the boss gets LosingFight.
            Click(cage);
            Assert.True(Driver.RunUntil(() => cageStates.CurrentState == null, 10f));
            Assert.True(animator.IsTriggerSet("LosingFight"));
            NoErrors();
        }

        [Fact]
        public void ARavenHopsToTheListedBuildingsUntilTheyAreDoneThenIsDrivenOffAtItsOwnPlace()
        {
            RavenEnemyRetreat raven = null;
            var huts = new InteractableObject[4];
            Play(1, b =>
            {
                Heroes(b);
                // Huts at P3, P6, P4 and P2, in the order given to the raven.
                var at = new[] { 3, 6, 4, 2 };
                for (int i = 0; i < 4; i++)
                    huts[i] = b.Building("hut" + i, P[at[i]], LevelBuilder.State("mend", LevelBuilder.Res(), LevelBuilder.Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER));
                // One fight state per hut, then a last home state.
                raven = Flyer<RavenEnemyRetreat>(b, "raven", P[6], Fight("a"), Fight("b"), Fight("c"), Fight("d"), Fight("home"));
                Driver.Set(raven, "interactables", huts.ToList());
                Driver.Set(raven, "ParticlePrefab", LevelBuilder.Go("marker", b.Prefabs).AddComponent<ParticleSystem>());
            });
            StartPlaying();
            var states = raven.GetComponent<StateController>();

            // Each beaten fight sends the raven on: first to P2, then to P5 with state b.
            Click(raven);
            Assert.True(Driver.RunUntil(() => Way(2).IsDangerous, 10f));
            Assert.True(At(raven, 2));
            Click(raven);
            Assert.True(Driver.RunUntil(() => Way(5).IsDangerous, 10f));
            Assert.True(At(raven, 5));
            Assert.Equal("b", states.CurrentState.StateName);

            // With all four huts mended, the next win sends the raven back to P6 in its home
            // state, without dying yet.
            foreach (var hut in huts)
                Click(hut);
            Assert.True(Driver.RunUntil(() => huts.All(h => h.GetComponent<StateController>().CurrentState == null), 20f));
            Click(raven);
            Assert.True(Driver.RunUntil(() => At(raven, 6), 10f));
            Assert.Equal("home", states.CurrentState.StateName);
            Assert.Null(Object.FindObjectOfType<DeathFx>());
            // After a short wait, beating home spawns the death animation, hides the image and
            // frees P6.
            Driver.Run(0.5f);
            Click(raven);
            Assert.True(Driver.RunUntil(() => Object.FindObjectOfType<DeathFx>() != null, 10f));
            Assert.False(raven.transform.Find("image").gameObject.activeSelf);
            Assert.False(Way(6).IsDangerous);
            NoErrors();
        }

        [Fact]
        public void ARavenWithOneBuildingNoMarkersAndNoRadarZoneGoesHomeOnceItIsDone()
        {
            RavenEnemyRetreat raven = null;
            InteractableObject hut = null;
            Play(1, b =>
            {
                Heroes(b);
                hut = b.Building("hut", P[2], LevelBuilder.State("mend", LevelBuilder.Res(), LevelBuilder.Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER));
                raven = Flyer<RavenEnemyRetreat>(b, "raven", P[6], Fight("a"), Fight("home"));
                // After the rename the raven has no child named radar_zone, and no ParticlePrefab
                // is set either.
                raven.transform.Find("radar_zone").name = "no radar zone";
                Driver.Set(raven, "interactables", new List<InteractableObject> { hut });
            });
            StartPlaying();

            // The only hut is done before the raven is touched, so one win sends it home with its
            // collider enabled.
            Click(hut);
            Assert.True(Driver.RunUntil(() => hut.GetComponent<StateController>().CurrentState == null, 10f));
            Click(raven);
            Assert.True(Driver.RunUntil(() => raven.GetComponent<Collider2D>().enabled && raven.GetComponent<StateController>().CurrentState.StateName == "home", 10f));
            Driver.Run(0.5f);
            Click(raven);
            Assert.True(Driver.RunUntil(() => Object.FindObjectOfType<DeathFx>() != null, 10f));
            NoErrors();
        }

        [Fact]
        public void EachUsedRavenArenaLightsUpToTwoIdleHoldersAndTheLastOfFiveOpensWhenFourAreDone()
        {
            var holders = new InteractableObject[5];
            var ravens = new RavenSwitcher[5];
            Play(1, b =>
            {
                Heroes(b);
                var boss = LevelBuilder.Go("raven_boss", null).AddComponent<RavenBoss>();
                b.Roots.Add(boss.gameObject);
                for (int i = 0; i < 5; i++)
                {
                    // Each holder has open and then use states of 0.2 seconds each. Holder i
                    // stands at P[i + 2], on the same point as its raven.
                    var holder = holders[i] = b.Building("holder" + i, P[i + 2], LevelBuilder.State("open", LevelBuilder.Res(), LevelBuilder.Res(), 0.2f),
                        LevelBuilder.State("use", LevelBuilder.Res(), LevelBuilder.Res(), 0.2f));
                    // A left mouse down on a holder tells the boss which holder was picked.
                    Driver.Get<UnityEngine.Events.UnityEvent>(holder.GetComponent<InteractionController>(), "MouseLeftDownInteraction").AddListener(() => boss.SetRaven(holder));
                    var raven = Enemy<RavenEnemy>(b, "raven" + i, P[i + 2], Fight("peck", 0.5f));
                    // The ravens carry no danger weight, start with colliders off, and repeat
                    // their one peck state.
                    Driver.Set(raven, "dangerWeight", 0);
                    Driver.Set(raven.GetComponent<StateController>(), "CycleIndex", 0);
                    raven.GetComponent<Collider2D>().enabled = false;
                    // Of the parts, bird shows a lit raven. Blue and red are markers, and only red
                    // starts on.
                    var parts = new[] { "bird", "blue", "red" }.Select(n => LevelBuilder.Go(n, raven.transform)).ToArray();
                    parts[0].SetActive(false);
                    parts[1].SetActive(false);
                    ravens[i] = Driver.Add<RavenSwitcher>(raven.gameObject, ("image", parts[0]), ("blue", parts[1]), ("red", parts[2]));
                    var switcher = ravens[i];
                    // Driving a raven off turns it off and makes its holder clickable again.
                    raven.GetComponent<StateController>().States[0].interaction.EndInteraction.AddListener(() =>
                    {
                        switcher.TurnOnRaven(false);
                        holder.GetComponent<Collider2D>().enabled = true;
                    });
                }
                Driver.Set(boss, "holdersRaven", holders.ToList());
                Driver.Set(boss, "holdersSwitcher", ravens.ToList());
            });
            StartPlaying();
            string Index(int i) => holders[i].GetComponent<StateController>().CurrentState?.StateName;
            bool Lit(int i) => ravens[i].transform.Find("bird").gameObject.activeSelf;
            void Use(int i)
            {
                Click(holders[i]);
                Assert.True(Driver.RunUntil(() => Index(i) == null, 2f));
            }
            void DriveOff(int i)
            {
                Click(ravens[i]);
                Assert.True(Driver.RunUntil(() => !Lit(i), 10f));
            }

            foreach (var holder in holders)
                Click(holder);
            // Opening all five brings them to use, with no raven lit.
            Assert.True(Driver.RunUntil(() => Enumerable.Range(0, 5).All(i => Index(i) == "use"), 2f));
            Assert.DoesNotContain(Enumerable.Range(0, 5), Lit);

            // Using holder 0 lights the next two idle holders, 1 and 2.
            Use(0);
            Assert.Equal(new[] { 1, 2 }, Enumerable.Range(0, 5).Where(Lit));
            // A holder whose raven is lit cannot be used: after 0.5 seconds holder 1 is still in
            // use.
            Click(holders[1]);
            Driver.Run(0.5f);
            Assert.Equal("use", Index(1));
            // Using 3 lights only 4, the one idle holder left unlit. 1 and 2 stay lit.
            Use(3);
            Assert.Equal(new[] { 1, 2, 4 }, Enumerable.Range(0, 5).Where(Lit));
            // Each lit raven is driven off before its holder is used.
            DriveOff(1);
            Use(1);
            DriveOff(2);
            Use(2);
            Assert.Equal(new[] { 4 }, Enumerable.Range(0, 5).Where(Lit));
            DriveOff(4);
            // With holder 4 the last one left, its red marker shows. Clicking it swaps red for
            // blue, it finishes within 0.15 seconds, and its collider goes off.
            Assert.True(ravens[4].transform.Find("red").gameObject.activeSelf);
            Click(holders[4]);
            Assert.False(ravens[4].transform.Find("red").gameObject.activeSelf);
            Assert.True(ravens[4].transform.Find("blue").gameObject.activeSelf);
            Assert.True(Driver.RunUntil(() => Index(4) == null, 0.15f));
            Assert.False(holders[4].GetComponent<Collider2D>().enabled);
            NoErrors();
        }

        [Fact]
        public void FenrirPausesTheWeatherClockForItsAbilityTimeOnItsCycleUntilHeroesKillIt()
        {
            Fenrir fenrir = null;
            var level = Play(1, b =>
            {
                Heroes(b);
                // A single 100-second day, so the weather bar's fill keeps dropping while the
                // clock runs.
                b.Config.WeatherCycles = new List<WeatherData> { new WeatherData { Weather = WeatherTypes.Day, Duration = 100f } };
                var wolf = b.Building("fenrir", P[1], Fight("fight"));
                wolf.transform.Find("image").gameObject.AddComponent<Animator>();
                // durationTime 2 is the wait before each ability, and pauseActiveTime 3 is how
                // long it holds the weather clock.
                fenrir = Driver.Add<Fenrir>(wolf.gameObject, ("durationTime", 2f), ("pauseActiveTime", 3f), ("timer", TimeBar(wolf)));
                wolf.GetComponent<StateController>().States[0].interaction.EndInteraction.AddListener(fenrir.KillBoss);
            });
            StartPlaying();
            var bar = level.Weather.transform.Find("bar").GetComponent<Image>();
            var abilities = 0;
            // Counts OnAbilityActivated calls.
            fenrir.OnAbilityActivated.AddListener(() => abilities++);
            StartClock();
            Assert.Equal(Color.white, bar.color);
            Driver.Run(1.9f);
            Assert.Equal(Color.white, bar.color);
            // About 2 seconds in, the ability starts: the bar turns gray and its fill stops.
            Assert.True(Driver.RunUntil(() => bar.color == Color.gray, 0.2f));
            Assert.Equal(1, abilities);
            var fill = bar.fillAmount;
            // For about 3 seconds the fill stays put. Then the bar turns white and drains again.
            Driver.Run(2.8f);
            Assert.Equal(fill, bar.fillAmount);
            Assert.True(Driver.RunUntil(() => bar.color == Color.white, 0.3f));
            Driver.Run(1f);
            Assert.True(bar.fillAmount < fill);

            // The next ability comes about 2 seconds after the last one ended.
            Assert.True(Driver.RunUntil(() => bar.color == Color.gray, 1.5f));
            // Killing Fenrir during a pause ends it. The bar is white at once and stays white for
            // 6 seconds, with no third ability.
            Click(fenrir);
            Assert.True(Driver.RunUntil(() => fenrir.GetComponent<StateController>().CurrentState == null, 2.5f));
            Assert.Equal(Color.white, bar.color);
            Driver.Run(6f);
            Assert.Equal(Color.white, bar.color);
            Assert.Equal(2, abilities);
            NoErrors();
        }

        [Fact]
        public void GrugnirWarnsInRedCancellingWorkersOnTheWayThenPushesTheIslandsHeldByClicksOnItsTimer()
        {
            Grugnir grugnir = null;
            FlyingIsland island = null;
            Play(1, b =>
            {
                Crew(b, "clicker", E_PEOPLE_TYPE.E_CLICK);
                // The island's hold state takes a clicker 20 seconds, and summon takes a worker 1
                // second.
                island = Island(b, LevelBuilder.State("hold", LevelBuilder.Res(), LevelBuilder.Res(), 20f, E_PEOPLE_TYPE.E_CLICK),
                    LevelBuilder.State("summon", LevelBuilder.Res(), LevelBuilder.Res(), 1f, E_PEOPLE_TYPE.E_WORKER));
                var giant = Spot(b, "grugnir", P[6]);
                // Grugnir gets a 4-second timer, its animator and bar. islandsToPush lists the
                // islands it acts on.
                grugnir = Driver.Add<Grugnir>(giant.gameObject, ("time", 4f), ("targetAnimator", LevelBuilder.Go("image", giant).AddComponent<Animator>()), ("timer", TimeBar(giant)),
                    ("islandsToPush", new List<StateController> { island.GetComponent<StateController>() }));
            });
            StartPlaying();
            var states = island.GetComponent<StateController>();
            var bar = grugnir.transform.Find("timebar").GetComponent<SpriteRenderer>();
            var animator = grugnir.GetComponentInChildren<Animator>();
            var clicker = InPlay(E_PEOPLE_TYPE.E_CLICK);
            StartClock();
            // At 1.2 seconds the clicker is sent to the island.
            Driver.Run(1.2f);
            Click(island);
            Assert.Same(island.GetComponent<WorkerController>(), clicker.GetTarget());
            Assert.Equal(Color.white, bar.color);
            // Before the push the bar turns red. The clicker on its way loses its target, and the
            // island stops being a work target.
            Assert.True(Driver.RunUntil(() => bar.color == Color.red, 1f));
            Assert.Null(clicker.GetTarget());
            Assert.False(island.GetComponent<InteractableObject>().IsWorkTarget);

            // At the push the island's state becomes summon, Attack fires and the bar goes white.
            // The island then rises 3 units over 2 seconds.
            Assert.True(Driver.RunUntil(() => states.CurrentState.StateName == "summon", 2.5f));
            Assert.True(animator.IsTriggerSet("Attack"));
            Assert.Equal(Color.white, bar.color);
            Driver.Run(1f);
            Assert.Equal(P[5].y + 1.5f, island.transform.position.y, 1);
            Driver.Run(1.1f);
            Assert.Equal(P[5].y + 3f, island.transform.position.y, 3);

            // Attack is reset, so the next push within 2.5 seconds can be seen while summon stays.
            animator.ResetTrigger("Attack");
            Assert.True(Driver.RunUntil(() => animator.IsTriggerSet("Attack"), 2.5f));
            Assert.Equal("summon", states.CurrentState.StateName);
            NoErrors();
        }

        [Fact]
        public void AFlyingIslandGlidesToItsEndPointAndBackAsItsStatesAreWorked()
        {
            FlyingIsland island = null;
            Play(1, b => island = Island(b, LevelBuilder.State("launch", LevelBuilder.Res(), LevelBuilder.Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER),
                LevelBuilder.State("recall", LevelBuilder.Res(), LevelBuilder.Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER)));
            StartPlaying();
            var states = island.GetComponent<StateController>();

            Click(island);
            // Finishing launch sends the island up. After 1 second it is halfway, and after 2.1 it
            // is at P5 + 3.
            Assert.True(Driver.RunUntil(() => states.CurrentState.StateName == "recall", 5f));
            Driver.Run(1f);
            Assert.Equal(P[5].y + 1.5f, island.transform.position.y, 1);
            Driver.Run(1.1f);
            Assert.Equal(P[5] + Vector3.up * 3, island.transform.position);

            Driver.Run(1f);
            // Finishing recall brings it back down to P5 in about 2 seconds.
            Click(island);
            Assert.True(Driver.RunUntil(() => states.CurrentState.StateName == "launch", 5f));
            Driver.Run(2.1f);
            Assert.Equal(P[5], island.transform.position);
            NoErrors();
        }

        [Fact]
        public void TheDeerWalksFromItsFirstGraphPointToItsSecondWhenCalled()
        {
            DeerLogic deer = null;
            InteractableObject lever = null;
            var level = Play(1, b =>
            {
                var animal = b.Building("deer", P[4], Fight("graze"));
                // StartRotation one unit below P6.
                LevelBuilder.Go("StartRotation", animal.transform).transform.position = P[6] + Vector3.down;
                // Route 4, 6: the deer walks from P4 past P5 to P6.
                Route(animal, 4, 6);
                deer = Driver.Add<DeerLogic>(animal.gameObject, ("deerAnimator", animal.transform.Find("image").gameObject.AddComponent<Animator>()));
                // The lever's 0.5-second job calls MoveToPoint.
                lever = Lever(b, "lever", P[2], deer.MoveToPoint);
            });
            StartPlaying();
            var animator = deer.transform.Find("image").GetComponent<Animator>();

            Click(lever);
            // isMove turns on while the deer is still at P4 and off once it stops at P6.
            Assert.True(Driver.RunUntil(() => animator.GetBool("isMove"), 10f));
            Assert.True(At(deer, 4));
            Assert.True(Driver.RunUntil(() => At(deer, 5), 1f));
            Assert.True(Driver.RunUntil(() => !animator.GetBool("isMove"), 1f));
            Assert.True(At(deer, 6));
            NoErrors();
        }

        [Fact]
        public void APatrollingEnemyHaltsForHeroesSentToItWalksOnWhenTheyAreCalledBackAndOnceKilledComesBackFromItsNest()
        {
            InteractableObject nest = null;
            // One raider with a 2-second timer on route 6, 5, 4.
            Play(1, b => { Heroes(b); nest = Nest(b, "nest", 1, 2f, 6, 5, 4); });
            StartPlaying();
            var raider = nest.GetComponentInChildren<Enemy>(true);
            var animator = raider.transform.Find("image").GetComponent<Animator>();
            Assert.True(Driver.RunUntil(() => raider.gameObject.activeSelf, 2.5f));
            Driver.Run(0.3f);

            // Sending a hero makes the raider stop where it is, with the Stop trigger.
            Click(raider);
            Assert.True(animator.IsTriggerSet("Stop"));
            var halted = raider.transform.position;
            Driver.Run(0.5f);
            Assert.Equal(halted, raider.transform.position);
            // A click with button 1 calls the heroes back, and the raider walks on.
            Click(raider, 1);
            Driver.Run(0.2f);
            Assert.NotEqual(halted, raider.transform.position);

            // Once beaten it hides with LosingFight and a death animation. About 2 seconds later
            // it comes back at the start of its route, P6.
            Click(raider);
            Assert.True(Driver.RunUntil(() => !raider.gameObject.activeSelf, 10f));
            Assert.True(animator.IsTriggerSet("LosingFight"));
            Assert.NotNull(Object.FindObjectOfType<DeathFx>());
            Driver.Run(1.5f);
            Assert.False(raider.gameObject.activeSelf);
            Assert.True(Driver.RunUntil(() => raider.gameObject.activeSelf, 1f));
            Assert.True(At(raider, 6));
            NoErrors();
        }

        [Fact]
        public void APatrolOfTwoPointsIsOneTripOneThatComesBackToItsSecondPointGoesRoundThatLoopAndAnOpenOneTurnsAtItsSecond()
        {
            InteractableObject trip = null, loop = null, line = null;
            Play(1, b =>
            {
                trip = Nest(b, "trip", 1, 1f, 4, 5);
                loop = Nest(b, "loop", 1, 1f, 2, 1, 3, 5, 1);
                line = Nest(b, "line", 1, 1f, 6, 5, 4);
                // The three raider templates get dangerWeight 0, found through each nest's
                // EnemyPrefrab field.
                foreach (var nest in new[] { trip, loop, line })
                    Driver.Set(Driver.Get<InteractableObject>(nest.GetComponent<EnemyBase>(), "EnemyPrefrab"), "dangerWeight", 0);
            });
            StartPlaying();
            var tripper = trip.GetComponentInChildren<Enemy>(true);
            var looper = loop.GetComponentInChildren<Enemy>(true);
            // trip (4, 5) ends at P5 and stays there while the loop is followed.
            Assert.True(Driver.RunUntil(() => At(tripper, 5), 2f));
            // loop (2, 1, 3, 5, 1) ends on its second point, so its raider keeps circling and the
            // points it passes come back in the same order.
            foreach (var point in new[] { 3, 5, 4, 1, 2, 3, 5, 4 })
                Assert.True(Driver.RunUntil(() => At(looper, point), 2f), "at " + point);
            Assert.True(At(tripper, 5));
            var liner = line.GetComponentInChildren<Enemy>(true);
            // line (6, 5, 4) reaches P5 and does not get back to P6 within 5 seconds.
            Assert.True(Driver.RunUntil(() => At(liner, 5), 2f));
            Assert.False(Driver.RunUntil(() => At(liner, 6), 5f));
            NoErrors();
        }

        [Fact]
        public void AFlyingEnemyTakesTheShortRouteOverARockThatWalkersGoRound()
        {
            InteractableObject nest = null;
            Play(1, b =>
            {
                nest = Nest(b, "nest", 1, 1f, 1, 3);
                // A rock with danger weight 1 stands on P2, yet the flying raider passes P2 and
                // reaches P3 within a second.
                Driver.Set(b.Building("rock", P[2], Fight("clear")), "dangerWeight", 1);
            });
            StartPlaying();
            var raider = nest.GetComponentInChildren<Enemy>(true);
            Assert.True(Driver.RunUntil(() => At(raider, 2), 3f));
            Assert.True(Driver.RunUntil(() => At(raider, 3), 1f));
            NoErrors();
        }

        [Fact]
        public void ANestWithAStartTimerReleasesSoonerAndHoldsItsEnemiesWhileHeroesAreSentToIt()
        {
            InteractableObject nest = null;
            Play(1, b =>
            {
                Heroes(b);
                // Timer 4 with StartTimerDiff 3: the first raider comes out at 4 − 3 = 1 second,
                // checked between 0.8 and 1.2.
                nest = Nest(b, "nest", 2, 4f, 6, 5);
                Driver.Set(nest.GetComponent<EnemyBase>(), "useStartTimer", true);
                Driver.Set(nest.GetComponent<EnemyBase>(), "StartTimerDiff", 3f);
                // burn asks for two small heroes, while Heroes gives the base one.
                var burn = LevelBuilder.State("burn", LevelBuilder.Res(), LevelBuilder.Res(), 1f, E_PEOPLE_TYPE.E_HERO_SMALL, E_PEOPLE_TYPE.E_HERO_SMALL);
                Driver.Set(nest.GetComponent<StateController>(), "states", new List<State> { burn });
            });
            StartPlaying();
            var raiders = nest.GetComponentsInChildren<Enemy>(true);
            int Out() => raiders.Count(r => r.gameObject.activeSelf);
            Driver.Run(0.8f);
            Assert.Equal(0, Out());
            Assert.True(Driver.RunUntil(() => Out() == 1, 0.4f));

            Click(nest);
            // While a hero is sent to the nest, no second raider comes out, even past the 4-second
            // timer. Calling it back with button 1 releases the next within 0.2 seconds.
            Driver.Run(5f);
            Assert.Equal(1, Out());
            Click(nest, 1);
            Assert.True(Driver.RunUntil(() => Out() == 2, 0.2f));
            NoErrors();
        }

        [Fact]
        public void TheTRexsSecondTriggerWaitsForTheFirstWhichThenSendsItPastItsFirstRoadPointToItsLast()
        {
            InteractableObject trex = null, first = null, second = null;
            Play(1, b =>
            {
                trex = TRex(b, Fight("guard"), Fight("leave"));
                // The first lever at P2 calls SetFirtstTrigger, and the second at P1 calls
                // SetSecondTrigger.
                first = Lever(b, "first", P[2], trex.GetComponent<EnemyTRex>().SetFirtstTrigger);
                second = Lever(b, "second", P[1], trex.GetComponent<EnemyTRex>().SetSecondTrigger);
            });
            StartPlaying();
            var states = trex.GetComponent<StateController>();

            // Pulling the second lever alone leaves the T-Rex at P5.
            Click(second);
            Assert.True(Driver.RunUntil(() => second.GetComponent<StateController>().CurrentState == null, 5f));
            Driver.Run(1f);
            Assert.True(At(trex, 5));
            // The first lever then sends it to P6 and on to P3, the end of its road, where leave
            // becomes its state.
            Click(first);
            Assert.True(Driver.RunUntil(() => At(trex, 6), 10f));
            Assert.True(Driver.RunUntil(() => At(trex, 3), 2f));
            Assert.True(Driver.RunUntil(() => states.CurrentState.StateName == "leave", 0.1f));
            NoErrors();
        }

        [Fact]
        public void ARetreatingEnemysReturnTimerWaitsWhileHeroesAreOnTheirWayAndARunawayFliesOnAfterItsLastFight()
        {
            RetreatingEnemy wolf = null;
            Play(1, b =>
            {
                Heroes(b);
                wolf = Flyer<RetreatingEnemy>(b, "wolf", P[1], Fight("first"), Fight("last"));
                Route(wolf, 1, 2, 3);
                // Return time 2 seconds, marked as a runaway, and with its radar zone renamed
                // away.
                Driver.Set(wolf, "ReturnTime", 2f);
                Driver.Set(wolf, "IsRunAway", true);
                wolf.transform.Find("radar_zone").name = "no radar zone";
            });
            StartPlaying();
            var states = wolf.GetComponent<StateController>();

            Click(wolf);
            Assert.True(Driver.RunUntil(() => Way(2).IsDangerous, 10f));
            // Heroes are sent again 1.8 seconds after the push, within the 2-second return time,
            // and their win kills it.
            Driver.Run(1.8f);
            Click(wolf);
            Assert.True(Driver.RunUntil(() => states.CurrentState == null, 10f));
            Assert.NotNull(Object.FindObjectOfType<DeathFx>());
            // As a runaway it then flies on to P3 with its image still shown, and P3 is not
            // dangerous.
            Assert.True(Driver.RunUntil(() => At(wolf, 3), 3f));
            Assert.True(wolf.transform.Find("image").gameObject.activeSelf);
            Assert.False(Way(3).IsDangerous);
            NoErrors();
        }

        [Fact]
        public void AnIslandWithLatencyLeavesOnlyAfterItButComesBackAtOnce()
        {
            FlyingIsland island = null;
            Play(1, b =>
            {
                island = Island(b, LevelBuilder.State("launch", LevelBuilder.Res(), LevelBuilder.Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER),
                    LevelBuilder.State("recall", LevelBuilder.Res(), LevelBuilder.Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER));
                // useLatency delays the island's leaving by about 3 seconds.
                Driver.Set(island, "useLatency", true);
            });
            StartPlaying();
            var states = island.GetComponent<StateController>();

            Click(island);
            Assert.True(Driver.RunUntil(() => states.CurrentState.StateName == "recall", 5f));
            // After recall is reached the island stays at P5 for 2.9 seconds and starts up within
            // the next 0.2.
            Driver.Run(2.9f);
            Assert.Equal(P[5], island.transform.position);
            Assert.True(Driver.RunUntil(() => island.transform.position.y > P[5].y, 0.2f));
            Driver.Run(2f);
            Click(island);
            Assert.True(Driver.RunUntil(() => states.CurrentState.StateName == "launch", 5f));
            // Coming down has no delay: one second after launch is reached, it is halfway.
            Driver.Run(1f);
            Assert.Equal(P[5].y + 1.5f, island.transform.position.y, 1);
            NoErrors();
        }
    }
}
