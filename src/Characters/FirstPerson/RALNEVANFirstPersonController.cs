using UnityEngine;
using RALNEVAN.SpecialInput;

namespace RALNEVAN.Characters.FirstPerson
{
  /// <summary>
  /// Walks its CharacterController from the Horizontal/Vertical input (and the on-screen joystick),
  /// jumps on Jump, and turns the character (yaw) and its camera (pitch) with the mouse. With
  /// AIEnabled the input is left alone (the AI moves the character) and only gravity acts. While it
  /// runs it keeps the camera at its own place (the character moves the camera only while this is off).
  /// </summary>
  public class RALNEVANFirstPersonController : MonoBehaviour
  {
    public static float XSENSITIBITY = 2.0f;
    public static float YSENSITIBITY = 2.0f;

    public bool enableManualJoystickToMoveCamera = true;
    public bool enableGyroscopeToMoveCamera = false;
    public bool enableManualJoystickToMoveCharacter = true;
    public bool AIEnabled = false;
    public bool automaticForwardMovement = false;
    public bool automaticShootOnEnemies = false;
    public bool m_UseFovKick = true;

    public float speed = 5.0f;
    public float jumpSpeed = 5.0f;

    CharacterController characterController;
    Transform cameraTransform;
    Vector3 cameraBasePosition;
    MouseLook mouseLook = new MouseLook();
    float verticalSpeed = 0.0f;
    bool isJumping = false;
    Vector2 lastMovementVector = Vector2.zero;

    public bool IsGrounded
    {
      get { return characterController.isGrounded; }
    }

    public bool IsJumping
    {
      get { return isJumping; }
    }

    /// <summary>
    /// The last movement input: x strafe, y forward.
    /// </summary>
    public Vector2 LastMovementVector
    {
      get { return lastMovementVector; }
    }

    public MouseLook GetMouseLook()
    {
      return mouseLook;
    }

    void Awake()
    {
      characterController = GetComponent<CharacterController>();
      cameraTransform = GetComponentInChildren<Camera>(true).transform;
      cameraBasePosition = cameraTransform.localPosition;
    }

    /// <summary>
    /// Looks straight ahead again from the character's present rotation.
    /// </summary>
    public void RestartRotations()
    {
      mouseLook.Init(cameraTransform);
    }

    void Update()
    {
      lastMovementVector = Vector2.zero;
      if (AIEnabled == false)
      {
        lastMovementVector = new Vector2(RALNEVANCrossPlatformInputManager.GetAxis("Horizontal"), RALNEVANCrossPlatformInputManager.GetAxis("Vertical"));
        if (enableManualJoystickToMoveCharacter && RALNEVANNewJoystick.Singleton)
          lastMovementVector += RALNEVANNewJoystick.Singleton.JoystickInput;
        if (automaticForwardMovement)
          lastMovementVector.y = 1.0f;
        lastMovementVector = Vector2.ClampMagnitude(lastMovementVector, 1.0f);
        mouseLook.LookRotation(transform, cameraTransform);
        cameraTransform.localPosition = cameraBasePosition;
      }

      if (characterController.isGrounded)
      {
        isJumping = false;
        verticalSpeed = 0.0f;
        if (AIEnabled == false && Input.GetButtonDown("Jump"))
        {
          isJumping = true;
          verticalSpeed = jumpSpeed;
        }
      }
      verticalSpeed += Physics.gravity.y * Time.deltaTime;

      Vector3 move = speed * (transform.right * lastMovementVector.x + transform.forward * lastMovementVector.y);
      move.y = verticalSpeed;
      characterController.Move(move * Time.deltaTime);
    }
  }

  /// <summary>
  /// Mouse look: "Mouse X" turns the character, "Mouse Y" pitches the camera within ±80°, scaled by
  /// the controller's sensitivities. CameraRotation.x is the camera's pitch, .y the character's yaw.
  /// </summary>
  public class MouseLook
  {
    const float MAX_PITCH = 80.0f;

    Vector3 cameraRotation = Vector3.zero;

    public Vector3 CameraRotation
    {
      get { return cameraRotation; }
    }

    public void Init(Transform camera)
    {
      cameraRotation.x = 0.0f;
      camera.localRotation = Quaternion.identity;
    }

    public void LookRotation(Transform character, Transform camera)
    {
      float yaw = Input.GetAxis("Mouse X") * RALNEVANFirstPersonController.XSENSITIBITY;
      cameraRotation.x = Mathf.Clamp(cameraRotation.x - Input.GetAxis("Mouse Y") * RALNEVANFirstPersonController.YSENSITIBITY, -MAX_PITCH, MAX_PITCH);
      character.Rotate(0, yaw, 0);
      cameraRotation.y = character.eulerAngles.y;
      camera.localRotation = Quaternion.Euler(cameraRotation.x, 0, 0);
    }
  }
}
