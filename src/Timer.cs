using UnityEngine;

/// <summary>
/// Shows the current Time.timeScale as a label while its colour has any alpha.
/// </summary>
public class Timer : MonoBehaviour {

	public Color32 labelColor;//text color

	public float xPos;//x pos on screen as taken in as a percentage
	public float yPos;
	public float width;//size is relative
	public float height;
	public Vector2 speedPos;//where the speed labe should be shown and everything
	public Vector2 speedSize;
	
	float xOffset;//determine center as we keep these constant
	float yOffset;
	
	public string timeSpeedLabel = "Speed: ";
	public string timeLabel = "Time: ";
	
	public GUISkin guiSkin;
	
	public float displayTime = 5.0f;//how long it stays at an alpha near 1
	public float fadeInXSeconds = 1.0f;//how long it takes to transition from 0 to 1 alpha
	
	float fadedAt = 0;//the current alpha and time
	
	public bool centerLabel = true;//center the score label if true
	
	public Color32 currentColor;//how we are filling it this frame
	
	float lastTimeScale;//the last given timeScale

	void Start () 
	{
		// xPos and yPos come in as screen fractions and are turned into pixels once, so later
		// resizes of the window don't move the label.
		xPos = Screen.width * xPos;
		yPos = Screen.height * yPos;
		//make the area visible by scaling to the screen
		width = Screen.width * 0.3f;
		height = Screen.height * 0.1f;
		// The centering offsets use the width and height set from the screen size above.
		xOffset = width / 2;
		yOffset = height / 2;
		
		//center depending on the true center x/y
		if(centerLabel) 
		{
			xPos -= xOffset;
			yPos -= yOffset;
		}
		
		lastTimeScale = Time.timeScale;
		currentColor = labelColor;
		
	}//start

	void OnGUI()
	{
		GUI.skin = guiSkin;
		
		if(currentColor.a > 0)//only show the label when we have to...drawn by its skin call when there is alpha
		{
			guiSkin.label.normal.textColor = currentColor;
			// Font size follows the label height, at 75 percent of the box.
			guiSkin.label.fontSize = Mathf.RoundToInt(height * 0.75f);
			
			guiSkin.label.alignment = TextAnchor.MiddleCenter;
		
			// Rounds to one decimal, so a timeScale of 1.25 is shown as 1.3x.
			float roundSpeed = (Mathf.Round(Time.timeScale * 10)/10);
		
			GUI.Label(new Rect(xPos, yPos, width, height), timeSpeedLabel + roundSpeed.ToString() + "x", guiSkin.label);
		}//ifAlpha
	}//ifGUI
	
	void Update()
	{
		
	}//ifUpdate

}//Timer
