/*
 * Grows a branch out of a parent PlayerNode, then carries a flow between nodes, shown as
 * particles, with each rate change reaching the end nodes only after a delay. InitBranch must run
 * first: it sets length and size, takes size from the parent's accumulation rate, adds length to
 * the parent's build debt, and sets up the collider, particles and line. Each Update then extends
 * the branch until it reaches its end, which spawns a child node, or until its raycast hits a
 * Branch or Node. After that, changes on the connected object are clamped into flowSize and queued
 * for the end nodes after the flow's travel time.
 */
using UnityEngine;
using System.Collections;

public class PlayerBranch : MonoBehaviour
{
	public GameObject playerNodePrefab;
	public GameObject branchTextPrefab;
	public float length;
	public float size;
	public float flowSize;
	public float sizeToPSSystemSize = 1f;
	public float flowSpeed = 10f;
	public Vector3 worldPosition;
	public GameObject parentNode;
	public GameObject childNode;
	public GameObject connectedBranch;
	public GameObject connectedNode;
	Arbiter arb;
	public float circToSizeRatio = .1f;
	public float circ = 10f;

	/// <summary>
	/// Last size read from connectedBranch; zero means no baseline yet, so the next change only
	/// records one.
	/// </summary>
	public float lastCBSize;

	public Vector3 branchEnd;
	public RaycastHit rHit;
	BoxCollider bc;
	TextMesh tm;
	bool initialized;
	ParticleSystem thePS;
	public bool willSpawnNode;
	float startTime;
	float spawnNodeTime;
	bool spawnedNode;
	public bool buildingCompleted;

	public float buildRateToGatherRate = 10f;
	public float amountBuilt;
	public float amountToBuild;

	LineRenderer builtLR;
	GameObject unbuiltLROBJ;
	LineRenderer unbuiltLR;
	public Color32 lineColor;
	public float lineSize = 30f;

	public bool displayText;
	public float arbitraryTextYOffset = 100f;
	public float textOffset;
	public Color32 textColor;
	GameObject textObject;

	/// <summary>
	/// Pending ScheduledUpdate entries, filled by UpdateValues and SetEndPoint and delivered by
	/// CheckForScheduledUpdates.
	/// </summary>
	ArrayList scheduledUpdates;

	float particlesToBeEmitted;
	float updateEmitterEveryXSeconds = .5f;
	float nextEmitterUpdateTime;

	/// <summary>
	/// Set only when the branch reaches its full end; a branch stopped by a hit keeps it false, so
	/// its particles run from the far end back to the base.
	/// </summary>
	public bool flowForward = false;
	public bool cnDrained = false;

	/// <summary>
	/// The last updated CNAR. 
	/// This is used so that when a new node comes on we can calculate the
	/// change in the connected node's value and then change our flowValue
	/// accordingly.
	/// </summary>
	public float lastCNAR;


	public GameObject markerPrefab;
	GameObject markerOBJ;
	GameObject markerOBJ2;

	void Start()
	{
		scheduledUpdates = new ArrayList();
		GameObject a = GameObject.Find("Arbiter");
		arb = a.GetComponent<Arbiter>();
	}

	// Update is called once per frame
	void Update()
	{
		if (initialized)
		{
			// While building, the particle system stays paused. The second check sees a completion
			// that BuildBranch made earlier in the same frame.
			if (!buildingCompleted)
			{
				thePS.Pause();
				BuildBranch();
			}

			if (buildingCompleted)
			{
				CheckConnections();
				CheckForScheduledUpdates();
				SpawnParticles();
			}
			UpdateText();
		}
	}

