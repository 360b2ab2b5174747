/*
 * Multiplies the sibling ScrollRect's scroll sensitivity by WinMultiplier once at start, e.g. 1 to
 * 25, then removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewSettings : MonoBehaviour
{
    public float WinMultiplier = 25f;
    public float MacMultiplier = 1f;

    private void Start()
    {
        var sr = GetComponent<ScrollRect>();
        sr.scrollSensitivity *= WinMultiplier;

        // Уничтожаем компонент, чтобы он не задерживался
        Destroy(this);
    }
}
