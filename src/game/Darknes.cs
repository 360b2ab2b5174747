/*
 * Reshapes a sprite to the outline of the attached PolygonCollider2D and scrolls its texture.
 * Start maps the collider points into sprite pixel coordinates and puts them in counter-clockwise
 * order. It then triangulates them by ear clipping and overrides the sprite geometry with the
 * result. The first instance keeps its material and scrolls it every frame; later instances take
 * that material and remove their own component, so a single Update moves the texture for all of
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class Darknes : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        public PolygonCollider2D polygonCollider;
        private Vector2 CurentOffset = Vector2.zero;
        /// <summary>
        /// Cleared on destroy so that a later instance can take over the scrolling.
        /// </summary>
        private static Darknes first;

        void OnDestroy()
        {
            if (first == this)
                first = null;
        }
        // Use this for initialization
        private void Start()
        {
            spriteRenderer.enabled = true;
            var points = polygonCollider.points;
            var size = spriteRenderer.sprite.rect.size;
            // Sums the cross product at each vertex, with i, j, k as previous, current and next; i
            // and j start at the last two points so the walk wraps around. The sign gives the
            // winding.
            float z = 0;
            for(int i = points.Length - 2, j = points.Length - 1, k = 0; k < points.Length; k++)
            {
                var v1 = points[i] - points[j];
                var v2 = points[k] - points[j];
                z += v1.x * v2.y - v1.y * v2.x;
                i = j;
                j = k;
            }
            if(z > 0)  // Если полигон задан по часовой стрелке - меняем направление обхода на противоположное
            {
                for (int i = 0; i < points.Length / 2; i++)
                {
                    var exchange = points[i];
                    points[i] = points[points.Length - 1 - i];
                    points[points.Length - 1 - i] = exchange;
                }
            }
            for (int i = 0; i < points.Length; i++)
            {
                // Maps collider units to sprite pixels: x = 0 lands at the centre, x = 2.56 at the
                // right edge and x = -2.56 at the left. Results are clamped to the sprite rect,
                // which OverrideGeometry requires.
                points[i] = new Vector2((points[i].x / 5.12f + 0.5f) * size.x , (points[i].y / 2.88f + 0.5f) * size.y);
                if (points[i].x < 0f)
                    points[i].x = 0;
                if (points[i].y < 0)
                    points[i].y = 0;
                if (points[i].x > size.x)
                    points[i].x = size.x;
                if (points[i].y > size.y)
                    points[i].y = size.y;
            }

            // A simple polygon with n points splits into n - 2 triangles of 3 indices each.
            ushort[] indices = new ushort[(polygonCollider.points.Length - 2) * 3];
            int indicesLength = 0;

            LinkedList<Vector3> linkedList = new LinkedList<Vector3>();

            for (int i = 0; i < points.Length; i++)
            {
                // z carries each point's array index, so triangles still name the right vertices
                // after other nodes are removed.
                linkedList.AddLast(new Vector3(points[i].x, points[i].y, i));
            }

            var p = linkedList.First;
            // Ear clipping: a convex vertex whose triangle contains no other vertex is cut off,
            // recording one triangle and dropping the vertex.
            while (linkedList.Count > 3)
            {
                if (IsConvex(linkedList, p))
                {
                    bool isEar = true;

                    for (var p2 = linkedList.First; p2 != null; p2 = p2.Next)
                    {
                        var p1 = CyclePrevious(linkedList, p);
                        var p3 = CycleNext(linkedList, p);

                        if (p2 != p1 && p2 != p && p2 != p3)
                        {
                            if (IsPointInTriangle(p2.Value, p1.Value, p.Value, p3.Value))
                            {
                                isEar = false;
                            }
                        }
                    }
                    if (isEar)
                    {
                        indices[indicesLength] = (ushort)(CyclePrevious(linkedList, p).Value.z);
                        indicesLength++;
                        indices[indicesLength] = (ushort)(p.Value.z);
                        indicesLength++;
                        indices[indicesLength] = (ushort)(CycleNext(linkedList, p).Value.z);
                        indicesLength++;

                        linkedList.Remove(p);
                    }
                }

                // After a removal p is detached and its Next is null, so the scan resumes from the
                // first vertex.
                p = CycleNext(linkedList, p);
            }

            // The last three vertices form the final triangle.
            foreach (var remainingPoint in linkedList)
            {
                indices[indicesLength] = (ushort)(remainingPoint.z);
                indicesLength++;
            }

            var newSprite = Sprite.Create(spriteRenderer.sprite.texture, spriteRenderer.sprite.rect, new Vector2(0.5f, 0.5f));
            newSprite.OverrideGeometry(points, indices);

            spriteRenderer.sprite = newSprite;
            // Later instances share the first one's material and destroy only this component;
            // their new sprite geometry stays.
            if (first != null && first != this)
            {
                spriteRenderer.material = first.spriteRenderer.material;
                Destroy(this);
                return;
            }
            spriteRenderer.material.SetTextureOffset("_MainTex", CurentOffset);
            first = this;
        }

        /// <summary>
        /// Neighbour lookups wrap around the ends of the list, treating it as a closed loop.
        /// </summary>
        private LinkedListNode<Vector3> CycleNext(LinkedList<Vector3> l, LinkedListNode<Vector3> p)
        {
            if (p.Next != null)
                return p.Next;
            else
                return l.First;
        }

        private LinkedListNode<Vector3> CyclePrevious(LinkedList<Vector3> l, LinkedListNode<Vector3> p)
        {
            if (p.Previous != null)
                return p.Previous;
            else
                return l.Last;
        }

        /// <summary>
        /// A positive cross product is a left turn, which makes the vertex convex in
        /// counter-clockwise order.
        /// </summary>
        private bool IsConvex(LinkedList<Vector3> l, LinkedListNode<Vector3> p)
        {
            var v1 = (Vector2)(p.Value - CyclePrevious(l, p).Value);
            var v2 = (Vector2)(CycleNext(l, p).Value - p.Value);

            return (v1.x * v2.y - v1.y * v2.x) > 0;
        }

        private bool IsPointInTriangle(Vector3 p, Vector3 t1, Vector3 t2, Vector3 t3)
        {
            var v1 = t2 - t1;
            var v2 = t3 - t1;
            var v3 = p - t1;

            // Solves p = t1 + a*v2 + b*v1 by cross products; it divides by zero only for collinear
            // triangle points.
            var a = (v3.x * v1.y - v1.x * v3.y) / (v2.x * v1.y - v1.x * v2.y);

            // Points on an edge count as inside.
            if (a >= 0 && a <= 1)
            {
                var b = (v3.x * v2.y - v2.x * v3.y) / (v1.x * v2.y - v2.x * v1.y);

                if (b >= 0 && (a + b) <= 1)
                {
                    return true;
                }
            }

            return false;
        }

        // Update is called once per frame
        void Update()
        {
            // The offset grows by 0.01 and 0.022 texture units per second.
            CurentOffset += new Vector2(0.01f, 0.022f) * Time.deltaTime;
            spriteRenderer.material.SetTextureOffset("_MainTex", CurentOffset);
        }
    }
}
