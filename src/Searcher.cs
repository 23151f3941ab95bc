/*
 * Expands a sphere collider from startRadius until limit objects are found. Each collision emits a
 * particle burst, and objects tagged Branch or Node are added to foundGOs with a burst in their
 * own color.
 */
using UnityEngine;
using System.Collections;

public class Searcher : MonoBehaviour 
{
	public float startRadius = 100f;
	public float expansionRate = 10f;
	public ArrayList foundGOs;

	SphereCollider sc;

    public int limit;

    public float timeToFind;

    public Color32 oceColor;
    public Color32 branchColor;
    public Color32 nodeColor;

	// Use this for initialization
	void Start () 
	{
		sc = gameObject.GetComponent<SphereCollider>();
		sc.radius = startRadius;
		foundGOs = new ArrayList();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (foundGOs.Count < limit)
		{
			// Growth per frame is deltaTime times timeScale, so at a time scale of 1 the radius
			// grows by expansionRate per second.
			sc.radius += expansionRate * (Time.deltaTime * Time.timeScale);
		}
	}
	

	void OnCollisionEnter(Collision c)
	{
		string hitTag = c.gameObject.tag;
		Debug.Log ("Hit Object: " + hitTag);
		// Every collision gets this burst, even when a tagged burst follows.
		gameObject.particleSystem.Emit(Vector3.zero, new Vector3(0, 50, 0), 500, 50, oceColor);
		if (c.gameObject.CompareTag ("Branch"))
		{
			Debug.Log("COLLISION DETECTED");
            gameObject.particleSystem.Emit(Vector3.zero, new Vector3(0, 50, 0), 500, 50, branchColor);
            // The list does not check for duplicates, so an object that collides again is added
            // again.
            foundGOs.Add (c.gameObject);			
		}
		if (c.gameObject.CompareTag ("Node"))
		{
			Debug.Log ("COLLISION DETECTED");
		    gameObject.particleSystem.Emit(Vector3.zero, new Vector3(0, 50, 0), 500, 50, nodeColor);
			foundGOs.Add (c.gameObject);
		}
	}

	void SetLimit(int givenInt)
	{
		limit = givenInt;
	}
}
