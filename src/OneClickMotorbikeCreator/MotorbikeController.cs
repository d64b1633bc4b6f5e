/*
 * Simulates a motorbike on two Unity WheelColliders. Update runs a fixed pipeline every frame.
 * UpdateControls turns buttons and joystick into steerInput and a throttle from -100 to 100.
 * HandleSteer turns the bars and leans the body, and HandleGears shifts gear and sets the target
 * wheel rpm. HandleWheels brakes, adjusts grip, animates the wheels and suspension and sums the
 * driven-wheel rpm; HandleEngine turns that rpm into torque, and HandleTorque applies it and sets
 * steering. HandleGears resets rpm and engineWheels before HandleWheels fills them, so that order
 * must stay, and crashed switches the physics between riding and tumbling.
 */
using RALNEVAN.Generic;
using RALNEVAN.OneClickWeaponCreator;
using UnityEngine;
using UnityEngine.UI;

namespace RALNEVAN.OneClickMotorbikeCreator
{
	public class MotorbikeController : GenericVehicleController
	{
		/// <summary>
		/// Captured from bikeSteer in AwakeExtended; HandleSteer composes the wheel's steer angle
		/// on top of it.
		/// </summary>
		Quaternion SteerRotation = Quaternion.identity;
		Quaternion mainBodyRotation = Quaternion.identity;
		/// <summary>
		/// Rotation applied to the rigidbody each frame to cancel its current roll.
		/// </summary>
		Quaternion rollCorrection = Quaternion.identity;

		public float wheelRadius = 0.3f;
		public float wheelWeight = 1000;
		public float wheelDistance = 0.2f;
		public float speedToCrash = 60;
		public float timeToRestoreAfterACrash = 5f;
		float curTorque = 100;
		/// <summary>
		/// Boost reserve from 0 to 100, drained while boosting and refilled otherwise.
		/// </summary>
		float powerShift = 100;
		/// <summary>
		/// Index into gearList: 0 is reverse and 1 is first; the gear-change methods keep it within
		/// the array bounds.
		/// </summary>
		int actualGear = 1;
		float stiffness = 1;
		float speedBeforeTorque = 10;
		/// <summary>
		/// Ratio used both for engine rpm and for torque; the negative entry makes reverse push
		/// backwards.
		/// </summary>
		float[] gearList = new float[] { -15f, 12f, 7f, 5f, 4f, 3f };
		/// <summary>
		/// Centre of mass while riding; HandleWheels can make its z wobble.
		/// </summary>
		Vector3 gearsBase = new Vector3(0, -0.5f, 0);
		bool isGrounded = false;
		bool automaticGears = true;
		float speed;
		public float enginePower = 120;
		public float engineLimit = 6000;
		float decreaseGearRPM = 1500;
		float increaseGearRPM = 4000;
		bool shift;
		float engineRPM;
		public float brakeForce = 8000;
		public float accelerationAndBrakeSpeed = 400f;
		public float slipBrakeForce = 3f;
		float RPMWhenMotorbikeIsIdle = 700;
		int engineWheels = 0;
		float shiftChangeForce = 150;
		bool floorContact;
		int currentWheel = 0;
		float engineRotation;
		bool brake;
		bool shifting;
		/// <summary>
		/// Divisor of the rear wheel's friction stiffness, so a larger value means less grip.
		/// </summary>
		float slip;
		bool changeGear;
		/// <summary>
		/// Earliest Time.timeSinceLevelLoad at which another gear change is accepted.
		/// </summary>
		float timeBeforeChangeGear;
		/// <summary>
		/// Smoothed target; the driven wheel gets no torque while its rpm magnitude exceeds it.
		/// </summary>
		float wantedRPM;
		Rigidbody myRigidbody;
		float inverseRotation;
		/// <summary>
		/// Wheel spin angle saved while rolling, restored to a braking wheel so its drawn spin
		/// holds.
		/// </summary>
		float wheelieRotation;
		public float maxSteerAngle = 30;
		public float maxAllowedTurn = 1.5f;
		public float springForce = 35000;
		public float damperForce = 4000;
		bool crashed;
		public float maxWheelie = 40f;
		public float wheelieSpeed = 30f;

