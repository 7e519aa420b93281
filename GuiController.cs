/*
 * Drives the in-game overlay: notices, tutorial and dialog text, the repair bar, destruction
 * combos, pause, options, mission result screens, the blur camera and the on-screen control
 * layout. Many members are static and reach the single controller through FindObjectOfType or
 * through guiInstance and thisGui, both set in Awake, so other scripts can call them without
 * holding a reference. Windows are opened and closed by sending OnActivate, OnDeactivate or
 * OnDeactivateFast to GuiWindow-style components. Each frame, Update reads shared game state
 * (pause, mission state, cutscenes, the player's car) and switches containers, the blur camera and
 * the keyboard layout to match.
 */
using UnityEngine;

public class GuiController : MonoBehaviour {
	public GameObject optionsGuiPrefab;
	/// <summary>
	/// The options window created in Awake from optionsGuiPrefab. The pause-menu hide methods also
	/// check it and close it.
	/// </summary>
	GameObject optionsGui;
	public GameObject comboContainer;
	public TextMesh comboCounter;
	public GameObject bonusContainer;
	public TextMesh bonusCounter;
	
	public GameObject noticeContainer;
	public GameObject noticeRedContainer;
	
	//difrent grops of gui
	public GameObject gameGuiContainer;
	public GameObject failedContainer;
	public GameObject custceneGuiContainer;
	public GameObject missionDoneContainer;
	public GameObject missionTutorialContainer;
	public TextMesh missionTutorialText;
	public GameObject pauseContainer;
	
	public GameObject blurCamera;
	
	//repair progress bar
	public RepairProgressGuiWindow repairProgressBarWindow; 
	
	public TextMesh dialogTextMesh;
	
	public AudioClip missionSuccessSound;
	public AudioClip missionFailedSound;
	
	public GameObject walkingKeyboardLayout;
	GameObject currentKeyboardLayout;
	public GameObject keyboardLayoutSpot;
	
	
	public SoLocalizationText playerHint;
	
	public SoLocalizationText repairDoneText;
	
	/// <summary>
	/// Set in Awake. DisplayRedNotice and HideRedNotice read it instead of searching the scene, so
	/// Awake must have run before they are called.
	/// </summary>
	static GuiController guiInstance;

	/// <summary>
	/// Time after which Update hides the repair bar. Each ShowRepairBar call moves it two seconds
	/// ahead.
	/// </summary>
	float nextHideRepairBarTime=0;
	
	public SoLocalizationText cantResetInOperationMode;
	
	
	
	
	public static SoLocalizationText GetRepairDoneText() {
		var cont=GameObject.FindObjectOfType(typeof(GuiController)) as GuiController;
		return cont.repairDoneText;
	}
	public static void DisplayNotice(string noticeString) {
		// Notices are suppressed in the menu, credits and shop scenes. Rewind, Stop and then Play
		// restart the notice animation from its first frame even if an earlier notice is still
		// playing, so the new text replaces the old one at once.
		if(Application.loadedLevelName=="menu" || 
			Application.loadedLevelName=="credits"  || 
				Application.loadedLevelName=="shop") return;
		
		var cont=GameObject.FindObjectOfType(typeof(GuiController)) as GuiController;
		cont.noticeContainer.animation.Rewind();
		cont.noticeContainer.animation.Stop();
		cont.noticeContainer.animation.Play();
		cont.noticeContainer.GetComponent<TextMesh>().text=noticeString;
	}
	public static void DisplayRedNotice(string noticeString) {
		if(Application.loadedLevelName=="menu" || 
			Application.loadedLevelName=="credits"  || 
				Application.loadedLevelName=="shop") return;
		
		guiInstance.noticeRedContainer.animation.Play();
		guiInstance.noticeRedContainer.GetComponent<TextMesh>().text=noticeString;
	}
	public static void HideRedNotice() {
		if(Application.loadedLevelName=="menu" || 
			Application.loadedLevelName=="credits"  || 
				Application.loadedLevelName=="shop") return;
		
		// The notice is hidden by collapsing its scale to zero, not by deactivating the object.
		// DisplayRedNotice sets no scale itself.
		guiInstance.noticeRedContainer.transform.localScale=new Vector3(0,0,0);
	}
	public static void ShowRepairBar(DamageCarPart part) {
	 	var cont=GameObject.FindObjectOfType(typeof(GuiController)) as GuiController;
		cont.repairProgressBarWindow.OnActivate();
		// Each call extends how long the bar stays up. For example, calls at t=10 and t=11 keep
		// the bar open until the first frame after t=13.
		cont.nextHideRepairBarTime=Time.time+2.0f;
		cont.repairProgressBarWindow.part=part;
	}
	public void OnResetVehicles() {
		var list=GameObject.FindObjectsOfType(typeof(CarPhysics));
		// Every car in moving mode goes back to its start position. Each car not in that mode
		// triggers the notice instead, so several such cars replay it with the same text.
		foreach(CarPhysics cP in list) {
			if(cP.isMovingMode) cP.LoadStartPositions();
			else {
				DisplayNotice(cantResetInOperationMode.Text);
			}
		}
	}
	public void OnRestart() {
		SoundHandler.FadeOutMusic();
		GameController.LoadScene(Application.loadedLevelName);
	}
	public void OnExit() {
		SoundHandler.FadeOutMusic();
		// Freeplay sessions return to the freeplay scene, and missions return to the map.
		if(GameController.isFreeplay) {
			GameController.LoadScene("freeplay");
		}
		else {
			GameController.LoadScene("map");
		}
	}
	

