/*
 * Runs a game camera and the player's first moves in a node-and-branch building game. Each frame
 * it advances a small state machine (intro, then placement of the first player node), then casts a
 * mouse ray, reads keys and mouse, refreshes hover labels and handles the selected node, and
 * finally clamps the camera to the map. The cached mouseRaycastHit, selectedObject and
 * hoveredObject fields are shared by all these steps, so their order within a frame matters. Once
 * the first node exists, the camera selects it and draws a preview line from it to the mouse. The
 * line's rounded length shows as floating text, and a left click within the node's reach spawns a
 * branch.
 */
using UnityEngine;

public class CameraControls : MonoBehaviour 
{
	public float movementRate = 30f;
	public float rotationRate = 5f;

	public bool trueMovement = true;

	/// <summary>
	/// Limits applied only by the scroll wheel; the number-key presets set the scale directly.
	/// </summary>
	public float minimumTimeScale = .2f;
	public float maximumTimeScale = 5f;
	public float startTimeScale = 4.9f;

	/// <summary>
	/// Delay in game seconds after a selection, deselection or branch before another preview or
	/// branch is allowed.
	/// </summary>
	public float timeBetweenSelections = 1f;
	public float timeBetweenTimeShifts = 2f;

	/// <summary>
	/// Result of the latest CastMouseRay. Selection, the preview line and the price text read it
	/// later in the same frame; ManageStates runs before the cast and so gets the previous frame's
	/// hit.
	/// </summary>
	private RaycastHit mouseRaycastHit;
	public StateManager theStateManager;

	public 	GameObject playerNodePrefab;
	public 	GameObject playerBranchPrefab;
	public 	GameObject networkPrefab;

	public bool placementStateFinished;
	public 	GameObject linePriceTextPrefab;

	public 	GameObject 	selectedObject;
	public 	GameObject	hoveredObject;
	public 	GameObject 	lastHoveredObject;

	private bool 	firstSelectionMade;

	private float		selectedNodeSize;
	private Vector3		selectedNodePos;
	/// <summary>
	/// Set whenever nothing is selected or a different node is picked; PlayerNodeSelected consumes
	/// it to start the spawn delay.
	/// </summary>
	private bool 		recentlySelected;
	/// <summary>
	/// Guards the one-time AddComponent of legalLR on this camera object.
	/// </summary>
	private bool		spawnedLine;
	private LineRenderer legalLR;
	public  Color32		legalColor;
	/// <summary>
	/// No preview line or branch is allowed before this time.
	/// </summary>
	private float		makeBranchTime;
	/// <summary>
	/// No spawn click is accepted before this time.
	/// </summary>
	private float		spawnBranchTime;
	public float playerNodeBranchWidth = 10f;

	public float playerStartNodeSize = 1000f;
	public float playerStartBranchSize = 100f;

	public GameObject debugMarkerPrefab;

	public GameObject linePriceTextObject;
	public Color linePriceColor;
	private TextMesh tm;
	private float textOffset;

	public float introTime = 20f;

	public float minDistFromCenter = 2500f;
	public float maxDistFromCenter = 10000f;

	public float arbitraryTextYOffset = 100f;

	private bool displayLinePriceText;

	private float nextTimeShiftTime;

	private bool foundLabeledObjects;

	/// <summary>
	/// How many nearby network objects the searcher is asked for; FindLabeledObjects stops once its
	/// list holds exactly this many.
	/// </summary>
	private int closestNetworkObjectsToLabel = 4;
	private GameObject[] closestNetworkObjects;

	private GameObject loSearcher;
	public 	GameObject loSearchPrefab;

	// Use this for initialization
	void Start () 
	{
		// Starts at state 0, the intro, which the first ManageStates call begins timing.
		theStateManager = new StateManager(minDistFromCenter, maxDistFromCenter, introTime);

		// The intro is measured in scaled game time, so at this scale 20 game seconds pass in
		// about 20 / 4.9 = 4.1 real seconds.
		Time.timeScale = startTimeScale;
	}
	