		[Header("Vehicle parts")]
		public Transform MainBody;
		public Transform bikeSteer;
		public Transform frontWheel;
		public Transform backWheel;
		public Transform bikeFrontal;
		public Transform bikeBack;
		/// <summary>
		/// [0] is the front (steering) wheel and [1] the rear; code compares against wheelList[1]
		/// to single out the rear.
		/// </summary>
		MotorbikeWheel[] wheelList;
		int wheelIndex = 0;

		AudioSource actualAudioSource;

		bool accelerateButton;
		bool brakeButton;
		bool toLeftButton;
		bool toRightButton;
		float actualTorque;
		float rpm;
		float actualAcceleration;
		float actualWheelie;

		[Header("Sounds")]
		public AudioSource drivingSound;
		public AudioSource crashingSound;
		public AudioSource turboSound;
		public AudioSource gearChangeSound;

		float steerInput;
		float steerBarAngle;

		public bool crashingAllowed;

		/// <summary>
		/// Can be set from outside; the physics switch takes effect on the next Update.
		/// </summary>
		public bool CrashState
		{
			get
			{
				return crashed;
			}

			set
			{
				crashed = value;
			}
		}

		public override bool GetCameraUpdateAllowed()
		{
			return !crashed;
		}

		public bool GetIsGrounded()
		{
			return isGrounded;
		}

		public float Speed
		{
			get
			{
				return speed;
			}
		}

		public float Steer
		{
			get
			{
				return steerInput;
			}
		}

		void CatchNewJoystickActions()
		{
			if (RALNEVAN.SpecialInput.RALNEVANNewJoystick.Singleton)
			{
				if (RALNEVAN.SpecialInput.RALNEVANNewJoystick.Singleton.JoystickInput.x < 0)
				{
					toLeftButton = true;
				}
				if (RALNEVAN.SpecialInput.RALNEVANNewJoystick.Singleton.JoystickInput.x > 0)
				{
					toRightButton = true;
				}
			}
		}

		//---VEHICLE HANDLING

