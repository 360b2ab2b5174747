/*
 * Writes the Skew field into the _Skew shader property of the sibling Image's material every
 * frame, in edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class ImageMaterialAdapter : MonoBehaviour
{
    public float Skew;
    private Material _mat;

    private void Awake()
    {
        var img = GetComponent<Image>();

        var originalMaterial = img.material;
        // A per-instance copy, so other Images sharing the original material keep their own skew.
        var materialCopy = new Material(originalMaterial.shader);    
        materialCopy.CopyPropertiesFromMaterial(originalMaterial);

        img.material = materialCopy;
        _mat = materialCopy;
    }

    private void Update()
    {
        if (_mat == null)
        {
            return;
        }
        _mat.SetFloat("_Skew", Skew);
    }
}
