/*
 * Drives a helicopter and a motorbike from the Example scenes with keys, buttons, mouse and
 * touches, then checks engine force, lift, gears, steering, wheelies, rider IK and crashes. Each
 * test begins with EngineHost.Reset, so the shared scene holds only the vehicle under test. Input
 * set through Input or RALNEVANCrossPlatformInputManager stays held until the test releases it, so
 * each phase releases its keys before the next. Fly and Ride advance time for a vehicle, and Field
 * reads controller fields by name so they can be compared with the values the controller should
 * produce.
 */
using RALNEVAN.Generic;
using RALNEVAN.OneClickAirVehicleCreator;
using RALNEVAN.OneClickMotorbikeCreator;
using RALNEVAN.SpecialInput;
using UnityEngine;
using Xunit;
using static Example.HelicopterScene;
using static Example.MotorbikeScene;
using static Example.HudScene;

namespace Tests
{
  public class VehiclesTests
  {
    static HelicopterController Heli()
    {
      EngineHost.Reset();
      return Example.HelicopterScene.Build();
    }

    /// <summary>
    /// distance places a box ahead of the bike: 10000 puts it out of reach, while 20 and 5 are used
    /// by the crash tests.
    /// </summary>
    static Bike BikeWithBoxAt(float distance)
    {
      EngineHost.Reset();
      return Example.MotorbikeScene.Build(distance);
    }

    /// <summary>
    /// Sets every listed key to the same state, so several keys are pressed or released together.
    /// </summary>
    static void Hold(bool held, params KeyCode[] keys)
    {
      foreach (KeyCode key in keys)
        Input.SetKey(key, held);
    }

    [Fact]
    public void Helicopter_EngineLiftsItAndArrowsFlyItOnlyOffTheGround()
    {
      HelicopterController heli = Heli();
      Transform body = heli.mainRigidBody.transform;
      // Arrow and D are held on the ground with the engine off; after a second the body has
      // neither pitched nor turned.
      Hold(true, KeyCode.UpArrow, KeyCode.D);
      Fly(heli, 1);
      Assert.Equal(0, Pitch(body), 3);
      Assert.Equal(0, body.eulerAngles.y, 3);
      Hold(false, KeyCode.UpArrow, KeyCode.D);

      // Three seconds of W take EngineForce to 15, each rotor's multipler matches it, and the
      // engine sound plays at pitch 0.75 for that force.
      Input.SetKey(KeyCode.W, true);
      Fly(heli, 3);
      Input.SetKey(KeyCode.W, false);
      Assert.Equal(15, heli.EngineForce, 1);
      Assert.All(heli.rotorList, r => Assert.Equal(heli.EngineForce, r.multipler));
      Assert.True(heli.GetComponent<AudioSource>().isPlaying);
      Assert.Equal(0.75f, heli.GetComponent<AudioSource>().pitch, 3);

      // Six more seconds at that force raise it to at least 5 but not above maximunHeight, and the
      // ground detector reports it off the ground.
      Fly(heli, 6);
      Assert.InRange(body.position.y, 5, heli.maximunHeight);
      Assert.False(heli.GetComponentInChildren<IsGroundedDetector>().IsOnGrounded);

      // Off the ground the same keys now pitch the nose down more than 10 degrees, push it forward
      // faster than 3 and turn it between 10 and 180 degrees.
      Hold(true, KeyCode.UpArrow, KeyCode.D);
      Fly(heli, 3);
      Assert.True(Pitch(body) > 10);
      Assert.True(Vector3.Dot(heli.mainRigidBody.velocity, body.forward) > 3);
      Assert.InRange(body.eulerAngles.y, 10, 180);
    }

