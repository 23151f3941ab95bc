/*
 * Holds a node's stock (size), which grows or shrinks each frame by accumulationRate. The node
 * shows its size as a particle cloud and collider and triggers warnings or defeat near its
 * maximum. Branches change its rate directly or through ScheduledUpdate entries delivered via
 * SendMessage("UpdateValues"). When the node runs dry while losing, it zeroes its rate and queues
 * removal of the flow on forward-flowing child branches. After any later delivery with a
 * non-negative rate, it resets each of their flows toward that rate. InitNode must run before
 * Update, since it creates the collider that Update and UpdateText use.
 */
using UnityEngine;
using System.Collections;

public class PlayerNode : MonoBehaviour 
{
	Arbiter arb;

	float maxNodeSize;
	public float maxNodeDistance = 10000f;
	public float minNodeSize = 5f;
	public float minNodeSpace = 1000f;
	
	public float maxNodeSpace = 3000f;
	public float accumulationRate;
	public float emitterSizeRatio = .5f;
	
	public float sizeToPSystemSize = .25f; //particlesToSize ratio
	public float individualParticleSize = 50f;
	public Color32 individualParticleColor;
	
	public int maxSplits = 3;
	
	public GameObject playerBranchPrefab;
	public GameObject parentPlayerBranch;
	public GameObject nodeTextPrefab;
	public GameObject warningPrefab;
	GameObject warningGO;
	GameObject rwGO;
	
	/// <summary>
	/// Branches read when the node drains or readjusts; each entry must carry a PlayerBranch.
	/// </summary>
	public ArrayList childBranches;
	
	public float size;
	public Vector3 worldPosition;
	
	ParticleSystem thePS;
	SphereCollider sc;
	GameObject textObject;
	/// <summary>
	/// Length that branches still have to build from this node, raised by InitBranch and lowered as
	/// building progresses.
	/// </summary>
	public float amountToBeBuilt;
	TextMesh tm;
	public float timeBetweenTextUpdates = 1f;
	public float nextTextUpdateTime;
	float updateSCEveryXSeconds = 1f;
	float nextSCUpdateTime;
	
	public bool displayText;
	public float arbitraryTextYOffset;
	public float textOffset;
	public Color textColor;

	ArrayList scheduledUpdates;

	public bool zeroedChildBranches;
	bool sendRequestToRW = true;
	/// <summary>
	/// Set after a scheduled update is delivered; it makes the next pass re-send flow adjustments
	/// to forward child branches.
	/// </summary>
	bool adjustCBs;

	public float AccumulationRate
	{
		get { return accumulationRate; }
		set { accumulationRate = value; }
	}
	
