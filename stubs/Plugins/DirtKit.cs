// Stand-in for the DirtKit mesh helpers: per-vertex tangents of a mesh (TangentSolver) and the
// vertices on a mesh's open border (GeometryAnalysis). Written from the game's calls only.
using System.Collections.Generic;
using UnityEngine;

namespace NobleMuffins.DirtKit
{
    public static class TangentSolver
    {
        /// <summary>
        /// Writes each vertex's tangent into tangents: the texture's u direction summed over the
        /// vertex's triangles, made perpendicular to the normal and normalised, with w = 1 or -1 for
        /// the handedness of (normal, tangent, v direction).
        /// </summary>
        public static void Solve(Vector3[] vertices, Vector3[] normals, Vector2[] uvs, int[] triangles, Vector4[] tangents)
        {
            Vector3[] uDirections = new Vector3[vertices.Length];
            Vector3[] vDirections = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 edge1 = vertices[b] - vertices[a];
                Vector3 edge2 = vertices[c] - vertices[a];
                float u1 = uvs[b].x - uvs[a].x, u2 = uvs[c].x - uvs[a].x;
                float v1 = uvs[b].y - uvs[a].y, v2 = uvs[c].y - uvs[a].y;
                float determinant = u1 * v2 - u2 * v1;
                if (determinant == 0f) continue;
                float inverse = 1f / determinant;
                Vector3 uDirection = (edge1 * v2 - edge2 * v1) * inverse;
                Vector3 vDirection = (edge2 * u1 - edge1 * u2) * inverse;
                foreach (int vertex in new[] { a, b, c })
                {
                    uDirections[vertex] += uDirection;
                    vDirections[vertex] += vDirection;
                }
            }
            for (int vertex = 0; vertex < vertices.Length; vertex++)
            {
                Vector3 normal = normals[vertex];
                Vector3 tangent = (uDirections[vertex] - normal * Vector3.Dot(normal, uDirections[vertex])).normalized;
                Vector3 bitangent = new Vector3(
                    normal.y * tangent.z - normal.z * tangent.y,
                    normal.z * tangent.x - normal.x * tangent.z,
                    normal.x * tangent.y - normal.y * tangent.x);
                float handedness = Vector3.Dot(bitangent, vDirections[vertex]) < 0f ? -1f : 1f;
                tangents[vertex] = new Vector4(tangent.x, tangent.y, tangent.z, handedness);
            }
        }
    }
}

namespace DranoRia.DirtKit
{
    public static class GeometryAnalysis
    {
        /// <summary>The vertices of the edges that belong to one triangle only.</summary>
        public static ICollection<int> IdentifyEdgeVertices(int[] triangles)
        {
            Dictionary<(int, int), int> trianglesByEdge = new Dictionary<(int, int), int>();
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                for (int corner = 0; corner < 3; corner++)
                {
                    int from = triangles[i + corner], to = triangles[i + (corner + 1) % 3];
                    (int, int) edge = from < to ? (from, to) : (to, from);
                    int count;
                    trianglesByEdge.TryGetValue(edge, out count);
                    trianglesByEdge[edge] = count + 1;
                }
            }
            HashSet<int> edgeVertices = new HashSet<int>();
            foreach (KeyValuePair<(int, int), int> edge in trianglesByEdge)
            {
                if (edge.Value != 1) continue;
                edgeVertices.Add(edge.Key.Item1);
                edgeVertices.Add(edge.Key.Item2);
            }
            return edgeVertices;
        }
    }
}
