/*
 * Holds an object's list of stages and a 1-based pointer to the active one, where 0 or any value
 * past the list means no stage. A Stage groups its price, income, required workers, work time, an
 * optional sprite and an interaction. A new config starts with one empty stage selected.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Interactable;

namespace game
{
    [System.Serializable]
    public class Stage
    {
        public string StageName;
        [Header("Price & Income")]
        public StagePrice Price;
        public StageIncom Incom;
        [Header("Workers")]
        public List<RequiredWorker> RequiredWorkers;
        public float WorkTime;

        [Header("Stage Sprite")]
        [Tooltip("If set, this sprite would be set after stage completion")]
        public Sprite StageSprite;
        

        [Header("Interaction")]
        public Interaction interaction;
    }


    [System.Serializable]
    public class CObjectConfig
    {
        public UnityEvent DefaultInteraction;

        /// <summary>
        /// Example: with stages [A, B], the value 2 selects B, stored at list index 1.
        /// </summary>
        public int current_stage;

        public List<Stage> stages;

        /// <summary>
        /// Returns the first stage with the name, or null when none matches.
        /// </summary>
        public Stage GetStageByName(string _name)
        {
            return stages.Find((Stage stage) => stage.StageName == _name);
        }
        
        public void SetStageByName(string _name)
        {
            int index = stages.FindIndex((Stage stage) => stage.StageName == _name);
            // An unknown name leaves the current stage unchanged; with duplicate names the first
            // one is selected.
            if( index >= 0 ) 
                current_stage = index + 1;
                
        }
        
        public Stage GetCurrentStage()
        {
            // Returns null instead of throwing for 0 or a value past the end.
            if (current_stage <= 0 || current_stage > stages.Count)
                return null;
            return stages[current_stage-1];
        }
        
        public CObjectConfig()
        {
            current_stage = 1;
            List<Stage> startList = new List<Stage>();
            startList.Add(new Stage());
            stages = startList;
        }
    }
}
