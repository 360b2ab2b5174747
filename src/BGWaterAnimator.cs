/*
 * Cycles the main texture of this object's material through AnimationTextures once per fixed step,
 * and removes itself when the list is empty.
 */
using UnityEngine;

public class BGWaterAnimator : MonoBehaviour
{
    public float Speed = 0.6f;
    
    public Texture[] AnimationTextures;
    private float curentIndex = 0;

    Material material;
    int textureNameID;
    
    // Start is called before the first frame update
    void Start()
    {
        if(AnimationTextures.Length == 0)
        {
            Destroy(this);
            return;
        }
        textureNameID = Shader.PropertyToID("_MainTex");
        var renderer = gameObject.GetComponent<Renderer>();
        material = renderer.material;
    }

    void FixedUpdate()
    {
        // Speed is in frames per fixed step, and the index is truncated: with 0.6 the frames run
        // 0, 0, 1, 1, 2. On reaching Length the index resets to 0, dropping the fraction.
        curentIndex += Speed;
        if (curentIndex >= AnimationTextures.Length)
            curentIndex = 0;
        material.SetTexture(textureNameID, AnimationTextures[(int)curentIndex]);
    }
}
