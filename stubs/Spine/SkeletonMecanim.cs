// Stand-in for the Spine runtime (not Spine's code): the component and field the game reads.
// Nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public partial class SkeletonDataAsset : ScriptableObject { }

    public partial class SkeletonMecanim : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
    }
}
