/*
 * Draws the main menu with Unity's immediate-mode GUI, and it switches to a nested credits screen.
 * Start runs once and sizes everything from the screen: it measures the text, then caches the
 * title rectangle and the three button positions and widths. OnGUI acts on state. Value 0 draws
 * the title and the Play, Credits and Exit buttons. Value 2 hands drawing to a CreditsManager
 * until that manager reports that Back was pressed. The menu and the credits both rewrite the font
 * sizes on the one shared guiSkin, so each side sets the label size it needs before it measures or
 * draws.
 */
using UnityEngine;

public class MenuGUI : MonoBehaviour 
{
	/// <summary>
	/// Shared by reference with CreditsManager, which rescales guiSkin.label.fontSize while the
	/// credits are open.
	/// </summary>
	public GUISkin guiSkin;
	
	string title = "Random Greed";
	string button1String = "Play";
	string button2String = "Credits";
	string button3String = "Exit";
	
	float titleSize;
	float titleX;
	float titleY;
	float titleWidth;
	float titleHeight;
	/// <summary>
	/// The menu's label font size as set in Start. OnGUI restores the skin to this value after the
	/// credits have changed it.
	/// </summary>
	float originalFontSize;
    
	int buttonCount = 3;
	float buttonSize;
	Vector2 [] buttonPositions;
	float firstButtonWidth;
	float secondButtonWidth;
	float thirdButtonWidth;
	
	CreditsManager theCreditsManager;
	
	/// <summary>
	/// Holds 0 for the menu and 2 for the credits. It starts at 0, the default for an int field.
	/// </summary>
	int state;
	
	void Start()
	{		
		// Specify Fonts
		titleSize = Screen.width * 0.1f;
		// The title font is 10% of screen width, so a 1000-pixel-wide screen gives a 100-point
		// label font.
		guiSkin.label.fontSize = Mathf.RoundToInt(titleSize);			//Sets LabelFont;
		originalFontSize = guiSkin.label.fontSize;
		
		// Title Sizes
		GUIContent titleContent = new GUIContent(title);
		// The text is measured after the font size is set so the centring matches what is drawn.
		Vector2 titleContentSize = guiSkin.label.CalcSize(titleContent);
		// Centres the measured title text horizontally. The title rectangle itself spans the full
		// screen width.
		titleX = (Screen.width - titleContentSize.x) / 2;
		// With titleSize 100 the title's top sits at 62.5, and its box is 110 tall.
		titleY = (titleSize / 2) * 1.25f;
		titleWidth = Screen.width;
		titleHeight = titleSize * 1.1f;
		
		// Buttons
		float wholeButtonSpace = Screen.height - (titleY + titleContentSize.y / 2);
		// Three quarters of the height below the title's vertical midpoint goes to the buttons,
		// and one quarter is the gap. For example, with a 600-pixel screen, titleY 62.5 and a
		// 120-pixel-tall title, the whole space is 477.5. The buttons get 358.1 and the gap gets
		// 119.4.
		float buttonsTotalSpace = wholeButtonSpace * 0.75f;
		float betweenButtonSpace = wholeButtonSpace - buttonsTotalSpace;
		
		// Each button's height is an equal share of the button space, 119.4 in the example above.
		// The button font is then half of that, rounded to 60.
		buttonSize = buttonsTotalSpace / buttonCount;
		guiSkin.button.fontSize = Mathf.RoundToInt(buttonSize * 0.5f);			//Sets ButtonFont
		
		float buttonX = Screen.width * 0.05f;
		float buttonY_0 = titleY + titleContentSize.y / 2;	
		// An offset applied once, before the first button. In the example it is (358.1 - 119.4) /
		// 3, about 79.6.
		float betweenButtonY = (buttonsTotalSpace - betweenButtonSpace) / buttonCount;
		
		buttonPositions = new Vector2[buttonCount];
		for (int i = 0; i < buttonCount; i++)
		{
			// Buttons step down by exactly buttonSize, so they touch with no gap between them. In
			// the example they start at y = 122.5 + 79.6 = 202.1, then 321.5, then 440.8.
			float buttonY = buttonY_0 + betweenButtonY + (buttonSize * i);
			buttonPositions[i] = new Vector2(buttonX, buttonY);
		}
		
		// The widths are measured after the button font size has been set above, so each button is
		// exactly as wide as its text at that size.
		GUIContent firstButtonContent = new GUIContent(button1String);
		Vector2 firstButtonContentSize = guiSkin.button.CalcSize(firstButtonContent);
		firstButtonWidth = firstButtonContentSize.x;
		
		GUIContent secondButtonContent = new GUIContent(button2String);
		Vector2 secondButtonContentSize = guiSkin.button.CalcSize(secondButtonContent);
		secondButtonWidth = secondButtonContentSize.x;
		
		GUIContent thirdButtonContent = new GUIContent(button3String);
		Vector2 thirdButtonContentSize = guiSkin.button.CalcSize(thirdButtonContent);
		thirdButtonWidth = thirdButtonContentSize.x;
	}
	
