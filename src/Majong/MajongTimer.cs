using UnityEngine;

namespace Majong
{
    /// <summary>
    /// Counts the Mahjong game's time while it is not paused. The medal drops as in CLevelTiming:
    /// 3 within the gold time, 2 for 80 s more, 1 for 60 s more, then 0.
    /// </summary>
    public class MajongTimer : MonoBehaviour
    {
        private MajongController _controller;

        public float FullTime { get; private set; }

        public int Medal
        {
            get
            {
                float gold = game.CLevelConfig.Gold_time;
                if (FullTime <= gold) return 3;
                if (FullTime <= gold + 80f) return 2;
                return FullTime <= gold + 140f ? 1 : 0;
            }
        }

        private void Start()
        {
            _controller = FindObjectOfType<MajongController>();
        }

        private void Update()
        {
            if (!_controller.Pause)
                FullTime += Time.deltaTime;
        }
    }
}
