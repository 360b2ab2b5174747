/*
 * Runs a layered tile-matching board. On Awake it collects the active tiles of every layer, links
 * same-layer neighbours on a grid LayerFullWidth columns wide, and tints every layer but the top.
 * Tiles forward clicks on free tiles to ClickOnChip, which keeps one selected tile, completes
 * matching pairs and updates per-layer counts. After each match it checks whether any free pair
 * remains; if none does, ShuffleLayers reassigns types, preferring swaps that give free tiles a
 * partner. The current layer steps down as layers empty, and the level ends once every counted
 * tile is completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Majong
{
    public class MajongController : MonoBehaviour
    {
        public List<GameObject> Layers;
        public int LayerFullWidth;
        public int DifferentChipTypes;
        public GameObject Fireworks;
        public game.CLevelResult LevelResultPanel;
        public game.Panel InGameMenuPanel;

        /// <summary>
        /// Every tile on the board, completed ones included; completion is read from each tile's
        /// IsCompleted.
        /// </summary>
        private readonly List<MajongChip> allChips = new List<MajongChip>(100);

        MajongChip currentChip;

        /// <summary>
        /// chipCount is the number of active tiles at Awake, and completeChipCount grows by two per
        /// match. layersSize holds the uncompleted count per layer, and currentLayer indexes the
        /// layer shown at full colour.
        /// </summary>
        int chipCount;
        int completeChipCount;
        int[] layersSize;

        int currentLayer;

        public bool Pause { get; set; }
        public bool LevelCompleted { get; private set; }

        bool buttonLocked;



        public AudioClip ChipClick;
        AudioSource audioSorce;

       
        public AudioClip EndGame;

        

        void Awake()
        {
            audioSorce = gameObject.AddComponent<AudioSource>();

            layersSize = new int[Layers.Count];
            // Play starts on the last layer in the list, the top one.
            currentLayer = Layers.Count - 1;

            for (int i = 0; i < Layers.Count; i++)
            {
                // Inactive tiles are included so that index c matches the tile's grid position.
                // Each layer's children must be ordered row by row, LayerFullWidth per row.
                var chips = Layers[i].GetComponentsInChildren<MajongChip>(true);

                for (int c = 0; c < chips.Length; c++)
                {
                    if (chips[c].gameObject.activeSelf)
                    {
                        allChips.Add(chips[c]);
                        layersSize[i]++;
                        chipCount += 1;
                        chips[c].Layer = i;
                        chips[c].Controller = this;


                        // c % LayerFullWidth is the column. With width 4, tile 5 sits in row 1,
                        // column 1 and links to 4 on the left, 6 on the right, 1 above it in the
                        // grid and 9 below. Inactive neighbours are skipped.
                        if ((c % LayerFullWidth != 0) && chips[c - 1].gameObject.activeSelf)
                            chips[c].AddNearChip(chips[c - 1], SIDE.LEFT);

                        if (((c + 1) % LayerFullWidth != 0) && chips[c + 1].gameObject.activeSelf)
                            chips[c].AddNearChip(chips[c + 1], SIDE.RIGHT);

                        // Tiles in the first row have no top neighbour, and tiles whose index plus
                        // the width runs past the array have no bottom neighbour.
                        if (c >= LayerFullWidth && chips[c - LayerFullWidth].gameObject.activeSelf)
                            chips[c].AddNearChip(chips[c - LayerFullWidth], SIDE.TOP);

                        if (c + LayerFullWidth < chips.Length && chips[c + LayerFullWidth].gameObject.activeSelf)
                            chips[c].AddNearChip(chips[c + LayerFullWidth], SIDE.BOTTOM);
                    }
                }
            }

            allChips.ForEach(c => c.UpdateLayerColor(currentLayer));
        }

        public void ClickOnChip(MajongChip chip)
        {
            // Clicking the already selected tile again does nothing.
            if (chip == currentChip) return;

            if (currentChip == null)
            {
                currentChip = chip;
                currentChip.SetSelected(true);
            }
            else
            {
                game.SoundManager.StartSound(this, audioSorce, ChipClick);

                if (currentChip.Type == chip.Type)
                {
                    currentChip.SetCompleted();
                    chip.SetCompleted();

                    // Each tile's own layer is decremented because the pair may span two layers.
                    layersSize[currentChip.Layer]--;
                    layersSize[chip.Layer]--;

                    currentChip = null;

                    completeChipCount += 2;

                    // SetCompleted already removed both tiles from their neighbours' lists, so
                    // this check sees the board after the match.
                    if (!CheckResolvability())
                    {
                        ShuffleLayers();
                    }

                    // Only the current layer is checked, and it steps down one layer per match,
                    // clamped at 0. Emptying layer 2, for example, makes layer 1 full colour.
                    if (layersSize[currentLayer] <= 0)
                    {
                        currentLayer = currentLayer > 0 ? currentLayer - 1 : 0;
                        allChips.ForEach(c => c.UpdateLayerColor(currentLayer));
                    }

                    if (completeChipCount >= chipCount)
                    {
                        FinishGame();
                    }
                }
                else
                {
                    // On a type mismatch the newer tile becomes the selection.
                    currentChip.SetSelected(false);
                    currentChip = chip;
                    currentChip.SetSelected(true);
                }
            }
        }


        void FinishGame()
        {
            LevelCompleted = true;
            // Pause makes tiles ignore clicks; the result panel follows one second later.
            Pause = true;

            game.SoundManager.StartSound(this, audioSorce, EndGame);
            StartCoroutine(game.CommonIncludes.DoAfterSeconds(1, () =>
            {
                LevelResultPanel.Show();

            }));
        }

        public void RearrangeTest()
        {
            // Calls within one second of an accepted call are ignored.
            if (!buttonLocked)
            {
                buttonLocked = true;
                StartCoroutine(game.CommonIncludes.DoAfterSeconds(1f, () =>
                {
                    buttonLocked = false;
                }));

                ShuffleLayers();
            }
        }

        public void ShuffleLayers()
        {
            // The selection is cleared because the selected tile's type may change.
            if (currentChip)
                currentChip.SetSelected(false);

            currentChip = null;
            

            var notCompletedChips = allChips.FindAll(c=> !c.IsCompleted);
            List<MajongChip> activeChips = new List<MajongChip>(notCompletedChips.Count);
            List<MajongChip> disabledChips = new List<MajongChip>(notCompletedChips.Count);

            foreach (var chip in notCompletedChips)
            {
                if (chip.IsActive)
                {
                    activeChips.Add(chip);
                }
                else
                {
                    disabledChips.Add(chip);
                }
            }

            // A single free tile can never be paired, so it is removed and its type moves to a
            // hidden, uncompleted tile of Layers[0] that is switched on in its place.
            if (activeChips.Count == 1)
            {
                activeChips[0].SetCompleted();

                // That tile was skipped in Awake, so its Layer is still 0, matching Layers[0]. Its
                // Start, which runs after activation, reads its type from the sprite set here and
                // finds the tiles above it.
                var chip = new List<MajongChip>(Layers[0].transform.GetComponentsInChildren<MajongChip>(true)).Find(c => !c.gameObject.activeSelf && !c.IsCompleted);
                chip.ChipImage.sprite = activeChips[0].GetTypeS();
                chip.Controller = this;
                chip.gameObject.SetActive(true);

                // Counts follow the move: one fewer on the removed tile's layer and one more on
                // layer 0. completeChipCount is untouched because the removed tile is not counted
                // as completed.
                layersSize[activeChips[0].Layer]--;
                layersSize[chip.Layer]++;
                allChips.Remove(activeChips[0]);
                // The new tile is not added to notCompletedChips, so it is left out of this
                // shuffle.
                allChips.Add(chip);
                notCompletedChips.Remove(activeChips[0]);

                activeChips.Clear();
                disabledChips.Clear();

                allChips.ForEach(c => c.UpdateLayerColor(currentLayer));

                foreach (var chip2 in notCompletedChips)
                {
                    if (chip2.IsActive)
                    {
                        activeChips.Add(chip2);
                    }
                    else
                    {
                        disabledChips.Add(chip2);
                    }
                }
            }

            // Free tiles are handled two at a time: index 0 and a random other one. A coin flip
            // decides which keeps its type (chip2) and which receives that type (chip1).
            while (activeChips.Count > 1)
            {
                int chip1 = 0;
                int chip2 = UnityEngine.Random.Range(1, activeChips.Count);

                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    chip1 = chip2;
                    chip2 = 0;
                }

                bool swapped = false;
                // Looks for a blocked tile with chip2's type and swaps it with chip1. Free A of
                // type 3 and B of type 5, with blocked C of type 5, end up as A type 5 and C type
                // 3, so A and B now match.
                for (int i = 0; i < disabledChips.Count; i++)
                {
                    if (disabledChips[i].Type == activeChips[chip2].Type)
                    {
                        SwapChips(disabledChips[i], activeChips[chip1],true);
                        swapped = true;
                        break;
                    }
                }


                // Without such a blocked tile, the two free tiles just trade types.
                if (!swapped)
                {
                    SwapChips(activeChips[chip1], activeChips[chip2]);
                }

                // The second tile is captured before the first removal, since removing one entry
                // can shift the other's index.
                var secondChip = activeChips[chip2];

                activeChips.Remove(activeChips[chip1]);
                activeChips.Remove(secondChip);
            }

            // A free tile left without a partner joins the blocked tiles.
            disabledChips.AddRange(activeChips);

            // With an odd number left, the last tile has no partner and keeps its type.
            while (disabledChips.Count > 1)
            {
                int chip1 = 0;
                int chip2 = UnityEngine.Random.Range(1, disabledChips.Count);

                // Blocked tiles trade types in random pairs.
                SwapChips(disabledChips[chip1], disabledChips[chip2]);


                var secondChip = disabledChips[chip2];

                disabledChips.Remove(disabledChips[chip1]);
                disabledChips.Remove(secondChip);
            }
        }

        void SwapChips(MajongChip chip1, MajongChip chip2, bool instant = false)
        {
            // chip1's sprite is read first because ChangeTypeS on chip1 overwrites what its
            // GetTypeS returns.
            Sprite chip1Sprite = chip1.GetTypeS();

            chip1.ChangeTypeS(chip2.GetTypeS());
            chip2.ChangeTypeS(chip1Sprite);
        }

        bool CheckResolvability ()
        {
            // Any two free, uncompleted tiles of the same type are enough. Returns true at the
            // first pair found, and false when there are fewer than two free tiles.
            var activeChip =allChips.FindAll(c => !c.IsCompleted && c.IsActive);

            for (int i = 0; i < activeChip.Count; i++)
            {
                for (int j = i+1; j < activeChip.Count; j++)
                {
                    if (activeChip[i].Type == activeChip[j].Type)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        public void moveToScene(string button_name)
        {
            
            // This profile value is stored whichever button was pressed.
            game.ProfileManager.SetString("AfterCartooneScene", "MapScene");
            
            // The continue button goes to next_cartoon when it is not empty, otherwise to
            // MapScene. "Restart" reloads this scene, and any other value is used as a scene name.
            if (button_name == "continue_button")
            {
                if (game.CLevelConfig.Instance.next_cartoon != "")
                    game.SceneManager.Instance.MoveToScene(game.CLevelConfig.Instance.next_cartoon);
                else
                    game.SceneManager.Instance.MoveToScene("MapScene");
            }else if (button_name == "Restart")
            {
                game.SceneManager.Instance.RestartScene();
            }
            else
                game.SceneManager.Instance.MoveToScene(button_name);
        }
    }
}
