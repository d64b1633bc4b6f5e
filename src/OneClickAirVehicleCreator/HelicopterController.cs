/*
 * Helicopter control. Update gathers button, keyboard and joystick input into flags each frame. It
 * steps EngineForce and nudges actualMovement (each axis clamped to −1..1) toward the input or
 * back toward zero, then drives rotor speed and audio pitch from the engine force. FixedUpdate
 * turns that shared state into physics: lift that fades with height, smoothed yaw torque, forward
 * thrust, and a lean written directly into the rotation. While IsOnGround is true, directional
 * input is ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using RALNEVAN.Generic;
using RALNEVAN.Basics;
using RALNEVAN.SpecialInput;

namespace RALNEVAN.OneClickAirVehicleCreator
{
  public class HelicopterController : GenericVehicleController
  {
    public Rigidbody mainRigidBody;
    public List<GenericRotator> rotorList = new List<GenericRotator>();

    public float forwardForce = 9.0f;
    public float turnForce = 3.0f;
    public float lateralLeanIntensityPercent = 1.5f;
    public float lateralLeanIntensity = 30.0f;
    public float forwardTiltIntensity = 20.0f;
    public float maximunHeight = 40.0f;
    public float turnForcePercent = 1.5f;

    private Vector2 actualMovement = Vector2.zero;
    private Vector2 actualLean = Vector2.zero;
    private AudioSource actualAudioSource;

    private float actualEngineForce;

    private float actualTurn;

    private bool accelerateButton;
    private bool brakeButton;
    private bool toLeftButton;
    private bool toRightButton;
    private bool upWardButton;
    private bool downWardButton;
    private bool toTurnRight;
    private bool toTurnLeft;

    private IsGroundedDetector isGroundedDetector;
     
    protected override void AwakeExtended()
    {
      this.VehicleControllerType = cVehicleControllerType.copter;

      // A new GenericMainCharacter is added on every call, marked as an air controllable.
      GenericMainCharacter newGenericMainCharacter = gameObject.AddComponent<GenericMainCharacter>();

      newGenericMainCharacter.controllableType = GenericMainCharacter.cControllableType.air;
    }

    // Use this for initialization
    void Start()
    {
      this.VehicleControllerType = cVehicleControllerType.copter;
     
      actualAudioSource = GetComponent<AudioSource>();

      isGroundedDetector = gameObject.GetComponentInChildren<IsGroundedDetector>();
    }

    /// <summary>
    /// Only ever sets flags to true. Because it runs after Update clears them, joystick input adds
    /// to keyboard input. Any nonzero axis counts as fully pressed.
    /// </summary>
    private void CatchNewJoystickActions()
    {
      if (RALNEVANNewJoystick.Singleton)
      {
        if (RALNEVANNewJoystick.Singleton.JoystickInput.x < 0)
          toLeftButton = true;

        if (RALNEVANNewJoystick.Singleton.JoystickInput.x > 0)
          toRightButton = true;

        if (RALNEVANNewJoystick.Singleton.JoystickInput.y > 0)
          upWardButton = true;

        if (RALNEVANNewJoystick.Singleton.JoystickInput.y < 0)
          downWardButton = true;
      }
    }

    void FixedUpdate()
    {
      // Lift factor is 1 at height ≤ 0 and 0 at maximunHeight or above. For example, y = 10 with
      // maximunHeight 40 gives 0.75.
      float modifiedEngineForce = 1.0f - Mathf.Clamp(mainRigidBody.transform.position.y / maximunHeight, 0.0f, 1.0f);

      // Lerp(0, E, t) equals E·t. Multiplying by mass makes the acceleration independent of mass:
      // with t 0.75, EngineForce 12 and mass 2, the force is 18 along local up.
      modifiedEngineForce = Mathf.Lerp(0, EngineForce, modifiedEngineForce) * mainRigidBody.mass;

      mainRigidBody.AddRelativeForce(Vector3.up * modifiedEngineForce);

      // With no forward input, this is simply actualMovement.x. Forward input blends it toward
      // x·(lateralLeanIntensityPercent − |y|): with x = 1, y = 1 and 1.5, the result is 0.5, so
      // full forward flight halves the turn.
      float turnForceModifier = Mathf.Lerp(actualMovement.x, actualMovement.x * (lateralLeanIntensityPercent - Mathf.Abs(actualMovement.y)), Mathf.Max(0.0f, actualMovement.y));

      float desiredTurn = turnForce * turnForceModifier;

      // Eases toward the target by the fraction fixedDeltaTime·turnForce each step, for example
      // 0.02·3 = 0.06.
      actualTurn = Mathf.Lerp(actualTurn, desiredTurn, Time.fixedDeltaTime * turnForce);

      mainRigidBody.AddRelativeTorque(0, actualTurn * mainRigidBody.mass, 0);

      // Max clamps negative values to zero, so backward input tilts the helicopter but gives no
      // reverse thrust.
      mainRigidBody.AddRelativeForce(Vector3.forward * Mathf.Max(0.0f, actualMovement.y * forwardForce * mainRigidBody.mass));

      // Time.deltaTime inside FixedUpdate equals the fixed step. Targets are x·30° of roll and
      // y·20° of pitch.
      actualLean.x = Mathf.Lerp(actualLean.x, actualMovement.x * lateralLeanIntensity, Time.deltaTime);

      actualLean.y = Mathf.Lerp(actualLean.y, actualMovement.y * forwardTiltIntensity, Time.deltaTime);

      // Overwrites any pitch and roll from physics while keeping the current yaw.
      mainRigidBody.transform.localRotation = Quaternion.Euler(actualLean.y, mainRigidBody.transform.localEulerAngles.y, -actualLean.x);
    }

    public float EngineForce
    {
      get
      {
        return actualEngineForce;
      }

      set
      {
        actualEngineForce = value;
      }
    }

    // Update is called once per frame
    void Update()
    {
      //Player Input
      accelerateButton = false;
      // The flags are cleared every frame so they reflect only the current frame's input.
      brakeButton = false;
      toLeftButton = false;
      toRightButton = false;
      upWardButton = false;
      downWardButton = false;
      toTurnRight = false;
      toTurnLeft = false;

      //COMMON
      if (RALNEVANCrossPlatformInputManager.GetButton("AirAccel"))
        accelerateButton = true;
      else if (RALNEVANCrossPlatformInputManager.GetButton("AirBrake"))
        brakeButton = true;              

      if (RALNEVANCrossPlatformInputManager.GetButton("AirLeft"))
        toLeftButton = true;
      else if (RALNEVANCrossPlatformInputManager.GetButton("AirRight"))
        toRightButton = true;

      if (Input.GetKey(KeyCode.W))
        accelerateButton = true;
      else if (Input.GetKey(KeyCode.S))
        brakeButton = true;

      if (Input.GetKey(KeyCode.UpArrow))
        upWardButton = true;
      else if (Input.GetKey(KeyCode.DownArrow))
        downWardButton = true;

      if (Input.GetKey(KeyCode.A))
        toLeftButton = true;
      else if (Input.GetKey(KeyCode.D))
        toRightButton = true;

      CatchNewJoystickActions();

      //Player actions
      float stepToUp = 0.0f;
      float stepToSide = 0.0f; 

      // Default step pulls movement back toward zero by fixedDeltaTime per frame. At 0.02, a full
      // 1 takes 50 frames to return to 0. Input below overrides this step.
      if (actualMovement.y > 0)
        stepToUp = -Time.fixedDeltaTime;
      else if (actualMovement.y < 0)
        stepToUp = Time.fixedDeltaTime;

      if (actualMovement.x > 0)
        stepToSide = -Time.fixedDeltaTime;
      else if (actualMovement.x < 0)
        stepToSide = Time.fixedDeltaTime;

      // Per-frame steps, so the ramp rate depends on frame rate. Braking is floored at 0.
      if (accelerateButton)
        EngineForce += 0.1f;

      if (brakeButton)
      {
        EngineForce -= 0.12f;

        if (EngineForce < 0)
          EngineForce = 0;
      }

      if (upWardButton && !IsOnGround)
        stepToUp = Time.fixedDeltaTime;

      // If both up and down are set, this later check wins.
      if (downWardButton && !IsOnGround)
        stepToUp = -Time.fixedDeltaTime;

      if (toLeftButton && !IsOnGround)
        stepToSide = -Time.fixedDeltaTime;

      if (toRightButton && !IsOnGround)
        stepToSide = Time.fixedDeltaTime;

      if (toTurnLeft && !IsOnGround)
        mainRigidBody.AddRelativeTorque(0, (turnForcePercent - Mathf.Abs(actualMovement.y)) * mainRigidBody.mass, 0);

      if (toTurnRight && !IsOnGround)
        mainRigidBody.AddRelativeTorque(0, -(turnForcePercent - Mathf.Abs(actualMovement.y)) * mainRigidBody.mass, 0);

      actualMovement.x = actualMovement.x + stepToSide;
      actualMovement.x = Mathf.Clamp(actualMovement.x, -1.0f, 1.0f);

      actualMovement.y = actualMovement.y + stepToUp;
      actualMovement.y = Mathf.Clamp(actualMovement.y, -1.0f, 1.0f);

      //Apply force to rotors
      for (int i = 0; i < rotorList.Count; i++)
        rotorList[i].multipler = actualEngineForce;

      //Vertical audio tweaks
      if (actualEngineForce > 0 && !actualAudioSource.isPlaying)
      {
        actualAudioSource.Play();
      }

      // An EngineForce of 20 gives pitch 1.0, and the pitch caps at 1.2 from 24 upward.
      actualAudioSource.pitch = Mathf.Clamp(actualEngineForce / 20.0f, 0, 1.2f);
    }

    bool IsOnGround
    {
      get
      {
        if (isGroundedDetector)
          return isGroundedDetector.IsOnGrounded;

        // With no detector, the helicopter counts as grounded, so directional input is always
        // ignored.
        return true;
      }
    }
  }
}
