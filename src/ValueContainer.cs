/*
 * A float asset that other code reads as a float, bool or int and watches for changes through its
 * event.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ValueContainer", menuName = "Profile/ValueContainer", order = 100)]
public class ValueContainer: ScriptableObject
{
    public delegate void ValueChange(float value);

    private float _value = 0;

    public event ValueChange OnValueChange;

    public float Float {
        get { return _value; }
        set { SetValue(value); }
    }

    public bool Bool { 
        get { return Float != 0; }
        set { Float = value ? 1 : 0; }
    }

    public int Int {
        // The cast truncates toward zero: 2.7 reads as 2 and -2.7 as -2.
        get { return (int)Float; }
        set { Float = value; }
    }

    private void SetValue(float newValue) {
        // Setting the current value again raises no event.
        if (newValue != _value)
        {
            _value = newValue;
            OnValueChange?.Invoke(newValue);
        }
    }
}
