namespace game
{
    /// <summary>
    /// Receives the variant the player picks on the BuildingPanel.
    /// </summary>
    public interface IBuildingPanelUser
    {
        void Choice(int index);
    }
}
