/*
 * Adds a concrete mixer to the shared vehicle physics, and the player switches it between driving
 * and working with "FunctionTab". Each logic update runs the base update first. Then, while the
 * mixer is player controlled and play is running, it either drives the truck or brakes the rear
 * wheels and reads input for three hinge joints and the pour. When a joint is idle or work stops,
 * its limits are pinned to a remembered angle, and that angle is refreshed on every frame the
 * input moves the joint. Pouring uses up the load and fuel and adds to diggable ground found below
 * the spout.
 */
using UnityEngine;

public class ConcreteMixerPhysics : CarPhysics {

    public GameObject projectedTextureContainer;

    /// <summary>
    /// Pouring removes the load in 0.5 steps and stops once the value is no longer above zero;
    /// nothing in this class adds to it.
    /// </summary>
    public float conreteLoadState = 100f;

    public ParticleSystem spillParticle;

    private bool isSpilling = false;
    /// <summary>
    /// Seconds gathered while pouring; it is set back to zero each time a 0.5 load step is taken,
    /// so any time past 0.5 is dropped.
    /// </summary>
    private float nextSpill = 0f;


    //Joints
    private JointLimits arm2Limits;
    /// <summary>
    /// Like arm2Limits above, this holds the joint's configured limits, read in Init and put back
    /// whenever the joint is driven.
    /// </summary>
    private JointLimits arm3Limits;

    //1st component joints

    public HingeJoint concreteMixerArmJoint;
    /// <summary>
    /// Angle that the first joint is pinned to while its input is idle or work has stopped; it
    /// follows the joint's angle on every frame the arm turns.
    /// </summary>
    public float currentTargetYArmJoint = 0f;

    //Fuel
    public DamageCarPart fuel;


    //2nd Component joints

    public HingeJoint concreteMixerArmJointTwo;
    /// <summary>
    /// Pinned angles for joints two and three, used the same way as currentTargetYArmJoint.
    /// </summary>
    private float currentTargetYArmJointTwo = 0f;

    public HingeJoint concreteMixerArmJointThree;
    private float currentTargetYArmJointThree = 0f;

    public override void VehicleLogicUpdate()
    {

        base.VehicleLogicUpdate();
        // Only the player-controlled mixer runs this logic, and only during active play; in every
        // other case the else branch hides the projected texture and freezes the arm.
        if (vehicleType == VehicleTypes.ConcreteMixer && isPlayerControlled && !GameController.isPaused && GameController.state == GameController.States.Playing)
        {
            projectedTextureContainer.SetActive(true);

            // In working mode the rear wheels get a fixed brake torque and no drive, so the truck
            // stays still while the arm moves.
            if (!isMovingMode)
            {
                foreach (WheelCollider col in WColBack)
                {
                    col.brakeTorque = 1110;
                    col.motorTorque = 0;
                }

                // Joints one and two read the same Horizontal and Vertical axes that driving uses,
                // so they are handled only in working mode.
                HandleConcreteMixerArmJoint();
                HandleConcreteMixerArmJointTwo();
                HandleConcreteMixerArmJointThree();
                HandleConcreteMixerSpill();
            }

            else
            {
                // Freezing the joints on every driving frame keeps the arm at its last angle while
                // the same axes steer and accelerate.
                StopMixerOperations();
                HandleConcreteMixerMove();
            }

            // GetButtonUp is true only on the frame the button is released, so one press changes
            // the mode once, and the camera is re-parented to the matching view.
            if (cInput.GetButtonUp("FunctionTab"))
            {
                if (isMovingMode)
                {
                    isMovingMode = false;
                    if (secondTppCameraLocation != null)
                        vehicleCamera.transform.parent = secondTppCameraLocation.parent;
                }
                else
                {
                    isMovingMode = true;

                    //back to the first position for TPP
                    if (firstTppCameraLocation != null)
                        vehicleCamera.transform.parent = firstTppCameraLocation.parent;
                }
            }
        }
        else
        {
            projectedTextureContainer.SetActive(false);
            StopMixerOperations();
        }
    }

    public float GetLoadState()
    {
        return conreteLoadState;
    }

    /// <summary>
    /// Init has to run before the handlers for joints two and three, because they restore the
    /// limits saved here; it reads both joints with no null check, unlike the handlers.
    /// </summary>
    public override void Init()
    {
        base.Init();
        arm2Limits = concreteMixerArmJointTwo.limits;
        arm3Limits = concreteMixerArmJointThree.limits;
    }

