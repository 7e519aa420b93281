/*
 * Lets a building part be hooked by the crane and planted. OnTriggerEnter hinges it to the hook,
 * and Update keeps the ropes, hint, crane spot marker and collider in step with whether it is
 * hooked, planted or waiting. DisconnectHook, called by BuildPartSpot, removes the joint and
 * rigidbody so the part stays put.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildPart : MonoBehaviour {
    public GameObject spotForCrane;
    public HingeJoint connectedJoint;
    public GameObject anchorForJoint;
    public GameObject visualHint;
    public GameObject hookSpots;
    public RopeController[] ropes;
    public bool isPlanted;
    public TaskAsset task;

    private ObjectiveController.TaskProgress taskProgress;
    private CranePhysics crane;
    private List<Transform> colliderLayerObjects;
    /// <summary>
    /// Start and DisconnectHook move children on this layer to layer 0 and remember them in
    /// colliderLayerObjects; OnTriggerEnter puts them back while the part hangs from the hook.
    /// </summary>
    private int buildingColliderLayer = 26; //helps to ignore collision when before crane connection

    void Start() {
        // The crane is only looked up when a crane spot exists, so for parts without one crane
        // stays null and the far-from-spot branch in Update never runs.
        if(spotForCrane != null) {
            crane = FindObjectOfType(typeof(CranePhysics)) as CranePhysics;
        }

        colliderLayerObjects = new List<Transform>();
        for(int i = 0; i < transform.childCount; i++) {
            if(transform.GetChild(i).gameObject != null && transform.GetChild(i).gameObject.layer == buildingColliderLayer) {
                colliderLayerObjects.Add(transform.GetChild(i));
                transform.GetChild(i).gameObject.layer = 0;
            }
        }
    }

    void Update() {
        if(connectedJoint != null) {
            foreach(RopeController ropeController in ropes) {
                // While hooked, each rope's first node is the hook body; the else branch points it
                // back at the rope's own object.
                ropeController.nodes[0] = connectedJoint.connectedBody.gameObject;
            }
            visualHint.SetActive(false);

            if(spotForCrane != null) {
                spotForCrane.SetActive(false);
            }

        } else {
            // The player is in this crane but more than 3 units from the crane spot, so the hint
            // and trigger collider are off. At 5 units this branch returns; at 2 units control
            // falls through and the hint can show.
            if(!isPlanted && crane != null && CM_PlayerController.currentCar == crane && Mathf.Abs((crane.transform.position - spotForCrane.transform.position).magnitude) > 3f) {
                visualHint.SetActive(false);
                collider.enabled = false;

                if(task != null) {
                    if(taskProgress == null) { taskProgress = ObjectiveController.GetTaskProgress(task); }

                    // The spot marker shows only while the task is unfinished and any prerequisite
                    // task is finished.
                    if(taskProgress.isDone || (taskProgress.neededTaskProgress != null && taskProgress.neededTaskProgress.isDone == false)) {
                        spotForCrane.SetActive(false);
                    }
                    else {
                        spotForCrane.SetActive(true);
                    }
                }

                return;
            }

            if(spotForCrane != null) {
                spotForCrane.SetActive(false);
            }

            foreach(RopeController ropeController in ropes) {
                ropeController.nodes[0] = ropeController.gameObject;
            }

            if(!isPlanted) {
                visualHint.SetActive(true);
                if(task != null) {
                    if(taskProgress == null) { taskProgress = ObjectiveController.GetTaskProgress(task); }

                    if(taskProgress.isDone || (taskProgress.neededTaskProgress != null && taskProgress.neededTaskProgress.isDone == false)) {
                        visualHint.SetActive(false);
                        collider.enabled = false;
                    }
                    else {
                        visualHint.SetActive(true);
                        collider.enabled = true;
                    }
                }
            }
        }
    }

    public void DisconnectHook() {
        foreach(RopeController ropeController in ropes) {
            ropeController.nodes[0] = ropeController.gameObject;
        }

        Debug.Log("DISCONNECTING");
        isPlanted = true;
        // The hook body is reachable only through the joint, so its BoxCollider, turned off on
        // attach, is re-enabled before the joint is destroyed and cleared.
        connectedJoint.connectedBody.gameObject.GetComponent<BoxCollider>().enabled = true;
        Destroy(connectedJoint);
        Destroy(anchorForJoint.gameObject);
        connectedJoint = null;
        rigidbody.freezeRotation = true;

        // Without a rigidbody the part no longer moves under physics.
        Destroy(rigidbody);
        if(hookSpots != null) {
            hookSpots.SetActive(false);
        }


        for(int i = 0; i < transform.childCount; i++) {
            if(transform.GetChild(i).gameObject != null && transform.GetChild(i).gameObject.layer == buildingColliderLayer) {
                colliderLayerObjects.Add(transform.GetChild(i));
                transform.GetChild(i).gameObject.layer = 0;
            }
        }
    }

    void OnTriggerEnter(Collider other) {
        if(other.tag == "CraneHook" && connectedJoint == null && isPlanted == false) {

            for(int i = 0; i < colliderLayerObjects.Count; i++) {
                colliderLayerObjects[i].gameObject.layer = buildingColliderLayer;
            }

            // Only a CraneHook-tagged collider attaches, and a hooked or planted part ignores
            // further triggers. The hook's collider is then turned off until DisconnectHook
            // re-enables it.
            connectedJoint = gameObject.AddComponent<HingeJoint>();
            connectedJoint.autoConfigureConnectedAnchor = false;

            connectedJoint.connectedBody = other.rigidbody;
            connectedJoint.axis = new Vector3(1,1,1);
            connectedJoint.useSpring = true;

            // Automatic anchor setup is off, so the joint pivots at the anchor object's local
            // position and the hook body's origin.
            connectedJoint.anchor = anchorForJoint.transform.localPosition;
            connectedJoint.connectedAnchor = Vector3.zero;
            // disconnect trigger and collider

            other.collider.enabled = false;
        }
    }
}
