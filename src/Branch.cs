/*
 * Models one segment of flow leaving a parent node. InitBranch sets length and size, adds a box
 * collider and a line renderer, and sizes a particle stream whose particles take length /
 * flowSpeed seconds to reach the end. Each frame after that, Update keeps the particles playing,
 * applies due scheduled updates, creates the child node once the particles have arrived, refreshes
 * the size label and grows the line. SplitBranch cuts the branch at a world point, while
 * Disconnect, or a negative UpdateValues, stops the flow and schedules the loss for the child
 * branch and node after the same travel time.
 */
using UnityEngine;
using System.Collections;

public class Branch : MonoBehaviour
{
	public GameObject nodePrefab;
	public GameObject branchPrefab;
	public GameObject branchTextPrefab;
	public float length;
	public float size;
	float formerSize;
	public Vector3 worldPosition;
	public GameObject parentNode;
	public GameObject childNode;
	public GameObject childBranch;
	GameObject textObject;
	TextMesh tm;
	public float textOffset;
	public Vector3 branchEnd;
	BoxCollider bc;
	bool initialized;
	ParticleSystem thePS;
	float startTime;
	float spawnNodeTime;
	public bool spawnedNode;
	public float flowSpeed = 10f;
	/// <summary>
	/// Emission rate times lifetime equals size * sizeToPSSystemSize, so that many particles are in
	/// flight at once.
	/// </summary>
	public float sizeToPSSystemSize = 1f;
	public float circ = 10f;
	public bool disconnected;
	public Color textColor;
	/// <summary>
	/// Pending ScheduledUpdate entries, created on the first Disconnect.
	/// </summary>
	ArrayList scheduledUpdates;
	public bool displayText = true;
	public float arbitraryTextYOffset = 100;
	/// <summary>
	/// Drawn length of the line, grown each frame until it reaches length.
	/// </summary>
	float lrLength;
	LineRenderer lr;
	public Color lineColor;
	public float lineSize;
	public Material lineMaterial;
	
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		if (initialized) {
			SpawnParticles ();
			CheckForScheduledUpdates ();
			// spawnNodeTime is when the first particles reach the end, so the node appears as the
			// flow arrives; spawnedNode limits it to one node.
			if (Time.time > spawnNodeTime && spawnedNode == false) {
				GameObject newNode = (GameObject)Instantiate (nodePrefab, branchEnd, Quaternion.identity);
				newNode.transform.parent = transform;
				childNode = newNode;

				#region Align the Node with the parent rotation

				// Parented to the branch, the node has its yaw relative to the branch undone, is
				// moved by its own negated local position, then moves length along its own forward
				// axis, ending at the branch end and facing the branch's way.
				Vector3 nodeAngles = newNode.transform.localEulerAngles;
				newNode.transform.Rotate (new Vector3 (0, nodeAngles.y * -1, 0));
				newNode.transform.Translate (
					newNode.transform.localPosition.x * -1,
					newNode.transform.localPosition.y * -1, 
					newNode.transform.localPosition.z * -1);
				newNode.transform.Translate (0, 0, length);

				#endregion
				newNode.GetComponent<Node> ().InitNode (size, gameObject);
				spawnedNode = true;
			}
			UpdateText ();
			UpdateLR ();
		}
	}

	void CheckForScheduledUpdates ()
	{
		if (scheduledUpdates != null) {
			for (int i = 0; i < scheduledUpdates.Count; i++) {
				ScheduledUpdate s = (ScheduledUpdate)scheduledUpdates [i];
				// RemoveAt shifts later entries down, so i is decremented to visit the entry that
				// took this slot.
				if (Time.time > s.updateTime) {
					s.target.SendMessage ("UpdateValues", s.updateAmount);
					scheduledUpdates.RemoveAt (i);
					i--;
				}
			}
		}
	}

	public class ScheduledUpdate
	{
		public float updateTime;
		public float updateAmount;
		public GameObject target;

		public ScheduledUpdate (float givenUpdateTime, float givenUpdateAmount, GameObject givenTarget)
		{
			updateTime = givenUpdateTime;
			updateAmount = givenUpdateAmount;
			target = givenTarget;
		}
	}
	
	public void SplitBranch (Vector3 givenSplitPoint, float givenAmount)
	{
		// The split-off child branch takes the remainder of the flow. Its spawnedNode is preset so
		// it does not create a second node at this end. If the amount is not below size, the
		// child node, once it has appeared, is disconnected instead.
		if (size > givenAmount) {
			childBranch = (GameObject)Instantiate (branchPrefab, branchEnd, transform.rotation);
			Branch b = childBranch.GetComponent<Branch> ();
			b.InitBranch (Vector3.Distance (givenSplitPoint, branchEnd), 
						size - givenAmount, 
						gameObject);
			b.spawnedNode = true;
		}
		else {
			print ("not large enough to spawn child");
			if (childNode != null) {
				childNode.GetComponent<Node> ().Disconnect ();
			}
		}
		// givenSplitPoint is a world point.
		length = Vector3.Distance (givenSplitPoint, transform.position);
		// Only length, end point and derived values change here; size is kept, apart from a
		// negative one being raised to zero.
		if (size < 0) {
			size = 0;
		}
		branchEnd = givenSplitPoint;
		// Example: length 30 with flowSpeed 10 gives 3-second particles and, for size 12, 4 per
		// second.
		thePS.startLifetime = length / flowSpeed;
		thePS.emissionRate = size * sizeToPSSystemSize / thePS.startLifetime;
		bc.center = new Vector3 (0, 0, length / 2);
		bc.extents = new Vector3 (circ, circ, length / 2);
	}
	
	public void Disconnect ()
	{
		if (scheduledUpdates == null) {
			scheduledUpdates = new ArrayList ();
		}
		if (childBranch != null) {
			// The loss is delayed by the particle lifetime, the time flow already in the branch
			// needs to reach the end, and equals the full size before it is zeroed below.
			ScheduledUpdate sup = new ScheduledUpdate (Time.time + particleSystem.startLifetime, -size, childBranch);	
			scheduledUpdates.Add (sup);
		}
		if (childNode != null) {
			ScheduledUpdate sup = new ScheduledUpdate (Time.time + particleSystem.startLifetime, -size, childNode);
			scheduledUpdates.Add (sup);
		}
		size = 0;
		disconnected = true;
		thePS.enableEmission = false;
	}
	
	public void UpdateValues (float givenAmount)
	{
		formerSize = size;
		size += givenAmount;
		// A negative size cuts this branch off and passes the loss of its former size on to its
		// children.
		if (size < 0) {
			// Example: size 10 with -15 gives -5, so size returns to 10 and Disconnect schedules
			// -10 for each child.
			size = formerSize;
			Disconnect ();
		}
	}
	
	public float getSize ()
	{
		return size;
	}
	
	public void setSize (float givenSize)
	{
		size = givenSize;
	}
	
	void UpdateLR ()
	{
		// The tip advances at flowSpeed world units per second, matching the particle speed, and
		// snaps to the exact end once it passes length, which also follows a split that shortens
		// the branch.
		if (lrLength < length) {
			float lrAdd = flowSpeed * Time.deltaTime;
			lrLength += lrAdd;
			Vector3 _endpoint = new Vector3 (0, 0, lrLength);
			_endpoint = transform.TransformPoint (_endpoint);
			lr.SetPosition (1, _endpoint);
		} else {
			lrLength = length;
			lr.SetPosition (1, transform.TransformPoint (new Vector3 (0, 0, length)));
		}
	}

	public void InitBranch (float givenLength, float givenSize, GameObject givenParent)
	{
		length = givenLength;
		size = givenSize;
		parentNode = givenParent;
		branchEnd = new Vector3 (0, 0, length);
		branchEnd = transform.TransformPoint (branchEnd);

		thePS = gameObject.particleSystem;
		thePS.startSpeed = flowSpeed;
		thePS.startLifetime = length / flowSpeed;
		// Example: length 50, size 20, flowSpeed 10 and factor 1 give 5-second particles at 4 per
		// second, so the node spawns 5 seconds after init.
		thePS.emissionRate = size * sizeToPSSystemSize / thePS.startLifetime;
		initialized = true;
		startTime = Time.time;
		spawnNodeTime = startTime + thePS.startLifetime;
		worldPosition = transform.position;

		#region create and adjust the boxCollider

		bc = gameObject.AddComponent <BoxCollider> ();
		bc.center = new Vector3 (0, 0, length / 2);
		bc.extents = new Vector3 (circ, circ, length / 2);

		#endregion

		#region Create & adjust the line renderer

		lr = gameObject.AddComponent <LineRenderer> ();
		lr.SetPosition (0, transform.position);
		lr.SetPosition (1, transform.position);
		lr.SetColors (lineColor, lineColor);
		lr.SetWidth (lineSize, lineSize);
		lr.material = lineMaterial;
		lr.useWorldSpace = true;

		#endregion
	}
	
	void UpdateText ()
	{
		// On a 1280-pixel screen fontSize is 40 and yOffset 40 + 40 + 100 = 180 with the defaults.
		int fontSize = Mathf.RoundToInt (Screen.width / 32f);
		int lines = 1;
		float verticalSpacing = 1f;
		float yOffset = fontSize * lines + (fontSize * verticalSpacing * lines) + arbitraryTextYOffset;
		
		Vector3 position = new Vector3 (transform.position.x, 
			transform.position.y + yOffset + textOffset, transform.position.z);
		
		float roundedSize = Mathf.Round (size);
		string startColorString = colorToHexString (textColor);
		string endString = "</color>";
		string sign = "+";
		if (roundedSize < 0) {
			sign = "";
		}
		string textString = startColorString + sign + roundedSize.ToString () + endString;
		
		// The label is created hidden on the first call, halfway along the branch, and from the
		// next frame on is shown or hidden by displayText.
		if (textObject == null) {
			textObject = (GameObject)Instantiate (branchTextPrefab, 
				position, Quaternion.identity);
			textObject.transform.parent = transform;
			tm = textObject.GetComponent<TextMesh> ();
			tm.fontSize = fontSize;
			tm.characterSize = fontSize;
			tm.lineSpacing = verticalSpacing;
			tm.text = textString;
			Vector3 textPosition = textObject.transform.localPosition;
			textObject.transform.localPosition = new Vector3 (textPosition.x, textPosition.y, textPosition.z + length / 2);
			textObject.SetActive (false);
		}
		else if (displayText == true) {
			textObject.SetActive (true);
			tm.text = textString;
			// Looking at a point level with the camera's x and z and then turning 180 degrees
			// about y faces the text's readable side to the camera; a 360-degree step always
			// reaches the target, so RotateTowards here just assigns it.
			Vector3 cameraLocation = Camera.main.transform.position;
			Vector3 cameraLookPoint = new Vector3 (cameraLocation.x, 1, cameraLocation.z);
			textObject.transform.LookAt (cameraLookPoint);
			Vector3 textAngle = textObject.transform.eulerAngles;
			Vector3 finalTextAngle = new Vector3 (textAngle.x, textAngle.y + 180, textAngle.z);
			textObject.transform.rotation = Quaternion.RotateTowards (
				transform.rotation, 
				Quaternion.Euler (finalTextAngle), 
				360);
		}
		else {
			textObject.SetActive (false);
		}
	}
	
	string colorToHexString (Color c)
	{
		string beginningColorString = "<color=#";
		string endOfStartString = ">";
		
		// Each channel is written as two hex digits from 00 to ff.
		string redHex = Mathf.RoundToInt (c.r * 255).ToString ("x2");
		string greenHex = Mathf.RoundToInt (c.g * 255).ToString ("x2");
		string blueHex = Mathf.RoundToInt (c.b * 255).ToString ("x2");
		string alphaHex = Mathf.RoundToInt (c.a * 255).ToString ("x2");
		
		// Example: opaque red gives <color=#ff0000ff>, in red, green, blue, alpha order.
		string compoundColorString = redHex + greenHex + blueHex + alphaHex;
		
		return beginningColorString + compoundColorString + endOfStartString;
	}
	
	string FFMaybe (string s)
	{
		// Returns ff for a string that parses to 100 and the input otherwise; text that is not a
		// number makes float.Parse throw.
		if (float.Parse (s) == 100) {
			return "ff";
		}
		return s;
	}
	
	void SpawnParticles ()
	{
		if (thePS.isPlaying == false) {
			thePS.Play ();
		}
	}
}
