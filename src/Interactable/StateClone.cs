/*
 * At start, repeats the state named by Name in the StateController list by inserting the same
 * instances again, optionally alternating with the state that follows it.
 */
using System.Linq;
using UnityEngine;

namespace Interactable
{
    public class StateClone : MonoBehaviour, IObjectComponent
    {
        [SerializeField]
        private string Name;

        [SerializeField]
        private int CloneCount = 1;

        public void OnStartObject()
        {
            if(string.IsNullOrEmpty(Name))
                return;
            bool hasSeparator = Name.Contains('|');
            if (CloneCount < 1)
                CloneCount = 1;
            // A '|' asks for the next state to be repeated as a separator between copies.
            Name = Name.Split('|')[0];

            var states = GetComponent<StateController>().states;
            var id = states.FindIndex(s => s.StateName == Name);
            var primeState = states[id];

            if (hasSeparator)
            {
                var separatorState = states[id + 1];
                // For state A followed by S with CloneCount 3, five entries P S P S P are inserted
                // after S, which gives A S P S P S P.
                states.InsertRange(id + 2, Enumerable.Range(1, CloneCount*2 - 1).Select(x => x % 2 == 0 ? separatorState : primeState));
            }
            else states.InsertRange(id + 1, Enumerable.Range(1, CloneCount).Select(x => primeState));
        }
    }
}
