/*
 * A map marker that, on its first Update, picks the first available contract set at its location
 * and hides its marker when there is none. Clicking passes that contract to the mission details
 * window.
 */
using UnityEngine;

public class LocationMarker : InteractiveGuiObject
{
    public LocationAsset location;
    public GameObject marker;
    [HideInInspector]
    public ContractAsset contract;

    private bool wasPrepared = false;

	// Update is called once per frame
	void Update ()
    {
        // The contract lookup runs only once, so availability changes afterwards are not picked
        // up.
        if (!wasPrepared)
        {
            wasPrepared = true;
            contract = GetAvailableContract();
        }

        // With no contract the marker is hidden, and nothing here shows it again.
        if (contract == null)
        {
            marker.SetActive(false);
        }
	}

    public override void OnMouseClick()
    {
        base.OnMouseClick();

        if (contract != null)
        {
            MissionDetailsWindow.SetSelectedContract(contract);
        }
    }

    private ContractAsset GetAvailableContract()
    {
        var contracts = GameController.GetAllContractsList();
        for (int i=0; i< contracts.Length; i++)
        {
            // Contracts are scanned in list order, so the first available match wins.
            if (contracts[i].location == location && contracts[i].IsAvailable())
            {
                return contracts[i];
            }
        }
        return null;
    }
}
