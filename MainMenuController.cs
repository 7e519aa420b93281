using UnityEngine;

public class MainMenuController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Screen.lockCursor = false;
		if(!Screen.fullScreen)
			Screen.SetResolution(Screen.width, Screen.height, Screen.fullScreen);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Sent as a message by a menu button.
	/// </summary>
	void OnQuit(){
		Application.Quit();
	}
}
