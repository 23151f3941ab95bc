/*
 * Runs pause, victory and defeat as a string state machine whose values are empty, "paused",
 * "victory" and "defeat". Start lays out a title label and three stacked buttons once from the
 * screen size, and OnGUI draws the ones the current state needs. Update re-enters the state's
 * handler every frame, so Victory and Defeat keep calling Ending, which hides the play UI once and
 * then winds Time.timeScale down to zero. Victory follows from AddNodeToConnectedNodesIfUnique
 * reaching nodeCount, and Escape toggles pause behind a frame cooldown.
 */
using UnityEngine;
using System.Collections;

public class Arbiter : MonoBehaviour
{

	public int nodeCount;
	private int lastNodeCount;
	public int connectedNodeCount;
	CameraControls cc;
	public string state = "";
	GameObject helperText;
	GameObject timer;
	float endTimeScale;
	public float timeToEnd = 5f;
	public GUISkin guiSkin;
	public ArrayList connectedNodes;
	float theEndTime;
	float lastTimeScale;
	public float maxPlayerNodeSize = 7500f;
	/// <summary>
	/// Frame after which pause may change again; each change sets it framesBetweenPauseModify
	/// frames ahead.
	/// </summary>
	int nextPauseModifyFrame;
	int framesBetweenPauseModify = 60;
	string defeatReason;
	string label = "Completed";
	Rect defeatRect = new Rect ();
	bool builtDefeatRect;
	float buttonSize;
	float labelSize;
	float labelX;
	float labelY;
	float labelWidth;
	float labelHeight;
	Vector2[] buttonPositions = new Vector2[3];
	string button1String = "Resume";
	string button2String = "Reload";
	string button3String = "Exit";
	float firstButtonWidth;
	float secondButtonWidth;
	float thirdButtonWidth;

	// Use this for initialization
	void Start ()
	{
		connectedNodes = new ArrayList ();
		cc = Camera.mainCamera.gameObject.GetComponent<CameraControls> ();
		helperText = GameObject.Find ("Helper Text");
		timer = GameObject.Find ("Timer");
		// Label font is a tenth of the screen width, e.g. 100 on a 1000-pixel screen, and the
		// label is measured at that size so it can be centred.
		labelSize = Screen.width * 0.1f;
		guiSkin.label.fontSize = Mathf.RoundToInt (labelSize);
		GUIContent labelContent = new GUIContent (label);
		Vector2 labelCalc = guiSkin.label.CalcSize (labelContent);
		labelX = (Screen.width - labelCalc.x) / 2f;
		labelY = (labelSize / 2f) * 1.25f;
		labelWidth = Screen.width;
		labelHeight = labelSize * 1.1f;
		// Below the label, 75% of the height is for buttons and the rest stays empty. Example: 480
		// pixels gives buttonSize 120 and a gap of (360 - 120) / 3 = 80, so the buttons start 80,
		// 200 and 320 below topButtonYPosition.
		float totalButtonHeight = Screen.height - (labelY + (labelCalc.y / 2f));
		float emptyHeight = totalButtonHeight * 0.75f;
		float emptyAtBottom = totalButtonHeight - emptyHeight;
		buttonSize = emptyHeight / 3f;
		guiSkin.button.fontSize = Mathf.RoundToInt (buttonSize * 0.5f);
		float centerOfScreen = Screen.width / 2f;
		float topButtonYPosition = labelY + (labelCalc.y / 2f);
		float buttonYSpaceBetween = (emptyHeight - emptyAtBottom) / 3f;
		GUIContent button1Content = new GUIContent (button1String);
		Vector2 firstButtonCalc = guiSkin.button.CalcSize (button1Content);
		firstButtonWidth = firstButtonCalc.x;
		GUIContent button2Content = new GUIContent (button2String);
		Vector2 secondButtonCalc = guiSkin.button.CalcSize (button2Content);
		secondButtonWidth = secondButtonCalc.x;
		GUIContent button3Content = new GUIContent (button3String);
		Vector2 thirdButtonCalc = guiSkin.button.CalcSize (button3Content);
		thirdButtonWidth = thirdButtonCalc.x;
		float[] buttonXPositions = {
			centerOfScreen - firstButtonCalc.x / 2f,
			centerOfScreen - secondButtonCalc.x / 2f,
			centerOfScreen - thirdButtonCalc.x / 2f};
		for (int i = 0; i < 3; i++) {
			// Buttons stack downward from below the label, one buttonSize apart. Button i uses
			// x position i: resume, reload, exit.
			float buttonY = topButtonYPosition + buttonYSpaceBetween + buttonSize * i;
			buttonPositions [i] = new Vector2 (buttonXPositions [i], buttonY);
		}
	}

