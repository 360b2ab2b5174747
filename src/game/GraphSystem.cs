/*
 * Stores a named graph on a component: a list of vertices, each with a position and a property
 * string, plus a list of edges.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [System.Serializable]
    public class GraphVertice
    {
        public Vector3 point;
        public string property = "";
    }

    public class Graph : MonoBehaviour
    {
        public string graphName = "";
        public List<GraphVertice> points = new List<GraphVertice>();
        public List<Edge> edges = new List<Edge>();
    }
}
