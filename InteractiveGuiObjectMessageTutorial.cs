/*
 * After the usual message send, also messages an object found by name, then advances the chained
 * tutorial one step.
 */
using UnityEngine;

public class InteractiveGuiObjectMessageTutorial : InteractiveGuiObjectMessage
{
    public ChainTutorial chainTutorial;
    public string dynamicTargetName = string.Empty;

	public override void OnMouseClick()
	{
		base.OnMouseClick();
        if (dynamicTargetName != string.Empty)
        {
            // GameObject.Find looks up the object at click time by name, with no null check.
            GameObject.Find(dynamicTargetName).SendMessage(message);
        }
        chainTutorial.OnNextStep();
	}
}