	// Use this for initialization
	void Start () 
	{
		thePS = gameObject.particleSystem;
		childBranches = new ArrayList();
		scheduledUpdates = new ArrayList();
		GameObject go = GameObject.Find("Arbiter");
		arb = go.GetComponent<Arbiter>();
		maxNodeSize = arb.maxPlayerNodeSize;
		rwGO = GameObject.Find("Raining Warnings");
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Pending updates are delivered and drain handling runs before the rate is applied, so the
		// frame's size change uses the adjusted rate.
		CheckForScheduledUpdates();
		ScheduleUpdatesIfNeccessary();

		float modifyAmount = accumulationRate * Time.deltaTime;

		//Turn the particle system back on if it's had a chance to kick the bucket
		//because we've dropped to zero.
		if (!thePS.isPlaying)
		{
			thePS.Play();
		}
		
		
		size += modifyAmount;
		
		// Size is clamped at zero, and the cloud is paused until it is positive again.
		if (size < 0f)
		{
			size = 0f;
			thePS.Pause();
		}
		else if (thePS.isPaused)
		{
			thePS.Play();
		}
		
		
		//Adding and subtracting particles
		int particlesModifyAmount = Mathf.FloorToInt((size * sizeToPSystemSize) - particleSystem.particleCount);
		float emitterSize = size * emitterSizeRatio;
		
		for (int i = 0; i < particlesModifyAmount; i++)
		{
			Vector3 pos = UnityEngine.Random.onUnitSphere * emitterSize;
			thePS.Emit(pos, 
			           Vector3.zero, 
			           individualParticleSize,
			           1f,
			           individualParticleColor);
		}
		
		
		if (Time.time > nextSCUpdateTime)
		{
			UpdateSphereColliderRadius();
			nextSCUpdateTime = Time.time + updateSCEveryXSeconds;
		}
		if (Time.time > nextTextUpdateTime)
		{
			UpdateText();
			// Advancing by a fixed step means a large lag is caught up with one text update per
			// frame.
			nextTextUpdateTime+=timeBetweenTextUpdates;
		}
		
		//Raining Warnings
		//When the node's mass exceeds 2/3 of it's max size
		//a machine gun of heart warnings starts to be emitted
		//allowing players to move to more stable nodes.
		if (size > (maxNodeSize * 0.66f))
		{
			// The first frame over the threshold only creates the warning object. Later frames
			// lift it 1000 units above the collider, enable it, and register once with
			// RainingWarnings through sendRequestToRW.
			if (warningGO == null)
			{
				warningGO = (GameObject)Instantiate(warningPrefab, transform.position, Quaternion.identity);
				warningGO.transform.parent = transform;
			}
			else
			{
				float addToSC = sc.radius + 1000f;
				Vector3 newPos = new Vector3(transform.position.x, transform.position.y + addToSC, transform.position.z);
				warningGO.transform.position = newPos;
				ParticleSystem theWarningPs = warningGO.particleSystem;
				if (!theWarningPs.enableEmission)
				{
					theWarningPs.enableEmission = true;
				}
				
				//Send request to raining warnings handler
				if (sendRequestToRW)
				{
					rwGO.GetComponent<RainingWarnings>().objectsRequestingWarning += 1;
					sendRequestToRW = false;
				}
			}
			
			// Past the maximum, size is held at the limit, the rate is zeroed and the defeat is
			// raised.
			if (size > maxNodeSize)
			{
				size = maxNodeSize;
				accumulationRate = 0f;
				arb.Defeat("Max Node Size Exceeded");
			}
		}
		else if (warningGO != null)
		{
			ParticleSystem ps = warningGO.particleSystem;
			if (ps.enableEmission)
			{
				ps.enableEmission = false;
				rwGO.GetComponent<RainingWarnings>().objectsRequestingWarning -= 1;
				sendRequestToRW = true;
			}
		}
	}

	/// <summary>
	/// The first block runs once, guarded by zeroedChildBranches, when the node is empty and still
	/// losing. Each forward child is queued to lose its whole flowSize, delivered on the next
	/// frame. Each backward child's flowSize is added back to the rate.
	/// </summary>
	void ScheduleUpdatesIfNeccessary()
	{
		if (size <= 0f 
		    && accumulationRate < 0f && childBranches != null
		    && ! zeroedChildBranches)
		{
			accumulationRate = 0f;
			zeroedChildBranches = true;
			for (int i = 0; i < childBranches.Count; i++)
			{
				GameObject targetBranch 	= (GameObject)childBranches[i];
				PlayerBranch targetBranchR 	= targetBranch.GetComponent<PlayerBranch>();

				if (targetBranchR.flowForward)
				{
					float valueToPassToBranch = targetBranchR.flowSize;
					ScheduledUpdate su1 = new ScheduledUpdate(Time.time,
					                                          valueToPassToBranch * -1f,
					                                          targetBranch);
					scheduledUpdates.Add(su1);
				}

				if (!targetBranchR.flowForward)
				{
					accumulationRate += targetBranchR.flowSize;
				}
			}
		}

		// After a delivery, each forward child is sent the difference between the node's rate and
		// its flow. The branch then clamps that flow within 0 to its size, so a rate of 12 against
		// a flow of 8 sends +4.
		if (accumulationRate >= 0f && childBranches != null
		    && adjustCBs)
		{
			for (int i = 0; i < childBranches.Count; i++)
			{
				GameObject targetBranch 	= (GameObject)childBranches[i];
				PlayerBranch targetBranchR 	= targetBranch.GetComponent<PlayerBranch>();

				if (targetBranchR.flowForward)
				{
					float valueToPassToBranch = accumulationRate - targetBranchR.flowSize;
					print ("cbSize is " + valueToPassToBranch);
					ScheduledUpdate su1 = new ScheduledUpdate(Time.time,
					                                          valueToPassToBranch,
					                                          targetBranch);
					scheduledUpdates.Add(su1);
				}
			}
			adjustCBs = false;
		}
	}


