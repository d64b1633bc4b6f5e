/*
 * Builds a motorbike and rider out of bare GameObjects and drives MotorbikeController and
 * MotorbikerIK through a scripted ride, printing the controller's private state as it goes. Build
 * wires up every transform and sound the two components are given, and only then activates the
 * bike. Run holds buttons, keys and touches through the host's Input and calls Ride. For each 0.02
 * s frame, Ride first lets Road turn wheel torques into forward velocity and wheel rpm, then steps
 * the host. Road's raycast hits the box Build places ahead and feeds the controller a collision,
 * so Run's crash, restore and slow-approach steps depend on the box's distance and the bike's
 * speed.
 */
using RALNEVAN.OneClickMotorbikeCreator;
using RALNEVAN.SpecialInput;
using UnityEngine;
using static Example.HudScene;

namespace Example
{
  /// <summary>
  /// A motorbike with its rider on a straight road with a box ahead. The stand-in's WheelColliders do
  /// not move anything: the host plays the road, turning the wheels' motor and brake torque into the
  /// bike's speed and setting the wheels' rpm from it.
  /// </summary>
  public static class MotorbikeScene
  {
    /// <summary>
    /// Handles to the parts Build creates, so Run and the helpers can read state and reach the IK
    /// targets without looking them up.
    /// </summary>
    public class Bike
    {
      public MotorbikeController controller;
      public MotorbikerIK rider;
      public Rigidbody body;
      /// <summary>
      /// The nose marker at local (0, 0.6, 1.2); Road casts forward from it, and MotorbikerIK gets
      /// it as CrashDetectionPoint.
      /// </summary>
      public Transform crashPoint;
      /// <summary>
      /// IK targets: the grips are children of Steer, so they turn with the bars; the pegs are
      /// children of MainBody.
      /// </summary>
      public Transform leftHand, rightHand, leftFoot, rightFoot;
      public GameObject box;
    }

    // Road: metres per second squared per unit of wheel torque.
    const float TorqueToAcceleration = 0.0004f;

