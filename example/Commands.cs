// The start: does the engine's part for the game, its scenes, its frame loop at 60 frames a second
// and the player's input, read as typed commands, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Commands
{
	const int FramesPerSecond = 60;

	// The keys that the game reads through its input axes, with the value each sets.
	static readonly Dictionary<string, KeyValuePair<string, float>> keyAxes = new Dictionary<string, KeyValuePair<string, float>>
	{
		{ "W", Axis("Vertical", 1f) }, { "Up", Axis("Vertical", 1f) },
		{ "S", Axis("Vertical", -1f) }, { "Down", Axis("Vertical", -1f) },
		{ "D", Axis("Horizontal", 1f) }, { "Right", Axis("Horizontal", 1f) },
		{ "A", Axis("Horizontal", -1f) }, { "Left", Axis("Horizontal", -1f) },
		{ "1", Axis("Time Hotkey 1", 1f) }, { "2", Axis("Time Hotkey 2", 1f) },
		{ "3", Axis("Time Hotkey 3", 1f) }, { "4", Axis("Time Hotkey 4", 1f) },
	};

	public static void Main()
	{
		Scenes.Register();
		Engine.LoadScene("Menu");
		string line;
		while (!Engine.quitCalled && (line = Console.ReadLine()) != null)
		{
			Console.Write(Run(line));
		}
	}

	/// <summary>
	/// Runs one command and returns what the screen shows after it; a blank line or a comment
	/// returns nothing.
	/// </summary>
	public static string Run(string line)
	{
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return "";
		}
		switch (words[0])
		{
			case "wait":
				Frames(Mathf.RoundToInt(Number(words[1]) * FramesPerSecond));
				break;
			case "mouse":
				Point(words);
				break;
			case "click":
				// A person points before clicking; the game reads the last frame's ray.
				Point(words);
				Frames(1);
				Engine.leftButton = true;
				Hold("Left Mouse", 1f, 1);
				Engine.leftButton = false;
				break;
			case "rclick":
				Hold("Right Mouse", 1f, 1);
				break;
			case "key":
				int frames = words.Length > 2 ? Math.Max(1, Mathf.RoundToInt(Number(words[2]) * FramesPerSecond)) : 1;
				if (words[1] == "Escape")
				{
					Engine.keys.Add(KeyCode.Escape);
					Frames(frames);
					Engine.keys.Remove(KeyCode.Escape);
				}
				else if (keyAxes.ContainsKey(words[1]))
				{
					Hold(keyAxes[words[1]].Key, keyAxes[words[1]].Value, frames);
				}
				else
				{
					return "unknown key: " + words[1] + "\n";
				}
				break;
			case "scroll":
				Hold("Mouse ScrollWheel", Number(words[1]), 1);
				break;
			case "look":
				return Show(true);
			default:
				return "unknown command: " + line + "\n";
		}
		return Show(false);
	}

	static KeyValuePair<string, float> Axis(string name, float value) { return new KeyValuePair<string, float>(name, value); }

	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	/// <summary>
	/// Pixels are typed from the top left, as GUI rects are; the engine counts from the bottom left.
	/// </summary>
	static void Point(string[] words)
	{
		Engine.mousePosition = new Vector3(Number(words[1]), Screen.height - Number(words[2]), 0f);
	}

	static void Hold(string axis, float value, int frames)
	{
		Engine.axes[axis] = value;
		Frames(frames);
		Engine.axes.Remove(axis);
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count && !Engine.quitCalled; i++)
		{
			Engine.Step();
		}
	}

	static string Show(bool look)
	{
		StringBuilder screen = new StringBuilder();
		screen.AppendFormat(CultureInfo.InvariantCulture, "scene {0} | frame {1} | time {2:F1} | speed {3:0.##}{4}\n",
			Application.loadedLevelName, Time.frameCount, Time.time, Time.timeScale, Engine.quitCalled ? " | quit" : "");
		foreach (Engine.Drawn d in Engine.drawn)
		{
			screen.AppendFormat("  {0} \"{1}\" {2}\n", d.kind, d.text, d.rect);
		}
		foreach (TextMesh tm in Engine.ShowingTexts())
		{
			screen.AppendFormat("  text \"{0}\" at {1}\n", tm.text.Replace("\n", " / "), Pixel(tm.transform.position));
		}
		if (look)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				ParticleSystem ps = go.particleSystem;
				screen.AppendFormat("  object \"{0}\" tag {1} at {2} pixel {3}{4}\n", go.name, go.tag, go.transform.position,
					Pixel(go.transform.position), ps == null ? "" : " particles " + ps.particleCount);
			}
		}
		return screen.ToString();
	}

	/// <summary>
	/// The pixel from the top left where the main camera shows a point.
	/// </summary>
	public static string Pixel(Vector3 position)
	{
		Camera camera = Camera.main;
		Vector3 p = camera == null ? Vector3.zero : camera.WorldToScreenPoint(position);
		return p.z <= 0f ? "(behind)" : string.Format("({0:F0}, {1:F0})", p.x, Screen.height - p.y);
	}
}
