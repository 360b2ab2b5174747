/*
 * Declares an empty component with no fields, methods or Unity messages.
 */
using UnityEngine;

namespace game
{
    public class WorkerShieldController : MonoBehaviour
    {
    }
}
