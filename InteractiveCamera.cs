/*
 * Handles pointer and stick input for the GUI buttons seen through this camera. Each frame,
 * CameraLoop raycasts from the mouse and sends OnMouseEnter and OnMouseExit as the object under
 * the pointer changes. It clicks that object when the mouse button is released, unless a window
 * fade has set busy. When key controlled, Update also rebuilds the static buttonList from open,
 * unblocked InteractiveGuiObjects and moves selectedObjectKeyboard across their row and column
 * indices with the stick.
 */
using UnityEngine;
using System.Collections.Generic;

public class InteractiveCamera : MonoBehaviour {
	
	/// <summary>
	/// Shared flag that GuiWindow sets during fades. Mouse clicks are ignored while it is true.
	/// </summary>
	public static bool busy=false;
	
	public bool keyControlled=true;
	public InteractiveCamera blockingCamera;
	
	public bool somethingBelowMouse;
	
	public GameObject lastObject;
	public InteractiveGuiObject selectedObjectKeyboard;
	
	/// <summary>
	/// Static, so when several key-controlled cameras refresh it, the last refresh wins.
	/// </summary>
	public static List<InteractiveGuiObject> buttonList=null;
	
	bool analogWasLeft;
	bool analogWasRight;
	bool analogWasUp;
	bool analogWasDown;
	
	void RefreshButtonList() {
		if(keyControlled) {
			buttonList=new List<InteractiveGuiObject>();
			
			var things=GameObject.FindObjectsOfType(typeof(InteractiveGuiObject));
			foreach(Object obj in things) {
				var igo=obj as InteractiveGuiObject;
				
				// A button qualifies when its parent window is open and its blocking window, if it
				// has one, is closed.
				if(igo.parentWindow!=null && igo.parentWindow.activated) {
					if(igo.blockWindow==null || !igo.blockWindow.activated) {
						buttonList.Add(igo);
					}
				}
			}
			
			// If the old selection is gone, selection falls back to the button at row 0, column 0,
			// or to null when there is none.
			if(selectedObjectKeyboard==null || !buttonList.Contains(selectedObjectKeyboard)) {
				selectedObjectKeyboard=buttonList.Find(x=>x.verticalIndex==0 && x.horizontalIndex==0);
			}
		}
	}
	
	void Start() {
		RefreshButtonList();
	}
	
	
	public virtual void CameraLoop() {
		// While the blocking camera has something under the mouse, this camera ignores input and
		// forgets lastObject without sending OnMouseExit.
		if(blockingCamera!=null && blockingCamera.somethingBelowMouse) {
			lastObject=null; 
			return;
		}
		
		var mouseRay=camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		var gotHit=Physics.Raycast(mouseRay, out hit);
		if(!gotHit) {
			if(lastObject!=null && lastObject.GetComponent<InteractiveGuiObject>()!=null) lastObject.GetComponent<InteractiveGuiObject>().OnMouseExit();
			lastObject=null;
			somethingBelowMouse=false;
		}
		else somethingBelowMouse=true;
		
		// OnMouseEnter is sent to the new object before OnMouseExit is sent to the old one.
		if(gotHit && lastObject!=hit.collider.gameObject) {
			if(hit.collider.gameObject.GetComponent<InteractiveGuiObject>()!=null) {
				InteractiveGuiObject iG=hit.collider.gameObject.GetComponent<InteractiveGuiObject>();
					iG.OnMouseEnter();
			}
			if(lastObject!=null && lastObject.GetComponent<InteractiveGuiObject>()!=null) {
				lastObject.GetComponent<InteractiveGuiObject>().OnMouseExit();
			}
			
			lastObject=hit.collider.gameObject;
		}
		if(!busy && Input.GetMouseButtonUp(0) && lastObject!=null && lastObject.GetComponent<InteractiveGuiObject>()!=null) {
				lastObject.GetComponent<InteractiveGuiObject>().OnMouseClick();
			lastObject=null;//to close windows
		}
	}
	

	
	void Update() {
		CameraLoop();
		
		
		// Stick navigation runs only while the cursor is not locked.
		if(keyControlled && !Screen.lockCursor) {
			
			// Each direction latches after one step past 0.2 and unlatches only when the axis
			// returns to within 0.05 of centre, so holding the stick moves the selection once.
			if(cInput.GetAxis("Horizontal")<0.05f) analogWasRight=false;
			if(cInput.GetAxis("Horizontal")>-0.05f) analogWasLeft=false;
			if(cInput.GetAxis("VerticalFPS")<0.05f) analogWasUp=false;
			if(cInput.GetAxis("VerticalFPS")>-0.05f) analogWasDown=false;
			
			RefreshButtonList();
			
			// With no button at row 0, column 0 nothing is selected, and the stick does nothing.
			if(buttonList.Count>0 && selectedObjectKeyboard!=null) {
				//top down
				if(!analogWasDown && cInput.GetAxis("VerticalFPS") < -0.2f) {
					analogWasDown=true;
					//first try to move on the same column, but in next row
					var buttonToSelect=buttonList.Find(x=>x.verticalIndex==selectedObjectKeyboard.verticalIndex+1 && x.horizontalIndex==selectedObjectKeyboard.horizontalIndex);
					if(buttonToSelect==null) {
						//then try first
						buttonToSelect=buttonList.Find(x=>x.verticalIndex==selectedObjectKeyboard.verticalIndex+1 && x.horizontalIndex==0);
					}
					if(buttonToSelect!=null) {
						selectedObjectKeyboard=buttonToSelect;
					}
				}
				
				if(!analogWasUp && cInput.GetAxis("VerticalFPS") > 0.2f) {
					analogWasUp=true;
					
					var buttonToSelect=buttonList.Find(x=>x.verticalIndex==selectedObjectKeyboard.verticalIndex-1 && x.horizontalIndex==selectedObjectKeyboard.horizontalIndex);
					if(buttonToSelect==null) {
						buttonToSelect=buttonList.Find(x=>x.verticalIndex==selectedObjectKeyboard.verticalIndex-1 && x.horizontalIndex==0);
					}
					if(buttonToSelect!=null) {
						selectedObjectKeyboard=buttonToSelect;
					}
				}
				
				if(!analogWasRight && cInput.GetAxis("Horizontal") > 0.2f) {
					analogWasRight=true;
					var buttonToSelect=buttonList.Find(x=>x.verticalIndex==selectedObjectKeyboard.verticalIndex && x.horizontalIndex==selectedObjectKeyboard.horizontalIndex+1);
					//right doent't wrap
					if(buttonToSelect!=null) {
						selectedObjectKeyboard=buttonToSelect;
					}
				}
				
				if(!analogWasLeft && cInput.GetAxis("Horizontal") < -0.2f) {
					analogWasLeft=true;
					var buttonToSelect=buttonList.Find(x=>x.verticalIndex==selectedObjectKeyboard.verticalIndex && x.horizontalIndex==selectedObjectKeyboard.horizontalIndex-1);
					//left doesn't wrap
					if(buttonToSelect!=null) {
						selectedObjectKeyboard=buttonToSelect;
					}
				}
				
				
				if(cInput.GetButtonUp("Fire1")) {
					RefreshButtonList();
				}
			}
		}
	}
}
