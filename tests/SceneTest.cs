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
