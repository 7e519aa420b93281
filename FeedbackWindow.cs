using UnityEngine;

public class FeedbackWindow : GuiWindow {
	public GuiWindow feedbackTarget;
	public string feedbackMessage;
	// Use this for initialization
	void Start () {
		PrepareElements();
	}
	
	// Update is called once per frame
	void Update () {
		HandleFades();
	}
	
	/// <summary>
	/// Forwards the configured message to the target window, then closes immediately.
	/// </summary>
	void OnYes() {
		feedbackTarget.SendMessage(feedbackMessage);
		OnDeactivateFast();
	}
	
	void OnNo() {
		OnDeactivateFast();
	}
}
