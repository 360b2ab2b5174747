/*
 * Holds per-level settings set in the inspector: upgrade caps, starting resources, skills,
 * end-level and weather data. It is reachable through a static Instance that Awake sets and
 * OnDestroy clears. GetUprgadeCountByType and SetUprgadeCountByType map upgrade types onto the cap
 * fields. Objectives and Gold_time are looked up on each read from the current level number, and
 * Gold_time also uses the profile difficulty through CLevelsConfig.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using game;

namespace game
{

public class CLevelConfig : MonoBehaviour
{
    /// <summary>
    /// A skill entry paired with its needTime, which stays 40 when built without arguments.
    /// </summary>
    [System.Serializable]
    public class Skill
    {
        public E_SKILL_TYPE skill;
        public int needTime = 40;
        public Skill()
        {
        }
        public Skill(E_SKILL_TYPE _skill, int _needTime)
        {
            skill = _skill;
            needTime = _needTime;
        }
    }
    private static string _objectivesPath = "Objectives/Level_";
    public static CLevelConfig Instance { get; private set; }
    /// <summary>
    /// Loads the asset on every read, e.g. level 3 loads "Objectives/Level_3"; Resources.Load gives
    /// null when no such asset exists.
    /// </summary>
    public static Objectives Objectives { get { return Resources.Load<Objectives>(_objectivesPath + GameController.CurrentLevelNumber); } }
    public static float Gold_time {
        get {
			// With no CLevelsConfig instance, the fixed 550 is returned in place of the per-level,
			// per-difficulty value.
			if (!CLevelsConfig.Instance)
				return 550f;
			DIFFICULTY_NAMES difficulty = ProfileManager.CurrentProfileDifficulty;
			return CLevelsConfig.Instance.GetGoldTime(GameController.CurrentLevelNumber, difficulty);
		}
    }

    [Header("Upgrade")]
    public int home_upgrade_count;
    public int food_upgrade_count;
    public int wood_upgrade_count;
    public int stone_upgrade_count;
    public int gold_upgrade_count = 1;
    public int gem_upgrade_count = 1;
    [Header("Worker count")]
    public int worker_upgrade_count = 2;
    [Header("Resource")]
    public ResourceList start_resorce;
    [Header("Skills")]
    public List<Skill> skills;
    [Header("End Level")]
    public UnityEvent EndLevelEvent;
	public float ExtendFinalLevelTime;
    [Header("CARTOON")]
    public string next_cartoon = "";
    [Header("Weather")]
    public bool HideWeatherInterface;
    public List<WeatherData> WeatherCycles;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
	
	public int GetUprgadeCountByType(E_UPGRADE_TYPE type)
    {
		switch (type)
        {
			case E_UPGRADE_TYPE.E_HOME_UPGRADE:
				return home_upgrade_count;
			case E_UPGRADE_TYPE.E_FOOD_UPGRADE:
				return food_upgrade_count;
			case E_UPGRADE_TYPE.E_WOOD_UPGRADE:
				return wood_upgrade_count;
			case E_UPGRADE_TYPE.E_STONE_UPGRADE:
				return stone_upgrade_count;
			// E_0 and E_MAX are fixed bounds with no field behind them: 0 and int.MaxValue.
			case E_UPGRADE_TYPE.E_0_UPGRADE:
				return 0;
			case E_UPGRADE_TYPE.E_MAX_UPGRADE:
				return int.MaxValue;
			case E_UPGRADE_TYPE.E_WORKER_UPGRADE:
				// Returns one less than the configured count, so the default 2 gives 1.
				return worker_upgrade_count-1;
			case E_UPGRADE_TYPE.E_GOLD_UPGRADE:
				return gold_upgrade_count;
            case E_UPGRADE_TYPE.E_GEM_UPGRADE:
                return gem_upgrade_count;
			default:
				return 0;
		}
	}
	
	public void SetUprgadeCountByType(E_UPGRADE_TYPE type, int value)
    {
		// Only home, food, wood and stone can be set; any other type leaves every field unchanged.
		switch(type)
		{
			case E_UPGRADE_TYPE.E_HOME_UPGRADE:
				home_upgrade_count = value;
				break;
			case E_UPGRADE_TYPE.E_FOOD_UPGRADE:
				food_upgrade_count = value;
				break;
			case E_UPGRADE_TYPE.E_WOOD_UPGRADE:
				wood_upgrade_count = value;
				break;
			case E_UPGRADE_TYPE.E_STONE_UPGRADE:
				stone_upgrade_count = value;
				break;
		}
	}
}

}
