/*
 * Exercises level objects end to end. Most facts build a small level through Play with a setup
 * callback, start it, then drive clicks, hovers and simulated time through Driver, and check the
 * state controller, the resource counters and the hover bubble. The static helpers shape buildings
 * for these facts: With swaps the worker controller, while DropPile, Mill, ColourImage and
 * StatusIcon add child objects and components. OnLeftClick reroutes a left click to a chosen
 * action. Objects made inside the Play callback are caught in locals so the fact body can use them
 * after StartPlaying.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.LevelBuilder;

namespace Game.Tests
{
    public class LevelObjectTests : LevelTest
    {
        /// <summary>A level object whose worker controller is of the given kind.</summary>
        static T With<T>(InteractableObject o) where T : WorkerController
        {
            // DestroyImmediate removes the old controller at once, whereas Destroy waits for the
            // end of the frame. With Destroy, a GetComponent<WorkerController> made in the same
            // frame could still find the old controller beside the new T.
            Object.DestroyImmediate(o.GetComponent<WorkerController>());
            return o.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Null once the object has run past its last state, as the gate, well and berry facts
        /// assert. Callers that read a member of it must only do so while a state is current.
        /// </summary>
        static State Now(Component o) => o.GetComponent<StateController>().CurrentState;

        /// <summary>The drop pile prefab: a level object collected by a click, with a bonus sprite.</summary>
        static void DropPile(LevelBuilder b)
        {
            // A 0.1 s state with an empty price and an empty income. The income a pile carries is
            // later read through Now(p).Incom, so it is filled in by the drop and not by this
            // definition.
            var pile = b.Building("pile", Vector3.zero, State("pile", Res(), Res(), 0.1f));
            pile.transform.SetParent(b.Prefabs);
            // Kept out of Roots and activated by hand, since it now sits under Prefabs rather than
            // among the level's objects.
            b.Roots.Remove(pile.gameObject);
            pile.gameObject.SetActive(true);
            // The child sprite starts as gold_bonus. The facts expect a pile to show the sprite of
            // the resource it carries, and the bonus sprite only on the bonus share.
            Go("gold", pile.transform).AddComponent<SpriteRenderer>().sprite = Icon("gold_bonus");
            pile.gameObject.AddComponent<Moover>();
            pile.gameObject.AddComponent<GetIncomController>();
            // The field is named by a string, so renaming it in the resources class is caught only
            // when a fact runs, not at compile time.
            Driver.Set(b.Resources, "_defaultDropRes", pile);
        }

        [Fact]
        public void AStateIncomeDropsInPilesThatAClickOrFiveSecondsCollect()
        {
            InteractableObject quarry = null;
            // Play(2, ...) builds the level and runs the callback to add objects. The returned
            // level gives access to Counters, Bubble, Resources and Forest.
            var level = Play(2, b =>
            {
                DropPile(b);
                quarry = b.Building("quarry", Points[5], State("dig", Res(), Res(("stone", 23)), 1f));
                quarry.gameObject.AddComponent<DropIncomController>();
            });
            StartPlaying();
            Click(quarry);
            // 1.6 s is past the 1 s dig state, so its 23 stone has dropped but is not yet
            // collected.
            Driver.Run(1.6f);
            var piles = Object.FindObjectsOfType<GetIncomController>().Select(p => p.GetComponent<InteractableObject>()).ToList();
            // 23 stone is expected as piles of 10, 10 and 3: full piles of ten first, then the
            // remainder.
            Assert.Equal(new[] { 10, 10, 3 }, piles.Select(p => Now(p).Incom.Resources[Icon("stone")]).OrderByDescending(n => n));
            Assert.All(piles, p => Assert.Same(Icon("stone"), p.GetComponentInChildren<SpriteRenderer>().sprite));
            // Counters[2] follows stone, which starts at 0 and stays there until a pile is
            // collected.
            Assert.Equal("0", level.Counters[2].text);

            // A click on the pile of 3 collects only that pile, within 0.2 s.
            Click(piles.First(p => Now(p).Incom.Resources[Icon("stone")] == 3));
            Driver.Run(0.2f);
            Assert.Equal("3", level.Counters[2].text);
            // About 4.8 s after the quarry click the two piles of 10 are still lying. Another 1.5
            // s later, some five seconds after they dropped near the 1 s mark, they are collected
            // and stone reaches 3 + 20 = 23.
            Driver.Run(3f);
            Assert.Equal("3", level.Counters[2].text);
            Driver.Run(1.5f);
            Assert.Equal("23", level.Counters[2].text);
            NoErrors();
        }

        /// <summary>
        /// Reads text0 of the named row in the shared hover bubble. Transform.Find returns null for
        /// a missing row, so a wrong row name fails with a null reference rather than with an
        /// assertion.
        /// </summary>
        static string Row(LevelBuilder level, string row) => level.Bubble.bubble.transform.Find(row + "/text0").GetComponent<Text>().text;

        static void Hover(Component o)
        {
            // The 0.3 s between enter and exit lets the bubble open. The facts read its rows after
            // Exit, so they rely on its texts staying in place once the pointer leaves.
            Driver.Enter(o.gameObject);
            Driver.Run(0.3f);
            Driver.Exit(o.gameObject);
        }

        /// <summary>A production building: its base phase (three stages) and, beside it, the stock a worker takes home.</summary>
        internal static (InteractableObject hall, InteractableObject stock) Mill(LevelBuilder b, E_UPGRADE_TYPE type)
        {
            // An empty parent at Points[5] groups the hall and the stock, with the stock one unit
            // to the right.
            var mill = Go("mill", null);
            b.Roots.Add(mill);
            mill.transform.position = Points[5];
            // Three stages, build, upgrade and upgrade2, each costing 2 wood, lasting 1 s and led
            // by a worker.
            var hall = b.Building("hall", Points[5], new[] { "build", "upgrade", "upgrade2" }.Select(n => State(n, Res(("wood", 2)), Res(), 1f, E_PEOPLE_TYPE.E_WORKER)).ToArray());
            var stock = b.Building("stock", Points[5] + Vector3.right, State("take", Res(), Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER));
            // CycleIndex on the stock's controller is set to 0 through a member named by a string,
            // as the shop and berry facts also do.
            Driver.Set(stock.GetComponent<StateController>(), "CycleIndex", 0);
            foreach (var part in new[] { hall, stock })
            {
                part.transform.SetParent(mill.transform);
                b.Roots.Remove(part.gameObject);
                part.gameObject.SetActive(true);
            }
            // zzz is the child the production fact watches. It is expected to turn on when the
            // stock is full and off after a worker takes from it.
            Driver.Object("zzz", hall.transform);
            // counter/count holds the Text that shows the stock's amount. The facts parse this
            // text as an integer.
            Go("count", Go("counter", stock.transform, true).transform, true).AddComponent<Text>();
            // One generation every 2 s, tied to the given upgrade type, with 1 wood as the bubble
            // income.
            var output = Driver.Add<BuildingResource>(stock.gameObject, ("GenerateTime", 2f), ("type", type), ("BubbleIncom", Res(("wood", 1))));
            // The end of the stock's take state calls ResouceTaken, which is how a worker's visit
            // lowers the stock.
            Now(stock).interaction.EndInteraction.AddListener(output.ResouceTaken);
            return (hall, stock);
        }

        [Fact]
        public void AProductionBuildingFillsItsStockUntilFullAWorkerTakesItHomeAndUpgradesRaiseTheOutput()
        {
            InteractableObject hall = null, stock = null;
            var level = Play(2, b =>
            {
                (hall, stock) = Mill(b, E_UPGRADE_TYPE.E_WOOD_UPGRADE);
                // One wood upgrade is allowed, so only the first upgrade shows a following output;
                // after it the AfterRow is hidden.
                b.Config.wood_upgrade_count = 1;
            });
            StartPlaying();
            var count = stock.GetComponentInChildren<Text>();
            var zzz = hall.transform.Find("zzz").gameObject;
            // The stock's collider is expected off before there is output and on once output lies
            // in it.
            Assert.False(stock.GetComponent<Collider2D>().enabled);

            Click(hall);
            // This waits for the first unit. The next 6.1 s, at one unit per 2 s, adds three,
            // giving 4.
            Assert.True(Driver.RunUntil(() => count.text == "1", 10f));
            Driver.Run(6.1f);
            Assert.True(stock.GetComponent<Collider2D>().enabled);
            Assert.Equal("4", count.text);
            // Before the upgrade, the hall shows output 1 now and 2 after.
            Hover(hall);
            Assert.Equal("1", Row(level, "NowRow"));
            Assert.Equal("2", Row(level, "AfterRow"));

            // The second click starts the upgrade. Once the state reaches upgrade2 the upgrade is
            // done, and each 2 s generation adds 2 instead of 1.
            Click(hall);
            Assert.True(Driver.RunUntil(() => Now(hall).StateName == "upgrade2", 10f));
            int before = int.Parse(count.text);
            Driver.Run(2.1f);
            Assert.Equal(before + 2, int.Parse(count.text));
            Hover(hall);
            Assert.Equal("2", Row(level, "NowRow"));
            // The single allowed wood upgrade is used up, so the AfterRow is hidden instead of
            // showing a higher output.
            Assert.False(level.Bubble.bubble.transform.Find("AfterRow").gameObject.activeSelf);

            // zzz turns on as the stock fills. Three seconds later the count still reads 10, so 10
            // is the cap.
            Assert.True(Driver.RunUntil(() => zzz.activeSelf, 10f));
            Driver.Run(3f);
            Assert.Equal("10", count.text);
            // A worker takes from the full stock: the count falls from 10 to 5 and zzz goes off.
            // Wood reaches 11, which is 10 at the start, minus 2 for build, minus 2 for upgrade,
            // plus the 5 taken.
            Click(stock);
            Assert.True(Driver.RunUntil(() => count.text == "5", 10f));
            Assert.False(zzz.activeSelf);
            Assert.True(Driver.RunUntil(() => level.Counters[1].text == "11", 10f));
            NoErrors();
        }

        /// <summary>A click at the given point of the level, over the object.</summary>
        static void ClickAt(Component target, Vector3 point)
        {
            // Moves the mouse to the screen position of the world point, so the click lands on a
            // chosen side of the object. The shop facts use this to pick a slot by side.
            Driver.SetMouse(Camera.main.WorldToScreenPoint(point));
            Click(target);
        }

        [Fact]
        public void ClicksCallWorkersIntoTheSlotsTheBuildingWorksWhileOneIsThereAndMultipliesItsIncomeAndItsBonus()
        {
            InteractableObject shop = null;
            var level = Play(2, b =>
            {
                DropPile(b);
                // 2 gold per 2 s cycle, with two worker entries in the state.
                shop = b.Building("shop", Points[5], State("craft", Res(), Res(("gold", 2)), 2f, E_PEOPLE_TYPE.E_WORKER, E_PEOPLE_TYPE.E_WORKER));
                Driver.Set(shop.GetComponent<StateController>(), "CycleIndex", 0);
                // Swaps in the slot-based worker controller with two slots. Its Click becomes the
                // left-click action.
                var slots = Driver.Set(With<BuildingWorkerController>(shop), "MaxWorkerCount", 2);
                // Only one WorkerIcon is built under image, yet two icons are expected below, one
                // per slot.
                Go("WorkerIcon", shop.transform.Find("image")).AddComponent<SpriteRenderer>().sprite = Icon("slot");
                shop.gameObject.AddComponent<BuildIncomController>();
                OnLeftClick(shop, slots.Click);
            });
            StartPlaying();
            // A 50% gold bonus, added after the level has started.
            level.Resources.AddBonusIncomeResourcePercent(Icon("gold"), 50);
            var icons = shop.GetComponentsInChildren<SpriteRenderer>(true).Where(r => r.name.StartsWith("WorkerIcon")).ToArray();
            Vector3 left = Points[5] + Vector3.left * 0.3f, right = Points[5] + Vector3.right * 0.3f;
            Assert.Equal(2, icons.Length);
            Assert.All(icons, i => Assert.False(i.enabled));

            // A click on the left side calls a worker to slot 0. Its icon turns on at once and
            // becomes fully opaque when the work begins.
            ClickAt(shop, left);
            Driver.Frame();
            Assert.NotEqual(-25f, level.Bubble.bubble.transform.position.z);
            Assert.True(icons[0].enabled);
            Assert.True(Driver.RunUntil(() => Now(shop).Progres > 0, 10f));
            Assert.Equal(1f, icons[0].color.a);
            // A second click on the occupied left slot sends that worker away: progress freezes
            // and the icon goes off.
            ClickAt(shop, left);
            float progress = Now(shop).Progres;
            Driver.Run(0.5f);
            Assert.Equal(progress, Now(shop).Progres);
            Assert.False(icons[0].enabled);

            // With both slots called, work runs again, and the output is multiplied by the number
            // of workers.
            ClickAt(shop, left);
            ClickAt(shop, right);
            Assert.True(Driver.RunUntil(() => icons.All(i => i.color.a == 1f), 10f));
            Assert.True(Driver.RunUntil(() => Now(shop).Progres == 0, 10f));
            Driver.Run(1f);
            var piles = Object.FindObjectsOfType<GetIncomController>().Select(p => p.GetComponentInChildren<SpriteRenderer>().sprite.name + Now(p).Incom.Resources[Icon("gold")]);
            // Income 2 times two workers gives the gold4 pile, and 50% of 4 gives the gold_bonus2
            // pile. Both are collected within 5 s, so gold shows 4 + 2 = 6.
            Assert.Equal(new[] { "gold_bonus2", "gold4" }, piles.OrderBy(p => p));
            Driver.Run(5f);
            Assert.Equal("6", level.Counters[3].text);
            NoErrors();
        }

        /// <summary>The left click of the object runs the given action instead of the usual order.</summary>
        static void OnLeftClick(InteractableObject o, UnityEngine.Events.UnityAction action)
        {
            // Both members are reached by string name. A rename in InteractionController therefore
            // shows up only when a fact runs.
            var interaction = Driver.Set(o.GetComponent<InteractionController>(), "AddHandleListener", false);
            Driver.Get<UnityEngine.Events.UnityEvent>(interaction, "MouseLeftDownInteraction").AddListener(action);
        }

        [Fact]
        public void EachClickAdvancesAClickerAndItsLastClickCompletesTheState()
        {
            InteractableObject totem = null;
            var level = Play(2, b =>
            {
                // carve costs 2 wood and is advanced by clicks; paint follows once carve
                // completes.
                totem = b.Building("totem", Points[5], State("carve", Res(("wood", 2)), Res(), 3f), State("paint", Res(), Res(), 1f));
                Go("ClickFX", totem.transform).AddComponent<ParticleSystem>();
                OnLeftClick(totem, With<ClickerWorkerController>(totem).OnClick);
            });
            StartPlaying();
            var fx = totem.GetComponentInChildren<ParticleSystem>();
            // The first click pays the 2 wood (10 down to 8), moves progress by a quarter and
            // plays ClickFX.
            Click(totem);
            Assert.Equal("8", level.Counters[1].text);
            Assert.Equal(0.25f, Now(totem).Progres);
            Assert.True(fx.isPlaying);
            Click(totem);
            Click(totem);
            // During carve the hovered bubble is expected away from z -25. During paint, as
            // checked below, it is expected at -25.
            Driver.Enter(totem.gameObject);
            Driver.Run(0.3f);
            Assert.NotEqual(-25f, level.Bubble.bubble.transform.position.z);
            Driver.Exit(totem.gameObject);
            // Three clicks give 0.75. The fourth completes carve and moves to paint without
            // charging again, so wood stays at 8.
            Assert.Equal("carve", Now(totem).StateName);
            Assert.Equal(0.75f, Now(totem).Progres);

            Click(totem);
            Assert.Equal("paint", Now(totem).StateName);
            Assert.Equal("8", level.Counters[1].text);
            Driver.Enter(totem.gameObject);
            Driver.Run(0.3f);
            Assert.Equal(-25f, level.Bubble.bubble.transform.position.z);
            NoErrors();
        }

        [Fact]
        public void ThePanelOffersThreeVariantsWithTheirPricesAndTheChosenOneIsBuilt()
        {
            InteractableObject hut = null;
            BuildingPanel panel = null;
            var level = Play(2, b =>
            {
                // The first state, override, is expected to be replaced by the case chosen on the
                // panel; home follows it.
                hut = b.Building("hut", Points[5], State("override", Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER), State("home", Res(), Res(), 1f, E_PEOPLE_TYPE.E_WORKER));
                // Three cases, each with a different price resource and income resource, so the
                // panel can be checked per resource.
                var choice = Driver.Add<MultipleStateChoice>(hut.gameObject, ("Cases", new List<State> {
                    State("wood_hut", Res(("wood", 3)), Res(("food", 2)), 1f, E_PEOPLE_TYPE.E_WORKER),
                    State("stone_hut", Res(("stone", 3)), Res(("food", 4)), 1f, E_PEOPLE_TYPE.E_WORKER),
                    State("food_hut", Res(("food", 4)), Res(("wood", 6)), 1f, E_PEOPLE_TYPE.E_WORKER) }));
                OnLeftClick(hut, choice.ShowBuildingPanel);
                panel = b.BuildingPanel();
            });
            StartPlaying();
            Click(hut);
            var buttons = panel.GetComponentsInChildren<Button>();
            // The second Image under each button is its price picture.
            var pictures = buttons.Select(button => button.GetComponentsInChildren<Image>()[1]).ToArray();
            Assert.Equal(-10f, panel.transform.position.z);
            Assert.Equal(new[] { "wood", "stone", "food" }, pictures.Select(p => p.sprite.name));
            // Only stone is dimmed to half alpha: 3 stone against a stock of 0. The 3 wood and 4
            // food are within the 10 of each.
            Assert.Equal(new[] { 1f, 0.5f, 1f }, pictures.Select(p => p.color.a));
            // One food of flat bonus. wood_hut's 2 food income is therefore shown as 3, while
            // food_hut's 6 wood income stays 6.
            level.Resources.AddBonusIncomeResource(Icon("food"), 1);
            for (int i = 0; i < 2; i++) Driver.Enter(buttons[0].gameObject);
            Driver.Frame();
            Assert.Equal("3", Row(level, "IncomeRow"));
            Driver.Enter(buttons[2].gameObject);
            Driver.Frame();
            // Entering the third button retitles the bubble and shows food_hut's need of 4 and
            // income of 6.
            Assert.Equal("food_hut", level.Bubble.bubble.transform.Find("Title").GetComponent<Text>().text);
            Assert.Equal("4", Row(level, "NeedRow"));
            Assert.Equal("6", Row(level, "IncomeRow"));
            Driver.Exit(buttons[2].gameObject);

            // Choosing food_hut hides the panel (z 100), pays 4 food (10 down to 6) and makes it
            // the first state. Its 6 wood income later lifts wood from 10 to 16 while food stays
            // at 6.
            Driver.Click(buttons[2]);
            Assert.Equal(100f, panel.transform.position.z);
            Assert.Equal("6", level.Counters[0].text);
            Assert.True(Driver.RunUntil(() => Now(hut).StateName == "home", 10f));
            Assert.Equal("food_hut", hut.GetComponent<StateController>().States[0].StateName);
            Assert.True(Driver.RunUntil(() => level.Counters[1].text == "16", 10f));
            Assert.Equal("6", level.Counters[0].text);
            NoErrors();
        }

        /// <summary>A "main_image" child that shows one sprite per colour and animates its "isActive" flag.</summary>
        static Transform ColourImage(string name, Transform parent)
        {
            // The holder's sprites are ordered red, green, blue. The lamp facts expect an image of
            // type number i to show the i-th of these.
            var image = Go(name, parent);
            image.AddComponent<SpriteRenderer>();
            image.AddComponent<Animator>();
            image.AddComponent<CImageHolder>().Sprites.AddRange(new[] { "red", "green", "blue" }.Select(Icon));
            return image.transform;
        }

        [Fact]
        public void PressedButtonsLightTheirLampsAndWhenAllAreLitTheLampObjectStartsItsWork()
        {
            InteractableObject lamp = null;
            var buttons = new List<InteractableObject>();
            var level = Play(2, b =>
            {
                lamp = b.Building("lamp", Points[5], State("glow", Res(), Res(), 1f), State("lit", Res(), Res(), 1f));
                // Lights under main_image holds one coloured image per child, named by its index.
                var lights = Go("Lights", Go("main_image", lamp.transform).transform).transform;
                for (int i = 0; i < 3; i++) ColourImage(i.ToString(), lights);
                // Types gives the order of the required colours, BLUE, RED, GREEN. So light 0 is
                // expected blue, light 1 red and light 2 green.
                Driver.Add<SuperLogic>(lamp.gameObject, ("Types", new[] { SuperButtonType.BLUE, SuperButtonType.RED, SuperButtonType.GREEN }),
                    ("InterfaceColors", new[] { "red", "green", "blue" }.Select(Icon).ToArray()));
                for (int i = 0; i < 3; i++)
                {
                    var button = b.Building("button" + i, Points[i], State("press", Res(), Res(), 1f));
                    ColourImage("main_image", button.transform);
                    // The press is wired before the SuperButton is added. The lambda looks the
                    // component up only at click time, so the order is harmless.
                    OnLeftClick(button, () => button.GetComponent<SuperButton>().ButtonPress(true));
                    // Buttons get type numbers 0, 1, 2, which the facts treat as RED, GREEN and
                    // BLUE.
                    Driver.Add<SuperButton>(button.gameObject, ("Type", (SuperButtonType)i));
                    buttons.Add(button);
                }
            });
            StartPlaying();
            Animator Light(int i) => lamp.transform.Find("main_image/Lights/" + i).GetComponent<Animator>();
            Assert.Same(Icon("green"), buttons[1].transform.Find("main_image").GetComponent<SpriteRenderer>().sprite);
            Assert.Same(Icon("blue"), lamp.transform.Find("main_image/Lights/0").GetComponent<SpriteRenderer>().sprite);

            // Button 0 is RED, second in Types, so light 1 turns on and light 0 stays off.
            Click(buttons[0]);
            Assert.True(buttons[0].transform.Find("main_image").GetComponent<Animator>().GetBool("isActive"));
            Assert.True(Light(1).GetBool("isActive"));
            Assert.False(Light(0).GetBool("isActive"));
            // With two of three colours lit, progress is 2/3, but work has not started.
            Click(buttons[2]);
            Assert.Equal(2f / 3, Now(lamp).Progres, 3);
            Assert.False(lamp.IsWorkInProgress);

            // GREEN completes the set. glow is now in progress, and 0.5 s later the lamp has moved
            // on to lit.
            Click(buttons[1]);
            Assert.True(Light(2).GetBool("isActive"));
            Assert.Equal("glow", Now(lamp).StateName);
            Assert.True(lamp.IsWorkInProgress);
            Driver.Run(0.5f);
            Assert.Equal("lit", Now(lamp).StateName);
            Assert.False(lamp.IsWorkInProgress);
            NoErrors();
        }

        [Fact]
        public void AWallCutsItsSpriteIntoTrianglesThatHoldNoOtherCornerAndDrawsItAtWorldScaleOne()
        {
            var wall = Go("wall", null);
            // The scale of 2 set here is expected to be undone, so the sprite is drawn at world
            // scale one.
            wall.transform.localScale = new Vector3(2, 2, 1);
            var shape = wall.AddComponent<PolygonCollider2D>();
            // A quadrilateral that is concave at (-1, 0). Cutting from (-4, 0) to (0, -2) would
            // give triangle 0,1,3, which holds corner 2. The cut must therefore run from corner 0
            // to corner 2, giving 0,1,2 and 0,2,3.
            shape.points = new[] { new Vector2(0, 2), new Vector2(-4, 0), new Vector2(-1, 0), new Vector2(0, -2) };
            var image = wall.AddComponent<SpriteRenderer>();
            image.sprite = Icon("wall");
            Driver.Add<Wall>(wall, ("spriteRenderer", image), ("polygonCollider", shape));
            wall.SetActive(true);
            // One frame lets Wall rebuild the sprite from the collider.
            Driver.Frame();
            Assert.Equal(new ushort[] { 0, 1, 2, 0, 2, 3 }, image.sprite.triangles);
            Assert.Equal(Vector3.one, wall.transform.lossyScale);
        }

        [Fact]
        public void GatesAKeyGateOpensOnGatheredItemsABrokenWellBlocksItsAreaAndASafeZoneBlocksWhileWorkersStandInIt()
        {
            InteractableObject gate = null, well = null, field = null, bridge = null;
            var chests = new List<InteractableObject>();
            var level = Play(2, b =>
            {
                // Two chests, each giving one key when looted by a worker.
                for (int i = 1; i <= 2; i++) chests.Add(b.Building("chest" + i, Points[i], State("loot", Res(), Res(("key", 1)), 0.5f, E_PEOPLE_TYPE.E_WORKER)));
                var open = State("open", Res(("wood", 1)), Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER);
                // The key is a special requirement, so the gate needs the gathered keys besides
                // its 1 wood.
                open.Price.SpecialRequirementsSprite = Icon("key");
                gate = b.Building("gate", Points[5], open);
                Go("count", Go("counter", gate.transform, true).transform, true).AddComponent<Text>();
                foreach (var part in new[] { "icon", "GoldFX", "Arrow", "fx-build-up" }) Driver.Object(part, gate.transform);
                // The chests are the gate's blockers; the gate's counter shows how many of them
                // are done.
                Driver.Add<InteractableBlocker>(gate.gameObject, ("Blockers", chests.ToList()));

                well = b.Building("well", Points[6], State("repair", Res(), Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER));
                // The well's Area collider is placed over the field below. The field, which
                // carries BlockSpecRes, is expected to refuse work while the well is unrepaired.
                Driver.Add<Well>(well.gameObject, ("BlockSprite", Icon("dry")));
                field = b.Building("field", Points[6] + new Vector3(0.5f, 0), State("sow", Res(), Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER));
                field.gameObject.AddComponent<BlockSpecRes>();
                var area = Go("Area", well.transform);
                area.transform.position = field.transform.position;
                area.AddComponent<BoxCollider2D>();

                bridge = b.Building("bridge", Points[3], State("build", Res(), Res(), 0.5f, E_PEOPLE_TYPE.E_WORKER));
                var zone = Go("zone", bridge.transform);
                zone.transform.position = new Vector3(2, 3, 3 * CommonIncludes.PlaneAngle);
                zone.AddComponent<BoxCollider2D>();
                Driver.Add<WorkerSaveZone>(zone, ("_blocker", Driver.Add<BlockerObject>(zone, ("dangerWeight", 0))));
            });
            StartPlaying();
            var count = gate.GetComponentInChildren<Text>();
            // No keys at the start, so a click on the gate is refused.
            Assert.Equal("0/2", count.text);
            Click(gate);
            Assert.False(gate.IsWorkTarget);
            chests.ForEach(c => Click(c));
            // After the first key the counter reads 1/2 and the arrow is off. Once both keys are
            // in, the arrow returns, the counter hides and GoldFX shows.
            Assert.True(Driver.RunUntil(() => count.text == "1/2", 10f));
            Assert.False(gate.transform.Find("Arrow").gameObject.activeSelf);
            Assert.True(Driver.RunUntil(() => gate.transform.Find("Arrow").gameObject.activeSelf, 10f));
            Assert.False(count.transform.parent.gameObject.activeSelf);
            Assert.True(gate.transform.Find("GoldFX").gameObject.activeSelf);
            // The gate is now accepted, and starting its work takes both keys out of the
            // inventory. When its states run out, Now is null, the arrow is off and fx-build-up
            // shows.
            Click(gate);
            Assert.True(gate.IsWorkTarget);
            Assert.Equal(0, level.Resources.GetInventoryObjectCount(Icon("key")));
            Assert.True(Driver.RunUntil(() => Now(gate) == null, 10f));
            Assert.False(gate.transform.Find("Arrow").gameObject.activeSelf);
            Assert.True(gate.transform.Find("fx-build-up").gameObject.activeSelf);

            // The field is refused until the well has run through its repair state, then accepted.
            Click(field);
            Assert.False(field.IsWorkTarget);
            Click(well);
            Assert.True(Driver.RunUntil(() => Now(well) == null, 10f));
            Click(field);
            Assert.True(field.IsWorkTarget);

            // While a worker is out working the forest the bridge is refused. Once every worker is
            // home it is accepted.
            Click(level.Forest);
            Assert.True(Driver.RunUntil(() => Now(level.Forest).Progres > 0, 10f));
            Click(bridge);
            Assert.False(bridge.IsWorkTarget);
            Assert.True(Driver.RunUntil(() => Object.FindObjectsOfType<CWorker>().All(w => w.IsInHome()), 10f));
            Click(bridge);
            Assert.True(bridge.IsWorkTarget);
            NoErrors();
        }

        static SpriteRenderer Renderer(string name, Component parent) => Go(name, parent.transform).AddComponent<SpriteRenderer>();

        [Fact]
        public void ModifiersCutRepeatAndLimitTheStatesSwapTheStageChildSetTheSpritesAndFillTheBubble()
        {
            InteractableObject tower = null, mine = null, berry = null;
            bool limitReached = false;
            var level = Play(2, b =>
            {
                b.Config.stone_upgrade_count = 1;
                tower = b.Building("tower", Points[5], new[] { "t1", "t2", "t3", "t4" }.Select(n => State(n, Res(), Res(), 0.2f)).ToArray());
                // With one stone upgrade allowed, UpgradeLimiter keeps t1 and t2 and replaces the
                // rest with FinalState top.
                Driver.Add<UpgradeLimiter>(tower.gameObject, ("type", E_UPGRADE_TYPE.E_STONE_UPGRADE), ("FinalState", State("top", Res(), Res(), 0.2f)));
                var giveBubble = Driver.Add<GiveBubble>(tower.gameObject, ("Texts", new[] { "1", "2", "3" }));
                // Every tower state moves the text index on by one when it ends.
                foreach (var state in tower.GetComponent<StateController>().States) state.interaction.EndInteraction.AddListener(() => giveBubble.IndexUpdate(1));

                mine = b.Building("mine", Points[6], State("dig", Res(("stone", 1)), Res(("wood", 2)), 1f, E_PEOPLE_TYPE.E_WORKER), State("rest", Res(), Res(), 1f));
                // With Name "dig|" and CloneCount 2, the states dig, rest are expected to become
                // dig, rest, dig, rest, dig.
                Driver.Add<StateClone>(mine.gameObject, ("Name", "dig|"), ("CloneCount", 2));
                // out shows the current state's income sprite (wood) and in its price sprite
                // (stone).
                Driver.Add<SpriteFromState>(mine.gameObject, ("IncomRes", new List<SpriteRenderer> { Renderer("out", mine) }), ("NeedRes", new List<SpriteRenderer> { Renderer("in", mine) }));
                Driver.Add<SpriteByBaseResource>(mine.gameObject, ("TargetRenderer", Renderer("sign", mine)),
                    ("SpriteVariants", BaseNames.Select(n => Icon(n + "_sign")).ToList()));

                // berry gives 1 food per 0.2 s state, and CycleLimiter stops it after 2 cycles,
                // raising OnLimitReach.
                berry = b.Building("berry", Points[2], State("pick", Res(), Res(("food", 1)), 0.2f));
                Driver.Set(berry.GetComponent<StateController>(), "CycleIndex", 0);
                Driver.Get<UnityEngine.Events.UnityEvent>(Driver.Add<CycleLimiter>(berry.gameObject, ("Count", 2)), "OnLimitReach").AddListener(() => limitReached = true);
                var giveResources = Driver.Add<GiveResourcesBubble>(berry.gameObject, ("BuildingIncom", Icon("food")));
                Now(berry).interaction.EndInteraction.AddListener(() => giveResources.IndexUpdate(1));
                var stages = Go("stages", tower.transform);
                for (int i = 0; i < 4; i++) Go("s" + i, stages.transform);
                stages.AddComponent<StateSwapper>();
                Driver.Add<GiveBubbleProgresbar>(tower.gameObject, ("targetObject", berry));
            });
            StartPlaying();
            Assert.Equal(new[] { "t1", "t2", "top" }, tower.GetComponent<StateController>().States.Select(s => s.StateName));
            Assert.Equal(new[] { "dig", "rest", "dig", "rest", "dig" }, mine.GetComponent<StateController>().States.Select(s => s.StateName));
            Assert.Equal(new[] { "wood", "stone", "wood_sign" }, new[] { "out", "in", "sign" }.Select(n => mine.transform.Find(n).GetComponent<SpriteRenderer>().sprite.name));

            // Before any cycle the bubble shows 2 cycles left, no NowRow, and 10 as the next
            // value.
            Hover(berry);
            Assert.Equal("2", Row(level, "LeftRow"));
            Assert.False(level.Bubble.bubble.transform.Find("NowRow").gameObject.activeSelf);
            Assert.Equal("10", Row(level, "AfterRow"));
            // After one cycle: 1 left, now 10, after 20. After the second cycle the state is null
            // and the limit event has fired.
            Click(berry);
            Driver.Run(0.3f);
            Hover(berry);
            Assert.Equal("1", Row(level, "LeftRow"));
            Assert.Equal("10", Row(level, "NowRow"));
            Assert.Equal("20", Row(level, "AfterRow"));
            Assert.False(limitReached);
            Click(berry);
            Driver.Run(0.3f);
            Assert.Null(Now(berry));
            Assert.True(limitReached);

            // Two tower cycles move the shown stage from s0 to s2, with one stage child active at
            // a time.
            var stages = tower.transform.Find("stages");
            Assert.True(stages.Find("s0").gameObject.activeSelf);
            for (int i = 0; i < 2; i++)
            {
                Click(tower);
                Driver.Run(0.3f);
            }
            Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(0, 4).Select(i => stages.GetChild(i).gameObject.activeSelf));
            Hover(tower);
            Assert.Equal("2", Row(level, "NowRow"));
            Assert.Equal("3", Row(level, "AfterRow"));
            // The progress bar follows berry, which has used up both cycles, so its fill is 1.
            Assert.True(level.Bubble.bubble.transform.Find("bar").gameObject.activeSelf);
            Assert.Equal(1f, level.Bubble.bubble.transform.Find("bar/frame/fill").GetComponent<Image>().fillAmount);
            NoErrors();
        }

        /// <summary>A status icon over the object, of the given worker type, with its time bar.</summary>
        static SpriteRenderer StatusIcon(InteractableObject o, E_PEOPLE_TYPE type)
        {
            var icon = Go("icon_" + type, o.transform);
            var bar = Renderer("timebar", icon.transform);
            // The bar is 2 wide, so the status fact can compare its width with twice the progress.
            bar.size = new Vector2(2, 0.2f);
            bar.gameObject.AddComponent<CTimeBar>();
            Driver.Add<IconController>(icon, ("type", type), ("FirstGreenSprite", Icon("green")), ("FirstRedSprite", Icon("red")),
                ("SecondGreenSprite", Icon("green2")), ("SecondRedSprite", Icon("red2")));
            // The renderer on the icon itself shows the status sprite and is returned for the
            // facts to check.
            return icon.AddComponent<SpriteRenderer>();
        }

        [Fact]
        public void TheStatusIconIsGreenWhenTheObjectCanBeWorkedRedWhenNotWithTheTimeBarDuringWork()
        {
            InteractableObject altar = null;
            SpriteRenderer icon = null;
            var level = Play(2, b =>
            {
                // raise costs 12 wood with 10 at the start, so the icon starts red. bless is led
                // by E_HERO_BIG, not by the icon's type.
                altar = b.Building("altar", Points[5], State("raise", Res(("wood", 12)), Res(), 2f, E_PEOPLE_TYPE.E_WORKER),
                    State("bless", Res(), Res(), 1f, E_PEOPLE_TYPE.E_HERO_BIG));
                icon = StatusIcon(altar, E_PEOPLE_TYPE.E_WORKER);
            });
            StartPlaying();
            var bar = icon.GetComponentInChildren<CTimeBar>(true);
            Assert.Same(Icon("red"), icon.sprite);
            Assert.False(bar.gameObject.activeSelf);
            // Forest work brings wood to 15, enough for the price, and the icon turns green.
            Click(level.Forest);
            Assert.True(Driver.RunUntil(() => level.Counters[1].text == "15", 10f));
            Assert.Same(Icon("green"), icon.sprite);

            // Once the altar is being worked the icon turns red again. From half progress the bar
            // shows, with width 2 times progress.
            Click(altar);
            Assert.Same(Icon("red"), icon.sprite);
            Assert.True(Driver.RunUntil(() => Now(altar).Progres >= 0.5f, 10f));
            Assert.True(bar.gameObject.activeSelf);
            Assert.Equal(2 * Now(altar).Progres, bar.image.size.x, 2);
            // In bless, led by another type, the bar is hidden and the second red sprite shows.
            Assert.True(Driver.RunUntil(() => Now(altar).StateName == "bless", 10f));
            Assert.False(bar.gameObject.activeSelf);
            Assert.Same(Icon("red2"), icon.sprite);
            NoErrors();
        }

        [Fact]
        public void AnIncomeBonusRaisesTheIncomeOfItsResourceByItsPercent()
        {
            InteractableObject sawpit = null;
            var level = Play(2, b =>
            {
                sawpit = b.Building("sawpit", Points[5], State("dig", Res(), Res(), 0.2f));
                // A 60.9% wood bonus is added each time dig ends.
                var bonus = Driver.Add<BonusInterface>(sawpit.gameObject, ("value", 60.9f));
                Now(sawpit).interaction.EndInteraction.AddListener(() => bonus.AddBonusResIncomByValue(Icon("wood")));
            });
            StartPlaying();
            Click(sawpit);
            Driver.Run(0.3f);
            // With the bonus, the forest's income row shows 8, and collecting it moves wood from
            // 10 to 18, the same 8.
            Hover(level.Forest);
            Assert.Equal("8", Row(level, "IncomeRow"));
            Click(level.Forest);
            Assert.True(Driver.RunUntil(() => level.Counters[1].text != "10", 10f));
            Assert.Equal("18", level.Counters[1].text);
            NoErrors();
        }

        [Fact]
        public void OnStateChangesTheObjectPlaysItsEffectAndSoundShowsTheStageEffectAndSyncsItsAnimation()
        {
            InteractableObject forge = null;
            var level = Play(2, b =>
            {
                forge = b.Building("forge", Points[5], State("heat", Res(), Res(), 1f), State("hammer", Res(), Res(), 1f));
                // sparks lives under Prefabs. The forge is expected to get an instance named
                // sparks(Clone) as a child.
                var sparks = Go("sparks", b.Prefabs).AddComponent<ParticleSystem>();
                Driver.Add<FXActivator>(forge.gameObject, ("OnStagesCompleteFX", sparks), ("OnStagesCompleteClip", Resources.Load<AudioClip>("Sounds/anvil")));
                var stages = Go("FinalFX", forge.transform);
                for (int i = 0; i < 3; i++) Go("f" + i, stages.transform);
                stages.AddComponent<FinalFX>();
                // An animator child kept in step with the state: after 0.5 s its normalizedTime
                // equals the state progress.
                Go("anim", forge.transform).AddComponent<Animator>().gameObject.AddComponent<AnimationSynchronizer>();
            });
            StartPlaying();
            var fx = forge.transform.Find("sparks(Clone)").GetComponent<ParticleSystem>();
            var sound = forge.GetComponent<AudioSource>();
            var stages = forge.transform.Find("FinalFX");
            var animator = forge.GetComponentInChildren<Animator>();
            Assert.False(fx.isPlaying);
            Assert.True(stages.Find("f0").gameObject.activeSelf);

            // The click sets Next. The effect stays off through heat and plays with the anvil clip
            // once hammer begins, when FinalFX shows f1 only.
            Click(forge);
            Assert.True(animator.GetBool("Next"));
            Driver.Run(0.5f);
            Assert.Equal(Now(forge).Progres, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
            Assert.False(fx.isPlaying);
            Assert.True(Driver.RunUntil(() => Now(forge).StateName == "hammer", 10f));
            Assert.True(fx.isPlaying);
            Assert.True(sound.isPlaying);
            Assert.Equal("anvil", sound.clip.name);
            Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(i => stages.GetChild(i).gameObject.activeSelf));
            NoErrors();
        }

        [Fact]
        public void AnUnlimitedProductionBuildingShowsItsNextOutput()
        {
            InteractableObject hall = null;
            // E_MAX_UPGRADE with no upgrade count set in Config: after build, the hall still
            // offers output 2 next.
            var level = Play(2, b => hall = Mill(b, E_UPGRADE_TYPE.E_MAX_UPGRADE).hall);
            StartPlaying();
            Click(hall);
            Assert.True(Driver.RunUntil(() => Now(hall).StateName == "upgrade", 10f));
            Hover(hall);
            Assert.Equal("1", Row(level, "NowRow"));
            Assert.Equal("2", Row(level, "AfterRow"));
            NoErrors();
        }

        [Fact]
        public void TheResourcesBubbleShowsTheBonusBesideEachIncomeAndStopsAtItsLastPair()
        {
            InteractableObject inn = null;
            var level = Play(2, b =>
            {
                inn = b.Building("inn", Points[5], new[] { "a", "b", "c", "d" }.Select(n => State(n, Res(), Res(), 0.2f)).ToArray());
                // Values 0, 10, 20; each state end moves the index on by one.
                var give = Driver.Add<GiveResourcesBubble>(inn.gameObject, ("BuildingIncom", Icon("food")), ("Values", new[] { 0, 10, 20 }));
                foreach (var state in inn.GetComponent<StateController>().States) state.interaction.EndInteraction.AddListener(() => give.IndexUpdate(1));
            });
            StartPlaying();
            // A 50% food bonus. After two state ends the bubble shows 10 + 5 now and 20 + 10 next,
            // the last pair of Values.
            level.Resources.AddBonusIncomeResourcePercent(Icon("food"), 50);
            for (int i = 0; i < 2; i++)
            {
                Click(inn);
                Driver.Run(0.3f);
            }
            Hover(inn);
            Assert.Equal("10 + 5", Row(level, "NowRow"));
            Assert.Equal("20 + 10", Row(level, "AfterRow"));
            NoErrors();
        }

        [Fact]
        public void AStatusIconOfAWorkerTypeShowsOnlyWhileThatTypeLeadsTheState()
        {
            InteractableObject shrine = null;
            SpriteRenderer icon = null;
            Play(2, b =>
            {
                shrine = b.Building("shrine", Points[5], State("call", Res(), Res(), 0.2f, E_PEOPLE_TYPE.E_WORKER),
                    State("pray", Res(), Res(), 1f, E_PEOPLE_TYPE.E_TIME), State("rest", Res(), Res(), 0.2f));
                // The icon is of type E_TIME, so it shows only during pray; during call and rest
                // its sprite is null.
                icon = StatusIcon(shrine, E_PEOPLE_TYPE.E_TIME);
            });
            StartPlaying();
            Assert.Null(icon.sprite);
            Click(shrine);
            Assert.True(Driver.RunUntil(() => Now(shrine).StateName == "pray", 10f));
            Assert.NotNull(icon.sprite);
            // A 2 s bound covers pray's 1 s duration.
            Assert.True(Driver.RunUntil(() => Now(shrine).StateName == "rest", 2f));
            Assert.Null(icon.sprite);
            NoErrors();
        }

        [Fact]
        public void WhenEverySlotIsCalledAFurtherClickIsRefusedWithTheMissingWorkers()
        {
            InteractableObject shop = null;
            var level = Play(2, b =>
            {
                // A single worker state, with MaxWorkerCount left unset.
                shop = b.Building("shop", Points[5], State("craft", Res(), Res(), 2f, E_PEOPLE_TYPE.E_WORKER));
                Go("WorkerIcon", shop.transform.Find("image")).AddComponent<SpriteRenderer>().sprite = Icon("slot");
                OnLeftClick(shop, With<BuildingWorkerController>(shop).Click);
            });
            StartPlaying();
            // The first click calls a worker. The second, on another spot, is refused, and exactly
            // one worker is left inactive.
            ClickAt(shop, Points[5]);
            Driver.Frame();
            Assert.NotEqual(-25f, level.Bubble.bubble.transform.position.z);
            ClickAt(shop, Points[5] + Vector3.right * 0.3f);
            Driver.Frame();
            Assert.Equal(-25f, level.Bubble.bubble.transform.position.z);
            Assert.Single(Object.FindObjectsOfType<CWorker>(), w => w.isInactive);
            NoErrors();
        }

        [Fact]
        public void AClickerWithoutItsPriceDoesNotMove()
        {
            InteractableObject totem = null;
            var level = Play(2, b =>
            {
                // 11 wood against 10 in stock: the click pays nothing, adds no progress and plays
                // no effect.
                totem = b.Building("totem", Points[5], State("carve", Res(("wood", 11)), Res(), 3f));
                Go("ClickFX", totem.transform).AddComponent<ParticleSystem>();
                OnLeftClick(totem, With<ClickerWorkerController>(totem).OnClick);
            });
            StartPlaying();
            Click(totem);
            Assert.Equal(0f, Now(totem).Progres);
            Assert.False(totem.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.Equal("10", level.Counters[1].text);
            NoErrors();
        }

        [Fact]
        public void ALampCountsOnlyItsOwnColoursAndAReleasedButtonPutsItsLightOut()
        {
            InteractableObject lamp = null;
            SuperButton red = null, green = null;
            Play(2, b =>
            {
                lamp = b.Building("lamp", Points[5], State("glow", Res(), Res(), 1f));
                var lights = Go("Lights", Go("main_image", lamp.transform).transform).transform;
                for (int i = 0; i < 3; i++) ColourImage(i.ToString(), lights);
                // Only RED and BLUE are required. InterfaceColors is an array of three null
                // sprites.
                Driver.Add<SuperLogic>(lamp.gameObject, ("Types", new[] { SuperButtonType.RED, SuperButtonType.BLUE }), ("InterfaceColors", new Sprite[3]));
                foreach (var type in new[] { SuperButtonType.RED, SuperButtonType.GREEN })
                {
                    // The type's number picks the button's point.
                    var button = b.Building("button" + type, Points[(int)type], State("press", Res(), Res(), 1f));
                    ColourImage("main_image", button.transform);
                    var press = Driver.Add<SuperButton>(button.gameObject, ("Type", type));
                    if (type == SuperButtonType.RED) red = press; else green = press;
                }
            });
            StartPlaying();
            var lights = lamp.transform.Find("main_image/Lights");
            Assert.Same(Icon("blue"), lights.GetChild(2).GetComponent<SpriteRenderer>().sprite);
            // GREEN is not among Types, so pressing it adds nothing.
            green.ButtonPress(true);
            Assert.Equal(0f, Now(lamp).Progres);
            // A repeated RED press counts once: 1 of 2 colours gives 0.5, and work does not start.
            red.ButtonPress(true);
            red.ButtonPress(true);
            Assert.Equal(0.5f, Now(lamp).Progres);
            Assert.False(lamp.IsWorkInProgress);
            Assert.True(lights.GetChild(0).GetComponent<Animator>().GetBool("isActive"));
            // Releasing RED puts light 0 out and brings progress back to 0.
            red.ButtonPress(false);
            Assert.Equal(0f, Now(lamp).Progres);
            Assert.False(lights.GetChild(0).GetComponent<Animator>().GetBool("isActive"));
            NoErrors();
        }
    }
}