	void OnGUI()
	{
		// Both state blocks are tested in the same OnGUI pass. When Credits is pressed, the
		// credits screen therefore draws straight away in that pass.
		if (state == 0)
		{
			//TITLE
			GUI.Label (
                new Rect(titleX, titleY, titleWidth, titleHeight),			//position and size
                title,															//string
                guiSkin.label													//guiSkin-specific seleciton
            );
			// The title has just been drawn, so this restore takes effect for later passes. After
			// the credits screen has left the label at 0.35 of its size, the title returns to full
			// size.
			guiSkin.label.fontSize = Mathf.RoundToInt(originalFontSize);		
			
			//BUTTON1: Launch Game Scene; Exit Main Scene
		    if (GUI.Button(new Rect(buttonPositions[0].x, buttonPositions[0].y, firstButtonWidth, buttonSize), new GUIContent(button1String), guiSkin.button))
		    {
				// The string overload of LoadLevel loads a scene by its name, here "0", and not by
				// its build index.
				Application.LoadLevel("0");
		    }
			
			//BUTTON2: Launch Credits
			if (GUI.Button(new Rect(buttonPositions[1].x, buttonPositions[1].y, secondButtonWidth, buttonSize), new GUIContent(button2String), guiSkin.button))
		    {
				// A new manager is built each time Credits is pressed, so its back flag starts
				// false. Its layout is also recomputed from the label font size current at that
				// moment.
				theCreditsManager = new CreditsManager(guiSkin);
				state = 2;
		    }
			
			//BUTTON3: Exit Application
			if (GUI.Button(new Rect(buttonPositions[2].x, buttonPositions[2].y, thirdButtonWidth, buttonSize), new GUIContent(button3String), guiSkin.button))
		    {
		       Application.Quit();
		    }
		}
		
		//STATE 2: CREDITS GUI
		if (state == 2)
		{
			theCreditsManager.ClassMain();
			// Once getBack turns true, the next OnGUI pass shows the menu again. The old manager
			// is replaced the next time Credits is pressed.
			if (theCreditsManager.getBack() == true)
			{
				state = 0;
			}
		}
	}

	void Update () 
	{
	
	}
	
	/// <summary>
	/// Lays out the centred credits list once in its constructor and redraws it on every ClassMain
	/// call. The label font sizes it measures with are set again in ClassMain, because the skin is
	/// shared.
	/// </summary>
	class CreditsManager
	{
		/// <summary>
		/// The label size found on the skin at construction. Both credit font sizes are fractions
		/// of it: the header is half, the entries are 0.35. A 100-point menu title gives 50 and 35.
		/// </summary>
		private float altOriginalFontSize;
		string credits = "Credits";
		string gameString = "Game:";
		string nameString = "Jordan Sample";
		string fontString = "Fonts:";
		string rayString = "Casey Letterer";
		string shyString = "Example Type Studio";
		string nealString = "Taylor Fontmaker";
		string musicString = "Music:";
		string alexString = "Morgan Composer";
		string buttonString = "Back";
		
		float creditsX;
		float creditsY;
		float creditsWidth;
		float creditsHeight;
		Rect creditsRect;
		

		Vector2 gamePosV2;
		Vector2 gameSizeV2;
		Rect gameRect;
		
		Vector2 namePosV2;
		Vector2 nameSizeV2;
		Rect nameRect;

		Vector2 fontPosV2;
		Vector2 fontSizeV2;
		Rect fontRect;
		
		Vector2 rayPosV2;
		Vector2 raySizeV2;
		Rect rayRect;

		Vector2 shyPosV2;
		Vector2 shySizeV2;
		Rect shyRect;

		Vector2 nealPosV2;
		Vector2 nealSizeV2;
		Rect nealRect;

		Vector2 musicPosV2;
		Vector2 musicSizeV2;
		Rect musicRect;
		
		Vector2 alexPosV2;
		Vector2 alexSizeV2;
		Rect alexRect;
		
		Vector2 buttonPosV2;
		Vector2 buttonSizeV2;
		Rect buttonRect;
		
		GUISkin guiSkin;
		
		/// <summary>
		/// Set true by the Back button and never set false again. MenuGUI discards the manager
		/// instead of resetting it.
		/// </summary>
		bool back = false;
		
