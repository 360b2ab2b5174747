using System.Linq;
using game;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host.Scenes;

namespace Game.Tests
{
    public class LevelFeatureTests : GameTest
    {
        /// <summary>A tutorial arrow prefab (the arrow image under a holder), kept under an inactive root.</summary>
        static CTutorialArrow ArrowPrefab()
        {
            var prefab = Ui<RectTransform>("arrow_prefab", Driver.Object("prefabs").transform);
            Ui<Image>("arrow", prefab.transform);
            return prefab.gameObject.AddComponent<CTutorialArrow>();
        }

        [Fact]
        public void AfterAMedalOnLevelFiveTheMapShowsItsArrowsOnceAndStoresThatTheyWereShown()
        {
            Boot();
            Button mahjong = null;
            GameObject tutor = null;
            Driver.RegisterScene("MapScene", () =>
            {
                var prefab = ArrowPrefab();
                var map = Driver.Object("Map", null, true);
                mahjong = Ui<Button>("Mahjong", map.transform);
                tutor = Driver.Object("tutor", map.transform, true);
                Driver.Add<TutorCostil>(Driver.Object("hint", tutor.transform, true), ("_tutor", tutor), ("TutorialArrowPrefrab", prefab),
                    ("TutorialArrowConfigs", new[] { new TutorialArrowConfig { tipButton = mahjong } })).gameObject.SetActive(true);
                tutor.SetActive(true);
                map.SetActive(true);
            });
            ProfileProperty.SetLevelMedal(5, 1);
            Driver.LoadScene("MapScene");
            Driver.Frames(2);
            Assert.Empty(Driver.Exceptions);
            var arrow = tutor.GetComponentInChildren<CTutorialArrow>();
            Assert.True(arrow.IsVisible());
            Assert.Equal(1, ProfileProperty.GetAchiment("madjong1322"));
            Driver.Run(5.1f);
            Assert.True(tutor == null);

            Driver.LoadScene("MapScene");
            Driver.Frame();
            Assert.True(tutor == null);
        }

        [Fact]
        public void ThePuzzlePictureLightsThePiecesFoundAndClearsTheAttentionFlag()
        {
            Boot();
            ProfileProperty.SetOwlLevel(2, 1);
            ProfileProperty.SetPuzzleAttetion(true);
            var scene = Driver.Object("puzzle", null, true);
            var parts = Driver.Object("parts", scene.transform, true);
            var grey = new Color(0.2f, 0.2f, 0.2f);
            var pieces = new[] { 1, 2 }.Select(n => Ui<Image>("Owl(" + n + ")", parts.transform)).ToArray();
            foreach (var piece in pieces) piece.color = grey;
            Driver.Add<PuzzleScene>(scene, ("partsHolder", parts));
            parts.SetActive(true);
            scene.SetActive(true);
            Driver.Frame();
            Assert.Equal(grey, pieces[0].color);
            Assert.Equal(Color.white, pieces[1].color);
            Assert.Equal(0, ProfileProperty.GetPuzzleAttetion());
        }
    }
}
