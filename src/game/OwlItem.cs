/*
 * Asset holding a texture for the not-collected state and an owl object.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "OwlItem", menuName = "OwlItem", order = 56)]
    public class OwlItem : ScriptableObject
    {
        [SerializeField]
        public Texture NotCollected;
        [SerializeField]
        public GameObject Owl;
    }
}
