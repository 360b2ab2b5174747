/*
 * Tests the mahjong minigame on boards built in code. Play boots the game, registers Build as the
 * builder for the Level_12 scene and loads it. Build creates the result panel, the shuffle button
 * and one layer object per array, each laid out as a grid of tiles. Tiles are stored in _tiles in
 * the order they are made, layer by layer, and every test names tiles by that index. The helpers
 * read a tile's selection color to tell selected from flashing, and its active flag to tell
 * whether it has been removed.
 */
using System.Collections.Generic;
using System.Linq;
using Majong;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using game;
using static Host.Scenes;

namespace Game.Tests
{
    public class MahjongTests : GameTest
    {
        const int Level = 12;
        const string Scene = "Level_12";
        /// <summary>
        /// The tint of tiles on a layer that is not yet lit.
        /// </summary>
        static readonly Color Dark = CommonIncludes.ConvertColor(170, 170, 130, 255);

        // The Mahjong scene's objects, as its scene file would hold them (filled when the scene loads).
        MajongController _game;
        CLevelResult _result;
        CLevelConfig _config;
        Button _shuffle;
        /// <summary>
        /// Index order runs over all layers: with width 2 and layers {2,3,3,2} and {1,1,0,0}, tiles
        /// 0–3 are the bottom layer and 4–7 the top.
        /// </summary>
        readonly List<MajongChip> _tiles = new List<MajongChip>();

        /// <summary>Boots, then loads the board: layers from the bottom up, each a row-major grid of
        /// tile types, 0 for an empty (inactive) slot; a tile lies over the one in the same cell below.</summary>
        void Play(int width, params int[][] layers)
        {
            Boot();
            Driver.RegisterScene(Scene, () => Build(width, layers));
            // Set before loading so the result saves its medal under level 12.
            GameController.CurrentLevelNumber = Level;
            Driver.LoadScene(Scene);
            Driver.Frame();
        }

        void Build(int width, int[][] layers)
        {
            // Cleared on each build so a reloaded scene starts indexing from 0 again.
            _tiles.Clear();
            var ui = Driver.Object("Minigame_Interface", null, true);
            ui.AddComponent<MajongTimer>();
            var panel = Driver.Object("level_result_panel", ui.transform, true);
            _result = Driver.Add<CLevelResult>(panel, ("title", Ui<Text>("title", panel.transform)), ("time_text", Ui<Text>("time", panel.transform)));
            var medals = Driver.Object("medals", panel.transform, true);
            // Six medal images; MedalShown reads children 3 to 5.
            for (int i = 0; i < 6; i++) Ui<Image>("medal" + i, medals.transform);
            medals.SetActive(true);
            _shuffle = Ui<Button>("Shuffle", ui.transform);

            var root = Driver.Object("Majong");
            var layerObjects = new List<GameObject>();
            for (int l = 0; l < layers.Length; l++)
            {
                var layer = Driver.Object("Layer" + l, root.transform);
                for (int s = 0; s < layers[l].Length; s++)
                    Tile(layer.transform, layers[l][s], new Vector3(s % width * 1.2f, -(s / width) * 1.2f));
                layer.SetActive(true);
                layerObjects.Add(layer);
            }
            // The controller's fields are set by name: the layers, the grid width, the result
            // panel and both sounds.
            _game = Driver.Add<MajongController>(root, ("Layers", layerObjects), ("LayerFullWidth", width), ("LevelResultPanel", _result),
                ("ChipClick", Resources.Load<AudioClip>("Majong/click")), ("EndGame", Resources.Load<AudioClip>("Majong/end")));
            _config = root.AddComponent<CLevelConfig>();
            _shuffle.onClick.AddListener(_game.RearrangeTest);
            ui.SetActive(true);
            // Both roots are activated only after every field is set.
            root.SetActive(true);
        }

