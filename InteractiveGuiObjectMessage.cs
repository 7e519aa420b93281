/*
 * On click, sends the named message to target, with the parameter string when one is set.
 */
using UnityEngine;

public class InteractiveGuiObjectMessage : InteractiveGuiObject
{
    public string message;
    public GameObject target;
    public string parameter = string.Empty;


	public override void OnMouseClick()
	{
		base.OnMouseClick();
		if(target != null) {
			// An empty parameter selects the no-argument SendMessage overload.
			if(parameter != string.Empty) {
				target.SendMessage(message, parameter);
			}
			else {
				target.SendMessage(message);	
			}
			
		}
	}
}
