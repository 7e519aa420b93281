/*
 * Adds a tracked excavator to the shared vehicle physics, using the same "FunctionTab" switch
 * between driving and operating. Each update calls CheckFuelState with the crawler's fuel and runs
 * the base update. Then, for the player-controlled crawler in active play, it either drives the
 * two track sides separately from the axes or brakes every wheel and works the turret, boom and
 * rope. Driving turns the two axes into left and right track torques, wears both tracks and the
 * fuel, and eases two lever models toward ±12 degrees. The boom is pinned at a remembered angle
 * when idle, and UpdateWheels scrolls the track textures with wheel rpm.
 */
using UnityEngine;

public class CrawlerPhysics : CarPhysics
{

    public ParticleSystem engineParticles;

    //Joints
    private JointLimits arm1Limits;

    /// <summary>
    /// Angle that the boom joint is pinned to when idle; it is set in LoadStartPositions and
    /// follows the joint on each frame the boom moves.
    /// </summary>
    private float excavatorArm1JointLastAngle = 0;

    //Track of the crawler
    public MeshRenderer trackLeft;
    public MeshRenderer trackRight;

    //Crawler track durability
    public DamageCarPart leftCrawlerTrackDamagePart;
    public DamageCarPart rightCrawlerTrackDamagePart;

    public DamageCarPart fuelCrawler;


    //Rope
    public UltimateRope ultimateRope;

    /// <summary>
    /// Which direction each track side is set to this frame; cleared at the start of
    /// HandleCrawlerMove and used to choose lever angles, wear and which sides get torque.
    /// </summary>
    private bool leftForward = false;
    private bool rightForward = false;
    private bool leftBack = false;
    private bool rightBack = false;

    /// <summary>
    /// Smoothed lever angles; they and the SmoothDamp velocities below have to last between frames
    /// so the easing carries on.
    /// </summary>
    private float curRR = 0.0f;
    private float curLR = 0.0f;

    private float lVel = 0.0f;
    private float rVel = 0.0f;

    //2nd
    public HingeJoint excavatorTurretJoint;
    public HingeJoint excavatorArm1Joint;
    public GameObject excavatorLeftLever;
    public GameObject excavatorRightLever;
    private float excavatorShovelRotation = 0f;
    public GameObject excavatorShovel;

    private float lastShoverRotation;
    private DamageCarPart excavatorShovelDamagePart;

    public GameObject excavatorDirt;
    /// <summary>
    /// Private and never read.
    /// </summary>
    private bool holeDropped = true;
    public ParticleSystem excavatorSandParticle;

    private float excavatorFullness = 0;
    private bool holeDigged = false;

    private float sandAmount = 0f;
    private HingeJoint excavatorShovelJoint;
    private float excavatorDrag = 1f;

    public override void VehicleLogicUpdate()
    {
        CheckFuelState(fuelCrawler);


        base.VehicleLogicUpdate();
        // The crawler logic runs only for this vehicle type, when it is player controlled and play
        // is active; otherwise all operations are stopped.
        if (vehicleType == VehicleTypes.Crawler && isPlayerControlled && !GameController.isPaused && GameController.state == GameController.States.Playing)
        {
            if (isMovingMode)
            {
                HandleCrawlerMove();
                StopCrawlerOperations();

            }

            else
            {
                // In working mode every wheel on both sides gets a fixed brake torque and no
                // drive.
                foreach (WheelCollider col in WColLeft)
                {
                    col.brakeTorque = 1110;
                    col.motorTorque = 0;
                }
                foreach (WheelCollider col in WColRight)
                {
                    col.brakeTorque = 1110;
                    col.motorTorque = 0;
                }

                HandleCrawlerTurret();
                HandleRope();
            }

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


            // This runs after StopCrawlerOperations has set emission to zero in driving mode, so
            // in the end the engine particles depend only on outOfFuel.
            if (outOfFuel)
                engineParticles.emissionRate = 0;
            else
                engineParticles.emissionRate = 30;
        }
        else
        {
            StopCrawlerOperations();
        }
    }

    void Awake()
    {

        ultimateRope.Regenerate(false);
    }

    /// <summary>
    /// Saves the boom's configured limits, which are put back whenever the boom is driven.
    /// </summary>
    public override void Init()
    {
        base.Init();
        arm1Limits = excavatorArm1Joint.limits;
    }

