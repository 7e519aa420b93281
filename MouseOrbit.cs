/*
 * Orbit camera for target. While the chosen button is held, or every frame with NO_BUTTON, mouse
 * and cInput axes turn the yaw and pitch, and the wheel zooms. Panning can also ease target toward
 * a clicked point. Orbit distance comes from an ellipse with semi-axes a and b, and each
 * LateUpdate pulls it in to a raycast hit before placing the camera. Awake must capture angles
 * before Start reads them.
 */
using UnityEngine;

public class MouseOrbit : MonoBehaviour
{
  
    public Transform target;
    /// <summary>
    /// Set by calcDistance, scroll and the raycast hit, and read when LateUpdate places the camera.
    /// </summary>
    private float distance = 10.0f;
 
    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;
 
    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;
	
	public MOUSE_BUTTON mouseButtonOrbit = MOUSE_BUTTON.MOUSE_RIGHT;
	
	public bool automaticParentTarget;
	
	public bool isPanning;
	public MOUSE_BUTTON mouseButtonPan = MOUSE_BUTTON.MOUSE_CENTER;
	public float panningSpeed = 5;
	
	public int panningLayer;
	
	public bool isScrolling = true;
	public float scrollSpeed = 1.0f;
	public float scrollMinDistance = 1.0f;
	public float scrollMaxDistance = 10.0f;
	
    private float x;
    private float y;
	private float angle;

	/// <summary>
	/// Ellipse semi-axes for calcDistance. Start and scroll scale them by the same ratio as
	/// distance, so zooming shrinks or grows the whole ellipse.
	/// </summary>
	public float a = 10.0f;
	public float b = 10.0f;
	
	private Vector3 angles;
	private Vector3 newTargetPosition;
	
	void Awake()
	{
		angles = transform.eulerAngles;
	}
	
    // Use this for initialization
    void Start () {
		
		newTargetPosition = target.position;

        x = angles.y;
        y = angles.x;
		
		// With the defaults, t is 10 and k is 10/7, so a and b drop from 10 to 7 to match the new
		// distance.
		float t = distance;
		distance = 7f;
		float k = t/distance;
		a = a / k;
		b = b / k;

        // Make the rigid body not change rotation
       	if (rigidbody)
            rigidbody.freezeRotation = true;
		
		orbit();
		scroll();
    }
	
    void LateUpdate () {
		
		// Camera control runs only during unpaused play.
		if(GameController.isPaused || GameController.state != GameController.States.Playing)
			return;
			
		if(automaticParentTarget)
			target = transform.parent;
			
		if( mouseButtonOrbit == MOUSE_BUTTON.NO_BUTTON || 
		    mouseButtonOrbit == MOUSE_BUTTON.MOUSE_LEFT && Input.GetMouseButton(0) || 
		    mouseButtonOrbit == MOUSE_BUTTON.MOUSE_RIGHT && Input.GetMouseButton(1) ||
		   mouseButtonOrbit == MOUSE_BUTTON.MOUSE_CENTER && Input.GetMouseButton(2))
		{
        	orbit();
		}
		 
		if(isPanning)
			panning();
			
		if(isScrolling)
			scroll();
		
		RaycastHit hit;
		Ray ray = new Ray(target.transform.position, (transform.position - target.transform.position).normalized);
		// Casts from target toward the camera, up to distance, against layer bits 9 and 27. A hit
		// pulls distance in to the hit point.
		if (Physics.Raycast(ray, out hit, distance, 1<<9 | 1<<27 ))
		{
			distance = Mathf.Abs((target.transform.position - hit.point).magnitude);
		}
		 
		transform.localPosition = (transform.localRotation * (new Vector3(0.0f, 0.0f, -distance)));    
	}
	
	void orbit()
	{
		if (target)
	    {
			
			// Keyboard or pad axes and the mouse delta add together, and 0.02 scales the sum per
			// frame.
			x += (cInput.GetAxis("Horizontal2") + Input.GetAxis("Mouse X")) * xSpeed * 0.02f;
            y -= (cInput.GetAxis("Vertical2") + Input.GetAxis("Mouse Y")) * ySpeed * 0.02f;
 
            y = clampAngle(y, yMinLimit, yMaxLimit);  
			
			calcRotation(x,y);   
			calcDistance();
		} // if (target)
	}
	
