using UnityEngine;

/// <summary>
/// Moves the rigidbody's centre of mass to the marker object's local position.
/// </summary>
public class SetCenterOfMass : MonoBehaviour {

	public GameObject centerOfMass;
	// Use this for initialization
	void Start () {
		// A local position is used, so the marker should be a direct child of this body.
		this.rigidbody.centerOfMass = centerOfMass.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
