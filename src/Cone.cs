/*
 * Builds a cone mesh at Start and assigns it as the shared mesh. It has an apex, a ring of n
 * vertices at height 0 and the given radius, and a skirt ring of n vertices at twice the radius, a
 * tenth of the height below. Each segment gets one apex triangle and two triangles joining the
 * ring to the skirt.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class Cone : MonoBehaviour 
{
     public int subdivisions = 10;
     public float radius = 1f;
     public float height = 2f;
   
     void Start() {
         var mf = GetComponent<MeshFilter>();
         mf.sharedMesh = Create(subdivisions, radius, height);
     }
   
     void Update() {
     }
   
     Mesh Create(int n, float radius, float height) {
         var m = new Mesh();
         var vertices = new Vector3[n * 2 + 1];
         var uv = new Vector2[vertices.Length];
         var triangles = new int[n * 9];
   
         vertices[0] = new Vector3(0, height, 0);
         uv[0] = 0.5f * Vector2.one;
   
         float x, y;
         for (int i = 1; i <= n; i++) {
             // i runs from 1 to n, so vertex n lands at a full turn, the same spot as angle 0, and
             // closes the ring.
             var k = (float)i/n * 2 * Mathf.PI;
             x = Mathf.Cos(k);
             y = Mathf.Sin(k);
             vertices[i] = new Vector3(x, 0, y) * radius;
             // Ring UVs sit on a circle of radius 0.35 around the texture centre, and skirt UVs
             // map the unit circle onto the whole 0–1 square.
             uv[i] = new Vector2(x, y) * 0.35f + Vector2.one * 0.5f;
             vertices[i + n] = new Vector3(x, -height * 0.1f, y) * radius * 2;
             uv[i + n] = new Vector2(x + 1, y + 1) * 0.5f;
         }
   
         // b starts at n, so the first segment joins the last ring vertex to the first; after that
         // it trails a by one. With n = 10 there are 21 vertices and 90 indices.
         for (int a = 0, b = n; a < n; a++) {
             var k = a * 9;
   
             triangles[k    ] = b;
             triangles[k + 1] = a + 1;
             triangles[k + 2] = 0;
   
             triangles[k + 3] = a + 1;
             triangles[k + 4] = b;
             triangles[k + 5] = b + n;
   
             triangles[k + 6] = a + 1 + n;
             triangles[k + 7] = a + 1;
             triangles[k + 8] = b + n;
   
             b = a + 1;
         }
   
             m.vertices = vertices;
             m.uv = uv;
             m.triangles = triangles;
   
         m.RecalculateBounds();
         m.RecalculateNormals();
   
         return m;
     }
 }
