/*
 * Handles a collectible puzzle piece on a level and records whether it has been found in the saved
 * profile, keyed by the level number read on enable. On start, a piece already recorded for this
 * level removes its effect and collider, starts its worker with zero work time and removes itself.
 * A click while the game is not paused records the piece, saves the profile and shows the level's
 * puzzle panel for four seconds. The first such find in a profile also sets the first-puzzle flags
 * and reveals an extra text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Interactable;
using game;

public class PuzzlePart : MonoBehaviour
{
    InteractableObject _self;
    Collider2D _colider;
    int current_level = 1;

    [SerializeField]
    GameObject _fx;

    private void OnEnable()
    {
        _self = GetComponent<InteractableObject>();
        _colider = GetComponent<Collider2D>();

        // Read here rather than in Start because Start compares this number against the profile.
        current_level = GameController.CurrentLevelNumber;
    }

    void Start()
    {
        // A nonzero owl level means the piece was already collected on this level.
        if(ProfileProperty.GetOwlLevel(current_level) != 0)
        {
            DestroyImmediate(_fx);
            _colider.enabled = false;

            // Zeroing the current state's work time before starting the worker lets the worker
            // finish its stage without waiting.
            _self.stateController.CurrentState.WorkTime = 0;
            _self.workerController.StartWork();

            // Removing the component also stops the OnMouseUp handler below from running.
            DestroyImmediate(this);
        }
    }

    public static IEnumerator showPanel(GameObject panel)
    {
        panel.SetActive(true);
        // WaitForSeconds runs on scaled time, so the panel stays open longer while the game is
        // slowed or paused.
        yield return new WaitForSeconds(4);
        panel.SetActive(false); 
    }

    public void OnMouseUp()
    {
        // Clicks are ignored while the game is paused.
        if(Time.timeScale == 0)
            return;

        var panel = CLevelController.Instance.transform.Find("new_puzzle_panel");

        if(ProfileProperty.GetCompleteFirstPuzzle() == 0)
        {
            ProfileProperty.SetCompleteFirstPuzzle(true);
            ProfileProperty.SetPuzzleAttetion(true);
            panel.Find("first_text").gameObject.SetActive(true);
        }
        // The coroutine runs on this component, which keeps the panel's timer tied to this piece.
        StartCoroutine(showPanel(panel.gameObject));

        ProfileProperty.SetOwlLevel(current_level, 1);
        ProfileManager.SaveProfile();
    }
}
