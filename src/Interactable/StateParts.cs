using System;
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    /// <summary>
    /// One worker slot of a state; Worker is the one filling it, null while the slot is free.
    /// </summary>
    [Serializable]
    public struct RequiredWorker
    {
        public E_PEOPLE_TYPE workerType;
        public string Animation;
        [NonSerialized]
        public IUniversalWorker Worker;
    }

    [Serializable]
    public class StagePrice
    {
        public ResourceList Resources;
        /// <summary>
        /// While set, the state cannot be bought; the bubble shows it.
        /// </summary>
        public Sprite SpecialRequirementsSprite;
    }

    [Serializable]
    public class StageIncom
    {
        public ResourceList Resources;
    }

    [Serializable]
    public class Interaction
    {
        public UnityEventFloat StartInteraction;
        public UnityEvent EndInteraction;
    }
}
