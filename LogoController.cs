/*
 * Splash-screen controller that loads the next scene after a timeout or when the escape binding is
 * released.
 */
using UnityEngine;

public class LogoController : MonoBehaviour
{
    public string nextScene = "menu";
    public float autoNextSceneTime = 4;
    public bool hasLoadingText = true;

	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // skip on timeout
        if(!GameController.isLoading && Time.timeSinceLevelLoad > autoNextSceneTime)
        {
            // When hasLoadingText is false, the overload is called with false as its second
            // argument.
            if(hasLoadingText)
            {
                GameController.LoadScene(nextScene);
            }
            else
            {
                GameController.LoadScene(nextScene, false);
            }
        }

        // skip on escape button
        if (!GameController.isLoading && cInput.GetButtonUp("FunctionESC"))
        {
            if (hasLoadingText)
            {
                GameController.LoadScene(nextScene);
            }
            else
            {
                GameController.LoadScene(nextScene, false);
            }
        }
	}
}
