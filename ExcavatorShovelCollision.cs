/*
 * Sends 9 damage to a SmashKit object the shovel touches, but only after its hinge spring target
 * has moved more than 1 degree since the last hit.
 */
using UnityEngine;

public class ExcavatorShovelCollision : MonoBehaviour {

		HingeJoint joint;
		float nextCollisionTime = 0;
		float lastTargetpos = 0;
		void Start() {
				joint = GetComponent<HingeJoint>();
			lastTargetpos = joint.spring.targetPosition;
		}
	
		void OnCollisionStay(Collision col) {
				// Hits are spaced at least 0.3 seconds apart.
				if(nextCollisionTime > Time.time) {
						return;
				}
			
			if(Mathf.Abs(lastTargetpos - joint.spring.targetPosition) > 1.0f && col.gameObject.GetComponent<SmashKit>() != null) {
			lastTargetpos = joint.spring.targetPosition;
						col.gameObject.SendMessage("Damage", 9f, SendMessageOptions.DontRequireReceiver);
						nextCollisionTime = Time.time + 0.3f;
				}
		}
}
