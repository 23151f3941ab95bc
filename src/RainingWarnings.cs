/*
 * Switches its particle emission between zero and theEmissionRate depending on whether any object
 * has a warning request counted in objectsRequestingWarning.
 */
using UnityEngine;

public class RainingWarnings : MonoBehaviour 
{
	public int objectsRequestingWarning;
	public float theEmissionRate = .25f;
	public float currentEmissionRate;
	
	ParticleSystem rwps;
	// Use this for initialization
	void Start () 
	{
		rwps = gameObject.particleSystem;
		rwps.emissionRate = 0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Compares against exact values, so the rate is written only when it switches.
		if (objectsRequestingWarning > 0 && rwps.emissionRate == 0f)
		{
			rwps.emissionRate = theEmissionRate;
		}
		
		if (objectsRequestingWarning <= 0 && rwps.emissionRate == theEmissionRate)
		{
			rwps.emissionRate = 0f;
		}
	}
}
