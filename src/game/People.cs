/*
 * Moves a character along a road of waypoints obtained from CWaypoints, with one Move coroutine
 * running at a time. Public calls such as MoveTo, FlyTo, FollowTo and RandomMove build the road
 * and restart that coroutine. StartMoving then picks where on the road to resume, and
 * GetNextTarget switches between road, random and follow targeting. Each segment is interpolated
 * over time while turning runs in its own coroutine. lastRoadPoint, nextRoadPoint and
 * currentRoadIndex are shared by all of these, and subclasses react through SetRoadProperty and
 * Arrived.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region Classes

namespace game
{

public class People : MonoBehaviour
{
    /// <summary>
    /// Set only while following another character; StartMoving clears it, so FollowTo assigns it
    /// after starting the coroutine.
    /// </summary>
    protected People peopleTarget;

	#region Public  parametrs
	/// <summary>
	/// Scales both segment travel time and turn duration.
	/// </summary>
	[HideInInspector]
	public float speedMultyply = 1;
	#endregion

	#region Const
	[System.NonSerialized]
    protected bool isFly;
    private readonly List<Renderer> AllRenderer = new List<Renderer>();
    private bool isRandomMove = false;
    private Coroutine lastMove;
	#endregion
	
    #region Private Parameters
    /// <summary>
    /// Seconds left over from the previous segment's last frame, carried into the next segment so
    /// motion stays continuous across waypoints.
    /// </summary>
    private float startShift = 0;
    private List<Point> road = new List<Point>();

    protected Transform rotationTransform;
    private Quaternion startRotation;
    private Coroutine curentRotation;

	/// <summary>
	/// Added only to the road's last point; the offset MoveTo overload sets it and the other move
	/// calls reset it to zero.
	/// </summary>
	private Vector3 finalPointOffset;
    #endregion

    #region Properties
    public float speed = 4f;
    /// <summary>
    /// -1 before the first target, because NextTargetRoad increments before reading.
    /// </summary>
    private int currentRoadIndex = -1;
    public virtual Point lastRoadPoint { get; protected set; }

    public Point nextRoadPoint { get; protected set; }

    public bool isMoving { get; private set; }
    public bool isForceStop { get; private set; }
    private string activRoadProperty = "";
    public bool isArrived { get; private set; }
	public Point homePoint { get; set; }
	#endregion

    #region Monobehaviour
    protected void Start()
    {
        if(rotationTransform==null)
        {
            rotationTransform = transform;
        }
        startRotation = rotationTransform.rotation;
        isMoving = false;
        isForceStop = false;
        isArrived = true;
		// The nearest waypoint becomes home, and the character snaps onto it as both last and next
		// road point.
		homePoint = CWaypoints.Instance.GetNearPoint(transform.position);
        SetCurrentPosition(homePoint);
    }

    protected void Awake()
    {
        Transform imageTransform = transform.Find("image");
        // Requires an "image" child; inactive renderers are included.
        AllRenderer.AddRange(imageTransform.GetComponentsInChildren<Renderer>(true));
        Renderer renderer = imageTransform.GetComponent<Renderer>();
        if (renderer)
        {
            AllRenderer.Add(renderer);
        }
    }

    protected virtual void Update()
    {
    }
    #endregion
    
    #region Set Position
    public void SetCurrentPosition(Vector3 _position)
    {
        // z is replaced from y, e.g. y = 2 gives z = 2 * PlaneAngle, so any incoming z is ignored.
        _position.z = _position.y* CommonIncludes.PlaneAngle;
        transform.position = _position;
    }

    public void SetCurrentPosition(Point point)
    {
        lastRoadPoint = point;
        nextRoadPoint = point;
        SetCurrentPosition(point.position);
    }

    private void StartCoroutineMove()
    {
        StopCoroutineMove();
        lastMove = StartCoroutine(Move());
    }

    protected void StopCoroutineMove()
    {
        if (lastMove != null)
        {
            StopCoroutine(lastMove);
        }
    }

    private IEnumerator Move()
    {
        StartMoving();
        // Because of this yield, values the caller sets right after starting, such as
        // peopleTarget, isRandomMove or finalPointOffset, are already in place for the first
        // target.
        yield return null;

        Vector3 nextPos = GetNextTarget();

        // The first turn is instant; later turns are smoothed.
        NextDirection(nextPos, true);
        while (!isArrived)
        {
            CheckRoadProperty();

            if (activRoadProperty == "isPortal")
            {
                transform.position = nextPos;
            }
            else
            {
                Vector3 dirNormal = nextPos - transform.position;
                dirNormal.z = dirNormal.y * CommonIncludes.PlaneAngle;
                float normLenght = dirNormal.magnitude;
                if (normLenght > float.Epsilon)
                {
                    // Travel time is distance over effective speed, e.g. 2 units at speed 4 and
                    // multiplier 1 takes 0.5 s.
                    float moveTime = normLenght / (speed * speedMultyply);
                    yield return MoveDirectlyTo(nextPos, moveTime);
                }
                
                    nextRoadPoint.StepOn.Invoke(speed);
            }

            nextPos = GetNextTarget();

            NextDirection(nextPos);
        }
    }

    private void CheckRoadProperty()
    {
        if (lastRoadPoint != null && lastRoadPoint.property.Length > 0 && lastRoadPoint != nextRoadPoint)
        {
            SetRoadProperty(lastRoadPoint.property);
            // Seeing the same property twice clears it, so a pair of "isPortal" points switches
            // teleporting on at the first and off at the second.
            activRoadProperty = lastRoadPoint.property == activRoadProperty ? "" : lastRoadPoint.property;

        }
    }


    private IEnumerator MoveDirectlyTo(Vector3 targetPos, float moveTime)
    {
        Vector3 startPos = transform.position;
        float allTime = moveTime;
        // The leftover time covers this whole segment, so it is skipped instantly and the
        // remainder is passed on.
        if (moveTime <= startShift)
        {
            startShift -= moveTime;
            transform.position = targetPos;
            yield break;
        }

        moveTime -= startShift;
        // Lerp runs from the target back toward the start by the remaining fraction: with moveTime
        // 1 and startShift 0.1 the character begins 10% of the way along.
        transform.position = Vector3.Lerp(targetPos, startPos, moveTime / allTime);
        yield return null;

        while (moveTime > Time.deltaTime)
        {
            if (!isFly)
            {
                SearchColliders();
            }
            moveTime -= Time.deltaTime;
            transform.position = Vector3.Lerp(targetPos, startPos, moveTime / allTime);
            // Waits here without consuming move time while paused by PauseMove or stopped by
            // ForceStop.
            do
            {
                yield return null;
            } while (isForceStop || !isMoving);
        }
        transform.position = targetPos;
        // The last frame's overshoot, e.g. a 0.016 s frame with 0.006 s left gives 0.01 s, starts
        // the next segment ahead.
        startShift = Time.deltaTime - moveTime;
    }

    private void StartMoving()
    {
        currentRoadIndex = -1;
        isMoving = true;
        isArrived = false;
        peopleTarget = null;
        isRandomMove = false;
        startShift = 0;
        // Chooses where to resume: index -1 makes road[0] the first target, index 0 skips to
        // road[1].
        if (road.Count > 1)
        {

            if (lastRoadPoint.property.Length > 0 && nextRoadPoint == road[0])
            {
                return;
            }
            // Standing on a point: road[0] is skipped.
            if (lastRoadPoint == nextRoadPoint)
            {
                currentRoadIndex++;
                return;
            }
            // Already at road[1] after a property point road[0]: road[1] becomes the next point.
            if (road[0].property.Length > 0 && lastRoadPoint == road[1])
            {
                currentRoadIndex++;
                nextRoadPoint = lastRoadPoint;
                return;
            }
            // Mid-segment from road[0] to road[1]: the move continues straight to road[1].
            if (lastRoadPoint == road[0] && nextRoadPoint == road[1])
            {
                currentRoadIndex++;
                lastRoadPoint = nextRoadPoint;
                return;
            }
        }
    }

	protected virtual void SwapDirection()
	{
    }

    private Vector3 GetNextTarget()
    {
		// Following takes priority over random wandering, which takes priority over the plain
		// road.
		var nextPos= peopleTarget != null ? NextTargetFollow() : (isRandomMove ? NextTargetRandom() : NextTargetRoad());
		nextPos.z += nextPos.y * CommonIncludes.PlaneAngle;

		// Recurses until a target differs from the current position; arrival returns the current
		// position, and its flag ends the recursion.
		if (!isArrived && nextPos == transform.position)
        {
            return GetNextTarget();
        }

		return nextPos;
	}

    #region Road Poperty

    protected virtual void SetRoadProperty(string property) { }

    #endregion
    #endregion
    #region PathFind

    private Vector3 NextTargetRoad()
    {
        currentRoadIndex++;
        // Past the last point: arrival is flagged, Arrived fires, and the current position is
        // returned, which ends both GetNextTarget's recursion and Move's loop.
        if (currentRoadIndex >= road.Count)
        {
            isMoving = false;
            isArrived = true;
            peopleTarget = null;
            Arrived();
		    if (IsInHome())
            {
		       lastRoadPoint = homePoint;
            }
            return transform.position;
        }

        // For index 0 or 1 the previous next point stays the last point, rather than road[0].
        lastRoadPoint = currentRoadIndex > 1 ? road[currentRoadIndex - 1] : nextRoadPoint;
        nextRoadPoint = road[currentRoadIndex];
		
        // Only the final point gets finalPointOffset, e.g. index 2 of a 3-point road.
        return currentRoadIndex < road.Count - 1 ? road[currentRoadIndex].position : road[currentRoadIndex].position + finalPointOffset;
    }

    private Vector3 NextTargetRandom()
    {
		// In random mode the road holds one point, the current one, which is overwritten by each
		// chosen neighbour.
		var p1 = road[0];
        if (road[0] != null)
        {
            lastRoadPoint = road[0];
        }
        List<Point> scopeList = new List<Point>();
		// Random wandering picks among non-dangerous neighbours of the current point; with none,
		// the walk ends at that point as a road does.
		for (int i = 0; i < p1.neighbours.Count; i++)
        {
			if (!p1.neighbours[i].IsDangerous)
	        {
		        scopeList.Add(p1.neighbours[i]);
	        }
		}
		if (scopeList.Count == 0)
			return NextTargetRoad();
		var rand = UnityEngine.Random.Range(0, scopeList.Count);
        var p = scopeList[rand];
        road[0] = p;
        nextRoadPoint = p;
		return p.position;
	}

    #endregion

    #region Other move

    public void MoveFromTo(Point from, Point to)
    {
        road = CWaypoints.Instance.GetPath(from, to, false);
        if (road.Count > 0)
        {
            StartCoroutineMove();
        }
    }

	public void MoveTo(Point to, Vector2 offset, Vector3 targetPosition)
	{
		// MoveTo(to) zeros finalPointOffset, so the offset is computed afterwards; the coroutine's
		// first-frame wait lets it apply to this move.
		MoveTo(to);
		if (road.Count == 0)
			return;
		
        // Normal points from the road's last point toward targetPosition, and the tangent is the
        // normal turned 90° counterclockwise: for a target straight above, normal (0,1) and
        // tangent (-1,0) turn offset (1,2) into (-1,2).
        var normal = (Vector2) (targetPosition - road[road.Count -1].position);
        normal.Normalize();
        Debug.Log("Normal " + normal.ToString());

    	var tangent = new Vector2(-normal.y, normal.x);

    	finalPointOffset = offset.x * tangent + offset.y * normal;
    	
		Debug.Log("Offset " + finalPointOffset.ToString());
	}
	
    public void FlyTo(Point to)
    {
        road.Clear();
        Point from = nextRoadPoint ?? lastRoadPoint;
		road = CWaypoints.Instance.GetPath(from, to, true);
        if (road.Count > 0)
        {
            StartCoroutineMove();
        }
		finalPointOffset = Vector3.zero;
    }

    public void MoveTo(Point to)
    {
        road.Clear();
        
		// Start preference: the approached point, then the last point, then the raw position when
		// both are dangerous.
		if (null!=nextRoadPoint && !nextRoadPoint.IsDangerous)
        {
            road = CWaypoints.Instance.GetPath(nextRoadPoint, to, false);
            Debug.Log("nextRoadPoint to ");
        }
        else if (!lastRoadPoint.IsDangerous)
        {
            road = CWaypoints.Instance.GetPath(lastRoadPoint, to, false);
        }
        else
        {
            road = CWaypoints.Instance.GetPath(transform.position, to);
        }
        
        if (road.Count > 0)
        {
            int len = road.Count - 1;
            // A dangerous destination is dropped so the character stops one point short; a
            // single-point path keeps it.
            if (len > 0 && road[len].IsDangerous)
            {
                road.RemoveAt(len);
            }
            StartCoroutineMove();
        }
		finalPointOffset = Vector3.zero;
    }

    public void MoveMaxTo(Point to)
    {
        road = CWaypoints.Instance.GetPath(lastRoadPoint, to, false);
        // A positive index cuts the path from that point on; an empty result fires Arrived without
        // moving.
        int dIndex = CWaypoints.Instance.GetRoadDangerousPointIndex(road);
        if (dIndex > 0)
        {
            road.RemoveRange(dIndex, road.Count - dIndex);
        }
        if (road.Count == 0)
        {
            Arrived();
            return;
        }
        StartCoroutineMove();
    }

    public virtual void NextDirection(Vector3 p_next_position, bool immediately = false)
    {
        Vector2 normalNext = p_next_position - transform.position;

        if (normalNext.sqrMagnitude <= float.Epsilon)
        {
            return;
        }

        Quaternion quatTarger = startRotation * CommonIncludes.DirectionByVector2(normalNext);
        if (curentRotation != null)
        {
            StopCoroutine(curentRotation);
        }

        if (immediately)
        {
            rotationTransform.rotation = quatTarger;
            return;
        }
        curentRotation = StartCoroutine(smoothlyRotation(rotationTransform.rotation, quatTarger));
    }

    private IEnumerator smoothlyRotation(Quaternion from_rot, Quaternion to_rot)
    {
        float elapsed_time = 0f;
        // Turning gets faster with speed, e.g. 0.72 / (4 * 1) = 0.18 s.
        float rot_time = 0.72f / (speed * speedMultyply);
        while (elapsed_time < rot_time)
        {
            rotationTransform.rotation = Quaternion.Lerp(from_rot, to_rot,
                elapsed_time / rot_time);
            yield return null;
            elapsed_time += Time.deltaTime;
        }
        rotationTransform.rotation = to_rot;
    }

    public void FollowTo(People _target)
    {
        int index = _target.currentRoadIndex;
        // Heads for the leader's current road point when its index is valid, otherwise the
        // waypoint nearest it.
        Point nextPoind = index >= 0 && index < _target.road.Count ? _target.road[index] : CWaypoints.Instance.GetNearPoint(_target.transform.position);
        road = CWaypoints.Instance.GetPath(lastRoadPoint, nextPoind, false);
        StartCoroutineMove();
        peopleTarget = _target;
    }

    private Vector3 NextTargetFollow()
    {
        int index = peopleTarget.currentRoadIndex;

        if ( currentRoadIndex >= road.Count - 1 && index >= 0 && index < peopleTarget.road.Count)
        {
            // When already on the leader's point, the point before it is chosen so the follower
            // stays one behind.
            Point p = road[currentRoadIndex] == peopleTarget.road[index] && index != 0 ? peopleTarget.road[index - 1] : peopleTarget.road[index];
            road = CWaypoints.Instance.GetPath(transform.position, p);
            // -1 makes NextTargetRoad start at road[0] of the new path.
            currentRoadIndex = -1;
        }
        return NextTargetRoad();
    }

    protected void RandomMove()
    {
        road.Clear();
        road.Add(lastRoadPoint);
        StartCoroutineMove();
        // Set after starting because StartMoving resets it.
        isRandomMove = true;
    }
    #endregion

    #region Visible

    public virtual void SetVisible(bool b)
    {
        foreach (Renderer r in AllRenderer)
        {
            r.enabled = b;
        }

        if (transform.Find("fast_particle") != null)
        {
            ParticleSystem particle = transform.Find("fast_particle").GetComponent<ParticleSystem>();
            if (b)
            {
				particle.Play();
            }
            else
            {
				particle.Stop();
			}
        }
    }

    public bool IsVisible()
    {
        // Reads the first renderer only; throws when none were collected.
        return AllRenderer[0].enabled;
    }

    public void SetEffectByName(string _name, bool b)
    {
        Transform effect = transform.Find(_name);
        if (!effect)
        {
            return;
        }
        effect.gameObject.SetActive(b);
        if (!IsVisible())
        {
            effect.GetComponent<ParticleSystem>().Stop();
        }
    }

    public void PauseMove(bool b = false)
    {
        if(isArrived)
        {
            return;
        }
        isMoving = !b;
        if (isMoving)
        {
            // Steps the index back so NextTargetRoad returns the same target again, then turns
            // toward it.
            currentRoadIndex--;
            Vector3 nextPos = NextTargetRoad();
            NextDirection(nextPos);
            return;
        }
        NextDirection(transform.position - Vector3.up);
    }

	#region Home
	public void GoHome()
	{
		if (IsInHome())
		{
			Arrived();
			return;
		}
		MoveTo(homePoint);
	}

	public bool IsInHome()
	{
		Vector3 dir = transform.position - homePoint.position;
		dir.z = 0;
		// Compares x and y only; within about 0.32 units counts as home, since 0.32² ≈ 0.1.
		return dir.sqrMagnitude < 0.1f;
	}
    #endregion

    protected virtual void Arrived() { }

    private void SearchColliders()
    {
        if (road.Count == 0 || currentRoadIndex < 0)
        {
            return;
        }
    }
    #endregion

    public void ForceStop(bool isStop = true)
    {
        isForceStop = isStop;
    }
}

}
#endregion
