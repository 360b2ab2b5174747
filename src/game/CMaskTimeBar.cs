/*
 * A CTimeBar that shows its fill through a SpriteMask's alpha cutoff instead of an image fill.
 */
using UnityEngine;

namespace game
{
    public class CMaskTimeBar : CTimeBar
    {

        SpriteMask mask;

        void Start()
        {
            mask = GetComponent<SpriteMask>();
            base.Start();
        }

        protected override void SetImageFilling(float f)
        {
            mask.alphaCutoff = f;
        }
    }
}
