/*
 * While the target weather is active, swaps the price, and optionally the workers, of every state
 * named targetStateName for alternate values and restores them when the weather ends. It adds a
 * WeatherActivationProcessor and subscribes to its enable and disable events. Two marker copies
 * show which pricing is in force, and a note is added to the bubble title only while the weather
 * is off. After the object's states complete, the markers are hidden and dropped.
 */
using System;
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class WeatherStateChanger : MonoBehaviour, IObjectComponent
    {
        [SerializeField]
        private WeatherTypes targetWeather;

        [SerializeField]
        private string targetStateName;

        [SerializeField]
        private StagePrice stagePriceToRewrite;

        [SerializeField]
        private bool rewriteWorker;

        [SerializeField]
        private List<RequiredWorker> workersToRewrite;

        [SerializeField]
        private Transform regularMark;

        [SerializeField]
        private Transform priceChangedMark;
        [SerializeField] 
        private String   AddTextToBubble = "night_required";
        
        private StagePrice savedStagePrice;
        private List<RequiredWorker> savedWorkers;

        private InteractableObject self;

        private Transform regularMarkObject;
        private Transform priceChangedMarkObject;

        private WeatherActivationProcessor activationProcessor;
        private StateController stateController;

        public void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            stateController = GetComponent<StateController>();

            if (regularMark)
            {
                // Marker copies are children of the object, moved 0.1 toward negative z.
                regularMarkObject = Instantiate(regularMark, transform);
                regularMarkObject.gameObject.SetActive(true);
                regularMarkObject.position += Vector3.back / 10;
            }
            if (priceChangedMark)
            {
                priceChangedMarkObject = Instantiate(priceChangedMark, transform);
                // The price-changed marker stays hidden until the weather begins.
                priceChangedMarkObject.gameObject.SetActive(false);
                priceChangedMarkObject.position += Vector3.back / 10;
            }

            activationProcessor = gameObject.AddComponent<WeatherActivationProcessor>();
            self.OnObjectStatesComplete.AddListener(SwitchOffMarks);
            activationProcessor.TargetWeather = targetWeather;
            
            activationProcessor._activationEvents = new WeatherActivationEvents();
            activationProcessor._activationEvents.OnEnable.AddListener(OnTargetWeatherStarted);
            activationProcessor._activationEvents.OnDisable.AddListener(OnTargetWeatherFinished);

            self.OnBubbleInfoUpdate.AddListener(OnBubbleInfoUpdate);
        }

        void SwitchOffMarks(EventInfo info)
        {
            regularMarkObject?.gameObject.SetActive(false);
            priceChangedMarkObject?.gameObject.SetActive(false);
            // Dropping the references keeps later weather changes from showing the markers again.
            regularMarkObject = null;
            priceChangedMarkObject = null;
        }
        
        void OnBubbleInfoUpdate(BubbleInfo info)
        {
            // The note is added on every bubble refresh while this listener is attached.
            info.title += "\n"+TextReplaceController.GetTextByKey(AddTextToBubble);
        }

        void OnTargetWeatherStarted()
        {
            foreach (var state in stateController.States)
            {
                if (state.StateName == targetStateName)
                {
                    // One slot holds the saved price, so the restore uses the last matching
                    // state's values.
                    savedStagePrice = state.Price;
                    state.Price = stagePriceToRewrite;

                    if (rewriteWorker)
                    {
                        savedWorkers = state.RequiredWorkers;
                        state.RequiredWorkers = workersToRewrite;
                    }
                }
            }

            if (regularMarkObject)
            {
                regularMarkObject.gameObject.SetActive(false);
            }

            if (priceChangedMarkObject)
            {
                priceChangedMarkObject.gameObject.SetActive(true);
            }

            // The note is removed while the weather requirement is met.
            self.OnBubbleInfoUpdate.RemoveListener(OnBubbleInfoUpdate);
        }

        void OnTargetWeatherFinished()
        {
            // A job still walked to was paid at the weather price, so it is cancelled (and
            // refunded) before the normal price comes back.
            self.workerController.CancelInteraction();
            foreach (var state in stateController.States)
            {
                if (state.StateName == targetStateName)
                {
                    state.Price = savedStagePrice;

                    if (rewriteWorker)
                    {
                        state.RequiredWorkers = savedWorkers;
                    }
                }
            }

            if (regularMarkObject)
            {
                regularMarkObject.gameObject.SetActive(true);
            }

            if (priceChangedMarkObject)
            {
                priceChangedMarkObject.gameObject.SetActive(false);
            }
            // The note comes back once the weather ends.
            self.OnBubbleInfoUpdate.AddListener(OnBubbleInfoUpdate);
        }
    }
}
