/*
 * Drives an EnemyTRex back and forth on a repeating time bar. When the level timer starts, the
 * first move happens at once. Each time the bar fills, the T-Rex moves to the other end and the
 * bar restarts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interactable
{
    public class EnemyTrexPatrule : MonoBehaviour
    {
        [SerializeField]
        private float time;
        [SerializeField]
        private EnemyTRex trex;
        [SerializeField]
        private game.CTimeBar timer;
        [SerializeField]
        private BoxCollider boxCollider;

        bool isFirstTime = true;

        [SerializeField]
        private bool isFace;
        private void Awake()
        {
            InitTime();
        }

        private void InitTime()
        {
            if(!timer)
            {
                timer = GetComponentInChildren<game.CTimeBar>();
            }

            game.CLevelTiming.Instance.OnTimerStart.AddListener(StartWork);
            timer.OnTimerComplete.AddListener(StartMove);
            
        }

        public void StartWork()
        {
            if (isFirstTime)
            {
                // Invoking the completion event runs StartMove now, which starts the bar itself
                // before it is started again below.
                timer.OnTimerComplete.Invoke();
                isFirstTime = false;
            }
            timer.StartFilling(time);
        }

        public void StartMove()
        {
            // Facing sends it to point 1 with the collider off; otherwise it goes to point 0 with
            // the collider on.
            var pointIndex = isFace ? 1 : 0;
            boxCollider.enabled = !isFace;
            trex.Move(pointIndex);
            isFace = !isFace;
            timer.StartFilling(time);
        }
    }
}
