// Shared scene-building helpers: each test starts from a fresh stand-in and fresh game statics, builds the few
// objects its scene would hold in code, then drives frames and input.
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
	protected SceneTest()
	{
		StandIn.Reset();
		GameController.isPaused = false;
		GameController.state = GameController.States.Playing;
		GameController.currentMission = null;
		GameController.isFreeplay = false;
		GameController.playerCash = 0;
		GameController.bonusCash = 0;
		GameController.minusCash = 0;
		GameController.selectedProfileId = 0;
		GameController.drawDistance = 2;
		GameController.postProcessingOn = true;
		CutsceneManager.cutsceneInProgress = false;
		InteractiveCamera.busy = false;
		CM_PlayerController.currentCar = null;
		SoundHandler.toggle = true;
		SoundHandler.toggleMusic = true;
		cInput.ResetInputs();
		GameController.globalIsDemoVersion = false;
		SoLocalization.PreferredLanguage = null;
		SoLocalization.Languages.Clear();
		QualitySettings.SetQualityLevel(3);
	}

	/// <summary>Runs frames of dt seconds.</summary>
	protected static void Frames(int count, float dt = 0.1f)
	{
		for (int i = 0; i < count; i++) StandIn.Frame(dt);
	}

	/// <summary>Holds a key for one frame and lets it go the next.</summary>
	protected static void Press(KeyCode key, float dt = 0.1f)
	{
		StandIn.SetKey(key, true);
		StandIn.Frame(dt);
		StandIn.SetKey(key, false);
		StandIn.Frame(dt);
	}

	/// <summary>A new object, inactive until Activate so fields can be set before Awake, as a scene would.</summary>
	protected static GameObject Inactive(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	/// <summary>A prefab asset: copied by Instantiate, never run itself.</summary>
	protected static GameObject Prefab(string name)
	{
		return StandIn.MarkPrefab(new GameObject(name));
	}

	/// <summary>A child object of parent holding a T.</summary>
	protected static T Part<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	protected static SoLocalizationText Text(string identifier)
	{
		var text = ScriptableObject.CreateInstance<SoLocalizationText>();
		text.identifier = identifier;
		return text;
	}

	/// <summary>A mission GUI as a scene holds it: containers, windows, notices, dialog and tutorial texts, the keyboard hint spot.</summary>
	protected static GuiController Gui()
	{
		var root = Inactive("Gui");
		var gui = root.AddComponent<GuiController>();
		gui.optionsGuiPrefab = Prefab("Options");
		gui.gameGuiContainer = Part<Transform>(root, "Game").gameObject;
		gui.custceneGuiContainer = Part<Transform>(root, "Cutscene").gameObject;
		gui.missionDoneContainer = Part<GuiWindow>(root, "Done").gameObject;
		gui.pauseContainer = Part<GuiWindow>(root, "Pause").gameObject;
		gui.failedContainer = Part<GuiWindow>(root, "Failed").gameObject;
		gui.repairProgressBarWindow = Part<RepairProgressGuiWindow>(root, "Repair");
		gui.blurCamera = Part<Transform>(root, "Blur").gameObject;
		gui.dialogTextMesh = Part<TextMesh>(root, "Dialog");
		gui.missionTutorialContainer = Part<Animation>(root, "Tutorial").gameObject;
		gui.missionTutorialText = Part<TextMesh>(root, "TutorialText");
		gui.noticeContainer = Part<TextMesh>(root, "Notice").gameObject;
		gui.noticeRedContainer = Part<TextMesh>(root, "RedNotice").gameObject;
		gui.noticeContainer.AddComponent<Animation>();
		gui.noticeRedContainer.AddComponent<Animation>();
		gui.walkingKeyboardLayout = Part<Transform>(root, "Walking").gameObject;
		gui.keyboardLayoutSpot = Part<Animation>(root, "KeyboardSpot").gameObject;
		gui.slideIn = new AnimationClip { name = "slideIn" };
		gui.slideOut = new AnimationClip { name = "slideOut" };
		gui.keyboardLayoutSpot.animation.AddClip(gui.slideIn, "slideIn");
		gui.keyboardLayoutSpot.animation.AddClip(gui.slideOut, "slideOut");
		root.SetActive(true);
		return gui;
	}

	/// <summary>The persistent GameController alone (key bindings, loading screen, console), without the intro's logo.</summary>
	protected static GameController Game()
	{
		return Program.CreateGameController();
	}

	/// <summary>The start's "intro" scene loaded: the persistent GameController with its loading screen and key bindings.</summary>
	protected static GameController StartGame()
	{
		Program.RegisterScenes();
		Application.LoadLevel("intro");
		StandIn.Frame(0.1f);
		return UnityEngine.Object.FindObjectOfType<GameController>();
	}
}
