/*
 * Asset holding one level's list of objectives, created from the asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "Level_X", menuName = "LevelObjectives", order = 56)]
    public class Objectives : ScriptableObject
    {
        public List<Objective> Value = new List<Objective>();
    }
}
