/*
 * On start, clears the puzzle attention flag and saves the profile if the flag was set. It then
 * tints white every image under the parts holder whose name has a nonzero achievement entry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

namespace game
{
    public class PuzzleScene:MonoBehaviour
    {
        public GameObject partsHolder;
        void Start()
        {
            if (ProfileProperty.GetPuzzleAttetion()!=0)
            {
                ProfileProperty.SetPuzzleAttetion(false);
                ProfileManager.SaveProfile();
            }
            Image[] puzzleImages = partsHolder.GetComponentsInChildren<Image>();
            foreach (Image puzzleImage in puzzleImages)
            {
                if (ProfileProperty.GetAchiment(puzzleImage.name) != 0)
                {
                    puzzleImage.color = Color.white;
                }
            }
        }
    }
}