    [Fact]
    public void Helicopter_EngineForceStopsAtZeroAndSoundPitchAt1_2()
    {
      HelicopterController heli = Heli();
      // Holding S while the force is already 0 leaves it at 0.
      Input.SetKey(KeyCode.S, true);
      Fly(heli, 0.5f);
      Assert.Equal(0, heli.EngineForce);
      Input.SetKey(KeyCode.S, false);

      // Six seconds on the AirAccel button end at a force of 30 with the sound pitch at 1.2.
      RALNEVANCrossPlatformInputManager.SetButtonDown("AirAccel");
      Fly(heli, 6);
      RALNEVANCrossPlatformInputManager.SetButtonUp("AirAccel");
      Assert.Equal(30, heli.EngineForce, 1);
      Assert.Equal(1.2f, heli.GetComponent<AudioSource>().pitch);

      // AirBrake, held as a plain Input button, brings the force from 30 back to 0.
      Input.SetButton("AirBrake", true);
      Fly(heli, 6);
      Assert.Equal(0, heli.EngineForce);
    }

    [Fact]
    public void Helicopter_LiftIsLessHigherUpAndNoneFromMaximunHeight()
    {
      HelicopterController heli = Heli();
      Rigidbody body = heli.mainRigidBody;
      // With force fixed at 30, each call resets position and velocity and steps once, so the sign
      // of the vertical velocity shows whether lift beats gravity at that height.
      heli.EngineForce = 30;
      float VelocityAfterAFrameAt(float height)
      {
        body.position = new Vector3(0, height, 0);
        body.velocity = Vector3.zero;
        EngineHost.Step();
        return body.velocity.y;
      }
      Assert.True(VelocityAfterAFrameAt(20) > 0);
      Assert.True(VelocityAfterAFrameAt(30) < 0);
      // At 45 there is no lift: after one 0.02 s step the velocity is gravity times 0.02, scaled
      // by (1 - drag × 0.02), matched to four decimals.
      Assert.Equal(Physics.gravity.y * 0.02f * (1 - body.drag * 0.02f), VelocityAfterAFrameAt(45), 4);
    }

    [Fact]
    public void Helicopter_JoystickHeldOnItTurnsItInTheAir()
    {
      HelicopterController heli = Heli();
      // OnScreenJoystick adds the joystick; a press at x 900 leaves its input at zero.
      OnScreenJoystick();
      heli.mainRigidBody.position = new Vector3(0, 10, 0);
      heli.EngineForce = 13;
      Input.mousePosition = new Vector3(900, 200, 0);
      Input.SetMouseButton(0, true);
      Fly(heli, 0.2f);
      Assert.Equal(Vector2.zero, RALNEVANNewJoystick.Singleton.JoystickInput);

      Input.SetMouseButton(0, false);
      Fly(heli, 0.02f);
      // After a release, a press at x 250 dragged 150 to the right saturates the input at (1, 0),
      // and with force 13 at height 10 the helicopter turns between 5 and 180 degrees.
      Input.mousePosition = new Vector3(250, 200, 0);
      Input.SetMouseButton(0, true);
      Fly(heli, 0.02f);
      Input.mousePosition = new Vector3(400, 200, 0);
      Fly(heli, 2);
      Assert.Equal(new Vector2(1, 0), RALNEVANNewJoystick.Singleton.JoystickInput);
      Assert.InRange(heli.mainRigidBody.transform.eulerAngles.y, 5, 180);

      Input.SetMouseButton(0, false);
      Fly(heli, 0.02f);
      Assert.Equal(Vector2.zero, RALNEVANNewJoystick.Singleton.JoystickInput);
    }

