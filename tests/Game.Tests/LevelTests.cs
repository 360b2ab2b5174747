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
            var level = Play(1);
            var workers = Object.FindObjectsOfType<CWorker>();
            Assert.Equal(2, workers.Length);
            Assert.All(workers, w => Assert.Equal(LevelBuilder.Points[0].x, w.transform.position.x, 3));
            Assert.Equal(2, level.Base.transform.Find("workers").GetComponentsInChildren<CImageHolder>().Length);
            Assert.Equal(new[] { "10", "10", "0", "0", "0" }, level.Counters.Select(t => t.text));
            Assert.Equal(0f, Time.timeScale);

            var content = level.StartPanel.transform.Find("content");
            Assert.True(level.StartPanel.gameObject.activeSelf);
            Assert.Equal("Level 1", content.Find("Episode").GetComponent<Text>().text);
            Assert.Equal("Every saga begins with a single step.", content.Find("Level_text").GetComponent<Text>().text);
            var goals = content.Find("Goals");
            Assert.Equal("Build a farm: 1", goals.Find("goal1").GetComponent<Text>().text);
            Assert.Equal("Gather wood: 15", goals.Find("goal2").GetComponent<Text>().text);
            Assert.False(goals.Find("goal3").gameObject.activeSelf);

            Driver.Click(level.StartButton);
            Assert.False(level.StartPanel.gameObject.activeSelf);
            var left = level.DialogPanel.transform.Find("LeftReplica");
            var right = level.DialogPanel.transform.Find("RightReplica");
            Assert.True(left.gameObject.activeSelf);
            Assert.False(right.gameObject.activeSelf);
            Assert.Equal("Winter is near and the stores are empty.", left.GetComponentInChildren<Text>().text);
            Assert.True(left.Find("place").GetChild(0).GetComponent<Animator>().GetBool("Talk"));
            Driver.Run(1f);
            Assert.Equal(0f, Time.timeScale);

            Driver.Click(level.DialogNext);
            Assert.False(left.gameObject.activeSelf);
            Assert.Equal("Then we build a farm before the snow.", right.GetComponentInChildren<Text>().text);
            Driver.Click(level.DialogNext);
            Assert.False(level.DialogPanel.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }
    
        [Fact]
        public void AClickedBuildingIsPaidAndAWorkerWalksAroundTheBlockerWorksAndCarriesTheIncomeHome()
        {
            var level = Play(1, b => Driver.Set(b.Building("rock", LevelBuilder.Points[2],
                LevelBuilder.State("clear", LevelBuilder.Res(("stone", 99)), LevelBuilder.Res(), 1f, E_PEOPLE_TYPE.E_WORKER)), "dangerWeight", 1));
            StartPlaying();
            var farm = level.Farm.GetComponent<StateController>();
            var marker = level.Farm.transform.Find("marker_V(Clone)").gameObject;

            Click(level.Farm);
            Assert.Equal("5", level.Counters[1].text);
            Assert.True(marker.activeSelf);
            var worker = Object.FindObjectsOfType<CWorker>().Single(w => w.GetTarget() != null);
            Click(level.Farm, 1);
            Assert.Equal("10", level.Counters[1].text);
            Assert.False(marker.activeSelf);
            Assert.Null(worker.GetTarget());
            Assert.True(Driver.RunUntil(worker.IsInHome, 5f));

            Click(level.Farm);
            worker = Object.FindObjectsOfType<CWorker>().Single(w => w.GetTarget() != null);
            var path = new System.Collections.Generic.List<Vector3>();
            Assert.True(Driver.RunUntil(() => { path.Add(worker.transform.position); return farm.CurrentState.Progres > 0; }, 10f));
            Assert.Contains(path, p => Mathf.Abs(p.x - 4) < 0.1f && Mathf.Abs(p.y - 3) < 0.1f);
            Assert.DoesNotContain(path, p => Mathf.Abs(p.x - 4) < 0.5f && Mathf.Abs(p.y - 1) < 0.5f);
            Assert.Equal(6f, worker.transform.position.x, 2);
            Assert.Equal("build", farm.CurrentState.StateName);
            Driver.Run(1.9f);
            Assert.Equal("build", farm.CurrentState.StateName);
            Driver.Run(0.2f);
            Assert.Equal("field", farm.CurrentState.StateName);
            Assert.Equal("10", level.Counters[0].text);
            Assert.True(Driver.RunUntil(() => level.Counters[0].text == "13", 10f));
            Assert.Equal(0f, worker.transform.position.x, 2);

            var rock = GameObject.Find("rock").GetComponent<InteractableObject>();
            Driver.Enter(rock.gameObject);
            Driver.Run(0.3f);
            Click(rock);
            Assert.Equal(new[] { "13", "5", "0", "0", "0" }, level.Counters.Select(t => t.text));
            Assert.DoesNotContain(Object.FindObjectsOfType<CWorker>(), w => w.GetTarget() != null);
            var deficit = level.Bubble.transform.Find("bubble_area/bubble/NeedRowDeficit");
            Assert.True(deficit.gameObject.activeSelf);
            Assert.Equal("99", deficit.Find("text0").GetComponent<Text>().text);
            Assert.Equal(-25f, level.Bubble.bubble.transform.position.z);
            NoErrors();
        }
    }
}
