/*
 * Moves an island between its starting position and endPoint with a DOTween move, telling the
 * level controller the danger changed on each move. isConnected makes each call act only when it
 * changes the state, so repeated calls neither move the island nor report danger twice.
 * Disconnecting can be delayed by latency seconds, while connecting is immediate.
 * CancelAllInteractions cancels every worker controller under the island.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Interactable
{
    public class FlyingIsland : MonoBehaviour
    {

        [SerializeField]
        private float duration = 1;
        [SerializeField]
        private float latency = 3;

        private bool isConnected = true;

        [SerializeField]
        private InteractableObject islandSummonerObject;
        [SerializeField]
        private InteractableObject blocker;

        [SerializeField]
        private Transform endPoint;
        [SerializeField]
        private Transform startPoint;

        [SerializeField]
        private bool useLatency;
        // Use this for initialization
        void Start()
        {
            // Recording the start here lets ConnectIsland return the island to where it began.
            startPoint.position = transform.position;
        }

        public void DisconnectIsland()
        {
            if (useLatency)
            {
                // The state is checked after the wait, so a second call made during it finds the
                // island already gone.
                StartCoroutine(DisconnectWithLatency());
                return;
            }
            if (isConnected)
            {
                // duration is the length of the move in seconds.
                transform.DOMove(endPoint.position, duration);
                game.CLevelController.Instance.ChangeDanger();
                isConnected = false;
            }
        }

        public void ConnectIsland()
        {

            if (!isConnected)
            {
                transform.DOMove(startPoint.position, duration);
                game.CLevelController.Instance.ChangeDanger();
                isConnected = true;
            }
        }

        private IEnumerator ConnectWithLatency()
        {
            yield return new WaitForSeconds(latency);
            if (!isConnected)
            {
                transform.DOMove(startPoint.position, duration);
                game.CLevelController.Instance.ChangeDanger();
                isConnected = true;
            }
            yield return null;
        }

        private IEnumerator DisconnectWithLatency()
        {
            yield return new WaitForSeconds(latency);
            if (isConnected)
            {
                transform.DOMove(endPoint.position, duration);
                game.CLevelController.Instance.ChangeDanger();
                isConnected = false;
            }
            yield return null;
        }

        public void CancelAllInteractions()
        {
            // The default lookup includes this object's own components and skips inactive
            // children.
            foreach(var w in GetComponentsInChildren<WorkerController>())
            {
                w.CancelInteraction();
            }
        }
    }

}
