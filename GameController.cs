/*
 * Keeps game-wide state for a Unity game: per-profile progress in PlayerPrefs, the current mission
 * and cash, win or lose state, pausing, a fading scene-loading screen, a small text console and
 * default key bindings. Most data sits in static fields and static methods that other code calls
 * without a reference. Methods that need inspector data search the scene for a GameController on
 * each call, while scene loading goes through the one instance kept alive by Start. Profile keys
 * are built from selectedProfileId, so it must be set before any per-profile Get or Save call.
 * Update runs the loading fade: ChangeScene starts a fade-in, Update loads the level once the
 * timer reaches loadingTime, then fades the overlay out again.
 */
using UnityEngine;
using System;
using System.Text;

public class GameController :MonoBehaviour {
	public enum States{
		Playing,
		GameOver,
		Success
	}
	//Global variables
	public bool debugMode = true;
	/// <summary>
	/// Copied into globalIsDemoVersion in Start so static code can read it.
	/// </summary>
	public bool isDemoVersion;//demo switch
	public static bool globalIsDemoVersion;
	public bool turnOffSounds;
	public float loadingTime = 0.4f;
	public AudioClip globalFixSound;
	public Material partViewMaterial;
	public Material partViewShopMaterial;
	/// <summary>
	/// The default of 2 matches the fallback Start uses when "DrawDistance" was never saved.
	/// </summary>
	public static int drawDistance = 2;
	public static float timeSlowDown;
	public static bool isPaused;
	public static int currentMapIndex;
	/// <summary>
	/// Cash a profile gets when Load finds no saved cash.
	/// </summary>
	public static int startCash = 4500;
	
	//Profile Id
	public GameObject loadingGraphics;
	public GUITexture loadingGraphicsTexture;
	public GUIText loadingText;
	public Vector3 loadingPosition;
	public Sprite[] avatarSprites;
	public static int selectedProfileId;
	public static int selectedAvatarId;
	public static string selectedProfileName = string.Empty;
	/// <summary>
	/// When null, LevelFinished skips both the payout and the contract progress save.
	/// </summary>
	public static ContractAsset currentMission;
	public static bool isFreeplay;
	/// <summary>
	/// The first GameController to run Start; LoadScene uses it, and later copies destroy
	/// themselves.
	/// </summary>
	private static GameController instance;
	public static int playerCash;
	/// <summary>
	/// Counts up from 0 to loadingTime during fade-in and down from loadingTime to 0 during
	/// fade-out, in real seconds.
	/// </summary>
	private float loadingTimer = 0.4f;
	/// <summary>
	/// 0 is idle, 1 is fading in before a load, 2 is fading out after one; starting at 2 makes the
	/// first scene open with a fade-out.
	/// </summary>
	private float loadingState = 2f;
	/// <summary>
	/// True on the first frame and after each LoadLevel; the next Update then resets play state and
	/// the frame clock.
	/// </summary>
	private bool fakeStart = true;
	private string loadingLevelName = string.Empty;
	private bool consoleOn;
	private string loadingSceneName;//scene to load

	public static GameController.States state;
	public VehicleAsset[] allVehicles;
	public ContractAsset[] allContracts;
	public LocationAsset[] allLocations;
	/// <summary>
	/// Real seconds between Updates, taken from realtimeSinceStartup, so fades do not depend on
	/// Time.timeScale.
	/// </summary>
	private float customDelta;
	private float customLastFrameTime;
	/// <summary>
	/// Added to and subtracted from the mission payment in LevelFinished; Start clears both.
	/// </summary>
	public static int bonusCash;
	public static int minusCash;

//GETTERS	
	//is in debug mode
	public static bool IsInDebugMode()
	{
		// Each call searches the scene for a GameController instead of using the stored instance.
		return FindObjectOfType<GameController>().debugMode;
	}

	//global fix sound
	public static AudioClip GetGlobalFixSound(){
		return FindObjectOfType<GameController>().globalFixSound;
	}

	//customized material
	public static Material GetViewMaterial(){
		return FindObjectOfType<GameController>().partViewMaterial;
	}
	public static Material GetViewShopMaterial(){
		return FindObjectOfType<GameController>().partViewShopMaterial;
	}

	//Profile Key
	public static string GetProfileNameKey(int profileId){
		return "ProfileName"+profileId;
	}

	//contract date key
	public static string GetContractDateKey(int profileId, int contractId){
		return "ProfileContractDate" + profileId + "_" + contractId;
	}
	public static string GetProfileAvatarKey(int profileId){
		return "ProfileAvatar"+profileId;
	}

