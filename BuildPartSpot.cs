/*
 * Guides a crane-hooked BuildPart onto this spot and plants it. Within about 5.3 units (squared
 * 28) the part's spin is replaced by a yaw turn. Within about 1.26 units (squared 1.6) it is
 * snapped to the spot's pose once aligned and slow enough.
 */
using UnityEngine;

public class BuildPartSpot : MonoBehaviour {
    public BuildPart relatedBuildPart;
    public GameObject visualHint;
    public bool rotationNotImportant;
    public bool animatedAfterRelease;
	
	void Start () {	
        if(relatedBuildPart == null) {
            Debug.Log("RELATED PART = NULL for " + gameObject.name);
        }
    }
	
	void Update () {
        if(relatedBuildPart != null) {
            if(relatedBuildPart.connectedJoint != null && !relatedBuildPart.isPlanted) {
                visualHint.gameObject.SetActive(true);
                if((relatedBuildPart.transform.position - transform.position).sqrMagnitude < 28) {
                    Vector3 targetPoint = relatedBuildPart.transform.position + relatedBuildPart.transform.forward * -100;

                    Vector3 targetDelta = transform.InverseTransformPoint(targetPoint);

                    // Yaw, in degrees, of a point 100 units behind the part as seen from this
                    // spot; when the part faces the spot's forward, that point is at local -z and
                    // the angle is near ±180.
                    float angleDiff = Mathf.Atan2(targetDelta.x, targetDelta.z) * Mathf.Rad2Deg;

                    //counteract spinning

                    Vector3 yawCorrection = new Vector3(0.0f, 1.0f, 0.0f) * angleDiff * 0.9f * Time.deltaTime;
                    // Subtracting the current angular velocity leaves the part spinning only about
                    // world Y at angleDiff*0.9*deltaTime, e.g. 170 at 0.02 s gives 3.06.
                    Vector3 spinChange = yawCorrection - relatedBuildPart.rigidbody.angularVelocity;
                    relatedBuildPart.rigidbody.AddTorque(spinChange, ForceMode.VelocityChange);

                    if((relatedBuildPart.transform.position - transform.position).sqrMagnitude < 1.6f) {
                        // Unless rotation does not matter, it needs alignment within 2° of 180 and
                        // speed under about 0.63 (squared 0.4).
                        if(rotationNotImportant || (180 - Mathf.Abs(angleDiff) < 2f && relatedBuildPart.rigidbody.velocity.sqrMagnitude < 0.4f)) {

                            //snap to spot
                            Debug.Log("planted");
                            relatedBuildPart.DisconnectHook();
                            relatedBuildPart.transform.position = transform.position;
                            relatedBuildPart.transform.rotation = transform.rotation;
                            if(animatedAfterRelease) {
                                Animation anim = relatedBuildPart.GetComponentInChildren<Animation>();
                                if(anim != null) anim.Play();
                            }
                        }
                    }
                }
            }
            else {
                visualHint.gameObject.SetActive(false);
            }
        }
	}
}