	/// <summary>
	/// For a connected node, the first time its size reaches zero the flow becomes the size of that
	/// node's parent branch: flowSize 10 and a parent branch size of 4 give UpdateValues(-6). After
	/// that, while the node sits at exactly zero, each change in its rate is passed on as the
	/// difference from lastCNAR (-3 to -5 gives +2), and a rate of zero removes the whole flow.
	/// </summary>
	void CheckConnections()
	{
		//Check for value changes
		if (connectedNode != null) 
		{
			Node cnR = connectedNode.GetComponent<Node>();
			Branch cbR = cnR.parentBranch.GetComponent<Branch>(); //I don't really like this line. It does something different depending if the thing is a node or a branch.
			if (!cnDrained)
			{
				if (cnR.size <= 0f)
				{
					UpdateValues((flowSize * -1f) + cbR.size);
					lastCNAR = cnR.accumulationRate;
					cnDrained = true;
				}
			}
			if (cnR.size == 0f && cnR.accumulationRate != lastCNAR)
			{
				if (cnR.accumulationRate != 0) 
				{
					UpdateValues(lastCNAR - cnR.accumulationRate);
				}
				else
				{
					UpdateValues(flowSize * -1f);
				}

				lastCNAR = cnR.accumulationRate;
			}
		}
		
		// For a connected branch, the first nonzero size only sets the baseline. A later drop to
		// zero removes the whole flow, and any other change passes on the difference, so 8 to 5
		// gives UpdateValues(-3).
		if (connectedBranch != null) 
		{	
			Branch cbR = connectedBranch.GetComponent<Branch>();
			if (cbR.size != lastCBSize) 
			{
				if (lastCBSize == 0) 
				{
					lastCBSize = cbR.size;
				}
				else if (cbR.size == 0)
				{
					UpdateValues(flowSize * -1f);
					lastCBSize = cbR.size;
				}
				else
				{
					UpdateValues(cbR.size - lastCBSize);
					lastCBSize = cbR.size;
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps flowSize within 0 to size and queues the amount actually applied for each end node
	/// after length/flowSpeed seconds, the time a particle takes to cross the branch. With size 10
	/// and flowSize 8, +5 applies only +2 and -12 applies only -8. With length 500 and flowSpeed
	/// 10, the nodes receive the amount 50 seconds later.
	/// </summary>
	void UpdateValues(float givenValue)
	{
		float cbAmt = givenValue;

		if (flowSize + givenValue > size || flowSize + givenValue < 0f)
		{
			if (flowSize + givenValue > size)
			{
				cbAmt = size - flowSize;
				flowSize = size;
			}

			if (flowSize + givenValue < 0f)
			{
				cbAmt = flowSize * -1f;
				flowSize = 0f;
			}
		}
		else
		{
			flowSize += givenValue;
		}

		if (childNode != null) 
		{
			ScheduledUpdate su = new ScheduledUpdate(Time.time + (length/flowSpeed), 
			                                         cbAmt, 
			                                         childNode);
			scheduledUpdates.Add(su);
		}
		if (parentNode != null)
		{
			ScheduledUpdate su = new ScheduledUpdate(Time.time + (length/flowSpeed), 
			                                         cbAmt, 
			                                         parentNode);
			scheduledUpdates.Add(su);
		}

	}

	/// <summary>
	/// circ is size times circToSizeRatio (size 100 gives 10); SpawnParticles also reads it as the
	/// particle spread. Centering the box at half the length makes it span from the base to the
	/// end.
	/// </summary>
	void UpdateBoxCollider()
	{
		circ = size * circToSizeRatio;
		bc.center = new Vector3(0f,0f, length/2f);
		bc.extents = new Vector3(circ, circ, length/2f);
	}

	/// <summary>
	/// Each step is deltaTime times size. On frames when the parent node's size is not above that
	/// step, nothing is added, but the tip, ray and completion checks still run.
	/// </summary>
	void BuildBranch()
	{
		float amt = Time.deltaTime * size;

		if (parentNode.GetComponent<PlayerNode>().size > amt)
		{
			amountBuilt += amt;
			amountToBuild = length - amountBuilt;
			parentNode.GetComponent<PlayerNode>().amountToBeBuilt -= amt;
		}
		// The built tip in local space; MoveTowards stops at branchEnd, so the tip never
		// overshoots it.
		Vector3 endPos = transform.InverseTransformPoint(Vector3.MoveTowards(transform.position, branchEnd, amountBuilt));

		//Cast Ray to check for collisions and take appropriate actions
		//For the Ray to start on the new endPoint, we need to add the extra few units to it 
		//in the direction of flow (z-axis).
		Vector3 rStartPos = new Vector3(endPos.x, endPos.y, endPos.z + 75f);
		rStartPos = transform.TransformPoint(rStartPos);

		Vector3 fwd = transform.TransformDirection(Vector3.forward);
		Debug.DrawRay(rStartPos, fwd, Color.blue, 1f);

		// The ray covers 75 to 100 units past the tip along local forward, so an obstacle is found
		// before the tip reaches it.
		if (Physics.Raycast(rStartPos, fwd, out rHit, 25f)) 
		{
			bool willStopBuilding = false;
			// Takes the smaller of the two sizes as the flow and passes it to the hit branch's
			// SplitBranch at the hit point.
			if (rHit.collider.gameObject.tag == "Branch") 
			{
				willStopBuilding = true;

				connectedBranch = rHit.collider.gameObject;
				Branch cBranch = rHit.collider.gameObject.GetComponent<Branch>();

				if (cBranch.size < size) 
				{
					flowSize = cBranch.size;
				}
				else
				{
					flowSize = size;
				}

				cBranch.SplitBranch(rHit.point, flowSize);

			}

			// lastCNAR starts from the node's rate after this branch's deduction, so
			// CheckConnections reacts only to later changes.
			if (rHit.collider.gameObject.tag == "Node")
			{
				connectedNode = rHit.collider.gameObject;

				willStopBuilding = true;
				flowSize = size;
				Node cNode = rHit.collider.gameObject.GetComponent<Node>();
				cNode.accumulationRate -= flowSize;
				lastCNAR = cNode.accumulationRate;

				arb.AddNodeToConnectedNodesIfUnique(rHit.collider.gameObject);
			}

			if (willStopBuilding)
			{
				willSpawnNode = false;
				SetEndPoint(rHit.point);
				Destroy(textObject);
			}
		}

		// The branch completes when the tip is closer to branchEnd than one step. The child node
		// gets size added to its rate, and the parent loses size from its rate.
		if (Vector3.Distance(branchEnd, transform.TransformPoint(endPos)) < amt)
		{
			flowSize = size;
			amountBuilt = Vector3.Distance(transform.position, branchEnd);
			buildingCompleted = true;
			endPos = transform.InverseTransformPoint(branchEnd);
			flowForward = true;

			childNode = (GameObject)Instantiate(playerNodePrefab, branchEnd, Quaternion.identity);

			PlayerNode childNodeR 	= childNode.GetComponent<PlayerNode>();
			childNodeR.InitNode(size, gameObject);
			childNodeR.UpdateValues(size);

			PlayerNode parentNodeR = parentNode.GetComponent<PlayerNode>();
			parentNodeR.UpdateValues(size * -1f);
			Destroy(textObject);


		}

		if (!buildingCompleted)
		{
			builtLR.SetPosition(1, transform.TransformPoint(endPos));
		}
	}

	/// <summary>
	/// The built distance becomes the new length, and the particle lifetime and collider shrink to
	/// match. The parent gets size back on its rate, offsetting the deduction in InitBranch, and
	/// flowSize is queued to reach the parent after one lifetime.
	/// </summary>
	void SetEndPoint(Vector3 givenEndPoint)
	{
		buildingCompleted = true;
		// The part that will not be built no longer counts as the parent's debt.
		parentNode.GetComponent<PlayerNode>().amountToBeBuilt -= length - amountBuilt;
		amountBuilt = Vector3.Distance(transform.position, givenEndPoint);

		builtLR.SetPosition(1, givenEndPoint);
		branchEnd = givenEndPoint;
		length = amountBuilt;
		thePS.startLifetime = length/flowSpeed;


		UpdateBoxCollider();

		if (scheduledUpdates == null)
		{
			scheduledUpdates = new ArrayList();
		}

		PlayerNode pnR = parentNode.GetComponent<PlayerNode>();
		pnR.UpdateValues(size);

		ScheduledUpdate su = new ScheduledUpdate(Time.time + thePS.startLifetime,
		                                         flowSize,
		                                         parentNode);
		scheduledUpdates.Add(su);

	}

	/// <summary>
	/// Delivers each update once its time passes.
	/// </summary>
	void CheckForScheduledUpdates()
	{
		if (scheduledUpdates != null)
		{
			for (int i = 0; i < scheduledUpdates.Count; i++)
			{
				ScheduledUpdate su = (ScheduledUpdate)scheduledUpdates[i];
				// Because of the strict comparison, an entry never fires in the frame it comes due
				// at exactly Time.time. Stepping i back after RemoveAt keeps the entry that shifts
				// into slot i from being skipped.
				if (Time.time > su.updateTime)
				{
					su.target.SendMessage("UpdateValues", su.updateAmount);
					scheduledUpdates.RemoveAt(i);
					i--;
				}
			}
		}
	}

	public float getSize ()
	{
		return size;
	}

	public void setSize(float givenSize)
	{
		size = givenSize;
	}

	
    public class ScheduledUpdate
    {
		public float updateTime;
		public float updateAmount;
		public GameObject target;

		/// <summary>
		/// Initializes a new instance of the <see cref="ScheduledUpdate"/> class.
		/// </summary>
		/// <param name='givenUpdateTime'>
		/// Given update time.
		/// </param>
		/// <param name='givenUpdateAmount'>
		/// Given update amount.
		/// </param>
		/// <param name='givenTarget'>
		/// Given target.
		/// </param>
		public ScheduledUpdate(float givenUpdateTime, float givenUpdateAmount, GameObject givenTarget)
		{
			updateTime = givenUpdateTime;
			updateAmount = givenUpdateAmount;
			target = givenTarget;
		}
    }
	
	/// <summary>
	/// Update does nothing until this sets initialized. The particle lifetime equals the crossing
	/// time, and the emission rate keeps about size times sizeToPSSystemSize particles in flight:
	/// length 500 and flowSpeed 10 give a 50 second lifetime, and size 20 then gives 0.4 per
	/// second.
	/// </summary>
	public void InitBranch(float givenLength, float givenSize, GameObject givenParent, bool givenWillSpawnNode)
	{
		length = givenLength;
		size = givenSize;
		parentNode = givenParent;
		transform.parent = givenParent.transform;
		willSpawnNode = givenWillSpawnNode;

		branchEnd = new Vector3(0f, 0f, transform.localPosition.z + length);
		branchEnd = transform.TransformPoint(branchEnd);



		thePS = gameObject.particleSystem;
		thePS.startSpeed = flowSpeed;
		thePS.startLifetime = length/flowSpeed;
		thePS.emissionRate = (size * sizeToPSSystemSize)/thePS.startLifetime;

		initialized = true;

		startTime = Time.time;
		spawnNodeTime = startTime + thePS.startLifetime;

		worldPosition = transform.position;

		//Add the BoxCollider and it's initial settings.
		bc = gameObject.AddComponent<BoxCollider>();
		bc.center = new Vector3(0f,0f,length/2f);
		bc.extents = new Vector3(circ, circ, length/2f);


		// This debt is paid down by BuildBranch step by step, and the unbuilt remainder is removed
		// in SetEndPoint.
		parentNode.GetComponent<PlayerNode>().accumulationRate -= size;
		parentNode.GetComponent<PlayerNode>().amountToBeBuilt += length;



		builtLR = gameObject.AddComponent<LineRenderer>();
		builtLR.SetPosition(0, transform.position);
		builtLR.useWorldSpace = true;
		builtLR.material = new Material(Shader.Find("Particles/Additive"));
		builtLR.SetColors(lineColor, lineColor);
		builtLR.SetWidth(lineSize, lineSize);


		unbuiltLROBJ = new GameObject();
		unbuiltLROBJ.transform.parent = gameObject.transform;
		unbuiltLROBJ.transform.position = transform.position;
		unbuiltLROBJ.transform.rotation = transform.rotation;
	}

	/// <summary>
	/// Height is one thirty-second of the screen width, so 1280 pixels gives 40 and an offset of 80
	/// + 80 + arbitraryTextYOffset. The plus sign follows the capacity's sign, not the rate's.
	/// </summary>
	void UpdateText()
	{
		int textHeight = Mathf.RoundToInt(Screen.width/32f);
		
		int textLines = 2;
		if (buildingCompleted)
		{
			textLines = 2;
		}
		
		//This number will provide offset between lines of text. 
		//I think this is a percentage. i.e. 1f = 100%
		float textRatio = 1f;
		
		//This determines the total offset above branch
		float offsetOfText = (textHeight * textLines) + (textHeight * textRatio * textLines) + arbitraryTextYOffset;
		
		Vector3 textPosition = new Vector3(transform.position.x, transform.position.y + offsetOfText + textOffset, transform.position.z);
		
		float t_amtToBuild = Mathf.Round(amountToBuild);
		float t_branchSize = Mathf.Round(size * 10f)/10f;

		float t_branchFlowSize = Mathf.Round(flowSize);
		
		string colorCode = colorToHexString(textColor);
		string endColorCode = ("</color>");
		
		string plusMaybe = "+";
		if (t_branchSize < 0f)
		{
			plusMaybe = string.Empty;
		}


		string labelRem = "Remaining: ";
		string labelCap = "Capacity: ";
		string labelRate = "Rate: ";

		string theText = string.Empty;
			
		if (buildingCompleted)
		{
			string line3 = labelCap + t_branchSize.ToString();
			string line2 = labelRate + plusMaybe + t_branchFlowSize.ToString();
			theText  = colorCode + line2 + "\n" + line3 + endColorCode;
		}
			
		if (!buildingCompleted)
		{
			textLines = 3;
			string line3 = labelCap + t_branchSize.ToString();
			string line2 = labelRate + plusMaybe + t_branchFlowSize.ToString();
			string line1 = labelRem + t_amtToBuild.ToString();
			theText = colorCode + line1 + "\n" + line2 + "\n" + line3 + endColorCode;
		}			
		
		// The first call only creates the label, hidden and moved half the length along the
		// branch. Later calls show or hide it by displayText.
		if (textObject == null)
		{
			textObject = (GameObject)Instantiate(branchTextPrefab, 
			                                     textPosition, 
			                                     Quaternion.identity);
			textObject.transform.parent = transform;
			tm = textObject.GetComponent<TextMesh>();
			tm.fontSize = textHeight;
			tm.characterSize = textHeight;
			tm.lineSpacing = textRatio;
			tm.text = theText;
			Vector3 lclPos = textObject.transform.localPosition;
			textObject.transform.localPosition = new Vector3(lclPos.x, lclPos.y, lclPos.z + (length/2f));
			textObject.SetActive(false);
		}
		else if (displayText)
		{
			textObject.SetActive(true);
			tm.text = theText;

			//Making the text face the camera so it can be easily read. 
			Vector3 camPos = Camera.main.transform.position;
			// The extra 180 degrees of yaw turns the label's readable face toward the camera. A
			// RotateTowards limit of 360 degrees reaches that rotation in one step.
			Vector3 nPos = new Vector3(camPos.x, 1f, camPos.z);
			textObject.transform.LookAt(nPos);
			Vector3 textAngles = textObject.transform.eulerAngles;
			Vector3 rot180 = new Vector3(textAngles.x, textAngles.y + 180f, textAngles.z);
			textObject.transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(rot180), 360f);
		}
		else
		{
			textObject.SetActive(false);
		}
	}
	
	//Takes a color c as input and returns a string 
	//that can be used in Unity's text color markup
	string colorToHexString(Color c)
	{
		string partOne = "<color=#";
		string partThree = ">";
		string str1 = Mathf.RoundToInt(c.r * 255f).ToString("x2");
		string str2 = Mathf.RoundToInt(c.g * 255f).ToString("x2");
		string str3 = Mathf.RoundToInt(c.b * 255f).ToString("x2");
		string str4 = Mathf.RoundToInt(c.a * 255f).ToString("x2");
		
		string partTwo = str1 + str2 + str3 + str4;
		
		return partOne + partTwo + partThree;
	}
	
	
	string FFMaybe(string s)
	{
		if (float.Parse(s) == 100)
		{
			return "ff";
		}
		else return s;
	}
	
	/// <summary>
	/// Carries the rounding remainder between frames. At 0.4 per second with 0.02 second frames, a
	/// particle is emitted once the total reaches 0.5 and -0.5 is carried, which keeps the average
	/// rate.
	/// </summary>
	void SpawnParticles()
	{
		if (!thePS.isPlaying)
		{
			thePS.Play();
		}
		particlesToBeEmitted += particleSystem.emissionRate * Time.deltaTime;
		
		int totalToEmit = Mathf.RoundToInt(particlesToBeEmitted);
		particlesToBeEmitted -= Mathf.RoundToInt(particlesToBeEmitted);
		
		for (int i = 0; i < totalToEmit; i++)
		{
			if (flowForward)
			{
				Vector3 emitPos = new Vector3(0f, 0f, 0f);
				emitPos += (UnityEngine.Random.insideUnitSphere * circ);
				thePS.Emit (emitPos,
				            (Vector3.forward * particleSystem.startSpeed),
				            particleSystem.startSize, 
				            particleSystem.startLifetime, 
				            particleSystem.startColor);
			}
			if (!flowForward)
			{
				Vector3 emitPos = new Vector3(0f, 0f, length);
				emitPos += (UnityEngine.Random.insideUnitSphere * circ);
				thePS.Emit (emitPos,
			            (Vector3.back * particleSystem.startSpeed),
				            particleSystem.startSize, 
				            particleSystem.startLifetime, 
				            particleSystem.startColor);
			}
		}
		if (Time.time > nextEmitterUpdateTime)
		{
			UpdateBoxCollider();
			nextEmitterUpdateTime = Time.time + updateEmitterEveryXSeconds;
		}
	}
}
