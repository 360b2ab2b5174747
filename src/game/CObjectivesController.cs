/*
 * Tracks level objectives and their on-screen text. Start takes objectives from CLevelConfig,
 * gives each a text key and fills in any negative needCount from what the scene holds. It checks
 * object objectives against current counts, subscribes UpdateReadyInfo to resource count changes
 * and writes the list. Two UpdateReadyInfo overloads recompute remaining counts, one for named
 * objects and one for inventory items; they mark objectives ready and rewrite the text when a
 * count changes. CompleteObjective plays a sound and completes the level once every objective is
 * ready.
 */
using System;
using System.Collections.Generic;
using Interactable;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.Events;

namespace game
{

    public class CObjectivesController : MonoBehaviour
    {
        [SerializeField]
        private List<Objective> _objectives ;
        [SerializeField]
        private List<Text> _objectivesText;
        [SerializeField]
        private bool isDecreaseCount = false;
        public AudioClip TaskReady;
        AudioSource audioSource;


        void Start()
        {
            _objectives = CLevelConfig.Objectives.Value;
            GameObject.Find("level_number_text").GetComponent<Text>().text = TextReplaceController.GetLevelName(GameController.CurrentLevelNumber);
            audioSource = gameObject.AddComponent<AudioSource>();
            InteractableObject[] interactableObjects = FindObjectsOfType<InteractableObject>();
            for (int j = 0; j < _objectives.Count; j++)
            {
                Objective obj = _objectives[j];
                // The key for the second objective of level 5 is Objective_lvl_5_2; objectives are
                // numbered from 1.
                obj.textKey = string.Format("Objective_lvl_{0}_{1}", GameController.CurrentLevelNumber, j + 1);

                // A negative needCount is derived from the scene. It counts interactables carrying
                // the objective's object name, or, with no name, sums the resource's income over
                // every state of every interactable.
                if (obj.needCount < 0)
                {
                    obj.needCount = 0;
                    if (obj.objectName != "")
                    {
                        foreach (InteractableObject interactableObject in interactableObjects)
                        {
                            if (interactableObject.Name == obj.objectName)
                            {
                                obj.needCount++;
                                Debug.Log(interactableObject.name + " " + obj.objectName);
                            }
                        }
                    }
                    else
                    {
                        foreach (InteractableObject interactableObject in interactableObjects)
                        {
                            foreach (var st in interactableObject.stateController.States)
                            {
                                // Two states with incomes of 2 and 3 for this resource give a
                                // needCount of 5.
                                obj.needCount += st.Incom.Resources[obj.inventoryName];
                            }
                        }
                    }
                }

                // Each objective starts with its full amount still needed.
                obj.currentCount = obj.needCount;
            }
            ResourseLevelManager.Instance.OnResourceCountChange.AddListener(UpdateReadyInfo);
            for (int i = 0; i < _objectives.Count; i++)
            {
                Objective obj = _objectives[i];
                // An objective needing nothing is ready at once; for named objects the remaining
                // count is then recomputed from ObjectLevelManager.
                obj.ready = obj.currentCount <= 0;
                if (!string.IsNullOrEmpty(obj.objectName))
                {
                    int count = ObjectLevelManager.Instance.GetObjectCount(obj.objectName, obj.objectStage);
                    obj.currentCount = obj.needCount - count;
                    obj.ready = obj.currentCount <= 0;

                    // If every objective is already ready, CompleteObjective can complete the
                    // level during Start.
                    if (obj.ready)
                    {
                        CompleteObjective(i);
                    }
                }

            }
            for (int i = 0; i < _objectivesText.Count; i++)
            {
                _objectivesText[i].text = "";
            }
            RewriteAllObjectives();
           
        }

        public void UpdateReadyInfo(string UpdateObjectName)
        {
            bool isUpdated = false;
            //Check objects
            for (int i = 0; i < _objectives.Count; i++)
            {
                Objective obj = _objectives[i];
                if (!obj.ready)
                {
                    if (!string.IsNullOrEmpty(obj.objectName) && UpdateObjectName == obj.objectName)
                    {
                        int count = ObjectLevelManager.Instance.GetObjectCount(obj.objectName, obj.objectStage);

                        // Evaluated before currentCount is overwritten, so isUpdated records
                        // whether any remaining count changed and the text is rewritten only then.
                        isUpdated = isUpdated || obj.currentCount != (obj.needCount - count);
                        obj.currentCount = obj.needCount - count;

                        // Unlike the other overload, this one never marks an objective with
                        // needCount 0 as ready.
                        obj.ready = obj.needCount > 0 && obj.currentCount <= 0;
                        if (obj.ready)
                        {
                            CompleteObjective(i);
                        }
                    }
                }
            }

            if (isUpdated)
            {
                RewriteAllObjectives();
            }
        }
        public void UpdateReadyInfo()
        {
            bool isUpdated = false;
            //Check resources
            for (int i = 0; i < _objectives.Count; i++)
            {
                Objective obj = _objectives[i];
                if (!obj.ready)
                {
                    // Only objectives whose inventoryName evaluates true are counted here.
                    if (obj.inventoryName)
                    {
                        int count = ResourseLevelManager.Instance.GetInventoryObjectCount(obj.inventoryName);

                        isUpdated = isUpdated || obj.currentCount != (obj.needCount - count);
                        obj.currentCount = obj.needCount - count;

                        obj.ready = obj.currentCount <= 0;
                        if (obj.ready)
                        {
                            CompleteObjective(i);
                        }
                    }
                }
            }
            if (isUpdated)
            {
                RewriteAllObjectives();
            }
        }

        /// <summary>
        /// Fills the text slots in order with objectives that are not yet ready, so completed ones
        /// drop out and later ones move up. Leftover slots are cleared and hidden, and objectives
        /// beyond the slot count are not shown.
        /// </summary>
        private void RewriteAllObjectives()
        {
            int panNumber = 0;
            for (int i = 0; i < _objectives.Count && panNumber < _objectivesText.Count; i++)
            {
                if (!_objectives[i].ready)
                {
                    // With isDecreaseCount the remaining amount is shown, otherwise the total
                    // needed; needing 5 with 2 collected shows 3 or 5.
                    int count = isDecreaseCount ? _objectives[i].currentCount : _objectives[i].needCount;
                    _objectivesText[panNumber].gameObject.SetActive(true);
                    // The text comes from the localized key with the count as its parameter, after
                    // a fixed run of leading spaces.
                    _objectivesText[panNumber].text = "        " + TextReplaceController.GetTextThroughParameter<int>(_objectives[i].textKey, count);

                    panNumber++;
                }
            }
            while (panNumber < _objectivesText.Count)
            {
                _objectivesText[panNumber].text = "";
                _objectivesText[panNumber].gameObject.SetActive(false);
                panNumber++;
            }
        }

        private void CompleteObjective(int i)
        {
            if (TaskReady != null)
                SoundManager.StartSound(this, audioSource, TaskReady);
            // Counts ready objectives across the whole list, so the level completes only when all
            // of them are ready, not just objective i.
            bool levelComplete = _objectives.Count(obj => obj.ready) >= _objectives.Count;

            if (levelComplete)
            {
                CLevelController.Instance.SetLevelComplete();
            }

        }
    }
}
