/*
 * Replaces a crystal's choice list with three generated rotation states, one aiming the ray at the
 * target and two aiming about 120 degrees apart from it, in a seeded random order. The crystal is
 * built at once, or when the "Build" interaction ends if that is the current state. Each generated
 * state rotates the ray when its interaction ends, and the bubbles show an image turned to that
 * state's angle. The base class then wires the generated cases into the override state flow.
 */
using System;
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Interactable
{
    [RequireComponent(typeof(CrystalChain))]
    class CrystalStateGenerator : MultipleStateChoice
    {
        const int _staitsCount = 3;

        [SerializeField]
        private Sprite _crystalSpriteUI;
        CrystalChain _crystalChain;
        Dictionary<State,Quaternion> _stateToRotation = new Dictionary<State, Quaternion>();
        public override void OnStartObject()
        {
            _crystalChain = GetComponent<CrystalChain>();
            _crystalChain.OnStartObject();

            State state = GetComponent<InteractableObject>().CurrentState;
            // While the object still has to be built, Build waits for the end of that interaction.
            if (state.StateName == "Build")
            {
                state.interaction.EndInteraction.AddListener(_crystalChain.Build);
            }
            else
            {
                _crystalChain.Build();
            }

            // Cases must be replaced before base.OnStartObject, which attaches its end listener to
            // each case.
            Cases.Clear();
            Cases.AddRange(GenerateState(_crystalChain.GetTargetDirection()));
            IsIncomShow = true;
            base.OnStartObject();
        }
        IEnumerable<State> GenerateState(
            Quaternion targetDirection
        )
        {
            // The seed comes from the object's instance id, so the angle jitter and order are
            // repeatable for that instance.
            Random.InitState(GetInstanceID());
            // _targetState is needed here for its worker type and price before the base class
            // runs.
            FindTargetState();
            E_PEOPLE_TYPE workerType = E_PEOPLE_TYPE.E_WORKER;
            if (_targetState.RequiredWorkers.Count > 0)
                workerType = _targetState.RequiredWorkers[0].workerType;
            // The template takes this same price, so every generated state shows it.
            _targetState.Price.Resources = new ResourceList(new []{3,0,0,0,0});
            State template = new State()
            {
                Incom =
                {
                    Resources = 
                        new ResourceList(_crystalSpriteUI, -1)
                },
                Price =
                {
                    Resources = _targetState.Price.Resources
                },
                StateName = "InvalideCrystalState",
                RequiredWorkers = new List<RequiredWorker>()
                {
                    new RequiredWorker()
                    {
                        workerType = workerType,
                        Animation = "search"
                    }
                },
                WorkTime = 1f,
            };

            // create "default" states
            State[] states = new State[_staitsCount];
            for (int i = 0; i < _staitsCount; i++) states[i] = new State();
            {// copy data
                states[0].CopyFrom(template);
                states[0].StateName = "ValideCrystalState";
                // A separate local is captured because targetDirection is changed later in the
                // loop; capturing it directly would give every listener the last angle.
                Quaternion tempRotation = targetDirection;
                states[0].interaction.EndInteraction.AddListener(() =>
                {
                    _crystalChain.SetLightRotation(tempRotation, true);
                });
                _stateToRotation.Add(states[0], targetDirection);
                for (int i = 1; i < _staitsCount; i++)
                {
                    states[i].CopyFrom(template);
                    // Each wrong state turns a further 120 degrees, give or take 10, from the one
                    // before: roughly 120 and 240 degrees away from the target.
                    targetDirection *= Quaternion.Euler(0, 0, 120f + Random.Range(-10f, 10f));
                    Quaternion temp2Rotation = targetDirection;
                    // Fresh events give this state only its own wrong-direction listener.
                    states[i].interaction = new Interaction()
                    {
                        StartInteraction = new UnityEventFloat(),
                        EndInteraction = new UnityEvent()
                    };
                    states[i].interaction.EndInteraction.AddListener(() =>
                    {
                        _crystalChain.SetLightRotation(temp2Rotation, false);
                    });
                    _stateToRotation.Add(states[i], targetDirection);
                }
            }
            // The three states are yielded starting at a random index and wrapping around; a roll
            // of 2 yields 2, 0, 1, so the valid state can sit anywhere.
            int randomRoll = Random.Range(0, _staitsCount);
            for (int i = randomRoll; i < _staitsCount; i++)
                yield return states[i];
            for (int i = 0; i < randomRoll; i++)
                yield return states[i];
        }

        protected override BubbleInfo GetBubbleInfo(State _case, bool isIncomShow)
        {
            var info = base.GetBubbleInfo(_case, isIncomShow);
            // The lookup uses the state instance, so it works only for the generated cases.
            info.imageRotation = _stateToRotation[_case];
            return info;
        }
    }
}
