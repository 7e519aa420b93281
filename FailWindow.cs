using UnityEngine;

public class FailWindow : GuiWindow {
	
	// Use this for initialization
	void Start () {
		PrepareElements();
	}
	
	// Update is called once per frame
	void Update () {
		HandleFades();
	}
	
	public override void OnActivate() {
		base.OnActivate();
	}
	
	/// <summary>
	/// Reloads whichever scene is currently loaded.
	/// </summary>
	void OnRestart() {
		GameController.LoadScene(Application.loadedLevelName);
	}
	
	void OnExit() {
		// Returns to the freeplay list in freeplay, otherwise to the map.
		if (!GameController.isFreeplay) {
			GameController.LoadScene("map");
		} else {
			GameController.LoadScene("freeplay");
		}
	}
	
}