    /// <summary>
    /// After the base resets the start positions, the boom is pinned at its current angle.
    /// </summary>
    public override void LoadStartPositions()
    {
        base.LoadStartPositions();
        excavatorArm1JointLastAngle = excavatorArm1Joint.angle;

        JointLimits val = new JointLimits();
        val.min = excavatorArm1JointLastAngle;
        val.max = excavatorArm1JointLastAngle;

        excavatorArm1Joint.limits = val;
    }

    /// <summary>
    /// Stops the turret motor and pins the boom at its remembered angle with zero velocity; it also
    /// turns off the engine particles.
    /// </summary>
    private void StopCrawlerOperations()
    {
        engineParticles.emissionRate = 0;

        JointMotor tmpExcavatorTurretMotor = excavatorTurretJoint.motor;
        tmpExcavatorTurretMotor.targetVelocity = 0;
        excavatorTurretJoint.motor = tmpExcavatorTurretMotor;


        JointMotor tmpExcavatorArmMotor = excavatorArm1Joint.motor;

        JointLimits val = new JointLimits();
        val.min = excavatorArm1JointLastAngle;
        val.max = excavatorArm1JointLastAngle;

        excavatorArm1Joint.limits = val;

        tmpExcavatorArmMotor.targetVelocity = 0;
        excavatorArm1Joint.motor = tmpExcavatorArmMotor;
    }

