/*
 * Display slot for one vehicle. Each frame it writes the name and "$" price while their text
 * objects are active. Unavailable hides the model and all three text objects, which also stops
 * those updates.
 */
using UnityEngine;

public class VehicleContainer : MonoBehaviour 
{
	public GameObject cameraPosition;
	
	public TextMesh vehicleNameTextMesh;
	public TextMesh priceTextMesh;
	public TextMesh soldTextMesh;
	public VehicleAsset vehicleAsset;
	
	public GameObject vehicleObject;
	
	void Start () 
	{
	}
	
	void Update () 
	{
		if(vehicleNameTextMesh.gameObject.activeSelf)
		{
			vehicleNameTextMesh.text = vehicleAsset.vehicleName.Text;
		}
		
		if(priceTextMesh.gameObject.activeSelf)
		{
			priceTextMesh.text = "$" + vehicleAsset.price;
		}
	}
	
	public void Unavailable()
	{
		vehicleObject.SetActive(false);
		soldTextMesh.gameObject.SetActive(false);
		vehicleNameTextMesh.gameObject.SetActive(false);
		priceTextMesh.gameObject.SetActive(false);
	}
}
