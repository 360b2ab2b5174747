/*
 * Shows tool objects, the direct children of this transform, chosen by the decimal digits of an
 * index, plus a boat or fly prop that turns to an angle. Awake collects the tools and lifts the
 * first tool's children up to this transform. ActivateTools works once per SetReady, which
 * AnimationHelper calls at animation end, and setSecondOffset picks one child variant inside each
 * tool.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class ToolsActivator : MonoBehaviour
{
    private GameObject[] tools;
    private int offset; //смещение от 0 (при первой установке можно установить смещение = 10)

    private bool isReadyToActivateTools = true;
    
    private Transform boat;
    private Transform fly;

    private Coroutine rotation;

    private void Awake()
    {
        var tr = transform;
        tools = new GameObject[tr.childCount];
        for (int i = 0; i < tools.Length; ++i)
            tools[i] = tr.GetChild(i).gameObject;
        
        if (tr.childCount > 0)
        {
            var nested = tools[0].transform.Find("boat_holder");
            nested?.gameObject.SetActive(true);
            boat = nested?.Find("boat");
            fly =  nested?.Find("fly");

            // Reparenting removes each child from the first tool, so the loop runs from the last
            // index down. The moved children arrive after the tools array was filled, so they are
            // not tools.
            for (int i = tools[0].transform.childCount - 1; i >= 0; --i)
                tools[0].transform.GetChild(i).SetParent(tr);
        }
        
        GetComponent<Animator>().enabled = true;
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        boat?.gameObject.SetActive(false);
        fly?.gameObject.SetActive(false);
    }

    public void SetReady()
    {
        isReadyToActivateTools = true;
    }

    public void ActivateTools(int index)
    {
        Debug.Log("ActivateTools " + index + " " + isReadyToActivateTools);
        if (!isReadyToActivateTools) return;
        isReadyToActivateTools = false;
        
        // The first tool is not hidden here. Each decimal digit then shows tools[digit + offset]:
        // index 23 with offset 0 shows tools 3 and 2, and index 0 shows none.
        for (int i = 1; i < tools.Length; ++i)
            tools[i].SetActive(false);
        while (index > 0)
        {
            tools[index % 10 + offset].SetActive(true);
            index /= 10;
        }

    }

    public void ActivateBoat(int angle)
    {
        if (boat)
        {
            // A negative angle hides the prop. Any rotation in progress is stopped, so only one
            // coroutine turns the boat or fly at a time.
            boat.gameObject.SetActive(angle >= 0);
            if(rotation != null) StopCoroutine(rotation);
            rotation = StartCoroutine(rotationTo(boat, angle));
        }
    }
    
    public void ActivateFly(int angle)
    {
        if (fly)
        {
            fly.gameObject.SetActive(angle >= 0);
            boat.gameObject.SetActive(false);
            if(rotation != null) StopCoroutine(rotation);
            rotation = StartCoroutine(rotationTo(fly, angle));
        }
    }

    /// <summary>
    /// Rotates the given boat or fly, at about 500 degrees per second around Y.
    /// </summary>
    public IEnumerator rotationTo(Transform target, float angle)
    {
        var startRotation = target.localRotation;
        var endRotation = Quaternion.Euler(0, angle, 0);
        // The duration is the Y difference over 500, so turning from 0 to 90 degrees takes 0.18 s.
        // With no difference the step is infinite and the loop ends after one frame.
        var fullTime = Mathf.Abs(startRotation.eulerAngles.y - angle) / 500f;
        
        for (float t = 0; t < 1; t+= Time.deltaTime / fullTime)
        {
            target.localRotation = Quaternion.Lerp(startRotation, endRotation, t);
            yield return null;
        }
            
        target.localRotation = endRotation;

        rotation = null;
    }
    
    public void setOffset(int _offset)
    {
        offset = _offset;
    }
    
    public void setSecondOffset(int _offset)
    {
        foreach (GameObject tool in tools)
        {
            var len = tool.transform.childCount;
            // The index is clamped to the last child: with three children and an offset of 5, only
            // child 2 stays active.
            var index = Mathf.Min(tool.transform.childCount - 1, _offset);
            for (int i = 0; i < len; ++i)
            {
                tool.transform.GetChild(i).gameObject.SetActive(i == index);
            }
        }
    }

    private void non()
    {
    }
    public void SetRoadProperty(string property, bool isActive)
    {
        // Only isBoat and isFly are handled. Active means angle 0, and inactive means -1, which
        // hides the prop.
        int angle = isActive ? 0 : -1;
        switch (property)
        {
            case "isBoat":
                ActivateBoat(angle);
                break;
            case "isFly":
                ActivateFly(angle);
                break;
        }
    }

}
