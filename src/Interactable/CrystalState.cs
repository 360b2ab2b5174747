namespace Interactable
{
    /// <summary>
    /// What a crystal of the light chain has: built, its ray aimed at its target, light coming in.
    /// Light (built and lit) makes it glow and emit; All also aims the ray, so the target is lit.
    /// </summary>
    [System.Flags]
    public enum CrystalState
    {
        None = 0,
        Build = 1,
        Direct = 2,
        On = 4,
        Light = Build | On,
        All = Build | Direct | On
    }
}
