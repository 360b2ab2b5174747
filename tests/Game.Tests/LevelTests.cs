/*
 * Drives whole level scenes through a test driver that clicks, hovers, presses keys and advances
 * game time, then asserts on UI text, object activity, time scale, audio and saved profile medals.
 * Each test calls Play with a level number and, where needed, a callback that changes the built
 * level (extra buildings, graph points, weather cycles, config values) before it starts.
 * StartPlaying then gets past the intro, and Click, Driver.Run and Driver.RunUntil move the game
 * forward. Level, Play, StartPlaying, Click and NoErrors come from the LevelTest base, and every
 * test ends by checking that no errors were raised.
 */
using System.Linq;
using game;
using Interactable;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LevelTests : LevelTest
    {
        [Fact]
        public void StartingALevelPlacesTheWorkersCountsTheStartResourcesAndPlaysTheIntroDialog()
        {
            // With no callback the level is built exactly as LevelBuilder lays it out, and the
            // game waits paused behind the start panel.
            var level = Play(1);
            var workers = Object.FindObjectsOfType<CWorker>();
            Assert.Equal(2, workers.Length);
            // Both workers begin at the x of the first graph point, compared to three decimal
            // places.
            Assert.All(workers, w => Assert.Equal(LevelBuilder.Points[0].x, w.transform.position.x, 3));
            // The base's "workers" child holds one icon per worker, so two icons must match the
            // two workers found.
            Assert.Equal(2, level.Base.transform.Find("workers").GetComponentsInChildren<CImageHolder>().Length);
            // Counters[0] is food and Counters[1] is wood: later tests see the farm's 5-wood price
            // take Counters[1] from 10 to 5, and its 3-food income take Counters[0] from 10 to 13.
            Assert.Equal(new[] { "10", "10", "0", "0", "0" }, level.Counters.Select(t => t.text));
            Assert.Equal(0f, Time.timeScale);

            var content = level.StartPanel.transform.Find("content");
            Assert.True(level.StartPanel.gameObject.activeSelf);
            Assert.Equal("Level 1", content.Find("Episode").GetComponent<Text>().text);
            Assert.Equal("Every saga begins with a single step.", content.Find("Level_text").GetComponent<Text>().text);
            var goals = content.Find("Goals");
            Assert.Equal("Build a farm: 1", goals.Find("goal1").GetComponent<Text>().text);
            Assert.Equal("Gather wood: 15", goals.Find("goal2").GetComponent<Text>().text);
            // Level 1 sets two goals, so the third goal row stays hidden.
            Assert.False(goals.Find("goal3").gameObject.activeSelf);

            Driver.Click(level.StartButton);
            Assert.False(level.StartPanel.gameObject.activeSelf);
            var left = level.DialogPanel.transform.Find("LeftReplica");
            var right = level.DialogPanel.transform.Find("RightReplica");
            Assert.True(left.gameObject.activeSelf);
            Assert.False(right.gameObject.activeSelf);
            Assert.Equal("Winter is near and the stores are empty.", left.GetComponentInChildren<Text>().text);
            // The speaking character's portrait has its Talk animator flag set while their line is
            // shown.
            Assert.True(left.Find("place").GetChild(0).GetComponent<Animator>().GetBool("Talk"));
            // A full second of driver time passes with the dialog open and the time scale is still
            // 0, so the dialog keeps the game paused by itself.
            Driver.Run(1f);
            Assert.Equal(0f, Time.timeScale);

            // Each DialogNext click moves one line on: the second line hides the left replica and
            // fills the right one, and the third click closes the panel and restores time scale 1.
            Driver.Click(level.DialogNext);
            Assert.False(left.gameObject.activeSelf);
            Assert.Equal("Then we build a farm before the snow.", right.GetComponentInChildren<Text>().text);
            Driver.Click(level.DialogNext);
            Assert.False(level.DialogPanel.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }

        [Fact]
        public void ADialogWithMoreLinesThanSpeakersEndsAfterItsLastSpeaker()
        {
            // Removes the second speaker from the loaded dialog asset before the level starts, so
            // the dialog has more lines than speakers; one Next click must then close it and
            // unpause the game.
            var level = Play(1, b => Resources.Load<LevelDialog>("Dialogs/Level_1").DialogSpeakers.RemoveAt(1));
            Driver.Click(level.StartButton);
            Driver.Click(level.DialogNext);
            Assert.False(level.DialogPanel.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }

        [Fact]
        public void AClickedBuildingIsPaidAndAWorkerWalksAroundTheBlockerWorksAndCarriesTheIncomeHome()
        {
            // Adds a rock whose clear state costs 99 stone, more than the level holds, and gives
            // it a dangerWeight of 1; the walk checked below has to route around it.
            var level = Play(1, b => Driver.Set(b.Building("rock", LevelBuilder.Points[2],
                LevelBuilder.State("clear", LevelBuilder.Res(("stone", 99)), LevelBuilder.Res(), 1f, E_PEOPLE_TYPE.E_WORKER)), "dangerWeight", 1));
            StartPlaying();
            var farm = level.Farm.GetComponent<StateController>();
            // The marker clone on the farm shows while a job is queued there.
            var marker = level.Farm.transform.Find("marker_V(Clone)").gameObject;

            // A left click pays 5 wood (10 to 5), shows the marker and sends exactly one worker,
            // which Single enforces.
            Click(level.Farm);
            Assert.Equal("5", level.Counters[1].text);
            Assert.True(marker.activeSelf);
            var worker = Object.FindObjectsOfType<CWorker>().Single(w => w.GetTarget() != null);
            // A right click cancels the job: the 5 wood comes back (5 to 10), the marker hides,
            // the worker's target clears and it walks home within 5 s.
            Click(level.Farm, 1);
            Assert.Equal("10", level.Counters[1].text);
            Assert.False(marker.activeSelf);
            Assert.Null(worker.GetTarget());
            Assert.True(Driver.RunUntil(worker.IsInHome, 5f));

            Click(level.Farm);
            worker = Object.FindObjectsOfType<CWorker>().Single(w => w.GetTarget() != null);
            var path = new System.Collections.Generic.List<Vector3>();
            // Records the worker's position every step until the farm's current state reports
            // progress, which marks the start of work.
            Assert.True(Driver.RunUntil(() => { path.Add(worker.transform.position); return farm.CurrentState.Progres > 0; }, 10f));
            // The path must pass within 0.1 of (4, 3) and never come within 0.5 of (4, 1), so the
            // detour around the rock is taken.
            Assert.Contains(path, p => Mathf.Abs(p.x - 4) < 0.1f && Mathf.Abs(p.y - 3) < 0.1f);
            Assert.DoesNotContain(path, p => Mathf.Abs(p.x - 4) < 0.5f && Mathf.Abs(p.y - 1) < 0.5f);
            Assert.Equal(6f, worker.transform.position.x, 2);
            Assert.Equal("build", farm.CurrentState.StateName);
            // The build state lasts 2 s: it is still "build" at 1.9 s and "field" by 2.1 s.
            Driver.Run(1.9f);
            Assert.Equal("build", farm.CurrentState.StateName);
            Driver.Run(0.2f);
            Assert.Equal("field", farm.CurrentState.StateName);
            // Food is still 10 when the state ends; the 3 food arrives only when the worker
            // carries it home, taking food to 13 with the worker back at x 0.
            Assert.Equal("10", level.Counters[0].text);
            Assert.True(Driver.RunUntil(() => level.Counters[0].text == "13", 10f));
            Assert.Equal(0f, worker.transform.position.x, 2);

            var rock = GameObject.Find("rock").GetComponent<InteractableObject>();
            // Hovers the rock for 0.3 s so its bubble is open when the click comes.
            Driver.Enter(rock.gameObject);
            Driver.Run(0.3f);
            Click(rock);
            // The unaffordable click changes nothing: food stays 13, wood stays at 5 from the
            // second farm payment, and no worker is sent.
            Assert.Equal(new[] { "13", "5", "0", "0", "0" }, level.Counters.Select(t => t.text));
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);
            var deficit = level.Bubble.transform.Find("bubble_area/bubble/NeedRowDeficit");
            Assert.True(deficit.gameObject.activeSelf);
            Assert.Equal("99", deficit.Find("text0").GetComponent<Text>().text);
            // The deficit row shows the 99 stone that are missing, and the bubble keeps its shown
            // depth of -25.
            Assert.Equal(-25f, level.Bubble.bubble.transform.position.z);
            NoErrors();
        }

        [Fact]
        public void AWorkerSentToAPointAtHeightZeroArrivesAndWorks()
        {
            // Captured inside the callback so the test can click the well after Play returns.
            InteractableObject well = null;
            Play(1, b =>
            {
                // Adds a graph point at height zero, the case under test, and an edge from vertex
                // 1 to index 7 to connect it.
                b.Graph.points.Add(new GraphVertice { point = new Vector3(2, 0) });
                b.Graph.edges.Add(new Edge { start = 1, end = 7 });
                well = b.Building("well", new Vector3(2, 0), LevelBuilder.State("dig", LevelBuilder.Res(), LevelBuilder.Res(), 1f, E_PEOPLE_TYPE.E_WORKER));
            });
            StartPlaying();
            Click(well);
            // IsWorkInProgress turning true within 5 s shows that the worker reached the point and
            // started work.
            Assert.True(Driver.RunUntil(() => well.IsWorkInProgress, 5f));
            NoErrors();
        }

        [Fact]
        public void HoveringABuildingShowsItsTitlePriceInRedWhenShortWorkersAndIncome()
        {
            // Replaces the start resources with just 3 wood, so the farm's 5-wood price cannot be
            // met and is drawn in red.
            var level = Play(1, b => b.Config.start_resorce = LevelBuilder.Res(("wood", 3)));
            StartPlaying();
            var bubble = level.Bubble.bubble.transform;
            Driver.Enter(level.Farm.gameObject);
            // One frame after entering, the bubble is not yet at depth -25; after 0.2 s it sits at
            // the farm's position (6, 1) at z -25.
            Driver.Frame();
            Assert.NotEqual(-25f, bubble.position.z);
            Driver.Run(0.2f);
            Assert.Equal("Farm", bubble.Find("Title").GetComponent<Text>().text);
            Assert.Equal(new Vector3(6, 1, -25), bubble.position);
            var price = bubble.Find("NeedRow/text0").GetComponent<Text>();
            Assert.Equal("5", price.text);
            Assert.Equal(Color.red, price.color);
            Assert.Same(LevelBuilder.Icon("wood"), bubble.Find("NeedRow/image0").GetComponent<Image>().sprite);
            // The farm needs one worker and yields 3 food, each row pairing its number with the
            // matching icon.
            Assert.Equal("1", bubble.Find("WorkerNeedRow/text0").GetComponent<Text>().text);
            Assert.Same(LevelBuilder.Icon("E_WORKER"), bubble.Find("WorkerNeedRow/image0").GetComponent<Image>().sprite);
            Assert.Equal("3", bubble.Find("IncomeRow/text0").GetComponent<Text>().text);
            Assert.Same(LevelBuilder.Icon("food"), bubble.Find("IncomeRow/image0").GetComponent<Image>().sprite);

            Driver.Exit(level.Farm.gameObject);
            // Leaving the building drops the bubble to depth -100 at once.
            Assert.Equal(-100f, bubble.position.z);
            NoErrors();
        }

        [Fact]
        public void GatheredResourcesRaiseTheCountersFloatUpAndItemsGoToTheInventory()
        {
            // A 1×1 sprite made in the test and not one of the LevelBuilder icons; it is counted
            // in the inventory but never gets a visible slot.
            var hidden = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            var level = Play(1, b =>
            {
                // The forest's first state now also yields one amulet and one hidden item along
                // with its wood.
                var income = b.Forest.GetComponent<StateController>().States[0].Incom.Resources;
                income.AddResource(LevelBuilder.Icon("amulet"), 1);
                income.AddResource(hidden, 1);
            });
            StartPlaying();
            Click(level.Forest);
            // Both items are in the inventory while wood is still 10, so items are recorded before
            // the carried wood lands.
            Assert.True(Driver.RunUntil(() => level.Resources.GetInventoryObjectCount(hidden) == 1, 10f));
            Assert.Equal("10", level.Counters[1].text);

            Assert.True(Driver.RunUntil(() => level.Counters[1].text == "15", 10f));
            var slot = level.Inventory.GetChild(0);
            Assert.True(slot.gameObject.activeSelf);
            Assert.Same(LevelBuilder.Icon("amulet"), slot.Find("icon").GetComponent<Image>().sprite);
            Assert.Equal("1", slot.GetComponentInChildren<Text>().text);
            Assert.False(level.Inventory.GetChild(1).gameObject.activeSelf);
            var inventory = level.Controller.GetComponent<CUIinventory>();
            // Disabling and re-enabling the inventory component rebuilds its view, and the amulet
            // must still be in the first slot.
            inventory.enabled = false;
            inventory.enabled = true;
            Assert.Same(LevelBuilder.Icon("amulet"), slot.Find("icon").GetComponent<Image>().sprite);
            // Collects only floating income labels that have text, skipping empty ones.
            Text[] Floating() => level.IncomeTexts.GetComponentsInChildren<Text>().Where(t => t.text != "").ToArray();
            var texts = Floating();
            // When the wood lands, one "5" label with the wood icon floats; 0.6 s later a "1"
            // label joins it and the first has moved up, and 3 s after that all are gone.
            Assert.Equal(new[] { "5" }, texts.Select(t => t.text));
            Assert.Same(LevelBuilder.Icon("wood"), texts.First().transform.Find("icon").GetComponent<Image>().sprite);
            float y = texts.First().transform.position.y;
            Driver.Run(0.6f);
            Assert.Equal(new[] { "5", "1" }, Floating().Select(t => t.text));
            Assert.True(texts.First().transform.position.y > y);
            Driver.Run(3f);
            Assert.Empty(Floating());
            NoErrors();
        }

        [Fact]
        public void MeetingEveryObjectiveWinsTheLevelPlaysTheEndDialogAndTheFinaleAndShowsTheResult()
        {
            // The feast building carries FinishLevel, and its 1-second finish_dance state is the
            // finale run after the win.
            InteractableObject feast = null;
            var level = Play(1, b =>
            {
                feast = b.Building("feast", new Vector3(0, 3), LevelBuilder.State("finish_dance", LevelBuilder.Res(), LevelBuilder.Res(), 1f));
                feast.gameObject.AddComponent<FinishLevel>();
            });
            StartPlaying();
            // Level 1 has no gold-time config here, so the timing medals stay hidden.
            Assert.False(level.Timing.medalImages[0].gameObject.activeInHierarchy);
            // The goal list has three rows; the third is empty and hidden.
            Assert.Equal(new[] { "Build a farm: 1", "Gather wood: 15", "" }, level.Goals.Select(t => t.text.Trim()));
            Assert.False(level.Goals[2].gameObject.activeSelf);

            // The farm costs 5 wood and the forest gives 5, so wood reads 10 again once the forest
            // income is home.
            Click(level.Farm);
            Click(level.Forest);
            Assert.True(Driver.RunUntil(() => level.Counters[1].text == "10", 10f));
            Assert.True(Driver.RunUntil(() => !level.Goals[1].gameObject.activeSelf, 10f));
            // Once the farm goal is met, the rows shift: the wood goal moves up to row 0 and row 1
            // hides.
            Assert.Equal("Gather wood: 15", level.Goals[0].text.Trim());
            Assert.False(level.DialogPanel.gameObject.activeSelf);

            // The second forest run takes wood to 15, meeting the last goal, which opens the end
            // dialog and turns off the farm's collider.
            Click(level.Forest);
            Assert.True(Driver.RunUntil(() => level.DialogPanel.gameObject.activeSelf, 10f));
            Assert.Equal("15", level.Counters[1].text);
            Assert.Equal("The village will not starve this year.", level.DialogPanel.GetComponentInChildren<Text>().text);
            Assert.False(level.Farm.GetComponent<Collider2D>().enabled);
            // Ten seconds with the end dialog open neither shows the result nor runs the finale,
            // whose state is still set.
            Driver.Run(10f);
            Assert.False(level.Result.gameObject.activeSelf);
            Assert.NotNull(feast.GetComponent<StateController>().CurrentState);

            // Closing the end dialog restores time; the 1-second finale state then ends within 2 s
            // and hides the feast's marker.
            Driver.Click(level.DialogNext);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Driver.RunUntil(() => feast.GetComponent<StateController>().CurrentState == null, 2f));
            Assert.False(feast.transform.Find("marker_V(Clone)").GetComponent<SpriteRenderer>().enabled);
            // The result panel stays hidden 6 s after the finale and is shown by 8 s.
            Driver.Run(6f);
            Assert.False(level.Result.gameObject.activeSelf);
            Driver.Run(2f);
            Assert.True(level.Result.gameObject.activeSelf);
            Assert.Equal("Level 1", level.Result.title.text);
            // A win in under a minute reads as "0:" followed by two digits of seconds.
            Assert.Matches(@"^Time: 0:[0-5]\d$", level.Result.time_text.text);
            var medals = level.Result.transform.Find("medals");
            // Children 3 to 5 of "medals" are the three medal images; all three are visible, and 3
            // is saved for level 1.
            Assert.All(new[] { 3, 4, 5 }, i => Assert.NotEqual(0f, medals.GetChild(i).GetComponent<Image>().color.a));
            Assert.Equal(3, ProfileProperty.GetLevelMedal(1));
            Driver.Click(level.Result.transform.Find("continue_button").gameObject);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "MapScene", 10f));
            NoErrors();
        }

        [Fact]
        public void TheMedalsDrainWithTimeAndTheResultSavesTheMedalForTheDifficulty()
        {
            // Normal difficulty and a gold-time list whose entry at index 2, level 2's number, is
            // 20 s.
            var level = Play(2, b =>
            {
                ProfileManager.CurrentProfileDifficulty = DIFFICULTY_NAMES.NORMAL;
                Driver.Add<CLevelsConfig>(LevelBuilder.Go("LevelsConfig", null), ("LevelsGoldTime", new System.Collections.Generic.List<float> { 0, 0, 20 })).gameObject.SetActive(true);
            });
            StartPlaying();
            var medals = level.Timing.medalImages;
            Assert.True(medals.All(m => m.gameObject.activeInHierarchy));
            Driver.Run(5f);
            // Five seconds before any click leave the gold medal full, so the medal clock starts
            // on the first click.
            Assert.Equal(1f, medals[2].fillAmount);

            Click(level.Forest);
            Driver.Run(10f);
            // Ten of the 20 gold seconds leave the gold fill at half; by 20.5 s the medal drops to
            // 2 and the gold image hides.
            Assert.Equal(0.5f, medals[2].fillAmount, 1);
            Driver.Run(10.5f);
            Assert.Equal(2, level.Timing.medal);
            Assert.False(medals[2].gameObject.activeSelf);
            Driver.Run(40f);
            // Forty seconds into the silver medal's time its fill is also about half.
            Assert.Equal(0.5f, medals[1].fillAmount, 1);

            // Clicking the farm wins level 2: the result shows silver (child 4) and leaves child 5
            // transparent.
            Click(level.Farm);
            Assert.True(Driver.RunUntil(() => level.Result.gameObject.activeSelf, 15f));
            Assert.Equal(2, level.Timing.medal);
            var shown = level.Result.transform.Find("medals");
            Assert.NotEqual(0f, shown.GetChild(4).GetComponent<Image>().color.a);
            Assert.Equal(0f, shown.GetChild(5).GetComponent<Image>().color.a);
            // Reloading the profile shows that the medal was written to storage; it is stored per
            // difficulty, so HARD reads 0.
            ProfileManager.LoadProfile(ProfileManager.GetCurrentProfileName());
            Assert.Equal(2, ProfileProperty.GetLevelMedal(2));
            ProfileManager.CurrentProfileDifficulty = DIFFICULTY_NAMES.HARD;
            Assert.Equal(0, ProfileProperty.GetLevelMedal(2));
            NoErrors();
        }

        [Fact]
        public void TheInGameMenuPausesAndRestartsAndTheResultContinuesToTheNextCartoon()
        {
            // Sets next_cartoon so the result's continue button leads to that scene.
            var level = Play(2, b => b.Config.next_cartoon = "Cartoon_1");
            StartPlaying();
            // The one looping audio source is the level music.
            var music = Object.FindObjectOfType<SoundManager>().GetComponents<AudioSource>().Single(s => s.loop);
            Assert.Equal("Level2", music.clip.name);
            // The menu pauses both the time scale and the music; Escape closes it and resumes
            // both.
            Driver.Click(level.Controller.transform.Find("menu_button").gameObject);
            Assert.True(level.InGameMenu.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(music.isPaused);
            Driver.PressKey(KeyCode.Escape);
            Assert.False(level.InGameMenu.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(music.isPaused);

            Driver.Click(level.Controller.transform.Find("menu_button").gameObject);
            // Restart asks for confirmation first; yes reloads the scene, which the test sees as a
            // new controller instance.
            Driver.Click(level.InGameMenu.transform.Find("Restart").gameObject);
            var confirm = level.InGameMenu.transform.Find("simple_panel");
            Assert.True(confirm.gameObject.activeSelf);
            Driver.Click(confirm.Find("yes_button").gameObject);
            Assert.True(Driver.RunUntil(() => CLevelController.Instance != null && CLevelController.Instance != level.Controller, 10f));
            Assert.Equal("Level_2", Driver.ActiveScene);
            // Lets the reloaded scene run two frames before the intro is dismissed again.
            Driver.Frames(2);

            StartPlaying();
            // Level, not the local level, is used from here because it refers to the reloaded
            // scene's objects.
            Click(Level.Farm);
            Assert.True(Driver.RunUntil(() => Level.Result.gameObject.activeSelf, 15f));
            Driver.Click(Level.Result.transform.Find("continue_button").gameObject);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "Cartoon_1", 10f));
            // With a cartoon next, the profile stores MapScene as the scene to open after it.
            Assert.Equal("MapScene", ProfileManager.GetString("AfterCartooneScene"));
            NoErrors();
        }

        [Fact]
        public void TheWeatherCyclesFromTheFirstClickAndTheIndicatorShowsItAndTheTimeLeft()
        {
            var level = Play(1, b =>
            {
                // A 30 s day followed by a 20 s night; the icons go into the indicator's private
                // _icons dictionary.
                b.Config.WeatherCycles.Add(new WeatherData { Weather = WeatherTypes.Day, Duration = 30 });
                b.Config.WeatherCycles.Add(new WeatherData { Weather = WeatherTypes.Night, Duration = 20 });
                var icons = Driver.Get<WeatherTypeToIconDictionary>(b.Weather, "_icons");
                icons.Add(WeatherTypes.Day, LevelBuilder.Icon("day"));
                icons.Add(WeatherTypes.Night, LevelBuilder.Icon("night"));
            });
            StartPlaying();
            var icon = level.Weather.transform.Find("icon").GetComponent<Image>();
            var bar = level.Weather.transform.Find("bar").GetComponent<Image>();
            Driver.Run(5f);
            // Before the first click the indicator shows no icon and a full gray bar, so the
            // weather clock is not running.
            Assert.Null(icon.sprite);
            Assert.Equal(Color.gray, bar.color);
            Assert.Equal(1f, bar.fillAmount);

            Click(level.Forest);
            // The first click starts the day: 15 s leave the bar at half, 30 s bring the night, 10
            // s into the night it is at half, and 20 s more bring the day back, so the cycle
            // loops.
            Assert.Same(LevelBuilder.Icon("day"), icon.sprite);
            Assert.Equal(Color.white, bar.color);
            Driver.Run(15f);
            Assert.Equal(0.5f, bar.fillAmount, 1);
            Driver.Run(15f);
            Assert.Same(LevelBuilder.Icon("night"), icon.sprite);
            Driver.Run(10f);
            Assert.Equal(0.5f, bar.fillAmount, 1);
            Driver.Run(10f);
            Assert.Same(LevelBuilder.Icon("day"), icon.sprite);
            NoErrors();
        }

        [Fact]
        public void ATimeStateStartsOnAClickOrByItselfAndEndsAfterItsTime()
        {
            InteractableObject mill = null;
            // Grind (2 wood, 2 s) and dry (3 s) are time states that need no one; ready needs a
            // worker.
            var level = Play(1, b => mill = b.Building("mill", LevelBuilder.Points[5],
                LevelBuilder.State("grind", LevelBuilder.Res(("wood", 2)), LevelBuilder.Res(), 2f, E_PEOPLE_TYPE.E_TIME),
                LevelBuilder.State("dry", LevelBuilder.Res(), LevelBuilder.Res(), 3f, E_PEOPLE_TYPE.E_TIME),
                LevelBuilder.State("ready", LevelBuilder.Res(), LevelBuilder.Res(), 1f, E_PEOPLE_TYPE.E_WORKER)));
            StartPlaying();
            var states = mill.GetComponent<StateController>();
            Click(mill);
            // The click pays 2 wood (10 to 8) and starts work without sending any worker.
            Assert.Equal("8", level.Counters[1].text);
            Assert.True(mill.IsWorkInProgress);
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);
            Driver.Run(1.9f);
            Assert.Equal("grind", states.CurrentState.StateName);
            Driver.Run(0.2f);
            // Grind ends at 2 s and dry starts by itself; after 3 s more ready begins, and it does
            // not run because it waits for a worker.
            Assert.Equal("dry", states.CurrentState.StateName);
            Assert.True(mill.IsWorkInProgress);
            Driver.Run(3f);
            Assert.Equal("ready", states.CurrentState.StateName);
            Assert.False(mill.IsWorkInProgress);
            NoErrors();
        }

        [Fact]
        public void ABuildingBehindABlockerRefusesTheClickShowsTheStepsToTheBlockerAndFlashesIt()
        {
            InteractableObject rock = null, well = null;
            var level = Play(1, b =>
            {
                // The well's point at (4, 0.5) is joined only to vertex 2, so reaching it means
                // passing the rock.
                b.Graph.points.Add(new GraphVertice { point = new Vector3(4, 0.5f) });
                b.Graph.edges.Add(new Edge { start = 2, end = 7 });
                // Clearing the rock costs 9 stone, which the level does not have.
                rock = b.Building("rock", LevelBuilder.Points[2], LevelBuilder.State("clear", LevelBuilder.Res(("stone", 9)), LevelBuilder.Res(), 1f, E_PEOPLE_TYPE.E_WORKER));
                Driver.Set(rock, "dangerWeight", 1);
                well = b.Building("well", new Vector3(4, 0.5f), LevelBuilder.State("dig", LevelBuilder.Res(("wood", 2)), LevelBuilder.Res(), 1f, E_PEOPLE_TYPE.E_WORKER));
            });
            StartPlaying();
            var tint = rock.GetComponentInChildren<HitImage>();
            Click(well);
            // The well click is refused: wood stays at 10 and no worker leaves.
            Assert.Equal("10", level.Counters[1].text);
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);
            var steps = GameObject.Find("Waypoints").transform;
            // Of the waypoint markers only child 1 is shown, marking the step to the blocker.
            Assert.True(steps.GetChild(1).gameObject.activeSelf);
            Assert.False(steps.GetChild(0).gameObject.activeSelf);
            Assert.False(steps.GetChild(2).gameObject.activeSelf);
            Driver.Run(0.2f);
            // After 0.2 s the rock's tint differs from its normal color, so it is flashing.
            Assert.NotEqual(tint.GetNormalColor(), tint.TintColor);
            NoErrors();
        }

        [Fact]
        public void ARightClickWhenOnlyTheSecondSlotsWorkerHasArrivedRefundsAndFreesBothWorkers()
        {
            InteractableObject hall = null;
            var level = Play(1, b =>
            {
                // A second base at Points[6] with one valkyrie, so the hall can take one valkyrie
                // and one worker.
                b.AddBase("valhalla", LevelBuilder.Points[6], b.Worker("valkyrie", E_PEOPLE_TYPE.E_VALKYRIE), 1);
                // The hall costs 4 wood, yields 5 food, runs 2 s and needs a valkyrie in the first
                // slot and a worker in the second.
                hall = b.Building("hall", LevelBuilder.Points[1], LevelBuilder.State("feast", LevelBuilder.Res(("wood", 4)), LevelBuilder.Res(("food", 5)), 2f,
                    E_PEOPLE_TYPE.E_VALKYRIE, E_PEOPLE_TYPE.E_WORKER));
            });
            StartPlaying();
            Click(hall);
            var walking = Object.FindObjectsOfType<CWorker>().Where(w => w.GetTarget() != null).ToArray();
            Assert.Equal(2, walking.Length);
            var worker = walking.Single(w => w.hero_type == E_PEOPLE_TYPE.E_WORKER);
            // Waits until the worker, from the second slot, stands at x 2, while both workers
            // still hold their targets.
            Assert.True(Driver.RunUntil(() => Mathf.Abs(worker.transform.position.x - 2) < 0.01f, 3f));
            Assert.All(walking, w => Assert.NotNull(w.GetTarget()));

            // A right click now refunds the 4 wood and frees both, and both walk home within 10 s.
            Click(hall, 1);
            Assert.Equal("10", level.Counters[1].text);
            Assert.All(walking, w => Assert.Null(w.GetTarget()));
            Assert.True(Driver.RunUntil(() => walking.All(w => w.IsInHome()), 10f));

            Click(hall);
            // A fresh click afterwards runs the hall's only state to the end, leaving no current
            // state.
            Assert.True(Driver.RunUntil(() => hall.GetComponent<StateController>().CurrentState == null, 10f));
            NoErrors();
        }

        [Fact]
        public void ARightClickOnARedirectedObjectRefundsItsPrice()
        {
            InteractableObject gate = null;
            var level = Play(1, b =>
            {
                // The gate uses the redirecting interaction controller, and its left-down event is
                // wired to the gate's own HandleInteraction.
                gate = b.Building<InteractionControllerRedirect>("gate", LevelBuilder.Points[1], LevelBuilder.State("open", LevelBuilder.Res(("wood", 4)), LevelBuilder.Res(), 2f, E_PEOPLE_TYPE.E_WORKER));
                Driver.Get<UnityEngine.Events.UnityEvent>(gate.GetComponent<InteractionController>(), "MouseLeftDownInteraction").AddListener(gate.HandleInteraction);
            });
            StartPlaying();
            Click(gate);
            // Left click pays 4 wood (10 to 6), right click gives it back, and no worker is left
            // with a target.
            Assert.Equal("6", level.Counters[1].text);
            Click(gate, 1);
            Assert.Equal("10", level.Counters[1].text);
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);
            NoErrors();
        }

        [Fact]
        public void AWorseReplayKeepsTheBestMedalAndAResultShowsAtLeastOneMedal()
        {
            Play(2, b =>
            {
                ProfileManager.CurrentProfileDifficulty = DIFFICULTY_NAMES.NORMAL;
                // If a levels config is already in place it is reused.
                if (!CLevelsConfig.Instance)
                    Driver.Add<CLevelsConfig>(LevelBuilder.Go("LevelsConfig", null), ("LevelsGoldTime", new System.Collections.Generic.List<float> { 0, 0, 20 })).gameObject.SetActive(true);
            });
            StartPlaying();
            Click(Level.Farm);
            Assert.True(Driver.RunUntil(() => Level.Result.gameObject.activeSelf, 15f));
            // A quick first win saves 3 medals for level 2.
            Assert.Equal(3, ProfileProperty.GetLevelMedal(2));

            // The result's Restart reloads the level; the wait ends when the new start panel
            // shows.
            Driver.Click(Level.Result.transform.Find("Restart").gameObject);
            Assert.True(Driver.RunUntil(() => Level.Result != null && Level.StartPanel.gameObject.activeSelf, 10f));
            Driver.Frames(2);
            StartPlaying();
            Click(Level.Forest);
            // After 165 s on the clock every medal has drained, so Timing.medal reads 0.
            Driver.Run(165f);
            Assert.Equal(0, Level.Timing.medal);
            Click(Level.Farm);
            Assert.True(Driver.RunUntil(() => Level.Result.gameObject.activeSelf, 15f));
            var shown = Level.Result.transform.Find("medals");
            // Even at 0 the result shows one medal (child 3 only), and the saved best of 3 is
            // kept.
            Assert.Equal(new[] { 1f, 0f, 0f }, new[] { 3, 4, 5 }.Select(i => shown.GetChild(i).GetComponent<Image>().color.a));
            Assert.Equal(3, ProfileProperty.GetLevelMedal(2));
            NoErrors();
        }
    }
}
