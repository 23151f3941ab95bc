using UnityEngine;

/// <summary>
/// Intro stage that times itself on the camera's introTime, draws the grid, then marks the ring of
/// legal squares and hands over to simpleTerrainPrefab once the camera says placement is finished.
/// </summary>
public class Terrain : MonoBehaviour 
{
	public GameObject simpleTerrainPrefab;
	
	public float axisSize = 20000;//x and z are same - xSize==zSize
	public int divisionsPerAxis = 10;//how many cuts/divisions we want to do per row/column

	int squareCount;//how many squares we have total
	float squareSize;//how big the squares are on each axis - actual real size, not relative size
	Vector3[] squarePos;//the positioning vector3s for the particles to use
	public Color32 pointColor;//what color we want the points to use as we spawn them

	int firstStageTime = 20;//seconds that we spawn for
	int firstStageParticlesLifetime = 10;//how long the particles live for while spawning at first
	
	public int secondsToFade = 10;//how long it takes for the particl to fade
	public float particleSizeToSquareSize = 0.4f;//what the size of the work is taken out of
	float minDistFromCenter = 2500;//we don't want to spawn any of the points within this much distance of the center - becuase the map expands out from the center
	float maxDistFromCenter = 10000;//this is pretty much the max distance - half the xSize/zSize
	float positionParticleLifetime = 2000;//how long the points that show where we DID spawn them live
	
	int secondsToSpawn;
	
	int particlesSpawned;//what number we are currently at
	int particlesFaded;//what number we are currently at on the position faders
	int placementParticlesSpawned;//how many placement particles have been spawned
	
	public bool finalGrid;//have we hit the final stage
	bool clearedPositionParticles;//cleared the particles that define the legalish positions
	bool inheritedPositionValues;//grab position values from the controlling script
	
	CameraControls cc;//move the camera around via close/far plane
	
	void Start () 
	{

		squareSize = axisSize / divisionsPerAxis;//real size, not relative
		int rowCount = Mathf.RoundToInt(axisSize / squareSize);//how many rows/columns we have total
		squareCount = rowCount * rowCount;//squared because 2d
		
		squarePos = new Vector3[squareCount];
		cc = Camera.main.gameObject.GetComponent<CameraControls>();
		// Absolute end time of the first stage, counted from when this object started.
		firstStageTime = (int)cc.introTime + Mathf.RoundToInt(Time.time);
		// A quarter of the intro is spent spawning; with introTime 20 that is 5 seconds.
		secondsToSpawn = Mathf.CeilToInt(cc.introTime / 4);//how long to actually spawn the things
		// The rest of the intro is the particle lifetime, 20 - 5 = 15 seconds, so the first points
		// fade out at about the end of the intro.
		firstStageParticlesLifetime = Mathf.FloorToInt((int)cc.introTime - secondsToSpawn);
		
		FillWith2DGridPositions(squarePos);
	}//start
	
	void Update ()
	{
		//primary - spawns all the particles*****
		if (Time.time < firstStageTime)
		{
			SpawnParticles(firstStageParticlesLifetime);
		}//ifTime
		//******
		
		//final stage - shows position of legal square points, then dissolves
		if(Time.time > firstStageTime) 
		{
			// Reset every frame after the first stage, so SpawnParticles would start over from
			// zero if it ran again.
			particlesSpawned = 0;
			SpawnPositionParticles();
			
			//toggle the final state boolean when the placement is finished
			if (cc.placementStateFinished) finalGrid = true;
		}//ifStageOne
		
		//begin the final phase (move onto final state)
		if (Time.time > firstStageTime && finalGrid == true)
		{
			if (!clearedPositionParticles)
			{
				// Drops the grid and ring points at once before the simpler copy appears in their
				// place.
				particleSystem.Clear();//transform down
				clearedPositionParticles = true;
			}//ifClearedAlready
			
			//spawn final monolith and get rid of the current one
			Instantiate(simpleTerrainPrefab, transform.position, Quaternion.identity);//spawn other sim
			// The new copy comes from the prefab, so it starts over with its own timers.
			Destroy(gameObject);//destroy this terrain
		}//ifFinalStage
	}//update

