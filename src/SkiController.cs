using System.Collections.Generic;
using UnityEngine;
using Interactable;

/// <summary>
/// Counts ski objects in a static list shared across all instances; when only one remains, a
/// resource is given and its effect is turned off.
/// </summary>
public class SkiController : MonoBehaviour, Interactable.IObjectComponent
{
    private static List<SkiController> skiControllers = new List<SkiController>();
    [SerializeField] private AddResourseScript _res;
    private FXActivator fX;
    private InteractableObject self;
    public void RemoveController()
    {
        skiControllers.Remove(this);
        // Fires when exactly one controller remains.
        if (skiControllers.Count == 1)
        {
            _res.AddResourse();
            skiControllers[0].fX.enabled = false;
        }
    }

    public void OnStartObject()
    {
        // Pieces of an earlier load of the level are destroyed: they no longer count.
        skiControllers.RemoveAll(s => s == null);
        skiControllers.Add(this);
        self = GetComponent<InteractableObject>();
        fX = GetComponent<FXActivator>();
    }
}
