/*
 * Holds the data types of the stage system. EventInfo is the mutable message passed through
 * InteractableObject events. State describes one stage's price, income, workers, work time, sprite
 * and interaction hooks. CObjectConfig keeps a list of game.Stage with a 1-based current index.
 */
using game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    /// <summary>
    /// isAllTrue starts true and checks AND into it; f carries progress from 0 to 1, and i carries
    /// the new state index.
    /// </summary>
    public class EventInfo
    {
        static internal readonly EventInfo Empty = new EventInfo();

        public bool isAllFalse = false;
        public bool isAllTrue = true;
        public float f = 0f;
        public int i = 0;

    }
    [Serializable]
    public class State
    {
        public String StateName;

        [Header("Price & Income")]
        public StagePrice Price = new StagePrice { Resources = new ResourceList() };
        public StageIncom Incom = new StageIncom { Resources = new ResourceList() };
        [Header("Workers")]
        public List<RequiredWorker> RequiredWorkers = new List<RequiredWorker>();
        public float WorkTime;

        [Header("Stage Sprite")]
        [Tooltip("If set, this sprite would be set after stage completion")]
        public Sprite StateSprite;
        [Header("Interaction")]
        public Interaction interaction = new Interaction { StartInteraction = new UnityEventFloat(), EndInteraction = new UnityEvent() };

        [NonSerialized]
        [HideInInspector]
        public float Progres = 0;

        /// <summary>
        /// The RequiredWorkers list is shared, not duplicated. StateSprite and Progres are not
        /// copied.
        /// </summary>
        public void CopyFrom(State s)
        {
            this.StateName = s.StateName;
            this.Price = s.Price;
            this.Incom = s.Incom;
            this.RequiredWorkers = s.RequiredWorkers;
            this.WorkTime = s.WorkTime;
            this.interaction = s.interaction;
        }
    }

    /// <summary>
    /// Архетип содержит информацию об объекте на уровне (Не всегда НЕ ДЛЯ ВИДЖЕТА)
    /// </summary>
    [Serializable]
    public class CObjectConfig
    {
        public UnityEvent DefaultInteraction;
        /// <summary>
        /// 1-based: the first stage is 1, and 0 or a value above the count means no current stage.
        /// </summary>
        public int current_stage;
        public List<Stage> stages;
        public game.Stage GetStageByName(string _name)
        {
            return stages.Find(stage => stage.StageName == _name);
        }
        public void SetStageByName(string _name)
        {
            var index = stages.FindIndex(stage => stage.StageName == _name);
            // An unknown name leaves the stage unchanged; a name found at index 1 sets it to 2.
            if (index >= 0)
                current_stage = index + 1;
        }

        public game.Stage GetCurrentStage()
        {
            if (current_stage <= 0 || current_stage > stages.Count)
                return null;
            return stages[current_stage - 1];
        }

        /// <summary>
        /// Starts with one default stage selected.
        /// </summary>
        public CObjectConfig()
        {
            current_stage = 1;
            stages = new List<game.Stage> { new game.Stage() };
        }
    }
}
