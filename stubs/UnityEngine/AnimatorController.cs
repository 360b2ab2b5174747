// Stand-in for the Unity engine (not Unity's code): the state each layer of an animator controller
// starts in, which an Animator reports until a state is played on that layer.
namespace UnityEngine
{
    public partial class RuntimeAnimatorController
    {
        /// <summary>The default state's name per layer index, as the controller asset holds it.</summary>
        public string[] layerDefaultStates = new string[0];
    }

    public partial class Animator
    {
        AnimatorStateInfo DefaultState(int layer)
        {
            var names = runtimeAnimatorController?.layerDefaultStates;
            if (names == null || layer < 0 || layer >= names.Length || names[layer] == null) return default;
            return new AnimatorStateInfo { _hash = StringToHash(names[layer]) };
        }
    }
}