	//center is at 0, 0, 0.  true center of the grid whole thing
	//generate 2D positions 0 r 90 degrees to the axis - xz plane
	void FillWith2DGridPositions(Vector3[] givenArray)
	{		
		int rowCount = (int)Mathf.Sqrt(squareCount);
		
		int currentRow = 1;//start in the lower left corner of the grid
		int currentCol = 1;
		
		for (int i = 0; i < givenArray.Length; i++)
		{
			givenArray[i] = new Vector3(currentRow * squareSize - squareSize / 2, 0, currentCol * squareSize - squareSize / 2);
			currentRow += 1;
			
			if(currentRow > rowCount) 
			{
			currentRow = 1;//start in the lower left corner of the grid
			currentCol += 1;
			}//if
		}//for
	}//fillWith2DGrid
	
	//spawn an array of particles that checks placement at they are spawned
	void SpawnPositionParticles()
	{
		// The range values are copied from the camera on the first frame only, and nothing is
		// emitted on that frame.
		if(!inheritedPositionValues)//inherit the values for this the first tick we get a chance
		{
			minDistFromCenter = cc.minDistFromCenter;
			maxDistFromCenter = cc.maxDistFromCenter;
			inheritedPositionValues = true;//only do this once
		}else{
			float timeDelta = Time.time - firstStageTime;
			// Timed from the end of the first stage, at the same rate as the first spawn.
			float percentToFinish = timeDelta / secondsToSpawn;//percent done
		
			//when not done spawning the particles
			if(placementParticlesSpawned < squarePos.Length) 
			{
				//how many particles to spawn while this loop is going
				int loopLength = Mathf.CeilToInt(percentToFinish * squarePos.Length) - placementParticlesSpawned;
			
				for(int i = 0; i < loopLength; i++)
				{
					//ensure we don't select an index outside of the array
					if(placementParticlesSpawned < squarePos.Length)
					{
						Vector3 givenPos = squarePos[placementParticlesSpawned];
						Vector3 posDelta = transform.position;//get the shift in positon
						// Legality is judged in world space, but the point is emitted at the local
						// grid position.
						Vector3 worldPos = new Vector3(givenPos.x + posDelta.x, givenPos.y + posDelta.y, givenPos.z + posDelta.z);
					
						if(PlacementIsLegal(worldPos))//if it is a legal placement - spawned the templated point
						{
							particleSystem.Emit(givenPos, Vector3.zero,
						                    squareSize * particleSizeToSquareSize, positionParticleLifetime, pointColor);
						}//ifLegal
					}//if
					placementParticlesSpawned++;
				}//for
			}//ifNotDone
		}//ifInheritedAlready
	}//spawnPositionParticles
	
	//parameters in world POSITION SPACE
	//return false/true if its given points are off the map or not
	bool PlacementIsLegal(Vector3 worldPos)
	{
		// The test is per axis, not by radius: both |x| and |z| have to lie strictly between the
		// two bounds, so the legal area is a square band with the axis strips left out.
		if (Mathf.Abs(worldPos.x) > minDistFromCenter && Mathf.Abs(worldPos.x) < maxDistFromCenter &&
		    Mathf.Abs(worldPos.z) > minDistFromCenter && Mathf.Abs(worldPos.z) < maxDistFromCenter)
		{
			return true;
		}else
		{
			return false;
		}
	}//voidPlacementValidation
	
	//spawn amount for first stage
	void SpawnParticles (int givenLifetime) 
	{	
		// firstStageTime minus introTime gives back the start time, so this is the time since
		// Start.
		float timeDelta = Time.time - (firstStageTime - cc.introTime);
		
		//what percent we are to being done spawning
		float percentToFinish = timeDelta / secondsToSpawn;
		
		if(particlesSpawned < squarePos.Length) //not done yet...
		{
			//how many particles to spawn while this loop is going
			int loopLength = Mathf.CeilToInt(percentToFinish * squarePos.Length) - particlesSpawned;
			
			for(int i = 0; i < loopLength; i++)
			{
				if(particlesSpawned < squarePos.Length)
				{
					// Both branches emit the same point for now.
					if (particlesSpawned < Mathf.RoundToInt(squareCount / 2))
					{
						particleSystem.Emit(squarePos[particlesSpawned], Vector3.zero,
						                    squareSize * particleSizeToSquareSize, givenLifetime, pointColor);
					}
					else
					{
						particleSystem.Emit(squarePos[particlesSpawned], Vector3.zero,
						                    squareSize * particleSizeToSquareSize, givenLifetime, pointColor);
					}//ifHalf
				}//if
				particlesSpawned++;
			}//for
		}//ifCompare
	}//spawnParticles
	
}//CLASSEND
