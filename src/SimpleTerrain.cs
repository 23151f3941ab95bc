using UnityEngine;

/// <summary>
/// Placement stage that keeps re-emitting the full grid and, once lifetime seconds pass, replaces
/// itself with a fresh copy of simpleTerrainPrefab, so the cycle repeats.
/// </summary>
public class SimpleTerrain : MonoBehaviour {

	//attach this script onto an empty game object - and replace references to it with the prefab afterwards
	
	//validation values - make sure XaxisSize % 0.4 = 0 and Xaxis is even
	//also min & max dist values must be the same - and !=0
	
	public GameObject simpleTerrainPrefab;
	
	public float axisSize = 20000;//x and z are same - xSize==zSize
	public int divisionsPerAxis = 10;//how many cuts/divisions we want to do per row/column
	public int lifetime = 500;//how long this lives on screen before we spawn the script version that does some more cool stuff

	int squareCount;//how many squares we have total
	float squareSize;//how big the squares are on each axis - actual real size, not relative size
	Vector3[] squarePos;//the positioning vector3s for the particles to use
	public Color32 pointColor;//what color we want the points to use as we spawn them

	public float particleSizeToSquareSize = 0.4f;//what the size of the work is taken out of
	float minDistFromCenter = 2500;//we don't want to spawn any of the points within this much distance of the center - becuase the map expands out from the center
	float maxDistFromCenter = 10000;//this is pretty much the max distance - half the xSize/zSize
	float positionParticleLifetime = 2000;//how long the points that show where we DID spawn them live
	public int secondsToSpawn;//the amount of time to spawn the tiles
	
	int particlesSpawned;//what number we are currently at
	int particlesFaded;//what number we are currently at on the position faders
	int placementParticlesSpawned;//how many placement particles have been spawned
	
	public bool finalGrid;//have we hit the final stage
	bool clearedPositionParticles;//cleared the particles that define the legalish positions
	bool inheritedPositionValues;//grab position values from the controlling script
	
	CameraControls cc;//move the camera around via close/far plane
	float startTime;//seconds since we started
	float endTime;//how long to spawn for
	
	void Start () 
	{
		// With the defaults, 20000 / 10 gives squares 2000 units wide on each axis.
		squareSize = axisSize / divisionsPerAxis;//real size, not relative
		// Rounds back to the division count, 20000 / 2000 = 10 rows, so 100 squares in total.
		int rowCount = Mathf.RoundToInt(axisSize / squareSize);//how many rows/columns we have total
		squareCount = rowCount * rowCount;//squared because 2d
		
		squarePos = new Vector3[squareCount];
		cc = Camera.main.gameObject.GetComponent<CameraControls>();
		
		FillWith2DGridPositions(squarePos);
		
		// lifetime is in seconds here, so endTime is the moment the replacement copy gets spawned.
		endTime = Time.time + lifetime;
		startTime = Time.time;
	}//start
	
	void Update ()
	{
		// The same lifetime is handed to each particle, so points from this copy can outlive it
		// and overlap the next one.
		SpawnParticles(lifetime);
		
		//spawns new particle to do the toggling between the hi and low res versions
		if(Time.time > endTime) 
		{
			print("DESTROYING");
			// The new copy reruns Start and counts from zero again, so each generation spawns the
			// grid afresh.
			Instantiate(simpleTerrainPrefab, transform.position, Quaternion.identity);//spawn other sim
			Destroy(gameObject);//destroy this simpleTerrain
		}//ifEndTime
		
	}//update
	
	//center is at 0, 0, 0.  true center of the grid whole thing
	//generate 2D positions 0 r 90 degrees to the axis - xz plane
	void FillWith2DGridPositions(Vector3[] givenArray)
	{		
		// squareCount is always a perfect square, so the root gives the row length back exactly.
		int rowCount = (int)Mathf.Sqrt(squareCount);
		
		int currentRow = 1;//start in the lower left corner of the grid
		int currentCol = 1;
		
		for (int i = 0; i < givenArray.Length; i++)
		{
			// Centre of each square, a half square in from its edges, starting at the origin and
			// running along +x and +z, so the grid sits in the positive quadrant of local space.
			givenArray[i] = new Vector3(currentRow * squareSize - squareSize / 2, 0, currentCol * squareSize - squareSize / 2);
			currentRow += 1;
			
			if(currentRow > rowCount) 
			{
			currentRow = 1;//start in the lower left corner of the grid
			currentCol += 1;
			}//if
		}//for
	}//fillWith2DGrid

	//read in positions from global array gridPositions
	void SpawnParticles (int givenLifetime) 
	{	
		//what percent we are to being done spawning
		float percentToFinish = (Time.time - startTime) / secondsToSpawn;
		
		if(percentToFinish < 1) //not done yet...
		{
			//how many particles to spawn while this loop is going
			int loopLength = Mathf.CeilToInt(percentToFinish * squarePos.Length) - particlesSpawned;
			
			for(int i = 0; i < loopLength; i++)
			{
				if(particlesSpawned < squarePos.Length)
				{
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
				// Advances even when the index is past the end, so the count stays in step with
				// loopLength.
				particlesSpawned++;
			}//for
		}//ifCompare
		
		//final revision - make sure the last squares+particles are good
		if(percentToFinish > 1 && particlesSpawned != squarePos.Length)
		{
			// Once the spawn time has passed, pushes out whatever rounding left behind, so every
			// square shows at least once.
			for(int i = 0; i < squarePos.Length - particlesSpawned; i++)
			{
				if(i + particlesSpawned < squarePos.Length)
				{
					particleSystem.Emit(squarePos[particlesSpawned], Vector3.zero,
					                    squareSize * particleSizeToSquareSize, givenLifetime, pointColor);
				}//if
				particlesSpawned++;
			}//for
		}//ifDone
	}//spawnParticles

	
}//SimpleTerrain