    [Fact]
    public void Motorbike_GearsGoUpWithRpmDownWhenBrakingThenReverseAndBackToFirst()
    {
      Bike b = BikeWithBoxAt(10000);
      Input.SetButton("Accel", true);
      Ride(b, 0.1f);
      // The first 0.1 s with Accel held reads an acceleration of 40, and after eight seconds the
      // bike is in third gear.
      Assert.Equal(40, Field(b.controller, "actualAcceleration"), 1);
      Ride(b, 8);
      Assert.Equal(3, Gear(b));
      float rpm = Field(b.controller, "engineRPM");
      // The expected torque is 120 × 5 times the table entry for the current rpm: the index is rpm
      // divided by the table step, capped at the last entry. The pitch is 1 + (rpm - 700)/3300
      // clamped to 1..10, so 4000 rpm gives 2.
      int n = Mathf.Min((int)(rpm / BasicDefines.gearToEnginePerformanceHashStep), BasicDefines.gearToEnginePerformanceHash.Length - 1);
      Assert.Equal(120 * 5f * BasicDefines.gearToEnginePerformanceHash[n], Field(b.controller, "actualTorque"), 2);
      Assert.Equal(Mathf.Clamp(1 + (rpm - 700) / 3300, 1, 10), b.controller.GetComponent<AudioSource>().pitch, 4);
      Input.SetButton("Accel", false);

      Input.SetButton("Brake", true);
      // Braking runs until speed drops to 4 or 500 frames pass, which leaves gear 1; three more
      // seconds of braking give reverse (gear 0), backward motion and negative torque.
      for (int i = 0; i < 500 && b.controller.Speed > 4; i++)
        Ride(b, 0.02f);
      Assert.Equal(1, Gear(b));
      Ride(b, 3);
      Assert.Equal(0, Gear(b));
      Assert.True(Vector3.Dot(b.body.velocity, b.body.transform.forward) < 0);
      Assert.True(Field(b.controller, "actualTorque") < 0);
      Input.SetButton("Brake", false);

      // Accelerating from reverse goes straight back to first gear and forward motion.
      Input.SetButton("Accel", true);
      Ride(b, 2);
      Assert.Equal(1, Gear(b));
      Assert.True(Vector3.Dot(b.body.velocity, b.body.transform.forward) > 0);
    }

    [Fact]
    public void Motorbike_SteerIsNarrowerAtSpeedAndFollowsTheJoystick()
    {
      Bike b = BikeWithBoxAt(10000);
      Input.SetButton("Right", true);
      Ride(b, 0.1f);
      // Right at a standstill gives the full 30 degrees, and the joystick pressed at x 150 gives
      // -30.
      Assert.Equal(30, FrontWheel(b).steerAngle, 3);
      Input.SetButton("Right", false);

      OnScreenJoystick();
      Input.mousePosition = new Vector3(150, 210, 0);
      Input.SetMouseButton(0, true);
      Ride(b, 0.1f);
      Assert.Equal(-30, FrontWheel(b).steerAngle, 3);
      Input.SetMouseButton(0, false);

      // At speed the angle shrinks to 30 divided by Speed/30, so a Speed of 60 would give 15
      // degrees.
      b.body.velocity = b.body.transform.forward * 22.5f;
      Input.SetButton("Right", true);
      Ride(b, 0.02f);
      Assert.Equal(30 / (b.controller.Speed / 30), FrontWheel(b).steerAngle, 1);
    }

    [Fact]
    public void Motorbike_JoystickFollowsItsOwnFingerWhileAnotherHoldsTheOnScreenAccel()
    {
      Bike b = BikeWithBoxAt(10000);
      Touch onAccel = OnScreenControls("Accel");
      // OnScreenControls gives a touch held on the Accel button, and the joystick touch is finger
      // 1 at (300, 200).
      Touch onJoystick = new Touch { fingerId = 1, position = new Vector2(300, 200) };
      Ride(b, 0.6f);
      // The joystick finger listed after the Accel finger, then before it.
      foreach (Touch[] both in new[] { new[] { onAccel, onJoystick }, new[] { onJoystick, onAccel } })
      {
        Touches(both);
        Ride(b, 0.1f);
        Assert.Equal(30, FrontWheel(b).steerAngle, 3);
        Touches(onAccel);
        Ride(b, 0.1f);
        Assert.Equal(0, FrontWheel(b).steerAngle);
        Assert.True(RALNEVANCrossPlatformInputManager.GetButton("Accel"));
      }
    }

    [Fact]
    public void Motorbike_ShiftLiftsAWheelieOnlyAbove50UntilPowerShiftRunsOut()
    {
      Bike b = BikeWithBoxAt(10000);
      // Shift with the bike at rest gives no wheelie.
      Input.SetKey(KeyCode.LeftShift, true);
      Ride(b, 1);
      Assert.Equal(0, Field(b.controller, "actualWheelie"));

      // At 15 forward, 1.5 s of Accel reach gear 2 or more; then Shift lifts the wheelie above 30
      // and pitches the body past -30 degrees.
      b.body.velocity = b.body.transform.forward * 15;
      Input.SetKey(KeyCode.LeftShift, false);
      Input.SetButton("Accel", true);
      Ride(b, 1.5f);
      Assert.True(Gear(b) >= 2);
      Input.SetKey(KeyCode.LeftShift, true);
      Ride(b, 1.5f);
      Assert.True(Field(b.controller, "actualWheelie") > 30);
      Assert.True(Pitch(b.controller.MainBody) < -30);
      // Riding goes on until powerShift is used up, with a cap of 1000 frames, and 0.8 s more lets
      // the wheelie and the pitch come back to 0.
      for (int i = 0; i < 1000 && Field(b.controller, "powerShift") > 0; i++)
        Ride(b, 0.02f);
      Ride(b, 0.8f);
      Assert.Equal(0, Field(b.controller, "actualWheelie"));
      Assert.Equal(0, Pitch(b.controller.MainBody), 3);
    }