	//tutorial key
	public static string GetTutorialKey(int profileId, int tid){
		return "tutorial_"+profileId+"_"+tid;
	}
	//Contract Key
	public static string GetContractKey(int profileId, int contractId){
		// Profile 2, contract 15 gives "ProfileContract2_15"; the underscore keeps profile 1
		// contract 23 apart from profile 12 contract 3.
		return "ProfileContract"+profileId+"_" +contractId;
	}
	//Vehicle Key
	public static string GetVehicleKey(int profileId, int vehicleId){
		return "ProfileVehicle"+profileId+"_" +vehicleId;
	}
	//Part Key
	public static string GetPartKey(int profileId, string partId){
		return "ProfilePart"+profileId+"_" +partId;
	}
	//cash
	public static string GetPlayerCashKey(int profileId){
		return "ProfileCash"+profileId;
	}
	//Map position
	public static string GetPlayerMapPositionXKey(int profileId) {
		return "ProfilePositionX"+profileId;
	}
	public static string GetPlayerMapPositionZKey(int profileId) {
		return "ProfilePositionZ"+profileId;
	}
	public static Vector3 GetPlayerMapPosition() {
		// Missing keys read as 0, so a new profile starts at the origin; height is always 0.
		return new Vector3(PlayerPrefs.GetFloat(GetPlayerMapPositionXKey(selectedProfileId),0f),0f,PlayerPrefs.GetFloat(GetPlayerMapPositionZKey(selectedProfileId),0f));
	}
	public static void SavePlayerMapPosition(Vector3 newPos) {
		// Only x and z are stored; the height of newPos is dropped.
		PlayerPrefs.SetFloat(GetPlayerMapPositionXKey(selectedProfileId),newPos.x);
		PlayerPrefs.SetFloat(GetPlayerMapPositionZKey(selectedProfileId),newPos.z);
	}
	//Language
	public static void LoadPreferredLanguage(string defaultLanguage) {
		// A saved choice wins over defaultLanguage; the default is not written back until
		// SavePreferredLanguage runs.
		if(PlayerPrefs.HasKey("PreferredLanguage")){
			SoLocalization.PreferredLanguage = PlayerPrefs.GetString("PreferredLanguage");
		}else{
			SoLocalization.PreferredLanguage = defaultLanguage;
		}
	}
	public static void SavePreferredLanguage() {
		PlayerPrefs.SetString("PreferredLanguage", SoLocalization.PreferredLanguage);
	}

	/// <summary>
	/// Just mirrors isPaused.
	/// </summary>
	public static bool isProgressHolded{
		get{return isPaused;}
	}
	//contract state
	public static bool GetContractState(int id){
		//0 - is not completed
		//1 - is completed
		if(PlayerPrefs.GetInt(GetContractKey(selectedProfileId,id))==0){
			return false;
		}
		return true;
	}

	//vehicle state
	public static bool GetVehicleState(int id){
		//0 - is not bought
		//1 - is brought
		if(PlayerPrefs.GetInt(GetVehicleKey(selectedProfileId,id))==0){
			return false;
		}
		return true;
	}

	//part state
	public static bool GetPartState(string id){
		//0 - is not bought
		//1 - is brought
		if(PlayerPrefs.GetInt(GetPartKey(selectedProfileId,id))==0){
			return false;
		}
		return true;
	}

	//get the state of the tutorial from a specific profile
	public static bool GetTutorialState(int id) {
		if(PlayerPrefs.GetInt(GetTutorialKey(selectedProfileId,id))==0){
			return false;
		}
		return true;
	}
	//save tutorial progress
	public static void SaveTutorialProgress(int id) {
		PlayerPrefs.SetInt(GetTutorialKey(selectedProfileId,id),1);
	}
	//save current contract date
	public static string GetContractDate(int id) {
		// The first read stamps today's date as two-digit day, two-digit month and four-digit year
		// and stores it, so later reads return that same date until SaveContractDate overwrites
		// it.
		string returnDate = PlayerPrefs.GetString(GetContractDateKey(selectedProfileId,id));
		if(returnDate==string.Empty){
			returnDate = DateTime.Now.ToString("dd.MM.yyyy");
			PlayerPrefs.SetString(GetContractDateKey(selectedProfileId,id),returnDate);
			return returnDate;
		}else{
			return returnDate;
		}
	}

