using UnityEngine;

/// <summary>
/// Shows the first child only while the current car is of this vehicle type.
/// </summary>
public class DamageIndicatorContainer : MonoBehaviour {

	public CarPhysics.VehicleTypes vehicleType;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(CM_PlayerController.currentCar == null || CM_PlayerController.currentCar.vehicleType != vehicleType){
			transform.GetChild(0).gameObject.SetActive(false);
		} else {
			transform.GetChild(0).gameObject.SetActive(true);
		}
	}
}
