/*
 * Single shared worker of type E_TIME with a zero position, whose work calls do nothing, so it can
 * be passed where a worker is expected.
 */
using Interactable;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class UniversalWorkerTime : IUniversalWorker
    {
        public static UniversalWorkerTime instance = new UniversalWorkerTime();
        private UniversalWorkerTime() { }
        public E_PEOPLE_TYPE worker_type { get { return E_PEOPLE_TYPE.E_TIME; } }

        public Vector3 Position { get { return Vector3.zero; } }

        public void SetWorkAnimation(string animationName, float animationTime)
        {
        }

        public void StopWorking(WorkerController obj, bool isFirst = true)
        {
        }
    }
}
