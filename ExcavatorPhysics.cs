/*
 * Drives a tracked excavator on top of CarPhysics, and each update runs either a driving mode or a
 * digging mode. In driving mode, HandleExcavatorMove turns the two input axes into wheel torque
 * for each side and animates the levers, while the arm motors are held stopped. In digging mode
 * the wheels are braked, and the arm, turret and shovel handlers run in that order. FunctionTab
 * switches modes: it adds a FixedJoint that holds the body while digging and destroys it when
 * driving resumes. The shovel fills from diggable ground found by short raycasts, then empties and
 * drops the dug amount onto the land below; fuel durability at or below zero stops each motor.
 */
using UnityEngine;

public class ExcavatorPhysics : CarPhysics
{
		public MeshRenderer trackLeft;
		public MeshRenderer trackRight;
		public DamageCarPart leftExcavatorTrackDamagePart;
		public DamageCarPart rightExcavatorTrackDamagePart;
		public DamageCarPart fuelExcavator;
		public GameObject projectedTextureContainer;

		/// <summary>
		/// Direction flags for each track, cleared at the start of every HandleExcavatorMove; they
		/// set the lever targets and decide fuel use and track wear.
		/// </summary>
		bool leftForward = false;
		bool rightForward = false;
		bool leftBack = false;
		bool rightBack = false;
		/// <summary>
		/// Current lever angles and their SmoothDamp velocities, kept across updates so the levers
		/// ease toward ±12 or 0.
		/// </summary>
		float curRR = 0;
		float curLR = 0;
		float lVel = 0;
		float rVel = 0;

		public  HingeJoint excavatorArm;
		/// <summary>
		/// Angle the second arm joint is pinned to by setting both of its limits to this value
		/// whenever the joint should hold still.
		/// </summary>
		float excavatorArm1JointLastAngle = 0;
		float excavatorArm1JointLastAngleDig = 0;
		/// <summary>
		/// The joint's own limits, captured in Init and restored whenever the second arm joint is
		/// allowed to move.
		/// </summary>
		JointLimits arm1Limits;
		public  HingeJoint excavatorTurretJoint;
		public  HingeJoint excavatorArm1Joint;

		public  GameObject excavatorLeftLever;
		public  GameObject excavatorRightLever;
		/// <summary>
		/// Shovel hinge spring target in degrees, stepped by E and Q until it passes 45 or -55.
		/// </summary>
		public float excavatorShovelRotation = 0f;
		public  GameObject excavatorShovel;
		/// <summary>
		/// Shovel target from the previous update; the difference shows whether the shovel is
		/// curling this frame.
		/// </summary>
		public float lastShoverRotation = 0f;
		DamageCarPart excavatorShovelDamagePart;

		public  GameObject excavatorDirt;
		public ParticleSystem excavatorSandParticle;
		public ParticleSystem engineParticles;
		/// <summary>
		/// Shovel load from 0 upward; it rises 5 per second while digging and falls 1 per second
		/// while dropping.
		/// </summary>
		float excavatorFullness = 0;

		/// <summary>
		/// Set when the shovel should empty, and cleared only when the load reaches zero.
		/// </summary>
		bool isExcavatorDropping = false;
		/// <summary>
		/// holeDigged limits Dig to one call per load, holeDropped limits Drop to one call, and
		/// sandAmount carries Dig's result to Drop.
		/// </summary>
		bool holeDigged = false;
		float sandAmount = 0;

		float excavatorDrag = 1.0f;
		HingeJoint excavatorShovelJoint;
		bool holeDropped = true;
		public GameObject digCastSpot;

		/// <summary>
		/// Exists only in digging mode; the FunctionTab toggle adds it and destroys it.
		/// </summary>
		FixedJoint temporaryJoint;

