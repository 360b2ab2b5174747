/*
 * Holds a grid of flag-typed cells and searches it with A* over four neighbours. The cells form a
 * flat row-major array serialized with the component. Each search writes its costs and back links
 * into those same cells, and the path is read by following previous links from the goal. Callers
 * edit flags through the set, add and remove methods, and the static Instance points to the live
 * component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = System.Object;

namespace game
{
public class WayField : MonoBehaviour
{

	public static WayField Instance { get; private set; }
	
	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance=null;
	}
	
	public int hCount, wCount;
	public Vector2 size, shift;
	
	public float A = 90f, zRotation = 10f;
	public void TryResize()
	{
		// Rebuilds only on a size change, resetting every cell to type 0.
		if (cells.Length == hCount * wCount)
		{
			return;
		}
		cells = new Cell[hCount * wCount];
		
		for (int w = 0, i = 0; w < hCount; w++)
		{
			for (int h = 0; h < wCount; h++, i++)
			{
				cells[i] = new Cell();
			}
		}
	}

	struct Point
	{
		public int x, y;
		public static bool Compare(Point pointA, Point pointB)
		{
			return pointA.x == pointB.x && pointA.y == pointB.y;
		}

		public Point(int _x, int _y)
		{
			x = _x;
			y = _y;
		}

		/// <summary>
		/// Ends a back-link chain; -1 is never a grid coordinate.
		/// </summary>
		public static Point empy = new Point(-1, -1);
	}

	[Serializable]
	class Cell
	{
		public ROAD_CELL_TYPE type;
		public int cost, fullCost;
		public Point previous;
	}

	[SerializeField, HideInInspector]
	Cell[] cells = new Cell[0];

	bool isOutOfRange(Point p)
	{
		if (p.x < 0 || p.x >= wCount)
		{
			return true;
		}

		if (p.y < 0 || p.y >= hCount)
		{
			return true;
		}

		return false;
	}

	bool isOutOfRange(int x, int y)
	{
		return isOutOfRange(new Point(x, y));
	}
	
	public ROAD_CELL_TYPE GetType(int x, int y)
	{
		if (isOutOfRange(x, y))
		{
			// Anything outside the grid reads as WALL.
			return ROAD_CELL_TYPE.WALL;
		}
		// Row-major index, e.g. wCount 10 and (3, 2) gives 23.
		return cells[x + wCount * y].type;
	}

	Cell getCell(Point p)
	{
		return cells[p.x + wCount*p.y];
	}

	public void SetCell(int i, int j, ROAD_CELL_TYPE type)
	{
		if (isOutOfRange(i, j))
		{
			return;
		}
		cells[i + wCount * j].type = type;
	}

	public void AddToCell(int i, int j, ROAD_CELL_TYPE type)
	{
		if (isOutOfRange(i, j))
		{
			return;
		}
		cells[i + wCount * j].type |= type;
	}

	public void RemoveFromCell(int i, int j, ROAD_CELL_TYPE type)
	{
		if (isOutOfRange(i, j))
		{
			return;
		}
		// Subtraction happens only when every flag of type is set, so it equals clearing those
		// bits.
		if (!isCellType(i, j, type))
		{
			return;
		}
		Cell cell = cells[i + wCount * j];
		cell.type -= type;
	}
	
	public bool isCellType(int i, int j, ROAD_CELL_TYPE type)
	{
		if (type == 0)
		{
			// Type 0 matches only a cell with no flags at all.
			return (GetType(i, j) == type);
		}
		return (GetType(i, j) & type) == type;
	}

	int heuristic(Point a, Point b)
	{
		// Manhattan distance never overestimates with unit steps in four directions.
		int distance = Math.Abs(a.x - b.x);
		int distance2 = Math.Abs(a.y - b.y);
		return distance + distance2;
	}
	
	Point[] getNeighbours(Point p)
	{
        return new Point[]{
			new Point(p.x,     p.y + 1 ),
			new Point(p.x,     p.y - 1 ),
			new Point(p.x + 1, p.y),
			new Point(p.x - 1, p.y )
        };
	}

	/// <summary>
	/// True when a cell cannot be entered: it is outside the grid, lacks a required flag, or has a
	/// blocking flag.
	/// </summary>
	bool isPassClose(Point p, ROAD_CELL_TYPE need, ROAD_CELL_TYPE block)
	{
		if (isOutOfRange(p))
		{
			return true;
		}
		ROAD_CELL_TYPE type = getCell(p).type;
		if ((type & need) != need)
		{
			return true;
		}
		
		if ((type & block) != 0 )
		{
			return true;
		}
		
		return false;
	}
	
    List<Point> FindPath(Point start, Point goal, ROAD_CELL_TYPE need, ROAD_CELL_TYPE block)
    {
        List<Point> openList = new List<Point>();
        List<Point> closedList = new List<Point>();
        openList.Add(start);

		Cell startCell = getCell(start);
		startCell.previous = Point.empy;
		startCell.cost = 0;
		// start must lie inside the grid, because getCell does no range check.
		startCell.fullCost = heuristic(start, goal);

        while (openList.Count > 0)
		{
            // Re-sorted every step so the lowest estimated total is expanded next; each step costs
            // 1.
            openList.Sort(delegate (Point x, Point y)
            {
            	return getCell(x).fullCost - getCell(y).fullCost;
        	});


            Point current = openList[0];
            openList.RemoveAt(0);
            closedList.Add(current);
            int costF = getCell(current).cost + 1;
            var neighbours = getNeighbours(current);

            for (int i = 0; i < neighbours.Length; i++)
            {
                Point neighbourPoint = neighbours[i];
				
                // The goal is accepted as soon as it is a neighbour, even if its own cell would be
                // blocked; it is linked back to the current cell, unless it is the start itself.
                if (Point.Compare(neighbourPoint, goal))
                {
                    if (!Point.Compare(goal, start))
                        getCell(goal).previous = current;
                    return getPassForNode(goal);
                }

                // Expanded cells are closed, so they are not queued again.
                if (isPassClose(neighbourPoint, need, block) || closedList.Exists(delegate (Point node)
                {
                	return Point.Compare(node, neighbourPoint);
           		}))
                {
                    continue;
                }
                int indexOpenlist = openList.FindIndex(delegate (Point node)
                {
                	return Point.Compare(node, neighbourPoint);
           		});

                Cell neighbourCell = getCell(neighbourPoint);
				if (indexOpenlist < 0)
				{
                    openList.Add(neighbourPoint);
                    neighbourCell.cost = costF;
					neighbourCell.fullCost = costF + heuristic(neighbourPoint, goal);
					neighbourCell.previous = current;
				}
				else
				{
                    if (neighbourCell.cost > costF)
					{
						// Lowers fullCost by the cost saved, keeping its heuristic part.
						neighbourCell.fullCost -= neighbourCell.cost - costF;
						neighbourCell.cost = costF;
						neighbourCell.previous = current;
					}
				}
            }

        }
        // null when the goal cannot be reached.
        return null;
    }
    
    List<Point> getPassForNode(Point goal)
    {
        List<Point> outPath = new List<Point>();

		// Follows links back to the start marker, then reverses, so the list runs from start to
		// goal with both ends included.
		for (Point node = goal; !Point.Compare(node ,Point.empy) ; node = getCell(node).previous)
        {
            outPath.Add(node);
        }

		outPath.Reverse();

        return outPath;
    }
}

}