		public CreditsManager (GUISkin givenGuiSkin)
		{
			guiSkin = givenGuiSkin;
			
			//Determine Font Size
			altOriginalFontSize = guiSkin.label.fontSize;			//Store Font Size for Later Assignment
			// The font must already be at the size ClassMain will draw with before CalcSize runs,
			// or the centring would not match the drawn text.
			guiSkin.label.fontSize = Mathf.RoundToInt(altOriginalFontSize * 0.5f);//Sets LabelFont;
			
			//Title
			GUIContent creditsContent = new GUIContent(credits);
			Vector2 creditsContentSize = guiSkin.label.CalcSize(creditsContent);
			// The header's height comes from screen width, as the menu title's does, and not from
			// the halved font. Its top is half of its measured text height.
			float titleSize = Screen.width * 0.1f;
			creditsX = (Screen.width / 2.0f) - (creditsContentSize.x / 2.0f);
			creditsY = creditsContentSize.y / 2;
			creditsWidth = Screen.width;
			creditsHeight = titleSize * 1.1f;
			creditsRect = new Rect(creditsX, creditsY, creditsWidth, creditsHeight);
			
			//Game 
			guiSkin.label.fontSize = Mathf.RoundToInt(altOriginalFontSize * 0.35f);
			
			GUIContent gameContent = new GUIContent(gameString);
			Vector2 gameContentSize = guiSkin.label.CalcSize(gameContent);
			gameSizeV2 = new Vector2(gameContentSize.x * 1.05f, gameContentSize.y * 1.05f);		

			// This is the header's top minus half its height. A third of it is added below the
			// header before "Game:". For example, with creditsY 30 and creditsHeight 110 this is
			// -25, so the step is -8.3.
			float whitespace = creditsY - (creditsHeight / 2);
			// Each entry is centred on its unpadded text width. Its rectangle is 5% larger than
			// the measured text in both directions.
			gamePosV2 = new Vector2((Screen.width / 2.0f) - (gameContentSize.x / 2.0f), creditsY + (creditsHeight / 2.0f) + (whitespace / 3.0f) + (gameSizeV2.y / 2));
			
			gameRect = new Rect(gamePosV2.x, gamePosV2.y, gameSizeV2.x, gameSizeV2.y);

			//Name
			GUIContent nameContent = new GUIContent(nameString);
			Vector2 nameContentSize = guiSkin.label.CalcSize(nameContent);
			nameSizeV2 = new Vector2(nameContentSize.x * 1.05f, nameContentSize.y * 1.05f);		

			// Entries chain downward. Each y is the previous y plus half the previous height plus
			// half its own height.
			namePosV2 = new Vector2((Screen.width / 2.0f) - (nameContentSize.x / 2.0f), gamePosV2.y + (gameSizeV2.y / 2) + (nameSizeV2.y / 2));
			nameRect = new Rect(namePosV2.x, namePosV2.y, nameSizeV2.x, nameSizeV2.y );

			//Font
			GUIContent fontContent = new GUIContent(fontString);
			Vector2 fontContentSize = guiSkin.label.CalcSize(fontContent);
			fontSizeV2 = new Vector2(fontContentSize.x * 1.05f, fontContentSize.y * 1.05f);		
			
			// Section headers add their full height instead of half. This leaves an extra
			// half-line gap before the "Fonts:" section, and the same at the music section below.
			fontPosV2 = new Vector2((Screen.width / 2.0f) - (fontContentSize.x / 2.0f), namePosV2.y + (nameSizeV2.y / 2) + (fontSizeV2.y));
			fontRect = new Rect(fontPosV2.x, fontPosV2.y, fontSizeV2.x, fontSizeV2.y);
			
			//Ray
			GUIContent rayContent = new GUIContent(rayString);
			Vector2 rayContentSize = guiSkin.label.CalcSize(rayContent);
			raySizeV2 = new Vector2(rayContentSize.x * 1.05f, rayContentSize.y * 1.05f);		
			
			rayPosV2 = new Vector2((Screen.width / 2.0f) - (rayContentSize.x / 2.0f), fontPosV2.y + (fontSizeV2.y / 2) + (raySizeV2.y / 2));
			rayRect = new Rect(rayPosV2.x, rayPosV2.y, raySizeV2.x, raySizeV2.y);
			
			//Shy
			GUIContent shyContent = new GUIContent(shyString);
			Vector2 shyContentSize = guiSkin.label.CalcSize(shyContent);
			shySizeV2 = new Vector2(shyContentSize.x * 1.05f, shyContentSize.y * 1.05f);		
			
			shyPosV2 = new Vector2((Screen.width / 2.0f) - (shyContentSize.x / 2.0f), rayPosV2.y + (raySizeV2.y / 2) + (shySizeV2.y / 2));
			shyRect = new Rect(shyPosV2.x, shyPosV2.y, shySizeV2.x, shySizeV2.y);

			//Neal
			GUIContent nealContent = new GUIContent(nealString);
			Vector2 nealContentSize = guiSkin.label.CalcSize(nealContent);
			nealSizeV2 = new Vector2(nealContentSize.x * 1.05f, nealContentSize.y * 1.05f);		
			
			nealPosV2 = new Vector2((Screen.width / 2.0f) - (nealContentSize.x / 2.0f), shyPosV2.y + (shySizeV2.y / 2) + (nealSizeV2.y / 2));
			nealRect = new Rect(nealPosV2.x, nealPosV2.y, nealSizeV2.x, nealSizeV2.y);

			//Music
			GUIContent musicContent = new GUIContent(musicString);
			Vector2 musicContentSize = guiSkin.label.CalcSize(musicContent);
			musicSizeV2 = new Vector2(musicContentSize.x * 1.05f, musicContentSize.y * 1.05f);		
			
			musicPosV2 = new Vector2((Screen.width / 2.0f) - (musicContentSize.x / 2.0f), nealPosV2.y + (nealSizeV2.y / 2) + (musicSizeV2.y));
			musicRect = new Rect(musicPosV2.x, musicPosV2.y, musicSizeV2.x, musicSizeV2.y);

			
			//Alex
			GUIContent alexContent = new GUIContent(alexString);
			Vector2 alexContentSize = guiSkin.label.CalcSize(alexContent);
			alexSizeV2 = new Vector2(alexContentSize.x * 1.05f, alexContentSize.y * 1.05f);		
			
			alexPosV2 = new Vector2((Screen.width / 2.0f) - (alexContentSize.x / 2.0f), musicPosV2.y + (musicSizeV2.y / 2) + (alexSizeV2.y / 2));
			alexRect = new Rect(alexPosV2.x, alexPosV2.y, alexSizeV2.x, alexSizeV2.y);

			
			
			//Button 
			GUIContent buttonContent = new GUIContent(buttonString);
			Vector2 buttonContentSize = guiSkin.button.CalcSize(buttonContent);
			buttonSizeV2 = new Vector2(buttonContentSize.x * 1.05f, buttonContentSize.y * 1.05f);

			// The button is centred on its padded width, so the whole button box is centred. Its
			// size uses the skin's button font, which the menu set in Start.
			buttonPosV2 = new Vector2((Screen.width / 2.0f) - (buttonSizeV2.x / 2.0f), alexPosV2.y + (alexSizeV2.y / 2) + (buttonSizeV2.y / 2));
			buttonRect = new Rect(buttonPosV2.x, buttonPosV2.y, buttonSizeV2.x, buttonSizeV2.y);
		}
		