    private void HandleCrawlerMove()
    {

        float leverAngleR = 0.0f;

        float leverAngleL = 0.0f;

        leftForward = false;
        rightForward = false;
        leftBack = false;
        rightBack = false;

        float RValue = 0;
        float LValue = 0;

        // If either track or the fuel has run out, every wheel gets zero brake and zero motor
        // torque and the method returns, so the crawler rolls freely and the levers stay where
        // they last were.
        if (leftCrawlerTrackDamagePart.durability <= 0f || rightCrawlerTrackDamagePart.durability <= 0f || fuelCrawler.durability <= 0f)
        {
            foreach (WheelCollider col in WColLeft)
            {
                col.brakeTorque = 0;
                col.motorTorque = 0;
            }
            foreach (WheelCollider col in WColRight)
            {
                col.brakeTorque = 0;
                col.motorTorque = 0;
            }
            return;
        }
        //Hard turn left
        if (cInput.GetAxis("Vertical") == 0)
        {
            // With no forward input the tracks turn in opposite directions at full value; a
            // negative Horizontal value turns left and a positive one turns right.
            if (cInput.GetAxis("Horizontal") < 0)
            {
                leftBack = true;
                rightForward = true;
                RValue = 1;
                LValue = -1;
            }

            //Hard turn right
            if (cInput.GetAxis("Horizontal") > 0)
            {
                rightBack = true;
                leftForward = true;
                RValue = -1;
                LValue = 1;
            }
        }

        // When Vertical is held, both sides turn the same way. Going straight gives both sides the
        // raw axis value, while any steering gives fixed values with the inner side at half:
        // Vertical > 0 with Horizontal < 0 gives right 1 and left 0.5.
        if (cInput.GetAxis("Vertical") != 0)
        {

            if (cInput.GetAxis("Horizontal") == 0)
            {
                rightForward = true;
                leftForward = true;
                RValue = (cInput.GetAxis("Vertical"));
                LValue = (cInput.GetAxis("Vertical"));
            }
            else
            {
                if (cInput.GetAxis("Vertical") > 0)
                {

                    rightForward = true;
                    leftForward = true;

                    if (cInput.GetAxis("Horizontal") < 0)
                    {
                        RValue = 1;
                        LValue = 0.5f;
                    }

                    if (cInput.GetAxis("Horizontal") > 0)
                    {
                        RValue = 0.5f;
                        LValue = 1;
                    }

                }
                if (cInput.GetAxis("Vertical") < 0)
                {
                    rightBack = true;
                    leftBack = true;

                    if (cInput.GetAxis("Horizontal") < 0)
                    {
                        RValue = -1f;
                        LValue = -0.5f;
                    }
                    if (cInput.GetAxis("Horizontal") > 0)
                    {
                        RValue = -0.5f;
                        LValue = -1;
                    }
                }
            }
        }

        // Each direction that is set drains fuel and wears both tracks, so any move with two
        // directions set costs twice per frame: going straight calls DamageOverTime(0.5) on each
        // track twice and DamageOverTime(1) on the fuel twice.
        if (leftForward)
        {
            leverAngleL = 12;
            leftCrawlerTrackDamagePart.DamageOverTime(0.5f);
            rightCrawlerTrackDamagePart.DamageOverTime(0.5f);

            leftCrawlerTrackDamagePart.DamageRandom(34f);
            rightCrawlerTrackDamagePart.DamageRandom(34f);
            fuelCrawler.DamageOverTime(1f);
        }
        if (leftBack)
        {
            fuelCrawler.DamageOverTime(1f);
            leftCrawlerTrackDamagePart.DamageRandom(34f);
            rightCrawlerTrackDamagePart.DamageRandom(34f);

            leftCrawlerTrackDamagePart.DamageOverTime(0.5f);
            rightCrawlerTrackDamagePart.DamageOverTime(0.5f);

            leverAngleL = -12;
        }
        if (rightForward)
        {
            fuelCrawler.DamageOverTime(1f);
            leftCrawlerTrackDamagePart.DamageOverTime(0.5f);
            rightCrawlerTrackDamagePart.DamageOverTime(0.5f);

            leftCrawlerTrackDamagePart.DamageRandom(34f);
            rightCrawlerTrackDamagePart.DamageRandom(34f);

            leverAngleR = 12;
        }
        if (rightBack)
        {
            fuelCrawler.DamageOverTime(1f);
            leftCrawlerTrackDamagePart.DamageOverTime(0.5f);
            rightCrawlerTrackDamagePart.DamageOverTime(0.5f);

            leftCrawlerTrackDamagePart.DamageRandom(34f);
            rightCrawlerTrackDamagePart.DamageRandom(34f);

            leverAngleR = -12;
        }


        // Torque is the side's value × maxAccel × speedModifier, so a side at 0.5 gets half the
        // torque of a side at 1.
        foreach (WheelCollider col in WColLeft)
        {
            col.brakeTorque = 0;
            col.motorTorque = LValue * maxAccel * speedModifier;
        }

        foreach (WheelCollider col in WColRight)
        {
            col.brakeTorque = 0;
            col.motorTorque = RValue * maxAccel * speedModifier;
        }

        // A side with no direction set gets no torque, and its lever target goes back to 0.
        if (!rightForward && !rightBack)
        {
            leverAngleR = 0;
            
            foreach (WheelCollider col in WColRight)
            {
                col.brakeTorque = 0;
                col.motorTorque = 0;
            }
        }
        if (!leftForward && !leftBack)
        {
            leverAngleL = 0;
            foreach (WheelCollider col in WColLeft)
            {
                col.brakeTorque = 0;
                col.motorTorque = 0;
            }
        }

        // SmoothDamp with a 0.5 s smoothing time eases each lever toward its target, so the lever
        // tilts gradually instead of jumping.
        curRR = Mathf.SmoothDamp(curRR, leverAngleR, ref rVel, 0.5f);
        curLR = Mathf.SmoothDamp(curLR, leverAngleL, ref lVel, 0.5f);

        excavatorRightLever.transform.localEulerAngles = new Vector3(curRR, 0f, 0f);
        excavatorLeftLever.transform.localEulerAngles = new Vector3(curLR, 0f, 0f);
    }

