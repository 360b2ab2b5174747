/*
 * Finds ValueContainer assets in a serialized list by full name or by number; a miss returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ContainerGroup : ScriptableObject
{
    [SerializeField]
    private List<ValueContainer> _containers = new List<ValueContainer>();

    public ValueContainer Get(string name) {
        return _containers.Find(c => c.name == name);
    }

    public ValueContainer Get(int index) {
        string namePart = index.ToString();
        // Matches the segment after the first underscore, so "a_3_b" matches 3; every name in the
        // list needs an underscore.
        return _containers.Find(c => c.name.Split('_')[1] == namePart);
    }
}
