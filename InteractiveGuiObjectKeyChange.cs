/*
 * A key-binding button: clicking it selects it as the single key being edited and starts a cInput
 * rebind of the first bound function. Its label is refreshed from cInput every frame. The shared
 * static field ensures only one binding is under edit at a time.
 */
using UnityEngine;

public class InteractiveGuiObjectKeyChange : InteractiveGuiObject
{
	public static InteractiveGuiObjectKeyChange currentlyEditedKey;
    public Color underEditColor;

    public string[] bindedFunctions;

    private TextMesh displayText;

    public override void Init()
    {
        base.Init();
        displayText = GetComponentInChildren<TextMesh>();
        // Shows the current binding of the first entry in bindedFunctions. Only that first entry
        // is ever read.
        displayText.text = cInput.GetText(bindedFunctions[0]);
        
    }

	public override void OnMouseClick()
	{
		base.OnMouseClick();
		// Clicking the button that is already being edited deselects it instead of starting
		// another rebind.
		if(currentlyEditedKey == null || currentlyEditedKey != this) {
			currentlyEditedKey = this;
			cInput.ChangeKey(bindedFunctions[0], 1, false, false, true, true, true);
		}
		else {
			currentlyEditedKey = null;
		}
	}

    public void Update()
    {
    }

    public void LateUpdate()
    {
        displayText.text = cInput.GetText(bindedFunctions[0]);
        
        if (currentlyEditedKey == this)
        {
            sprite.color = underEditColor;
        }

        // Any left mouse press clears the edit selection and resets the tint to white.
        if (Input.GetMouseButtonDown(0))
        {
            currentlyEditedKey = null;
            sprite.color = new Color(1, 1, 1);
        }
    }
}