	//Delete Profile
	public static void DeleteProfile(int id){
		PlayerPrefs.DeleteKey(GetProfileNameKey(id));
		PlayerPrefs.DeleteKey(GetProfileAvatarKey(id));
		PlayerPrefs.DeleteKey(GetPlayerCashKey(id));
		PlayerPrefs.DeleteKey(GetPlayerMapPositionXKey(id));
		PlayerPrefs.DeleteKey(GetPlayerMapPositionZKey(id));

		// Contract, contract date, vehicle and tutorial keys are cleared only for ids 0 to 999.
		// Keys with higher ids stay behind.
		for(int i=0;i<1000;i++) {
			PlayerPrefs.DeleteKey(GetContractKey(id,i));
			PlayerPrefs.DeleteKey(GetContractDateKey(id,i));
			PlayerPrefs.DeleteKey(GetVehicleKey(id,i));
			PlayerPrefs.DeleteKey(GetTutorialKey(id,i));
		}
		
		// Part keys use the string ids from every vehicle's upgrades, so this needs a
		// GameController with allVehicles in the scene; a part listed on no vehicle keeps its key.
		foreach (VehicleAsset v in GameController.GetAllVehiclesList()) {
			foreach (PartUpgradeAsset pu in v.upgrades) {
				PlayerPrefs.DeleteKey(GetPartKey(id, pu.partStringId));
			}
		}
	}

//ALL VEHICLES LIST
	public static VehicleAsset[] GetAllVehiclesList(){
		return FindObjectOfType<GameController>().allVehicles;
	}
//ALL CONTRACTS LIST
	public static ContractAsset[] GetAllContractsList(){
		return FindObjectOfType<GameController>().allContracts;
	}	
//ALL LOCATIONS LIST
	public static LocationAsset[] GetAllLocationsList(){
		return FindObjectOfType<GameController>().allLocations;
	}	

//SAVE/LOAD
	//cash
	public static void SavePlayerCash(){
		// Stores whatever playerCash holds now; code that changes playerCash must call this for
		// the change to persist.
		PlayerPrefs.SetInt(GetPlayerCashKey(selectedProfileId),playerCash);
	}


	//Settings
	public static void SaveSettings() {
		// Only draw distance is written; postProcessingOn is read in Start but not saved here.
		PlayerPrefs.SetInt("DrawDistance",drawDistance);
	}

	
	/// <summary>
	/// The static resets and settings reads in this method run in every GameController's Start,
	/// including a duplicate about to be destroyed. loadingPosition records the text's place so
	/// LoadScene can put it back after moving it off-screen.
	/// </summary>
	void Start(){
		//transfer to global var
		globalIsDemoVersion = isDemoVersion;

		//Target Frame rate
		Application.targetFrameRate = 30;

		//GUI Text for loading screen
		loadingPosition = loadingText.transform.position;


		//init value
		bonusCash = 0;
		minusCash = 0;
		//EFECTS
		if(PlayerPrefs.GetInt("PostProcessingOn",1)==1){
			// A missing "PostProcessingOn" key counts as 1, so effects start on.
			postProcessingOn = true;
		} else {
			postProcessingOn = false;
		}
		//GRAPHICS SETTINGS
		drawDistance = PlayerPrefs.GetInt("DrawDistance",2);
		//SOUND SETTINGS
		if(turnOffSounds){
			SoundHandler.toggle=false;
		}



		// Destroy takes effect at the end of the frame, so a duplicate still runs the state and
		// pause resets below.
		if(instance ==null)
		{
			// The opening fade-out (loadingState 2) then lasts loadingTime real seconds.
			loadingTimer = loadingTime;
			instance = this;
			DontDestroyOnLoad(gameObject);
			loadingGraphics.SetActive(true);
		}else if(instance != this){
			Destroy(gameObject);
		}
		state = GameController.States.Playing;
		isPaused = false;
	}
	//Load Game
	public static void Load(){
		// A profile with no saved cash gets startCash, for example 4500.
		playerCash = PlayerPrefs.GetInt(GetPlayerCashKey(selectedProfileId),startCash);
	}


	//Save Game
	public static void Save() {
		// Writes name and avatar, then Load replaces playerCash with the saved value, so an
		// unsaved change to playerCash is lost here.
		PlayerPrefs.SetString(GetProfileNameKey(selectedProfileId),selectedProfileName);
		PlayerPrefs.SetInt(GetProfileAvatarKey(selectedProfileId), selectedAvatarId);
		Load();
	}
	//contract save
	public static void SaveContractProgress(int contractId){
		PlayerPrefs.SetInt(GetContractKey(selectedProfileId,contractId),1);
	}
	//save vehicle state
	public static void SaveVehicleState(int vehicleId){
		PlayerPrefs.SetInt(GetVehicleKey(selectedProfileId, vehicleId),1);
	}