    /// <summary>
    /// Ground, a box whose near face is `boxDistance` ahead of the bike's nose, the bike (body, steer,
    /// wheels on axles, sounds, CrashDetectionPoint at its nose) and the rider (Animator, MotorbikerIK,
    /// two ragdoll bones, IK targets on the bars and pegs).
    /// </summary>
    public static Bike Build(float boxDistance)
    {
      Bike b = new Bike();
      b.box = new GameObject("Box");
      b.box.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
      // The box is 1 deep, so its centre is 0.5 beyond its near face, and that face lands at z =
      // 1.2 + boxDistance, boxDistance past the crash point. Run's Build(160) puts the face at z
      // 161.2 and the centre at 161.7.
      b.box.transform.position = new Vector3(0, 1, 1.2f + boxDistance + 0.5f);

      GameObject bike = new GameObject("Motorbike");
      // The bike stays inactive while components are added, so their Awake and OnEnable wait until
      // every reference below is assigned; SetActive(true) at the end starts them fully wired.
      bike.SetActive(false);
      b.body = bike.AddComponent<Rigidbody>();
      b.body.mass = 250;
      AudioSource engine = bike.AddComponent<AudioSource>();
      // The looping engine source on the root; Print reads its pitch.
      engine.clip = new AudioClip { name = "Engine", length = 1 };
      engine.loop = true;
      MotorbikeController c = b.controller = bike.AddComponent<MotorbikeController>();
      // Turns on the crash path that Run's box test waits for through CrashState.
      c.crashingAllowed = true;
      c.MainBody = Child(bike, "MainBody", new Vector3(0, 0.5f, 0));
      // Steer is a child of MainBody, not of the root, so the grips under it follow the body.
      c.bikeSteer = Child(c.MainBody.gameObject, "Steer", new Vector3(0, 0.6f, 0.6f));
      c.bikeFrontal = Child(bike, "FrontAxle", new Vector3(0, 0.3f, 0.7f));
      c.bikeBack = Child(bike, "BackAxle", new Vector3(0, 0.3f, -0.7f));
      // Each wheel gets only a thin box collider under its axle; Road reads whatever
      // WheelColliders are under the root when it runs.
      c.frontWheel = Wheel(c.bikeFrontal, "FrontWheel");
      c.backWheel = Wheel(c.bikeBack, "BackWheel");
      c.crashingSound = Sound(bike, "CrashSound");
      c.turboSound = Sound(bike, "TurboSound");
      c.gearChangeSound = Sound(bike, "GearSound");
      b.crashPoint = Child(bike, "CrashDetectionPoint", new Vector3(0, 0.6f, 1.2f));

      // The rider hangs from MainBody at (0, 0.3, -0.2); Run compares its localPosition with this
      // value to tell whether the restore put it back in pose.
      Transform player = Child(c.MainBody.gameObject, "Rider", new Vector3(0, 0.3f, -0.2f));
      player.gameObject.AddComponent<Animator>();
      // Spine and Hips each get a Rigidbody and a collider as ragdoll parts; Run reads Spine's
      // isKinematic after the crash.
      Transform spine = Bone(player, "Spine", new Vector3(0, 0.5f, 0));
      Bone(player, "Hips", new Vector3(0, 0.1f, 0));
      b.leftHand = Child(c.bikeSteer.gameObject, "LeftGrip", new Vector3(-0.3f, 0, 0));
      b.rightHand = Child(c.bikeSteer.gameObject, "RightGrip", new Vector3(0.3f, 0, 0));
      b.leftFoot = Child(c.MainBody.gameObject, "LeftPeg", new Vector3(-0.2f, -0.2f, 0));
      b.rightFoot = Child(c.MainBody.gameObject, "RightPeg", new Vector3(0.2f, -0.2f, 0));
      MotorbikerIK ik = b.rider = player.gameObject.AddComponent<MotorbikerIK>();
      ik.myBike = bike.transform;
      ik.player = player;
      ik.CrashDetectionPoint = b.crashPoint;
      ik.spineIK = spine;
      ik.leftHandIK = b.leftHand;
      ik.rightHandIK = b.rightHand;
      ik.leftFootIK = b.leftFoot;
      ik.rightFootIK = b.rightFoot;
      ik.getHitSound = Sound(player.gameObject, "HitSound");
      bike.SetActive(true);
      // The ground comes from HelicopterScene's builder, not from this class.
      HelicopterScene.MakeGround();
      return b;
    }

    /// <summary>
    /// SetParent with worldPositionStays false and then localPosition, so every offset Build passes
    /// is relative to the parent, not world space.
    /// </summary>
    static Transform Child(GameObject parent, string name, Vector3 localPosition)
    {
      GameObject child = new GameObject(name);
      child.transform.SetParent(parent.transform, false);
      child.transform.localPosition = localPosition;
      return child.transform;
    }

    /// <summary>
    /// A wheel transform at its axle's origin with a 0.1 wide, 0.5 by 0.5 box collider.
    /// </summary>
    static Transform Wheel(Transform axle, string name)
    {
      Transform wheel = Child(axle.gameObject, name, Vector3.zero);
      wheel.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.5f, 0.5f);
      return wheel;
    }

    /// <summary>
    /// A ragdoll part of mass 10 with a 0.3 cube collider.
    /// </summary>
    static Transform Bone(Transform rider, string name, Vector3 localPosition)
    {
      Transform bone = Child(rider.gameObject, name, localPosition);
      bone.gameObject.AddComponent<Rigidbody>().mass = 10;
      bone.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
      return bone;
    }

