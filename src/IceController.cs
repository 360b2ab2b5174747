/*
 * Gathers all objects tagged can_freeze when the scene starts and drops an ice prefab on a random
 * one every freezeInterval seconds. Objects found inactive when picked are removed from the pool
 * for good, and once the pool is empty the cycle keeps running but places no ice.
 */
using System.Collections.Generic;
using UnityEngine;

public class IceController : MonoBehaviour
{
    [SerializeField] private GameObject IcePrefab;

    private List<GameObject> freezableObjects;

    /// <summary>
    /// Seconds between placements, counted in scaled time.
    /// </summary>
    public int freezeInterval = 5;
	private void Start()
	{
        // The tag search runs once, so objects tagged later are never frozen and only active
        // objects are found.
        freezableObjects = new List<GameObject>(GameObject.FindGameObjectsWithTag("can_freeze"));
        StartCoroutine(FreezeCycle());
    }

    private System.Collections.IEnumerator FreezeCycle()
    {
        while (true)
        {
            FreezeRandomObject();
            yield return new WaitForSeconds(freezeInterval);
        }
    }

    private void FreezeRandomObject()
    {
        if (freezableObjects.Count == 0) return;

        int index = Random.Range(0, freezableObjects.Count);
        GameObject target = freezableObjects[index];

        // An inactive target is dropped and another pick made; each retry shrinks the list, so the
        // recursion ends at the empty check.
        if (!target.activeSelf)
        {
            freezableObjects.Remove(target);
            FreezeRandomObject();
            return;
        }

        Vector3 pos = target.transform.position;
        // The ice goes one unit lower on z than the target and is not parented, so it does not
        // follow the target if that moves.
        pos.z -= 1;

        GameObject ice = Instantiate(IcePrefab);
        ice.transform.position = pos;
    }
}
