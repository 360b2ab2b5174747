namespace Majong
{
    /// <summary>
    /// Side of a neighbouring tile: TOP/BOTTOM and LEFT/RIGHT on the same layer, ABOVE on a higher
    /// one.
    /// </summary>
    public enum SIDE
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        ABOVE
    }
}
