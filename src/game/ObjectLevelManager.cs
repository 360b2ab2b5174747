/*
 * Keeps a level's interactable objects in one list and also groups them by hero type for alarms.
 * Awake creates an empty list for each hero type and sets Instance. AddAllObjects then collects
 * the scene's objects, files them under hero types, calls OnLevelStart on each and updates road
 * danger. The count and lookup methods search the full list by name, state or place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Per-level registry of interactable objects; Instance points to the live one, set on enable
    /// and cleared on its disable.
    /// </summary>
    public class ObjectLevelManager : MonoBehaviour
    {
        private Dictionary<E_PEOPLE_TYPE, List<Interactable.InteractableObject>> HeroesList;
        public List<Interactable.InteractableObject> LevelObjectsList { get; private set; }
        public static ObjectLevelManager Instance { get; private set; }

        public void Awake()
        {
            LevelObjectsList = new List<Interactable.InteractableObject>();
            HeroesList = new Dictionary<E_PEOPLE_TYPE, List<Interactable.InteractableObject>>();
            // Every enum value from E_WORKER up to, but not including, Last gets a list. Looking
            // up any other value in HeroesList throws.
            for (E_PEOPLE_TYPE type = E_PEOPLE_TYPE.E_WORKER; type < E_PEOPLE_TYPE.Last; type++)
            {
                HeroesList.Add(type, new List<Interactable.InteractableObject>());
            }
            Instance = this;
        }

        /// <summary>
        /// Занесение  урровня с контраллером згаданы все объекты уровня
        /// </summary>
        public void AddAllObjects()
        {
            // Objects are appended rather than replaced, so each call adds the scene's objects
            // again.
            LevelObjectsList.AddRange(FindObjectsOfType<Interactable.InteractableObject>());
            foreach (Interactable.InteractableObject obj in LevelObjectsList)
            {
                // Objects named "castle" or "WorkerInCage" always go into the worker list,
                // whatever their parent.
                if (obj.Name == "castle")
                {
                    HeroesList[E_PEOPLE_TYPE.E_WORKER].Add(obj);
                }
                if (obj.Name == "WorkerInCage")
                {
                    HeroesList[E_PEOPLE_TYPE.E_WORKER].Add(obj);
                }
                if (obj.transform.parent == null)
                {
                    obj.OnLevelStart();
                }
                else
                {
                    // For a parented object, only the first child of its parent is checked for a
                    // CHero. If one is found, the object is filed under that hero's type.
                    // OnLevelStart runs for every object either way.
                    var hero = obj.transform.parent.GetChild(0).GetComponent<CHero>();
                    if (hero)
                    {
                        HeroesList[hero.hero_type].Add(obj);
                    }
                    obj.OnLevelStart();
                }
            }

            ChangeDanger();
        }

        public void ChangeDanger()
        {
            CUnitController.OnChangeRoadDanger();
        }

        /// <summary>
        /// Включает аларм на строениях с объектом 
        /// </summary>
        /// <param name="type"></param>
        public void AlarmBuildingContainsHero(E_PEOPLE_TYPE type)
        {
            foreach (Interactable.InteractableObject obj in HeroesList[type])
            {
                // Only objects with a current state start the alarm.
                if (obj.CurrentState != null)
                {
                    obj.StartAlarm();
                }
            }
            if (type == E_PEOPLE_TYPE.E_WORKER)
            {
                // For workers, every worker building in the scene also highlights its workers.
                foreach (var build in FindObjectsOfType<Interactable.BuildingWorkerController>())
                {
                    build.HilightWorkers();
                }
            }
        }

        /// <summary>
        /// подсчитывает количество объектов на уровне
        /// </summary>
        /// <param name="_name"></param>
        /// <returns></returns>
        public int GetObjectCount(string _name)
        {
            int res = 0;
            foreach (Interactable.InteractableObject obj in LevelObjectsList)
            {
                if (obj.Name == _name)
                {
                    res++;
                }
            }
            return res;
        }

        /// <summary>
        /// подсчитывает количество объектов на уровне находящихся опредделенно стадии
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_stage_name"></param>
        /// <returns></returns>
        public int GetObjectCount(string _name, string _stage_name)
        {
            int res = 0;
            foreach (Interactable.InteractableObject obj in LevelObjectsList)
            {
                if (obj.Name == _name)
                {
                    Interactable.StateController state;
                    obj.TryGetComponent(out state);
                    Interactable.State curState = null;
                    if (state)
                    {
                        curState = obj.GetComponent<Interactable.StateController>().CurrentState;
                    }
                    // Objects with no StateController or no current state are counted only when
                    // _stage_name is null or empty. Objects that do have a state are counted only
                    // when its non-empty name equals _stage_name.
                    if (curState == null)
                    {
                        if (string.IsNullOrEmpty(_stage_name))
                        {
                            res++;
                        }
                    }
                    else
                    if (!string.IsNullOrEmpty(curState.StateName) && (curState.StateName == _stage_name))
                    {
                        res++;
                    }
                }
            }
            return res;
        }

        public Interactable.InteractableObject GetObjectByPlacePos(Point place_pos)
        {
            // Returns the first object at that place, or null if none is there.
            return LevelObjectsList.Find(item => item.PlacePos == place_pos);
        }

        private void OnEnable()
        {
            Instance = this;
        }

        private void OnDisable()
        {
            if (Instance == this)
                Instance = null;
        }
    }
}
