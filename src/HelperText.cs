/*
 * Shows one tutorial tip at a time in the lower-right corner. Start queues eight HelpText tips in
 * display order. Update advances only the head tip, and HTTrashcan drops it once Time.time passes
 * its end time, so the next tip starts; OnGUI draws the head's current text. Each tip types its
 * text in over typeTime, holds it, then erases it over the last typeTime before endTime. The
 * placement tip is held until CameraControls reports placementStateFinished, then forced to erase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HelperText : MonoBehaviour 
{
	public CameraControls cc;
	
	public string wasdString = "The arrow keys or WASD move the camera around the world.";
	public string placeString = "Place your first node on the grid with the mouse + left click.";
	public string connectString = "Connect your node to the network by placing the mouse over a node or branch in the network and using left click.";
	public string timeString = "Manipulate time by using the mouse wheel or keys 1-4.";
	public string expansionString = "Create additional nodes by selecting an existing node and clicking anywhere on the grid without an existing branch or node.";
	public string winString = "The game is won by connecting your network to every node.";
	public string loseString = "Build your network while keeping all your nodes below the maximum size.";
	public string limitString = "The maximum size of your nodes is 7500.";
	
	private ArrayList texts;
	
	
	public class HelpText{
		
		private string text;
		private string currentText = string.Empty;
		private float timeToDisplay;
		private float typeTime;
		private float startTime;
		private float endTime;
		private float lastTimeScale;
		private bool keepAlive;
		private bool typeoutImmediately;
		
		private float lifespan;
		
		private float lastFramesLifespan;
		
		public HelpText(string givenText, float givenTimeToDisplay, float givenTypeTime){
			text = givenText;
			timeToDisplay = givenTimeToDisplay;
			typeTime = givenTypeTime;
			
			
		}
		public void ClassMain(){
			
			// A startTime of 0 means the tip has not been shown; the first ClassMain call, made
			// when the tip reaches the head of the queue, starts its clock.
			if(startTime == 0){
				
				lastTimeScale = Time.timeScale;
				
				startTime = Time.time;
				// Timing runs on scaled Time.time, so the end is stretched by the scale and a tip
				// lasts about timeToDisplay real seconds: 10 seconds at scale 4 ends 40 game
				// seconds later.
				endTime = Time.time + (timeToDisplay * Time.timeScale);
				
			}
			
			// Lifespan counts the real-time fraction shown, 0 to 1, whatever the scale. It stands
			// still while the tip is kept alive or time is stopped.
			if(!keepAlive && Time.timeScale > 0){
				lifespan += (1/timeToDisplay) * (Time.deltaTime/Time.timeScale);
			}
			
			// On a scale change, the remaining real fraction is turned back into game time:
			// lifespan 0.5, display time 10 and new scale 2 give an end 10 game seconds away.
			if(lastTimeScale != Time.timeScale){
				endTime = Time.time + ((1-lifespan) * timeToDisplay * Time.timeScale);
				
				lastTimeScale = Time.timeScale;
			}
			
			if(Time.time - startTime < typeTime){
				//First X seconds
				
				float percent = (Time.time - startTime) / typeTime;
				
				// During typing, the fraction of typeTime already elapsed picks how many
				// characters show.
				currentText = UpdateCT(percent, true);
				
			}
			else if(endTime - Time.time < typeTime){
				//Last X seconds
				
				float percent = (endTime - Time.time) / typeTime;
				
				// During erasing, the prefix shrinks as the end nears; with half of typeTime left,
				// half the characters show.
				currentText = UpdateCT(percent, false);
				
			}
			//Lasts X*2, no typing
			else{
				
				// A held tip pushes its end forward by each frame's time, so it never reaches the
				// erasing phase.
				if(keepAlive){
					endTime += Time.deltaTime;
				}
				
				lastFramesLifespan = lifespan;
				
				currentText = text;
				
			}
			
		}
		
		/// <summary>
		/// Rebuilds the prefix only when its length changes; otherwise it returns the text already
		/// shown.
		/// </summary>
		private string UpdateCT(float givenPercent, bool forwards){
			
			if(forwards){
				int maxChar = MaxChar(givenPercent);
				
				string tempText = string.Empty;
				char[] tempChar = text.ToCharArray();
				
				if(currentText.Length != maxChar){
					for (int i = 0; i < maxChar; i++){
						tempText += tempChar[i];
					}
					return tempText;
				}
				else{
					return currentText;
				}
				
			}
			else if (!forwards){
				int maxChar = MaxChar(givenPercent);
		
				string tempText = string.Empty;
				char[] tempChar = text.ToCharArray();
				
				if(currentText.Length != maxChar){
					for (int i = 0; i < maxChar; i++){
						tempText += tempChar[i];
					}
					return tempText;
				}
				else{
					return currentText;
				}
			}
			else{
				return "screw you compiler all code paths do return a value";
			}
			
		}
		
		/// <summary>
		/// Rounds up, so any positive percent shows at least one character. 0.3 of a 50-character
		/// text gives 15, and 1 or more is capped at the full length.
		/// </summary>
		private int MaxChar(float givenPercent){
			int maxChar = text.Length;
			
			int percentChar = Mathf.CeilToInt(givenPercent * maxChar);
			
			if(percentChar >= maxChar){
				return maxChar;
				
			}
			return percentChar;
		}
		
		public void setKeepAlive(bool givenKeepAlive){
			keepAlive = givenKeepAlive; 
		}
		
		public void TypeOutImmediately(){
			if(!typeoutImmediately){
				// Leaves just one typing period before the end, so the text starts erasing at
				// once, and counts the display time as spent; later calls are ignored.
				endTime = Time.time + typeTime;
				lifespan = 1;
				
				typeoutImmediately = true;
			}
		}
		
		public string getCurrentText(){
			return currentText;
		}
		public string getText(){
			return text;
		}
		
		public float getEndTime(){
			return endTime;
		}
		
	}
	
public float xPos, yPos, width, height, fontSize;

public GUISkin guiSkin;

public float displayTime = 10f;
public float typeTime = 1.5f;

HelpText wasd;
HelpText place;
HelpText connect;
HelpText time;
HelpText expansion;
HelpText win;
HelpText lose;
HelpText limit;

public Texture htBackgroundTexture;
public Color32 htBackgroundColor;

private GUIContent htBackground;


	// Use this for initialization
	void Start () 
	{
		// Layout scales with the screen. At 1080 pixels high the font is 27, and the label is 360
		// wide, starting 360 pixels left of the right edge.
		fontSize = Screen.height * 0.025f;
		guiSkin.label.fontSize = Mathf.RoundToInt(fontSize);
		htBackground = new GUIContent(htBackgroundTexture);

		xPos = Screen.width - 360f;
		yPos = Screen.height - 170f;

		width = Screen.width - xPos;
		height = Screen.height * 0.2f;
		
		texts = new ArrayList();
		
		wasd = new HelpText(wasdString, displayTime, typeTime);
		place = new HelpText(placeString, displayTime, typeTime);
		connect = new HelpText(connectString, displayTime, typeTime);
		time = new HelpText(timeString, displayTime, typeTime);
		expansion = new HelpText(expansionString, displayTime, typeTime);
		win = new HelpText(winString, displayTime, typeTime);
		lose = new HelpText(loseString, displayTime, typeTime);
		limit = new HelpText(limitString, displayTime, typeTime);
		
		
		// The placement tip is held until Update releases it.
		place.setKeepAlive(true);
		
		texts.Add(wasd);
		texts.Add(place);
		texts.Add(connect);
		texts.Add(time);
		texts.Add(expansion);
		texts.Add(win);
		texts.Add(lose);
		texts.Add(limit);
		
	}

	void OnGUI () 
	{
		
		GUI.skin = guiSkin;
		
		// The background box is drawn even when the queue is empty.
		GUI.Box(new Rect(Screen.width - 375f, Screen.height - 160f, 400f, 200f), htBackgroundTexture, guiSkin.window);		

		if(texts.Count>0){
			HelpText currentText = (HelpText)texts[0];
			
			GUI.Label(new Rect(xPos, yPos, width, height), currentText.getCurrentText(), guiSkin.label);	
		}

	}
	
	// Update is called once per frame
	void Update () 
	{
		if(texts.Count > 0)
		{
			HelpText currentText = (HelpText)texts[0];
			currentText.ClassMain();
			
			
			// The placement tip is matched by its text; once placement is done it is released and
			// sent straight to erasing.
			if(currentText.getText() == placeString && cc.placementStateFinished){
				currentText.setKeepAlive(false);
				currentText.TypeOutImmediately();
			}
			
			HTTrashcan(currentText);
			
		}
		
	}
	
	
	void HTTrashcan(HelpText givenHT)
	{
		if(Time.time > givenHT.getEndTime())
		{
			// Removing the head lets the next tip start its own clock on the following Update.
			texts.Remove(givenHT);
		}
	}
	
}
