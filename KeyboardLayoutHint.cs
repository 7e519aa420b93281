/*
 * Shows the driving key layout while the current car is in moving mode and the operating layout
 * otherwise. Both are left as they are when no car is current.
 */
using UnityEngine;

public class KeyboardLayoutHint : MonoBehaviour
{
    public GameObject moveLayout;
    public GameObject operateLayout;

	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Checked every frame, so switching modes updates the hint immediately.
        if(CM_PlayerController.currentCar != null)
        {
            if(moveLayout != null)
            {
                if(CM_PlayerController.currentCar.isMovingMode)
                {
                    moveLayout.SetActive(true);
                }
                else
                {
                    moveLayout.SetActive(false);
                }
            }

            if(operateLayout != null)
            {
                if(!CM_PlayerController.currentCar.isMovingMode)
                {
                    operateLayout.SetActive(true);
                }
                else
                {
                    operateLayout.SetActive(false);
                }
            }
        }
	}
}
