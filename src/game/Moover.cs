/*
 * Tweens one transform with coroutines: straight moves, arcs, spinning arcs, a three-stage jump,
 * rotations and uniform scaling. Each public method starts a coroutine on this component and
 * returns at once. Every duration is derived from the shared Speed, which the jump lowers between
 * its stages. The Z variants and TransformPosition rewrite a target's z from its y through
 * CommonIncludes.PlaneAngle, keeping this object's current offset, so depth follows height.
 */
using System.Collections;
using UnityEngine;

namespace game
{

public class Moover : MonoBehaviour
{
	public float Speed =  2f;
	/// <summary>
	/// A fixed offset direction; it is scaled by the travel distance and added along the arc.
	/// </summary>
	readonly Vector3 Vertical = new Vector3(0, 0.8120834f, -0.5835414f);
	Quaternion StartRotation;
	void Awake()
	{
		// Captured once; rotationTo builds its end rotation on this, not on the current rotation.
		StartRotation = transform.rotation;
	}

	public void RotationFlyTo(Transform target)
	{
		StartCoroutine(rotationFlyTo(target.position));
	}

	public void RotationFlyToZ(Transform target)
	{
		Vector3 position = target.position;
		// Keeps the z-to-y relation of this object: with PlaneAngle 0.5 and the object at (0,2,5),
		// DeltaZ is 4, so a target at y 6 gets z 7.
		float DeltaZ = transform.position.z - transform.position.y * CommonIncludes.PlaneAngle;
		position.z = target.position.y * CommonIncludes.PlaneAngle + DeltaZ;
		StartCoroutine(rotationFlyTo(position));
	}

	IEnumerator rotationFlyTo(Vector3 position)
	{
		Transform curentTransform = transform;
		Vector3 Horizontal = position - curentTransform.position;
		// Duration is distance over Speed, e.g. 6 units at speed 2 take 3 s.
		float fullTime = Horizontal.magnitude / Speed;
		Vector3 curentVertical = Vertical * Horizontal.magnitude;
		Vector3 startPosition = curentTransform.position;
		float t = 0;
		while (t < 1)
		{
			t += Time.deltaTime/ fullTime;
			// The bump peaks at 0.25 when t is 0.5, so the arc's peak offset is a quarter of
			// Vertical times the distance.
			float rotatePart = -(t - 0.5f) * (t - 0.5f) + 0.25f; // 0 -> 0.25 -> 0
			curentTransform.position = startPosition + Horizontal * t + curentVertical * rotatePart;
			// One full turn about z over the flight; the rotation is reset to identity when it
			// lands.
			curentTransform.rotation = Quaternion.Euler(0, 0, 360 * t);
			yield return null;
		}
		// t overshoots 1 on the last frame, so the exact end is set here.
		curentTransform.position = startPosition + Horizontal;
		curentTransform.rotation = Quaternion.identity;
	}

	public void Jumping(Vector3 position)
	{
		StartCoroutine(flyTo3(TransformPosition(position)));
	}

	IEnumerator flyTo3(Vector3 position)
	{
		Vector3 startPosition = transform.position;
		float startSpeed = Speed;
		// Splits the path into sevenths: 4/7 at Speed, 2/7 at half and 1/7 at a quarter. Each
		// stage therefore lasts equally long, e.g. 7 units at speed 2 take 2 s per stage, as three
		// shrinking hops.
		Vector3 deltaPart = (position - startPosition) / 7;
		yield return flyTo(startPosition + deltaPart * 4);
		Speed = startSpeed / 2;
		yield return flyTo(startPosition + deltaPart * 6);
		Speed = startSpeed / 4;
		yield return flyTo(startPosition + deltaPart * 7);
		Speed = startSpeed;
	}

	Vector3 TransformPosition(Vector3 position)
	{
		float DeltaZ = transform.position.z - transform.position.y * CommonIncludes.PlaneAngle;
		position.z = position.y * CommonIncludes.PlaneAngle + DeltaZ;
		return position;
	}

	public void FlyTo(Vector3 position)
	{
		StartCoroutine(flyTo(position));
	}