	//save part state
	public static void SavePartState(string partId){
		PlayerPrefs.SetInt(GetPartKey(selectedProfileId, partId), 1);
	}

	//save contract start date
	public static void SaveContractDate(int contractId, string date) {
		PlayerPrefs.SetString(GetContractDateKey(selectedProfileId,contractId),date);
	}

	//Level Finished
	public static void LevelFinished(){
		// The Success check makes a second call do nothing, so payout and progress are applied
		// once.
		if(state !=GameController.States.Success){
			GuiController gc = (GuiController)FindObjectOfType(typeof(GuiController));
			// In freeplay no cash or progress is saved, but the finish GUI is still shown.
			if(!isFreeplay){//story mode
				// Example: payment 1000, bonusCash 200 after this line, minusCash 50 gives
				// playerCash plus 1150, saved at once.
				bonusCash+=ObjectiveController.GetBonusSum();
				if(currentMission!=null){
					playerCash+=currentMission.payment+bonusCash-minusCash;
					SavePlayerCash();
					SaveContractProgress(currentMission.contractId);
				}
			}
			gc.LevelFinished();
			// Leaving Playing also unlocks the cursor and stops the Escape pause handling in
			// Update.
			state = GameController.States.Success;
		}
	}
	
	//Level Failed/Game Over
	public static void LevelFailed(){
		// Only a repeated GameOver is filtered; a call after Success still reaches the GUI and
		// switches state.
		if(state == GameController.States.GameOver){
			return; //don't call game over again
		}
		Debug.Log("failed");
		GuiController gc = (GuiController)FindObjectOfType(typeof(GuiController));
		gc.LevelFailed();
		state = GameController.States.GameOver;
	}
	//Cheat console
	//――――――――――――――――
	string consoleInput = string.Empty;
	public GUIText consoleText;

	//handle console
	void HandleConsole(){
		//if console is on, but our state changed
		if(consoleOn && Application.loadedLevelName != "map" && !isPaused ){
			consoleOn = false;
		}

		//if in the right level, but its off; turn it on
		if(Input.GetKeyUp(KeyCode.BackQuote)){
			// The backquote key toggles the console only in "map" or while paused.
			if(Application.loadedLevelName == "map" || isPaused){
				if(!consoleOn){
					consoleOn=true;
				}else{
					consoleOn = false;
				}
			}
		}
		if(consoleOn){
			consoleText.enabled = true;
			//if it's on check for user input
			if(Input.GetKeyDown(KeyCode.Return)){//send
				// Contains matches the word anywhere in the line; the added cash persists only
				// when SavePlayerCash next runs.
				if(Application.loadedLevelName == "map" && consoleInput.Contains("more_cash")){
					playerCash+=10000;
					Debug.Log("cash is yours");
				}
				
				// Hides the pause menu, then LevelFinished pays out and saves progress as for a
				// normal finish.
				if(isPaused && consoleInput.Contains("im_lazy")){
					GuiController.HidePauseMenuStatic();
					LevelFinished();
				}

				Debug.Log("|"+consoleInput+"|");
				// The input clears after every Return, whether or not a command matched.
				consoleInput = string.Empty;
			}else if((Input.inputString == "\b") && consoleInput.Length >0){//backspace
				consoleInput = consoleInput.Remove(consoleInput.Length-1);
			}else if((Input.inputString != "`") && (!Input.GetKeyUp(KeyCode.BackQuote))){//update input
				foreach (char c in Input.inputString)
				{
					consoleInput = consoleInput + c + string.Empty;
				}
			}
			// The trailing bar serves as a cursor.
			consoleText.text = consoleInput + "|";
		}else{//if its off, disable it
			consoleText.enabled = false;
		}
	}
	//――――――――――――――――――

