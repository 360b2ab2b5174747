namespace Interactable
{
    /// <summary>
    /// A colour of the button puzzle; its number indexes the button sprites and
    /// SuperLogic.InterfaceColors.
    /// </summary>
    public enum SuperButtonType
    {
        RED,
        GREEN,
        BLUE,
        YELLOW,
        PURPLE
    }
}