		public override void VehicleLogicUpdate ()
		{
			CheckFuelState(fuelExcavator);

				base.VehicleLogicUpdate ();
				//update excavator
				if (vehicleType == CarPhysics.VehicleTypes.Excavator && isPlayerControlled && !GameController.isPaused && GameController.state == GameController.States.Playing) {
						if (isMovingMode) {
								HandleExcavatorMove ();
								// While driving, the arm motors are zeroed and the second arm
								// joint is pinned at its last angle.
								StopExcavatorOperations ();

								projectedTextureContainer.SetActive (false);
						} else {
							projectedTextureContainer.SetActive(true);

								//disable normal motor
							foreach (WheelCollider col in WColLeft) {
								// Brake torque 1110 with no motor torque keeps the tracks still
								// while the turret and arm are worked.
								col.brakeTorque = 1110;
								col.motorTorque = 0;
							}
							foreach (WheelCollider col in WColRight) {
								col.brakeTorque = 1110;
								col.motorTorque = 0;
							}

								HandleExcavatorArm ();
								HandleExcavatorTurret ();
								HandleExcavatorShovel ();
						}

						// A FixedJoint with no connected body fixes the excavator to the world;
						// destroying it lets the tracks move the body again.
						if(cInput.GetButtonUp("FunctionTab")) {
							if(isMovingMode) {
								if(temporaryJoint == null) {
									temporaryJoint = gameObject.AddComponent<FixedJoint>();
								}
								isMovingMode = false;
							} else {
								if(temporaryJoint != null) {
									Destroy(temporaryJoint);
								}
								isMovingMode = true;
							}

						}

						// Runs after the mode branch, so engine smoke follows the fuel state even
						// though StopExcavatorOperations cleared it.
						if(outOfFuel) {
							engineParticles.emissionRate = 0f;
						} else {
							engineParticles.emissionRate = 30f;
						}
				
				} else {
						// Not player controlled, paused or not playing: all arm motors and the
						// particles are stopped.
						StopExcavatorOperations ();
						projectedTextureContainer.SetActive(false);
				}	
		}

