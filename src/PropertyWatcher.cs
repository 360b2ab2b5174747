/*
 * Collects every ValueContainer reachable through the public properties of a profile root,
 * recursing into properties of other types, and counts their value changes to tell when the
 * profile is dirty or due for saving.
 */
using System.Collections.Generic;
using System.Reflection;

public class PropertyWatcher
{
    /// <summary>
    /// IsNeedToSave turns true only after more than this many changes, so on the eleventh.
    /// </summary>
    private static readonly int _maxChangeCount = 10;

    private int _changeCount = 0;

    private List<ValueContainer> _list = new List<ValueContainer>();

    public PropertyWatcher(ProfileRoot rootObject)
    {
        IteratePropertiesSearch(rootObject, _list);

        _list.ForEach(c => c.OnValueChange += AddChangeCount);
    }

    public void ResetAllProperties() {
        // Each container that was not already 0 raises its change event here, so the count has to
        // be cleared afterwards.
        _list.ForEach(c => c.Float = 0);
        ResetDyrty();
    }

    public void ResetDyrty()
    {
        _changeCount = 0;
    }

    public bool IsDyrty()
    {
        return _changeCount > 0;
    }

    public bool IsNeedToSave()
    {
        return _changeCount > _maxChangeCount;
    }

    private void AddChangeCount(float value)
    {
        _changeCount++;
    }

    private void IteratePropertiesSearch(object o, List<ValueContainer> list)
    {
        foreach (var p in o.GetType().GetProperties())
        {
            if (p.PropertyType == typeof(ValueContainer))
            {
                list.Add((ValueContainer)p.GetValue(o));
            }
            else
            {
                IteratePropertiesSearch(p.GetValue(o), list);
            }
        }
    }
}
