/*
 * Adds a mobile crane to the shared vehicle physics, and "FunctionTab" switches it between driving
 * and operating. Each update calls CheckFuelState with the crane's fuel, slides two visual
 * telescope sections to follow the real stretch joint and runs the base update. Then, for the
 * player-controlled crane in active play, it places the camera spot over the hook and either
 * drives or brakes. While braked it handles four controls: arm rotation (a hinge motor pinned by
 * limits when idle), boom elevation (a spring target clamped to 0–80), telescope length (a joint
 * target clamped to -12–11) and rope length. Entering working mode also adds a FixedJoint and
 * moves the worker to a secondary seat, and leaving it is refused while the hook collider is
 * disabled.
 */
using UnityEngine;

public class CranePhysics : CarPhysics
{

    //Fuel
    public DamageCarPart fuelCrane;

    /// <summary>
    /// Added when the crane switches into working mode and destroyed when it switches back to
    /// driving; the null check stops a second one from being added.
    /// </summary>
    private FixedJoint temporaryJoint;

    //Camera spot for crane, especially for FPP camera.
    public GameObject workerPosition;
    public GameObject workerPositionSecondary;
    public UltimateRope ultimateRope;

    //Position for TPP and FPP camera, main position is for when you control the crane, and secondary position is when you're not controlling it.
    public GameObject cameraCraneSpot;

    public GameObject hook;

    public GameObject projectedTextureContainer;

    public SoLocalizationText blockedMessage;
    public Collider craneHookCollider;

    //Joints
    private JointLimits arm2Limits;
    public float currentTargetYArmJoint = 0f;

    /// <summary>
    /// Elevation target for the vertical joint's spring; HandleCraneVerticalArmJoint keeps it
    /// between 0 and 80.
    /// </summary>
    public float currentTargetXArmJoint = 0f;
    /// <summary>
    /// Angle that the rotation joint is pinned to when idle; it is set from the joint in Init and
    /// LoadStartPositions and follows the joint on each frame the arm turns.
    /// </summary>
    private float lastCraneArmJointAngle = 0f;
    /// <summary>
    /// Target x position of the stretch joint; it starts at its maximum of 11, stays between -12
    /// and 11, and goes down with Q and up with E.
    /// </summary>
    private float strechJointTargetLength = 11f;

    //1st component
    public HingeJoint craneArmJoint;

    //2nd component
    public HingeJoint craneVerticalArmJoint;

    //3rd component
    public ConfigurableJoint craneStrechArmJoint;
    public GameObject fakeCraneStrechArmJoint2;
    public GameObject fakeCraneStrechArmJoint3;
    private float nextRopeResizeTime = 0f;

    void Awake()
    {
        ultimateRope.Regenerate(false);
    }

    /// <summary>
    /// Saves the rotation joint's configured limits, then sets its limits to its current angle so
    /// the joint holds its pose until the player turns it.
    /// </summary>
    public override void Init()
    {
        base.Init();
        arm2Limits = craneArmJoint.limits;

        lastCraneArmJointAngle = craneArmJoint.angle;
        JointLimits pinnedLimits = new JointLimits();
        pinnedLimits.min = lastCraneArmJointAngle;
        pinnedLimits.max = lastCraneArmJointAngle;
        craneArmJoint.limits = pinnedLimits;

    }

    /// <summary>
    /// After the base resets the start positions, the rotation joint is pinned again at the angle
    /// it is at now, so the pin does not keep an angle from before the reset.
    /// </summary>
    public override void LoadStartPositions()
    {
        base.LoadStartPositions();

        lastCraneArmJointAngle = craneArmJoint.angle;

        JointLimits pinnedLimits = new JointLimits();
        pinnedLimits.min = lastCraneArmJointAngle;
        pinnedLimits.max = lastCraneArmJointAngle;
        craneArmJoint.limits = pinnedLimits;
    }