		/// <summary>
		/// Called once per OnGUI pass while the credits are shown. Each call draws every label and
		/// the Back button.
		/// </summary>
		public void ClassMain()
		{
			// The header and entry sizes are reapplied on every call, in the same order the
			// constructor measured them. The skin is left at the 0.35 entry size when the call
			// returns.
			guiSkin.label.fontSize = Mathf.RoundToInt(altOriginalFontSize * 0.5f);			//Sets LabelFont;
			GUI.Label
			(												//creditsY - positions in upper left corner
				creditsRect,																//position and size
				credits,																	//string
				guiSkin.label															//guiSkin-specific seleciton
			);
			guiSkin.label.fontSize = Mathf.RoundToInt(altOriginalFontSize * 0.35f);
			
			GUI.Label
			(
				gameRect,																	//position and size
				gameString,																	//string
				guiSkin.label															//guiSkin-specific seleciton
			);
			
			GUI.Label
			(
				nameRect,																	//position and size
				nameString,																	//string
				guiSkin.label															//guiSkin-specific seleciton
			);
			
			GUI.Label
			(
				fontRect,																	//position and size
				fontString,																	//string
				guiSkin.label															//guiSkin-specific seleciton
			);
			
			GUI.Label
			(
				rayRect,																	//position and size
				rayString,																	//string
				guiSkin.label															//guiSkin-specific seleciton
			);
			
			GUI.Label
			(
				shyRect,																	//position and size
				shyString,																	//string
				guiSkin.label															//guiSkin-specific seleciton
			);
			
			GUI.Label
			(
				nealRect,																	//position and size
				nealString,																//string
				guiSkin.label															//guiSkin-specific seleciton
			);
			
			GUI.Label
			(
				musicRect,																	//position and size
				musicString,																	//string
				guiSkin.label															//guiSkin-specific seleciton
			);
			
			GUI.Label
			(
				alexRect,																	//position and size
				alexString,																	//string
				guiSkin.label															//guiSkin-specific seleciton
			);
			
		    if (GUI.Button(buttonRect, new GUIContent(buttonString), guiSkin.button))
		    {
				// Stays true on later passes, so the caller only needs to poll getBack after
				// ClassMain.
				back = true;
		    }
		}
		
		public Rect getCreditsRect()
		{
			return creditsRect;
		}
		public bool getBack()
		{
			return back;
		}
	}
}
