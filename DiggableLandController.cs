/*
 * Turns a mesh into diggable ground that settles like loose material. Dig and Drop pick vertices
 * within a horizontal circle around a world point and queue a Transformation that lowers or raises
 * them over half a second. Update advances these and pulls every triangle steeper than
 * angleOfRepose toward its mean height. It also caps edge vertices, pushes the vertices back into
 * the mesh and, every fifth frame, into the collider. Once the terrain has nearly stopped changing
 * and no transformation is live, Update disables the component, and Dig and Drop enable it again.
 */
using System.Collections.Generic;
using DranoRia.DirtKit;
using DranoRia.Util;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class DiggableLandController : MonoBehaviour, IDiggable
{
    public float angleOfRepose = 34.0f;
    /// <summary>
    /// With the default of 0, capContourHeight keeps edge vertices at or below local height 0.
    /// </summary>
    public float maxHeightInLocalSpace;
    public float dropRadius = 0.05f;

    public bool capContourHeight = true;
    public bool isDiggable = true;

    private const float StandardDuration = 0.5f;

    /// <summary>
    /// DeltaVertical is the full local-space height change for each listed vertex, spread over
    /// Duration seconds by Update.
    /// </summary>
    class Transformation
    {
        public float TimeElapsed;
        public float Duration;

        public int[] RelevantVertices;
        public float DeltaVertical;
    }

    readonly HashSet<Transformation> liveTransformations = new HashSet<Transformation>();

    Mesh mesh;
    MeshCollider meshCollider;
    Vector3[] vertices;
    int[] triangles;
    ICollection<int> contourVertices = new int[0];
    
    int MeshColliderUpdateTicker;

    void Start()
    {
        var meshFilter = GetComponent<MeshFilter>();
        // MeshFilter.mesh gives this object its own mesh copy, so the deformation leaves the
        // shared asset untouched. The vertices and triangles are cached once here and edited in
        // place afterwards.
        mesh = meshFilter.mesh;
        vertices = mesh.vertices;
        triangles = mesh.GetTriangles(0);

        contourVertices = GeometryAnalysis.IdentifyEdgeVertices(triangles);
        meshCollider = GetComponent<MeshCollider>();
    }

    void Update()
    {
        foreach(var transformation in liveTransformations)
        {
            // Each frame applies the share of DeltaVertical that matches the frame's part of
            // Duration, the last frame only the part left, so the total is DeltaVertical.
            float progression = Mathf.Min(Time.deltaTime, transformation.Duration - transformation.TimeElapsed) / transformation.Duration;
            transformation.TimeElapsed += Time.deltaTime;
            float relevantDeltaVertical = transformation.DeltaVertical * progression;
            foreach(var index in transformation.RelevantVertices)
            {
                vertices[index].y += relevantDeltaVertical;
            }
        }

        // The strict > keeps a transformation whose elapsed time lands exactly on Duration for one
        // more frame, where its share is zero.
        liveTransformations.RemoveWhere(transformation =>
        {
            return transformation.TimeElapsed > transformation.Duration;
        });

        // Smooth the terrain based on angle of repose.
        // @see http://devmag.org.za/2011/04/05/skiing-down-a-mesh/
        float thetaRadians = Mathf.Deg2Rad * angleOfRepose;
        // This is the tangent of the angle: 34 degrees gives about 0.675, the steepest rise per
        // unit run a triangle keeps untouched.
        float maxRise = Mathf.Sin(thetaRadians) / Mathf.Cos(thetaRadians);
        
        // Calculate total deviation.
        float totalDeviation = 0.0f;

        for(int i = 0; i < triangles.Length; )
        {
            int indexOne = triangles[i++];
            int indexTwo = triangles[i++];
            int indexThree = triangles[i++];

            var vert1 = vertices[indexOne];
            var vert2 = vertices[indexTwo];
            var vert3 = vertices[indexThree];

            var delta1 = vert1 - vert3;
            var delta2 = vert2 - vert3;

            var normal = new Vector3();
            normal.x = delta1.y * delta2.z - delta1.z * delta2.y;
            normal.y = delta1.z * delta2.x - delta1.x * delta2.z;
            normal.z = delta1.x * delta2.y - delta1.y * delta2.x;

            // Rise/Run
            var riseOverRun                 = Mathf.Sqrt(normal.x * normal.x + normal.z * normal.z) / Mathf.Abs(normal.y);
            // The normal's horizontal length over its vertical length is the triangle's slope; the
            // excess over maxRise is cubed and capped at 1. A slope of 1.0 gives (1.0 - 0.675)^3 ≈
            // 0.034, moving each corner 3.4% toward the mean. A vertical face (normal.y of 0)
            // gives infinity, which is capped to 1; a degenerate face gives NaN and is skipped.
            var amountOfIdealToAdjustBy     = Mathf.Pow(riseOverRun - maxRise, 3.0f);
            
            if(amountOfIdealToAdjustBy > 0)
            {
                if(amountOfIdealToAdjustBy > 1)
                {
                    amountOfIdealToAdjustBy = 1;
                }
                    totalDeviation += amountOfIdealToAdjustBy;
                    float average = (vert1.y + vert2.y + vert3.y) / 3;
                
                    // Corners move toward the mean, so the triangle's mean height stays the same.
                    // Changes are written back at once, so later triangles that share a vertex see
                    // them.
                    vert1.y = vert1.y + (average - vert1.y) * amountOfIdealToAdjustBy;
                    vert2.y = vert2.y + (average - vert2.y) * amountOfIdealToAdjustBy;
                    vert3.y = vert3.y + (average - vert3.y) * amountOfIdealToAdjustBy;

                    vertices[indexOne]      = vert1;
                    vertices[indexTwo]      = vert2;
                    vertices[indexThree]    = vert3;
            }
        }

        // If enabled, cap the height of the contours.
        if(capContourHeight)
        {
            Vector3 debugOffset = Vector3.up * 0.01f;
            foreach(int contourVertex in contourVertices)
            {
                vertices[contourVertex].y = Mathf.Min(vertices[contourVertex].y, maxHeightInLocalSpace);
                Debug.DrawRay(vertices[contourVertex], debugOffset);
            }
        }

        // Disable this component if the total deviation falls below this arbitrary threshold, and there are no live transformations.
        if(totalDeviation < 0.5f && liveTransformations.Count == 0)
        {
            Debug.Log("Diggable sleeping");
            enabled = false;
        }

        // Update the mesh collider every fifth frame.
        if(meshCollider != null)
        {
            // The post-increment makes the first frame update the collider, then every fifth
            // frame: frames 0, 5, 10.
            if(MeshColliderUpdateTicker++ % 5 == 0)
            {
                meshCollider.sharedMesh = null;
                meshCollider.sharedMesh = mesh;
            }
        }

        // Apply deformations to the mesh.
        mesh.vertices = vertices;

            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

        // false keeps the mesh data readable on the CPU.
        mesh.UploadMeshData(false);
    }

    void OnEnable()
    {
        DiggableMultiplexor.Instance.RegisterDiggable(this);
    }

    // Stays registered while asleep (Update turns the component off), so a dig can wake it.
    void OnDestroy()
    {
        DiggableMultiplexor.Instance.DismissDiggable(this);
    }

    Vector3[] _VerticesInWorldSpace;

    /// <summary>
    /// Refills one shared buffer on each call, sized on first use, so a returned array is
    /// overwritten by the next call.
    /// </summary>
    Vector3[] GetVerticesInWorldSpace()
    {
        if(_VerticesInWorldSpace == null)
        {
            _VerticesInWorldSpace = new Vector3[vertices.Length];
        }

        var localToWorld = transform.localToWorldMatrix;
        for(int i = 0; i < vertices.Length; i++)
        {
            _VerticesInWorldSpace[i] = localToWorld.MultiplyPoint3x4(vertices[i]);
        }
        return _VerticesInWorldSpace;
    }

    public float GetAverage()
    {
        float sum = 0.0f;
        foreach(var vertex in vertices)
        {
            sum += vertex.y;
        }
        // An empty vertex array gives 0/0, which is NaN.
        return sum / vertices.Length;
    }

    public float Dig(Vector3 positionInWorldSpace, float radius)
    {
        // Find the average in integration space.
        var verticesInWorldSpace = GetVerticesInWorldSpace();

        // The plane lies radius below the hit point; only vertices above it and strictly inside
        // the XZ circle are dug.
        var plane = positionInWorldSpace.y - radius;
        var radiusSquared = radius * radius;

        List<int> relevantIndices = new List<int>();
        for(int i = 0; i < verticesInWorldSpace.Length; i++)
        {
            var vert = verticesInWorldSpace[i];
            bool aboveIntegrationPlane = vert.y > plane;
            var maintainedXZDistSquared =
                (vert.x - positionInWorldSpace.x) * (vert.x - positionInWorldSpace.x) +
                (vert.z - positionInWorldSpace.z) * (vert.z - positionInWorldSpace.z);
            bool withinRadius = maintainedXZDistSquared < radiusSquared;
                if(aboveIntegrationPlane && withinRadius)
            {
                relevantIndices.Add(i);
            }
        }
        float sum = 0.0f;
        foreach(int index in relevantIndices)
        {
            var vert = verticesInWorldSpace[index];
            sum += vert.y;
        }

        // Total height above the plane; with no vertices in range nothing is dug.
        float totalVerticalDeltaRequired = sum - plane * relevantIndices.Count;
        // Example: a hit at y 1 with radius 0.2 puts the plane at 0.8. Vertices at 1.0 and 0.9
        // give 1.9 - 1.6 = 0.3 in all, 0.15 each, so both sink 0.15 rather than each going to the
        // plane.
        float averageVerticalDeltaRequired = relevantIndices.Count > 0 ? totalVerticalDeltaRequired / relevantIndices.Count : 0;

        var transformation = new Transformation()
        {
            Duration = StandardDuration,
            RelevantVertices = relevantIndices.ToArray(),
            // The world depth in the land's local space, where the vertices move.
            DeltaVertical = transform.worldToLocalMatrix.MultiplyVector(-Vector3.up * averageVerticalDeltaRequired).y,
        };

        // A cylinder of the circle's area and the average depth, independent of the vertex count:
        // π·0.04·0.15 ≈ 0.0188 for the example. With no vertices the result is 0, yet the empty
        // transformation is still queued.
        float totalVolumeDisplaced = Mathf.PI * radiusSquared * averageVerticalDeltaRequired;
    
        // Enqueue.
        liveTransformations.Add(transformation);
        
        // Make sure the diggable updates while we're digging.
        enabled = true;

        return totalVolumeDisplaced;
    }

    public bool Drop(Vector3 positionInWorldSpace, float quantity)
    {
        // Every vertex inside dropRadius is raised, whatever its height, by quantity over the
        // circle's area: 0.0188 with the default 0.05 radius is about 2.4 units.
        var radius = dropRadius;
        var verticesInWorldSpace = GetVerticesInWorldSpace();
        var radiusSquared = radius * radius;
        List<int> relevantIndices = new List<int>();
        for(int i = 0; i < verticesInWorldSpace.Length; i++)
        {
            var vert = verticesInWorldSpace[i];
            var maintainedXZDistSquared =
                    (vert.x - positionInWorldSpace.x) * (vert.x - positionInWorldSpace.x) +
                    (vert.z - positionInWorldSpace.z) * (vert.z - positionInWorldSpace.z);
            if(maintainedXZDistSquared < radiusSquared)
            {
                relevantIndices.Add(i);
            }
        }

        var transformation = new Transformation()
        {
            Duration = StandardDuration,
            RelevantVertices = relevantIndices.ToArray(),
            DeltaVertical = transform.worldToLocalMatrix.MultiplyVector(Vector3.up * quantity / (Mathf.PI * radiusSquared)).y,
        };
        // With no vertex inside the circle, Drop returns false without queuing anything, and the
        // caller keeps its load.
        if(transformation.RelevantVertices.Length > 0)
        {
            // Enqueue.
            liveTransformations.Add(transformation);

            // Make sure the diggable updates while we're digging.
            enabled = true;

            return true;
        }
        return false;
    }
}
