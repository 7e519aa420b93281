using UnityEngine;

public class speedometer : MonoBehaviour {
	
	
	string getposition;
	string getspeed;

	// Update is called once per frame
	void Update () {
		
		getposition = rigidbody.position.ToString();
		// Speed is the raw velocity magnitude in world units per second, with no conversion.
		getspeed = rigidbody.velocity.magnitude.ToString();
	
	}
	
	void OnGUI (){
		GUI.Label( new Rect (10,10,200,20), "Position: " + getposition);
		GUI.Label( new Rect (10,30,200,20), "Speed: " + getspeed);		
	}
}
