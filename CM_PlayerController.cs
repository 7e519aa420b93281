/*
 * Switches the player between walking in first person and driving a vehicle, and freezes the
 * first-person controller while paused or not playing. The static currentCar records which car the
 * player is in, null when on foot. Update sets and clears it through the Interact button, and
 * LateUpdate shows or hides the walking character to match. While driving, the character is kept
 * at the car's exit spot so it moves with the vehicle.
 */
using UnityEngine;

public class CM_PlayerController : MonoBehaviour {
    /// <summary>
    /// BuildPart compares this with its crane to tell whether the player is driving it; Start
    /// resets it to null.
    /// </summary>
    public static CarPhysics currentCar = null;

    public vp_FPController fpsPlayer;
    vp_FPCamera fpCamera;
    vp_FPInput fpInput;
    GameObject fpWeaponCamera;

    /// <summary>
    /// Last pause state applied to the controller, so freezing and unfreezing run once per change
    /// of GameController.isPaused.
    /// </summary>
    bool isPaused;

    void Start() {
        currentCar = null;
        if(fpsPlayer == null) {
            fpsPlayer = FindObjectOfType(typeof(vp_FPController)) as vp_FPController;
        }
        fpInput = FindObjectOfType(typeof(vp_FPInput)) as vp_FPInput;
        fpCamera = FindObjectOfType(typeof(vp_FPCamera)) as vp_FPCamera;
        fpWeaponCamera = GameObject.Find("WeaponCamera");
    }

    void LateUpdate() {
        // During a cutscene the walker is hidden and nothing else runs this frame.
        if(CutsceneManager.cutsceneInProgress) {
            fpsPlayer.gameObject.SetActive(false);
            return;
        }
        // SetActive is called only when the walker's visibility must change.
        if(currentCar == null && !fpsPlayer.gameObject.activeSelf) {
            fpsPlayer.gameObject.SetActive(true);
        }
        if(currentCar != null && fpsPlayer.gameObject.activeSelf) {
            fpsPlayer.gameObject.SetActive(false);
        }
    }

    void Update() {
        if(CutsceneManager.cutsceneInProgress) {
            fpsPlayer.gameObject.SetActive(false);
            return;
        }
        if(GameController.state == GameController.States.Playing && !GameController.isPaused) {
            if(!CustomFpsController.isHoldingSomething && currentCar == null && cInput.GetButtonUp("Interact") && !GameController.isPaused && GameController.state == GameController.States.Playing) {
                Screen.lockCursor = true;

                RaycastHit hit;
                // Cast up to 5 units forward from 2 units above the player; the hit collider must
                // be one of a car's start-position colliders to enter that car.
                Ray ray = new Ray(fpsPlayer.gameObject.transform.position + new Vector3(0, 2, 0), fpsPlayer.gameObject.transform.forward);
                if(Physics.Raycast(ray, out hit, 5)) {
                    CarPhysics[] allCars = FindObjectsOfType(typeof(CarPhysics)) as CarPhysics[];
                    foreach(CarPhysics carPhysics in allCars) {
                        foreach(CarPhysics.StartPosition startPosition in carPhysics.startPositions) {
                            // Entries missing a transform or collider are skipped rather than
                            // compared.
                            if(startPosition == null) continue;
                            if(startPosition.transform == null) continue;
                            if(startPosition.transform.collider == null) continue;
                            if(startPosition.transform.collider == hit.collider) {
                                currentCar = carPhysics;
                                currentCar.isPlayerControlled = true;
                                currentCar.ActivateCamera();
                                CustomFpsController.RemoveFromHand();
                            }
                        }
                    }
                }
            } else if(currentCar != null) {
                if(cInput.GetButtonUp("Interact")) {
                    // Leave only if the line from the middle spot toward exitSpot is free for 2.2
                    // units, else toward exitSpot2; if both are blocked the player stays in the
                    // car.
                    Ray ray = new Ray(currentCar.middleSpot.transform.position, (currentCar.exitSpot.transform.position - currentCar.middleSpot.transform.position).normalized);
                    RaycastHit hit;
                    if(!Physics.Raycast(ray, out hit, 2.2f)) {
                        fpsPlayer.gameObject.transform.position = currentCar.exitSpot.transform.position;
                        currentCar.isPlayerControlled = false;
                        currentCar.DisableCamera();
                        currentCar.ExitSound();
                        currentCar = null;
                    }
                    else {
                        Ray ray1 = new Ray(currentCar.middleSpot.transform.position, (currentCar.exitSpot2.transform.position - currentCar.middleSpot.transform.position).normalized);
                        if(!Physics.Raycast(ray1, out hit, 2.2f)) {
                            fpsPlayer.gameObject.transform.position = currentCar.exitSpot2.transform.position;
                            currentCar.DisableCamera();
                            currentCar.ExitSound();
                            currentCar.isPlayerControlled = false;
                            currentCar = null;
                        }
                    }
                }
            }
        }

        // These steps only run while the walker is active, so pausing while driving changes
        // nothing here.
        if(!isPaused && fpsPlayer.gameObject.activeSelf && GameController.isPaused == true) {
            isPaused = true;
            fpsPlayer.SetState("Freeze", true, false, false);
            if(fpCamera != null) {
                fpCamera.SetState("Freeze", true, false, false);
            }
            if(fpInput != null) {
                fpInput.enabled = false;
            }
            fpWeaponCamera.GetComponent<Camera>().enabled = false;
            fpsPlayer.GetComponent<vp_SimpleCrosshair>().enabled = false;
        }
        if(isPaused && fpsPlayer.gameObject.activeSelf && GameController.isPaused == false) {
            isPaused = false;
            fpsPlayer.SetState("Freeze", false, false, false);
            if(fpCamera != null) {
                fpCamera.SetState("Freeze", false, false, false);
            }
            if(fpInput != null) {
                fpInput.enabled = true;
            }
            fpWeaponCamera.GetComponent<Camera>().enabled = true;
            fpsPlayer.GetComponent<vp_SimpleCrosshair>().enabled = true;
        }
        // Outside the Playing state the controller is frozen again each frame, whatever the pause
        // flag says.
        if(GameController.state != GameController.States.Playing) {
            fpsPlayer.SetState("Freeze", true, false, false);
            if(fpCamera != null) {
                fpCamera.SetState("Freeze", true, false, false);
            }
            if(fpInput != null) {
                fpInput.enabled = false;
            }
            fpWeaponCamera.GetComponent<Camera>().enabled = false;
            fpsPlayer.GetComponent<vp_SimpleCrosshair>().enabled = false;
        }
        if(currentCar != null) {
            // The hidden walker stays at the exit spot, so leaving puts it next to the car.
            fpsPlayer.gameObject.transform.position = currentCar.exitSpot.transform.position;
        }
    }
}
