/*
 * Keeps each element's relations in step with what it can reach by ray. Every enabled linker joins
 * a static set. While AllEnabled is true, each Update calls Relink, in edit mode too. Relink tests
 * every other registered linker: when a ray from this position toward the other's position hits
 * the other's collider within reach and both share groupId, the other's element is added to this
 * element's relations, and otherwise it is removed. The result is written back to
 * CollapseKitElement.relations and drawn as white debug lines.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(CollapseKitElement))]
public class CollapseKitAutoLinker : MonoBehaviour
{
    public int groupId;
    public float reach = 1.0f;

    private CollapseKitElement _CollapseElement;
    private CollapseKitElement CollapseElement
    {
        get
        {
            if(_CollapseElement == null)
            {
                _CollapseElement = GetComponent<CollapseKitElement>();
            }
            return _CollapseElement;
        }
    }

    public CollapseKitElement GetCollapseKitElement()
    {
        return CollapseElement;
    }

    public static bool AllEnabled { get; set; }
    static
    HashSet<CollapseKitAutoLinker> autoLinkers
    = new HashSet<CollapseKitAutoLinker>();

    void OnEnable()
    {
        autoLinkers.Add(this);
    }
    void OnDisable()
    {
        autoLinkers.Remove(this);
    }

    /// <summary>
    /// Relations to elements without an enabled linker are neither added nor removed, since only
    /// registered candidates are tested.
    /// </summary>
    public void Relink()
    {
        // Obtain the list of already linked CollapseKitElements.
        var alreadyLinked =
        new HashSet<CollapseKitElement>(CollapseElement.relations);

        Vector3 selfPosition = transform.position;
        foreach(var candidate in autoLinkers)
        if(candidate != this)
        {
            var otherCollapseKitElement = candidate.CollapseElement;
            var otherCollider           = candidate.collider;
            var otherTransform          = candidate.transform;
            var otherPosition           = otherTransform.position;
            var delta                   = otherPosition - selfPosition;
            // A candidate at the same position gives no ray direction, so it is skipped and any
            // existing link to it stays as it was.
            if(Mathf.Approximately(delta.sqrMagnitude, 0.0f))
            {
                Debug.LogWarning(
                    string.Format(
                        "Two CollapseKit elements have the same position: "
                        + "{0} and {1}",
                        gameObject.name, candidate.gameObject.name
                    )
                );
                continue;
            }
            Vector3 direction = delta.normalized;
            
            // Check whether the radar ray hits the other object.
            var ray = new Ray(selfPosition, direction);
            RaycastHit hitInfo;
            // Collider.Raycast tests only the candidate's own collider, so objects in between
            // don't block the link.
            bool hit = otherCollider.Raycast(ray, out hitInfo, reach)
                    && candidate.groupId == groupId;
            
            if(hit) // This other thing is merly to be linked.
            {   
                alreadyLinked.Add(otherCollapseKitElement);
            }
            else    // This other thing is to be unlinked.
            {
                alreadyLinked.Remove(otherCollapseKitElement);
            }
        }

        // Remove null results.
        alreadyLinked.Remove(null);

        // Save them to the CollapseKit.
        CollapseElement.relations = alreadyLinked.ToArray();

        // Debug draw them.
        if(CollapseElement.relations != null)
        foreach(var other in CollapseElement.relations)
        if(other != null)
        {
            Debug.DrawLine(transform.position, other.gameObject.transform.position, Color.white);
        }
    }

    void Update()
    {
        if(!AllEnabled)
        {
        }
        else
        {
            Relink();
        }
    }
}
