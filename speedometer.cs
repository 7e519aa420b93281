/*
 * Update stores the rigidbody's position and speed as strings each frame, and OnGUI draws them as
 * two top-left labels.
 */
using UnityEngine;

public class speedometer : MonoBehaviour {
	
	
	string positionText;
	string speedText;

	// Update is called once per frame
	void Update () {
		
		positionText = rigidbody.position.ToString();
		speedText = rigidbody.velocity.magnitude.ToString();
	
	}
	
	void OnGUI (){
		GUI.Label( new Rect (10,10,200,20), "Position: " + positionText);
		GUI.Label( new Rect (10,30,200,20), "Speed: " + speedText);		
	}
}
