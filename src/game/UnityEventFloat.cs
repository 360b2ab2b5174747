/*
 * Serializable UnityEvent with a float argument, so it can be edited in the Inspector.
 */
using UnityEngine.Events;

namespace game
{
    [System.Serializable]
    public class UnityEventFloat : UnityEvent<float>
    {
    }
}
