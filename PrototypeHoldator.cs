/*
 * Trigger that parents an entering rigidbody to this transform when its DeliveryObject has
 * takenByHoldator set. It adds the object to inTheShovel, so the same object entering again is
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrototypeHoldator : MonoBehaviour
{
	private bool wasAttached;
	private Vector3 lastPosition;
	
	
	
	private List<GameObject> inTheShovel = new List<GameObject>();
	public float leForce = 1000f;
	
	private void OnTriggerEnter(Collider other)
	{
	
		if (other.rigidbody != null && !inTheShovel.Contains(other.transform.gameObject))
		{
			if(other.GetComponent<DeliveryObject>() == null || !other.GetComponent<DeliveryObject>().takenByHoldator)
			{
				return;
			}
			other.transform.parent = transform;
			inTheShovel.Add(other.transform.gameObject);
		}
		else
		{
			return;
		}
	}
	
	void Update ()
	{
	}
	
	void LateUpdate ()
	{
		
		
	}
}
