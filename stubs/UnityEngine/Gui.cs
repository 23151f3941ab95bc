// Stand-in for the Unity engine, which these machines lack: the immediate mode GUI. Nothing is drawn;
// each label, box and button is recorded for the driver, and a left click lands on the first button
// under the pointer. GUI rects have their origin at the top left of the screen.
namespace UnityEngine
{
	public static class GUI
	{
		public static GUISkin skin;

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Engine.drawn.Add(new Engine.Drawn("label", text, position));
		}

		public static void Box(Rect position, Texture image, GUIStyle style)
		{
			Engine.drawn.Add(new Engine.Drawn("box", image == null ? "" : image.name, position));
		}

		/// <summary>
		/// True in the frame in which a left click lands inside position.
		/// </summary>
		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			Engine.drawn.Add(new Engine.Drawn("button", content.text, position));
			Vector3 pointer = new Vector3(Engine.mousePosition.x, Screen.height - Engine.mousePosition.y, 0f);
			if (Engine.leftButton && !Engine.clickTaken && position.Contains(pointer))
			{
				Engine.clickTaken = true;
				return true;
			}
			return false;
		}
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle window = new GUIStyle();
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();

		/// <summary>
		/// A one-line text is 0.6 x fontSize a character wide and 1.2 x fontSize high.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			int characters = content.text == null ? 0 : content.text.Length;
			return new Vector2(0.6f * fontSize * characters, 1.2f * fontSize);
		}
	}

	public class GUIContent
	{
		public string text;
		public Texture image;

		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
	}
}
