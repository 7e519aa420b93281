/*
 * Edit-time helper that swaps between showing one renderer on this object and showing the
 * MeshRenderers of all its descendants. Enabled batchers sit in a static list. On enable, a
 * batcher whose mesh is also held by a listed batcher gets a fresh empty Mesh on its MeshFilter
 * and an empty spatial-state table. Start disables it in play mode, and Update fills the private
 * transform field that SetVisible relies on. SpatialState records a transform's local position,
 * rotation and scale as ten floats compared approximately.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class DevtimeBatcher : MonoBehaviour
{
    public static readonly List<DevtimeBatcher>
    AllDevtimeBatchers = new List<DevtimeBatcher>();

    public Mesh mesh;
    private Transform transform;

    void Start()
    {
        // Disable this only during playtime (executed on Start), optimistically to prevent batching interference.
        enabled = !Application.isPlaying;
    }

    void OnEnable()
    {
        bool needsNewMesh = false;
        // The loop runs before this batcher is added, so it compares only against other enabled
        // batchers. When two share one Mesh asset, the later-enabled one gets the new mesh.
        foreach(var batcher in AllDevtimeBatchers)
        {
            if(batcher.mesh == mesh)
            {
                needsNewMesh = true;
            }
        }
        if(needsNewMesh)
        {
            mesh = null;
            var filter = GetComponent<MeshFilter>();
            filter.mesh = mesh = new Mesh();
            spatialStateByTransform = new SpatialStateDictionary();
        }
        AllDevtimeBatchers.Add(this);
    }

    void OnDisable()
    {
        AllDevtimeBatchers.Remove(this);
    }
    
    /// <summary>
    /// Walks depth-first in pre-order and leaves out the parent itself: a root with child A, which
    /// holds B, yields [A, B].
    /// </summary>
    static void AddChildrenRecursively(Transform parent, List<Transform> set)
    {
        for(int i = 0; i < parent.childCount; i++)
        {
            set.Add(parent.GetChild(i));
            AddChildrenRecursively(parent.GetChild(i), set);
        }
    }

    static Transform[] AllChildren(Transform t)
    {
        List<Transform> set = new List<Transform>();
        AddChildrenRecursively(t, set);
        
        return set.ToArray();
    }

    // Engagement refers to the merging of mesh data at edittime.
    public bool IsEngaged
    {
        get
        {
            return this.renderer != null && this.renderer.enabled == true;
        }
    }

    public void Disengage()
    {
        SetVisible(false);
    }

    /// <summary>
    /// Needs the transform field set, which Update does on its first run. visible true shows this
    /// object's renderer and hides every descendant MeshRenderer; false does the reverse.
    /// </summary>
    void SetVisible(bool visible)
    {
        var all = AllChildren(transform);
        if(renderer != null)
        {
            renderer.enabled = visible;
        }

        foreach(var child in all)
        {
            var meshRenderer = child.renderer as MeshRenderer;
            if(meshRenderer != null)
            {
                meshRenderer.enabled = !visible;
            }
        }
    }

    public void MergeAndEngage()
    {
    }


    private struct SubmeshAddress
    {
        public readonly int mesh;
        public readonly int submesh;
        
        public SubmeshAddress(int mesh, int submesh)
        {
            this.mesh = mesh;
            this.submesh = submesh;
        }
    }

    [System.Serializable]
    public class SpatialState
    {
        public float[] figures;

        public SpatialState(Transform t)
        {
            // Ten figures in order: position x, y, z, then rotation w, x, y, z, then scale x, y,
            // z.
            figures = new float[]{
                t.localPosition.x, t.localPosition.y, t.localPosition.z,
                t.localRotation.w, t.localRotation.x, t.localRotation.y, t.localRotation.z,
                t.localScale.x, t.localScale.y, t.localScale.z,
            };
        }

        public override int GetHashCode()
        {
            float sum = 0.0f;
            foreach(var el in figures)
            {
                sum += el;
            }
            return sum.GetHashCode();
        }

        /// <summary>
        /// Equal when the other is a SpatialState of the same length whose figures each match
        /// within Mathf.Approximately.
        /// </summary>
        public override bool Equals (object _other)
        {
            bool overall;
            if(_other is SpatialState)
            {
                overall = true;
                var other = (SpatialState)_other;
                overall &= this.figures.Length == other.figures.Length;
                for(int i = 0; overall && i < figures.Length; i++)
                {
                    overall &= Mathf.Approximately(this.figures[i], other.figures[i]);
                }
            }else
            {
                overall = false;
            }
            return overall;
        }
    };

    [System.Serializable]
    class SpatialStateDictionary : DranoRia.Util.SerializableDictionary<Transform, SpatialState>{}

    [SerializeField]
    private SpatialStateDictionary spatialStateByTransform = new SpatialStateDictionary();
    
    void Update()
    {
        bool suppressEditmodeArrangement = false;

        // Assign fallback transform.
        if(transform == null)
        {
            transform = GetComponent<Transform>();
        }

        if(!suppressEditmodeArrangement && IsEngaged)
        {
        }

        // If necessary, demerge the meshes.
        if(suppressEditmodeArrangement)
        {
            // Set all AllChildren()'s meshRenderers enabled = true,
            // and this node's meshRenderer enabled = false.
            SetVisible(false);
        }
    }
}
