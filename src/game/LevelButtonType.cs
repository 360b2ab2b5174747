namespace game
{
    /// <summary>
    /// The map's level button kinds: standard levels, the bonus (extra) chapter and the collection.
    /// </summary>
    public enum LevelButtonType
    {
        Standart,
        Extra,
        Collections
    }
}
