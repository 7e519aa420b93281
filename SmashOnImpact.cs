/*
 * Lowers durability by the damage from each collision. When durability reaches zero or less, it
 * smashes the object through SmashKit.Smash.
 */
using UnityEngine;
//Smashes the object when it takes a certain amount of damage
public class SmashOnImpact : AbstractSliceHandler {
	
	public float impulseDamageRelation = 1f;
	public float durability = 10f;
	public void handleSlice(GameObject go) {
		this.enabled = false;
	}
	
	void OnCollisionEnter(Collision collision) {
		Vector3 relative = collision.relativeVelocity;
		float otherMass = collision.rigidbody != null ? collision.rigidbody.mass : 0;
		// Damage is the squared relative speed times the other body's mass, so hits against
		// colliders without a rigidbody cause none. For example, speed 2 and mass 3 give 12, which
		// drops durability from 10 to -2 and smashes the object.
		float impact = relative.sqrMagnitude*otherMass;
		float damage = impulseDamageRelation*impact;
		Damage (damage);
	}
	
	void Damage(float damage) {
		durability -= damage;
		if (durability <= 0) {
			SmashKit.Smash(this.gameObject);
		}
	}
}
