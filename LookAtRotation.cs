/*
 * Tilts this object about its local X axis toward a target using the Y/Z offset between their
 * local positions. The angle is recomputed after all Update calls each frame.
 */
using UnityEngine;

public class LookAtRotation : MonoBehaviour
{
    private Vector3 targetPoint;
    private Quaternion targetRotation;
    public Transform target;
   
	void Start ()
    {
        
	}
	
    void LateUpdate()
    {
        float angle = 0;
        
        Vector3 playerPosition = transform.localPosition;
        Vector3 targetPosition = target.transform.localPosition;

        // The angle is 180° minus atan2(dy, dz) in degrees. A target directly behind on Z (dy 0,
        // dz 1) gives 180°, and one directly below (dy 1, dz 0) gives 90°.
        angle = 180 - Mathf.Atan2((playerPosition.y - targetPosition.y), (playerPosition.z - targetPosition.z)) * 180 / Mathf.PI;

        transform.localEulerAngles = new Vector3(angle, 0, 0);
    }
}
