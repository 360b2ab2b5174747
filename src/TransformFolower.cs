using UnityEngine;

/// <summary>
/// Keeps this object at a fixed world offset from another transform without being parented to it.
/// </summary>
public class TransformFolower : MonoBehaviour
{
	[SerializeField] private Transform VirtualParent;
	[SerializeField] private Vector3 VirtualLocalPosition;
	void Start()
    {
		if (VirtualParent == null)
		{
			// Destroy takes effect at the end of the frame; disabled, Update no longer runs before it.
			enabled = false;
			Destroy(this);
		}
	}

    void Update()
    {
		transform.position = this.VirtualParent.position + this.VirtualLocalPosition;
	}
}
