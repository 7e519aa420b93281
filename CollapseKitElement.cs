/*
 * Marks a rigidbody piece as part of the collapse analysis. Enabled elements sit in the static
 * AllElements set that CollapseKitController snapshots, relations lists the element's links, and
 * Locked and maximumLoad feed the solver. OnSeparate and OnCrush hand the body to normal physics,
 * and OnCrush also smashes it.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SmashKit))]
public class CollapseKitElement : AbstractSliceHandler
{
    public static readonly HashSet<CollapseKitElement> AllElements
    = new HashSet<CollapseKitElement>();

    void OnEnable()
    {
        CollapseKitElement.AllElements.Add(this);
    }
    void OnDisable()
    {
        CollapseKitElement.AllElements.Remove(this);
    }

    void Start()
    {
        transform = GetComponent<Transform>();
    }
    
    public bool Locked;
    public CollapseKitElement[] relations;
    [HideInInspector]
    public Transform transform;

    public float maximumLoad = 100.0f;
    public int shatterSteps = 3;

    /// <summary>
    /// Disabling here runs OnDisable, which takes the element out of AllElements, so the
    /// controller's next snapshot leaves it out.
    /// </summary>
    public void OnSeparate()
    {
        enabled = false;
        rigidbody.useGravity = true;
        rigidbody.isKinematic = false;
    }
    
    public void OnCrush()
    {
        enabled = false;
        rigidbody.useGravity = true;
        rigidbody.isKinematic = false;
        SmashKit.Smash(gameObject);
    }

    public override void handleSlice(GameObject[] results)
    {
        foreach(GameObject result in results)
        {
            var element = result.GetComponent<CollapseKitElement>();
            // Disabling each piece's element keeps the pieces out of AllElements.
            element.enabled = false;
            // The required SmashKit's handler already shares the mass among the pieces.
            result.rigidbody.constraints = RigidbodyConstraints.None;
        }
    }
}