		void UpdateControls()
		{
			// Scaled by 4, and every speed threshold in this class uses these units; for example,
			// 12.5 m/s reads as 50.
			speed = myRigidbody.velocity.magnitude * 4;

			// When crashed, all rotations are freed and the centre of mass is zeroed so the body
			// can tumble; otherwise Z rotation is frozen and the centre of mass is lowered to
			// gearsBase to keep it upright.
			if (crashed)
			{
				myRigidbody.constraints = RigidbodyConstraints.None;
				myRigidbody.centerOfMass = Vector3.zero;
			}
			else
			{
				myRigidbody.constraints = RigidbodyConstraints.FreezeRotationZ;
				myRigidbody.centerOfMass = gearsBase;
			}

			// Cleared every frame, so the flags reflect only input held now, and they stay false
			// while crashed.
			shift = false;
			brake = false;
			accelerateButton = false;
			brakeButton = false;
			toLeftButton = false;
			toRightButton = false;
			if (crashed == false)
			{
				// Accel wins over Brake, and Left over Right, for the buttons.
				if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetButton("Accel"))
				{
					accelerateButton = true;
				}
				else if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetButton("Brake"))
				{
					brakeButton = true;
				}
				if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetButton("Left"))
				{
					toLeftButton = true;
				}
				else if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetButton("Right"))
				{
					toRightButton = true;
				}

				// The joystick can only set flags; Right is tested after Left below, so Right wins
				// when both are set.
				CatchNewJoystickActions();

				steerInput = 0;
				brake = false;
				shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
				if (toLeftButton)
				{
					steerInput = -1;
				}
				if (toRightButton)
				{
					steerInput = 1;
				}
				// Throttle ramps at accelerationAndBrakeSpeed per second and first drops to 0 when
				// reversing direction; at 400 it reaches 100 in 0.25 s, and releasing both buttons
				// snaps it to 0.
				if (accelerateButton)
				{
					if (actualAcceleration < 0)
					{
						actualAcceleration = 0;
					}
					actualAcceleration += accelerationAndBrakeSpeed * Time.deltaTime;
					if (actualAcceleration > 100)
					{
						actualAcceleration = 100;
					}
				}
				else if (brakeButton)
				{
					if (actualAcceleration > 0)
					{
						actualAcceleration = 0;
					}
					actualAcceleration -= accelerationAndBrakeSpeed * Time.deltaTime;
					if (actualAcceleration < -100)
					{
						actualAcceleration = -100;
					}
				}
				else
				{
					actualAcceleration = 0;
				}
			}
			else
			{
				steerInput = 0;
			}
		}
		/// <summary>
		/// An upshift locks out the next change for 1 s; a downshift locks it out for 0.1 s.
		/// </summary>
		public void IncreaseGear()
		{
			float timeToUse = Time.timeSinceLevelLoad;

			if (timeToUse < timeBeforeChangeGear)
			{
				return;
			}
			if (actualGear < gearList.Length - 1)
			{
				if (gearChangeSound && !gearChangeSound.isPlaying)
				{
					gearChangeSound.GetComponent<AudioSource>().Play();
				}
				actualGear++;
				timeBeforeChangeGear = timeToUse + 1;
			}
		}
		public void DecreaseGear()
		{
			float timeToUse = Time.timeSinceLevelLoad;
			if (timeToUse < timeBeforeChangeGear)
			{
				return;
			}
			if (actualGear > 0)
			{
				if (gearChangeSound && !gearChangeSound.isPlaying)
				{
					gearChangeSound.GetComponent<AudioSource>().Play();
				}
				actualGear--;
				timeBeforeChangeGear = timeToUse + 0.1f;
			}
		}
		/// <summary>
		/// Torque is cut when the driven wheel outruns wantedRPM, or in reverse above
		/// speedBeforeTorque. Otherwise it decays by 10% and adds actualTorque, settling at ten
		/// times actualTorque.
		/// </summary>
		void HandleTorque()
		{
			foreach (MotorbikeWheel w in wheelList)
			{
				if (w.drive == true)
				{
					if (Mathf.Abs(w.collider.rpm) > Mathf.Abs(wantedRPM) || (actualGear == 0 && speed > speedBeforeTorque))
					{
						w.collider.motorTorque = 0;
					}
					else
					{
						w.collider.motorTorque = (w.collider.motorTorque * 0.9f) + actualTorque;
					}
				}
				// Steering shrinks with speed: with maxSteerAngle 30, speed 60 gives s = 2, so the
				// front wheel turns 15 degrees; below speed 30 it gets full lock, and the rear,
				// with maxSteer 0, never steers.
				float s = Mathf.Clamp(speed / maxSteerAngle, 1, maxSteerAngle);
				w.collider.steerAngle = steerInput * (w.maxSteer / s);
			}
		}
		/// <summary>
		/// Averages the summed rpm over the driven wheels. engineRPM then moves 5% per frame toward
		/// |rpm × ratio|, and on passing engineLimit it drops to limit minus 500 (5500 by default).
		/// </summary>
		void HandleEngine()
		{
			if (engineWheels > 1)
			{
				rpm = rpm / engineWheels;
			}
			engineRPM = (0.95f * engineRPM) + (0.05f * Mathf.Abs(rpm * gearList[actualGear]));
			if (engineRPM > engineLimit)
			{
				engineRPM = engineLimit - 500;
			}
			// The performance-table index comes from engineRPM divided by the table step, clamped
			// to the table's bounds.
			int n = (int)(engineRPM / BasicDefines.gearToEnginePerformanceHashStep);
			if (n >= BasicDefines.gearToEnginePerformanceHash.Length)
			{
				n = BasicDefines.gearToEnginePerformanceHash.Length - 1;
			}
			if (n < 0)
			{
				n = 0;
			}
			actualTorque = curTorque * gearList[actualGear] * BasicDefines.gearToEnginePerformanceHash[n];
		}
		/// <summary>
		/// Resets the per-frame accumulators that HandleWheels fills. At most one automatic shift
		/// happens per frame: from first into reverse when braking below speed 1, back to first
		/// when accelerating below 5, up above 4000 rpm while accelerating past speed 10, and down
		/// below 1500 rpm above first.
		/// </summary>
		void HandleGears()
		{
			rpm = 0f;
			engineWheels = 0;
			floorContact = false;
			currentWheel = 0;
			if (automaticGears && actualGear == 1 && actualAcceleration < 0)
			{
				if (speed < 1f)
				{
					DecreaseGear();
				}
			}
			else if (automaticGears && actualGear == 0 && actualAcceleration > 0)
			{
				if (speed < 5f)
				{
					IncreaseGear();
				}
			}
			else if (automaticGears && engineRPM > increaseGearRPM && actualAcceleration > 0 && speed > 10 && !brake)
			{
				IncreaseGear();
			}
			else if (automaticGears && engineRPM < decreaseGearRPM && actualGear > 1)
			{
				DecreaseGear();
			}

			// With the default reverse ratio the limit is 150, so in reverse the throttle sign
			// flips for the rest of this frame and braking drives backwards.
			if (actualGear == 0 && speed < (gearList[0] * -10))
			{
				actualAcceleration = -actualAcceleration;
			}
			// Exponential smoothing whose steady state equals engineLimit × actualAcceleration.
			wantedRPM = (engineLimit * actualAcceleration * 0.1f) + (wantedRPM * 0.9f);
		}
		void HandleSound()
		{
			if (actualAudioSource)
			{
				// Maps idle rpm (700) to pitch 1 and the upshift rpm (4000) to pitch 2, clamped to
				// 1 to 10.
				float enginePitch = Mathf.Clamp(1f + ((engineRPM - RPMWhenMotorbikeIsIdle) / (increaseGearRPM - RPMWhenMotorbikeIsIdle)), 1, 10);
				actualAudioSource.pitch = enginePitch;
				// Volume moves 0.01 per frame toward 0.05 at zero throttle; any |throttle| of 0.5
				// or more hits the 0.1 cap.
				actualAudioSource.volume = Mathf.MoveTowards(actualAudioSource.volume, 0.1f * (0.5f + Mathf.Abs(actualAcceleration)), 0.01f);
				if (actualAudioSource.volume > 0.1f)
				{
					actualAudioSource.volume = 0.1f;
				}
			}
		}
		void ApplyWheelie()
		{
			// 180 when the body's z angle lies between 90 and 270, otherwise 0.
			inverseRotation = ((transform.eulerAngles.z > 90 && transform.eulerAngles.z < 270) ? 180 : 0);
			actualWheelie = Mathf.Clamp(actualWheelie, 0, maxWheelie);
			// The wheelie grows at wheelieSpeed degrees per second while boosting and falls twice
			// as fast otherwise.
			if (shifting)
			{
				actualWheelie += wheelieSpeed * Time.deltaTime;
			}
			else
			{
				actualWheelie = Mathf.MoveTowards(actualWheelie, 0, wheelieSpeed * 2 * Time.deltaTime);
			}
			// Subtracting the current roll cancels it; only the visual MainBody keeps the lean and
			// the wheelie pitch.
			mainBodyRotation = Quaternion.Euler(-actualWheelie, 0, inverseRotation - transform.localEulerAngles.z + engineRotation);
			rollCorrection = Quaternion.Euler(0, 0, inverseRotation - transform.localEulerAngles.z);
			myRigidbody.MoveRotation(myRigidbody.rotation * rollCorrection);
			MainBody.localRotation = mainBodyRotation;
		}
        void HandleSteer()
        {
            // The bars ease toward -maxSteerAngle × steerInput, and the lean toward the bar angle
            // × maxAllowedTurn scaled by speed/100. At full right and speed 100 or more, the bars
            // reach -30 and the lean -45.
            steerBarAngle = Mathf.LerpAngle(steerBarAngle, steerInput * -maxSteerAngle, Time.deltaTime * 10);
            engineRotation = Mathf.LerpAngle(engineRotation, steerBarAngle * maxAllowedTurn * Mathf.Clamp(speed / 100, 0, 1), Time.deltaTime * 5);
            if (bikeSteer)
            {
                // Reads the steer angle HandleTorque set on the previous frame, since HandleTorque
                // runs later in Update.
                bikeSteer.localRotation = SteerRotation * Quaternion.Euler(0, wheelList[0].collider.steerAngle, 0);
            }
            if (crashed == false)
            {
                ApplyWheelie();
            }
            else
            {
                MainBody.localRotation = Quaternion.identity;
                actualWheelie = 0;
            }
        }

        void HandleWheels()
		{
			foreach (MotorbikeWheel w in wheelList)
			{
				if (w.drive == true)
				{
					// When braking in reverse or first, rpm is synthesised from the throttle
					// instead of read from the wheel, and the centre of mass z ping-pongs within
					// ±0.25.
					if (brake && actualGear < 2)
					{
						rpm += actualAcceleration * RPMWhenMotorbikeIsIdle;
						if (rpm > 1f)
						{
							gearsBase.z = Mathf.PingPong(Time.time * (actualAcceleration * 10f), 0.5f) - 0.25f;
						}
						else
						{
							gearsBase.z = 0f;
						}
					}
					else
					{
						rpm += w.collider.rpm;
					}
					engineWheels++;
				}
				// When crashed, the WheelCollider is off and the wheel's own collider on, so the
				// wheel collides as a solid body.
				if (crashed == true)
				{
					w.collider.enabled = false;
					w.wheel.GetComponent<Collider>().enabled = true;
				}
				else
				{
					w.collider.enabled = true;
					w.wheel.GetComponent<Collider>().enabled = false;
				}
				// Negative throttle brakes every wheel, while the brake flag alone brakes only the
				// rear; wantedRPM 0 also cuts drive in HandleTorque.
				if (brake || actualAcceleration < 0)
				{
					if (actualAcceleration < 0 || (brake && w == wheelList[1]))
					{
						if (brake && actualAcceleration > 0)
						{
							slip = Mathf.Lerp(slip, slipBrakeForce, actualAcceleration * 0.01f);
						}
						else
						{
							if (speed > 1)
							{
								slip = Mathf.Lerp(slip, 1, 0.002f);
							}
							else
							{
								slip = Mathf.Lerp(slip, 0, 0.02f);
							}
						}
						wantedRPM = 0f;
						w.collider.brakeTorque = brakeForce;
						w.rotation = wheelieRotation;
					}
				}
				else
				{
					// With no throttle, 1000 brake torque holds the bike; any positive throttle
					// releases it.
					w.collider.brakeTorque = (actualAcceleration == 0) ? 1000 : 0;
					slip = Mathf.Lerp(slip, 1, 0.02f);
					wheelieRotation = w.rotation;
				}
				WheelFrictionCurve tmp = w.collider.forwardFriction;
				// Only the rear's grip changes: slip 3 gives stiffness 1/3.
				if (w == wheelList[1])
				{
					tmp.stiffness = stiffness / slip;
					w.collider.forwardFriction = tmp;
					tmp = w.collider.sidewaysFriction;
					tmp.stiffness = stiffness / slip;
					w.collider.sidewaysFriction = tmp;
				}
				// Boost needs the shift key, gear 2 or higher, speed over 50 and changeGear.
				// Because this runs once per wheel, powerShift moves twice per frame: it empties
				// in 5 s, then changeGear locks boost until the refill passes 20, about 2 s later.
				if (shift && actualGear > 1 && speed > 50 && changeGear)
				{
					shifting = true;
					if (powerShift == 0)
					{
						changeGear = false;
					}
					powerShift = Mathf.MoveTowards(powerShift, 0, Time.deltaTime * 10);
					if (turboSound)
					{
						turboSound.volume = Mathf.Lerp(turboSound.volume, 0.5f, Time.deltaTime * 10);
						if (!turboSound.isPlaying)
						{
							turboSound.GetComponent<AudioSource>().Play();
						}
					}
					// While powerShift is positive, torque uses shiftChangeForce (150) instead of
					// enginePower (120).
					curTorque = (powerShift > 0) ? shiftChangeForce : enginePower;
				}
				else
				{
					shifting = false;
					if (powerShift > 20)
					{
						changeGear = true;
					}
					if (turboSound)
					{
						turboSound.volume = Mathf.MoveTowards(turboSound.volume, 0, Time.deltaTime * 2);
						if (turboSound.volume == 0)
						{
							turboSound.Stop();
						}
					}
					powerShift = Mathf.MoveTowards(powerShift, 100, Time.deltaTime * 5);
					curTorque = enginePower;
				}
				// Spins the drawn wheel at rpm × 6 degrees per second, wrapped to 0 to 360.
				w.rotation = Mathf.Repeat(w.rotation + Time.deltaTime * w.collider.rpm * 360.0f / 60.0f, 360.0f);
				w.wheel.localRotation = Quaternion.Euler(w.rotation, 0, 0);
				Vector3 cPos = w.axle.localPosition;
				WheelHit hit;
				if (w.collider.GetGroundHit(out hit))
				{
					// The front wheel counts as airborne during a wheelie. A grounded wheel's axle
					// is moved to the contact point within startPos ± wheelDistance, and an
					// airborne one drops to full extension and adds a downward force.
					if (w == wheelList[1] || (w == wheelList[0] && actualWheelie == 0))
					{
						cPos.y -= Vector3.Dot(w.wheel.position - hit.point, transform.TransformDirection(0, 1, 0)) - w.collider.radius;
						cPos.y = Mathf.Clamp(cPos.y, w.startPos.y - wheelDistance, w.startPos.y + wheelDistance);
						floorContact = (floorContact || (w.drive == true));
						if (crashed == true)
						{
							myRigidbody.angularDrag = 0;
						}
						else
						{
							myRigidbody.angularDrag = 10;
						}
						// Overwritten for each wheel, so isGrounded and angularDrag end up
						// reflecting the rear wheel, which comes last.
						isGrounded = true;
					}
					else
					{
						isGrounded = false;
						cPos.y = w.startPos.y - wheelDistance;
						myRigidbody.angularDrag = 0;
						myRigidbody.AddForce(0, -1000, 0);
					}
				}
				else
				{
					isGrounded = false;
					cPos.y = w.startPos.y - wheelDistance;
					myRigidbody.angularDrag = 0;
					myRigidbody.AddForce(0, -1000, 0);
				}
				currentWheel++;
				w.axle.localPosition = cPos;
			}
		}

		/// <summary>
		/// Dereferences bikeSteer, bikeFrontal and bikeBack, so they must be assigned. The front
		/// wheel is passed false with maxSteerAngle and the rear true with 0; both colliders are
		/// then centred on x = 0 and given the same suspension, radius, mass and friction.
		/// </summary>
		protected override void AwakeExtended()
		{
			VehicleControllerType = cVehicleControllerType.motorbike;
			GenericMainCharacter genericMainCharacter = gameObject.AddComponent<GenericMainCharacter>();
			genericMainCharacter.controllableType = GenericMainCharacter.cControllableType.land;

			actualAudioSource = GetComponent<AudioSource>();
			myRigidbody = transform.GetComponent<Rigidbody>();
			SteerRotation = bikeSteer.localRotation;
			wheelList = new MotorbikeWheel[2];
			wheelList[0] = MotorbikeWheel.SetWheelComponent(ref wheelIndex, transform, frontWheel, bikeFrontal, false, maxSteerAngle, bikeFrontal.localPosition.y);
			wheelList[1] = MotorbikeWheel.SetWheelComponent(ref wheelIndex, transform, backWheel, bikeBack, true, 0, bikeBack.localPosition.y);
			wheelList[0].collider.transform.localPosition = new Vector3(0, wheelList[0].collider.transform.localPosition.y, wheelList[0].collider.transform.localPosition.z);
			wheelList[1].collider.transform.localPosition = new Vector3(0, wheelList[1].collider.transform.localPosition.y, wheelList[1].collider.transform.localPosition.z);
			foreach (MotorbikeWheel i in wheelList)
			{
				i.collider.suspensionDistance = wheelDistance;
				JointSpring tmpSuspension = i.collider.suspensionSpring;
				tmpSuspension.spring = springForce;
				tmpSuspension.damper = damperForce;
				i.collider.suspensionSpring = tmpSuspension;
				i.collider.radius = wheelRadius;
				i.collider.mass = wheelWeight;
				// Forward grip peaks at slip 0.4 and flattens to 0.5 by slip 0.8; sideways grip
				// peaks at 0.2 and flattens to 0.75 by 0.5.
				WheelFrictionCurve tmpForward = i.collider.forwardFriction;
				{
					tmpForward.asymptoteValue = 0.5f;
					tmpForward.extremumSlip = 0.4f;
					tmpForward.asymptoteSlip = 0.8f;
					tmpForward.stiffness = stiffness;
					i.collider.forwardFriction = tmpForward;
				}
				WheelFrictionCurve tmpSideways = i.collider.sidewaysFriction;
				{
					tmpSideways.asymptoteValue = 0.75f;
					tmpSideways.extremumSlip = 0.2f;
					tmpSideways.asymptoteSlip = 0.5f;
					tmpSideways.stiffness = stiffness;
					i.collider.sidewaysFriction = tmpSideways;
				}
			}
		}

		/// <summary>
		/// Plays on any collision without changing crashed.
		/// </summary>
		public void OnCollisionEnter(Collision collision)
		{
			if (crashingSound)
			{
				crashingSound.Play();
			}
		}

		void Update()
		{
			UpdateControls();
			HandleSteer();
			HandleGears();
			HandleWheels();
			HandleEngine();
			HandleTorque();
			HandleSound();
		}
	}
}
