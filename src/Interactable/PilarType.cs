namespace Interactable
{
    /// <summary>
    /// A colour of the pillar puzzle; its number times two indexes the pair of pillar renderers.
    /// </summary>
    public enum PilarType
    {
        BLUE_PILAR,
        GREEN_PILAR,
        PURPLE_PILAR,
        RED_PILAR,
        YELLOW_PILAR
    }
}
