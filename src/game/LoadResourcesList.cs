/*
 * Copies the serialized base sprite array into the static ResourceList each time Unity
 * deserializes this component, so the sprites are there once the object has loaded.
 */
using UnityEngine;

namespace game
{
    public class LoadResourcesList : MonoBehaviour, ISerializationCallbackReceiver
    {
        [SerializeField]
        Sprite[] BaseResources;

        public void OnAfterDeserialize()
        {
            ResourceList.BaseResources = BaseResources;
        }

        public void OnBeforeSerialize()
        {
            //do nothing
        }
    }
}