	// Use this for initialization
	void Awake () {
		// Builds the options window under the game GUI at y=1000, the off-screen position
		// GuiWindow uses for hidden windows, and fills both static instance references.
		guiInstance=GameObject.FindObjectOfType(typeof(GuiController)) as GuiController;
		
		var itemsGuiObjectList=GameObject.FindObjectsOfType(typeof(InteractiveGuiObject));
		optionsGui=Instantiate(optionsGuiPrefab,transform.position,transform.rotation) as GameObject;
		optionsGui.transform.parent=gameGuiContainer.transform;
		optionsGui.transform.localPosition=new Vector3(0,1000,-55);
		thisGui=GameObject.FindObjectOfType(typeof(GuiController)) as GuiController;
		
		// Every interactive object present at this moment gets the options window as its blocking
		// window, so InteractiveCamera drops it from keyboard navigation while options are open.
		// Objects created later are not covered.
		foreach(InteractiveGuiObject igo in itemsGuiObjectList) {
			igo.blockWindow=optionsGui.GetComponent<GuiWindow>();
		}
	}
	
	void Start() {
		// The result, pause and repair windows all start hidden, without a fade.
		missionDoneContainer.SendMessage("OnDeactivateFast");
		pauseContainer.SendMessage("OnDeactivateFast");
		failedContainer.SendMessage("OnDeactivateFast");
		repairProgressBarWindow.SendMessage("OnDeactivateFast");
		
		blurCamera.SetActive(false);
	}
	void OnShowOptions() {
		optionsGui.SendMessage("OnActivate");
	}
	// Update is called once per frame
	void LateUpdate () {
	}
	
	public static void TutorialTriggered(SoLocalizationText localizedText) {
		Debug.Log("on tutututut");
		var cont=GameObject.FindObjectOfType(typeof(GuiController)) as GuiController;
		cont.missionTutorialContainer.animation.Rewind();
		cont.missionTutorialContainer.animation.Play();
		cont.missionTutorialText.text=localizedText.Text;
	}
	
	public static GuiController thisGui;
	Vector3 lastMousePos;
	
	public static void RaportDestruction() {
		int destructionBonusBase=1;
		// Without a current mission the base is 1. A mission base of 0 turns the bonus off
		// entirely.
		if(GameController.currentMission!=null) destructionBonusBase=GameController.currentMission.destructionBonusBaseValue;
		if(destructionBonusBase==0) return;
		
		if(Time.timeSinceLevelLoad<4) return;//allow initialisation
		// A destruction within two seconds of the previous one extends the chain; otherwise the
		// chain restarts at one. The chain length picks the multiplier: 1 to 9 pays the base, 10
		// to 19 pays twice the base, 20 to 59 three times, and 60 or more four times. For example,
		// with base 5 the 15th hit adds 10 to bonusCash.
		if(thisGui.comboTime>Time.time) thisGui.numberOfCombos+=1;
		else thisGui.numberOfCombos=1;
		
		//standard
		if(thisGui.numberOfCombos<10) GameController.bonusCash+=destructionBonusBase;
		//combo
		else if(thisGui.numberOfCombos<20) GameController.bonusCash+=destructionBonusBase*2;
		else if(thisGui.numberOfCombos<60) GameController.bonusCash+=destructionBonusBase*3;
		else GameController.bonusCash+=destructionBonusBase*4;
		
		thisGui.comboTime=Time.time+2;
		
		if(thisGui.numberOfCombos>2) {
			// The counter shows half the chain length using integer division, so a chain of 15
			// shows 7x. Nothing is shown for chains of one or two.
			thisGui.comboCounter.text=(thisGui.numberOfCombos/2)+"x";
			thisGui.comboContainer.animation.Rewind();
			thisGui.comboContainer.animation.Play();
			
			thisGui.bonusCounter.text="$"+GameController.bonusCash;
			thisGui.bonusContainer.animation.Rewind();
			thisGui.bonusContainer.animation.Play();
		}
	

	}
	float comboTime=0;
	int numberOfCombos=0;
	

	bool wasInVehicle=false;
	
	bool controlsOnScreen=false;
	public AnimationClip slideIn;
	public AnimationClip slideOut;
	
	
	/// <summary>
	/// Slides the control layout in or out by playing the named clip on keyboardLayoutSpot, and
	/// flips controlsOnScreen to match.
	/// </summary>
	void ToggleControls() {
		if(controlsOnScreen) {
			// deactivate
			controlsOnScreen=false;
			keyboardLayoutSpot.animation.Play(slideOut.name);

		}
		else {
			//activate
			// move dashboard gui in
			keyboardLayoutSpot.animation.Play(slideIn.name);
			controlsOnScreen=true;
		}
	}
	