	/// <summary>
	/// Tank steering. Turning in place runs the tracks at +1 and -1, and straight travel gives both
	/// tracks the raw Vertical value. With both axes set, the inner track gets half power; for
	/// example, Vertical 1 and Horizontal -1 give right 1 and left 0.5.
	/// </summary>
	void HandleExcavatorMove ()
	{
				float leftLeverAngle = 0;
				float rightLeverAngle = 0;

				leftForward = false;
				rightForward = false;
				leftBack = false;
				rightBack = false;

				// These values set the wheel torque. leftLeverAngle and rightLeverAngle only feed
				// the lever animation, at ±12 degrees.
				float rightTrackPower = 0;
				float leftTrackPower = 0;

				// A broken track or empty fuel releases both brakes and motors, so the body rolls
				// freely, and the levers are left unchanged.
				if (leftExcavatorTrackDamagePart.durability <= 0 || rightExcavatorTrackDamagePart.durability <= 0 || fuelExcavator.durability <= 0) {
						foreach (WheelCollider col in WColLeft) {
								col.brakeTorque = 0;
								col.motorTorque = 0;
						}
						foreach (WheelCollider col in WColRight) {
								col.brakeTorque = 0;
								col.motorTorque = 0;
						}
						return;
				}

				if (cInput.GetAxis ("Vertical") == 0) {
						if (cInput.GetAxis ("Horizontal") < 0) {
								leftBack = true;
								rightForward = true;
								rightTrackPower = 1;
								leftTrackPower = -1;
						}
						if (cInput.GetAxis ("Horizontal") > 0) {
								rightBack = true;
								leftForward = true;
								rightTrackPower = -1;
								leftTrackPower = 1;
						}
				}

				// Straight travel sets the forward flags for either sign of Vertical, while the
				// torque carries the sign.
				if (cInput.GetAxis ("Vertical") != 0) {
						if (cInput.GetAxis ("Horizontal") == 0) {
								rightForward = true;
								leftForward = true;
								rightTrackPower = (cInput.GetAxis ("Vertical"));
								leftTrackPower = (cInput.GetAxis ("Vertical"));
						} else {
								// With both axes set, only their signs matter, so partial stick
								// values still give full or half power.
								if (cInput.GetAxis ("Vertical") > 0) {
										rightForward = true;
										leftForward = true;
										if (cInput.GetAxis ("Horizontal") < 0) {
												rightTrackPower = 1;
												leftTrackPower = 0.5f;
										}
										if (cInput.GetAxis ("Horizontal") > 0) {
												rightTrackPower = 0.5f;
												leftTrackPower = 1;
										}
								}
								if (cInput.GetAxis ("Vertical") < 0) {
										rightBack = true;
										leftBack = true;
										if (cInput.GetAxis ("Horizontal") < 0) {
												rightTrackPower = -1;
												leftTrackPower = -0.5f;
										}
										if (cInput.GetAxis ("Horizontal") > 0) {
												rightTrackPower = -0.5f;
												leftTrackPower = -1;
										}
								}
						}
				}

				// Any input sets exactly two of the four flags, so each such update applies the
				// fuel and track wear calls twice.
				if (leftForward) {
						leftLeverAngle = 12;
						leftExcavatorTrackDamagePart.DamageOverTime (0.5f);
						rightExcavatorTrackDamagePart.DamageOverTime (0.5f);
						leftExcavatorTrackDamagePart.DamageRandom (34);
						rightExcavatorTrackDamagePart.DamageRandom (34);
						fuelExcavator.DamageOverTime(1f);
				}
				if (leftBack) {
						fuelExcavator.DamageOverTime(1f);
						leftExcavatorTrackDamagePart.DamageRandom (34);
						rightExcavatorTrackDamagePart.DamageRandom (34);
						leftExcavatorTrackDamagePart.DamageOverTime (0.5f);
						rightExcavatorTrackDamagePart.DamageOverTime (0.5f);
						leftLeverAngle = -12;
				}
				if (rightForward) {
						fuelExcavator.DamageOverTime(1f);
						leftExcavatorTrackDamagePart.DamageOverTime (0.5f);
						rightExcavatorTrackDamagePart.DamageOverTime (0.5f);
						leftExcavatorTrackDamagePart.DamageRandom (34);
						rightExcavatorTrackDamagePart.DamageRandom (34);
						rightLeverAngle = 12;
				}
				if (rightBack) {
						fuelExcavator.DamageOverTime(1f);
						leftExcavatorTrackDamagePart.DamageOverTime (0.5f);
						rightExcavatorTrackDamagePart.DamageOverTime (0.5f);
						leftExcavatorTrackDamagePart.DamageRandom (34);
						rightExcavatorTrackDamagePart.DamageRandom (34);
						rightLeverAngle = -12;
				}

				foreach (WheelCollider col in WColLeft) {
						col.brakeTorque = 0;
						// Torque equals direction times maxAccel times speedModifier. For example,
						// leftTrackPower 0.5, maxAccel 100 and speedModifier 1 give 50.
						col.motorTorque = leftTrackPower * maxAccel * speedModifier;
				}
				foreach (WheelCollider col in WColRight) {
						col.brakeTorque = 0;
						col.motorTorque = rightTrackPower * maxAccel * speedModifier;
				}

				// Zeroes a side with no flag, overriding the loop above; this happens only when
				// both axes are zero.
				if (!rightForward && !rightBack) {
						rightLeverAngle = 0;
						foreach (WheelCollider col in WColRight) {
								col.brakeTorque = 0;
								col.motorTorque = 0;
						}
				}

				if (!leftForward && !leftBack) {
						leftLeverAngle = 0;
						foreach (WheelCollider col in WColLeft) {
								col.brakeTorque = 0;
								col.motorTorque = 0;
						}
				}

				curRR = Mathf.SmoothDamp (curRR, rightLeverAngle, ref rVel, 0.5f);
				curLR = Mathf.SmoothDamp (curLR, leftLeverAngle, ref lVel, 0.5f);
				excavatorRightLever.transform.localEulerAngles = new Vector3 (curRR, 0, 0);
				excavatorLeftLever.transform.localEulerAngles = new Vector3 (curLR, 0, 0);
		}

		/// <summary>
		/// Drives the main arm at -25 while Function0 is held or +25 while Function1 is held, with
		/// Function0 taking priority; otherwise the target returns to zero.
		/// </summary>
		void HandleExcavatorArm ()
		{
				if (null == excavatorArm) {
						return;
				}
				JointMotor jMotor = excavatorArm.motor;

				if (fuelExcavator.durability <= 0) {
						jMotor.targetVelocity = 0;
						excavatorArm.motor = jMotor;
						return;
				}

				if (cInput.GetButton ("Function0")) {
						jMotor.targetVelocity = -25f;
						isMovingMechanism = true;
				} else if (cInput.GetButton ("Function1")) {
						jMotor.targetVelocity = 25f;
						isMovingMechanism = true;
				} else {
						if (jMotor.targetVelocity != 0f) {
								jMotor.targetVelocity = 0f;
						}
				}

				excavatorArm.motor = jMotor;	
		}

