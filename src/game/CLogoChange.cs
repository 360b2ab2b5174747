/*
 * Replaces this Image's sprite with StreamingAssets/Logos/logo.png when that file exists, shown at
 * half its native size; otherwise the Image is left as it is.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CLogoChange : MonoBehaviour
    {
        private void Start()
        {
            LoadLogoSprite();
        }

        private void LoadLogoSprite()
        {
            string path = Application.streamingAssetsPath + "/Logos/logo.png";
            if (!System.IO.File.Exists(path))
                return;

            Image image = GetComponent<Image>();
            image.sprite = CommonIncludes.LoadNewSprite(path, 100f);
            image.SetNativeSize();
            // Halves the native size, so a 400x200 image shows at 200x100.
            image.rectTransform.sizeDelta = image.rectTransform.sizeDelta /2f;

        }

    }
}
