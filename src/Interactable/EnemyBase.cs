/*
 * Spawns MaxCount enemies onto a path snapped from its Graph to the nearest waypoints, then
 * releases them one at a time on a timer, waiting while the base itself is being worked on.
 * Enemies is split by currentCount: entries below it are released and the rest wait inactive.
 * RemoveEnemy swaps a dead enemy across that boundary so it is released again later. A static list
 * of bases lets an Enemy report its death without knowing its owner, and completing all of the
 * base's states stops releases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace Interactable
{
    public class EnemyBase : MonoBehaviour, IObjectComponent
    {
        [SerializeField]
        private int MaxCount = 1;

        [SerializeField]
        private float Timer = 30;

        [SerializeField] private float StartTimerDiff = 10;

        public bool Enable;
        private List<game.Point> PathPoints;

        /// <summary>
        /// Shared by all bases; Awake or OnDestroy of any base empties it for every base.
        /// </summary>
        private static List<EnemyBase> EnemiesBases = new List<EnemyBase>(3);
        [SerializeField]
        private InteractableObject EnemyPrefrab;

        public UnityEvent OnEnemyMoveStart = new UnityEvent();

        private InteractableObject Self;
        private int currentCount;
        private List<Enemy> Enemies;

        [SerializeField]
        private bool disableOnStart;
        [SerializeField]
        private bool useStartTimer;
        public EnemyBase()
        {
            Enable = false;
            // The capacity is only a starting size; CreateNewEnemy adds however many MaxCount asks
            // for.
            Enemies = new List<Enemy>(MaxCount);
            PathPoints = new List<game.Point>();
        }
        private void Awake()
        {
            EnemiesBases.Clear();
        }

        public void OnStartObject()
        {
            Self = GetComponent<InteractableObject>();
            EnemiesBases.Add(this);
            if (!disableOnStart)
            {
                EnableBase();
            }
            Self.OnObjectStatesComplete.AddListener((EventInfo i) => { DisableBase(); });
        }

        private void OnDestroy()
        {
            EnemiesBases.Clear();
            Enemies.Clear();
        }

        public static void DestroyEnemy(Enemy _enemy)
        {
            // Only the first base that owns the enemy updates its count.
            foreach(var b in EnemiesBases)
            {
                if (b.RemoveEnemy(_enemy))
                {
                    return;
                }
            }
        }

        public static List<Enemy> GetEnemiesInZone(Bounds zone)
        {
            List<Enemy> result = new List<Enemy>();
            foreach (var b in EnemiesBases)
            {
                foreach (var enemi in b.Enemies)
                {
                    if (enemi.IsAlive())
                    {
                        Vector3 pos = enemi.gameObject.transform.position;
                        // Depth is flattened onto the zone, so only x and y decide containment.
                        pos.z = zone.center.z;
                        if (zone.Contains(pos))
                        {
                            result.Add(enemi);
                        }
                    }
                }
            }
            return result;
        }
        public void EnableBase()
        {
            game.Graph graphComponent = GetComponent<game.Graph>();
            // Does nothing without a Graph component, or before OnStartObject has set Self.
            if (graphComponent == null || Self == null)
            {
                return;
            }
            Enable = true;
            // Every enemy holds this same list, so refilling it also changes the path of enemies
            // already created.
            PathPoints.Clear();
            foreach (var point in graphComponent.points)
            {
                PathPoints.Add(game.CWaypoints.Instance.GetNearPoint(graphComponent.transform.TransformPoint(point.point)));
            }
            // Enemies are created only on the first enable; later enables reuse them.
            if (Enemies.Count == 0)
            {
                for (int i = 0; i < MaxCount; i++)
                {
                    CreateNewEnemy();
                }
            }
            StartCoroutine(MoveNextEnemy());
        }

        public void DisableBase()
        {
            Enable = false;    
            // EnableBase starts the release loop afresh, so a waiting one must not run on beside it.
            StopAllCoroutines();
        }

        private void CreateNewEnemy()
        {
            InteractableObject enemy = Instantiate(EnemyPrefrab, PathPoints[0].position, Quaternion.identity, transform);
            Enemy _enemy = enemy.GetComponent<Enemy>();
            _enemy.Waypoints = this.PathPoints;
            enemy.OnLevelStart();
            
            Enemies.Add(_enemy);
        }

        public IEnumerator MoveNextEnemy()
        {
            if (!useStartTimer)
            {
                // Example: Timer 30 and StartTimerDiff 10 make the first release come after 20 s
                // with the start timer and after 30 s without it. StartTimerDiff is zeroed after
                // the first wait, so later waits are the full 30 s.
                StartTimerDiff = 0;
            }
            while (Enable)
            {
                yield return new WaitForSeconds(Timer - StartTimerDiff);
                while (Self.IsWorkTarget || Self.IsWorkInProgress)
                {
                    yield return null;
                }
                // Enable is public and may have been cleared during the waits above.
                if (!Enable)
                {
                    yield break;
                }
                StartTimerDiff = 0;
                if (currentCount < MaxCount)
                {
                    Enemies[currentCount].ActivateEnemy();
                    Debug.Log("GOGOGO enemy");
                    currentCount++;
                    OnEnemyMoveStart.Invoke();
                }
                // With all enemies out, the loop waits here until RemoveEnemy frees a slot.
                while (currentCount >= MaxCount)
                {
                    yield return null;
                }
            }
        }
        public bool RemoveEnemy(Enemy _enemy)
        {
            // Example: MaxCount 3, all released (currentCount 3), and the enemy at index 0 dies.
            // currentCount becomes 2 and indices 0 and 2 swap, so the dead enemy sits at index 2
            // and is the next one ActivateEnemy brings back.
            var enemindex = Enemies.FindIndex((Enemy e) => e.Equals(_enemy));
            bool result = enemindex >= 0;
            if (result)
            {
                currentCount--;
                Enemy res = Enemies[enemindex];
                Enemies[enemindex] = Enemies[currentCount];
                Enemies[currentCount] = res;
            }
            return result;
        }
    }
}
