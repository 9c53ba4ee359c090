using UnityEngine;

public class Gyroscopie : MonoBehaviour {

	public static Gyroscopie Instance;
	
	UnityEngine.Gyroscope gyro;
	
	private Quaternion rotFix;
	
	bool gyroActive;
	bool isGyroAvailable;

	bool lockGyro;
	
	void Awake(){
		Instance = this;
	}

	void Start () {
	}

	public void ActiveGyro()
	{
		#if UNITY_IPHONE || UNITY_ANDROID
		isGyroAvailable = SystemInfo.supportsGyroscope;
		
		if(isGyroAvailable)
		{
			gyro = Input.gyro;
			gyro.enabled = true;
			
			rotFix = new Quaternion(0, 0, 1, 0);
			
			transform.parent.transform.eulerAngles = new Vector3(90, 90, 0);
			
			gyroActive = true;
		}
		#endif

	}


	public void DesactiveGyro()
	{
		Vector3 angleRot = transform.forward;	
		angleRot.y = 0;
		transform.forward = angleRot;
		gyroActive = false;
	}

	public bool IsGyroActive()
	{
		return gyroActive;
	}

	public void Lock()
	{
		lockGyro = true;
	}

	public void Unlock()
	{
		lockGyro = false;
	}

	void Update () {

		#if UNITY_IPHONE || UNITY_ANDROID
		if(gyroActive && isGyroAvailable && !lockGyro)
		{
			Quaternion attitudeGyro = gyro.attitude * rotFix;
			transform.localRotation = attitudeGyro;
		}
		#endif
	}
}
