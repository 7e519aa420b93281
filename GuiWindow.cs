/*
 * Shows and hides a group of child sprites, text meshes and mesh renderers with an alpha fade.
 * PrepareElements runs in Start and wraps each fadable child in a WindowElement, which keeps the
 * child's starting alpha as its target. OnActivate moves the window to local y=0 and fades the
 * elements up from zero. OnDeactivate fades them down, and when the fade time ends HandleFades
 * moves the window to y=1000. While a fade runs, the shared InteractiveCamera.busy flag stays set,
 * which blocks mouse clicks.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiWindow : MonoBehaviour {
	
	
	/// <summary>
	/// Fade state of one child. alpha is the target level taken from the child's initial color, and
	/// currentAlpha is the level currently applied.
	/// </summary>
	public class WindowElement {
		public float alpha=0;
		public float currentAlpha=0;
		public GameObject gameObject;
		TextMesh textMesh;
		MeshRenderer meshRenderer;
		SpriteRenderer spriteRenderer;
		
		public float fadeSpeed=4;
		
		public WindowElement(float alphaF,GameObject gObj) {
			alpha=alphaF;
			gameObject=gObj;
			textMesh=gameObject.transform.GetComponent<TextMesh>();
			meshRenderer=gameObject.transform.GetComponent<MeshRenderer>();
			spriteRenderer=gameObject.transform.GetComponent<SpriteRenderer>();
			currentAlpha=alpha;
		}
		
		public void OnFadeIn() {
			// Alpha rises by fadeSpeed per second and is clamped at the target. For example, a
			// target of 1 at speed 4 is reached after 0.25 s, inside the window's 0.4 s fade time.
			if(currentAlpha<alpha) currentAlpha+=(Time.deltaTime*fadeSpeed);
			if(currentAlpha>alpha) currentAlpha=alpha;
			
			// Text is faded separately from the renderer branch below, so an element with both a
			// TextMesh and a MeshRenderer gets both alphas set.
			if(textMesh!=null) {
				textMesh.color=new Color(textMesh.color.r,textMesh.color.g,textMesh.color.b,currentAlpha);
			}
			if(spriteRenderer!=null) {
				spriteRenderer.color=new Color(spriteRenderer.color.r,spriteRenderer.color.g,spriteRenderer.color.b,currentAlpha);
			}
			else if(meshRenderer!=null) {
				// do not fade tintable ones - they have no fading feature
				if(meshRenderer.material.HasProperty("_tint")) return;
				
				meshRenderer.material.color=new Color(meshRenderer.material.color.r,
										meshRenderer.material.color.g,
										meshRenderer.material.color.b,
										currentAlpha);
			}
			
		}
		public void OnFadeOut() {
			// Alpha falls by fadeSpeed per second and is clamped at zero.
			if(currentAlpha>0) currentAlpha-=(Time.deltaTime*fadeSpeed);
			if(currentAlpha<0) currentAlpha=0;
			
			if(textMesh!=null) {
				textMesh.color=new Color(textMesh.color.r,
										textMesh.color.g,
										textMesh.color.b,
										currentAlpha);
			}
			if(spriteRenderer!=null) {
				spriteRenderer.color=new Color(spriteRenderer.color.r,spriteRenderer.color.g,spriteRenderer.color.b,currentAlpha);
			}
			else if(meshRenderer!=null) {
				// do not fade tintable ones - they have no fading feature
				if(meshRenderer.material.HasProperty("_tint")) return;
				
				meshRenderer.material.color=new Color(meshRenderer.material.color.r,
										meshRenderer.material.color.g,
										meshRenderer.material.color.b,
										currentAlpha);
			}
		}
		
		public void OnStartFadeOut() {
			// Resets the element to its full target alpha, so a fade-out always starts from the
			// stored level. HandleFades clears busy when the fade ends.
			InteractiveCamera.busy=true;
			currentAlpha=alpha;
			if(textMesh!=null) {
				textMesh.color=new Color(textMesh.color.r,
										textMesh.color.g,
										textMesh.color.b,
										alpha);
			}
			if(spriteRenderer!=null) {
				spriteRenderer.color=new Color(spriteRenderer.color.r,spriteRenderer.color.g,spriteRenderer.color.b,alpha);
			}
			else if(meshRenderer!=null) {
				// do not fade tintable ones - they have no fading feature
				if(meshRenderer.material.HasProperty("_tint")) return;
				
				meshRenderer.material.color=new Color(meshRenderer.material.color.r,
										meshRenderer.material.color.g,
										meshRenderer.material.color.b,
										alpha);
			}
		}
		public void OnStartFadeIn() {
			InteractiveCamera.busy=true;
			// Starts every element fully transparent before HandleFades raises it.
			currentAlpha=0;
			if(textMesh!=null) {
				textMesh.color=new Color(textMesh.color.r,
										textMesh.color.g,
										textMesh.color.b,
										0);
			}
			if(spriteRenderer!=null) {
				spriteRenderer.color=new Color(spriteRenderer.color.r,spriteRenderer.color.g,spriteRenderer.color.b,0);
			}
			else if(meshRenderer!=null) {
				// do not fade tintable ones - they have no fading feature
				if(!meshRenderer.material.HasProperty("_tint")) {
				meshRenderer.material.color=new Color(meshRenderer.material.color.r,
														meshRenderer.material.color.g,
														meshRenderer.material.color.b,
														0);
				}
			}
		}
	}
		
	List<WindowElement> windowElements;
	
	
	public GuiWindow backWindow;
	public bool fadeWindow=true;
	public bool activated=true;
	
	
	/// <summary>
	/// Duration of both fades, in seconds. HandleFades ends the fade state once this time has
	/// passed.
	/// </summary>
	float fadeTime=0.4f;
	float endFadeTime=0;
	enum FadeStates{
		fadeIn,
		fadeOut,
		none
	}
	FadeStates state=FadeStates.none;
	
	public void PrepareElements() {
		windowElements=new List<WindowElement>();
		
		for(int a=0;a<gameObject.transform.childCount;a++) {
			if(gameObject.transform.GetChild(a).GetComponent<TextMesh>()!=null) {
				// Each child is checked for a TextMesh first, then a SpriteRenderer, then a
				// MeshRenderer. Only direct children are collected, and children with none of
				// these components or with a _tint material property are left out.
				windowElements.Add(new WindowElement(gameObject.transform.GetChild(a).GetComponent<TextMesh>().color.a,gameObject.transform.GetChild(a).gameObject));
			}
			else if(gameObject.transform.GetChild(a).GetComponent<SpriteRenderer>()!=null) {
				windowElements.Add(new WindowElement(gameObject.transform.GetChild(a).GetComponent<SpriteRenderer>().color.a,gameObject.transform.GetChild(a).gameObject));
			}
			else if(gameObject.transform.GetChild(a).GetComponent<MeshRenderer>()!=null) {
				// do not fade tintable ones - they have no fading feature
				if(gameObject.transform.GetChild(a).GetComponent<MeshRenderer>().material.HasProperty("_tint")) continue;
				
				windowElements.Add(new WindowElement(
					gameObject.transform.GetChild(a).GetComponent<MeshRenderer>().material.color.a,
					gameObject.transform.GetChild(a).gameObject));
			}
		}
		
		// A window marked as not activated in the scene is hidden at once.
		if(!activated) {
			OnDeactivateFast();
		}
	}
	public void HandleFades() {
		if(state==FadeStates.fadeIn) {
			for(int a=0;a<windowElements.Count;a++) {
				windowElements[a].OnFadeIn();
			}
			if(Time.time>endFadeTime) {
				state=FadeStates.none;
				InteractiveCamera.busy=false;
			}
		}
		if(state==FadeStates.fadeOut) {
			for(int a=0;a<windowElements.Count;a++) {
				windowElements[a].OnFadeOut();
			}
			if(Time.time>endFadeTime) {
				state=FadeStates.none;
				// Hidden windows are parked at local y=1000 instead of being disabled, so their
				// scripts keep running.
				transform.localPosition=new Vector3(transform.localPosition.x,1000,transform.localPosition.z);
				InteractiveCamera.busy=false;
			}
		}
	}
	// Use this for initialization
	void Start () {
		PrepareElements();
	}
	// Update is called once per frame
	void Update () {
		HandleFades();
	}
	public virtual void OnActivate() {
		// Calls made while the window is already open do nothing, so the fade is not restarted.
		if(activated) return;

		transform.localPosition=new Vector3(transform.localPosition.x,0,transform.localPosition.z);
		activated=true;
		state=FadeStates.fadeIn;
		endFadeTime=Time.time+fadeTime;
		// windowElements is null until PrepareElements runs, so an activation before Start only
		// moves the window and sets the fade state.
		if(windowElements!=null) {
			for(int a=0;a<windowElements.Count;a++) {
				windowElements[a].OnStartFadeIn();
			}
		}
	}
	public void OnDeactivate() {
		if(!activated) return;
		
		activated=false;
		state=FadeStates.fadeOut;

		endFadeTime=Time.time+fadeTime;
		// windowElements is used here without a null check, so PrepareElements must have run
		// first.
		for(int a=0;a<windowElements.Count;a++) {
			windowElements[a].OnStartFadeOut();
		}
		
		// Closing a window opens its backWindow, which links windows into a back-navigation chain.
		if(backWindow!=null) {
			backWindow.OnActivate();
		}
	}
	public void OnDeactivateFast() {
		// Unlike OnDeactivate, this hides the window at once, with no fade and no busy flag. It
		// also runs when the window is already closed.
		activated=false;
		transform.localPosition=new Vector3(transform.localPosition.x,1000,transform.localPosition.z);
		
		if(backWindow!=null) {
			backWindow.OnActivate();
		}
	}
}
