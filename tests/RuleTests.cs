/*
 * Checks the game's rules by playing it through the Play helpers: the menus' buttons, the reach of
 * a click, branches stalling on an empty parent, capped network nodes, cuts into the level's
 * network and cash warnings. Each test starts its scene afresh, moves time on with wait and key
 * commands, and then reads the components' fields directly. Open-ended waits go through Play.Until
 * with a time limit, so a rule that never comes true fails its assertion instead of hanging the
 * run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on, played through the start.
/// </summary>
public class RuleTests
{
	/// <summary>
	/// Looks the button up among the things drawn so far, so it must have been drawn at least once,
	/// and clicks five pixels inside its rectangle's corner so the click lands within it.
	/// </summary>
	static void ClickButton(string text)
	{
		Engine.Drawn button = Engine.drawn.Find(d => d.kind == "button" && d.text == text);
		Play.Do("click " + (button.rect.x + 5) + " " + (button.rect.y + 5));
	}

	[Fact]
	public void TheMenusExitEndsTheRun()
	{
		Play.Start("Menu");
		// Lets a tenth of a second pass so the menu draws its buttons before ClickButton searches
		// for them.
		Play.Do("wait 0.1");
		ClickButton("Exit");
		Assert.True(Engine.quitCalled);
	}

	[Fact]
	public void ThePauseMenuResumesAtTheFormerSpeedReloadsTheLevelAndExits()
	{
		Play.Start("0");
		Arbiter arbiter = Play.Find<Arbiter>("Arbiter");
		// The first second lets Escape be read at all, and the wait of just over a second after it
		// lets the menu draw before Resume is clicked.
		Play.Do("wait 1", "key Escape", "wait 1.1");
		ClickButton("Resume");
		Play.Do("wait 0.1");
		Assert.Equal("", arbiter.state);
		// Resuming restores 4.9, the level's speed from before the pause.
		Assert.Equal(4.9f, Time.timeScale);

		// Escape is read only a second after the last change, so a held key does not bounce.
		Play.Do("wait 1", "key Escape 0.5", "wait 0.1");
		Assert.Equal("paused", arbiter.state);
		ClickButton("Reload");
		Play.Do("wait 0.1");
		// The engine's == treats a destroyed object as null, so this shows the reload destroyed
		// the old arbiter, which the reference itself would not show.
		Assert.True(arbiter == null);
		Assert.Equal("", Play.Find<Arbiter>("Arbiter").state);
		Assert.Equal(4.9f, Time.timeScale);

		Play.Do("wait 1", "key Escape", "wait 0.1");
		ClickButton("Exit");
		Assert.True(Engine.quitCalled);
	}

	[Fact]
	public void AClickBeyondTheNodesReachBuildsNothingAndTheLineStopsAtTheReach()
	{
		Play.Start("0");
		GameObject node = Play.PlaceFirstNode(new Vector3(5000f, 0f, 5000f));
		Play.Do("wait 0.5", "click " + Play.At(new Vector3(6500f, 0f, 5000f)), "wait 0.5");

		Assert.Empty(Play.Tagged("Player Branch"));
		// The node stands at x 5000 and the click at 6500, yet the line stops at x 6000, a reach
		// of 1000, while the shown distance is the full 1500.
		Assert.Equal(6000f, Play.Controls.GetComponent<LineRenderer>().GetPosition(1).x, 0);
		Assert.True(Play.TextShowing(">1500</color>"));
	}

	[Fact]
	public void BranchesStallWhileTheirParentHasNoCashWhichNeverGoesBelowZero()
	{
		Play.Start("0");
		PlayerNode parent = Play.PlaceFirstNode(new Vector3(5000f, 0f, 5000f)).GetComponent<PlayerNode>();
		// The second click on the parent selects it again, so the third click starts a second
		// branch from it.
		Play.Do("wait 0.5", "click " + Play.At(new Vector3(5800f, 0f, 5000f)), "wait 0.25",
			"click " + Play.At(parent.transform.position), "wait 0.25", "click " + Play.At(new Vector3(4350f, 0f, 5000f)));
		Assert.Equal(2, Play.Tagged("Player Branch").Count);

		Assert.True(Play.Until(() => parent.size == 0f, 10f));
		// Five more seconds at zero show the cash stays at exactly zero and does not go negative
		// while both branches still want more.
		Play.Do("wait 5");
		Assert.Equal(0f, parent.size);
		float built = 0f;
		foreach (GameObject go in Play.Tagged("Player Branch"))
		{
			PlayerBranch branch = go.GetComponent<PlayerBranch>();
			Assert.False(branch.buildingCompleted);
			built += branch.amountBuilt;
		}
		Assert.True(built <= 1000f);
	}

	[Fact]
	public void ANodeTooSmallToSplitIsCappedGrowsAndRegistersWithTheArbiter()
	{
		Play.StartSmallNetwork(1000f);
		// The node nearest the origin is taken, and its size is noted so the wait below can show
		// growth.
		Node node = Play.CappedNodes(Vector3.zero)[0];
		float size = node.size;
		Play.Do("wait 1");

		Assert.True(node.capped);
		Assert.Null(node.childBranches);
		Assert.Equal(5f, node.accumulationRate);
		Assert.True(node.size > size);
		Assert.NotNull(node.GetComponent<SphereCollider>());
		// Both capped nodes of the small network count with the arbiter.
		Assert.Equal(2, Play.Find<Arbiter>("Arbiter").nodeCount);
	}

	[Fact]
	public void ABranchThatMeetsANetworkBranchCutsItDisconnectsItsNodeAndTakesItsFlow()
	{
		Play.StartSmallNetwork(2500f);
		GameObject parent = Play.PlaceFirstNode(new Vector3(2550f, 0f, -2550f));
		Node node = Play.CappedNodes(parent.transform.position)[0];
		Branch networkBranch = node.parentBranch.GetComponent<Branch>();
		// Reads the branch as running along its local forward axis from its origin, so this is the
		// world point 70% of the way along it.
		Vector3 onBranch = networkBranch.transform.TransformPoint(new Vector3(0f, 0f, networkBranch.length * 0.7f));
		Play.Do("click " + Play.At(onBranch), "key 4");

		PlayerBranch branch = GameObject.Find("Player Branch(Clone)").GetComponent<PlayerBranch>();
		Assert.True(Play.Until(() => branch.buildingCompleted, 10f));
		Assert.Same(networkBranch.gameObject, branch.connectedBranch);
		// The network branch now ends where the player branch hit it, to three decimals, so the
		// cut shortened it to that point.
		Assert.Equal(Vector3.Distance(branch.rHit.point, networkBranch.transform.position), networkBranch.length, 3);
		Assert.Equal(networkBranch.size, branch.flowSize);
		Assert.Equal(0f, node.accumulationRate);
		// Meeting a branch builds no player node at the end.
		Assert.Null(branch.childNode);
	}

	[Fact]
	public void ABranchThatMeetsANetworkBranchBeforeItsNodeAppearsCutsItThere()
	{
		Play.Start("0");
		Play.Controls.playerStartNodeSize = 2000f;
		GameObject parent = Play.PlaceFirstNode(new Vector3(2550f, 0f, -2550f));
		Branch networkBranch = Play.Tagged("Branch").Select(go => go.GetComponent<Branch>())
			.OrderBy(b => Vector3.Distance(b.branchEnd, parent.transform.position)).First();
		Vector3 onBranch = networkBranch.transform.TransformPoint(new Vector3(0f, 0f, networkBranch.length * 0.7f));
		Play.Do("wait 0.5", "click " + Play.At(onBranch), "key 4");

		PlayerBranch branch = GameObject.Find("Player Branch(Clone)").GetComponent<PlayerBranch>();
		Assert.True(Play.Until(() => branch.buildingCompleted, 10f));
		Assert.Null(networkBranch.childNode);
		Assert.Same(networkBranch.gameObject, branch.connectedBranch);
		// The growing network branch was cut where it had got to, to within a tenth, before any
		// node formed on it.
		Assert.Equal(0f, Vector3.Distance(branch.rHit.point, networkBranch.branchEnd), 1);
	}

	[Fact]
	public void ACutNetworkNodeTakesTheFlowFromTheNodesBeyondItAfterTheTravelTime()
	{
		Play.StartSmallNetwork(2000f);
		// The network's first nodes split once more, into capped nodes.
		Play.Find<NetworkCreator>("Network").startNodeValue = 20f;
		GameObject parent = Play.PlaceFirstNode(new Vector3(2550f, 0f, -2550f));
		Play.Do("key 4");
		Assert.True(Play.Until(() => Play.Tagged("Node").Count(go => go.GetComponent<Node>().capped) >= 2, 60f));
		Node end = Play.Tagged("Node").Select(go => go.GetComponent<Node>()).Where(n => n.capped)
			.OrderBy(n => Vector3.Distance(n.transform.position, parent.transform.position)).First();
		Branch feeding = end.parentBranch.GetComponent<Branch>();
		// The cut goes into the branch one step further up, so the flow already on its way down
		// the feeding branch must still arrive.
		Branch cut = feeding.parentNode.GetComponent<Node>().parentBranch.GetComponent<Branch>();
		Play.Do("click " + Play.At(cut.transform.TransformPoint(new Vector3(0f, 0f, cut.length * 0.7f))));

		PlayerBranch branch = GameObject.Find("Player Branch(Clone)").GetComponent<PlayerBranch>();
		// Stepping one frame at a time pins down the moment the build ends, which the timing check
		// below needs.
		Assert.True(Play.Until(() => branch.buildingCompleted, 10f, Play.Frame));
		float cutAt = Time.time;
		Play.Do("wait 0.1");
		Assert.Equal(0f, feeding.size);
		Assert.True(end.accumulationRate > 0f);
		Assert.True(Play.Until(() => end.accumulationRate == 0f, 10f, Play.Frame));
		// With a flow speed of 100, a feeding branch 300 long takes 3 seconds, so the end node
		// must stop between 3 and 4 seconds after the cut.
		Assert.InRange(Time.time - cutAt, feeding.length / feeding.flowSpeed, feeding.length / feeding.flowSpeed + 1f);
	}

	[Fact]
	public void WarningsStopWhenTheNodesCashFallsBackBelowTwoThirds()
	{
		Play.Start("0");
		Play.PlaceFirstNode(new Vector3(5000f, 0f, 5000f));
		Play.Do("key 4", "wait 0.5", "click " + Play.At(new Vector3(5000f, 0f, 5500f)));
		PlayerBranch branch = GameObject.Find("Player Branch(Clone)").GetComponent<PlayerBranch>();
		Assert.True(Play.Until(() => branch.childNode != null, 10f));
		PlayerNode child = branch.childNode.GetComponent<PlayerNode>();
		RainingWarnings warnings = Play.Find<RainingWarnings>("Raining Warnings");
		Assert.True(Play.Until(() => warnings.objectsRequestingWarning == 1, 60f));

		Play.Do("click " + Play.At(child.transform.position), "wait 0.5", "click " + Play.At(new Vector3(5000f, 0f, 9000f)));
		// Builds a long branch from the child to drain its cash until it is under 4950, 0.66 of
		// 7500, below the two-thirds line.
		Assert.True(Play.Until(() => child.size < 7500f * 0.66f, 60f));
		Play.Do("wait 0.1");
		Assert.Equal(0, warnings.objectsRequestingWarning);
		Assert.False(GameObject.Find("Warning(Clone)").particleSystem.enableEmission);
	}
}