	Vector3 speedV;
	public static Vector3 cameraGuiOffset;
	bool wasLocked=true;
	
	// Update is called once per frame
	void Update () {
		
		//hide repair bar
		if(nextHideRepairBarTime<Time.time) {
			// This runs every frame once the time has passed. GuiWindow.OnDeactivate returns at
			// once when the window is already closed, so the repeat calls do nothing.
			repairProgressBarWindow.OnDeactivate();
		}
		
		// The blur turns on for pause or success. Once on, it stays on while paused, on success or
		// on game over, and turns off otherwise. Game over itself turns the blur on only through
		// LateFail.
		if(!blurCamera.activeSelf) {
			if(GameController.isPaused || GameController.state==GameController.States.Success) {
				blurCamera.SetActive(true);
			}
		}
		if(blurCamera.activeSelf) {
			if(!GameController.isPaused && !(GameController.state==GameController.States.Success || GameController.state==GameController.States.GameOver)) {
				blurCamera.SetActive(false);
			}
		}
		// During a cutscene only the cutscene overlay is shown, and the controls toggle key is
		// ignored.
		if(CutsceneManager.cutsceneInProgress) {
			gameGuiContainer.SetActive(false);
			custceneGuiContainer.SetActive(true);
		}
		else {
			if(cInput.GetButtonUp("FunctionH") && !GameController.isPaused) {ToggleControls();}
			gameGuiContainer.SetActive(true);
			custceneGuiContainer.SetActive(false);
			
			// wasInVehicle detects the change between having no car and having one. On entering a
			// car, that car's layout prefab is placed at keyboardLayoutSpot and the walking layout
			// is hidden. On leaving, that layout is destroyed and the walking layout is shown
			// again. Switching directly from one car to another is not detected as a change.
			if(CM_PlayerController.currentCar==null) {
				if(wasInVehicle) {
					walkingKeyboardLayout.SetActive(true);
					wasInVehicle=false;
					
					if(currentKeyboardLayout!=null) Destroy(currentKeyboardLayout.gameObject);
				}
			}
			else if(!wasInVehicle) {
				currentKeyboardLayout=Instantiate(CM_PlayerController.currentCar.keyboardLayoutPrefab,keyboardLayoutSpot.transform.position,keyboardLayoutSpot.transform.rotation) as GameObject;
				currentKeyboardLayout.transform.parent=keyboardLayoutSpot.transform;
				currentKeyboardLayout.transform.localPosition=new Vector3(0,0,0);
				wasInVehicle=true;
				
				walkingKeyboardLayout.SetActive(false);
			}
		}
	}
	
	
	public static void OnDialog(string text) {
		var cont=GameObject.FindObjectOfType(typeof(GuiController)) as GuiController;
		
		cont.dialogTextMesh.text=text;
	}
	
	public void LevelFinished() {
		// The result window and its sound appear one second after this call; Invoke finds
		// LateFinished by its method name.
		Invoke("LateFinished",1);
	}
	public void LateFinished() {
		missionDoneContainer.SendMessage("OnActivate");
		SoundHandler.PlaySound(missionSuccessSound);
	}
	
	public void LevelFailed() {
		Debug.Log("Gui failed");
		// Music fades at once. The failure window, sound and blur follow one second later in
		// LateFail.
		SoundHandler.FadeOutMusic();
		Invoke("LateFail",1);
	}
	
	public void LateFail() {
		failedContainer.SendMessage("OnActivate");
		SoundHandler.PlaySound(missionFailedSound);
		blurCamera.SetActive(true);
	}
	
	public static void ShowPauseMenu() {
		var cont=GameObject.FindObjectOfType(typeof(GuiController)) as GuiController; 
		// Setting isPaused also makes Update switch the blur camera on in the next frame.
		GameController.isPaused=true;
		cont.pauseContainer.SendMessage("OnActivate");
	}
	

	public void HidePauseMenu() {
		var cont=GameObject.FindObjectOfType(typeof(GuiController)) as GuiController; 
		// An open options window is closed first, without a fade, so it does not stay on screen
		// after the pause menu fades out.
		if(cont.optionsGui!=null && cont.optionsGui.GetComponent<OptionsWindow>().activated) {
			cont.optionsGui.GetComponent<OptionsWindow>().OnDeactivateFast();
		}
		cont.pauseContainer.SendMessage("OnDeactivate");
		GameController.isPaused=false;
	}
	public static void HidePauseMenuStatic() {
		var cont=GameObject.FindObjectOfType(typeof(GuiController)) as GuiController;
	 	// Same steps as HidePauseMenu, but callable without an instance.
	 	if(cont.optionsGui!=null && cont.optionsGui.GetComponent<OptionsWindow>().activated) {
			cont.optionsGui.GetComponent<OptionsWindow>().OnDeactivateFast();
		}
		cont.pauseContainer.SendMessage("OnDeactivate");
		GameController.isPaused=false;
	}
}
