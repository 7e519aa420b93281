/*
 * Each frame, after the base vehicle update, player input drives the forklift's lift and arm, but
 * only while the player controls it during unpaused play. HandleRailedLift moves a target height
 * that the ConfigurableJoint follows, and HandleRailedLiftArm sets the hinge motor. Engine
 * particles run at 30 whenever fuel remains, and StopOperations turns them off whenever the
 * forklift is not in play.
 */
using UnityEngine;

public class ForkliftPhysics : CarPhysics {

		public ConfigurableJoint railedLift;
		public float currentTargetYRailedLift = 0;
		public DamageCarPart fuel;
		public ParticleSystem engineParticles;

		DamageCarPart railedLiftDamagePart;
		public HingeJoint railedLiftArm;
		float railedLiftArmRotation = 5f;

		public override void VehicleLogicUpdate ()
		{
				base.VehicleLogicUpdate ();
		
				if (vehicleType == CarPhysics.VehicleTypes.Forklift && isPlayerControlled && !GameController.isPaused && GameController.state == GameController.States.Playing) {
						HandleRailedLift ();
						HandleRailedLiftArm ();
						if (outOfFuel) {
								engineParticles.emissionRate = 0f;
						} else {
								engineParticles.emissionRate = 30f;
						}
				} else {
						StopOperations ();		
				}
		}

		public void StopOperations ()
		{
				engineParticles.emissionRate = 0f;
		}

		void HandleRailedLift ()
		{
				// The lift's DamageCarPart is looked up once and cached for later frames.
				if (null == railedLiftDamagePart && null != railedLift) {
						railedLiftDamagePart = railedLift.GetComponent<DamageCarPart> ();
				}

				// When this returns early, the joint keeps its last target, so the lift holds its
				// height.
				if (null == railedLift || railedLiftDamagePart.durability <= 0 || fuel.durability <= 0)
						return;

		
				if (cInput.GetButton ("Function0")) {
						railedLiftDamagePart.DamageOverTime (2f);
						currentTargetYRailedLift -= Time.deltaTime;
						isMovingMechanism = true;
				}
		
				// Holding both buttons cancels the movement, since -deltaTime plus +deltaTime is
				// 0, yet the lift still takes wear from both.
				if (cInput.GetButton ("Function1")) {
						railedLiftDamagePart.DamageOverTime (2f);
						currentTargetYRailedLift += Time.deltaTime;
						isMovingMechanism = true;
				}
		
				// The lift target is clamped to the range -1.2 to 1.5, and moves 1 unit per second
				// while a button is held.
				if (currentTargetYRailedLift > 1.5f) {
						currentTargetYRailedLift = 1.5f;
				}
		
				if (currentTargetYRailedLift < -1.2f) {
						currentTargetYRailedLift = -1.2f;
				}
		
				// Only the Y axis is driven; a target of 1.5 becomes (0, 1.5, 0).
				railedLift.targetPosition = new Vector3 (0, currentTargetYRailedLift, 0);
		}

		void HandleRailedLiftArm ()
		{
				if (null == railedLiftArm) {
						return;
				}
				// Returning before the motor write leaves the arm turning at its previous
				// velocity.
				if (fuel.durability <= 0)
						return;
		
				JointMotor jMotor = railedLiftArm.motor;
		
				// With no button held, the arm motor keeps its last target velocity.
				if (cInput.GetButton ("FunctionQ")) {
						jMotor.targetVelocity = 22f;
						isMovingMechanism = true;
				} else if (cInput.GetButton ("FunctionE")) {
						jMotor.targetVelocity = -22f;
						isMovingMechanism = true;
				}
		
		
				railedLiftArm.motor = jMotor;
		}
}
