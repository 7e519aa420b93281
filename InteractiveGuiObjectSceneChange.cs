/*
 * Clicking fades out the music and loads the configured scene.
 */
using UnityEngine;

public class InteractiveGuiObjectSceneChange : InteractiveGuiObject
{
    public string sceneName;

	public override void OnMouseClick()
	{
		base.OnMouseClick();		
		// The base click ignores busy clicks but cannot stop this override, so the check is
		// repeated here.
		if(InteractiveCamera.busy) return;

        SoundHandler.FadeOutMusic();
        GameController.LoadScene(sceneName);		
	}
}
