namespace Interactable
{
    /// <summary>
    /// A part of a level object that InteractableObject starts when the level starts.
    /// </summary>
    public interface IObjectComponent
    {
        void OnStartObject();
    }
}
