/*
 * Spawns one nut at a time at the generator and ripens it. Init must be called with a config
 * first. GenerateNut picks a bad, good or common nut with one random roll, places it at the
 * generator and starts a coroutine. The coroutine advances the nut one stage every half of
 * RipeTime until it can go no further or is destroyed, and then frees the generator for the next
 * nut.
 */
using System.Collections;
using UnityEngine;

namespace NutsGame
{
    public class NutGenerator : MonoBehaviour
    {
        private NutGeneratorConfig _config;
        private Nut _currentNut;

        public void Init(NutGeneratorConfig config)
        {
            _config = config;
        }

        public bool IsHaveNut => _currentNut != null;

        public void AccelerateRipeTime(float deltaTime)
        {
            // This changes the stored config, so only nuts generated afterwards ripen faster; a
            // running coroutine already has its own ripe time.
            _config.RipeTime -= deltaTime;
        }

        public Nut GenerateNut()   
        {
            // A config equal to the default, as before Init, stops generation and logs an error.
            if (_config.Equals(default(NutGeneratorConfig)))
            {
                Debug.LogError("NutGenerator was not initialized!");
                return null;
            }
            
            if(IsHaveNut)
                return null;
            
            // The roll is in [0,1]. The nut is bad if the roll is at most the bad chance,
            // otherwise good if 1 - roll is at most the good chance. With bad 0.2 and good 0.3, a
            // roll of 0.1 is bad, 0.8 is good and 0.5 is common; the chances are fractions, not
            // percents.
            float random = UnityEngine.Random.Range(0f, 1f);
            
            if (random <= _config.BadNutChancePercent)
            {
                _currentNut =  Instantiate(_config.BadNut, transform);
            }
            else if (_config.GoodNutChancePercent >= 1f - random)
            {
                _currentNut =  Instantiate(_config.GoodNut, transform);
            }
            else
            {
                _currentNut =  Instantiate(_config.CommonNut, transform);
            }

            _currentNut.transform.localPosition = Vector3.zero;
            
            StartCoroutine(RipeCoroutine(_config.RipeTime));

            return _currentNut;
        }

        private IEnumerator RipeCoroutine(float ripeTime)
        {
            const int count = 2;
            // Two intervals: the nut goes from BIG_BROWN to RIPE at half the time and from RIPE to
            // FALLING at the full time; the third NextStage returns false and ends the loop.
            var nutStageInterval = ripeTime  / count;
            
            float timePassed = 0f;
            while (_currentNut)
            {
                timePassed += Time.deltaTime;
                
                if (timePassed > nutStageInterval)
                {
                    if (!_currentNut.NextStage())
                        break;

                    // Subtracting rather than zeroing carries any overshoot into the next
                    // interval.
                    timePassed -= nutStageInterval;
                }
                
                yield return null;
            }

            // Clearing this once the nut falls or is destroyed makes IsHaveNut false, so a new nut
            // can be generated while the old one is still falling.
            _currentNut = null;
        }

        public struct NutGeneratorConfig
        {
            public Nut CommonNut;
            public Nut GoodNut;
            public Nut BadNut;

            public float BadNutChancePercent;
            public float GoodNutChancePercent;

            public float RipeTime;
            
        }
    }
}
