/*
 * Keeps a rider posed on a motorbike and handles crashes. The animator IK pass pins hands and feet
 * to their target transforms, and `LateUpdate` applies a fixed spine rotation after animation.
 * `Update` casts a short ray from `CrashDetectionPoint`; above crash speed a hit detaches the
 * rider, turns on child rigidbodies, disables the `Animator` and starts a timer. When the timer
 * reaches 0, the rider is reattached at the local pose stored in `Awake`, and after a crash the
 * bike is pushed up and levelled.
 */
using UnityEngine;
using RALNEVAN.Basics;

namespace RALNEVAN.OneClickMotorbikeCreator
{
public class MotorbikerIK : MonoBehaviour {

protected Animator animator;
public Transform myBike;
public Transform player;

public Transform CrashDetectionPoint;
public Transform spineIK;
public Transform rightHandIK;
public Transform leftHandIK;
public Transform rightFootIK;
public Transform leftFootIK;
public AudioSource getHitSound;

Rigidbody bikeRigidbody;

MotorbikeController actualMotorbikeController;
Vector3 direction = Vector3.zero;
public Vector3 spineRotation =Vector3.zero;

Vector3 myPosition;
Quaternion myRotation;
float timer=0;
float steer = 0;
bool grounded = true;
float groundedTime = 0;

/// <summary>
/// The pose stored here is what every restore snaps back to. Rigidbodies turned on here are turned
/// off in the first `Update`, because the timer starts at 0.
/// </summary>
private void Awake()
{
actualMotorbikeController = myBike.GetComponent<MotorbikeController>();
animator = player.GetComponent<Animator>();
myPosition = player.localPosition;
myRotation = player.localRotation;
BasicFunctions.ActivateChildsRigidBody(this.transform);
bikeRigidbody = myBike.GetComponent<Rigidbody>();
}




/// <summary>
/// All weights are set to 1 even when a target is null; a null target only skips setting its
/// position and rotation.
/// </summary>
void OnAnimatorIK(){
	animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
	animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1);
	animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
	animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1);
	animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
	animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);
	animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
	animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);
	
	if(leftHandIK!=null){
	animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandIK.position);
	animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandIK.rotation);
	}
	if(rightHandIK!=null){
	animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandIK.position);
	animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandIK.rotation);
	}
	if(rightFootIK!=null){
	animator.SetIKPosition(AvatarIKGoal.RightFoot, rightFootIK.position);
	animator.SetIKRotation(AvatarIKGoal.RightFoot, rightFootIK.rotation);
	}
	if(leftFootIK!=null){
	animator.SetIKPosition(AvatarIKGoal.LeftFoot, leftFootIK.position);
	animator.SetIKRotation(AvatarIKGoal.LeftFoot, leftFootIK.rotation);
	}
}

/// <summary>
/// Runs after animation, so this rotation replaces the animated spine pose each frame.
/// </summary>
void LateUpdate()
{
if(spineIK)	
spineIK.localRotation = Quaternion.Euler(spineRotation);
}

// Update is called once per frame
void Update ()
{


// `MoveTowards` lands exactly on 0, which the equality test below relies on.
if(timer!=0)
timer=Mathf.MoveTowards(timer,0,Time.deltaTime);

if(actualMotorbikeController.GetIsGrounded()){
direction = CrashDetectionPoint.TransformDirection(Vector3.forward);
}
else {
// In the air the ray tilts downward in local space, so ground ahead of the bike can also count as
// a crash.
direction = CrashDetectionPoint.TransformDirection(0,-0.25f,1);
}

		// The ray is 0.5 long. Each frame the hit repeats, the timer restarts at the full restore
		// time.
		if(actualMotorbikeController.crashingAllowed && 
		Physics.Raycast(CrashDetectionPoint.position, direction, out RaycastHit hit ,0.5f)
		&& actualMotorbikeController.Speed>actualMotorbikeController.speedToCrash){

			// The sound plays once, because the parent is null on later frames.
			if(player.parent!=null){
			getHitSound.GetComponent<AudioSource>().Play();	
			player.parent=null;
			}
		BasicFunctions.ActivateChildsRigidBody(transform);
		player.GetComponent<Animator>().enabled=false;
		actualMotorbikeController.CrashState=true;
		timer=actualMotorbikeController.timeToRestoreAfterACrash;
		}
		
		// Runs on every frame the timer is 0, not only after a crash, so the rider is snapped to
		// the stored pose each normal frame.
		if(timer==0){

		player.GetComponent<Animator>().enabled=true;	
		BasicFunctions.DeactivateChildsRigidBody(transform);
		player.parent=actualMotorbikeController.MainBody.transform;
		player.localPosition = myPosition;
		player.localRotation=myRotation ;
			if(actualMotorbikeController.CrashState){
			// Applied with the default force mode for a single frame, then the bike is set upright
			// with only its yaw kept.
			bikeRigidbody.AddForce(Vector3.up*10000);
			
			bikeRigidbody.MoveRotation(Quaternion.Euler(0,transform.eulerAngles.y,0));
			actualMotorbikeController.CrashState=false;
			}

		}
			

		
		
		
		// Steering and grounded smoothing pause while the rider is ragdolled.
		if(!player.GetComponent<Animator>().enabled)
		return;
		
		// The bike's steer is copied only above speed 50 while grounded; otherwise `steer` eases
		// toward 0 at 10 per second.
		if(actualMotorbikeController.Speed>50 && grounded)
		steer = actualMotorbikeController.Steer;
		else steer = Mathf.MoveTowards(steer, 0, Time.deltaTime*10);

		if(actualMotorbikeController.GetIsGrounded()){
		grounded = true; 
		// Decaying at 10 per second from 2, `grounded` turns false after about 0.2 seconds in the
		// air.
		groundedTime = 2; 
		}
		else {
		groundedTime = Mathf.MoveTowards(groundedTime,0,Time.deltaTime*10);
		if(groundedTime==0)
		grounded = false;
		}
	
}//end fn

}//end class
}//end namespace
