using UnityEngine;

public class ParallaxController: MonoBehaviour
{
    private Animator parallaxAnimator;

	// Start is called before the first frame update
	void Start()
    {
        parallaxAnimator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (parallaxAnimator != null) {
			// Mouse x maps across the clip. The clamp stays just under 1 so the right edge holds
			// the last pose instead of wrapping.
			float parallaxProgress = Mathf.Clamp(Input.mousePosition.x / Screen.width, 0f, 0.9999999f);
			parallaxAnimator.Play ("Parallax", 0, parallaxProgress);
		}
    }
}