    /// <summary>
    /// Returns if either the turret or the boom joint is missing, so neither one is driven.
    /// </summary>
    private void HandleCrawlerTurret()
    {
        if (excavatorTurretJoint == null)
        {
            return;
        }

        if (excavatorArm1Joint == null)
        {
            return;
        }


        JointMotor excavatorTurretMotor = excavatorTurretJoint.motor;

        // Full Horizontal input gives the turret ±14 degrees per second; this code does not change
        // the turret's limits.
        excavatorTurretMotor.targetVelocity = cInput.GetAxis("Horizontal") * 14f;

        if (fuelCrawler.durability <= 0f)
        {
            excavatorTurretMotor.targetVelocity = 0;
        }

        else
        {
            if (cInput.GetAxis("Horizontal") != 0)
            {
                isMovingMechanism = true;
                fuelCrawler.DamageOverTime(1f);
            }
        }
        excavatorTurretJoint.motor = excavatorTurretMotor;


        JointMotor excavatorArmMotor = excavatorArm1Joint.motor;
        // While the boom is driven it uses its configured limits again and tracks its angle so the
        // pin set on release is exact. The minus sign means Vertical 1 gives -7, and each frame of
        // movement drains fuel.
        if (cInput.GetAxis("Vertical") != 0)
        {

            excavatorArm1Joint.limits = arm1Limits;

            excavatorArmMotor.targetVelocity = -cInput.GetAxis("Vertical") * 7;
            isMovingMechanism = true;
            excavatorArm1JointLastAngle = excavatorArm1Joint.angle;
            fuelCrawler.DamageOverTime(1f);
        }
        else
        {
            JointLimits val = new JointLimits();
            val.min = excavatorArm1JointLastAngle;
            val.max = excavatorArm1JointLastAngle;
            excavatorArm1Joint.limits = val;
        }

        // The motor is copied from the joint each frame, so this clears a velocity left over from
        // the last frame when input was held.
        if (cInput.GetAxis("Vertical") == 0 && excavatorArmMotor.targetVelocity != 0.0f)
        {

            excavatorArmMotor.targetVelocity = 0.0f;

        }

        // The fuel check comes last, so with no fuel the limits and angle still update but the
        // motor gets no velocity.
        if (fuelCrawler.durability <= 0f)
        {
            excavatorArmMotor.targetVelocity = 0;

        }

        excavatorArm1Joint.motor = excavatorArmMotor;

    }


    //3rd component
    //Last hook crawler third component.
    private void HandleRope()
    {

        // Function0 lets out 6 units per second. The check takes off this frame's step and a
        // 1-unit margin, so with ExtensibleLength 20 and deltaTime 0.02 a step is allowed only
        // below 18.88, which keeps the extension under 19.
        if (cInput.GetButton("Function0"))
        {
            if (ultimateRope.m_fCurrentExtension < ultimateRope.ExtensibleLength - 6 * Time.deltaTime - 1f)
            {

                ultimateRope.ExtendRope(UltimateRope.ERopeExtensionMode.LinearExtensionIncrement, 6 * Time.deltaTime);
                isMovingMechanism = true;
            }
        }

        // Function1 pulls in at 2 units per second and stops above 2 units: with deltaTime 0.02 a
        // step is allowed only above 2.04, so the extension stays above 2.
        if (cInput.GetButton("Function1"))
        {
            if (ultimateRope.m_fCurrentExtension > 2 + 2f * Time.deltaTime)
            {

                ultimateRope.ExtendRope(UltimateRope.ERopeExtensionMode.LinearExtensionIncrement, -2 * Time.deltaTime);
                isMovingMechanism = true;
            }
        }
    }

    /// <summary>
    /// Replaces the base wheel update instead of calling it. Each track texture scrolls by the rpm
    /// of the first wheel on its side: 100 rpm at deltaTime 0.02 moves the x offset by -0.02 per
    /// frame.
    /// </summary>
    protected override void UpdateWheels()
    {
        foreach (WheelData wheel in wheels)
        {
            if (trackLeft != null && WColLeft[0] == wheel.col)
                trackLeft.material.mainTextureOffset = new Vector2(trackLeft.material.mainTextureOffset.x - wheel.col.rpm * Time.deltaTime * 0.01f, 0);

            if (trackRight != null && WColRight[0] == wheel.col)
                trackRight.material.mainTextureOffset = new Vector2(trackRight.material.mainTextureOffset.x - wheel.col.rpm * Time.deltaTime * 0.01f, 0);

            // Wheel particles switch on above 0.1 squared speed and off below it; at exactly 0.1
            // they are left as they were.
            if (wheel.particles != null)
            {
                if (rigidbody.velocity.sqrMagnitude > 0.1f)
                    wheel.particles.emissionRate = 30;
            }

            if (wheel.particles != null)
            {
                if (rigidbody.velocity.sqrMagnitude < 0.1f)
                    wheel.particles.emissionRate = 0;
            }
        }
    }
}