    /// <summary>
    /// A child AudioSource with a 0.5 s clip named after it. playOnAwake is off, so it sounds only
    /// when played, and Run reads playCount to tell whether the hit and crash sounds fired.
    /// </summary>
    static AudioSource Sound(GameObject parent, string name)
    {
      AudioSource source = Child(parent, name, Vector3.zero).gameObject.AddComponent<AudioSource>();
      source.clip = new AudioClip { name = name, length = 0.5f };
      source.playOnAwake = false;
      return source;
    }

    /// <summary>
    /// The host's road, before each frame: the enabled wheels' torque speeds the bike up, their brakes
    /// hold it (up to their torque) or slow it; the box stops its nose; the wheels' rpm follow the speed.
    /// </summary>
    static void Road(Bike b)
    {
      Transform bike = b.body.transform;
      // Forward is flattened onto the ground plane and normalized, so a pitched or rolled bike
      // does not shrink v; the vertical velocity is left as it is below.
      Vector3 forward = new Vector3(bike.forward.x, 0, bike.forward.z).normalized;
      // v is the signed forward speed; a negative value means reversing.
      float v = Vector3.Dot(b.body.velocity, forward);
      float drive = 0, brakes = 0;
      // Torques are summed over enabled wheels only, but the rpm loop at the end writes every
      // wheel found, disabled ones included.
      WheelCollider[] wheels = bike.GetComponentsInChildren<WheelCollider>();
      foreach (WheelCollider w in wheels)
      {
        if (!w.enabled)
          continue;
        drive += w.motorTorque;
        brakes += w.brakeTorque;
      }
      // One 0.02 s frame of acceleration: a total motor torque of 1000 adds 1000 × 0.0004 × 0.02 =
      // 0.008 m/s per frame, that is 0.4 m/s².
      v += drive * TorqueToAcceleration * 0.02f;
      float stop = brakes * TorqueToAcceleration * 0.02f;
      // Brakes only shrink the speed's magnitude and never flip its sign. With brakes 500, stop is
      // 0.004: v 0.003 becomes 0, v 0.01 becomes 0.006, and v -0.01 becomes -0.006.
      v = Mathf.Abs(v) <= stop ? 0 : v - Mathf.Sign(v) * stop;
      RaycastHit hit;
      // Only forward motion checks for the box, over exactly this frame's travel of v × 0.02 from
      // the nose; reversing never collides.
      if (v > 0 && Physics.Raycast(b.crashPoint.position, forward, out hit, v * 0.02f))
      {
        // On a hit, the bike moves up to the contact point and stops, and the controller gets a
        // Collision carrying the hit collider, just like a contact reported by the engine.
        b.body.position += forward * hit.distance;
        v = 0;
        b.controller.OnCollisionEnter(new Collision { gameObject = hit.collider.gameObject, collider = hit.collider });
      }
      // The horizontal velocity is replaced outright by v along forward; the vertical part keeps
      // what the body had.
      b.body.velocity = new Vector3(forward.x * v, b.body.velocity.y, forward.z * v);
      // Rpm from rolling without slip is v / (2πr) revolutions per second × 60. For example, v 10
      // m/s on radius 0.3 gives about 318 rpm, and a negative v gives a negative rpm.
      foreach (WheelCollider w in wheels)
        w.rpm = v / (2 * Mathf.PI * w.radius) * 60;
    }

    // Rides the frames of `seconds` on the host's road, printing every `printEvery` seconds.
    public static void Ride(Bike b, float seconds, float printEvery = 0)
    {
      // next starts at 0, so when printEvery is positive the first frame always prints.
      float next = 0;
      // One frame per 0.02 s; the half-frame margin of 0.01 rounds the frame count despite float
      // drift, so 0.3 s gives 15 frames and 0.02 s gives exactly one.
      for (float t = 0; t + 0.01f < seconds; t += 0.02f)
      {
        // Road runs before the host step, so the step starts from this frame's speed and wheel
        // rpm.
        Road(b);
        EngineHost.Step(0.02f);
        // After a print, next advances by printEvery rather than jumping to t, so prints stay on a
        // fixed grid; with 0.5 they come at t = 0, 0.5, 1.0 and so on.
        if (printEvery > 0 && t + 0.01f >= next)
        {
          Print(b);
          next += printEvery;
        }
      }
    }

