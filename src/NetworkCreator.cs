/*
 * At start-up this picks a random target yaw. Each frame it turns the object about Y toward that
 * yaw and clamps it when it passes. Once the yaw has reached the target, it spawns two branch
 * prefabs as children. One faces the target yaw and one faces the opposite direction. Both get the
 * same random length and half of startNodeValue through Branch.InitBranch, and both are recorded
 * in allBranches.
 */
using UnityEngine;
using System.Collections;

public class NetworkCreator : MonoBehaviour
{
    public GameObject branchPrefab;
    float branchAngle;
    bool spawnedBranches;
    public System.Collections.ArrayList allBranches;
    public System.Collections.ArrayList allNodes;
    
    public float maxNodeDistance = 10000f;
    public float minNodeSpace = 1000f;
    public float maxNodeSpace = 3000f;
    public float startNodeValue = 100f;
    public float minNodeValue = 5f;
    public int maxSplits = 3;
    public float maxAngleBetweenSplits = Mathf.PI;
    public float maxRotationTime = 2f;
    
    void Start()
    {
        // One of ten values from π/10 to π, in steps of π/10. It is never 0.
        branchAngle = BinRandom(0f, Mathf.PI, 10);
        allBranches = new System.Collections.ArrayList();
        allNodes = new System.Collections.ArrayList();
    }

    void Update()
    {
        Vector3 eule = transform.eulerAngles;
        // Worked out from the yaw read before this frame's rotation. The clamp and the spawn test
        // below use that same reading.
        bool belowBranchAngle = (eule.y * Mathf.Deg2Rad < branchAngle);
        if (belowBranchAngle)
        {
            // Turns at maxAngleBetweenSplits / maxRotationTime radians per second, which is π/2
            // with the defaults.
            float radiansToRotate = (maxAngleBetweenSplits / maxRotationTime) * Time.deltaTime;
            Vector3 rollVector = new Vector3(0f, radiansToRotate * Mathf.Rad2Deg, 0f);
            transform.Rotate(rollVector);
        }
        if (eule.y * Mathf.Deg2Rad > branchAngle) { transform.eulerAngles = new Vector3(0f, branchAngle * Mathf.Rad2Deg, 0f); }
        if (!belowBranchAngle && !spawnedBranches)
        {
            Vector3 branchEule = new Vector3(0f, branchAngle * Mathf.Rad2Deg, 0f);
            // 2π - (π - a) simplifies to π + a. For a = π/2 this gives 3π/2, i.e. 270°.
            float branchMirror = (2f * Mathf.PI) - (Mathf.PI - branchAngle);
            Vector3 mirrorBranchEule = new Vector3(0f, branchMirror * Mathf.Rad2Deg, 0f);
            
            // BinRandom returns an offset from zero, so the minimum is added here. With the
            // defaults the length is 1666.7, 2333.3 or 3000.
            float currentLength = minNodeSpace + BinRandom(minNodeSpace, maxNodeSpace, 3);

            print ("bLength is " + currentLength);
            
            GameObject spawnBranch = (GameObject) Instantiate(branchPrefab, transform.position, Quaternion.Euler(branchEule));
            GameObject mirrorSpawnBranch = (GameObject) Instantiate(branchPrefab, transform.position, Quaternion.Euler(mirrorBranchEule));
            
            spawnBranch.transform.parent = transform;
            mirrorSpawnBranch.transform.parent = transform;
            
            spawnBranch.GetComponent<Branch>().InitBranch(currentLength, startNodeValue/2f, gameObject);
            mirrorSpawnBranch.GetComponent<Branch>().InitBranch(currentLength, startNodeValue/2f, gameObject);
            
            // Setting this flag makes the spawn happen only once.
            spawnedBranches = true;
            allBranches.Add(spawnBranch);
            allBranches.Add(mirrorSpawnBranch);
        }
    }
    
    public void CheckForNewBranches()
    {
        //Search through all nodes;
        for (int i = 0; i < allNodes.Count; i++)
        {  
            GameObject nodeGO = (GameObject) allNodes[i];
            Node nodeComp = nodeGO.GetComponent<Node>();
        }
        
    }
    
    public void CheckForNewNodes()
    {
        
    }
    
    public float BinRandom(float minValue, float maxValue, int binCount)
	{
		// The bin edges are (i + 1) * binSize, counted from zero and not from minValue. The random
		// value in [0, maxValue - minValue] is snapped up to the first edge at or above it. For
		// example, (1000, 3000, 3) returns 666.7, 1333.3 or 2000.
		float binSize = (maxValue - minValue) / binCount;
		float [] bins = new float[binCount];
		
		for (int i = 0; i < bins.Length; i++)
		{
			bins[i] = (i*binSize) + binSize;
		}
		
		float normalRandomVal = (maxValue - minValue) * Random.value;
		for (int i = 0; i < bins.Length; i++)
		{
			float posOffset = normalRandomVal - bins[i];
			if (posOffset <= 0)
			{
				return bins[i];
			}
		}
		print ("FAILURE IN BinRandom()");
		return minValue;
	}
}