    public override void VehicleLogicUpdate()
    {
        CheckFuelState(fuelCrane);

        float armReach = Mathf.Abs((craneStrechArmJoint.transform.position - craneVerticalArmJoint.transform.position).magnitude);

        // For example, with armReach = 8 the fake sections go to local x = -4 and -2, so they
        // follow the telescope visually.
        fakeCraneStrechArmJoint2.transform.localPosition = new Vector3(-armReach * 2f / 4f, fakeCraneStrechArmJoint2.transform.localPosition.y, fakeCraneStrechArmJoint2.transform.localPosition.z);
        fakeCraneStrechArmJoint3.transform.localPosition = new Vector3(-armReach * 1f / 4f, fakeCraneStrechArmJoint3.transform.localPosition.y, fakeCraneStrechArmJoint3.transform.localPosition.z);

        // The base update runs after the visual sections have moved and before any input is
        // handled.
        base.VehicleLogicUpdate();
        if (isPlayerControlled && !GameController.isPaused && GameController.state == GameController.States.Playing)
        {
            //raycast for camera position
            RaycastHit hit = new RaycastHit();

            // The ray starts 1 unit above the hook and looks 2 units down, so it finds layer-9
            // ground at most 1 unit below the hook.
            Ray ray = new Ray(hook.transform.position + new Vector3(0f, 1f, 0f), -Vector3.up);

            if (Physics.Raycast(ray, out hit, 2.0f, 1 << 9))
            {
                // With ground close under the hook, the camera spot sits 1.9 units above the hit,
                // level with the rope start in x and z. Otherwise it hangs below the rope start by
                // the current extension: a rope start at y = 20 with extension 5 gives y = 15.
                cameraCraneSpot.transform.position = new Vector3(ultimateRope.RopeStart.transform.position.x, hit.point.y + 1.9f, ultimateRope.RopeStart.transform.position.z);
            }

            else
                cameraCraneSpot.transform.position = new Vector3(ultimateRope.RopeStart.transform.position.x, ultimateRope.RopeStart.transform.position.y - ultimateRope.m_fCurrentExtension, ultimateRope.RopeStart.transform.position.z);

            //in moving mode
            if (isMovingMode)
            {
                HandleCraneMove();
                // Only the rotation motor is stopped while driving; the elevation and telescope
                // targets stay at whatever they were last set to.
                StopCraneOperations();

                projectedTextureContainer.SetActive(false);
            }

            else
            {

                projectedTextureContainer.SetActive(true);

                // In working mode the rear wheels get a fixed brake torque and no drive.
                foreach (WheelCollider col in WColBack)
                {
                    col.brakeTorque = 1110;
                    col.motorTorque = 0;
                }

                HandleCraneArmJoint();
                HandleCraneVerticalArmJoint();
                HandleStrechArmJoint();
                HandleRope();
            }

            //This is crane worker positioning.
            if (!isMovingMode)
            {
                // The worker's seat follows the mode: the secondary spot while operating and the
                // main spot while driving. Re-parenting makes the worker move with that spot's
                // parent from then on.
                if (workerPositionSecondary != null)
                {
                    worker.transform.position = workerPositionSecondary.transform.position;
                    worker.transform.rotation = workerPositionSecondary.transform.rotation;
                    worker.transform.parent = workerPositionSecondary.transform.parent;
                }
            }
            else
            {
                if (workerPosition != null)
                {
                    worker.transform.position = workerPosition.transform.position;
                    worker.transform.rotation = workerPosition.transform.rotation;
                    worker.transform.parent = workerPosition.transform.parent;
                }
            }

            if (cInput.GetButtonUp("FunctionTab"))
            {


                if (isMovingMode)
                {
                    isMovingMode = false;

					if (temporaryJoint == null) {
						// AddComponent gives a FixedJoint with no connected body, which Unity
						// joins to the world, so the crane is held in place while it works.
						temporaryJoint = gameObject.AddComponent<FixedJoint> ();
					}

                    if (secondTppCameraLocation != null)
                    {
                        vehicleCamera.transform.parent = secondTppCameraLocation.parent;
                    }
                    if (secondFppCameraLocation != null)
                    {
                        vehicleFppCamera.transform.position = secondFppCameraLocation.position;
                        vehicleFppCamera.transform.parent = secondFppCameraLocation.parent;
                    }

                }
                else
                {

                    //cant go in moving mode
                    if (craneHookCollider.enabled)
                    {
                        isMovingMode = true;

                        // Removing the FixedJoint lets the crane move again once driving resumes.
                        if (temporaryJoint != null)
                            Destroy(temporaryJoint);
                        //back to the first position for TPP
                        if (firstTppCameraLocation != null)
                        {
                            vehicleCamera.transform.parent = firstTppCameraLocation.parent;
                        }
                        //back to the first position for FPP
                        if (firstFppCameraLocation != null)
                        {
                            vehicleFppCamera.transform.position = firstFppCameraLocation.position;
                            vehicleFppCamera.transform.parent = firstFppCameraLocation.parent;
                        }
                    }
                    else
                    {
                        // While the hook collider is disabled the crane stays in working mode and
                        // only the localized blocked message is shown.
                        GuiController.DisplayNotice(blockedMessage.Text);
                    }

                }
            }
        }
        else
        {
            StopCraneOperations();
            projectedTextureContainer.SetActive(false);
        }
    }


    private void HandleCraneMove()
    {

        // The Vertical axis is used as acceleration and the Horizontal axis as steering, both
        // passed to the base CarMove.
        float AccelTotal = 0.0f;
        float torqueDir = 0.0f;


        AccelTotal = cInput.GetAxis("Vertical");
        torqueDir = cInput.GetAxis("Horizontal");

        CarMove(AccelTotal, torqueDir);


        HandleSteeringWheel();
    }