	class ScheduledUpdate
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

	void CheckForScheduledUpdates()
	{
		if (scheduledUpdates != null)
		{
			for (int i = 0; i < scheduledUpdates.Count; i++)
			{
				ScheduledUpdate su = (ScheduledUpdate)scheduledUpdates[i];
				if (Time.time > su.updateTime)
				{
					// Each delivery sets adjustCBs, which triggers a readjustment of forward child
					// flows in the next ScheduleUpdatesIfNeccessary.
					su.target.SendMessage("UpdateValues", su.updateAmount);
					scheduledUpdates.RemoveAt(i);
					i--;
					adjustCBs = true;
					print ("ADJUST CBS SET TO TRUE");
					print ("accumulationRate is " + accumulationRate);
				}
			}
			
		}	
	}

	/// <summary>
	/// Called by branches directly and through SendMessage; positive amounts raise the income and
	/// negative ones lower it.
	/// </summary>
	public void UpdateValues(float givenAmount)
	{
		accumulationRate += givenAmount;
	}

	void UpdateSphereColliderRadius()
	{
		sc.radius = (emitterSizeRatio * size);
	}
	
	void UpdateText()
	{
		int textHeight = Mathf.RoundToInt(Screen.width/32f);
		
		//This needs to be three at all times.
		int textLines = 3;
		
		//This number will provide offset between lines of text. 
		//I think this is a percentage. i.e. 1f = 100%
		float textRatio = 1f;
		
		//This determines the total offset above node
		float offsetOfText = (textHeight * textLines) + 
			(textHeight * textRatio * textLines) + sc.radius + arbitraryTextYOffset;
		
		// Includes sc.radius, so the label stays above the sphere as it grows. The position is
		// reapplied on every call.
		Vector3 textPosition = new Vector3(transform.position.x, transform.position.y + offsetOfText + textOffset, transform.position.z);
		
		
		float t_nodeSize = Mathf.Round(size);
		
		float t_amtToBeBuilt = Mathf.Round(amountToBeBuilt);
		// Income is rounded to one decimal, so -3.46 becomes -34.6, then -35, then -3.5.
		float t_accumulationRate = Mathf.Round(accumulationRate * 10f);
		t_accumulationRate /= 10f;
		
		string colorCode = colorToHexString(textColor);
		string endColorCode = ("</color>");
		
		string plusMaybe = "+";
		
		if (t_accumulationRate < 0f)
		{
			plusMaybe = string.Empty;
		}
		
		string labelIn = "Income: ";
		string labelOut = "Debt: ";
		string labelCash = "Cash: ";

		
		string theText = (colorCode + 
		                  		labelIn 		+ plusMaybe + t_accumulationRate.ToString() + "\n" +
		                  labelOut 		+ t_amtToBeBuilt.ToString() + "\n" +
		                  labelCash 	+ t_nodeSize.ToString() +
		                  endColorCode);
		
		if (textObject == null)
		{
			textObject = (GameObject)Instantiate(nodeTextPrefab, 
			                                     textPosition, 
			                                     Quaternion.identity);
			
			
			textObject.transform.parent = transform;
			
			tm = textObject.GetComponent<TextMesh>();
			tm.fontSize = textHeight;
			tm.characterSize = textHeight;
			tm.lineSpacing = textRatio;
			tm.text = theText;
			
			textObject.SetActive(false);
		}
		else if (displayText)
		{
			textObject.SetActive(true);
			tm.text = theText;
			
			//Making the text face the camera so it can be easily read. 
			Vector3 camPos = Camera.main.transform.position;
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
		textObject.transform.position = textPosition;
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
	/// A null givenParent marks a node with no parent branch.
	/// </summary>
	public void InitNode(float givenSize, GameObject givenParent)
	{
		size = givenSize;
		
		sc = gameObject.AddComponent<SphereCollider>();
		
		parentPlayerBranch = givenParent;
		
		worldPosition = transform.position;
		
		//If this is the initial node, then it has no parent
		//and as such, we need to use a world position. 
		if (givenParent == null)
		{
			worldPosition = transform.position;
		}
	}
	

	
}
