/*
 * Ties a shop entry to vehicle parts: hovering highlights every scene DamageCarPart whose partId
 * matches the container's upgrade asset and shows its hint, while leaving or clicking hides the
 * highlight. The parent must carry an UpgradePartContainer.
 */
using UnityEngine;

public class InteractiveGuiObjectMessagePart : InteractiveGuiObjectMessage
{
	public override void OnMouseEnter ()
	{
		UpgradePartContainer partContainer = gameObject.transform.parent.GetComponent<UpgradePartContainer>();

		// The whole scene is searched on every hover. The hint is set once per matching part.
		DamageCarPart[] parts = FindObjectsOfType<DamageCarPart>();
		foreach (DamageCarPart part in parts)
		{			
			if (part.partId == partContainer.partUpgradeAsset.partStringId)
			{
				part.ShopForUpgrade();

				UpgradeWindow upgradeWindow = FindObjectOfType<UpgradeWindow>();
				upgradeWindow.SetHint(partContainer.partUpgradeAsset.upgradeHint.Text);
			}
		}
		
		base.OnMouseEnter ();
	}

	public override void OnMouseExit ()
	{
		UpgradePartContainer partContainer = gameObject.transform.parent.GetComponent<UpgradePartContainer>();

		DamageCarPart[] parts = FindObjectsOfType<DamageCarPart>();
		foreach (DamageCarPart part in parts)
		{			
			if (part.partId == partContainer.partUpgradeAsset.partStringId)
			{
				part.HideForUpgrade();
			}
		}		

		base.OnMouseExit ();
	}

	public override void OnMouseClick ()
	{
		UpgradePartContainer partContainer = gameObject.transform.parent.GetComponent<UpgradePartContainer>();

		DamageCarPart[] parts = FindObjectsOfType<DamageCarPart>();
		foreach (DamageCarPart part in parts)
		{			
			if (part.partId == partContainer.partUpgradeAsset.partStringId)
			{
				part.HideForUpgrade();
			}
		}

		base.OnMouseClick ();
	}
}
