/*
 * Turns darkness on and off by raising OnDarknessEnable and OnDarknessDisable. Enabling first
 * makes each WorkerController under every ObjectsToBlock entry cancel its interaction, so
 * listeners run after those orders are dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using game;
using Interactable;
using System.Linq;

public class DarknessActivator : MonoBehaviour
{ 
    
    private Animator mainImgageAnimator;
    [SerializeField] private List<GameObject> ObjectsToBlock = new List<GameObject>();

    public UnityEvent OnDarknessEnable = new UnityEvent();
    public UnityEvent OnDarknessDisable = new UnityEvent();
    void Start()
    {
        // true makes the search include inactive children.
        mainImgageAnimator = GetComponentInChildren<Animator>(true);
    }

    public void EnableDarkness()
    {
        CancelObjectsOrders();
        OnDarknessEnable.Invoke();
    }

    public void DisableDarknes()
    {
        OnDarknessDisable.Invoke();
    }

    void CancelObjectsOrders()
    {
        foreach (GameObject obj in ObjectsToBlock)
        {
            foreach(WorkerController worker in obj.GetComponentsInChildren<WorkerController>().ToList()) 
            {
                worker.CancelInteraction();
            }
        }
    }
}
