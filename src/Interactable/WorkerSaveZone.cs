using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    /// <summary>
    /// Vetoes interaction while workers stand inside this object's collider bounds. It scares them
    /// away when progress reports zero or less, toggles the blocker's danger weight on each state
    /// change, and forwards the blocker's alarm.
    /// </summary>
    public class WorkerSaveZone : StateBlock
    {
        [SerializeField]
        BlockerObject _blocker;

        Bounds _zone;
        public override void OnStartObject()
        {
            _blocker.OnLevelStart();
            base.OnStartObject();

            var c = GetComponent<Collider2D>();
            // The bounds are captured while the collider is briefly on; it is then turned off so
            // that only the stored box is used.
            c.enabled = true;
            this._zone = c.bounds;
            c.enabled = false;

            _self.OnStateProgress.AddListener(ScareWorkersInZone);
            _self.OnStateChange.AddListener(ChangeDanger);
            _blocker.OnStartAlarm.AddListener(_self.OnStartAlarm.Invoke);
        }

        void ChangeDanger(EventInfo info)
        {
            // Toggles between 0 and 1; any other value becomes 0.
            _blocker.DangerWeight = _blocker.DangerWeight == 0 ? 1 : 0;
        }
        protected override bool GetResult()
        {
            return CUnitController.GetWorkersInZone(_zone, false).Count == 0;
        }


        protected void ScareWorkersInZone(EventInfo info)
        {
            // Only progress at zero or below scares the workers.
            if(info.f > 0)
                return;
            CUnitController.GetWorkersInZone(_zone, false).ForEach(
                (worker) => worker.ScareMe()
            );
        }
    }

}
