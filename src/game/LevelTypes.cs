using UnityEngine;

namespace game
{
    /// <summary>
    /// Anything that can fill a worker slot of a state: a walking worker or hero, or the timer of
    /// E_TIME jobs.
    /// </summary>
    public interface IUniversalWorker
    {
        E_PEOPLE_TYPE worker_type { get; }
        Vector3 Position { get; }
        void SetWorkAnimation(string animationName, float animationTime);
        void StopWorking(Interactable.WorkerController obj, bool isFirst = true);
    }

    /// <summary>
    /// Progress (0..1) that the bubble's bar polls.
    /// </summary>
    public delegate float GetLoad();

    /// <summary>
    /// A graph edge: indexes into Graph.points.
    /// </summary>
    [System.Serializable]
    public class Edge
    {
        public int start;
        public int end;
    }

    /// <summary>
    /// The int is the index into CSkillController's sprite and duration lists.
    /// </summary>
    public enum E_SKILL_TYPE
    {
        E_SKILL_FAST_SPEED,
        E_SKILL_FREEZE,
        E_SKILL_FAST_RES_GENERATE,
        E_SKILL_PLUS_RES_3,
        E_SKILL_MORE_RES,
        E_SKILL_PLUS_WORKER,
        E_SKILL_PLUS_RES_6,
        E_SKILL_PLUS_FOOD,
        E_SKILL_PLUS_WOOD,
        E_SKILL_PLUS_STONE,
        E_SKILL_PLUS_GOLD,
        E_SKILL_PLUS_GEM,
        E_SKILL_DISCOUNT
    }

    /// <summary>
    /// Which upgrade limit of CLevelConfig applies.
    /// </summary>
    public enum E_UPGRADE_TYPE
    {
        E_HOME_UPGRADE,
        E_FOOD_UPGRADE,
        E_WOOD_UPGRADE,
        E_STONE_UPGRADE,
        E_0_UPGRADE,
        E_MAX_UPGRADE,
        E_WORKER_UPGRADE,
        E_GOLD_UPGRADE,
        E_GEM_UPGRADE
    }
}