        void Tile(Transform layer, int type, Vector3 at)
        {
            var go = Driver.Object("chip", layer);
            go.transform.localPosition = at;
            var image = go.AddComponent<SpriteRenderer>();
            if (type > 0) image.sprite = Resources.Load<Sprite>("Majong/chip_" + type);
            go.AddComponent<BoxCollider2D>();
            var selection = Driver.Object("selection", go.transform);
            selection.SetActive(true);
            _tiles.Add(Driver.Add<MajongChip>(go, ("ChipImage", image), ("SelectionImage", selection.AddComponent<SpriteRenderer>())));
            go.SetActive(type > 0);
        }

        void Click(int tile) => Driver.Click(_tiles[tile]);
        /// <summary>
        /// Selected means a visible selection with green at 1; Flashing means a visible one with
        /// green below 0.5.
        /// </summary>
        bool Selected(int tile) => _tiles[tile].SelectionImage.color.a > 0 && _tiles[tile].SelectionImage.color.g == 1;
        bool Flashing(int tile) => _tiles[tile].SelectionImage.color.a > 0 && _tiles[tile].SelectionImage.color.g < 0.5f;
        bool Gone(int tile) => !_tiles[tile].gameObject.activeSelf;
        string Face(int tile) => _tiles[tile].ChipImage.sprite.name;
        bool MedalShown(int i) => _result.transform.Find("medals").GetChild(i).GetComponent<Image>().color.a > 0;

        [Fact]
        public void PlayingTheBoardToTheEndRemovesMatchedPairsLightsTheLayerBelowAndShowsAndSavesTheResult()
        {
            // Bottom layer 2 3 / 3 2; the top layer's two 1s lie over the first row.
            Play(2, new[] { 2, 3, 3, 2 }, new[] { 1, 1, 0, 0 });
            // The whole bottom layer is Dark while the top still holds tiles, even tile 2, which
            // nothing covers.
            Driver.Run(5.5f);
            Assert.Equal(Dark, _tiles[2].ChipImage.color);

            // Tile 0 lies under tile 4 and flashes instead of being selected.
            Click(0);
            Assert.True(Flashing(0));
            Click(3);
            Assert.True(Selected(3));
            Assert.False(_tiles[3].IsCompleted);
            // Tiles 3 (type 2) and 2 (type 3) differ, so the selection moves to tile 2 with no
            // match.
            Click(2);
            Assert.False(Selected(3));
            Assert.True(Selected(2));

            Click(4);
            Click(5);
            Driver.Run(1.6f);
            // The top pair is gone 1.6 s after matching, and the bottom layer turns white.
            Assert.True(Gone(4) && Gone(5));
            Assert.Equal(Color.white, _tiles[2].ChipImage.color);

            Click(0);
            Click(3);
            Click(1);
            Click(2);
            Assert.False(_result.gameObject.activeSelf);
            Driver.Run(1.6f);
            Assert.True(Enumerable.Range(0, 4).All(Gone));
            Assert.True(_result.gameObject.activeSelf);
            // 7 s: 5.5 s of waiting plus 1.6 s before the last pair is clicked.
            Assert.Equal("Time: 0:07", _result.time_text.text);
            Assert.True(MedalShown(5));
            Assert.Equal(3, ProfileProperty.GetLevelMedal(Level));
            Assert.Empty(Driver.Exceptions);
        }

        [Fact]
        public void TheShuffleButtonDealsAFreePairAndIsLockedForASecond()
        {
            // A row 1 2 1 2: only the ends are free, and they differ.
            Play(4, new[] { 1, 2, 1, 2 });
            Driver.Click(_shuffle);
            Driver.Run(0.4f);
            // 0.4 s after the shuffle, the two end tiles share a face.
            Assert.Equal(Face(0), Face(3));

            Click(0);
            // A second shuffle within a second of the first does nothing, so tile 0 stays selected
            // and matches tile 3.
            Driver.Click(_shuffle);
            Assert.True(Selected(0));
            Click(3);
            Assert.True(_tiles[0].IsCompleted && _tiles[3].IsCompleted);

            Driver.Run(1f);
            Click(1);
            // Once the second has passed, the shuffle works again and clears tile 1's selection.
            Driver.Click(_shuffle);
            Assert.False(Selected(1));
            Assert.Empty(Driver.Exceptions);
        }