	void OnGUI ()
	{
		GUI.skin = guiSkin;
		if (state == "paused") {
			ResumeButton ();
			ReplayButton ();
			ExitButton ();
		}
		if (state == "victory") {
			GUI.Label (new Rect (labelX, labelY, labelWidth, labelHeight), label, guiSkin.label);
			ReplayButton ();
			ExitButton ();
		}
		if (state == "defeat") {
			// Measured only once. A reason wider than the screen shrinks the skin's label font to
			// 90% of the fitting size, e.g. 100 with text 1000 wide on an 800 screen becomes 72.
			if (builtDefeatRect == false) {
				GUIContent labelContent = new GUIContent (defeatReason);
				Vector2 labelCalc = guiSkin.label.CalcSize (labelContent);
				if (labelCalc.x > Screen.width) {
					guiSkin.label.fontSize = Mathf.RoundToInt ((guiSkin.label.fontSize * (Screen.width / labelCalc.x)) * 0.9f);
					labelCalc = guiSkin.label.CalcSize (labelContent);
				}
				defeatRect = new Rect (Screen.width / 2f - labelCalc.x / 2f, 
			                       labelY, 
			                       labelCalc.x, 
			                       labelCalc.y);
				builtDefeatRect = true;
			}

			GUI.Label (defeatRect, defeatReason, guiSkin.label);
			ReplayButton ();
			ExitButton ();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Re-entering the handler every frame keeps Ending winding time down.
		if (state == "victory") {
			Victory ();
		}
		if (state == "paused") {
			Paused ();
		}
		if (state == "defeat") {
			Defeat (defeatReason);
		}
		// Paused has already run this frame, so an Escape that just unpaused has also set a fresh
		// cooldown and cannot re-pause here.
		if (state == "" && Input.GetKey (KeyCode.Escape) && Time.frameCount > nextPauseModifyFrame) {
			state = "paused";
			nextPauseModifyFrame = Time.frameCount + framesBetweenPauseModify;
		}
	}

	public void Defeat (string givenReason)
	{
		state = "defeat";
		defeatReason = givenReason;
		Ending ();
	}

	void Paused ()
	{
		// Saved only while time still runs, so later calls in the same pause keep the original
		// scale for Unpause.
		if (Time.timeScale != 0) {
			lastTimeScale = Time.timeScale;
			Time.timeScale = 0;
		}
		if (Input.GetKey (KeyCode.Escape)) {
			Unpause ();
		}
	}

	void Unpause ()
	{
		// Inside the cooldown the request is ignored, so a held Escape or an early Resume does
		// nothing.
		if (Time.frameCount > nextPauseModifyFrame) {
			state = "";
			Time.timeScale = lastTimeScale;
			nextPauseModifyFrame = Time.frameCount + framesBetweenPauseModify;
		}
	}

	public void AddNodeToConnectedNodesIfUnique (GameObject givenNode)
	{
		// The first node is stored without raising connectedNodeCount or testing for victory;
		// later ones are added only if not already present, and victory comes when the list
		// reaches nodeCount.
		if (connectedNodes.Count == 0) {
			connectedNodes.Add (givenNode);
		} else {
			for (int i = 0; i < connectedNodes.Count; i++) {
				GameObject theNode = (GameObject)connectedNodes [i];
				if (givenNode == theNode) {
					return;
				}
			}
			connectedNodes.Add (givenNode);
			connectedNodeCount += 1;
			if (connectedNodes.Count == nodeCount) {
				Victory ();
			}
		}
	}

	void ResumeButton ()
	{
		if (GUI.Button (new Rect (buttonPositions [0].x, buttonPositions [0].y, firstButtonWidth, buttonSize), new GUIContent (button1String), guiSkin.button)) {
			Unpause ();
		}
	}

	void ReplayButton ()
	{
		if (GUI.Button (new Rect (buttonPositions [1].x, buttonPositions [1].y, secondButtonWidth, buttonSize), new GUIContent (button2String), guiSkin.button)) {
			Application.LoadLevel ("0");
		}
	}

	void ExitButton ()
	{
		if (GUI.Button (new Rect (buttonPositions [2].x, buttonPositions [2].y, thirdButtonWidth, buttonSize), new GUIContent (button3String), guiSkin.button)) {
			Application.Quit ();
		}
	}

	void Victory ()
	{
		state = "victory";
		Ending ();
	}

	void Ending ()
	{
		// Camera controls that are still enabled mark the first call: it hides the line price
		// text, helper text and timer, disables the controls and records the scale to wind down
		// from.
		if (cc.enabled == true) {
			cc.linePriceTextObject.SetActive (false);
			helperText.SetActive (false);
			timer.SetActive (false);
			cc.enabled = false;
			endTimeScale = Time.timeScale;
		}
		// A step can undershoot below zero; this clamps it, and the guard below keeps the division
		// off a zero scale.
		if (Time.timeScale < 0) {
			Time.timeScale = 0;
		}
		// Example: endTimeScale 1 and timeToEnd 5 remove 0.004 per 0.02-second real frame,
		// reaching zero after 250 such frames.
		if (Time.timeScale > 0) {
			// Each step takes the scale captured at the start of the ending down by its share of
			// the real time of the frame, so time stops timeToEnd real seconds after the ending.
			Time.timeScale -= (endTimeScale / timeToEnd) * (Time.deltaTime / Time.timeScale);
		}
	}
}
