/*
 * Holds static tuning data for the motorbike and a factory that builds one wheel. The factory
 * makes a child GameObject with a `WheelCollider` at the wheel's position and stores the wheel's
 * transforms and settings in a `MotorbikeWheel`.
 */
using UnityEngine;

namespace RALNEVAN.OneClickMotorbikeCreator
{
[System.Serializable]
public class BasicDefines
{
	public static string VERSION = "0.0.2.7";
	
	public static float[] gearToEnginePerformanceHash =new float[]{0.6f,0.65f,0.7f,0.75f,0.8f,0.85f,0.9f,1.0f,1.0f,0.95f,0.8f,0.7f,0.6f,0.5f,0.45f,0.40f,0.36f,0.33f,0.3f,0.2f,0.1f,0.05f};
	public static float gearToEnginePerformanceHashStep =250;
}//end class
}//end namespace

namespace RALNEVAN.OneClickMotorbikeCreator
{

internal class MotorbikeWheel
{
	public Transform wheel;
	public Transform axle;
	public WheelCollider collider;
	public Vector3 startPos;
	public float rotation;
	public float maxSteer;
	public bool drive;
	public float pos_y;

	/// <summary>
	/// `wheelIndex` is incremented before use, so a counter starting at 0 names the first collider
	/// with suffix 1. The collider object takes the base's rotation. The `pos_y` argument is
	/// overwritten by the collider's local y, so the caller's value has no effect. `startPos` is
	/// the axle's local position at creation.
	/// </summary>
	public static MotorbikeWheel SetWheelComponent(ref int wheelIndex,Transform baseTransform,Transform wheel,Transform axle,bool drive,float maxSteer,float pos_y){
		wheelIndex++;	
		MotorbikeWheel newMotorbikeWheel = new MotorbikeWheel();
		//create the component that management the WheelCollider
		GameObject newWheelCollider = new GameObject(wheel.name+"_wheel_"+wheelIndex);
		newWheelCollider.transform.parent=baseTransform;
		newWheelCollider.transform.position = wheel.position;
		newWheelCollider.transform.eulerAngles=baseTransform.eulerAngles;
		pos_y = newWheelCollider.transform.localPosition.y;
		
		newWheelCollider.AddComponent(typeof(WheelCollider));
		
		
		newMotorbikeWheel.drive = drive;
		newMotorbikeWheel.wheel = wheel;	
		newMotorbikeWheel.axle = axle;
		newMotorbikeWheel.collider =newWheelCollider.GetComponent<WheelCollider>();
		newMotorbikeWheel.pos_y=pos_y;
		newMotorbikeWheel.maxSteer =maxSteer;
		newMotorbikeWheel.startPos = axle.transform.localPosition;
		

		
		return newMotorbikeWheel;
	}
	
}//end class

}//end namespace
