/*
 * On Awake, places one instance of each owl's model under this panel. The owl's id is made of the
 * digits in the item's name joined together, e.g. "Owl_12" gives 12. An owl whose stored level is
 * above zero is animated; any other owl is shown still with its NotCollected texture.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class OwlCollectionPanel : MonoBehaviour
    {
        public GameObject OwlItemPrefab;
        public List<OwlItem> Owls;

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            foreach (var owlItem in Owls)
            {
                // A name with no digits gives an empty string, and int.Parse throws on it.
                bool isUnlock = ProfileProperty.GetOwlLevel(int.Parse(string.Join("", owlItem.name.Where(c => char.IsDigit(c)))))>0;
                var owlGameobject = Instantiate(owlItem.Owl, transform);
                owlGameobject.AddComponent<RectTransform>().localPosition = Vector3.zero;
                owlGameobject.GetComponentInChildren<Animator>().enabled = isUnlock;
                if (!isUnlock)
                {
                    // The renderer's own copy of the material takes the locked texture, so other
                    // renderers that share the material keep theirs.
                    owlGameobject.GetComponentInChildren<MeshRenderer>().material.mainTexture = owlItem.NotCollected;
                }
            }
        }
    }
}
