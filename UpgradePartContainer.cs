/*
 * One row of the upgrade list, showing the part's name and price. OnBuy hands the part to
 * upgradeWindow, which checks cash and saves the purchase. The row then redraws itself.
 */
using UnityEngine;

public class UpgradePartContainer : MonoBehaviour 
{
	public TextMesh partName;
	public TextMesh partPrice;
	public GameObject buyButton;
	public GameObject boughtGameObject;
	
	[HideInInspector]
	public PartUpgradeAsset partUpgradeAsset;
	
	[HideInInspector]
	public UpgradeWindow upgradeWindow;
	
	void Start () 
	{
		UpdateState();
	}
	
	void Update () 
	{
	}
	
	void OnBuy() 
	{
		upgradeWindow.OnBuyPart(partUpgradeAsset);
		UpdateState();
	}
	
	/// <summary>
	/// Swaps the buy button for the bought marker and hides the price once IsPurchased reports
	/// true. It needs partUpgradeAsset, which UpgradeWindow assigns right after Instantiate.
	/// </summary>
	void UpdateState()
	{
		partName.text = partUpgradeAsset.upgradeName.Text;
		partPrice.text = partUpgradeAsset.cost + "$";
		
		if(partUpgradeAsset.IsPurchased())
		{
			buyButton.SetActive(false);
			boughtGameObject.SetActive(true);
			
			partPrice.gameObject.SetActive(false);
		}
		else
		{
			buyButton.SetActive(true);
			boughtGameObject.SetActive(false);
			
			partPrice.gameObject.SetActive(true);
		}
	}
}
