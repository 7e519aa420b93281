/// <summary>
/// The mouse button a camera control waits for; NO_BUTTON means it always runs.
/// </summary>
public enum MOUSE_BUTTON {
	NO_BUTTON,
	MOUSE_LEFT,
	MOUSE_RIGHT,
	MOUSE_CENTER
}