	// Update is called once per frame
	void Update () 
	{
		theStateManager.ManageStates(mouseRaycastHit, playerNodePrefab, selectedObject);

		// ManualState.paused equals 0, the intro state's number, so no movement, selection or
		// hovering happens during the intro.
		if(theStateManager.activeState != ManualState.paused)
		{
			CastMouseRay();

			CheckForInput();

			ManageHovers();

			ManageSelections();
		}

		// Place starting marker state
		if(theStateManager.activeState == 2)
		{
			// Runs after ManageSelections, so the first frame of state 2 still sees nothing
			// selected and sets recentlySelected before the new node is picked. ManageObjectLabels
			// then has a selected object to spawn its searcher at.
			MakeFirstSelection();

			// HelperText reads this to end its placement tip; it is set on every frame of state 2.
			placementStateFinished = true;

			ManageObjectLabels();
		}

		// Free Camera State
		if(theStateManager.activeState == 3)
		{

		}

		// Runs in every state, including the intro.
		CameraWithinBounds();
	}

	/// <summary>
	/// Clamps x and z to ±15000 and leaves y alone. The z checks rebuild from the current x, so an
	/// x clamp made just before is kept: (16000, y, -17000) becomes (15000, y, -15000).
	/// </summary>
	void CameraWithinBounds()
	{
		Vector3	tCamPos = gameObject.transform.position;

		float gameBoundsX = 15000f;

		if(tCamPos.x > gameBoundsX)
		{
			Vector3	tNewCamPos = new Vector3(gameBoundsX, tCamPos.y, tCamPos.z);
			gameObject.transform.position = tNewCamPos;
		}

		if(tCamPos.x < (gameBoundsX * -1))
		{
			Vector3	tNewCamPos = new Vector3((gameBoundsX * -1), tCamPos.y, tCamPos.z);
			gameObject.transform.position = tNewCamPos;
		}

		if(tCamPos.z > gameBoundsX)
		{
			Vector3	tNewCamPos = new Vector3(gameObject.transform.position.x, tCamPos.y, gameBoundsX);
			gameObject.transform.position = tNewCamPos;
		}

		if(tCamPos.z < (gameBoundsX * -1))
		{
			Vector3	tNewCamPos = new Vector3(gameObject.transform.position.x, tCamPos.y, (gameBoundsX * -1));
			gameObject.transform.position = tNewCamPos;
		}
	}

	/// <summary>
	/// Only a selected Player Node gets the preview line and price text; any other selection falls
	/// through both blocks.
	/// </summary>
	void ManageSelections()
	{
		if(selectedObject != null && selectedObject.CompareTag("Player Node"))
		{
			displayLinePriceText = true;

			// While a network node or branch is hovered, the price text is hidden and that
			// object's hover label shows instead.
			if(hoveredObject != null)
			{
				if(hoveredObject.CompareTag("Node") 
				|| hoveredObject.CompareTag("Branch"))
				{
					displayLinePriceText = false;
				}
			}
			
			PlayerNodeSelected();
			UpdateLinePriceText();

			// Runs after ManageHovers, so if HoverCleanup has just switched this node's label off,
			// it is turned back on in the same frame.
			PlayerNodeText(selectedObject);
		}

		// Marking recentlySelected here makes the next selection wait timeBetweenSelections before
		// it can spawn.
		if(selectedObject == null)
		{
			displayLinePriceText = false;
			UpdateLinePriceText();

			recentlySelected = true;
		}
	}

	/// <summary>
	/// Switches off the label of the object the mouse left, then switches on the label matching the
	/// hovered object's tag. hoveredObject changes only on a ray hit, so the last object hit keeps
	/// its label when the mouse moves over empty space.
	/// </summary>
	void ManageHovers()
	{
		HoverCleanup();

		if(hoveredObject != null)
		{
			if(hoveredObject.CompareTag("Node"))
			{
				NodeText(hoveredObject);
			}

			if(hoveredObject.CompareTag("Branch"))
			{
				BranchText(hoveredObject);
			}

			if(hoveredObject.CompareTag("Player Node"))
			{
				PlayerNodeText(hoveredObject);
			}

			if(hoveredObject.CompareTag("Player Branch"))
			{
				PlayerBranchText(hoveredObject);
			}
		}



	}

	void HoverCleanup()
	{
		// lastHoveredObject is not cleared, so the previous object's label is set to false again
		// on every frame until the hover changes.
		if(lastHoveredObject != null && lastHoveredObject != hoveredObject)
		{
			if(lastHoveredObject.CompareTag("Node"))
			{
				lastHoveredObject.GetComponent<Node>().displayText = false;
			}

			if(lastHoveredObject.CompareTag("Branch"))
			{
				lastHoveredObject.GetComponent<Branch>().displayText = false;
			}

			if(lastHoveredObject.CompareTag("Player Node"))
			{
				lastHoveredObject.GetComponent<PlayerNode>().displayText = false;
			}

			if(lastHoveredObject.CompareTag("Player Branch"))
			{
				lastHoveredObject.GetComponent<PlayerBranch>().displayText = false;
			}

		}
	}

