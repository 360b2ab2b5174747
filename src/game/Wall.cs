/*
 * Replaces a sprite's mesh with a triangulation of the object's polygon collider at startup.
 * Collider points get a consistent winding, are moved to world space, and are scaled into a 1920
 * by 1080 pixel box centred on the world origin, with clamping. The transform is then moved to the
 * origin with unit world scale, while the collider offset absorbs the old position. The polygon is
 * ear-clipped into index triangles, and a new sprite with that geometry replaces the renderer's
 * sprite, or the mask's when no renderer is set.
 */
using UnityEngine;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace game
{
    public class Wall : MonoBehaviour
    {

		public SpriteRenderer spriteRenderer;
		public SpriteMask spriteMask;
		public PolygonCollider2D polygonCollider;

        private void Start()
        {
            if (spriteRenderer)
            {
	            spriteRenderer.enabled = true;
            }

            if (spriteMask)
            {
	            spriteMask.enabled = true;
            }

            // Needs either a renderer or a mask; the renderer's sprite wins.
            var sprite = spriteRenderer ? spriteRenderer.sprite : spriteMask.sprite;
            var points = polygonCollider.points;

			// Определяем направление полигона по часовой или против
            float S = 0;
	        // Sums the cross product at each consecutive vertex triple, so the sign gives the
	        // winding: the counterclockwise triangle (0,0),(1,0),(0,1) sums to -3.
	        int prev = points.Length - 2;
            int next = points.Length - 1;

	        for (int i = 0; i < points.Length; i++)
	        {
		        var somePoint = points[prev] - points[next];
		        var anotherPoint = points[i] - points[next];
		        S += somePoint.x * anotherPoint.y - somePoint.y * anotherPoint.x;
            
		        prev = next;
		        next = i;

            }

	   // A mirrored scale on one axis flips the sign, matching the mirroring TransformPoint
	   // applies later.
	   S *= transform.lossyScale.x * transform.lossyScale.y;
            if (S > 0)
            { // Если направление против часовой стрелки, инвертируем
                // Positive sums are reversed, so the ear clipping receives counterclockwise
                // points, as IsConvex's positive test expects.
                for (int i = 0; i < points.Length / 2; i++)
                {
                    var tmpVector = points[i];
                    points[i] = points[points.Length - 1 - i];
                    points[points.Length - 1 - i] = tmpVector;
                }

            }

	        float pixelsPerUnit = sprite.pixelsPerUnit;
            Vector2 screen = new Vector2(1920f, 1080f);

	        for (int i = 0; i < points.Length; i++)
	        {
				//передвигаем в точку Объекта
		        points[i] += polygonCollider.offset;
		        // World position times pixelsPerUnit plus the box centre, e.g. world (1, 0) at 100
		        // pixels per unit becomes (1060, 540).
		        points[i] = (Vector2)this.transform.TransformPoint(points[i]) * pixelsPerUnit + screen / 2;
			
		        if (points[i].x < 0 )
		        {
			        points[i].x = 0;
		        }
		        if (points[i].y < 0 )
		        {
			        points[i].y = 0;
		        }
		        if (points[i].x > screen.x )
		        {
			        points[i].x = screen.x;
		        }
		        if (points[i].y > screen.y )
		        {
			        points[i].y = screen.y;
		        }
	        }
		  
	        //смещаем обьект collider а в центр
			polygonCollider.offset += (Vector2)transform.position;
			//смещаем обьект в колайдер
			transform.position = new Vector3(0, 0, transform.position.z);
			//делаем normal scele
			transform.localScale = new Vector3(
                transform.localScale.x / transform.lossyScale.x, 
                transform.localScale.y / transform.lossyScale.y, 
                transform.localScale.z / transform.lossyScale.z);

            List<ushort> 				tri = new List<ushort>();

            var tmpVertices = new LinkedList<Vector3>();
            for (int i = 0; i < points.Length; i++)
			{
                // z carries the original point index, which becomes the triangle index; ushort
                // limits this to 65535 points.
                tmpVertices.AddLast(new Vector3( points[i].x, points[i].y, i));
            }

	        // Проверяем точки, которые являются только линией (180 град. в одной линии) и удаляем их. 
            for(var current = tmpVertices.First; current != null; )
			{
				var following = current.Next;
				// following is read before removal because a removed node's Next is null.
				if (IsLine(current.Value, CyclePrevious(tmpVertices, current).Value, CycleNext(tmpVertices, current).Value)) {
                    tmpVertices.Remove(current);
                }
				current = following;
            }

            // Создаем треугольники для полигона
            var tmpNode = tmpVertices.First;
            while (tmpVertices.Count > 3) {

                var prevNode = CyclePrevious(tmpVertices, tmpNode);
                var nextNode = CycleNext(tmpVertices, tmpNode);

                if (IsLine(tmpNode.Value, prevNode.Value, nextNode.Value)) {
                    tmpVertices.Remove(tmpNode);
                } else if (
					IsConvex(tmpNode.Value, prevNode.Value, nextNode.Value) 
	                && TriangleIsEar(tmpVertices, tmpNode, prevNode, nextNode)
				) {

                    tri.Add((ushort)prevNode.Value.z);
                    tri.Add((ushort)tmpNode.Value.z);
                    tri.Add((ushort)nextNode.Value.z);

                    tmpVertices.Remove(tmpNode);
                }
                // After a removal tmpNode is detached, so CycleNext restarts at the list head.
                tmpNode = CycleNext(tmpVertices, tmpNode);
            }

            // The last three vertices form the final triangle.
            foreach (var p in tmpVertices)
			{
                tri.Add((ushort)p.z);
            }
            
            var overrideSprite = Sprite.Create(sprite.texture, sprite.rect, new Vector2(0.5f, 0.5f));
            
            overrideSprite.OverrideGeometry(points, tri.ToArray());

            if (spriteRenderer)
            {
	            spriteRenderer.sprite = overrideSprite;
	            return;
            }
            spriteMask.sprite = overrideSprite;
        }


		/// <summary>
		/// Проверяем является ли треугольник ушком для более ровного расчета триугольников
		/// </summary>
        private bool TriangleIsEar(LinkedList<Vector3> tmpVertices, LinkedListNode<Vector3> p, LinkedListNode<Vector3> priv, LinkedListNode<Vector3> next)
        {
	        // Any other remaining vertex inside or on the candidate triangle rules the ear out;
	        // the count bounds the walk.
	        var length  = tmpVertices.Count;
	        for(var point = tmpVertices.First; length > 0 && point != null; point = point.Next, length-- ) {
		        if (point != priv && point != p && point != next && IsPointInTriangle(point.Value, priv.Value, p.Value, next.Value))
		        {
			        return false;
		        }
	        }

	        return true;
        }


		/// <summary>
		/// Циклически получает следующею точку в списке
		/// </summary>
        private LinkedListNode<Vector3> CycleNext(LinkedList<Vector3> listVertices, LinkedListNode<Vector3> p1)
        {

	        return p1.Next != null ? p1.Next : listVertices.First;
        }


        private LinkedListNode<Vector3> CyclePrevious(LinkedList<Vector3> listVertices, LinkedListNode<Vector3> p1)
        {
	        return p1.Previous != null ? p1.Previous : listVertices.Last;
        }

        private bool IsPointInTriangle(Vector3 p, Vector3 t1, Vector3 t2, Vector3 t3)
        {
	        Vector3 t2minust1 = t2 - t1;
	        Vector3 t3minust1 = t3 - t1;
	        Vector3 pminust1 = p - t1;

	        // Solves p - t1 = b*(t2-t1) + d*(t3-t1) by cross products; only a flat triangle divides by
	        // zero.
	        float d = (pminust1.x * t2minust1.y - t2minust1.x * pminust1.y) / (t3minust1.x * t2minust1.y - t2minust1.x * t3minust1.y);
	        if (d >= 0 && d <= 1)
	        {
		        float b = (pminust1.x * t3minust1.y - t3minust1.x * pminust1.y) / (t2minust1.x * t3minust1.y - t3minust1.x * t2minust1.y);
		        if (b >= 0 && (d + b) <= 1)
		        {
			        return true;
		        }
	        }

	        return false;
        }

        
		/// <summary>
		/// Проверяем выпуклая ли точка для более ровного просчета
		/// </summary>
		/// <param name="p">Вершина</param>
		/// <param name="priv">Пред. вершина</param>
		/// <param name="next">След. Вершина</param>
        private bool IsConvex(Vector3 p, Vector3 priv, Vector3 next)
        {
            // Positive means a left turn at p, which is convex for a counterclockwise polygon.
            return GetS(p, priv, next) > 0;
        }


        private bool IsLine(Vector3 p, Vector3 priv, Vector3 next)
        {
            return Mathf.Abs(GetS(p, priv, next)) < float.Epsilon;
        }


        private static float GetS(Vector3 p, Vector3 priv, Vector3 next)
        {
            // Uses only x and y, so the index stored in z has no effect; e.g. priv (0,0), p (1,0),
            // next (1,1) gives 1.
            Vector2 a = p - priv;
            Vector2 b = next - p;
            return a.x * b.y - a.y * b.x;
        }


    }


}
