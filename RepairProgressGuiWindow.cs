/*
 * GuiWindow that sets progressBar's X scale to one minus the share of startDurability left,
 * floored at zero.
 */
using UnityEngine;

public class RepairProgressGuiWindow : GuiWindow
{
	public GameObject progressBar;
	
	[HideInInspector]
	public DamageCarPart part;
	
	void Start()
	{
		PrepareElements();
	}
	
	void Update()
	{
		HandleFades();
	
		if(part != null)
		{
			progressBar.transform.localScale = new Vector3(Mathf.Max(0, 1f - part.durability / part.startDurability), 1, 1);
		}
	}
}
