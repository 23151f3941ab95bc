/*
 * While the main camera's CameraControls state manager reports paused, this orbits the object
 * around center's position about world up, making one full turn every fullRotationInXSeconds
 * seconds.
 */
using UnityEngine;

public class LevelStartCam : MonoBehaviour
{
    public GameObject center;
    public float fullRotationInXSeconds = 10.0f;
    
    CameraControls cc;

    void Start()
    {
        cc = Camera.main.GetComponent<CameraControls>();
    }

    void Update()
    {
        if (cc.theStateManager.activeState == CameraControls.ManualState.paused)
        {
            float degreesPerSecond = 360/fullRotationInXSeconds;
            transform.RotateAround(center.transform.position, Vector3.up, Time.deltaTime * degreesPerSecond);
        }
    }
}