        [Fact]
        public void LeavingGoesThroughTheLoadingScreenToTheNextCartoonTheMapTheSameLevelOrTheNamedScene()
        {
            Boot();
            Driver.RegisterScene(Scene, () => Build(2, new[] { new[] { 1, 1 } }));
            // Each case names the button, the next_cartoon value and the scene expected after the
            // loading screen.
            foreach (var (button, cartoon, next) in new[] { ("continue_button", "Cartoon_3", "Cartoon_3"), ("continue_button", "", "MapScene"), ("Restart", "", Scene), ("Level_13", "", "Level_13") })
            {
                GameController.CurrentLevelNumber = Level;
                Driver.LoadScene(Scene);
                _config.next_cartoon = cartoon;
                // A button named for the case is added next to the panel, and moveToScene gets
                // that same name.
                var leave = Ui<Button>(button, _result.transform.parent);
                leave.onClick.AddListener(() => _game.moveToScene(button));
                Driver.Click(leave);
                Assert.Equal("LoadingScene", Driver.ActiveScene);
                Assert.True(Driver.RunUntil(() => Driver.ActiveScene == next, 10f));
            }
            Assert.Equal("MapScene", ProfileManager.GetString("AfterCartooneScene"));
            // The last case sets the current level to 13.
            Assert.Equal(13, GameController.CurrentLevelNumber);
            Assert.Empty(Driver.Exceptions);
        }

        [Fact]
        public void ATileBetweenTwoNeighboursIsBlockedUntilOneOfThemGoes()
        {
            // Tile 1 is boxed in by tiles 0 and 2 and flashes; once 0 and 3 match it is free to
            // match tile 2.
            Play(4, new[] { 1, 2, 2, 1 });
            Click(1);
            Assert.True(Flashing(1));
            Click(0);
            Click(3);
            Click(1);
            Assert.True(Selected(1));
            Click(2);
            Assert.True(_tiles[1].IsCompleted && _tiles[2].IsCompleted);
        }

        [Fact]
        public void AMatchThatLeavesNoFreePairReshufflesTheBoard()
        {
            // Matching the ends leaves 2 3 2 3, whose free ends differ, so within 0.4 s the board
            // is reshuffled to give tiles 1 and 4 one face.
            Play(6, new[] { 1, 2, 3, 2, 3, 1 });
            Click(0);
            Click(5);
            Driver.Run(0.4f);
            Assert.Equal(Face(1), Face(4));
            Click(1);
            Click(4);
            Assert.True(_tiles[1].IsCompleted && _tiles[4].IsCompleted);
            Assert.Empty(Driver.Exceptions);
        }

        [Fact]
        public void AMatchThatLeavesOneFreeTileMovesItsTypeToAHiddenTileAndTheBoardCanBeFinished()
        {
            // The bottom layer holds a 1 and a hidden slot; on top a 1 over it, and a pair of 2s.
            Play(2, new[] { 1, 0 }, new[] { 1, 0, 2, 2 });
            Click(4);
            Click(5);
            Driver.Run(1.6f);
            // After the 2s go, the lone top 1 is removed and its type moves to tile 1, now shown
            // as chip_1, while tile 0 lights up.
            Assert.True(Gone(2));
            Assert.False(Gone(1));
            Assert.Equal("chip_1", Face(1));
            Assert.Equal(Color.white, _tiles[0].ChipImage.color);

            Click(0);
            Click(1);
            Driver.Run(1.1f);
            Assert.True(_result.gameObject.activeSelf);
            Assert.Empty(Driver.Exceptions);
        }

        [Fact]
        public void ASlowWinShowsALowerMedalAndKeepsTheBestSaved()
        {
            Play(2, new[] { 1, 1 });
            // Stores a best of 3 before the slow run.
            ProfileProperty.SetLevelMedal(Level, 3);
            Driver.Run(640f, 1f);
            Click(0);
            Click(1);
            Driver.Run(1.1f);
            // After 640 s only one medal shows, and the saved best stays at 3.
            Assert.Equal(new[] { true, false, false }, new[] { 3, 4, 5 }.Select(MedalShown));
            Assert.Equal(3, ProfileProperty.GetLevelMedal(Level));
        }
    }
}