	void UpdateLinePriceText()
	{
		// Font size scales with screen width. At 1920 pixels it is 60, so yAxisTextOffset is 60 +
		// 60 + 100 = 220 units above the hit point, plus textOffset.
		int fontSize = Mathf.RoundToInt(Screen.width / 32f);


		int lineSpacingIterator = 1;
		float lineSpacingMultiplier = 1f;

		float yAxisTextOffset = (fontSize * lineSpacingIterator) + (fontSize * lineSpacingMultiplier * lineSpacingIterator) + arbitraryTextYOffset;
		Vector3 tOffPos = new Vector3(mouseRaycastHit.point.x, mouseRaycastHit.point.y + yAxisTextOffset + textOffset, mouseRaycastHit.point.z);

		if(selectedObject == null)
		{
			if(linePriceTextObject != null)
			{
				linePriceTextObject.SetActive(false);
			}
			return;
		}
		// The price is the straight distance from the mouse hit to the selected node, rounded, so
		// 1234.6 shows as 1235.
		float lineLength = Vector3.Distance(mouseRaycastHit.point, selectedObject.transform.position);
		lineLength = Mathf.Round(lineLength);

		string colorHexString = colorToHexString(linePriceColor);
		string removeColorString = "</color>";

		// Wraps the number in a rich-text colour tag, e.g. opaque white gives
		// <color=#ffffffff>1235</color>.
		string combinedString = colorHexString
								+ lineLength.ToString()
								+ removeColorString;

		// The first call only creates, sizes and hides the text object; it can show from the next
		// call on.
		if(linePriceTextObject == null)
		{
			linePriceTextObject = Instantiate(linePriceTextPrefab, tOffPos, Quaternion.identity) as GameObject;
			tm = linePriceTextObject.GetComponent<TextMesh>();

			
			tm.fontSize = fontSize;
			tm.characterSize = fontSize;
			tm.lineSpacing = lineSpacingMultiplier;
			tm.text = combinedString;

			linePriceTextObject.SetActive(false);

		}
		else
		{
			if(displayLinePriceText)
			{
				linePriceTextObject.SetActive(true);
				tm.text = combinedString;
				
				Vector3 tCamPos = Camera.main.transform.position;
				// Aims the text at a point at height 1 under the camera, then adds 180 degrees of
				// yaw.
				Vector3 tTextLookAtPos = new Vector3(tCamPos.x, 1f, tCamPos.z);
				
				linePriceTextObject.transform.LookAt(tTextLookAtPos);
				Vector3 tTextAngles = linePriceTextObject.transform.eulerAngles;
				Vector3 tTextNewAngles = new Vector3(tTextAngles.x, tTextAngles.y + 180, tTextAngles.z);
				// A 360-degree step limit always reaches the target, so this sets the flipped
				// rotation outright.
				linePriceTextObject.transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(tTextNewAngles), 360f);
				linePriceTextObject.transform.position = tOffPos;
				
				
			}
			else
			{
				linePriceTextObject.SetActive(false);
			}
		}

	}

	/// <summary>
	/// Polled on each frame of state 2 until it succeeds. The first call spawns the searcher at the
	/// selected node, and a call that finds its limit at 0 sends SetLimit with 4. Later calls wait
	/// for exactly 4 found objects, which sets foundLabeledObjects and ends the polling.
	/// </summary>
	void FindLabeledObjects()
	{
		// create the search object
		if(loSearcher == null)
		{
			loSearcher = Instantiate(loSearchPrefab, selectedObject.transform.position, Quaternion.identity) as GameObject;
		}

		Searcher theS = loSearcher.GetComponent<Searcher>();

		// Set limits on the search object
		if(theS.limit == 0)
		{
			print("SET LIMIT CALLED");
			loSearcher.SendMessage("SetLimit", closestNetworkObjectsToLabel);
		}
		// If the limit is set - check the list
		else if(theS.foundGOs != null)
		{
			if(theS.foundGOs.Count == closestNetworkObjectsToLabel)
			{
				foundLabeledObjects = true;
			}
		}

	}

	void ManageObjectLabels()
	{
		if(!foundLabeledObjects)
		{
			FindLabeledObjects();
		}
	}

	/// <summary>
	/// Builds the opening rich-text tag with the colour as eight hex digits in RGBA order.
	/// </summary>
	string colorToHexString(Color c)
	{
		string tColorString = "<color=#";
		string tEndOfStartString = ">";

		// Each channel is written as two hex digits from 00 to ff; e.g. red 0.5 gives "80".
		string rString = Mathf.RoundToInt(c.r * 255).ToString("x2");
		string gString = Mathf.RoundToInt(c.g * 255).ToString("x2");
		string bString = Mathf.RoundToInt(c.b * 255).ToString("x2");
		string aString = Mathf.RoundToInt(c.a * 255).ToString("x2");

		string combinedValues = rString + gString + bString + aString;
	
		return tColorString + combinedValues + tEndOfStartString;
	}

	string FFMaybe(string s)
	{
		if(float.Parse(s) == 100)
		{
			return "ff";
		}
		else
		{
			return s;
		}
	}

	void NodeText(GameObject givenTarget)
	{
		if(!givenTarget.GetComponent<Node>().displayText)
		{
			givenTarget.GetComponent<Node>().displayText = true;
		}
	}

	void BranchText(GameObject givenTarget)
	{
		if(!givenTarget.GetComponent<Branch>().displayText)
		{
			givenTarget.GetComponent<Branch>().displayText = true;
		}
	}

	/// <summary>
	/// Returns quietly on null; the other three label setters expect a non-null object carrying the
	/// matching component.
	/// </summary>
	void PlayerNodeText(GameObject givenTarget)
	{
		if(givenTarget == null)
		{
			return;
		}
		if(!givenTarget.GetComponent<PlayerNode>().displayText)
		{
			givenTarget.GetComponent<PlayerNode>().displayText = true;
		}
	}

	void PlayerBranchText(GameObject givenTarget)
	{
		if(!givenTarget.GetComponent<PlayerBranch>().displayText)
		{
			givenTarget.GetComponent<PlayerBranch>().displayText = true;
		}
	}

	/// <summary>
	/// Nothing is drawn until makeBranchTime passes. The first call after a fresh selection starts
	/// the spawn delay: selecting at Time.time 10 with the default delay of 1 lets a click spawn
	/// only after 11.
	/// </summary>
	void PlayerNodeSelected()
	{
		selectedNodeSize = selectedObject.GetComponent<PlayerNode>().size;
		selectedNodePos = selectedObject.transform.position;

		if(Time.time > makeBranchTime)
		{
			if(recentlySelected)
			{
				spawnBranchTime = Time.time + timeBetweenSelections;
				recentlySelected = false;
			}
		
			MakeBranchOffNode();
		}
	}

	public void MakeBranchOffNode()
	{
		// One LineRenderer is added to the camera object on first use and then reused;
		// DeselectObject only disables it, so it is re-enabled here.
		if(!spawnedLine)
		{
			legalLR = gameObject.AddComponent<LineRenderer>();
			legalLR.material = new Material(Shader.Find("Particles/Additive"));
			legalLR.SetColors(legalColor, legalColor);

			legalLR.SetWidth(playerNodeBranchWidth, playerNodeBranchWidth);
			
			spawnedLine = true;
		}

		if(!legalLR.enabled)
		{
			legalLR.enabled = true;
		}

		float tSNodeSize = selectedObject.GetComponent<PlayerNode>().size;

		legalLR.SetPosition(0, selectedNodePos);

		// The node's size is its reach: inside it the line ends at the mouse and a click can spawn
		// a branch.
		if(Vector3.Distance(mouseRaycastHit.point, selectedNodePos) < tSNodeSize)
		{
			legalLR.SetPosition(1, mouseRaycastHit.point);

			// Node & branch spawny bit; a click with nothing hit makes no branch.
			if(Input.GetAxis("Left Mouse") > 0 && Time.time > spawnBranchTime && mouseRaycastHit.collider != null)
			{
				bool willSpawnNode = false;

				// Ending on a network branch asks the new branch to make a node.
				if(mouseRaycastHit.collider.CompareTag("Branch"))
				{
					willSpawnNode = true;
				}

				SpawnPlayerBranch(playerBranchPrefab, playerStartBranchSize, willSpawnNode, selectedObject);
			}

		}
		else
		{
			// Beyond reach, the end is pulled back along the line to exactly size units: a node at
			// the origin with size 1000 and the mouse at (3000, 0, 0) gives (1000, 0, 0).
			Vector3 tConstrainedLR = Vector3.MoveTowards(selectedNodePos, mouseRaycastHit.point, tSNodeSize);
			legalLR.SetPosition(1, tConstrainedLR);
		}
	}

	public void SpawnPlayerBranch(GameObject givenPrefab, float givenBranchSize, bool givenWillSpawnNode, GameObject givenParentNode)
	{
		// A temporary object supplies the facing toward the hit point. Only its yaw is kept, so
		// the branch lies level; a hit straight along +x from the node gives 90 degrees.
		GameObject tLookAtObj = new GameObject();
		tLookAtObj.transform.position = givenParentNode.transform.position;
		tLookAtObj.transform.LookAt(mouseRaycastHit.point, Vector3.up);

		Vector3 tFlatEuler = tLookAtObj.transform.rotation.eulerAngles;
		Vector3 tFlatY = new Vector3(0f, tFlatEuler.y, 0f);
		Quaternion tFacingRot = Quaternion.identity;
		tFacingRot.eulerAngles = tFlatY;

		GameObject tPlayerBranch = Instantiate(givenPrefab, givenParentNode.transform.position, tFacingRot) as GameObject;
		// The branch's length is the distance from the node to the hit point.
		tPlayerBranch.GetComponent<PlayerBranch>().InitBranch(Vector3.Distance(mouseRaycastHit.point, givenParentNode.transform.position), givenBranchSize, givenParentNode, givenWillSpawnNode);
		tPlayerBranch.GetComponent<PlayerBranch>().displayText = false;

		Destroy(tLookAtObj);
		// Deselecting ends the preview and sets the branch delay, so one click makes one branch
		// and the node must be selected again.
		DeselectObject();

		makeBranchTime = Time.time + timeBetweenSelections;

		// Registers the new branch on its parent node.
		givenParentNode.GetComponent<PlayerNode>().childBranches.Add(tPlayerBranch);
	}

	public void MouseInput()
	{
		// left click
		if(Input.GetAxis("Left Mouse") > 0)
		{
			// Only tags listed in ObjectIsSelectable can be selected; a click on anything else
			// keeps the current selection.
			if(mouseRaycastHit.collider != null
			&& ObjectIsSelectable(mouseRaycastHit.collider.gameObject))
			{
				// Another node waits for the branch delay too, so this click spawns nothing from it.
				if(selectedObject != mouseRaycastHit.collider.gameObject)
				{
					recentlySelected = true;
				}
				selectedObject = mouseRaycastHit.collider.gameObject;
			}
		}

		// right click
		if(Input.GetAxis("Right Mouse") > 0)
		{
			// Right button clears the selection and hides the preview line.
			if(selectedObject != null)
			{
				DeselectObject();
			}
		}
	}

	void DeselectObject()
	{
		selectedObject = null;
		selectedNodeSize = 0;
		
		if(legalLR != null)
		{
			legalLR.enabled = false;
		}
		
		// Every deselection blocks a new preview or branch for timeBetweenSelections.
		makeBranchTime = Time.time + timeBetweenSelections;
	}

	bool ObjectIsSelectable(GameObject givenGO)
	{
		string[] selectableTags = {"Player Node"};

		foreach(string tTag in selectableTags)
		{
			if(givenGO.tag == tTag)
			{
				return true;
			}
		}

		return false;
	}

	void CastMouseRay()
	{
		// Uses this object's own Camera component; hits beyond 25000 units are ignored.
		Ray mouseRay = camera.ScreenPointToRay(Input.mousePosition);

		RaycastHit mouseRaycast;
		
		if(Physics.Raycast(mouseRay, out mouseRaycast, 25000))
		{
			// Debug line from camera to hovered node
			Debug.DrawLine(mouseRay.origin,
			               mouseRaycastHit.point);

			// The old hoveredObject moves to lastHoveredObject only when a different collider is
			// hit; HoverCleanup uses it to switch the old label off.
			if(mouseRaycastHit.collider != null
			   && hoveredObject != mouseRaycastHit.collider.gameObject)
			{
				if(hoveredObject != mouseRaycastHit.collider.gameObject)
				{
					lastHoveredObject = hoveredObject;
					hoveredObject = mouseRaycastHit.collider.gameObject;
				}




			}
		}

		// Stored even when the cast misses, which leaves a default hit with no collider; the
		// collider null checks elsewhere guard against that.
		mouseRaycastHit = mouseRaycast;
	}

	void CheckForInput()
	{
		KeyboardInput();
		MouseInput();
	}

	void KeyboardInput()
	{
		float movementModifier = 1f;

		// deltaTime grows with timeScale, so dividing by the scale keeps camera speed in real
		// time. At scale 4 the modifier is 0.25, and the camera still moves movementRate units per
		// real second.
		if(trueMovement)
		{
			movementModifier = 1/Time.timeScale;
		}

		// Forward Movement
		if(Input.GetAxis("Vertical") > 0)
		{
			ForwardMovement((movementRate * movementModifier));
		}
		if(Input.GetAxis("Vertical") < 0)
		{
			ForwardMovement((movementRate * -1) * movementModifier);
		}
		//Sideways Movement
		if(Input.GetAxis("Horizontal") > 0)
		{
			SidewaysMovement((movementRate * movementModifier));
		}
		if(Input.GetAxis("Horizontal") < 0)
		{
			SidewaysMovement((movementRate * -1) * movementModifier);
		}
		
		// Scroll Wheel (AKA Time Speed)
		if(Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 0)
		{
			// The scroll delta is added only while the scale is in range, then the result is
			// clamped; 4.9 plus 0.3 becomes 5.
			if(Time.timeScale >= minimumTimeScale
			&& Time.timeScale <= maximumTimeScale)
			{
				Time.timeScale += Input.GetAxis("Mouse ScrollWheel");
			}
			
			if(Time.timeScale < minimumTimeScale)
			{
				Time.timeScale = minimumTimeScale;
			}
			if(Time.timeScale > maximumTimeScale)
			{
				Time.timeScale = maximumTimeScale;
			}
		}

		// Minimum
		if(Input.GetAxis("Time Hotkey 1") > 0f
		&& Time.time > nextTimeShiftTime)
		{
			// With the defaults the presets are 1, 2, 4 and 8 for keys 1 to 4; these are set
			// directly, since only scrolling clamps.
			Time.timeScale = 1f;
			// Each hotkey pushes the next allowed shift later; multiplying by the new scale keeps
			// that wait in real seconds.
			nextTimeShiftTime = Time.time + timeBetweenSelections * Time.timeScale;
		}
		
		// Normal (Slowest)
		if(Input.GetAxis("Time Hotkey 2") > 0f
		&& Time.time > nextTimeShiftTime)
		{
			// If several hotkeys are held at once, the first to pass moves nextTimeShiftTime ahead
			// and the rest must wait.
			Time.timeScale = 1f * timeBetweenTimeShifts;
			nextTimeShiftTime = Time.time + timeBetweenSelections * Time.timeScale;
		}
		
		// Double (Medium)
		if(Input.GetAxis("Time Hotkey 3") > 0f 
		&& Time.time > nextTimeShiftTime)
		{
			Time.timeScale = 2f * timeBetweenTimeShifts;
			nextTimeShiftTime = Time.time + timeBetweenSelections * Time.timeScale;
		}
		
		// Quadruple (Fastest)
		if(Input.GetAxis("Time Hotkey 4") > 0f
		&& Time.time > nextTimeShiftTime)
		{
			Time.timeScale = 4f * timeBetweenTimeShifts;
			nextTimeShiftTime = Time.time + timeBetweenSelections * Time.timeScale;
		}	
	}

	void SidewaysMovement(float givenAmount)
	{
		// Translate works in local space, so both moves follow the camera's own orientation.
		transform.Translate(new Vector3(givenAmount * Time.deltaTime, 0, 0));
	}
	void ForwardMovement(float givenAmount)
	{
		transform.Translate(new Vector3(0, 0, givenAmount * Time.deltaTime));
	}

	public void MakeFirstSelection()
	{
		if(!firstSelectionMade)
		{
			// Finds the node the placement state instantiated, by the name Unity gives a copy of a
			// prefab named Player Node.
			selectedObject = GameObject.Find("Player Node(Clone)");
			selectedObject.GetComponent<PlayerNode>().InitNode(playerStartNodeSize, null);

			firstSelectionMade = true;

			// Gives the new selection a one-second pause before the preview line appears.
			makeBranchTime = Time.time + 1f;
		}
	}

	public class ManualState
	{
		public const int paused = 0;
	}

	/// <summary>
	/// State numbers are 0 for the intro, 1 for placement and 2 once the first node is placed.
	/// ManageStates advances only out of 0 and 1, checking 1 right after 0, so both can pass in one
	/// frame. Each sub-state object is created when first needed.
	/// </summary>
	public class StateManager
	{
		public int activeState;

		private IntroState theIntroState;
		private PlacementState thePlacementState;

		private float finishTime;

		private float minDistFromCenter;
		private float maxDistFromCenter;
		private float introTime;

		private float timeAfterPlacementState = 1f;

		public StateManager(float givenMinDistFromCenter, float givenMaxDistFromCenter, float givenIntroTime)
		{
			activeState = 0;
			minDistFromCenter = givenMinDistFromCenter;
			maxDistFromCenter = givenMaxDistFromCenter;
			introTime = givenIntroTime;
		}

		public void ManageStates(RaycastHit smMouseRaycastHit, GameObject smPlayerNodePrefab, GameObject smSelectedObj)
		{
			// Intro state
			if(activeState == 0)
			{
				if(theIntroState == null)
				{
					theIntroState = new IntroState(introTime);
				}

				theIntroState.CompleteState();

				if(theIntroState.isFinished)
				{
					activeState++;
				}
			}

			// Placement state
			if(activeState == 1)
			{
				if(thePlacementState == null)
				{
					thePlacementState = new PlacementState(minDistFromCenter, maxDistFromCenter);
				}

				thePlacementState.CompleteState(smMouseRaycastHit, smPlayerNodePrefab, smSelectedObj);

				if(thePlacementState.isFinished)
				{
					activeState++;
				}
			}
		}
	}

	public class PlacementState
	{
		public bool isFinished;

		private RaycastHit psMouseRaycastHit;

		private float timeToFinishAfterPlacement = 1f;

		/// <summary>
		/// These defaults are replaced by the constructor's values.
		/// </summary>
		private float minDistFromCenter = 2500f;
		private float maxDistFromCenter = 10000f;

		public PlacementState(float givenMinDistFromCenter, float givenMaxDistFromCenter)
		{
			minDistFromCenter = givenMinDistFromCenter;
			maxDistFromCenter = givenMaxDistFromCenter;
		}

		public void CompleteState(RaycastHit givenRaycastHit, GameObject givenPlayerNodePrefab, GameObject givenObjToSelectFirst)
		{
			psMouseRaycastHit = givenRaycastHit;

			bool tPlacementIsLegal = PlacementIsLegal();

			// A left click on a legal point spawns the first player node there and finishes the
			// state.
			if(tPlacementIsLegal && Input.GetAxis("Left Mouse") > 0)
			{
				Object.Instantiate(givenPlayerNodePrefab, psMouseRaycastHit.point, Quaternion.identity);

				isFinished = true;
			}
		}

		private bool PlacementIsLegal()
		{
			Vector3 tPoint = psMouseRaycastHit.point;

			// Both |x| and |z| must lie strictly between the limits. With 2500 and 10000, (3000,
			// 0, -4000) is legal but (1000, 0, 5000) is not, because its |x| is too small.
			if(Mathf.Abs(tPoint.x) > minDistFromCenter
			&& Mathf.Abs(tPoint.x) < maxDistFromCenter
			&& Mathf.Abs(tPoint.z) > minDistFromCenter
			&& Mathf.Abs(tPoint.z) < maxDistFromCenter)
			{
				return true;
			}

			return false;
		}
	}

	public class IntroState
	{
		private float startTime;
		public bool isFinished;
		private float timeToComplete = 20f;
		public float fullRotationInXSeconds = 5f;

		public IntroState(float givenIntroTime)
		{
			isFinished = false;
			timeToComplete = givenIntroTime;
		}

		public void CompleteState()
		{
			// A startTime of 0 marks the state as not started; the first call stamps it, and the
			// state ends once more than timeToComplete game seconds have passed.
			if(startTime == 0)
			{
				startTime = Time.time;
			}

			if(Time.time - startTime > timeToComplete)
			{
				isFinished = true;
			}
		}
	}
}