	void panning()
	{
        if( mouseButtonPan == MOUSE_BUTTON.NO_BUTTON || 
		    mouseButtonPan == MOUSE_BUTTON.MOUSE_LEFT && Input.GetMouseButton(0) || 
		    mouseButtonPan == MOUSE_BUTTON.MOUSE_RIGHT && Input.GetMouseButton(1) ||
		    mouseButtonPan == MOUSE_BUTTON.MOUSE_CENTER && Input.GetMouseButton(2))
		{
        	snap();
		}
		// Runs every frame while isPanning is on, so target keeps easing toward newTargetPosition
		// after the button is released.
		target.position = Vector3.Lerp(target.position, newTargetPosition, Time.deltaTime * panningSpeed);
		
	}
	
	void snap()
	{
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		
		hit = new RaycastHit();
		// The inverted panningLayer acts as an exclusion mask, so the raycast skips any layer
		// whose bit it sets.
		if (Physics.Raycast(ray, out hit, 4000f, ~panningLayer))
		{
			newTargetPosition = hit.point;
		}
	}
	
	void calcRotation(float x, float y)
	{
		Quaternion rotation = Quaternion.Euler(y, x, 0);
        transform.rotation = rotation;  
	}
	
	
	void calcDistance()
	{
		Vector3 dir = transform.position - target.position;
		
		// This is the polar radius of an ellipse: ab divided by the root of a²sin²θ + b²cos²θ. At
		// 0° it gives a and at 90° it gives b; for example, a=7 and b=3 at 90° give sqrt(441/49) =
		// 3.
		float angle = Vector3.Angle(dir, target.transform.forward);
		float a2b2 = 		Mathf.Pow(a, 2) * 	Mathf.Pow(b, 2);
		float b2cos2a2sin2 = 	Mathf.Pow(a, 2) * 	Mathf.Pow(Mathf.Sin(angle * Mathf.Deg2Rad), 2) + Mathf.Pow(b, 2) * 	Mathf.Pow(Mathf.Cos(angle * Mathf.Deg2Rad), 2);
		
		distance = Mathf.Sqrt(a2b2 / b2cos2a2sin2);
	}
	
	void scroll()
	{
		// Wheel forward lowers distance, floored at scrollMinDistance, and k then rescales a and
		// b. For example, distance 7 with axis 0.1 and speed 1 gives 6.9, and a goes from 7 to
		// 6.9.
		if(Input.GetAxis("Mouse ScrollWheel") > 0)
		{
			if(distance >= scrollMinDistance) 
			{
				float oldD = distance;
				distance += -Input.GetAxis("Mouse ScrollWheel") * scrollSpeed;
				
				if(distance < scrollMinDistance)
				{
					distance = scrollMinDistance;
				}
				float k = oldD/distance;
				a = a / k;
				b = b / k;
			}
		}
		
		if(Input.GetAxis("Mouse ScrollWheel") < 0)
		{
			if(distance <= scrollMaxDistance)
			{
				float oldD = distance;
				distance += -Input.GetAxis("Mouse ScrollWheel") * scrollSpeed;
				
				if(distance > scrollMaxDistance)
				{
					distance = scrollMaxDistance;
				}
				float k = oldD/distance;
				a = a / k;
				b = b / k;
			}
		}
	}
	
    private float clampAngle(float angle, float min, float max) {

		if (angle < -360)
           angle += 360;

		if (angle > 360)
           angle -= 360;
        
        return Mathf.Clamp (angle, min, max);
    }
    
    public void init()
    {
        x = angles.y;
        y = angles.x;
        orbit();
        scroll();
    }
	
	// to externally move the camera position
	public void setTargetPosition(Vector3 targetPos)
	{
		newTargetPosition = targetPos;
	}
}
