/*
 * Deactivates its own GameObject on wake unless the game runs in collector mode.
 */
using UnityEngine;

namespace game
{
    public class DisableIfNotCE : MonoBehaviour
    {
        void Awake()
        {
            if (!GameController.IsCollectorMode)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
