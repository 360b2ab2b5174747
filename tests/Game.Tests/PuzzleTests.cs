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
        static State Now(Component o) => o.GetComponent<StateController>().CurrentState;

        /// <summary>The object's mouse events call these instead of its own interaction.</summary>
        static void OnClicks(InteractableObject o, UnityAction left, UnityAction right = null)
        {
            var interaction = Driver.Set(o.GetComponent<InteractionController>(), "AddHandleListener", false);
            Driver.Get<UnityEvent>(interaction, "MouseLeftDownInteraction").AddListener(left);
            if (right != null) Driver.Get<UnityEvent>(interaction, "MouseRightDownInteraction").AddListener(right);
        }

        /// <summary>A level object kept as a prefab: inactive under the level's prefabs.</summary>
        static InteractableObject Prefab(LevelBuilder b, string name, params State[] states)
        {
            var prefab = b.Building(name, Vector3.zero, states);
            b.Roots.Remove(prefab.gameObject);
            prefab.transform.SetParent(b.Prefabs);
            prefab.gameObject.SetActive(true);
            return prefab;
        }

        static string Row(LevelBuilder level, string row) => level.Bubble.bubble.transform.Find(row + "/text0").GetComponent<Text>().text;

        static Button UiButton(LevelBuilder b, string name, UnityAction action)
        {
            var button = Go(name, b.Controller.transform, true).AddComponent<Button>();
            button.onClick.AddListener(action);
            return button;
        }

        [Fact]
        public void PressingTheColoursInThePillarsOrderLowersItAndAWrongColourRaisesItBack()
        {
            InteractableObject pillar = null;
            Pilar pilar = null;
            var level = Play(1, b =>
            {
                pillar = b.Building("pillar", Points[5], State("red", Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER),
                    State("blue", Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER), State("green", Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER));
                var image = Go("main_image", pillar.transform);
                image.AddComponent<Animator>();
                var pilars = Go("Pilars", image.transform);
                for (int i = 0; i < 10; i++) Go("pilar" + i, pilars.transform).AddComponent<SpriteRenderer>().sprite = Icon("pilar" + i);
                pilar = Driver.Add<Pilar>(pillar.gameObject, ("types", new[] { PilarType.RED_PILAR, PilarType.BLUE_PILAR, PilarType.GREEN_PILAR }));
            });
            var red = UiButton(level, "red", pilar.ButtonPressRed);
            var blue = UiButton(level, "blue", pilar.ButtonPressBlue);
            StartPlaying();
            var renderers = pillar.transform.Find("main_image/Pilars").GetComponentsInChildren<SpriteRenderer>(true);
            Assert.Equal(new[] { "pilar6", "pilar7", "pilar0", "pilar1", "pilar2", "pilar3" }, renderers.Take(6).Select(r => r.sprite.name));
            Assert.Equal(new[] { true, true, true, true, true, true, false, true, false, true }, renderers.Select(r => r.gameObject.activeSelf));
            var animator = pillar.GetComponentInChildren<Animator>();

            Click(pillar);
            Assert.Equal("10", level.Counters[1].text);
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);

            Driver.Click(red);
            Assert.True(animator.GetBool("down"));
            Driver.Run(1.1f);
            Assert.Equal("blue", Now(pillar).StateName);
            Driver.Click(blue);
            Driver.Run(1.1f);
            Assert.Equal("green", Now(pillar).StateName);
            Driver.Click(red);
            Assert.True(animator.GetBool("up"));
            Driver.Run(1.1f);
            Assert.Equal("red", Now(pillar).StateName);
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
            Assert.All(patches, p => Assert.Equal(1f, p.GetComponentInChildren<SpriteRenderer>().color.a));
            Click(fog);
            Assert.True(Driver.RunUntil(() => Now(fog) == null, 10f));
            Assert.False(fog.GetComponent<Collider2D>().enabled);
            Driver.Run(2.5f);
            Assert.All(patches, p => Assert.Equal(0f, p.GetComponentInChildren<SpriteRenderer>().color.a));
            Assert.All(patches, p => Assert.False(p.GetComponent<Collider2D>().enabled));

            Click(level.Farm);
            Assert.Equal("5", level.Counters[1].text);
            NoErrors();
        }

        /// <summary>A forest of four trees (felled for 2 wood at a price of 1 food, then a stump for 2 s) near point 5.</summary>
        static Forest Wood(LevelBuilder b)
        {
            var tree = Prefab(b, "tree", State("Alive", Res(("food", 1)), Res(("wood", 2)), 1f, E_PEOPLE_TYPE.E_WORKER), State("stump", Res(), Res(), 2f));
            Driver.Set(tree.GetComponent<StateController>(), "CycleIndex", 0);
            var wood = b.Building("wood", Points[5], State("forest", Res(), Res(), 1f));
            Driver.Set(wood.GetComponent<StateController>(), "CycleIndex", 0);
            var forest = Patches<Forest>(b, wood, tree, new Vector3(0, 1.5f), new Vector3(-0.5f, 0.5f), new Vector3(-1, 0), new Vector3(0, 1));
            OnClicks(wood, forest.Click, forest.RightClick);
            return forest;
        }

        static string TreesLeft(LevelBuilder level, Component forest)
        {
            Driver.Enter(forest.gameObject);
            Driver.Run(0.3f);
            Driver.Exit(forest.gameObject);
            return level.Bubble.bubble.transform.Find("LeftRow/text0").GetComponent<Text>().text;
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
            Assert.False(wood.GetComponentInChildren<SpriteRenderer>().enabled);
            Driver.Enter(wood.gameObject);
            Driver.Run(0.3f);
            Assert.Equal("2", level.Bubble.bubble.transform.Find("IncomeRow/text0").GetComponent<Text>().text);
            Assert.Equal("4", TreesLeft(level, wood));

            Click(wood);
            Assert.True(trees[2].IsWorkTarget);
            Click(wood);
            Click(wood);
            Click(wood);
            Assert.Equal(new[] { false, true, true, true }, trees.Select(t => t.IsWorkTarget));
            Assert.Equal("7", level.Counters[0].text);
            Assert.True(Driver.RunUntil(() => level.Counters[1].text == "16", 15f));
            Assert.Equal(new[] { "Alive", "stump", "stump", "stump" }, trees.Select(t => Now(t).StateName));
            Assert.Equal("1", TreesLeft(level, wood));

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
            Click(wood, 1);
            Assert.False(trees[2].IsWorkTarget);
            Assert.Equal("10", level.Counters[0].text);
            Assert.Equal("4", TreesLeft(level, wood));
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);

            Click(wood);
            Assert.True(Driver.RunUntil(() => trees[2].IsWorkInProgress, 10f));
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
                b.Config.WeatherCycles.Add(new WeatherData { Weather = WeatherTypes.Day, Duration = 5 });
                b.Config.WeatherCycles.Add(new WeatherData { Weather = WeatherTypes.Night, Duration = 1 });
                forge = b.Building("forge", Points[5], State("smelt", Res(("wood", 2)), Res(("gold", 1)), 1f, E_PEOPLE_TYPE.E_WORKER));
                Go("day_mark", b.Prefabs).AddComponent<SpriteRenderer>();
                Go("night_mark", b.Prefabs).AddComponent<SpriteRenderer>();
                var worker = new RequiredWorker { workerType = E_PEOPLE_TYPE.E_WORKER, Animation = "work" };
                Driver.Add<WeatherStateChanger>(forge.gameObject, ("targetWeather", WeatherTypes.Night), ("targetStateName", "smelt"),
                    ("stagePriceToRewrite", new StagePrice { Resources = Res(("wood", 6)) }), ("rewriteWorker", true),
                    ("workersToRewrite", new List<RequiredWorker> { worker, worker }),
                    ("regularMark", b.Prefabs.Find("day_mark")), ("priceChangedMark", b.Prefabs.Find("night_mark")));
            });
            StartPlaying();
            var title = level.Bubble.bubble.transform.Find("Title").GetComponent<Text>();
            var dayMark = forge.transform.Find("day_mark(Clone)").gameObject;
            var nightMark = forge.transform.Find("night_mark(Clone)").gameObject;
            Driver.Enter(forge.gameObject);
            Driver.Run(0.3f);
            Driver.Exit(forge.gameObject);
            Assert.Equal("forge_name\nOnly at night", title.text);
            Assert.True(dayMark.activeSelf);
            Assert.False(nightMark.activeSelf);

            Click(level.Forest);
            Assert.True(Driver.RunUntil(() => nightMark.activeSelf, 6f));
            Assert.False(dayMark.activeSelf);
            Driver.Enter(forge.gameObject);
            Driver.Run(0.3f);
            Driver.Exit(forge.gameObject);
            Assert.Equal("forge_name", title.text);
            Assert.Equal("6", Row(level, "NeedRow"));

            Assert.Equal("15", level.Counters[1].text);
            Click(forge);
            Assert.Equal("9", level.Counters[1].text);
            Assert.Equal(2, Object.FindObjectsOfType<CWorker>().Count(w => w.GetTarget() != null));
            Assert.True(Driver.RunUntil(() => dayMark.activeSelf, 2f));
            Assert.Equal("15", level.Counters[1].text);
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);
            Assert.False(forge.IsWorkTarget);
            Assert.Single(Now(forge).RequiredWorkers);
            NoErrors();
        }
    }
}
