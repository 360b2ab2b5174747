/*
 * Builds a graph of Point nodes from a Graph component and answers path, distance and danger
 * queries on it. ReadWay is the shared search: it rewrites every point's weight and search_parent.
 * Results from MarkAllReachablePointFrom or GetPath therefore stay readable until the next search,
 * and IsUnreachable, worker lastRoadPoint weights and GetBlockForUnreachablePoint rely on that.
 * Blockers attached to points make a step cost more than MaxCount, so a weight above it marks a
 * point that is behind danger or was never reached. Each point owns a footprint object that
 * ShowRoadDanger lights along a road.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// A graph node; weight and search_parent are scratch values left by the most recent search.
    /// </summary>
    public class Point
    {
        public List<Point> neighbours;

        public Vector3 position;
        public int point_number;
        /// <summary>
        /// Distance from the last search's start, or int.MaxValue when the search did not reach it.
        /// </summary>
        public int weight;
        public Point search_parent;
        public string property;

        public List<Interactable.BlockerObject> objects { get; private set; }

        private readonly GameObject step;

        /// <summary>
        /// True when any attached blocker has a DangerWeight above zero.
        /// </summary>
        public bool IsDangerous
        {
            get { return objects.Find((uObj) => uObj.DangerWeight > 0) != null; }
        }

        public int Danger { get => objects.Sum((obj) => obj.DangerWeight); }

        /// <summary>
        /// Example: a point just past one blocker of danger 1 weighs at least 1001, above MaxCount
        /// 1000, so it counts as unreachable.
        /// </summary>
        public bool IsUnreachable() { return weight > CWaypoints.MaxCount; }

        public UnityEventFloat StepOn = new UnityEventFloat();

        public Point(Vector3 pos, int number, string prop, GameObject _step)
        {
            position = pos;
            point_number = number;
            weight = 0;
            search_parent = null;
            neighbours = new List<Point>();
            property = prop;
            objects = new List<Interactable.BlockerObject>();

            step = _step;
            step.transform.position = pos;
            // Keeps only one of the footprint's two children by depth: child 0 is destroyed when z
            // is below -2, child 1 otherwise.
            UnityEngine.Object.Destroy(step.transform.GetChild(position.z < -2f ? 0 : 1).gameObject);
            step.SetActive(false);
        }

        /// <summary>
        /// True for zero or one neighbour, so an isolated point also counts.
        /// </summary>
        public bool IsListNode()
        {
            return neighbours.Count <= 1;
        }

        public override string ToString()
        {
            return point_number.ToString() + " w: " + weight.ToString();
        }

        public Point AddObject(Interactable.BlockerObject obj)
        {
            objects.Add(obj);
            return this;
        }

        public Point RemoveObject(Interactable.BlockerObject obj)
        {
            objects.Remove(obj);
            return this;
        }

        public void ShowStep(Vector2 to, int i)
        {
            // Turning the footprint off and on re-runs its enable even when it is already visible.
            step.SetActive(false);
            step.SetActive(true);
            // Alternates the flip by path index so successive footprints mirror each other.
            step.GetComponentInChildren<SpriteRenderer>().flipX = (i % 2 == 0);
            step.transform.LookAt(to, Vector3.back);
        }

        public bool IsLadderUpPoint()
        {
            return property == "isLadderUp";
        }
    };

    public class CWaypoints : MonoBehaviour
    {
        #region Singleton

        public static CWaypoints Instance { get; private set; }

        /// <summary>
        /// A second instance only logs and returns, so the first instance stays the singleton and
        /// the second builds no points.
        /// </summary>
        void Awake()
        {
            if (CWaypoints.Instance != null)
            {
                Debug.LogError("Cwaypoints Instance was already created!");
                return;
            }
            else
            {
                CWaypoints.Instance = this;
            }

            graph = gameObject.GetComponent<Graph>();
            if (!graph)
            {
                Debug.LogError("Cwaypoints missing Graph Component!");
                return;
            }

            InitWaypointsList();
        }

        void OnDestroy()
        {
            CWaypoints.Instance = null;
        }

        #endregion

        /// <summary>
        /// A point's index here equals its point_number, for graph points and for those added by
        /// AddLeaf.
        /// </summary>
        public List<Point> points = new List<Point>();
        public GameObject stepPrefab;
        bool isRoadDangerShown = false;
        private Graph graph;
        private class PointComparer : IComparer<Point>
        {
            public int Compare(Point x, Point y)
            {
                return (x.weight).CompareTo(y.weight);
            }
        }

        /// <summary>
        /// Converts graph points to world space and numbers them by graph index. Ladder tops are
        /// adjusted once neighbours are known.
        /// </summary>
        private void InitWaypointsList()
        {
            points.Clear();
            List<Point> ladderUp = new List<Point>(5);
            for (int i = 0; i < graph.points.Count; i++)
            {
                var step = Instantiate(stepPrefab, transform);
                Point p = new Point(graph.transform.TransformPoint(graph.points[i].point), i, graph.points[i].property, step);
                points.Add(p);
                if (graph.points[i].property.Contains("isLadderUp"))
                {
                    ladderUp.Add(p);
                }
            }

            CalcNeighbours();

            // For each ladder point, the neighbour whose height is closest to 1.75 above it
            // becomes its ladder-down point and is snapped there. Example: at (2,0) with
            // neighbours (2.5,1.6) and (1,0), the first wins (0.15 against 1.75) and moves to
            // (2.314,1.75). Each ladder point needs at least one neighbour.
            foreach (var item in ladderUp)
            {
                Point down = item.neighbours[0];
                float minDiffPos = Mathf.Abs(down.position.y - item.position.y - 1.75f);
                for (int i = 1; i < item.neighbours.Count; i++)
                {
                    if (Mathf.Abs(item.neighbours[i].position.y - item.position.y - 1.75f) < minDiffPos)
                    {
                        minDiffPos = Mathf.Abs(item.neighbours[i].position.y - item.position.y - 1.75f);
                        down = item.neighbours[i];
                    }
                }
                down.property = "isLadderDown";
                float sign = Mathf.Sign(down.position.x - item.position.x);
                down.position = item.position + new Vector3(sign * 0.314f, 1.75f);
            }
        }

        /// <summary>
        /// Edges are undirected and index into points; a repeated edge adds the neighbour twice.
        /// </summary>
        private void CalcNeighbours()
        {
            for (int i = 0; i < graph.edges.Count; i++)
            {
                int start = graph.edges[i].start;
                int end = graph.edges[i].end;
                points[start].neighbours.Add(points[end]);
                points[end].neighbours.Add(points[start]);
            }
        }

        /// <summary>
        /// Replaces the edge a–b with a–n–b and returns n. If a and b are not neighbours, nothing
        /// changes and a is returned.
        /// </summary>
        public Point SpleetEdges(Point a, Point b, Vector3 newPointPlace)
        {
            int ind = a.neighbours.FindIndex(x => x == b);
            if (ind < 0)
                return a;

            a.neighbours.RemoveAt(ind);
            b.neighbours.Remove(a);

            var n = AddLeaf(a, newPointPlace);
            n.neighbours.Add(b);
            b.neighbours.Add(n);

            return n;
        }

        public Point AddLeaf(Point a, Vector3 newPointPlace)
        {
            var step = Instantiate(stepPrefab, transform);
            // The new point takes the next index as its number and has an empty property.
            Point p = new Point(newPointPlace, points.Count, "", step);
            points.Add(p);
            p.neighbours.Add(a);
            a.neighbours.Add(p);

            return p;
        }

        /// <summary>
        /// A best-first search from "from" over the whole graph. A step into a point costs 1 plus
        /// Danger * dangerMultiply (MaxCount, or 0 for a flyer). Example: three clear steps weigh 3,
        /// while one blocker of danger 1 adds 1001, which makes everything past it unreachable.
        /// </summary>
        private void ReadWay(Point from, Point to, int dangerMultiply)
        {
            // Kept sorted by weight, so queue[0] is always the lightest open point.
            List<Point> queue = new List<Point>();

            Action<Point> putInvalid = (Point pt) =>
                       {
                           pt.weight = int.MaxValue;
                       };
            // Every point starts at int.MaxValue, so points the search never reaches read as
            // unreachable.
            points.ForEach(putInvalid);
            from.weight = 0;
            queue.Add(from);

            while (queue.Count > 0)
            {
                Point cur = queue[0];
                queue.RemoveAt(0);
                foreach (Point n in cur.neighbours)
                {
                    int weight = n.Danger * dangerMultiply + 1;

                    // Only a cheaper route updates a point and requeues it.
                    if (n.weight > cur.weight + weight)
                    {
                        n.weight = cur.weight + weight;
                        n.search_parent = cur;
                        AddToList(queue, n);
                    }
                    // Stops the moment "to" is met as a neighbour, so it keeps the weight and
                    // parent from that first meeting; with a null "to" the whole graph is
                    // searched.
                    if (n == to)
                        return;
                }
            }
        }

        private void AddToList(List<Point> l, Point item)
        {
            // Removed first so a point whose weight dropped is not queued twice.
            l.Remove(item);
            int findInd = l.BinarySearch(item, new PointComparer());
            if (findInd < 0)
                l.Insert(~findInd, item);
            else
                l.Insert(findInd, item);
        }

        /// <summary>
        /// Starts from the nearest point. If the start lies on the first segment, that point is
        /// dropped so the walk does not go back. Example: with ret[0] at (0,0), ret[1] at (4,0) and
        /// a start of (1,0), the cross product is 0 and 3 lies within 0..4, so ret[0] is removed.
        /// </summary>
        public List<Point> GetPath(Vector3 StartOffset, Point to)
        {
            Point from = GetNearPoint(StartOffset);

            List<Point> ret = GetPath(from, to);
            if (ret.Count < 2)
                return ret;

            var edge = ret[0].position - ret[1].position;
            float orient = Mathf.Sign(edge.x);
            var point = StartOffset - ret[1].position;
            float cross = (point.x * edge.y - point.y * edge.x);
            if (Mathf.Abs(cross) < 0.00001f && point.x * orient >= 0 && point.x * orient <= (Mathf.Abs(edge.x)))
                ret.RemoveAt(0);

            return ret;
        }

        /// <summary>
        /// Searches from "to" so that search_parent links lead from "from" toward "to". The result
        /// runs from "from" to "to" inclusive. Flyers ignore danger. Example: from == to gives just
        /// [to].
        /// </summary>
        public List<Point> GetPath(Point from, Point to, bool isFly = false)
        {
            if (from == null || to == null)
                return null;

            List<Point> ret = new List<Point>();

            ReadWay(to, from, (isFly) ? 0 : MaxCount);

            for (Point iter = from; iter != to; iter = iter.search_parent)
            {
                // A broken chain, or a walk longer than the point count, yields an empty list.
                if (iter == null || ret.Count > points.Count)
                    return new List<Point>();
                ret.Add(iter);
            }
            ret.Add(to);
            return ret;
        }

        /// <summary>
        ///  возвращает индекс первого появления точки с далью больше нуля
        /// </summary>
        public int GetRoadDangerousPointIndex(List<Point> road)
        {
            // The first and last points of the road are never reported. On an empty road the
            // predicate never runs, so the result is -1.
            return road.FindIndex((Point point) =>
                  point.IsDangerous && point != road[0] && point != road[road.Count - 1]);
        }

        public Point GetRoadDangerousPoint(Point from, Point to, bool isShow = false)
        {
            var road = GetPath(from, to);
            int findPoint = GetRoadDangerousPointIndex(road);

            if (findPoint < 0)
                return null;
            if (isShow)
                StartCoroutine(ShowRoadDanger(road));

            return road[findPoint];
        }

        System.Collections.IEnumerator ShowRoadDanger(List<Point> road)
        {
            // Only one animation runs at a time; later requests are dropped until it ends.
            if (isRoadDangerShown)
                yield break;
            isRoadDangerShown = true;

            // Lights footprints from the second point up to, but not including, the first
            // dangerous one or the last, 0.05 s apart, then holds for 1 s.
            for (int i = 1; i < road.Count - 1; i++)
            {
                if (road[i].IsDangerous)
                    break;
                road[i].ShowStep(road[i + 1].position, i);
                yield return new WaitForSeconds(0.05f);
            }
            yield return new WaitForSeconds(1f);
            isRoadDangerShown = false;
        }

        /// <summary>
        /// Compares only x and y, ignoring depth; on a tie the earlier point wins, and an empty
        /// graph gives null.
        /// </summary>
        public Point GetNearPoint(Vector3 vec)
        {
            if (points.Count == 0)
                return null;
            Point ret = null;
            double minmag = float.MaxValue;
            for (int i = 0; i < points.Count; i++)
            {
                double curmag = ((Vector2)(points[i].position - vec)).SqrMagnitude();
                if (minmag > curmag)
                {
                    ret = points[i];
                    minmag = curmag;
                }
            }
            return ret;
        }

        /// <summary>
        /// Both the unreachable threshold and the danger cost multiplier for a search.
        /// </summary>
        public static int MaxCount = 1000;

        public void MarkAllReachablePointFrom(Point startPoint)
        {
            ReadWay(startPoint, null, MaxCount);
        }

        /// <summary>
        /// Walks search parents back from an unreachable point until it reaches a step whose weight
        /// jump exceeds MaxCount, and returns the point entered at that danger cost. Example:
        /// weights 2, 1004, 1005 along the chain return the 1004 point. A reachable input gives
        /// null.
        /// </summary>
        internal Point GetBlockForUnreachablePoint(Point UnreachablePoint, bool isShow = false)
        {
            if (UnreachablePoint.IsUnreachable() == false)
                return null;

            if (isShow)
            {
                var road = new List<Point>();
                Point iter = UnreachablePoint;
                Point par = iter.search_parent;
                while (true)
                {
                    road.Add(iter);
                    // A null parent ends the walk at the chain's start.
                    if (par == null || (iter.weight - par.weight) > CWaypoints.MaxCount)
                    {
                        StartCoroutine(ShowRoadDanger(road));
                        return iter;
                    }

                    iter = par;
                    par = par.search_parent;
                }
            }
            else
            {
                Point iter = UnreachablePoint;
                Point par = iter.search_parent;
                while (true)
                {
                    if (par == null || (iter.weight - par.weight) > CWaypoints.MaxCount)
                        return iter;

                    iter = par;
                    par = par.search_parent;

                }
            }
        }

        /// <summary>
        /// Picks points at random without repeats from a copy; it returns null only when every
        /// point is dangerous.
        /// </summary>
        public Point GetRandomFreePoint()
        {
            List<Point> ps = new List<Point>(this.points);
            while (ps.Count > 0)
            {
                Point curr = ps[UnityEngine.Random.Range(0, ps.Count)];
                if (!curr.IsDangerous)
                    return curr;

                ps.Remove(curr);
            }
            return null;
        }
    }
}
