/*
 * Finds the controller and, in Start, builds six axis-aligned offsets of length markerSize. Update
 * fetches the controller's current snapshot and returns while no job exists.
 */
using UnityEngine;

[RequireComponent(typeof(CollapseKitController))]
public class CollapseKitDebug : MonoBehaviour
{
    private CollapseKitController controller;
    public float markerSize = 0.1f;

    void Start()
    {
        controller = GetComponent<CollapseKitController>();

        markerRays = new Vector3[]
        {
            new Vector3( 1.0f,  0.0f,  0.0f) * markerSize,
            new Vector3( 0.0f,  1.0f,  0.0f) * markerSize,
            new Vector3( 0.0f,  0.0f,  1.0f) * markerSize,
            new Vector3(-1.0f,  0.0f,  0.0f) * markerSize,
            new Vector3( 0.0f, -1.0f,  0.0f) * markerSize,
            new Vector3( 0.0f,  0.0f, -1.0f) * markerSize,
        };
    }

    /// <summary>
    /// Empty until Start replaces it; later changes to markerSize don't rescale it.
    /// </summary>
    Vector3[] markerRays = new Vector3[0];

    void Update()
    {
        var snapshot = controller.SnapshotForDebuggingPurposes;
        if(snapshot == null)
        {
            return;
        }
    }
}