    /// <summary>
    /// Sets only the rotation motor's velocity to zero; the rotation limits and the other joints'
    /// targets are left as they are.
    /// </summary>
    private void StopCraneOperations()
    {

        JointMotor craneArmMotor = craneArmJoint.motor;
        craneArmMotor.targetVelocity = 0;
        craneArmJoint.motor = craneArmMotor;
    }

    //first component
    private void HandleCraneArmJoint()
    {
        if (craneArmJoint == null)
        {
            return;
        }


        JointMotor craneArmMotor = craneArmJoint.motor;

        // With no fuel the motor is stopped and the limits are left unchanged.
        if (fuelCrane.durability <= 0f)
        {
            craneArmMotor.targetVelocity = 0;
        }
        else
        {
            // Full Horizontal input gives ±5 degrees per second, and each frame of turning calls
            // DamageOverTime(1) on the fuel.
            craneArmMotor.targetVelocity = cInput.GetAxis("Horizontal") * 5f;

            if (cInput.GetAxis("Horizontal") != 0)
            {
                // Limits are switched off while turning, and the angle is tracked so the pin set
                // on release matches where the arm stopped.
                craneArmJoint.useLimits = false;

                isMovingMechanism = true;
                fuelCrane.DamageOverTime(1);
                lastCraneArmJointAngle = craneArmJoint.angle;
            }
            else
            {
                // When idle, limits are switched back on with min equal to max, which holds the
                // arm at its last angle.
                craneArmJoint.useLimits = true;

                JointLimits val = new JointLimits();
                val.min = lastCraneArmJointAngle;
                val.max = lastCraneArmJointAngle;
                craneArmJoint.limits = val;
            }
        }
        craneArmJoint.motor = craneArmMotor;
    }

    //2nd component
    private void HandleCraneVerticalArmJoint()
    {
        // With no fuel it returns early, so the spring keeps its last target.
        if (craneVerticalArmJoint == null || fuelCrane.durability <= 0f)
        {
            return;
        }

        JointSpring spring = craneVerticalArmJoint.spring;

        {
            if (cInput.GetAxis("Vertical") != 0)
            {
                fuelCrane.DamageOverTime(1f);
                // The target moves 5 degrees per second at full input: holding up for 2 s from 0
                // reaches 10, and the clamp below keeps it between 0 and 80.
                currentTargetXArmJoint += Time.deltaTime * 5f * cInput.GetAxis("Vertical");
                isMovingMechanism = true;
            }
        }

        if (currentTargetXArmJoint > 80f)
        {
            currentTargetXArmJoint = 80f;
        }
        if (currentTargetXArmJoint < 0f)
        {
            currentTargetXArmJoint = 0f;
        }


        spring.targetPosition = currentTargetXArmJoint;
        craneVerticalArmJoint.spring = spring;

    }

    //3rd componenet
    private void HandleStrechArmJoint()
    {
        // With no fuel the telescope target is left as it was.
        if (fuelCrane.durability <= 0f)
        {
            return;
        }

        if (cInput.GetButton("FunctionQ"))
        {
            fuelCrane.DamageOverTime(1f);
            // Both checks run every frame, so holding Q and E together cancels the length change
            // but uses fuel twice. At 2 units per second, going from 11 down to -12 takes 11.5 s.
            strechJointTargetLength -= Time.deltaTime * 2f;
            isMovingMechanism = true;
        }
        if (cInput.GetButton("FunctionE"))
        {
            fuelCrane.DamageOverTime(1f);
            strechJointTargetLength += Time.deltaTime * 2f;
            isMovingMechanism = true;
        }


        if (strechJointTargetLength > 11f)
        {
            strechJointTargetLength = 11f;
        }

        if (strechJointTargetLength < -12f)
        {
            strechJointTargetLength = -12f;
        }

        // Only the x part of the target is used; y and z stay zero.
        craneStrechArmJoint.targetPosition = new Vector3(strechJointTargetLength, 0f, 0f);
    }


    /// <summary>
    /// Function0 lets out 1 unit per second until the extension is within 1 unit of
    /// ExtensibleLength; Function1 pulls in at the same rate while the extension is above zero.
    /// Neither button uses fuel.
    /// </summary>
    private void HandleRope()
    {
        if (cInput.GetButton("Function0"))
        {
            if (ultimateRope.m_fCurrentExtension < ultimateRope.ExtensibleLength - 1f)
            {
                isMovingMechanism = true;
                ultimateRope.ExtendRope(UltimateRope.ERopeExtensionMode.LinearExtensionIncrement, 1f * Time.deltaTime);

            }
        }
        if (cInput.GetButton("Function1"))
        {
            if (ultimateRope.m_fCurrentExtension > 0.0f)
            {
                isMovingMechanism = true;

                ultimateRope.ExtendRope(UltimateRope.ERopeExtensionMode.LinearExtensionIncrement, -1f * Time.deltaTime);
            }
        }

    }
}