	//is loading
	public static bool isLoading;
	void Update(){
		HandleConsole();
		//for the pause menu, measure time directly
		
		//is loading
		if(loadingState==0){
			isLoading = false;
		}else{
			isLoading = true;
		}

		// Resetting customLastFrameTime before computing customDelta makes the first delta after a
		// level load about zero, so the fade-out does not jump by the load time.
		if(fakeStart) {
			state = GameController.States.Playing;
			timeSlowDown = 0f;
			isPaused = false;
			customLastFrameTime = Time.realtimeSinceStartup;
			fakeStart = false;
		}
		customDelta = Time.realtimeSinceStartup - customLastFrameTime;
		customLastFrameTime = Time.realtimeSinceStartup;


		//Cursor Lock
		//is pause menu on, activate the cursor
		if(isPaused){
			Screen.lockCursor = false;
		}
		//Lock the cursor
		else if(!(Application.loadedLevelName=="intro") &&  !(Application.loadedLevelName == "playway") && !(Application.loadedLevelName=="nm") && !(Application.loadedLevelName =="freeplay")
		   && !(Application.loadedLevelName=="credits") && !(Application.loadedLevelName=="menu") && !(Application.loadedLevelName=="shop") && !(Application.loadedLevelName=="map") && state == States.Playing){
			Screen.lockCursor = true;
		}
		//if we load the next screen hide the cursor
		if(state !=States.Playing){
			Screen.lockCursor = false;
		}



		//Pause Handler
		if(!isPaused){
			if(!(Application.loadedLevelName=="intro") &&  !(Application.loadedLevelName == "playway") && !(Application.loadedLevelName=="nm") && !(Application.loadedLevelName=="credits")
			   && !(Application.loadedLevelName=="menu") && !(Application.loadedLevelName=="shop") && !(Application.loadedLevelName=="map") && !(Application.loadedLevelName =="freeplay") 
			   && cInput.GetButtonUp("FunctionESC") && !CutsceneManager.cutsceneInProgress && state == GameController.States.Playing){
				GuiController.ShowPauseMenu();
			}
		}else{
			if(!(Application.loadedLevelName=="intro") &&  !(Application.loadedLevelName == "playway") && !(Application.loadedLevelName=="nm") && !(Application.loadedLevelName=="credits")
			   && !(Application.loadedLevelName=="menu") && !(Application.loadedLevelName=="shop") && !(Application.loadedLevelName=="map") && !(Application.loadedLevelName =="freeplay") 
			   && cInput.GetButtonUp("FunctionESC") && !CutsceneManager.cutsceneInProgress && state == GameController.States.Playing){
				GuiController.HidePauseMenuStatic();
			}
		}
		//Exit to Menu Handler
		if(Application.loadedLevelName=="map" && cInput.GetButtonUp("FunctionESC")){
			LoadScene("menu");
		}
		if(Application.loadedLevelName=="credits" && cInput.GetButtonUp("FunctionESC")){
			LoadScene("menu");
		}
		if(Application.loadedLevelName=="freeplay" && cInput.GetButtonUp("FunctionESC")){
			LoadScene("menu");
		}
		if(Application.loadedLevelName=="shop" && cInput.GetButtonUp("FunctionESC")){
			LoadScene("map");
		}
		if(Application.loadedLevelName=="menu" && cInput.GetButtonUp("FunctionESC")){

		}

		//LOADING SCREEN
		if(loadingState == 0f){//no loading
			loadingGraphics.SetActive(false);
		}else{
			loadingGraphics.SetActive(true);

			//fade out
			if(loadingState ==2f){
				// Alpha drops by 1 per real second; with loadingTime 0.4 the texture goes from 0.5
				// to about 0.1 and the text from 1 to about 0.6 before the overlay hides.
				loadingGraphicsTexture.color = new Color(loadingGraphicsTexture.color.r,loadingGraphicsTexture.color.g,loadingGraphicsTexture.color.b,loadingGraphicsTexture.color.a-1.00f*customDelta);
				loadingText.color = new Color(loadingText.color.r,loadingText.color.g,loadingText.color.b,loadingText.color.a-1.00f*customDelta);

				// The test comes before the decrement, so the overlay hides one frame after the
				// timer passes zero.
				if(loadingTimer <=0f){
					loadingState = 0f;
					loadingGraphics.SetActive(false);
				}
				loadingTimer -=1f*customDelta;
			}
			// At 30 frames per second customDelta is about 0.033, so the timer passes 0.4 after
			// about 12 frames and the texture alpha rises from 0 to about 0.4; the level loads on
			// the frame after that, since the test precedes the increment.
			if(loadingState==1f){

				loadingGraphics.SetActive(true);
				//fade in
				loadingGraphicsTexture.color = new Color(loadingGraphicsTexture.color.r,loadingGraphicsTexture.color.g,loadingGraphicsTexture.color.b,loadingGraphicsTexture.color.a+1.00f*customDelta);
				loadingText.color = new Color(loadingText.color.r,loadingText.color.g,loadingText.color.b,loadingText.color.a+1.00f*customDelta);

				if(loadingTimer >= loadingTime){
					loadingState =2f;
					loadingTimer = loadingTime;
					// Fixed starting alphas for the fade-out that follows the load.
					loadingText.color = new Color(loadingText.color.r,loadingText.color.g,loadingText.color.b,1f);
					loadingGraphicsTexture.color = new Color(loadingGraphicsTexture.color.r,loadingGraphicsTexture.color.g,loadingGraphicsTexture.color.b,0.5f);

					// Set before LoadLevel so the next Update resets play state and the frame
					// clock.
					fakeStart=true;//return the time back
					Application.LoadLevel(loadingLevelName);
				}
				loadingTimer +=1f*customDelta;
			}
		}

		//If cutscene in progress
		if(CutsceneManager.cutsceneInProgress && Time.timeSinceLevelLoad > 2f){
			if(cutsceneFadeAlpha > 0f){
				loadingGraphics.SetActive(true);
				loadingText.color = new Color(loadingText.color.r,loadingText.color.g,loadingText.color.b,cutsceneFadeAlpha);
				loadingGraphicsTexture.color = new Color(loadingGraphicsTexture.color.r,loadingGraphicsTexture.color.g,loadingGraphicsTexture.color.b,cutsceneFadeAlpha);
			}else{
				loadingGraphics.SetActive(false);
			}
		}
	}
	//other variables
	public static float cutsceneFadeAlpha;