		/// <summary>
		/// Zeroes the turret and both arm motor targets and the particle rates, and pins the second
		/// arm joint by giving it equal min and max limits.
		/// </summary>
		void StopExcavatorOperations ()
		{
				engineParticles.emissionRate = 0f;
				excavatorSandParticle.emissionRate = 0f;
				JointMotor jMotor = excavatorTurretJoint.motor;
				jMotor.targetVelocity = 0f;
				excavatorTurretJoint.motor = jMotor;
				JointMotor jMotor1 = excavatorArm.motor;
				jMotor1.targetVelocity = 0f;
				excavatorArm.motor = jMotor1;
				JointMotor jMotor2 = excavatorArm1Joint.motor;
				jMotor2.targetVelocity = 0f;		
			JointLimits l = new JointLimits();
			l.min = excavatorArm1JointLastAngle;
			l.max = excavatorArm1JointLastAngle;
				excavatorArm1Joint.limits = l;
				excavatorArm1Joint.motor = jMotor2;
		}

		/// <summary>
		/// Captures the configured limits before any pinning replaces them.
		/// </summary>
		public override void Init ()
		{
				base.Init ();
				arm1Limits = excavatorArm1Joint.limits;
		}

		/// <summary>
		/// Pins the second arm joint at its angle at load time, so it holds there until Vertical
		/// input releases it.
		/// </summary>
		public override void LoadStartPositions ()
		{
				base.LoadStartPositions ();
				excavatorArm1JointLastAngle = excavatorArm1Joint.angle;
				JointLimits l = new JointLimits();
				l.min = excavatorArm1JointLastAngle;
				l.max = excavatorArm1JointLastAngle;
				excavatorArm1Joint.limits = l;
		}

		/// <summary>
		/// Horizontal turns the turret at 35 degrees per second per unit of axis, and Vertical
		/// moves the second arm joint at -25 per unit.
		/// </summary>
		void HandleExcavatorTurret ()
		{
				if (null == excavatorTurretJoint) {
						return;
				}

				if (null == excavatorArm1Joint) {
						return;
				}
		
				JointMotor jMotor = excavatorTurretJoint.motor;

				// The axis value is set first and replaced with zero when fuel is empty; fuel is
				// used only while the axis is nonzero.
				jMotor.targetVelocity = cInput.GetAxis ("Horizontal") * 35;

				if (fuelExcavator.durability <= 0) {
						jMotor.targetVelocity = 0;
				} else {
						if (cInput.GetAxis ("Horizontal") != 0f)
								isMovingMechanism = true;

						if (cInput.GetAxis ("Horizontal") != 0f)
								fuelExcavator.DamageOverTime (1f);
						
				}
		
				excavatorTurretJoint.motor = jMotor;
		
		
				JointMotor jMotor1 = excavatorArm1Joint.motor;
		
		
				// Moving restores the stored limits and records the angle each update, so
				// releasing pins the joint where it stopped; releasing at 30 sets both limits to
				// 30.
				if (cInput.GetAxis ("Vertical") != 0f) {
						excavatorArm1Joint.limits = arm1Limits;
						jMotor1.targetVelocity = -cInput.GetAxis ("Vertical") * 25f;
						isMovingMechanism = true;
						excavatorArm1JointLastAngle = excavatorArm1Joint.angle;
					
						if (cInput.GetAxis ("Vertical") != 0f)
								fuelExcavator.DamageOverTime (1f);


				} else {
						JointLimits l = new JointLimits ();
						l.min = excavatorArm1JointLastAngle;
						l.max = excavatorArm1JointLastAngle;
						excavatorArm1Joint.limits = l;
				}

				// When Vertical is zero this also clears the -3 target that the shovel handler set
				// in the previous update.
				if (cInput.GetAxis ("Vertical") == 0f && jMotor1.targetVelocity != 0f) {
						jMotor1.targetVelocity = 0f;
				}
		
				if (fuelExcavator.durability <= 0) {
						jMotor1.targetVelocity = 0;
				}
				
				excavatorArm1Joint.motor = jMotor1;
		}