    [Fact]
    public void Rider_IkGoalsFollowTheBarsAndPegsEachFrame()
    {
      Bike b = BikeWithBoxAt(10000);
      // After 0.3 s of steering left, the animator's IK goals equal the current hand and foot
      // targets, with weight 1 on the left foot.
      Input.SetButton("Left", true);
      Ride(b, 0.3f);
      Animator animator = b.rider.GetComponent<Animator>();
      Assert.Equal(b.leftHand.position, animator.GetIKPosition(AvatarIKGoal.LeftHand));
      Assert.Equal(b.rightHand.rotation, animator.GetIKRotation(AvatarIKGoal.RightHand));
      Assert.Equal(b.rightFoot.position, animator.GetIKPosition(AvatarIKGoal.RightFoot));
      Assert.Equal(1, animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
    }

    [Fact]
    public void Rider_ThrownOffAboveSpeedToCrashAndPutBackAfterTimeToRestore()
    {
      // The box is 20 ahead and the bike runs at 20, so it reaches the box within 1.2 s fast
      // enough to crash; the rest position is saved to compare after the restore.
      Bike b = BikeWithBoxAt(20);
      Transform player = b.rider.transform;
      Vector3 restPosition = player.localPosition;
      b.body.velocity = b.body.transform.forward * 20;
      Ride(b, 1.2f);
      // On the crash the rider is unparented, the animator is off, the bones are physical with
      // colliders on, and the hit sound plays once.
      Assert.True(b.controller.CrashState);
      Assert.Null(player.parent);
      Assert.False(player.GetComponent<Animator>().enabled);
      Rigidbody bone = player.Find("Spine").GetComponent<Rigidbody>();
      Assert.False(bone.isKinematic);
      Assert.True(bone.GetComponent<Collider>().enabled);
      Assert.Equal(1, b.rider.getHitSound.playCount);

      // The body is tilted 70 degrees on z before waiting timeToRestoreAfterACrash, so the restore
      // must also set the bike upright.
      b.body.rotation = Quaternion.Euler(0, 0, 70);
      Ride(b, b.controller.timeToRestoreAfterACrash);
      Assert.False(b.controller.CrashState);
      Assert.Equal(b.controller.MainBody, player.parent);
      Assert.Equal(restPosition, player.localPosition);
      Assert.True(player.GetComponent<Animator>().enabled);
      Assert.True(bone.isKinematic);
      Assert.True(Vector3.Dot(b.body.transform.up, Vector3.up) > 0.999f);
    }

    [Fact]
    public void Rider_StaysOnBelowSpeedToCrashOrWhenCrashingIsNotAllowed()
    {
      // At 12 the bike stops within 0.6 of the box without a crash; a second bike with
      // crashingAllowed false keeps its rider even at 20.
      Bike b = BikeWithBoxAt(5);
      b.body.velocity = b.body.transform.forward * 12;
      Ride(b, 1);
      Assert.True(b.box.transform.position.z - b.crashPoint.position.z < 0.6f);
      Assert.False(b.controller.CrashState);
      Assert.Equal(b.controller.MainBody, b.rider.transform.parent);

      b = BikeWithBoxAt(5);
      b.controller.crashingAllowed = false;
      b.body.velocity = b.body.transform.forward * 20;
      Ride(b, 1);
      Assert.False(b.controller.CrashState);
      Assert.Equal(b.controller.MainBody, b.rider.transform.parent);
    }
  }
}
