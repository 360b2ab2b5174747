/*
 * A component that only holds one ValueContainer assigned in the Inspector.
 */
using UnityEngine;

public class OwlTest : MonoBehaviour
{
    [SerializeField]
    private ValueContainer _isFound;
}
