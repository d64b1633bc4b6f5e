/*
 * Builds a helicopter on a ground box and drives it through a scripted run of key and touch input,
 * stepping the host in 0.02 s frames and printing its height, engine force, heading, pitch, speed,
 * rotor angle and sound. Build attaches every part while the helicopter is inactive, activates it,
 * and only then makes the ground, so the ground's GroundContact runs its physics step after the
 * body's. Fly advances time and prints at a chosen interval; Run sets keys through Input, calls
 * Fly, then releases them. The touch-screen part reuses HudScene's on-screen button, joystick and
 * finger helpers.
 */
using RALNEVAN.Generic;
using RALNEVAN.OneClickAirVehicleCreator;
using RALNEVAN.SpecialInput;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// A helicopter on a ground box: W/S run the engine up and down, the arrows and A/D fly it once it
  /// is off the ground.
  /// </summary>
  public static class HelicopterScene
  {
    /// <summary>
    /// The ground: a box whose top is at y = 0. Make it after the bodies that stand on it.
    /// </summary>
    public static GameObject MakeGround()
    {
      // A box 1 unit high centred at y = -0.5 spans y = -1 to 0, which puts its top at 0.
      GameObject ground = new GameObject("Ground");
      ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
      // The ground object carries GroundContact, so its physics step runs once per frame for every
      // body in the scene.
      ground.AddComponent<GroundContact>();
      ground.transform.position = new Vector3(0, -0.5f, 0);
      return ground;
    }

    /// <summary>
    /// The stand-in has no collisions: in the physics phase, after the bodies made before it have
    /// moved, the host keeps them from sinking into the ground.
    /// </summary>
    class GroundContact : Component
    {
      protected override void EngineFixedStep(float dt)
      {
        // Every Rigidbody in the scene is checked, not only those over the box; the box size is
        // never read here, so the floor at y = 0 reaches everywhere.
        foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
        {
          // Kinematic bodies and bodies at or above 0 are left alone; a body found at y = -0.03 is
          // set back to y = 0.
          if (body.isKinematic || body.position.y >= 0)
            continue;
          body.position = new Vector3(body.position.x, 0, body.position.z);
          // Only a downward vertical speed is cleared, so a body that is already rising keeps
          // climbing.
          if (body.velocity.y < 0)
            body.velocity.y = 0;
        }
      }
    }

    /// <summary>
    /// Ground, body with Rigidbody and engine sound, a ground detector below it, main and tail rotor.
    /// </summary>
    public static HelicopterController Build()
    {
      GameObject heli = new GameObject("Helicopter");
      // Kept inactive while its components are added, so none of them sees activation before
      // mainRigidBody and rotorList are filled in; it is switched on once the rotors are attached.
      heli.SetActive(false);
      Rigidbody body = heli.AddComponent<Rigidbody>();
      body.mass = 1200;
      body.drag = 1;
      body.angularDrag = 2;
      AudioSource engine = heli.AddComponent<AudioSource>();
      engine.clip = new AudioClip { name = "RotorLoop", length = 2 };
      engine.loop = true;
      // The loop does not start by itself when the object activates.
      engine.playOnAwake = false;
      // The detector sits 0.1 above the body's origin.
      Child(heli, "GroundDetector", new Vector3(0, 0.1f, 0)).AddComponent<IsGroundedDetector>();
      HelicopterController controller = heli.AddComponent<HelicopterController>();
      controller.mainRigidBody = body;
      // The main rotor is added first, so rotorList[0] is the one Print reads the spin angle from.
      controller.rotorList.Add(Child(heli, "MainRotor", new Vector3(0, 2, 0)).AddComponent<GenericRotator>());
      GameObject tail = Child(heli, "TailRotor", new Vector3(0.3f, 1.5f, -5));
      // Turned 90 degrees about z so the tail rotor spins about a sideways axis.
      tail.transform.localRotation = Quaternion.Euler(0, 0, 90);
      controller.rotorList.Add(tail.AddComponent<GenericRotator>());
      heli.SetActive(true);
      MakeGround();
      return controller;
    }

    /// <summary>
    /// SetParent with false keeps the given localPosition relative to the parent rather than the
    /// world.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
      GameObject child = new GameObject(name);
      child.transform.SetParent(parent.transform, false);
      child.transform.localPosition = localPosition;
      return child;
    }

    /// <summary>
    /// Steps the frames of `seconds`, printing every `printEvery` seconds.
    /// </summary>
    public static void Fly(HelicopterController heli, float seconds, float printEvery = 0)
    {
      float next = 0;
      // The half-step margin absorbs float drift in t: for seconds = 0.5 the loop runs t = 0 to
      // 0.48, exactly 25 steps of 0.02.
      for (float t = 0; t + 0.01f < seconds; t += 0.02f)
      {
        EngineHost.Step(0.02f);
        // The first frame always prints; the 0.01 margin lets the frame at t = 0.24 count as
        // reaching next = 0.25.
        if (printEvery > 0 && t + 0.01f >= next)
        {
          Print(heli);
          next += printEvery;
        }
      }
    }

    public static float Pitch(Transform t)
    {
      // DeltaAngle maps the 0 to 360 Euler x angle into -180 to 180, so 350 prints as -10.
      return Mathf.DeltaAngle(0, t.eulerAngles.x);
    }

    static void Print(HelicopterController heli)
    {
      Transform body = heli.mainRigidBody.transform;
      // Forward speed is the velocity projected on the body's forward axis; rotor is the main
      // rotor's local y angle.
      System.Console.WriteLine("  t={0,5:0.00}s height={1,6:0.00} engine={2,5:0.00} heading={3,5:0.0} pitch={4,5:0.0} forward speed={5,5:0.00} grounded={6} rotor={7,6:0.0}deg sound pitch={8:0.00} playing={9}",
        Time.time, body.position.y, heli.EngineForce, body.eulerAngles.y, Pitch(body),
        Vector3.Dot(heli.mainRigidBody.velocity, body.forward), heli.GetComponentInChildren<IsGroundedDetector>().IsOnGrounded,
        heli.rotorList[0].transform.localEulerAngles.y, heli.GetComponent<AudioSource>().pitch, heli.GetComponent<AudioSource>().isPlaying);
    }

    public static void Run()
    {
      EngineHost.Reset();
      HelicopterController heli = Build();

      System.Console.WriteLine("Helicopter on the ground, engine off; Up arrow held does nothing on the ground:");
      Input.SetKey(KeyCode.UpArrow, true);
      Fly(heli, 0.5f, 0.25f);
      Input.SetKey(KeyCode.UpArrow, false);

      System.Console.WriteLine("W held 3 s: engine force rises, rotors spin, sound plays, it lifts off:");
      Input.SetKey(KeyCode.W, true);
      Fly(heli, 3, 0.5f);
      Input.SetKey(KeyCode.W, false);

      System.Console.WriteLine("W let go: it climbs until the lift (less the higher it is) meets gravity:");
      Fly(heli, 6, 1);

      System.Console.WriteLine("Up arrow and D held 4 s: tilts forward, flies forward and turns right:");
      Input.SetKey(KeyCode.UpArrow, true);
      Input.SetKey(KeyCode.D, true);
      Fly(heli, 4, 0.5f);
      Input.SetKey(KeyCode.UpArrow, false);
      Input.SetKey(KeyCode.D, false);

      System.Console.WriteLine("Let go: levels out:");
      Fly(heli, 3, 1);

      System.Console.WriteLine("Touch screen: one finger holds the on-screen AirAccel, a second pushes the joystick right 2 s, then lifts:");
      Touch onAirAccel = HudScene.OnScreenControls("AirAccel");
      Fly(heli, 0.6f);
      // The second finger is 100 px right of the joystick at pixel 200, 200, so it pushes the
      // joystick right while finger 0 keeps AirAccel down.
      HudScene.Touches(onAirAccel, new Touch { fingerId = 1, position = new Vector2(300, 200) });
      Fly(heli, 2, 0.5f);
      // Only finger 0 is passed, so the joystick finger lifts while AirAccel stays held.
      HudScene.Touches(onAirAccel);
      Fly(heli, 0.1f);
      System.Console.WriteLine("  joystick finger lifted: joystick {0}, AirAccel held {1}", RALNEVANNewJoystick.Singleton.JoystickInput,
        RALNEVANCrossPlatformInputManager.GetButton("AirAccel"));
      // No fingers at all: the emulated mouse is released too.
      HudScene.Touches();

      System.Console.WriteLine("S held: engine force falls to 0 (never below) and it comes down:");
      Input.SetKey(KeyCode.S, true);
      Fly(heli, 8, 1);
      Input.SetKey(KeyCode.S, false);
    }
  }
}
