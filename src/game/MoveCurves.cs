/*
 * Static coroutines that move a given transform to an end point at a given speed, along a
 * parabolic arc or a straight line. A caller must run them with StartCoroutine. Both set the exact
 * end position once t passes 1.
 */
using System.Collections;
using UnityEngine;

namespace game
{

public class MoveCurves : MonoBehaviour
{
	static public IEnumerator Parabola(Transform obj, Vector3 endPosition, float speed, bool isZTimeWize = true)
	{
		Vector3 Horizontal = endPosition - obj.position;
		Vector3 Vertical = new Vector3(0, 0.8120834f, -0.5835414f);
		Vertical *= Horizontal.magnitude;
		Vector3 startPosition = obj.position;
		// With isZTimeWize false, only the x and y distance sets the time, e.g. an offset of
		// (3,4,12) counts as 5 rather than 13.
		float fullTime = isZTimeWize ? Horizontal.magnitude / speed : ((Vector2)Horizontal).magnitude / speed; 
		for (float t = 0; t < 1; t += Time.deltaTime / fullTime)
		{
			// The peak is 0.25 at t 0.5, so the arc rises a quarter of Vertical times the
			// distance.
			float rotatePart = -(t-0.5f)*(t-0.5f) + 0.25f; // 0 -> 0.25 -> 0
			obj.position = startPosition + Horizontal*t + Vertical*rotatePart;
			yield return null;
		}
		obj.position = startPosition + Horizontal;
	}
	
	static public IEnumerator Line(Transform obj, Vector3 endPosition, float speed)
	{
		Vector3 Horizontal = endPosition - obj.position;
		Vector3 startPosition = obj.position;
		float fullTime = Horizontal.magnitude / speed;
		float t = 0;
		while(t<1)
		{
			// t advances before drawing, so the first frame has already moved.
			t += Time.deltaTime / fullTime;
			obj.position = startPosition + Horizontal * t;
			yield return null;
		}
		obj.position = startPosition + Horizontal;
	}
}
}
