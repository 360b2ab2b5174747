/*
 * Alternates dialogue lines between a left and a right replica child, found by name in Awake, and
 * switches sides whenever the speaker changes.
 */
using UnityEngine;

namespace game
{
    public class ActiveReplicaController : MonoBehaviour
    {
        private Replica _leftReplica;
        private Replica _rightReplica;

        private Replica _activeReplica;
        private Replica _inactiveReplica
        {
            get { return (_activeReplica == _leftReplica ? _rightReplica : _leftReplica); }
        }

        private void Awake()
        {
            _leftReplica = transform.Find("LeftReplica").GetComponent<Replica>();
            _rightReplica = transform.Find("RightReplica").GetComponent<Replica>();
        }

        public void SetFirstSide(bool left)
        {
            _leftReplica.Deactivate();
            _rightReplica.Deactivate();
            // Starts on the side opposite the requested one, so the first SetReplica whose speaker
            // does not match flips to the requested side.
            _activeReplica = (left ? _rightReplica : _leftReplica);
        }

        public void SetReplica(string text, Speaker speaker)
        {
            // SetFirstSide must run first, since the active replica is unset until then.
            if (!_activeReplica.IsTheSame(speaker))
            {
                _activeReplica.Deactivate();
                _activeReplica = _inactiveReplica;
            }
            _activeReplica.SetReplica(text, speaker);
        }
    }
}