	public IEnumerator flyTo(Vector3 position)
	{
		position = TransformPosition(position);
		Transform curentTransform = transform;
		Vector3 Horizontal = position - curentTransform.position;
		float fullTime = Horizontal.magnitude / Speed;
		Vector3 curentVertical = Vertical * Horizontal.magnitude;
		Vector3 startPosition = curentTransform.position;
		// The check runs before the first frame, so t 0 is drawn first, unlike rotationFlyTo,
		// which advances t before drawing.
		for (float t = 0; t < 1; t += Time.deltaTime/ fullTime)
		{
			float rotatePart = -(t - 0.5f) * (t - 0.5f) + 0.25f; // 0 -> 0.25 -> 0
			curentTransform.position = startPosition + Horizontal * t + curentVertical * rotatePart;
			yield return null;
		}
		curentTransform.position = startPosition + Horizontal;
	}

	public void MoveTo (Transform target){
		StartCoroutine(moveTo(target.position));
	}

	public void MoveToZ (Transform target)
	{
		Vector3 position = target.position;
		float DeltaZ = transform.position.z - transform.position.y * CommonIncludes.PlaneAngle;
		position.z = target.position.y * CommonIncludes.PlaneAngle + DeltaZ;
		StartCoroutine(moveTo(position));
	}

	public IEnumerator moveTo (Vector3 position)
	{
		Transform curentTransform = transform;
		Vector3 startPosition = curentTransform.position;
		// A linear Lerp, so the object moves at a constant Speed units per second.
		float fullTime = (startPosition - position).magnitude / Speed;
		for (float t = 0; t < 1; t += Time.deltaTime/ fullTime)
		{
			curentTransform.position = Vector3.Lerp(startPosition, position, t);
			yield return null;
		}
		curentTransform.position = position;
	}

	public void RotationTo(Transform target)
	{
		Vector3 position = target.position;
		position.z = transform.position.z;
		StartCoroutine(rotationTo(position));
	}
	public IEnumerator rotationTo(Vector3 to)
	{
		Transform curentTransform = transform;
		Quaternion currentRotation = curentTransform.localRotation;
		Vector2 vec = to - transform.position;
		// A zero offset gives no direction, so the rotation is left as it is.
		if(vec.sqrMagnitude <= float.Epsilon)
			yield break;
		Quaternion endRotation = StartRotation * CommonIncludes.DirectionByVector2(vec);
		// A fixed duration whatever the angle, e.g. 0.36 s at speed 2; t*t eases in.
		float fullTime = 0.72f / Speed;
		for (float t = 0; t < 1; t += Time.deltaTime/ fullTime)
		{
			curentTransform.localRotation = Quaternion.Lerp(currentRotation, endRotation, t*t);
			yield return null;
		}
		curentTransform.localRotation = endRotation;
	}

	public void RotationToZ (Transform target)
	{
		Vector3 position = target.position;
		position.z = transform.position.z;
		StartCoroutine(rotationToZ(position));
	}
	IEnumerator rotationToZ(Vector3 to)
	{
		Transform curentTransform = transform;
		Quaternion startRotation = curentTransform.localRotation;
		Vector3 vec = to - curentTransform.position;
		// Vector3.Angle is unsigned (0 to 180), so the sign of x picks the turn: a target to the
		// right gives a negative z rotation.
		float angel = Vector3.Angle(Vector3.up, vec);
		Quaternion endRotation = curentTransform.localRotation * Quaternion.Euler(0, 0, -angel * Mathf.Sign(vec.x));
		// Here Speed acts as degrees per second, e.g. 90 degrees at speed 2 take 45 s.
		float fullTime = angel / Speed;
		for (float t = 0; t < 1; t += Time.deltaTime/ fullTime)
		{
			curentTransform.localRotation = Quaternion.Lerp(startRotation, endRotation, t*t);
			yield return null;
		}
		curentTransform.localRotation = endRotation;
	}

	public void SetScaleTo(float scale)
	{
		StartCoroutine(SetScaleTo(Vector3.one*scale));
	}
	
	IEnumerator SetScaleTo(Vector3 to)
	{
		Transform curentTransform = transform;
		Vector3 StartScale = curentTransform.localScale;
		// Only the x component sets the duration, e.g. scaling from 1 to 3 at speed 2 takes 1 s.
		float fullTime = Mathf.Abs((StartScale.x - to.x) / Speed);
		for (float t = 0; t < 1; t += Time.deltaTime/ fullTime)
		{
			curentTransform.localScale = Vector3.Lerp(StartScale, to, t);
			yield return null;
		}
		curentTransform.localScale = to;
	}
	
}

}
