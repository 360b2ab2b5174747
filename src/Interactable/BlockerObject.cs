/*
 * At level start, registers an object that has a danger weight on its nearest waypoint, and
 * exposes an alarm event for other code to raise.
 */
using UnityEngine.Events;
using UnityEngine;
using game;

namespace Interactable
{
    public class BlockerObject : MonoBehaviour
    {
        [SerializeField] private int dangerWeight = 1;
        public Point PlacePos;
        
        public UnityEvent OnStartAlarm = new UnityEvent();

        public virtual int DangerWeight
        {
            get
            {
                return dangerWeight;
            }

            set
            {
                dangerWeight = value; 
                // Setting the weight through the property asks the level controller to update
                // danger.
                CLevelController.Instance.ChangeDanger();
            }
        }

        public void StartAlarm()
        {
            OnStartAlarm.Invoke();
        }

        public virtual void OnLevelStart()
        {
            PlacePos = CWaypoints.Instance.GetNearPoint(transform.position);

            // A weight of zero keeps the object off the waypoint.
            if (dangerWeight != 0)
            {
                PlacePos.AddObject(this);
            }
        }
    }
}