    //SPILL

    private void HandleConcreteMixerSpill()
    {
        // A pour lasts only while Function0 is held; on the frame it is released, isSpilling turns
        // false and emission stops.
        if (cInput.GetButton("Function0"))
            isSpilling = true;
        else
            isSpilling = false;

        // Pouring also needs fuel and a load left, and fuel drains for every frame spent pouring.
        if (isSpilling && fuel.durability > 0f && conreteLoadState > 0f)
        {
            // Time is counted rather than frames, so the load falls by 0.5 roughly twice a second
            // at any frame rate: at 60 fps, after about 31 frames (0.516 s) nextSpill passes 0.5,
            // the load goes from 100 to 99.5 and the counter resets.
            nextSpill += Time.deltaTime;
            fuel.DamageOverTime(1f);
            // Particles are emitted at a fixed rate on every frame of a pour, separate from the
            // half-second load steps.
            spillParticle.emissionRate = 70;
            if (nextSpill > 0.5f)
            {
                conreteLoadState -= 0.5f;

                nextSpill = 0;

                RaycastHit hit = new RaycastHit();

                // Casts straight down from the spout for up to 22 units, checking only layers 17
                // and 9.
                Ray ray = new Ray(spillParticle.transform.position, -Vector3.up);

                //Raycast to chck the land is there..
                if (Physics.Raycast(ray, out hit, 22f, (1 << 17) | (1 << 9)))
                {
                    DiggableLandController diggableLand = hit.collider.gameObject.GetComponent<DiggableLandController>();
                    if (diggableLand != null)
                    {
                        // With DontRequireReceiver, ground that has no OnAddDigProgress handler
                        // simply ignores the message; Drop then gets the hit point and the same
                        // 0.5 amount taken from the load.
                        diggableLand.SendMessage("OnAddDigProgress", 1, SendMessageOptions.DontRequireReceiver);
                        diggableLand.Drop(hit.point, 0.5f);
                    }
                }
            }
        }
        else
        {
            // Emission stops on any frame with no pour or with no fuel or load left.
            spillParticle.emissionRate = 0;
        }
    }

    /// <summary>
    /// The Vertical axis is used as acceleration and the Horizontal axis as steering, both passed
    /// straight to the base CarMove.
    /// </summary>
    private void HandleConcreteMixerMove()
    {

        float AccelTotal = 0.0f;
        float torqueDir = 0.0f;

        AccelTotal = cInput.GetAxis("Vertical");
        torqueDir = cInput.GetAxis("Horizontal");

        CarMove(AccelTotal, torqueDir);
        HandleSteeringWheel();
    }

    /// <summary>
    /// Sets each joint motor's target velocity to zero and pins each joint's limits to its
    /// remembered angle. useLimits is set only on the first joint; joints two and three keep their
    /// current useLimits, since their handlers never change it.
    /// </summary>
    private void StopMixerOperations()
    {
        spillParticle.emissionRate = 0;

        // JointMotor and JointLimits are structs, so a changed copy has no effect until it is
        // assigned back to the joint.
        JointMotor motor = concreteMixerArmJoint.motor;

        motor.targetVelocity = 0;

        JointLimits limits = new JointLimits();
        limits.min = currentTargetYArmJoint;
        limits.max = currentTargetYArmJoint;
        concreteMixerArmJoint.limits = limits;
        concreteMixerArmJoint.useLimits = true;

        concreteMixerArmJoint.motor = motor;


        JointMotor motor2 = concreteMixerArmJointTwo.motor;

        motor2.targetVelocity = 0;


        JointLimits limits2 = new JointLimits();
        limits2.min = currentTargetYArmJointTwo;
        limits2.max = currentTargetYArmJointTwo;
        concreteMixerArmJointTwo.limits = limits2;
        concreteMixerArmJointTwo.motor = motor2;


        JointMotor motor3 = concreteMixerArmJointThree.motor;

        motor3.targetVelocity = 0;


        JointLimits limits3 = new JointLimits();
        limits3.min = currentTargetYArmJointThree;
        limits3.max = currentTargetYArmJointThree;
        concreteMixerArmJointThree.limits = limits3;
        concreteMixerArmJointThree.motor = motor3;
    }