    // A private field of the controller, as the editor's inspector shows it (gear, engineRPM...).
    public static float Field(object o, string name)
    {
      // Reads a non-public instance field by name; for an unknown name GetField returns null and
      // the GetValue call throws. Convert.ToSingle accepts int and float fields alike.
      object value = o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);
      return System.Convert.ToSingle(value);
    }

    public static int Gear(Bike b)
    {
      // The controller's actualGear; Print shows gear 0 as R.
      return (int)Field(b.controller, "actualGear");
    }

    public static WheelCollider FrontWheel(Bike b)
    {
      // The first WheelCollider in hierarchy order under the controller; Print and Run read the
      // steer angle from it.
      return b.controller.GetComponentsInChildren<WheelCollider>()[0];
    }

    static void Print(Bike b)
    {
      // Print uses Time.time rather than the ride's own t, so lines from separate Ride calls share
      // one timeline.
      int gear = Gear(b);
      Say(string.Format("  t={0,5:0.00}s gear={1} RPM={2,4:0} torque={3,5:0} speed={4,4:0} throttle={5,4:0} steer={6,3:0} wheelie={7,2:0} pitch={8:0.00}",
        Time.time, gear == 0 ? "R" : gear.ToString(), Field(b.controller, "engineRPM"), Field(b.controller, "actualTorque"), b.controller.Speed,
        Field(b.controller, "actualAcceleration"), FrontWheel(b).steerAngle, Field(b.controller, "actualWheelie"), b.controller.GetComponent<AudioSource>().pitch));
    }

    static void Say(string text)
    {
      System.Console.WriteLine(text);
    }

    static void Hold(string button, bool held)
    {
      Input.SetButton(button, held);
    }

    public static void Run()
    {
      EngineHost.Reset();
      Bike b = Build(160);
      Transform rider = b.rider.transform;

      Say("Left held at a standstill: full steer:");
      Hold("Left", true);
      // 0.3 s is 15 frames; the Print afterwards shows where the steer settled.
      Ride(b, 0.3f);
      Print(b);
      Hold("Left", false);

      Say("Accel held: throttle ramps, gears go up above 4000 RPM, torque follows gear and table, pitch the RPM:");
      Hold("Accel", true);
      // Accel stays held through the steer, boost and crash steps, and is released only after
      // CrashState turns on.
      Ride(b, 5.5f, 0.5f);
      Say("Right held at speed: a narrower steer:");
      Hold("Right", true);
      Ride(b, 0.5f);
      Print(b);
      Hold("Right", false);

      Say("Shift held 2 s (speed over 50, gear 2 or more): the boost lifts a wheelie:");
      // The boost is a key, not a named button, so it is pressed through SetKey.
      Input.SetKey(KeyCode.LeftShift, true);
      Ride(b, 2, 0.5f);
      Input.SetKey(KeyCode.LeftShift, false);

      Say("On the throttle into the box ahead, above speedToCrash " + b.controller.speedToCrash + ":");
      // One frame at a time, so the Print below shows the exact frame where CrashState turned on;
      // this loop has no frame limit.
      while (!b.controller.CrashState)
        Ride(b, 0.02f);
      Print(b);
      Hold("Accel", false);
      // After Accel is released and one more frame runs, the rider's parent, Animator, ragdoll and
      // the sounds' play counts are read.
      Ride(b, 0.02f);
      Say(string.Format("  crash: CrashState={0} rider parent={1} Animator on={2} ragdoll kinematic={3} hit sound={4} crash sound={5}",
        b.controller.CrashState, rider.parent == null ? "none" : rider.parent.name, b.rider.GetComponent<Animator>().enabled,
        rider.Find("Spine").GetComponent<Rigidbody>().isKinematic, b.rider.getHitSound.playCount, b.controller.crashingSound.playCount));
      // The stand-in has no collisions: the host lays the thrown bike on its side.
      b.body.rotation = b.body.rotation * Quaternion.Euler(0, 0, 70);
      // This stops 0.1 s short of timeToRestoreAfterACrash and then rides 0.2 s more, so the two
      // prints fall just before and just after the restore time.
      Ride(b, b.controller.timeToRestoreAfterACrash - 0.1f);
      Say(string.Format("  t={0:0.0}s: CrashState={1} rider parent={2}", Time.time, b.controller.CrashState, rider.parent == null ? "none" : rider.parent.name));
      Ride(b, 0.2f);
      // The pose test compares with the local position Build gave the rider; DeltaAngle reports
      // the 70 degree roll applied above in the range −180..180.
      Say(string.Format("  t={0:0.0}s: CrashState={1} rider parent={2} at rest pose={3} bike roll={4:0}", Time.time, b.controller.CrashState,
        rider.parent.name, rider.localPosition == new Vector3(0, 0.3f, -0.2f), Mathf.DeltaAngle(0, b.body.rotation.eulerAngles.z)));

      Say("Brake held at a standstill: first to reverse, backing away from the box:");
      // Brake from a standstill engages reverse; backing away from the box makes room for the slow
      // approach that follows.
      Hold("Brake", true);
      Ride(b, 2, 0.5f);
      Hold("Brake", false);

      Say("Accel held: back to first, into the same box below speedToCrash:");
      Hold("Accel", true);
      // 3 s of throttle from the backed-off spot, which the printed label expects to stay under
      // speedToCrash, so the box stops the bike without a crash.
      Ride(b, 3, 0.5f);
      Say(string.Format("  stopped at the box: CrashState={0} rider on MainBody={1}", b.controller.CrashState, rider.parent == b.controller.MainBody));
      Hold("Accel", false);

      Say("Touch screen: one finger on the on-screen Accel, a second on the joystick pushes right, then lifts:");
      // OnScreenControls and Touches come from HudScene through the static using; onJoystick is
      // finger 1 at (300, 200).
      Touch onAccel = OnScreenControls("Accel");
      Touch onJoystick = new Touch { fingerId = 1, position = new Vector2(300, 200) };
      Ride(b, 0.6f);
      // Touches sets which fingers are down. The argument order and the sequence of calls vary
      // which finger went down first, to check that each finger drives only its own control.
      Touches(onAccel, onJoystick);
      Ride(b, 0.3f);
      Say(string.Format("  both down: Accel={0} joystick={1} steer={2:0}", RALNEVANCrossPlatformInputManager.GetButton("Accel"),
        RALNEVANNewJoystick.Singleton.JoystickInput, FrontWheel(b).steerAngle));
      Touches(onAccel);
      Ride(b, 0.3f);
      Say(string.Format("  joystick finger lifted: Accel={0} joystick={1} steer={2:0}", RALNEVANCrossPlatformInputManager.GetButton("Accel"),
        RALNEVANNewJoystick.Singleton.JoystickInput, FrontWheel(b).steerAngle));
      Touches(onJoystick);
      Ride(b, 0.1f);
      Touches(onJoystick, onAccel);
      Ride(b, 0.3f);
      Touches(onAccel);
      Ride(b, 0.1f);
      Say(string.Format("  joystick finger first, then Accel, then the joystick finger lifted: Accel={0} joystick={1} steer={2:0}",
        RALNEVANCrossPlatformInputManager.GetButton("Accel"), RALNEVANNewJoystick.Singleton.JoystickInput, FrontWheel(b).steerAngle));
      // No fingers down, so nothing stays pressed after the scene.
      Touches();
    }
  }
}
