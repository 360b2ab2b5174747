using UnityEngine;

// Thsi script shoud be attach to the object that should be InteractOnly
// if work shield is active
namespace game
{
    /// <summary>
    /// Holds a flag marking whether the worker shield applies to this object; it is always false at
    /// Start.
    /// </summary>
    public class WorkerShield : MonoBehaviour
    {
        public bool shield_enabled;
    
        void Start()
        {
            shield_enabled = false;
        }

        public void EnableShield(bool b)
        {
            shield_enabled = b;
        }
    }
}
