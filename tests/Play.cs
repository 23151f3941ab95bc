using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one shared world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the start's scenes and drives them as a player would, through its typed commands.
/// </summary>
static class Play
{
	public static void Start(string scene)
	{
		Engine.Reset();
		Scenes.Register();
		Engine.LoadScene(scene);
	}

	public static string Do(params string[] commands)
	{
		return string.Concat(commands.Select(Commands.Run));
	}

	public static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	public static List<GameObject> Tagged(string tag)
	{
		return Engine.SceneObjects().FindAll(go => go.tag == tag);
	}

	/// <summary>
	/// The pixel, typed from the top left, where the main camera shows a world point.
	/// </summary>
	public static string At(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		return string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.x, Screen.height - p.y);
	}

	public static bool Shows(string kind, string text)
	{
		return Engine.drawn.Exists(d => d.kind == kind && d.text == text);
	}

	public static bool TextShowing(string part)
	{
		return Engine.ShowingTexts().Exists(t => t.text.Contains(part));
	}

	/// <summary>
	/// Waits a step, a tenth of a second unless given, at a time until the condition holds, for at
	/// most the given real seconds.
	/// </summary>
	public static bool Until(Func<bool> condition, float seconds, float step = 0.1f)
	{
		for (float waited = 0f; !condition(); waited += step)
		{
			if (waited > seconds)
			{
				return false;
			}
			Do("wait " + step.ToString(CultureInfo.InvariantCulture));
		}
		return true;
	}

	public const float Frame = 1f / 60f;

	public static CameraControls Controls { get { return Find<CameraControls>("Main Camera"); } }

	public static void SkipIntro()
	{
		Assert.True(Until(() => Controls.theStateManager != null && Controls.theStateManager.activeState == 1, 10f));
	}

	/// <summary>
	/// Plays the intro to its end and clicks the first node onto a world point.
	/// </summary>
	public static GameObject PlaceFirstNode(Vector3 world)
	{
		SkipIntro();
		Do("click " + At(world));
		return GameObject.Find("Player Node(Clone)");
	}

	/// <summary>
	/// A level whose network ends in two capped nodes at the ends of its first branches, which it
	/// grows ten times as fast as the game's default, and whose first node starts with the given cash.
	/// </summary>
	public static void StartSmallNetwork(float startCash)
	{
		Start("0");
		NetworkCreator network = Find<NetworkCreator>("Network");
		network.startNodeValue = 10f;
		network.branchPrefab.GetComponent<Branch>().flowSpeed = 100f;
		Controls.playerStartNodeSize = startCash;
	}

	/// <summary>
	/// Plays until the network's two capped nodes stand, nearest to a point first.
	/// </summary>
	public static List<Node> CappedNodes(Vector3 nearest)
	{
		Assert.True(Until(() => Tagged("Node").Count == 2, 30f));
		return Tagged("Node").Select(go => go.GetComponent<Node>()).OrderBy(n => Vector3.Distance(n.transform.position, nearest)).ToList();
	}
}
