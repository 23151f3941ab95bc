/*
 * Every 40 frames, reads the state of the object named Arbiter and, while it is victory, sets this
 * object's material colour to fully transparent black.
 */
using UnityEngine;

public class DisableIfGameOver : MonoBehaviour {

	private Arbiter arb;
	private Material targetMat;
	
	private int nextFrameToCheck;
	private int checkEveryXFrames = 40;
	
	// Use this for initialization
	void Start () 
	{
		GameObject theArb = GameObject.Find("Arbiter");
		arb = theArb.GetComponent<Arbiter>();
		
		// Starting from the current frame puts the first check on the next frame.
		nextFrameToCheck = Time.frameCount;
		
		targetMat = gameObject.renderer.material;	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Time.frameCount > nextFrameToCheck)
		{
			if(arb.state == "victory")
			{
				targetMat.color = new Color(0, 0, 0, 0);
			}		
			
			nextFrameToCheck = Time.frameCount + checkEveryXFrames;
		}
	}
}