		/// <summary>
		/// Runs after the turret handler, so its -3 push on the second arm lasts until the next
		/// update. Caches the hinge and damage part, applies E and Q, then uses raycasts to decide
		/// dig particles, filling, the single Dig per load and the drop that ends in Drop.
		/// </summary>
		void HandleExcavatorShovel ()
		{
				if (null == excavatorShovelJoint) {
						excavatorShovelJoint = excavatorShovel.GetComponent<HingeJoint> ();
				}

				JointSpring spring = excavatorShovelJoint.spring;


				if (null == excavatorShovelDamagePart) {
						excavatorShovelDamagePart = excavatorShovel.GetComponent<DamageCarPart> ();
				}
				// Scales the dirt mesh depth by the load, capped at 1; at 0 the mesh is hidden.
				excavatorDirt.transform.localScale = new Vector3 (excavatorDirt.transform.localScale.x, excavatorDirt.transform.localScale.y, Mathf.Min (excavatorFullness, 1));

				if (excavatorFullness <= 0) {
						excavatorDirt.renderer.enabled = false;
				} else {
						excavatorDirt.renderer.enabled = true;
				}
		
		
				if (excavatorShovel == null) {
						return;
				}
		
				// Applied before input changes the target, so the hinge follows the previous
				// update's value.
				spring.targetPosition = excavatorShovelRotation;
				excavatorShovelJoint.spring = spring;

				// While held, each of E and Q wears the shovel by 3 and the fuel by 1; E raises
				// the target 30 degrees per second and Q lowers it.
				if (!(excavatorShovelDamagePart.durability <= 0 || fuelExcavator.durability <= 0)) {
						if (cInput.GetButton ("FunctionE")) {
								excavatorShovelDamagePart.DamageOverTime (3f);
								fuelExcavator.DamageOverTime (1f);
								if (excavatorShovelRotation < 45) {
										excavatorShovelRotation += 30 * Time.deltaTime;
								}
								isMovingMechanism = true;
						}
						if (cInput.GetButton ("FunctionQ")) {
								excavatorShovelDamagePart.DamageOverTime (3f);
								fuelExcavator.DamageOverTime (1f);
								if (excavatorShovelRotation > -55) {
										excavatorShovelRotation -= 30 * Time.deltaTime;
								}
								isMovingMechanism = true;
						}
				}
		
		
		

				Debug.DrawRay (digCastSpot.transform.position, -digCastSpot.transform.forward, new Color (1, 0, 0));
				Debug.DrawRay (digCastSpot.transform.position, -digCastSpot.transform.forward - digCastSpot.transform.up, new Color (0, 1, 0));
				Debug.DrawRay (digCastSpot.transform.position, -Vector3.up, new Color (0, 0, 1));

				Ray ray = new Ray (digCastSpot.transform.position, -digCastSpot.transform.forward);
				Ray ray2 = new Ray (digCastSpot.transform.position, -digCastSpot.transform.forward - digCastSpot.transform.up);
				Ray ray3 = new Ray (digCastSpot.transform.position, -Vector3.up);
				RaycastHit hit = new RaycastHit ();
				RaycastHit obstacleHit = new RaycastHit ();
		
				// Straight down from the shovel: a hit on layers 18 or 8 within 22, or any
				// collider within 2.3, prevents dropping.
				Ray shovelRay = new Ray (excavatorShovel.transform.position, -Vector3.up);
		
				bool shovelOnGround = Physics.Raycast (shovelRay, out hit, 22f, 1 << 18 | 1 << 8);
				bool shovelObstacle = Physics.Raycast (shovelRay, out obstacleHit, 2.3f);

				// Three rays are tried in turn (backward, backward-down, world down), each 1 unit
				// long against layers 17 and 9; the first hit wins.
				bool digPossible = Physics.Raycast (ray, out hit, 1f, 1 << 17 | 1 << 9);
				if (!digPossible) {
						digPossible = Physics.Raycast (ray2, out hit, 1f, 1 << 17 | 1 << 9);
				}
				if (!digPossible) {
						digPossible = Physics.Raycast (ray3, out hit, 1f, 1 << 17 | 1 << 9);
				}
		
				// Arm squared speed over 0.1 or a shovel change over 0.1 degrees shows dig
				// particles and sets shovelDrag to 0.2.
				if (digPossible) {
						if (excavatorArm.rigidbody.velocity.sqrMagnitude > 0.1f || Mathf.Abs (excavatorShovelRotation - lastShoverRotation) > 0.1f) {
								shovelDigParticle.emissionRate = 80;
								shovelDrag = 0.2f;
						} else {
								shovelDigParticle.emissionRate = 0;
								shovelDrag = 1.0f;
						}
				} else {
						shovelDigParticle.emissionRate = 0;
						shovelDrag = 1.0f;
				}
		
		
				// Filling uses only layer 17, and the first ray reaches 2 units.
				bool findDiggableGround = Physics.Raycast (ray, out hit, 2f, 1 << 17);
				if (!findDiggableGround) {
						findDiggableGround = Physics.Raycast (ray2, out hit, 1f, 1 << 17);
				}
				if (!findDiggableGround) {
						findDiggableGround = Physics.Raycast (ray3, out hit, 1f, 1 << 17);
				}
		
				if (findDiggableGround) {
						// Filling needs the shovel to curl by more than 0.02 per update or the arm
						// motor target to be above 1, as it is while Function1 is held.
						if (excavatorShovelRotation - lastShoverRotation > 0.02f || excavatorArm.motor.targetVelocity > 1f) {
								if (excavatorShovelRotation - lastShoverRotation > 0.02f) {
										// Curling releases the second arm, drives it at -3 and
										// records its angle for the next pin.
										JointMotor jMotor1 = excavatorArm1Joint.motor;
										excavatorArm1Joint.limits = arm1Limits;
										excavatorArm1JointLastAngle = excavatorArm1Joint.angle;
										jMotor1.targetVelocity = -3f;
										excavatorArm1Joint.motor = jMotor1;
								}

								DiggableLandController diggableLand = hit.collider.gameObject.GetComponent<DiggableLandController> ();

								if (excavatorFullness < 1 && null != diggableLand && diggableLand.isDiggable) {
										// At 5 per second the load passes 0.75 after about 0.15
										// seconds of digging.
										excavatorFullness += Time.deltaTime * 5;
								}

								// Dig runs once per load, when the load first passes 0.75.
								if (!holeDigged && excavatorFullness > 0.75f) {
										holeDigged = true;
										holeDropped = false;

										if (null != diggableLand && diggableLand.isDiggable) {
												sandAmount = diggableLand.Dig (hit.point, 1.0f);
										}
								}		
						}
				}
		
		
				// Once started, dropping continues until the load reaches zero, even if ground is
				// found again.
				if (excavatorFullness > 0.2f && !shovelOnGround && !findDiggableGround && !shovelObstacle) {
						isExcavatorDropping = true;
				}
		
				// At empty, a pending Drop goes to the land below the shovel on layers 17 or 9.
				// holeDropped is set either way, so Drop runs only once.
				if (excavatorFullness <= 0) {
						isExcavatorDropping = false;
						holeDigged = false;

						if (!holeDropped && Physics.Raycast (shovelRay, out hit, 22f, 1 << 17 | 1 << 9)) {
								DiggableLandController diggableLand = hit.collider.gameObject.GetComponent<DiggableLandController> ();
								if (null != diggableLand) {
										// Progress is reported with sandAmount truncated to an
										// int.
										diggableLand.SendMessage ("OnAddDigProgress", (int)sandAmount, SendMessageOptions.DontRequireReceiver);
										diggableLand.Drop (hit.point, sandAmount);
								}
						}
						holeDropped = true;
				}
		
				if (isExcavatorDropping) {
						// Falling 1 per second, a load of 1 empties in about a second.
						excavatorFullness -= Time.deltaTime;
						excavatorSandParticle.emissionRate = 90;
				} else {
						excavatorSandParticle.emissionRate = 0;
				}
		
				// Stored last so the next update's curl checks compare against this target.
				lastShoverRotation = excavatorShovelRotation;
		}

		/// <summary>
		/// Scrolls each track texture from its side's first wheel by rpm × deltaTime × 0.01; for
		/// example, 100 rpm over 0.02 seconds moves it 0.02. Wheel particles emit 30 above squared
		/// speed 0.1 and stop below it.
		/// </summary>
		protected override void UpdateWheels ()
		{
				foreach (WheelData w in wheels) {
						if (trackLeft != null && WColLeft [0] == w.col) {
								trackLeft.material.mainTextureOffset = new Vector2 (0,
			                                                 trackLeft.material.mainTextureOffset.y - w.col.rpm * Time.deltaTime * 0.01f);
						}
						if (trackRight != null && WColRight [0] == w.col) {
								trackRight.material.mainTextureOffset = new Vector2 (0, trackRight.material.mainTextureOffset.y - w.col.rpm * Time.deltaTime * 0.01f);
						}

						if (w.particles != null) {
								if (rigidbody.velocity.sqrMagnitude > 0.1f) {
										w.particles.emissionRate = 30;
								}
						}

						if (w.particles != null) {
								if (rigidbody.velocity.sqrMagnitude < 0.1f) {
										w.particles.emissionRate = 0;
								}
						}	
				}
		}
}
