/*
 * Skips the renderer scan, so setting colour or texture changes none of its own renderers.
 */
using UnityEngine;

public class PropertyBlockHolderOff : PropertyBlockHolder
{
    protected override void UpdateRenderers() { }
}