    //1st component
    private void HandleConcreteMixerArmJoint()
    {
        // If no joint is assigned, the method returns without touching any motor.
        if (concreteMixerArmJoint == null)
        {
            return;
        }

        JointMotor motor = concreteMixerArmJoint.motor;

        // Horizontal input in the range -1 to 1 becomes a target velocity of up to ±10 degrees per
        // second.
        motor.targetVelocity = cInput.GetAxis("Horizontal") * 10f;

        // With no fuel the motor is stopped and the limits are left as they were, so the joint
        // keeps its last setup.
        if (fuel.durability <= 0f)
        {
            motor.targetVelocity = 0;
        }
        else
        {

            if (cInput.GetAxis("Horizontal") != 0)
            {
                isMovingMechanism = true;
                // Limits are switched off while the arm turns so the pin does not block it, and
                // the angle is recorded every frame so that the pin set on release is where the
                // arm stopped.
                concreteMixerArmJoint.useLimits = false;

                currentTargetYArmJoint = concreteMixerArmJoint.angle;

            }
            else
            {

                // With no input, min and max are set to the same angle, which holds the joint in
                // place.
                JointLimits limits = new JointLimits();
                limits.min = currentTargetYArmJoint;
                limits.max = currentTargetYArmJoint;
                concreteMixerArmJoint.limits = limits;
                concreteMixerArmJoint.useLimits = true;
            }
        }
        concreteMixerArmJoint.motor = motor;
    }

    //2nd component
    private void HandleConcreteMixerArmJointTwo()
    {
        if (concreteMixerArmJointTwo == null)
        {
            return;
        }

        JointMotor motor = concreteMixerArmJointTwo.motor;


        {
            // This joint does not switch its limits off while driven; it puts back arm2Limits, so
            // it still stops at its configured range.
            if (cInput.GetAxis("Vertical") != 0)
            {
                concreteMixerArmJointTwo.limits = arm2Limits;

                // The two minus signs cancel: Vertical 1 gives +10 and Vertical -1 gives -10.
                motor.targetVelocity = -cInput.GetAxis("Vertical") * -10f;
                isMovingMechanism = true;
                currentTargetYArmJointTwo = concreteMixerArmJointTwo.angle;
            }
            else
            {


                JointLimits limits = new JointLimits();
                limits.min = currentTargetYArmJointTwo;
                limits.max = currentTargetYArmJointTwo;
                concreteMixerArmJointTwo.limits = limits;

            }
            // The motor is copied from the joint each frame, so this clears a velocity left over
            // from a frame when input was held.
            if (cInput.GetAxis("Vertical") == 0 && motor.targetVelocity != 0.0f)
            {

                motor.targetVelocity = 0.0f;

            }

            // The fuel check comes after the input handling, so with no fuel the limits and the
            // remembered angle still update but the motor gets no velocity.
            if (fuel.durability <= 0f)
            {
                motor.targetVelocity = 0;
            }

            concreteMixerArmJointTwo.motor = motor;
        }
    }

    //3rd component
    private void HandleConcreteMixerArmJointThree()
    {
        if (concreteMixerArmJointThree == null)
        {
            return;
        }

        JointMotor motor = concreteMixerArmJointThree.motor;

        // Q drives the joint at +10 and E at -10; because of the else-if, Q wins when both are
        // held.
        if (cInput.GetButton("FunctionQ"))
        {
            concreteMixerArmJointThree.limits = arm3Limits;
            motor.targetVelocity = 10f;
            isMovingMechanism = true;
            currentTargetYArmJointThree = concreteMixerArmJointThree.angle;
        }
        else if (cInput.GetButton("FunctionE"))
        {
            concreteMixerArmJointThree.limits = arm3Limits;
            motor.targetVelocity = -10f;
            isMovingMechanism = true;
            currentTargetYArmJointThree = concreteMixerArmJointThree.angle;
        }
        else
        {
            // On release the velocity is set to zero and the joint is pinned at its last angle.
            motor.targetVelocity = 0;

            JointLimits limits = new JointLimits();
            limits.min = currentTargetYArmJointThree;
            limits.max = currentTargetYArmJointThree;
            concreteMixerArmJointThree.limits = limits;
        }
        concreteMixerArmJointThree.motor = motor;
    }
}
