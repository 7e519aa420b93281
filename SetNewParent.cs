using UnityEngine;

/// <summary>
/// Reparents this object under newParent at Start.
/// </summary>
public class SetNewParent : MonoBehaviour {

	public GameObject newParent;

	// Use this for initialization
	void Start () {
		this.transform.parent = newParent.transform;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
