/*
 * Lets the player choose one of several Cases to stand in for the state named OverrideStateName.
 * FindTargetState finds that state and keeps a copy of it. Choice copies the chosen case into it
 * and, when the case's interaction ends, OnTargetStateEnd restores the saved data but keeps the
 * chosen name. ShowBuildingPanel opens the choice panel only while that state is current and no
 * work is running on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;

namespace Interactable
{
    public class MultipleStateChoice : MonoBehaviour, IObjectComponent, IBuildingPanelUser
    {
        [SerializeField]
        string              OverrideStateName = "override";
        [SerializeField]
        protected bool                IsIncomShow;
        [SerializeField]
        protected List<State>         Cases             = new List<State>();

        /// <summary>
        /// A snapshot of the override state, used to undo a chosen case.
        /// </summary>
        private State                 _copyTargetState  = new State();
        protected State               _targetState;
        private InteractableObject    _self;

        public virtual void OnStartObject()
        {
            _self = GetComponent<InteractableObject>();

            FindTargetState();
            foreach (var _case in Cases)
            {
                _case.interaction.EndInteraction.AddListener(
                    () => StartCoroutine(OnTargetStateEnd())
                );
            }
        }

        protected void FindTargetState()
        {
            var states = GetComponent<StateController>().States;
            foreach (var state in states)
            {
                // The first match wins; with no match, _targetState stays null.
                if(state.StateName == OverrideStateName)
                {
                    _targetState = state;
                    _copyTargetState.CopyFrom(_targetState);
                    break;
                }
            }
        }


        protected virtual BubbleInfo GetBubbleInfo(State _case, bool isIncomShow)
        => new BubbleInfo(
            TextReplaceController.GetTextByKey(_case.StateName),
            transform.position + new Vector3(0, 0.6f),
            _case.Price.Resources,
            _case.Incom.Resources,
            E_PEOPLE_TYPE.E_TIME,
            GetImageTo(_case, isIncomShow)
        );

        private Sprite GetImageTo(State _case, bool isIncomShow)
        => (isIncomShow ? _case.Incom.Resources : _case.Price.Resources).GetFirstResource();

        public void ShowBuildingPanel()
        {
            // Away from the override state, a click becomes the ordinary interaction.
            if(_self.CurrentState != _targetState)
            {
                _self.HandleInteraction();
                return;
            }
            if (_self.IsWorkTarget || _self.IsWorkInProgress)
                return;
            
            // The snapshot is refreshed before each panel so that a restore gives the latest data.
            _copyTargetState.CopyFrom(_targetState);
            BuildingPanel.Instance.ShowPanel(GetBuildingChoce(), this);
        }

        IEnumerable<BubbleInfo> GetBuildingChoce()
        => Cases.Select(c => GetBubbleInfo(c, IsIncomShow));

        public void Choice(int i)
        {
            // i is the case's index in Cases, which is also the panel order built in
            // GetBuildingChoce.
            _targetState.CopyFrom(Cases[i]);
            if(_self.CurrentState == _targetState)
            {
                _self.HandleInteraction();
                // When no work target was set, no end event will come, so the restore is started
                // here.
                if(!_self.IsWorkTarget)
                    StartCoroutine(OnTargetStateEnd());
            }
        }

        internal IEnumerator OnTargetStateEnd()
        {
            // The restore runs one frame later, after the current handling ends.
            yield return null;
            var tempName = _targetState.StateName;
            _targetState.CopyFrom(_copyTargetState);
            // The chosen case's name stays on the state after its data is restored.
            _targetState.StateName = tempName;
        }

    }
}
