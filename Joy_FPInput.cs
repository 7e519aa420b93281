/*
 * Feeds cInput bindings into the vp_FPInput player events, so movement, interaction, sprint, jump,
 * crouch, attack and weapon switching follow the player's rebindable keys. Each method runs the
 * usual start-while-held, stop-otherwise pattern on its event. The number keys for weapon slots
 * are read straight from Input.
 */
using UnityEngine;

public class Joy_FPInput : vp_FPInput
{
	protected override void InputMove()
	{
		Player.InputMoveVector.Set.Invoke(new Vector2(cInput.GetAxisRaw("HorizontalFPS"), cInput.GetAxisRaw("VerticalFPS")));
	}
	
	protected override void InputInteract()
	{
		// TryStart fires only on the press frame, and TryStop runs on every other frame.
		if (cInput.GetButtonDown("Interact"))
			Player.Interact.TryStart(true);
		else
			Player.Interact.TryStop(true);
	}
	
	
	protected override void InputRun()
	{
		if (cInput.GetButton("Sprint"))
			Player.Run.TryStart(true);
		else
			Player.Run.TryStop(true);
	}
	
	
	protected override void InputJump()
	{
		if (cInput.GetButton("Jump"))
			Player.Jump.TryStart(true);
		else
			Player.Jump.Stop();
	}
	
	
	protected override void InputCrouch()
	{
        if (cInput.GetButton("FunctionC"))
            Player.Crouch.TryStart(true);
        else
            Player.Crouch.TryStop(true);
	}
	
	protected override void InputAttack()
	{
        // Attacks are read only while the cursor is locked.
        if (!Screen.lockCursor) return;

		if (cInput.GetButton("Function0"))
			Player.Attack.TryStart(true);
		else
			Player.Attack.TryStop(true);
	}
	
	protected override void InputSetWeapon()
	{
		if (cInput.GetButtonDown("FunctionE"))
			Player.SetNextWeapon.Try();
		// Slots 1–9 use fixed number keys through Input, not cInput, so they are not rebindable.
		if (Input.GetKeyDown(KeyCode.Alpha1))
			Player.SetWeapon.TryStart(1);
		if (Input.GetKeyDown(KeyCode.Alpha2))
			Player.SetWeapon.TryStart(2);
		if (Input.GetKeyDown(KeyCode.Alpha3))
			Player.SetWeapon.TryStart(3);
		if (Input.GetKeyDown(KeyCode.Alpha4))
			Player.SetWeapon.TryStart(4);
		if (Input.GetKeyDown(KeyCode.Alpha5))
			Player.SetWeapon.TryStart(5);
		if (Input.GetKeyDown(KeyCode.Alpha6))
			Player.SetWeapon.TryStart(6);
		if (Input.GetKeyDown(KeyCode.Alpha7))
			Player.SetWeapon.TryStart(7);
		if (Input.GetKeyDown(KeyCode.Alpha8))
			Player.SetWeapon.TryStart(8);
		if (Input.GetKeyDown(KeyCode.Alpha9))
			Player.SetWeapon.TryStart(9);
	}	
}
