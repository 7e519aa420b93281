/*
 * Turns collisions into Damage messages after a grace period of activateAfterTime seconds. Damage
 * is impulseDamageRelation times the squared relative speed times the other body's mass; for
 * example, 10 m/s against a 2 kg body gives 0.01*100*2 = 2.
 */
using UnityEngine;

public class ImpactDamageHelper : MonoBehaviour {

	public float activateAfterTime;
	float creationTime;

	public float impulseDamageRelation=0.01f;

	public float durability=10;
	// Use this for initialization
	void Start () {
		creationTime=Time.time;
	}
	
	void OnCollisionEnter (Collision collision) {
		if(Time.time<creationTime+activateAfterTime) return;
		
		var vel=collision.relativeVelocity;
		
		// A hit against something without a rigidbody counts as zero mass, so the message still
		// goes out with zero damage.
		float mass=(collision.rigidbody!=null)?collision.rigidbody.mass:0;
		
		float impulse=vel.sqrMagnitude * mass;
		float dmg=impulseDamageRelation*impulse;
		
		gameObject.SendMessage("Damage",dmg);
	}
}
