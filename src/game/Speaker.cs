/*
 * Asset pairing a Spine animator with a trigger taken from its asset name after the first
 * underscore: "Guard_Talk_Loud" gives "Talk_Loud", while a name without an underscore is logged
 * and returned whole.
 */
using Spine.Unity;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "Speaker", menuName = "Speaker")]
    public class Speaker : ScriptableObject
    {
        public SkeletonMecanim Animation;
        public GameObject GetPrefab()
        {
            return Animation.gameObject;
        }
        public string GetTrigger()
        {
            if(name.Contains("_"))
            {
                return name.Substring(name.IndexOf("_") + 1);
            }
            Debug.Log(name);
            return name;
        }
        public bool CompareWith(SkeletonMecanim otherMecanim)
        {
            return Animation.skeletonDataAsset == otherMecanim?.skeletonDataAsset;
        }
    }
}
