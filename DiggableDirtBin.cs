/*
 * Simulates a square bin of dirt as a height-field grid mesh that can be dug and filled. Start
 * builds the grid, its triangles, its slope edges and its four rim index sets, and Dig and Drop
 * queue Transformation records that Update eases in over half a second. Each Update then evens out
 * edges steeper than the angle of repose, clips heights above each rim, reports the excess through
 * OnSpill and pushes the heights to the mesh. Bins register with DiggableMultiplexor while
 * enabled, so digging and dropping can be routed to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NobleMuffins.DirtKit;
using UnityEngine;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class DiggableDirtBin : MonoBehaviour, IDiggable {

    public enum RimIdentification {
        PositiveX, PositiveZ, NegativeX, NegativeZ
    }

    /// <summary>
    /// A pending height change: Update spreads DeltaVertical over Duration seconds on
    /// RelevantVertices and advances TimeElapsed.
    /// </summary>
    private class Transformation {
        public float TimeElapsed;
        public float Duration;
        public int[] RelevantVertices;
        public float DeltaVertical;
    }

    /// <summary>
    /// Order in which Update clips the rims. A corner vertex sits on two rims and its excess counts
    /// for the first of them, so index 0 goes to NegativeX rather than NegativeZ.
    /// </summary>
    public static readonly IEnumerable<RimIdentification> RimIdentifiers = new[]
    {
        RimIdentification.NegativeX, RimIdentification.NegativeZ, RimIdentification.PositiveX, RimIdentification.PositiveZ
    };

    private const float StandardDuration = 0.5f;

    /// <summary>
    /// Starting local height of every vertex, and the height of the debug frame's cross lines.
    /// </summary>
    public float InitialFill = 1;
    /// <summary>
    /// In degrees. Update turns it into a tangent, the steepest slope allowed, which is about
    /// 0.6745 for 34.
    /// </summary>
    public float AngleOfRepose = 34;
    /// <summary>
    /// World-space radius in the xz plane within which Drop raises vertices.
    /// </summary>
    public float dropRadius = 0.05f;
    public Material Material;
    /// <summary>
    /// Grid side length in vertices, read once in Start; 64 gives 4096 vertices.
    /// </summary>
    public int Resolution = 64;
    public bool ShowDebugFrame = true;

    public event Action<DiggableDirtBin, RimIdentification, float> OnSpill;

    private readonly HashSet<Transformation> liveTransformations = new HashSet<Transformation>();

    /// <summary>
    /// True puts a rim at local height 1 and false at 0. It is filled in Start and read by Update
    /// and the debug frame.
    /// </summary>
    public readonly Dictionary<RimIdentification, bool> RimStates = new Dictionary<RimIdentification, bool>(4);

    #region Cached data

    /// <summary>
    /// Copy of Resolution taken in Start, so the grid keeps its size if the field changes later.
    /// </summary>
    private int resolution;
    private Mesh mesh;
    private MeshCollider meshCollider;
    /// <summary>
    /// Holds the indices 0 to resolution squared minus one, the set that Dig searches.
    /// </summary>
    private IEnumerable<int> indexEnumerator;
    private Vector3[] vertices;
    private Vector2[] coords;
    private int[] triangles;
    private Vector4[] tangents;


    private Dictionary<RimIdentification, IEnumerable<int>> indicesByRimIdentification;
    /// <summary>
    /// Flat list of vertex index pairs, three per grid cell, joining the cell's lower corner to its
    /// neighbour in the next row, the next column and on the diagonal.
    /// </summary>
    private int[] edges;

    /// <summary>
    /// World-space copy of vertices, refreshed in each Update; Drop reads it.
    /// </summary>
    private Vector3[] vertexBuffer;
    private int MeshColliderUpdateTicker = 0;

    #endregion

    private void Start() {
        // The grid is built only in play mode, because the component also runs in the editor.
        if (Application.isPlaying)
        {
            resolution = Resolution;
            MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
            MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
            meshCollider = gameObject.AddComponent<MeshCollider>();
            mesh = meshFilter.mesh;
            int upperBound = resolution * resolution;
            vertices = new Vector3[upperBound];
            coords = new Vector2[upperBound];
            tangents = new Vector4[upperBound];
            // Maps column and row to the range -1..1. With 64, halfResolution is 31.5, so column 0
            // gives -1 and column 63 gives 63 / 31.5 - 1 = 1.
            float halfResolution = (resolution - 1) / 2.0f;
            float offset = -1.0f;

            for (int i = 0; i < upperBound; ++i)
            {
                float x = (i % resolution) / halfResolution + offset;
                float z = (i / resolution) / halfResolution + offset;
                vertices[i] = new Vector3(x, InitialFill, z);
                coords[i] = new Vector2(x, z);
            }

            indicesByRimIdentification = new Dictionary<RimIdentification, IEnumerable<int>>();

            int[] indexArray = new int[upperBound];
            for (int i = 0; i < upperBound; ++i)
            {
                indexArray[i] = i;
            }
            indexEnumerator = indexArray;

            // Each rim set is turned into an array with ToArray, so later enumerations do not run
            // the filter again.
            indicesByRimIdentification[RimIdentification.NegativeX] = indexEnumerator.Where(
                index => (index % resolution) == 0
            )
            .ToArray();

            indicesByRimIdentification[RimIdentification.NegativeZ] = indexEnumerator.Where(
                index => (index / resolution) == 0
            )
            .ToArray();

            indicesByRimIdentification[RimIdentification.PositiveX] = indexEnumerator.Where(
                index => (index % resolution) == resolution - 1
            )
            .ToArray();

            indicesByRimIdentification[RimIdentification.PositiveZ] = indexEnumerator.Where(
                index => (index / resolution) == resolution - 1
            )
            .ToArray();

            RimStates[RimIdentification.NegativeX] = true;
            RimStates[RimIdentification.NegativeZ] = true;
            RimStates[RimIdentification.PositiveX] = true;
            RimStates[RimIdentification.PositiveZ] = true;

            List<int> triangleCollection = new List<int>(resolution * resolution * 6);
            List<int> edgeCollection = new List<int>(resolution * resolution * 4);
            // Two triangles per cell anchored at i: (i, next row, next column) and (next column,
            // next row, diagonal).
            int[] triangleOffsetArray = {
                0, resolution, 1,
                1, resolution, resolution + 1
            };
            int[] edgeOffsetArray = {
                0, resolution,
                0, 1,
                0, resolution + 1
            };

            for (int i = 0; i < vertices.Length; ++i)
            {
                // Vertices in the last column or the last row have no cell beyond them, so they
                // anchor no triangles and no edges.
                bool notValidAnchor = (i % resolution == resolution - 1) || (i / resolution == resolution - 1);
                if (notValidAnchor) { continue; }

                for (int k = 0; k < triangleOffsetArray.Length; ++k)
                {
                    triangleCollection.Add(i + triangleOffsetArray[k]);
                }

                for (int k = 0; k < edgeOffsetArray.Length; ++k)
                {
                    edgeCollection.Add(i + edgeOffsetArray[k]);
                }
            }
            triangles = triangleCollection.ToArray();
            edges = edgeCollection.ToArray();

            mesh.vertices = vertices;
            mesh.uv = coords;
            mesh.triangles = triangles;
            PushStateOntoMesh();
            renderer.sharedMaterials = new[] { Material };
        }
    }

    /// <summary>
    /// Copies the vertex heights to the mesh with fresh normals, bounds and tangents. It is called
    /// at the end of Start and at the end of each play-mode Update.
    /// </summary>
    private void PushStateOntoMesh() {
        if (meshCollider != null)
        {
            //for performance's sake
            if ((MeshColliderUpdateTicker++) % 5 == 0)
            {
                meshCollider.sharedMesh = null;
                meshCollider.sharedMesh = mesh;
            }
        }

        mesh.vertices = vertices;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        // Normals are recalculated first because they are passed to TangentSolver.Solve, along
        // with the tangents array that is then assigned to the mesh.
        TangentSolver.Solve(vertices, mesh.normals, coords, triangles, tangents);
        mesh.tangents = tangents;
        // Passing false keeps the mesh's CPU copy readable, so the vertices can still be written
        // on later frames.
        mesh.UploadMeshData(false);
    }

    private void Update() {
        if (Application.isPlaying)
        {
            foreach (Transformation transformation in liveTransformations)
            {
                // Each frame adds deltaTime / Duration of DeltaVertical, the last frame only the
                // part left, so over Duration the total is DeltaVertical. Heights never drop below 0.
                float fraction = Mathf.Min(Time.deltaTime, transformation.Duration - transformation.TimeElapsed) / transformation.Duration;
                transformation.TimeElapsed += Time.deltaTime;
                float totalTransformation = transformation.DeltaVertical * fraction;
                foreach (int vertexIndex in transformation.RelevantVertices)
                {
                    vertices[vertexIndex].y = Mathf.Max(0.0f, vertices[vertexIndex].y + totalTransformation);
                }
            }
            // A transformation is removed once its elapsed time passes Duration. By then the
            // capped final fraction has applied the whole DeltaVertical, except where heights were
            // held at 0.
            liveTransformations.RemoveWhere(transformation => transformation.TimeElapsed > transformation.Duration);

            float AngleOfReposeAsRadians = Mathf.Deg2Rad * AngleOfRepose;
            // Sine over cosine is the tangent, the largest rise over horizontal run an edge may
            // keep.
            float maxSlope = Mathf.Sin(AngleOfReposeAsRadians) / Mathf.Cos(AngleOfReposeAsRadians);

            if (vertexBuffer == null || vertexBuffer.Length != vertices.Length)
            {
                vertexBuffer = new Vector3[vertices.Length];
            }

            Matrix4x4 localToWorld = transform.localToWorldMatrix;

            // Slopes are measured in world space, so the transform's scale counts.
            for (int i = 0; i < vertices.Length; ++i)
            {
                vertexBuffer[i] = localToWorld.MultiplyPoint3x4(vertices[i]);
            }

            // Each pass reads two indices. Edges are handled in order and each change is written
            // back at once, so later edges see the new heights.
            for (int iterator = 0; iterator < edges.Length; )
            {
                int
                    ai = edges[iterator++],
                    bi = edges[iterator++];
                Vector3
                    a = vertexBuffer[ai],
                    b = vertexBuffer[bi];
                Vector3 diff = a - b;
                float xzMagnitude = Mathf.Sqrt(diff.x * diff.x + diff.z * diff.z);
                float yDisparity = diff.y / xzMagnitude;
                float slope = Mathf.Abs(yDisparity);
                // Cubing keeps the sign, so only edges steeper than maxSlope give a positive
                // factor, and a slight excess moves little dirt. A slope of 1.0 against 0.6745
                // gives 0.0345, while a slope of 1.6 gives 0.793.
                float stabilityFactor = Mathf.Pow(slope - maxSlope, 3);
                if (stabilityFactor > 0)
                {
                    // Factors above 1 are capped, so a pair moves at most all the way to its
                    // midpoint.
                    if (stabilityFactor > 1)
                    {
                        stabilityFactor = 1;
                    }
                    if (stabilityFactor < -1)
                    {
                        stabilityFactor = -1;
                    }
                    float midPoint = (a.y + b.y) / 2;

                    Vector3 aVertex = vertices[ai];
                    Vector3 bVertex = vertices[bi];

                    // deltaA and deltaB are equal and opposite, and the higher vertex gets the
                    // negative one.
                    float deltaA = (midPoint - a.y) * stabilityFactor;
                    float deltaB = (midPoint - b.y) * stabilityFactor;

                    // Here a is the lower vertex. b loses at most its own height, and a gains no
                    // more than b loses. Example with an identity transform: a.y 0.2, b.y 1.0 and
                    // a run of 0.5 give slope 1.6, factor 0.793 and deltas of ±0.317, so b ends at
                    // 0.683 and a at 0.517.
                    if (deltaA > deltaB)
                    {
                        float deltaMax = Mathf.Max(0, Mathf.Min(Mathf.Abs(deltaB), bVertex.y)); // prevent floating point bull ... tricks
                        deltaB = Mathf.Min(0, -deltaMax);
                        deltaA = Mathf.Min(deltaMax, deltaA);
                    }
                    else
                    {
                        // Mirror case: a is the higher vertex and gives up at most its own height.
                        float deltaMax = Mathf.Max(0, Mathf.Min(Mathf.Abs(deltaA), aVertex.y)); // prevent floating point bull ... tricks
                        deltaA = Mathf.Min(0, -deltaMax);
                        deltaB = Mathf.Min(deltaMax, deltaB);
                    }

                    aVertex.y += deltaA;
                    bVertex.y += deltaB;

                    vertices[ai] = aVertex;
                    vertices[bi] = bVertex;
                    vertexBuffer[ai] = localToWorld.MultiplyPoint3x4(vertices[ai]);
                    vertexBuffer[bi] = localToWorld.MultiplyPoint3x4(vertices[bi]);
                }
            }

            // Each rim caps its vertices at a local height of 1 or 0. The excess that is cut off,
            // summed as height, is reported through OnSpill for every rim on each frame, even when
            // it is 0.
            foreach (RimIdentification id in RimIdentifiers)
            {
                float height = RimStates[id] ? 1 : 0;
                IEnumerable<int> edgeIndices = indicesByRimIdentification[id];
                float delta = 0;
                foreach (int edgeIndex in edgeIndices)
                {
                    if (vertices[edgeIndex].y > height)
                    {
                        delta += vertices[edgeIndex].y - height;
                        vertices[edgeIndex].y = height;
                    }
                }
                if(OnSpill != null)
                {
                    OnSpill(this, id, delta);
                }
            }

            PushStateOntoMesh();
        }

        // Draws the bin's outline only in the editor: a post at each end of every rim wall, the
        // wall's top edge at its current height, and two diagonals at InitialFill.
        if (ShowDebugFrame && Application.isEditor)
        {
            float
                negXHeight = 1,
                negZHeight = 1,
                posXHeight = 1,
                posZHeight = 1;
            // Outside play mode RimStates is empty, so every wall is drawn at height 1.
            if (Application.isPlaying)
            {
                negXHeight = RimStates[RimIdentification.NegativeX] ? 1 : 0;
                negZHeight = RimStates[RimIdentification.NegativeZ] ? 1 : 0;
                posXHeight = RimStates[RimIdentification.PositiveX] ? 1 : 0;
                posZHeight = RimStates[RimIdentification.PositiveZ] ? 1 : 0;
            }


            Vector3[] basisVectors = {
                new Vector3(-1, 0, -1),
                new Vector3(-1, negXHeight, -1),
                new Vector3(-1, 0, 1),
                new Vector3(-1, negXHeight, 1),
                new Vector3(-1, negXHeight, -1),
                new Vector3(-1, negXHeight, 1),

                new Vector3(1, 0, -1),
                new Vector3(1, posXHeight, -1),
                new Vector3(1, 0, 1),
                new Vector3(1, posXHeight, 1),
                new Vector3(1, posXHeight, -1),
                new Vector3(1, posXHeight, 1),

                new Vector3(-1, 0, -1),
                new Vector3(-1, negZHeight, -1),
                new Vector3(1, 0, -1),
                new Vector3(1, negZHeight, -1),
                new Vector3(1, negZHeight, -1),
                new Vector3(-1, negZHeight, -1),

                new Vector3(-1, 0, 1),
                new Vector3(-1, posZHeight, 1),
                new Vector3(1, 0, 1),
                new Vector3(1, posZHeight, 1),
                new Vector3(1, posZHeight, 1),
                new Vector3(-1, posZHeight, 1),

                new Vector3(-1, InitialFill, -1),
                new Vector3(1, InitialFill, 1),
                new Vector3(-1, InitialFill, 1),
                new Vector3(1, InitialFill, -1),
            };

            Matrix4x4 localToWorld = transform.localToWorldMatrix;
            for (int i = 0; i < basisVectors.Length; ++i)
            {
                 basisVectors[i] = localToWorld.MultiplyPoint3x4(basisVectors[i]);
            }

            // Points are taken in pairs, so the 28 points give 14 lines.
            for (int i = 0; i < basisVectors.Length;)
            {
                Debug.DrawLine(basisVectors[i++], basisVectors[i++]);
            }
        }
    }

    /// <summary>
    /// Registering with the shared multiplexor lets world-space Dig and Drop calls reach this bin
    /// while it is enabled.
    /// </summary>
    private void OnEnable() {
        DiggableMultiplexor.Instance.RegisterDiggable(this);
    }

    private void OnDisable() {
        DiggableMultiplexor.Instance.DismissDiggable(this);
    }

    /// <summary>
    /// Lowers the dirt under a digging sphere and returns the amount removed, as disc area times
    /// depth.
    /// </summary>
    public float Dig(Vector3 positionInWorldSpace, float radius) {
        Matrix4x4 worldToLocal = transform.worldToLocalMatrix;

        // The world radius is carried into local space along the up axis, so it is scaled by the
        // transform's vertical scale.
        Vector3 locRad = worldToLocal.MultiplyVector(Vector3.up * radius);
        float sqrRadiusInLocalSpace = locRad.sqrMagnitude;
        Vector3 positionInLocalSpace = worldToLocal.MultiplyPoint3x4(positionInWorldSpace);

        // A deferred query: Sum, Count, Any and ToArray each run it again over the current
        // vertices.
        var candidates = indexEnumerator.Where(
            index => (vertices[index] - positionInLocalSpace).sqrMagnitude < sqrRadiusInLocalSpace
        );

        var affected = candidates.Select(index => vertices[index].y);
        float average = affected.Sum() / affected.Count();
        // The bottom of the digging sphere, floored at 0. The dirt is lowered from its average
        // height down to this level; with no vertex in reach nothing is dug.
        float underBody = Mathf.Max(0, positionInLocalSpace.y - Mathf.Sqrt(sqrRadiusInLocalSpace));
        float delta = affected.Any() ? average - underBody : 0;

        // Example: radius 0.1, an average height of 0.8 and a sphere bottom at 0.5 give delta 0.3
        // and gains of π × 0.01 × 0.3 ≈ 0.0094. If the sphere bottom lies above the average, delta
        // and gains are negative and the vertices are raised.
        float gains = Mathf.PI * radius * radius * delta;

        // Update eases this change in over StandardDuration rather than applying it at once.
        var transformation = new Transformation() {
            Duration = StandardDuration,
            RelevantVertices = candidates.ToArray(),
            DeltaVertical = -delta
        };
        liveTransformations.Add(transformation);
        return gains;
    }

    /// <summary>
    /// Queues a raise of every vertex whose world xz position lies within dropRadius of the point,
    /// spreading quantity over that disc's area. It returns false when no vertex is in reach, so a
    /// caller can try another bin.
    /// </summary>
    public bool Drop(Vector3 positionInWorldSpace, float quantity) {
        float effectiveRadius = dropRadius;
        var buffer = vertexBuffer;
        var candidateIndices = new List<int>();
        float squaredRadius = effectiveRadius * effectiveRadius;
        for (int index = 0; index < buffer.Length; index++)
        {
            Vector3 vertex = buffer[index];
            // Squared distance in the xz plane only; height is ignored.
            float distance = (vertex.x - positionInWorldSpace.x) * (vertex.x - positionInWorldSpace.x) +
                (vertex.z - positionInWorldSpace.z) * (vertex.z - positionInWorldSpace.z);
            bool success = distance < squaredRadius;
            if(success)
            {
                candidateIndices.Add(index);
            }
        }
        var candidates = candidateIndices.ToArray();
        var transformation = new Transformation()
        {
            Duration = StandardDuration,
            RelevantVertices = candidates,
            DeltaVertical = quantity / (Mathf.PI * squaredRadius)
        };
        if(transformation.RelevantVertices.Length > 0) {
            liveTransformations.Add(transformation);
            // Enables the component so that its Update runs and applies the change. Enabling it
            // again also registers the bin again through OnEnable.
            enabled = true;
            return true;
        } else
        {
            return false;
        }
    }


    /// <summary>
    /// Sum of all local vertex heights, not weighted by cell area or by the transform's scale.
    /// </summary>
    public float Volume {
        get {
            float output = 0;

            foreach (Vector3 vert in vertices)
            {
                output += vert.y;
            }

            return output;
        }
    }
}
