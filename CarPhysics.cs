/*
 * Drives a wheeled construction vehicle and keeps its sounds, cameras, driver model and wheel
 * meshes in step with whether the player controls it. Start runs Init, which records every
 * transform under the parent for later reset, gathers the wheel-stopping damage parts and pairs
 * each wheel mesh with its collider. Each Update, VehicleLogicUpdate re-reads fuel state and
 * switches sounds, cameras and the worker. Each FixedUpdate reads input, passes it to CarMove for
 * trucks, bulldozers and forklifts, then moves the wheel meshes. outOfFuel is set during a frame
 * and cleared in LateUpdate, so it stays true only while a drained part keeps being found.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarPhysics : MonoBehaviour
{
    public VehicleAsset vehicleAsset;
    public bool isPlayerControlled = true;
    public float speedometerMultiply = 30f;
    /// <summary>
    /// Upper bound for engineSound.pitch in CarMove, where pitch rises from 1 with speed and stops
    /// at this value.
    /// </summary>
    private float maxEnginePitch = 1.2f;
	public AudioClip engineStart;
    public AudioClip engineStop;
	public AudioSource engineSound;
    public AudioSource backupSound;
	public AudioSource mechanismSource;
	public bool hasModes;
    [HideInInspector]
	public bool isMovingMode = true;
    public GameObject keyboardLayoutPrefab;

    public enum VehicleTypes {Bulldozer, Truck, Excavator, Forklift, ConcreteMixer, Crane, Crawler}
    public VehicleTypes vehicleType;

    public GameObject frontEndLoaderSpikes;

    // spot for workers to spawn.
    public GameObject exitSpot;
    public GameObject exitSpot2;
    public GameObject middleSpot;

    /// <summary>
    /// Front colliders receive the steering angle and back colliders receive all motor and brake
    /// torque. Init pairs each entry by index with wheelsF or wheelsB.
    /// </summary>
    public WheelCollider[] WColForward;
    public WheelCollider[] WColBack;
    public WheelCollider[] WColLeft;
    public WheelCollider[] WColRight;

    public Transform firstTppCameraLocation;
    public Transform secondTppCameraLocation;
    public Transform firstFppCameraLocation;
    public Transform secondFppCameraLocation;

    public GameObject speedometer;

    /// <summary>
    /// Each array must hold at least as many entries as the matching collider array, because Init
    /// indexes them with the collider index.
    /// </summary>
    public Transform[] wheelsF;
    public Transform[] wheelsB;
    public Transform CenterMass;

    public Camera vehicleCamera;
    public Camera vehicleFppCamera;

    public GameObject steeringWheel;
    public GameObject axisOneJoy;

    //stats
    public float wheelOffset = .1f;
    public float wheelRadius = .13f;
    public float maxSteer = 30;
    public float maxAccel = 25;
    public float maxBrake = 50;
    public float acceleration = 3;
    /// <summary>
    /// Both values multiply the motor torque in CarMove. FixedUpdate resets speedModifier to 1
    /// before each driven physics step.
    /// </summary>
    protected float shovelDrag = 1f;
    protected float speedModifier = 1f;

    /// <summary>
    /// Set by CheckFuelState and cleared in LateUpdate, so it is re-derived every frame.
    /// </summary>
    public bool outOfFuel = false;
    /// <summary>
    /// Filled in Init with every WheelStop damage part under the parent. CarMove wears these parts
    /// down and stops driving while any of them has no durability left.
    /// </summary>
    private List<DamageCarPart> wheelStoppingParts;

    /// <summary>
    /// Front wheels occupy the first WColForward.Length slots and back wheels the rest.
    /// </summary>
    protected WheelData[] wheels;

    //particle systems
    public ParticleSystem shovelDigParticle;

    public GameObject worker;

    public List<StartPosition> startPositions;

    /// <summary>
    /// ExitSound and VehicleLogicUpdate read this part's durability. It stays null when no matching
    /// part exists, and then both skip their fuel checks.
    /// </summary>
    private DamageCarPart fuelPart;

	/// <summary>
	/// False until the first update under player control. The start sound plays once on that
	/// change, and the flag resets when control is lost, so getting back in replays it.
	/// </summary>
	protected bool wasInside = false;
	/// <summary>
	/// A one-frame request for mechanism audio. VehicleLogicUpdate clears it after acting on it, so
	/// it has to be raised again each frame the mechanism moves.
	/// </summary>
	protected bool isMovingMechanism = false;

    private GameObject lastDisabledObject;
    private GameObject currentDisabledObject;
    public bool isfirstPersonMode = false;

    /// <summary>
    /// SmoothDamp's velocity state, which must persist between calls for the steering wheel to ease
    /// back smoothly.
    /// </summary>
    private float steeringWheelVel;
    private float steeringWheelRotation;

    public void SaveStartPositions()
    {
        // GetComponentsInChildren also returns the parent's own Transform, so the vehicle root is
        // captured along with its parts.
        Transform[] transforms = transform.parent.GetComponentsInChildren<Transform>();
        startPositions = new List<StartPosition>();
        foreach (Transform tf in transforms)
        {
            startPositions.Add(new StartPosition(tf.position, tf.rotation, tf));
        }
    }

    /// <summary>
    /// Puts every recorded transform back at its saved pose and does nothing while outOfFuel is
    /// set. Velocities on non-kinematic bodies are zeroed first so a restored vehicle does not keep
    /// its old motion.
    /// </summary>
    public virtual void LoadStartPositions()
    {
        if (outOfFuel)
        {
            return;
        }
        
        foreach (StartPosition startPos in startPositions)
        {
            if (startPos.transform.rigidbody != null && !startPos.transform.rigidbody.isKinematic)
            {
                startPos.transform.rigidbody.velocity = new Vector3(0, 0, 0);
                startPos.transform.rigidbody.angularVelocity = new Vector3(0, 0, 0);
            }
            startPos.transform.position = startPos.pos;
            startPos.transform.rotation = startPos.rot;
        }   
    }

    public virtual void Init()
    {
        // The snapshot is taken before anything else, so it records the layout as it was when Init
        // ran.
        SaveStartPositions();
        worker.SetActive(false);

        if (engineSound != null)
        {
            // The engine loop starts disabled when sound is off or the player is not driving.
            // VehicleLogicUpdate re-enables it later when conditions change.
            if (!SoundHandler.toggle || !isPlayerControlled)
            {
                engineSound.enabled = false;
            }
        }


        // When no dig particle is assigned, the first ParticleSystem under the loader spikes is
        // used.
        if (frontEndLoaderSpikes != null && shovelDigParticle == null)
        {
            shovelDigParticle = frontEndLoaderSpikes.GetComponentInChildren<ParticleSystem>();
        }

        var allDamageCarParts = transform.parent.GetComponentsInChildren<DamageCarPart>();
        wheelStoppingParts = new List<DamageCarPart>();
        foreach (DamageCarPart damageCarPart in allDamageCarParts)
        {
            // Every WheelStop-type part can stop the wheels; a part that is neither a wheel nor
            // wrench-fixable is taken as the fuel part, and the last one found wins.
            if (damageCarPart.vehicleDamageType == DamageCarPart.VehicleDamageTypes.WheelStop)
            {
                wheelStoppingParts.Add(damageCarPart);
                if (!damageCarPart.isWheel && !damageCarPart.fixableByWrench)
                {
                    fuelPart = damageCarPart;
                }
            }
        }

        // CenterMass.localPosition is used directly as the body's centre of mass, which Unity
        // reads in this object's local space.
        rigidbody.centerOfMass = CenterMass.localPosition;

        wheels = new WheelData[WColForward.Length + WColBack.Length];
        for (int i = 0; i < WColForward.Length; i++)
        {
            wheels[i] = SetupWheels(wheelsF[i], WColForward[i]);
        }
        for (int i = 0; i < WColBack.Length; i++)
        {
            wheels[i + WColForward.Length] = SetupWheels(wheelsB[i], WColBack[i]);
        }
    }

	void Start()
	{
        Init();
	}

	public void ExitSound()
	{
        // The stop clip plays only while the fuel part still has durability, so a drained vehicle
        // exits silently.
        if(fuelPart != null && fuelPart.durability > 0 && engineStop != null) {
            SoundHandler.PlaySound(engineStop, transform.position);
        }      
	}

	// setting up wheel data
	private WheelData SetupWheels(Transform wheel, WheelCollider col)
	{
			// The resting local position is used by UpdateWheels while the wheel is airborne. The
			// first ParticleSystem under the mesh's parent becomes that wheel's dust emitter.
			WheelData wheelData = new WheelData();
			wheelData.wheelTransform = wheel;
			wheelData.col = col;
			wheelData.wheelStartPos = wheel.transform.localPosition;
			wheelData.particles = wheel.parent.gameObject.GetComponentInChildren<ParticleSystem>();
			return wheelData;
	}

    /// <summary>
    /// Only ever sets outOfFuel. Clearing happens in LateUpdate.
    /// </summary>
    public void CheckFuelState(DamageCarPart fuelPart)
    {
        if (fuelPart.durability <= 0)
        {
            outOfFuel = true;
        }
    }
	
	public virtual void VehicleLogicUpdate()
	{
        if (fuelPart != null)
        {
            CheckFuelState(fuelPart);
        }

		if(hasModes && !isMovingMode && backupSound != null)
		{
			backupSound.enabled = false;
		}

		// Mechanism audio plays only on frames where a subclass raised isMovingMechanism.
		// Consuming the flag here means the sound stops on the first frame it is not raised again.
		if(isMovingMechanism && mechanismSource != null && SoundHandler.toggle && !outOfFuel)
		{
			mechanismSource.enabled = true;
			isMovingMechanism = false;
		}
		else if(mechanismSource != null)
		{
			mechanismSource.enabled = false;
		}

		if(engineSound != null) {
			// Any of these conditions also applies the brakes through OnStopVehicle, on every
			// frame the condition holds.
			if(!SoundHandler.toggle || !isPlayerControlled  || outOfFuel || GameController.isPaused)   {
				engineSound.enabled = false;
				OnStopVehicle();
			}
		}

		if(engineSound != null && SoundHandler.toggle && isPlayerControlled && !outOfFuel && !GameController.isPaused)
		{
			engineSound.enabled = true;
		}

		// On the first frame under player control, the start clip plays and the engine loop is
		// scheduled one second later on the DSP clock, so the loop follows the start clip. The
		// worker is shown only when a start clip is assigned.
		if(!wasInside && isPlayerControlled) {
			if(engineStart != null) {
				SoundHandler.PlaySound(engineStart, engineSound.transform.position);
				engineSound.SetScheduledStartTime (AudioSettings.dspTime + 1);
                worker.SetActive(true);
			}
			wasInside = true;
		}

		// Releasing FunctionC toggles first-person mode, and ActivateCamera at the end of this
		// method applies the change in the same frame.
		if (isPlayerControlled && cInput.GetButtonUp("FunctionC") && !GameController.isPaused)
		{
            if (isfirstPersonMode)
            {
                isfirstPersonMode = false;
            }
            else
            {
                isfirstPersonMode = true;
            }
		}
        
		// Without player control, both cameras and the worker are turned off, and wasInside is
		// reset so that the next entry replays the start sound.
		if(!isPlayerControlled)
		{
            vehicleFppCamera.gameObject.SetActive(false);
            vehicleCamera.gameObject.SetActive(false);
			wasInside = false;
			worker.SetActive(false);
		}
		else
		{
            worker.animation.Play();		
            ActivateCamera();
		}
	}

	void Update()
	{
        VehicleLogicUpdate();
	}
	
	
	void FixedUpdate()
	{
		// While paused or outside the Playing state, the vehicle is braked and UpdateWheels is
		// skipped, so the wheel meshes freeze.
		if(GameController.isPaused || GameController.state != GameController.States.Playing)
		{
			OnStopVehicle();
			return;
		}

		if(isPlayerControlled) {
	        speedModifier = 1;
	        float acc = 0;
	        float steer = 0;
	        acc = cInput.GetAxis("Vertical");

	        // Only trucks and forklifts read steering input. A bulldozer drives with steer 0, and
	        // the other vehicle types are not driven here.
	        if (vehicleType == VehicleTypes.Truck || vehicleType == VehicleTypes.Forklift)
	        {
	            steer = cInput.GetAxis("Horizontal");
	        }
	        
	        if (vehicleType == VehicleTypes.Truck || vehicleType == VehicleTypes.Bulldozer || vehicleType == VehicleTypes.Forklift)
	        {
	            CarMove(acc, steer);
                HandleSteeringWheel();
	        }

            if (speedometer != null)
            {
                // The needle turns by speed in m/s times speedometerMultiply, in degrees, about
                // negative Z. For example, 2 m/s × 30 gives −60°.
                speedometer.transform.localEulerAngles = new Vector3(0, 0, -transform.rigidbody.velocity.magnitude * speedometerMultiply);
            }
		}
		else {
			OnStopVehicle();
		}

	    // Runs whether or not the player is driving, so the meshes of a parked vehicle still
	    // follow its colliders.
	    UpdateWheels();
	}

    private Vector3 curvel;

    void LateUpdate()
    {
        if (!isPlayerControlled)
        {
            vehicleCamera.gameObject.SetActive(false);
            vehicleFppCamera.gameObject.SetActive(false);
        }

        // outOfFuel is cleared at the end of each frame. CheckFuelState sets it again during the
        // next Update or FixedUpdate while the fuel part stays at zero.
        outOfFuel = false;
    }
    /// <summary>
    /// Leaves exactly one of the two cameras active, chosen by isfirstPersonMode. The activeSelf
    /// checks avoid calling SetActive when nothing changes.
    /// </summary>
    public void ActivateCamera()
    {
        if (!isfirstPersonMode && !vehicleCamera.gameObject.activeSelf) vehicleCamera.gameObject.SetActive(true);
        if (!isfirstPersonMode && vehicleFppCamera.gameObject.activeSelf) vehicleFppCamera.gameObject.SetActive(false);

        if (isfirstPersonMode && vehicleCamera.gameObject.activeSelf) vehicleCamera.gameObject.SetActive(false);
        if (isfirstPersonMode && !vehicleFppCamera.gameObject.activeSelf) vehicleFppCamera.gameObject.SetActive(true);
    }
    public void DisableCamera()
    {
        vehicleCamera.gameObject.SetActive(false);
        vehicleFppCamera.gameObject.SetActive(false);
    }

	/// <summary>
	/// Applies a heavy brake torque of 1005 with no motor torque to the back colliders only, and
	/// stops the shovel dust.
	/// </summary>
	void OnStopVehicle()
	{
        if (shovelDigParticle != null)
        {
            shovelDigParticle.emissionRate = 0;
        }
				
        foreach(WheelCollider col in WColBack) {
            col.brakeTorque = 1005f;
            col.motorTorque = 0f;
        }

		if(backupSound != null) backupSound.enabled = false;
	}

    /// <summary>
    /// While the horizontal axis is held, the rotation grows by 10° per unit of input each step and
    /// is held near ±145°. One step can overshoot: from 140 with input 1 it reaches 150, then snaps
    /// to 145 on the next step. When the axis is released, SmoothDamp eases the rotation back to 0
    /// over about 0.4 s. The method returns early on vehicles with no speedometer.
    /// </summary>
    protected void HandleSteeringWheel()
    {
        if (speedometer == null) return;

        if (cInput.GetAxis("Horizontal") > 0)
        {
            if (steeringWheelRotation < 145)
                steeringWheelRotation += cInput.GetAxis("Horizontal") * 10f;
            else
                steeringWheelRotation = 145;
        }
        else if (cInput.GetAxis("Horizontal") < 0)
        {
            if (steeringWheelRotation > -145)
                steeringWheelRotation += cInput.GetAxis("Horizontal") * 10f;
            else
                steeringWheelRotation = -145;
        }
        else
        {
            steeringWheelRotation = Mathf.SmoothDamp(steeringWheelRotation, 0, ref steeringWheelVel, 0.4f);
        }

        steeringWheel.transform.localEulerAngles = new Vector3(0, steeringWheelRotation, 0);
    }

	protected virtual void UpdateWheels()
	{
	    float delta = Time.fixedDeltaTime;

	    foreach (WheelData wheel in wheels)
	    {
            if(wheel.particles != null) {
                // Emission is reset every step, so dust appears only on wheels that are grounded
                // and moving.
                wheel.particles.emissionRate = 0;
            }
                
	        WheelHit hit;
	        Vector3 localPos = wheel.wheelTransform.localPosition;
	
	        if (wheel.col.GetGroundHit(out hit))
	        {
                if (wheel.particles != null)
                {                
                    // sqrMagnitude above 0.1 means a speed above about 0.32 m/s.
                    if (rigidbody.velocity.sqrMagnitude > 0.1f)
                    {                      
                            wheel.particles.emissionRate = 30;
                    }
                }

                // This pulls the mesh down until its centre sits wheelRadius above the contact
                // point. For example, a centre 0.20 above the hit with a radius of 0.13 moves down
                // by 0.07.
                localPos.y -= Vector3.Dot(wheel.wheelTransform.position - hit.point, transform.up) - wheelRadius;
	        }
	        else
	        {
	            // An airborne wheel hangs wheelOffset below its resting height.
	            localPos.y = wheel.wheelStartPos.y - wheelOffset;
	        }
            wheel.wheelTransform.localPosition = localPos;
	        if (wheel.col.isGrounded)
	        {	
	            // Spin advances by rpm × 6 degrees per second, wrapped into [0, 360). At 60 rpm
	            // and a 0.02 s step, that is 7.2°.
	            wheel.rotation = Mathf.Repeat(wheel.rotation + delta * wheel.col.rpm * 360.0f / 60.0f, 360.0f);
	            wheel.wheelTransform.localRotation = Quaternion.Euler(wheel.rotation, wheel.col.steerAngle, 0.0f);
	        }
	    }
	}
	
	/// <summary>
	/// Requires Init to have run, because wheelStoppingParts is dereferenced.
	/// </summary>
	protected void CarMove (float accel, float steer)
	{
        foreach (DamageCarPart damageCarPart in wheelStoppingParts)
        {
            // Wheel parts take random damage while the vehicle moves faster than 0.3 m/s. Other
            // parts wear while the throttle is pressed, and parts that are not wrench-fixable also
            // update the fuel state.
            if (damageCarPart.isWheel)
            {
                if (Mathf.Abs(rigidbody.velocity.magnitude) > 0.3f)
                {
                    damageCarPart.DamageRandom(20);
                }
            }
            else
            {
                if (Mathf.Abs(accel) > 0.1f) damageCarPart.DamageOverTime(1);
                if (!damageCarPart.fixableByWrench)
                {
                    CheckFuelState(damageCarPart);
                }
            }

            // Once any part is drained, the back wheels are held with a brake of 115, and the
            // method returns before steering or throttle are applied.
            if (damageCarPart.durability <= 0)
            {
                foreach (WheelCollider col in WColBack)
                {
                    col.brakeTorque = 115f;
                    col.motorTorque = 0f;
                }
                if (backupSound != null) backupSound.enabled = false;
                return;
            }
        }
        // fallWheels starts at 1, gains one per airborne front wheel and is capped at 3, and it
        // divides the motor torque. With accel 1, maxAccel 25, both modifiers at 1 and one front
        // wheel off the ground, torque is 25 / 2 = 12.5.
        float fallWheels = 1;
		foreach(WheelCollider col in WColForward) {
			col.steerAngle = steer * maxSteer;
            if (!col.isGrounded && fallWheels < 3)
            {
                fallWheels++;
            }
		}

	    // Throttle inputs within ±0.1 count as released and apply maxBrake to the back wheels.
	    if (Mathf.Abs(accel) < 0.1f)
	    {
	        foreach (WheelCollider col in WColBack)
	        {
	            col.brakeTorque = maxBrake;
	            col.motorTorque = 0f;
	        }
	    }
	    else
	    {
	            foreach (WheelCollider col in WColBack)
	            {
	                col.brakeTorque = 0f;
	                col.motorTorque = accel*maxAccel*speedModifier*shovelDrag / fallWheels;
	            }
	    }

        if (SoundHandler.toggle && engineSound != null)
        {
            // Pitch is 1 + speed / 20, capped at maxEnginePitch. For example, 2 m/s gives 1.1, and
            // the 1.2 cap is reached at 4 m/s.
            engineSound.pitch = Mathf.Min(1 + (Mathf.Abs(rigidbody.velocity.magnitude) / 20f), maxEnginePitch);
        }

        if (SoundHandler.toggle && backupSound != null)
		{
            // The backup beeper sounds only while reverse input goes past half travel.
            if(accel < -0.5f)
            {
				backupSound.enabled = true;
            }
            else
            {
				backupSound.enabled = false;
            }
		}
	}
	
	/// <summary>
	/// A pose snapshot of one transform, used by LoadStartPositions to reset the vehicle.
	/// </summary>
	public class StartPosition
	{
	    public Vector3 pos;
	    public Quaternion rot;
	    public Transform transform;

		public StartPosition(Vector3 npos, Quaternion nrot, Transform ntransform)
	    {
	        this.pos = npos;
	        this.rot = nrot;
	        this.transform = ntransform;
	    }
	}
	
	public class WheelData
	{
		public Transform wheelTransform;
	    public WheelCollider col;
	    public Vector3 wheelStartPos;
	    /// <summary>
	    /// Accumulated spin angle in degrees, kept within [0, 360) by UpdateWheels.
	    /// </summary>
	    public float rotation;
        public ParticleSystem particles;
	}
}
