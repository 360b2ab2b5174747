/*
 * Room panel that shows each present once its level index holds a medal and plays a one-time
 * unlock for presents earned since the last check, saving the unlocked flag through
 * ProfileProperty. While an unlock runs, Exit and Escape cannot close the panel for five seconds.
 */
using game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PresentRoom : MonoBehaviour
{
    [SerializeField]
    private Transform _presentHolder;
    [SerializeField]
    private List<PresentView> _present = new List<PresentView>();
    [SerializeField]
    private Panel _panel;
    public bool isUnlock;

    void Start()
    {
        _panel = GetComponent<Panel>();
        SetPresent();
    }

    private void SetPresent() {
        foreach (var present in _present)
        {
            present.TurnImage(ProfileProperty.GetLevelMedal(present.IndexUnlock) > 0);
        }
    }

    public void CheckUnlock() {
        foreach (var present in _present)
        {
            // The saved flag makes each present unlock only once; the room is activated first so
            // the coroutine and animation can run.
            if (!ProfileProperty.GetUnlockItem(present.IndexUnlock) && ProfileProperty.GetLevelMedal(present.IndexUnlock) > 0) { 
                this.gameObject.SetActive(true);
                StartCoroutine(WaitUnlock());
                present.Unclock();
                ProfileProperty.SetUnlockItem(present.IndexUnlock, true);
            }
        }
    }

    IEnumerator WaitUnlock() {
        isUnlock = true;
        yield return new WaitForSeconds(5f);
        isUnlock = false;
    }

    public void Exit() {
        if(!isUnlock)
            _panel.Close();
    }

    public void OpenRoom()
    {
        this.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.Escape)) { 
            Exit();
        }
    }
}
