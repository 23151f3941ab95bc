/*
 * Orbits this transform around center at 360/fullRotationInXSeconds degrees per second, so the
 * default 10 seconds gives 36 degrees per second, always facing center. It also backs away along
 * its own view direction, with the speed rising by pullbackAccelRate each second, until
 * pulledBackAmount reaches maxPullBack.
 */
using UnityEngine;

public class RealStartCamera : MonoBehaviour 
{
	public GameObject center;
	public float fullRotationInXSeconds = 10f;
	public float pullbackRate = 10f;
	public float pullbackAccelRate = 1.1f;
	public float pulledBackAmount;
	public float maxPullBack = 9000f;
	// Use this for initialization
	void Start () {
		// The pull-back count starts from the main camera's z position.
		pulledBackAmount = Camera.main.transform.position.z;
	}
	
	// Update is called once per frame
	void Update () {
		
		float theSpeed = 360/fullRotationInXSeconds;
		
		transform.RotateAround(center.transform.position, 
		                       Vector3.up, 
		                       Time.deltaTime * theSpeed);
		transform.LookAt(center.transform, Vector3.up);
		
		//camera pull back
		if (pulledBackAmount < maxPullBack)
		{
			pullbackRate += pullbackAccelRate * Time.deltaTime;
			float modifierAmount = pullbackRate * Time.deltaTime;
			transform.Translate(-Vector3.forward * modifierAmount, Space.Self);
			pulledBackAmount += modifierAmount;
		}
		
	}
}