	//Loading Screen Load Level with Name
	public static void LoadScene(string name, bool hasLoading){
		if(instance != null){
			if(hasLoading){
				instance.loadingText.transform.position = instance.loadingPosition;
			}else{
				instance.loadingText.transform.position = new Vector3(11111f,1111f,1111f);
			}
			instance.ChangeScene(name);
		}else{
			Application.LoadLevel(name);
		}
	}
	public static void LoadScene(string name){
		LoadScene(name,true);
	}
	
	/// <summary>
	/// Requests are taken only when idle, so a second request during a fade is dropped; only the
	/// texture alpha is reset to 0, not the text's.
	/// </summary>
	public void ChangeScene(string name)
	{
		if(loadingState ==0f){
			loadingTimer = 0f;
			loadingState=1f;
			loadingLevelName = name;
			loadingGraphicsTexture.color = new Color(loadingGraphicsTexture.color.r,loadingGraphicsTexture.color.g,loadingGraphicsTexture.color.b,0f);
		}
	}
	//For Post progressing
	public static bool postProcessingOn = true;
	//INPUT HANDLER
	void Awake () {
		cInput.SetKey("Function0","Mouse0");
		cInput.SetKey("Function1", "Mouse1");
		cInput.SetKey("Sprint", "LeftShift");
		cInput.ForbidKey("LeftShift");
		cInput.SetKey("Jump","Space");
		cInput.ForbidKey("Space");
		cInput.SetKey("FunctionC","C");
		cInput.SetKey("FunctionTab","Tab");
		cInput.SetKey("FunctionH","H");
		cInput.SetKey("Interact","F");
		cInput.SetKey("FunctionE","E");
		cInput.SetKey("FunctionQ","Q");
		cInput.SetKey("Fire1","Return");
		cInput.ForbidKey("Return");
		cInput.SetKey("FunctionESC","Escape");
		cInput.ForbidKey("Escape");

		//menu navigation
		cInput.SetKey("Left","A");
		cInput.SetKey("Right","D");
		cInput.SetKey("Up","W");
		cInput.SetKey("Down","S");
		cInput.SetKey("Left2", "LeftArrow");
		cInput.ForbidKey("LeftArrow");
		cInput.SetKey("Right2", "RightArrow");
		cInput.ForbidKey("RightArrow");
		cInput.SetKey("Up2", "UpArrow");
		cInput.ForbidKey("UpArrow");
		cInput.SetKey("Down2", "DownArrow");
		cInput.ForbidKey("DownArrow");

		//axisses
		cInput.SetAxis("HorizontalFPS","Left","Right");
		cInput.SetAxis("Horizontal","Left","Right");
		cInput.SetAxis("Horizontal2","Left2","Right2");
		cInput.SetAxis("VerticalFPS","Down","Up");
		cInput.SetAxis("Vertical","Down","Up");
		cInput.SetAxis("Vertical2","Down2","Up2");
	}

}
