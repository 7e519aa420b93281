/*
 * Drives the vehicle shop screen. Start keeps only vehicles whose required contract is done or
 * that need none. UpdateState shows the selected vehicle's texts and caches whether it is owned,
 * and Update glides the camera to it and swaps the buy and upgrade buttons to match. OnNext and
 * OnPrev cycle the selection, OnBuy spends cash and saves ownership, and OnUpgrade hands over to
 * the upgrade window.
 */
using UnityEngine;
using System.Collections.Generic;



public class BuyWindow : GuiWindow {
    public static VehicleContainer selectedVehicleContainer = null;
    public GuiWindow upgradeWindow;
    public Camera interactiveCamera;
    public VehicleContainer[] allContainers;
    List<VehicleContainer> vehicleContainers;
    /// <summary>
    /// Static, so the index is shared across instances; it indexes vehicleContainers, not
    /// allContainers.
    /// </summary>
    public static int selectedId = 0;

    public GameObject buyButton;
    public GameObject upgradeButton;

    public GameObject boughtAnim;
    public GameObject noMoneyAnim;

    public GameObject next;
    public GameObject prev;
    public AudioClip buyClip;
    public AudioClip negativeClip;

    bool isBought = false;
    private Vector3 velocity;

    void Start() {
        vehicleContainers = new List<VehicleContainer>();
        PrepareElements();

        foreach(VehicleContainer vehicleContainer in allContainers) {
            // Locked vehicles are marked unavailable and left out of the list, so navigation
            // covers only unlocked ones.
            if(vehicleContainer.vehicleAsset.neededContractAsset != null && !vehicleContainer.vehicleAsset.neededContractAsset.IsDone()) {
                vehicleContainer.Unavailable();
            }
            else {
                vehicleContainers.Add(vehicleContainer);
            }
        }

        // With a single vehicle there is nothing to cycle, so both arrows are hidden.
        if(vehicleContainers.Count == 1) {
            next.SetActive(false);
            prev.SetActive(false);
        }
        UpdateState();
    }

    void Update() {
        HandleFades();

        if(selectedVehicleContainer != null) {
            // The camera moves toward the selected vehicle's camera point over roughly half a
            // second; velocity carries the damping state between frames.
            interactiveCamera.transform.position = Vector3.SmoothDamp(interactiveCamera.transform.position, selectedVehicleContainer.cameraPosition.transform.position, ref velocity, 0.5f);
        }

        if(isBought) {
            buyButton.SetActive(false);
            upgradeButton.SetActive(true);
        }
        else {
            buyButton.SetActive(true);
            upgradeButton.SetActive(false);
        }
    }

    void OnNext() {
        selectedId++;
        // Wraps around: with 3 vehicles, Next from index 2 gives 0 and Prev from 0 gives 2.
        if(selectedId >= vehicleContainers.Count) {
            selectedId = 0;
        }
        UpdateState();
    }

    void OnPrev() {
        selectedId--;
        if(selectedId < 0) {
            selectedId = vehicleContainers.Count - 1;
        }
        UpdateState();
    }

    void UpdateState() {
        selectedVehicleContainer = vehicleContainers[selectedId];
        foreach(VehicleContainer vehicleContainer in vehicleContainers) {
            if(selectedVehicleContainer != vehicleContainer) {
                vehicleContainer.soldTextMesh.gameObject.SetActive(false);
                vehicleContainer.priceTextMesh.gameObject.SetActive(false);
                vehicleContainer.vehicleNameTextMesh.gameObject.SetActive(false);
            }
            else {
                vehicleContainer.soldTextMesh.gameObject.SetActive(true);
                vehicleContainer.priceTextMesh.gameObject.SetActive(true);
                vehicleContainer.vehicleNameTextMesh.gameObject.SetActive(true);
            }
            // The sold label is shown only for the selected vehicle and only if it is already
            // purchased.
            if(!vehicleContainer.vehicleAsset.IsPurchased()) {
                vehicleContainer.soldTextMesh.gameObject.SetActive(false);
            }
        }
        isBought = selectedVehicleContainer.vehicleAsset.IsPurchased();
    }

    void OnBuy() {
        // Cash equal to the price is enough. After saving, UpdateState re-reads the purchase state
        // so the next Update swaps Buy for Upgrade.
        if(GameController.playerCash >= selectedVehicleContainer.vehicleAsset.price) {
            GameController.playerCash -= selectedVehicleContainer.vehicleAsset.price;
            GameController.SavePlayerCash();
            GameController.SaveVehicleState(selectedVehicleContainer.vehicleAsset.vehicleId);
            UpdateState();
            boughtAnim.animation.Play();
            SoundHandler.PlaySound(buyClip);
        }
        else {
            noMoneyAnim.animation.Play();
            SoundHandler.PlaySound(negativeClip);
        }
    }

    void OnUpgrade() {
        // The upgrade window gets this window as its back target before it opens and this one
        // closes.
        upgradeWindow.backWindow = this;
        upgradeWindow.OnActivate();
        OnDeactivateFast();

    }

    void OnExit() {
        GameController.LoadScene("map");
    }
}
