/*
 * OnActivate destroys the old rows and builds one container per upgrade of the selected vehicle,
 * each 5 units below the last. OnBuyPart charges the player and saves the purchase.
 * RefreshVerticalNumbers gives each unpurchased price object a verticalIndex and the back button
 * 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeWindow : GuiWindow
{
	public UpgradePartContainer partContainerPrefab;

	private List<UpgradePartContainer> containers;
	public AudioClip buyClip;
	public AudioClip negativeClip;
	
	public GameObject spot;
	
	public TextMesh hintText;
	
	public GameObject boughtAnim;
	public GameObject noMoneyAnim;
	
	public InteractiveGuiObject backButton;
	
	void Start()
	{
		PrepareElements();
		OnDeactivateFast();
		
		// OnActivate iterates this list, so Start has to run before the window is activated.
		containers = new List<UpgradePartContainer>();
	}
	
	void Update()
	{
		HandleFades();
	}
	
	public void SetHint(string textOfHint)
	{
		hintText.text = textOfHint;
	}
	
	public void OnBuyPart(PartUpgradeAsset boughtPart)
	{
		// Equal cash is enough: 500 cash buys a 500 part and leaves 0.
		if(GameController.playerCash >= boughtPart.cost)
		{
			GameController.SavePartState(boughtPart.partStringId);
			
			GameController.playerCash -= boughtPart.cost;
			GameController.SavePlayerCash();
			
			SoundHandler.PlaySound(buyClip);
			boughtAnim.animation.Play();
			
			RefreshVerticalNumbers();
		}
		else
		{
			SoundHandler.PlaySound(negativeClip);
			noMoneyAnim.animation.Play();
		}
	}
	
	/// <summary>
	/// Walks from the last row upward, numbering unpurchased prices -1, -2 and so on. With three
	/// rows and the middle one bought, the last gets -1 and the first gets -2.
	/// </summary>
	public void RefreshVerticalNumbers()
	{
		int number = -1;
		
		for(int i = containers.Count - 1; i >= 0; i--)
		{
			if(!containers[i].partUpgradeAsset.IsPurchased())
			{
				containers[i].partPrice.GetComponent<InteractiveGuiObject>().verticalIndex = number;
			
				number--;
			}
		}
		
		backButton.verticalIndex = 0;
	}
	
	public override void OnActivate()
	{
		foreach(UpgradePartContainer container in containers)
		{
			Destroy(container.gameObject);
		}
		
		containers.Clear();
		
		UpgradeWindow upgradeWindow = FindObjectOfType<UpgradeWindow>();
		upgradeWindow.SetHint(string.Empty);
		
		int i = 0;
		
		int verticalNumber = 0 ;
		
		foreach(PartUpgradeAsset part in BuyWindow.selectedVehicleContainer.vehicleAsset.upgrades)
		{
			UpgradePartContainer container = Instantiate(partContainerPrefab) as UpgradePartContainer;
			container.transform.position = spot.transform.position + new Vector3(0, -i * 5, 0);
			container.partUpgradeAsset = part;
			container.transform.parent = transform;
			
			container.upgradeWindow = this;
			
			if(!container.partUpgradeAsset.IsPurchased())
			{
				// These ascending numbers are overwritten by the RefreshVerticalNumbers call after
				// the loop.
				container.partPrice.GetComponent<InteractiveGuiObject>().verticalIndex = verticalNumber;
				verticalNumber++;
			}
			
			containers.Add(container);
			
			i++;
		}
		
		RefreshVerticalNumbers();
		
		base.OnActivate();
	}
}
