/*
 * An empty component with no behaviour beyond what MonoBehaviour gives.
 */
using UnityEngine;

public class RoadMapCuter : MonoBehaviour
{
}
