/*
 * Plays the game start to finish through the Play helper, one test per job. Play.Start loads a
 * scene by name, and Play.Do runs scripted input steps such as "wait", "click", "rclick", "mouse",
 * "key" and "scroll". Play.Until waits in game time for a condition, up to a limit. Each test then
 * checks scene objects, found by name, tag or component, and the GUI items collected in
 * Engine.drawn. The scene "Menu" is the title screen; clicking Play there loads the level "0",
 * where every other test starts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each job of ../shared/jobs.md, played through the start as a player plays it.
/// </summary>
public class JobTests
{
	[Fact]
	public void J1_MenuDrawsTitleAndButtonsAndPlayLoadsTheLevel()
	{
		Play.Start("Menu");
		Play.Do("wait 0.1");
		Assert.True(Play.Shows("label", "Random Greed"));
		Assert.True(Play.Shows("button", "Play") && Play.Shows("button", "Credits") && Play.Shows("button", "Exit"));

		// Clicks 10 pixels in from the drawn button's corner so that the click falls inside its
		// rect.
		Engine.Drawn play = Engine.drawn.Find(d => d.text == "Play");
		Play.Do("click " + (play.rect.x + 10) + " " + (play.rect.y + 10), "wait 0.1");

		Assert.Equal("0", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("Arbiter"));
	}

	[Fact]
	public void J2_CreditsShowTheLinesAndBackReturnsToTheMenu()
	{
		Play.Start("Menu");
		Play.Do("wait 0.1");
		Engine.Drawn credits = Engine.drawn.Find(d => d.text == "Credits");
		Play.Do("click " + (credits.rect.x + 10) + " " + (credits.rect.y + 10), "wait 0.1");

		// The credits page replaces the menu, so the Play button must no longer be drawn.
		Assert.True(Play.Shows("label", "Credits") && Play.Shows("label", "Jordan Sample") && Play.Shows("label", "Morgan Composer"));
		Assert.False(Play.Shows("button", "Play"));

		Engine.Drawn back = Engine.drawn.Find(d => d.text == "Back");
		Play.Do("click " + (back.rect.x + 5) + " " + (back.rect.y + 5), "wait 0.1");

		Assert.True(Play.Shows("label", "Random Greed") && Play.Shows("button", "Play"));
		Assert.False(Play.Shows("button", "Back"));
	}

	[Fact]
	public void J3_MenuCameraCirclesItsCentreAndBacksAwayUntilMaxPullBack()
	{
		Play.Start("Menu");
		RealStartCamera startCamera = Play.Find<RealStartCamera>("Main Camera");
		Transform center = GameObject.Find("Center").transform;
		Play.Do("wait 1");
		Vector3 earlier = startCamera.transform.position;
		float earlierDistance = Vector3.Distance(earlier, center.position);
		Play.Do("wait 1");

		// A growing distance to the centre between two samples a second apart shows that the
		// camera backs away.
		Assert.True(Vector3.Distance(startCamera.transform.position, center.position) > earlierDistance);
		Assert.True(Vector3.Distance(startCamera.transform.position, earlier) > 10f);
		Vector3 toCenter = (center.position - startCamera.transform.position).normalized;
		// A dot product above 0.999 keeps the camera's forward within about 2.6 degrees of the
		// direction to the centre.
		Assert.True(Vector3.Dot(startCamera.transform.TransformDirection(Vector3.forward), toCenter) > 0.999f);

		// Waits up to 200 seconds for the pull-back to reach its maximum; after that, five more
		// seconds must leave the distance unchanged to zero decimal places.
		Assert.True(Play.Until(() => startCamera.pulledBackAmount >= startCamera.maxPullBack, 200f));
		float pulledBack = Vector3.Distance(startCamera.transform.position, center.position);
		Play.Do("wait 5");
		Assert.Equal(pulledBack, Vector3.Distance(startCamera.transform.position, center.position), 0);
	}

	[Fact]
	public void J4_IntroCirclesWithoutInputWhileTheGridAppearsThenShowsTheLegalSquares()
	{
		Play.Start("0");
		CameraControls cc = Play.Controls;
		Play.Do("wait 1");
		Quaternion turned = cc.transform.rotation;
		// Keys and clicks during the intro are ignored: the state stays 0, the camera keeps
		// turning, x stays 0 and no player node appears.
		Play.Do("key D 1", "click 900 100");

		Assert.Equal(0, cc.theStateManager.activeState);
		Assert.NotEqual(turned.y, cc.transform.rotation.y);
		Assert.Equal(0f, cc.transform.position.x);
		Assert.Null(GameObject.Find("Player Node(Clone)"));
		Assert.InRange(Play.Find<ParticleSystem>("Terrain").particleCount, 90, 100);

		Play.SkipIntro();
		Play.Do("wait 2");
		// The first points have faded; the 64 squares of the band show.
		Assert.Equal(64, Play.Find<ParticleSystem>("Terrain").particleCount);
	}

	[Fact]
	public void J5_TwoMirroredBranchesGrowFromTheCentreAndEndInNodesThatSplit()
	{
		Play.Start("0");
		NetworkCreator network = Play.Find<NetworkCreator>("Network");
		// The centre first turns to the branches' angle, then they grow.
		Play.Do("wait 0.02");
		Assert.Empty(Play.Tagged("Branch"));
		Assert.True(Play.Until(() => Play.Tagged("Branch").Count > 0, 1f, Play.Frame));
		float grownAt = Time.time;
		List<GameObject> roots = Play.Tagged("Branch");
		Assert.Equal(2, roots.Count);
		Branch branch = roots[0].GetComponent<Branch>();
		Assert.Equal(network.transform.eulerAngles.y, roots[0].transform.eulerAngles.y, 1);
		// Euler angles come back within 0 to 360, so mirrored branches at 30 and 210 degrees give
		// exactly 180 either way round.
		Assert.Equal(180f, Mathf.Abs(roots[0].transform.eulerAngles.y - roots[1].transform.eulerAngles.y), 1);
		Assert.Null(branch.childNode);

		Play.SkipIntro();
		// Key 4 sets the speed to 8x (see J12), so the branch finishes growing sooner in real
		// steps.
		Play.Do("key 4");
		Assert.True(Play.Until(() => branch.childNode != null, 60f));
		Node node = branch.childNode.GetComponent<Node>();
		// The node appears once flow has covered the branch's length, within one extra second; a
		// length of 500 at a flow speed of 100 would give 5 to 6 seconds.
		Assert.InRange(Time.time - grownAt, branch.length / branch.flowSpeed, branch.length / branch.flowSpeed + 1f);
		// The node sits at the branch's far end, local point (0, 0, length).
		Assert.Equal(0f, Vector3.Distance(branch.transform.TransformPoint(new Vector3(0f, 0f, branch.length)), node.transform.position), 1);
		Assert.False(node.capped);
		Assert.InRange(node.childBranches.Length, 2, 3);
		// A node's size is split among its child branches, so their sizes add back up to it.
		Assert.Equal(node.size, node.childBranches.Sum(b => b.GetComponent<Branch>().size), 3);
		Assert.All(node.childBranches.Select(go => go.GetComponent<Branch>()), b =>
			Assert.Equal(0f, Vector3.Distance(b.transform.TransformPoint(new Vector3(0f, 0f, b.length)), b.branchEnd), 1));

		// Lengths and angles are drawn from bins that each come up as often as another.
		float[] draws = Enumerable.Range(0, 1000).Select(i => network.BinRandom(0f, 10f, 10)).ToArray();
		Assert.InRange(draws.Count(d => d == 1f), 60, 140);
		Assert.InRange(draws.Count(d => d == 10f), 60, 140);
	}

	[Fact]
	public void J6_ALeftClickOnALegalSquarePlacesTheFirstNodeWithCash1000AndSelectsIt()
	{
		Play.Start("0");
		CameraControls cc = Play.Controls;
		// A point outside the legal band gives no node; the state manager is still in state 1
		// afterwards.
		Assert.Null(Play.PlaceFirstNode(new Vector3(1000f, 0f, 5000f)));
		Play.Do("wait 0.1");
		Assert.Equal(1, cc.theStateManager.activeState);

		GameObject node = Play.PlaceFirstNode(new Vector3(5000f, 0f, -6000f));
		Play.Do("key 4", "wait 0.1");

		Assert.NotNull(node);
		Assert.Equal(5000f, node.transform.position.x, 0);
		// The first node holds the player's starting cash of 1000 as its size.
		Assert.Equal(1000f, node.GetComponent<PlayerNode>().size);
		Assert.Same(node, cc.selectedObject);
		// Placing the first node swaps the intro terrain for the simple terrain.
		Assert.Null(GameObject.Find("Terrain"));
		Assert.NotNull(GameObject.Find("Simple Terrain(Clone)"));
		// Every square of the simple grid shows, however many come in one frame.
		Play.Do("wait 2");
		Assert.Equal(100, Play.Find<ParticleSystem>("Simple Terrain(Clone)").particleCount);
	}

	[Fact]
	public void J7_ASelectedNodeShowsTheLineAndLengthAndAClickInReachBuildsABranchToANewNode()
	{
		Play.Start("0");
		CameraControls cc = Play.Controls;
		// An orange of (1, 0.5, 0, 1) shows as ff8000ff: 0.5 times 255 is 127.5, which rounds to
		// 128, or hex 80.
		cc.linePriceColor = new Color(1f, 0.5f, 0f, 1f);
		GameObject parent = Play.PlaceFirstNode(new Vector3(5000f, 0f, 5000f));
		Play.Do("mouse " + Play.At(new Vector3(5600f, 0f, 5000f)), "wait 2");

		LineRenderer line = cc.GetComponent<LineRenderer>();
		Assert.True(line.enabled);
		Assert.Equal(5600f, line.GetPosition(1).x, 0);
		// The length shown is 600 because the pointer is at x = 5600 and the node at x = 5000.
		Assert.True(Play.TextShowing("<color=#ff8000ff>600</color>"));

		Play.Do("click " + Play.At(new Vector3(5600f, 0f, 5000f)), "wait 1");
		PlayerBranch branch = GameObject.Find("Player Branch(Clone)").GetComponent<PlayerBranch>();
		// Starting a build clears the selection, and the branch's cost is taken from the parent
		// node.
		Assert.Null(cc.selectedObject);
		Assert.True(branch.amountBuilt > 0f && !branch.buildingCompleted);
		Assert.True(parent.GetComponent<PlayerNode>().size < 1000f);

		Assert.True(Play.Until(() => branch.buildingCompleted, 10f));
		Assert.Equal(2, Play.Tagged("Player Node").Count);
		Assert.Equal(5600f, branch.childNode.transform.position.x, 0);

		Play.Do("click " + Play.At(parent.transform.position));
		Assert.Same(parent, cc.selectedObject);
		// A click on another node selects it and builds nothing from it.
		Play.Do("wait 0.5", "click " + Play.At(branch.childNode.transform.position));
		Assert.Same(branch.childNode, cc.selectedObject);
		Assert.Single(Play.Tagged("Player Branch"));
		Play.Do("rclick");
		Assert.Null(cc.selectedObject);
	}

	[Fact]
	public void J8_ABranchThatMeetsANetworkNodeConnectsAndItsFlowBecomesIncome()
	{
		// Cash enough to reach the node, but with a sphere too small to catch the pointer's ray to it.
		Play.StartSmallNetwork(1200f);
		PlayerNode parent = Play.PlaceFirstNode(new Vector3(2550f, 0f, -2550f)).GetComponent<PlayerNode>();
		Play.Do("key 4");
		// Takes the capped network node that lies first in CappedNodes for the parent's position.
		Node node = Play.CappedNodes(parent.transform.position)[0];
		Play.Do("wait 0.2", "click " + Play.At(node.transform.position));

		PlayerBranch branch = GameObject.Find("Player Branch(Clone)").GetComponent<PlayerBranch>();
		Assert.True(Play.Until(() => branch.buildingCompleted, 10f, Play.Frame));
		float connectedAt = Time.time;
		Assert.Same(node.gameObject, branch.connectedNode);
		Assert.Null(branch.childNode);
		// The node's rate equals minus the branch size less 5; a branch of size 20 would leave it
		// at -15.
		Assert.Equal(branch.getSize() - 5f, -node.accumulationRate, 3);
		Assert.Contains(node.gameObject, Play.Find<Arbiter>("Arbiter").connectedNodes.ToArray());
		// Income only starts once flow has run the whole branch, so the parent earns nothing yet.
		Assert.Equal(0f, parent.accumulationRate);
		Assert.Equal("", Play.Find<Arbiter>("Arbiter").state);

		Assert.True(Play.Until(() => parent.accumulationRate > 0f, 60f, Play.Frame));
		// The parent's income then equals the branch size and arrives length/flowSpeed seconds
		// after connection, within one extra second.
		Assert.Equal(branch.getSize(), parent.accumulationRate);
		Assert.InRange(Time.time - connectedAt, branch.length / branch.flowSpeed, branch.length / branch.flowSpeed + 1f);

		// Drained by the branch, the node grows again at the rate of the branch that feeds it.
		Play.Do("wait 1");
		Assert.True(node.adjustedAR && node.size > 0f);

		// A second branch drains the node again; the first then carries its whole size, no more.
		Assert.True(Play.Until(() => parent.size > 1000f, 60f));
		Play.Do("click " + Play.At(parent.transform.position), "wait 0.3", "click " + Play.At(node.transform.position));
		PlayerBranch second = Play.Tagged("Player Branch").Select(go => go.GetComponent<PlayerBranch>()).Single(b => b != branch);
		// Both branches now drain the node; once the first carries more than 5, its flow must
		// equal its own size.
		Assert.True(Play.Until(() => second.connectedNode != null && branch.flowSize > 5f, 60f));
		Assert.Equal(branch.getSize(), branch.flowSize);
	}

	[Fact]
	public void J9_ConnectingEveryCappedNodeWinsHidesTheHudAndSlowsTimeToAStop()
	{
		Play.StartSmallNetwork(3200f);
		NetworkCreator network = Play.Find<NetworkCreator>("Network");
		// A narrower node spacing keeps the small network's ends close enough to reach.
		network.minNodeSpace = 100f;
		network.maxNodeSpace = 400f;
		Play.Do("wait 1");
		// The network's two ends lie close to the centre on one line; the player builds in from the
		// corner of the legal band most across that line, then out to each end from a node there.
		Vector3 line = Play.Tagged("Branch")[0].transform.TransformDirection(Vector3.forward);
		// A positive x times z means the line runs along the x = z diagonal, so the corner (2550,
		// 0, -2550) lies across it; a line of (0.7, 0, 0.7) gives 0.49 and picks that corner.
		Vector3 corner = line.x * line.z > 0f ? new Vector3(2550f, 0f, -2550f) : new Vector3(2550f, 0f, 2550f);
		Play.PlaceFirstNode(corner);
		// Builds toward the point 600 units from the origin in the corner's direction, about (424,
		// 0, -424) for that corner.
		Play.Do("wait 1.5", "click " + Play.At(corner.normalized * 600f));
		PlayerBranch inward = GameObject.Find("Player Branch(Clone)").GetComponent<PlayerBranch>();
		// The hub needs more than 750 in cash before it can pay for the two branches out to the
		// ends.
		Assert.True(Play.Until(() => inward.childNode != null && inward.childNode.GetComponent<PlayerNode>().size > 750f, 30f));
		GameObject hub = inward.childNode;
		List<Node> ends = Play.CappedNodes(hub.transform.position);
		// Each end needs its own click on the hub first, because building clears the selection.
		Play.Do("click " + Play.At(hub.transform.position), "wait 0.3", "click " + Play.At(ends[0].transform.position),
			"wait 0.3", "click " + Play.At(hub.transform.position), "wait 0.3", "click " + Play.At(ends[1].transform.position));
		Assert.Equal(3, Play.Tagged("Player Branch").Count);

		Arbiter arbiter = Play.Find<Arbiter>("Arbiter");
		Assert.True(Play.Until(() => arbiter.state == "victory", 60f));
		Play.Do("wait 1");
		Assert.True(Play.Shows("label", "Completed") && Play.Shows("button", "Reload") && Play.Shows("button", "Exit"));
		Assert.Null(GameObject.Find("Helper Text"));
		Assert.Null(GameObject.Find("Timer"));
		Assert.False(Play.Controls.linePriceTextObject.activeInHierarchy);
		// On victory the ground is faded to fully transparent.
		Assert.Equal(0f, GameObject.Find("Ground").renderer.material.color.a);
		float speed = Time.timeScale;
		Play.Do("wait 60");
		// A minute later time must run at under a fifth of its speed at victory.
		Assert.True(Time.timeScale < speed / 5f);
	}

	[Fact]
	public void J10_ANodeAboveTwoThirdsOfTheMaximumRaisesWarningsAndPastItTheGameIsLost()
	{
		Play.Start("0");
		GameObject parent = Play.PlaceFirstNode(new Vector3(5000f, 0f, 5000f));
		Play.Do("key 4", "wait 1.5", "click " + Play.At(new Vector3(5000f, 0f, 5900f)));
		PlayerBranch branch = GameObject.Find("Player Branch(Clone)").GetComponent<PlayerBranch>();
		Assert.True(Play.Until(() => branch.childNode != null, 10f));
		PlayerNode child = branch.childNode.GetComponent<PlayerNode>();
		RainingWarnings warnings = Play.Find<RainingWarnings>("Raining Warnings");

		// Two thirds of the 7500 maximum is taken as 0.66 × 7500 = 4950.
		Assert.True(Play.Until(() => child.size > 7500f * 0.66f, 60f));
		Play.Do("wait 0.5");
		// One node over the threshold makes one warning request and turns on the warning's
		// emission, but the game goes on.
		Assert.Equal(1, warnings.objectsRequestingWarning);
		Assert.True(GameObject.Find("Warning(Clone)").particleSystem.enableEmission);
		Assert.Equal("", Play.Find<Arbiter>("Arbiter").state);

		Assert.True(Play.Until(() => Play.Find<Arbiter>("Arbiter").state == "defeat", 60f));
		Play.Do("wait 0.1");
		// At defeat the node's size stands at exactly the 7500 maximum.
		Assert.Equal(7500f, child.size);
		Assert.True(Play.Shows("button", "Reload") && Play.Shows("button", "Exit"));
		// The reason is wider than the screen at the label's size, so its font is shrunk to fit.
		Assert.InRange(Engine.drawn.Find(d => d.text == "Max Node Size Exceeded").rect.width, 1f, Screen.width);
	}

	[Fact]
	public void J11_EscapePausesAndResumesAtTheFormerSpeed()
	{
		Play.Start("0");
		Play.Do("wait 1", "key Escape", "wait 0.1");
		Assert.Equal("paused", Play.Find<Arbiter>("Arbiter").state);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Play.Shows("button", "Resume") && Play.Shows("button", "Reload") && Play.Shows("button", "Exit"));
		float pausedAt = Time.time;
		Play.Do("wait 1");
		// Game time stands still while paused, since the time scale is 0.
		Assert.Equal(pausedAt, Time.time);

		Play.Do("key Escape", "wait 0.1");
		Assert.Equal("", Play.Find<Arbiter>("Arbiter").state);
		// Resuming restores 4.9, the speed the level starts at (see J12).
		Assert.Equal(4.9f, Time.timeScale);
		Assert.False(Play.Shows("button", "Resume"));
	}

	[Fact]
	public void J12_TheWheelAndKeys1To4SetTheSpeedThatTheTimerShows()
	{
		Play.Start("0");
		Play.Do("wait 1");
		Assert.True(Play.Shows("label", "Speed: 4.9x"));
		Play.SkipIntro();

		// Scroll steps of 1, -0.5 and -10 from 4.9 are expected to give 5, 4.5 and then 0.2, the
		// lowest speed checked here.
		Play.Do("scroll 1");
		Assert.Equal(5f, Time.timeScale);
		Play.Do("scroll -0.5");
		Assert.Equal(4.5f, Time.timeScale);
		Play.Do("scroll -10");
		Assert.Equal(0.2f, Time.timeScale);
		// A speed key takes effect a real second after the last one.
		Play.Do("key 4");
		Assert.Equal(8f, Time.timeScale);
		Play.Do("wait 1", "key 3");
		Assert.Equal(4f, Time.timeScale);
		Play.Do("wait 1", "key 2");
		Assert.Equal(2f, Time.timeScale);
		Play.Do("wait 1", "key 1", "wait 0.1");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Play.Shows("label", "Speed: 1x"));
	}

	[Fact]
	public void J13_KeysMoveTheCameraWhichNeverLeavesTheBounds()
	{
		Play.Start("0");
		CameraControls cc = Play.Controls;
		// A longer intro leaves the circling camera turned, so that its sideways moves run across
		// both x and z.
		cc.introTime = 21.25f;
		Play.SkipIntro();
		Vector3 start = cc.transform.position;

		Play.Do("key D 1");
		// A second of D moves 30 units, and the turned camera spreads that over both x and z.
		Assert.Equal(30f, Vector3.Distance(start, cc.transform.position), 0);
		Assert.True(Mathf.Abs(cc.transform.position.x - start.x) > 10f && Mathf.Abs(cc.transform.position.z - start.z) > 10f);
		Play.Do("key W 1");
		// W is expected to lower the camera by 30 units in a second.
		Assert.Equal(start.y - 30f, cc.transform.position.y, 0);

		// At this rate one second would carry the camera far outside, so it must stop at 15000 in
		// both x and z.
		cc.movementRate = 100000f;
		Play.Do("key Left 1");
		Assert.Equal(15000f, Mathf.Abs(cc.transform.position.x), 0);
		Assert.Equal(15000f, Mathf.Abs(cc.transform.position.z), 0);
		Play.Do("key Down 1");
		Assert.Equal(15000f, Mathf.Abs(cc.transform.position.x), 0);
		Assert.Equal(15000f, Mathf.Abs(cc.transform.position.z), 0);
	}

	[Fact]
	public void J14_ThePointerOverANodeOrBranchShowsItsTextAndMovingOffHidesIt()
	{
		Play.StartSmallNetwork(2000f);
		Branch branchPrefab = Play.Find<NetworkCreator>("Network").branchPrefab.GetComponent<Branch>();
		branchPrefab.textColor = new Color32(255, 128, 0, 255);
		branchPrefab.nodePrefab.GetComponent<Node>().textColor = new Color32(0, 128, 255, 255);
		Play.Controls.playerNodePrefab.GetComponent<PlayerNode>().textColor = new Color32(0, 10, 0, 255);
		Play.Controls.playerBranchPrefab.GetComponent<PlayerBranch>().textColor = new Color32(128, 0, 0, 128);
		GameObject parent = Play.PlaceFirstNode(new Vector3(2550f, 0f, -2550f));
		Vector3 ground = new Vector3(-5000f, 0f, 5000f);
		Play.Do("wait 0.5", "click " + Play.At(parent.transform.position + new Vector3(0f, 0f, -1900f)));

		// Texts of nodes are refreshed once a second, those of branches every frame; each is in
		// its own colour.
		System.Action<Vector3, string[], string> hover = (at, texts, wait) =>
		{
			Play.Do("mouse " + Play.At(at), wait);
			Assert.All(texts, text => Assert.True(Play.TextShowing(text)));
			Play.Do("mouse " + Play.At(ground), wait);
			Assert.False(Play.TextShowing(texts[0]));
		};
		// The branch built 1900 units south is hovered 1500 units out, so the pointer falls on it;
		// its colour (128, 0, 0, 128) prints as #80000080.
		hover(parent.transform.position + new Vector3(0f, 0f, -1500f), new[] { "<color=#80000080>Remaining: " }, "wait 0.2");
		// The player node's colour (0, 10, 0, 255) prints as #000a00ff.
		hover(parent.transform.position, new[] { "<color=#000a00ff>Income: " }, "wait 1.2");
		Node node = Play.CappedNodes(parent.transform.position)[0];
		// The network node shows +5 in its colour (0, 128, 255, 255), printed as #0080ffff.
		hover(node.transform.position, new[] { "\n+5</color>", "<color=#0080ffff>" }, "wait 1.2");

		Branch branch = node.parentBranch.GetComponent<Branch>();
		// Points 100 units along the network branch from its start so that the pointer lies on it.
		Play.Do("mouse " + Play.At(branch.transform.TransformPoint(new Vector3(0f, 0f, 100f))), "wait 0.2");
		Assert.True(branch.displayText && Play.TextShowing("<color=#ff8000ff>+5</color>"));
		Play.Do("mouse " + Play.At(ground), "wait 0.2");
		Assert.False(branch.displayText);
	}

	[Fact]
	public void J15_TheEightTipsTypeInAndOutInTurnAndThePlacementTipWaitsForTheFirstNode()
	{
		Play.Start("0");
		HelperText helper = Play.Find<HelperText>("Helper Text");
		string[] tips = { helper.wasdString, helper.placeString, helper.connectString, helper.timeString,
			helper.expansionString, helper.winString, helper.loseString, helper.limitString };
		List<string> shown = new List<string>();
		// The tip is the label drawn in the right half of the screen with y past the middle, or
		// null when none is drawn.
		System.Func<string> tip = () => Engine.drawn.Find(d => d.kind == "label" && d.rect.x > Screen.width / 2f && d.rect.y > Screen.height / 2f)?.text;

		Play.Do("wait 0.1");
		// A tip that is still being typed in is shorter than its full text.
		Assert.True(tip().Length < helper.wasdString.Length);
		// A pause holds the tips; they go on after it.
		Play.Do("wait 1", "key Escape", "wait 1.1", "key Escape");
		// Samples the tip every 0.1 seconds for 180 seconds.
		for (int i = 0; i < 60 * 30; i++)
		{
			Play.Do("wait 0.1");
			if (tips.Contains(tip()) && !shown.Contains(tip()))
			{
				shown.Add(tip());
			}
		}
		// Only the first two tips may show before a node is placed, and the placement tip stays
		// up.
		Assert.Equal(tips.Take(2), shown);
		Assert.Equal(helper.placeString, tip());
		// The placement tip stays at any speed, below normal too.
		Play.Do("scroll -10", "wait 15");
		Assert.Equal(helper.placeString, tip());
		Play.Do("scroll 10");

		Play.PlaceFirstNode(new Vector3(5000f, 0f, 5000f));
		Assert.True(Play.Until(() => tip() != helper.placeString, 3f));
		// Collects the remaining tips until none is drawn, allowing up to 100 seconds.
		Assert.True(Play.Until(() =>
		{
			if (tips.Contains(tip()) && !shown.Contains(tip()))
			{
				shown.Add(tip());
			}
			return tip() == null;
		}, 100f));
		Assert.Equal(tips, shown);
	}

	[Fact]
	public void J16_ASearchSphereGrowsFromTheFirstNodeBurstsOnNetworkObjectsAndStopsAtFour()
	{
		Play.Start("0");
		// The player waits with the first node until the network has grown past its first branches.
		Play.SkipIntro();
		Play.Do("key 4");
		// Waits at 8x until at least six network branches exist, so that the search sphere has
		// objects to find.
		Assert.True(Play.Until(() => Play.Tagged("Branch").Count >= 6, 60f));
		GameObject node = Play.PlaceFirstNode(new Vector3(5000f, 0f, 5000f));
		Play.Do("wait 0.1");
		Searcher searcher = GameObject.Find("Searcher(Clone)").GetComponent<Searcher>();
		// The search sphere starts at the new node and widens its collider as time passes.
		Assert.Equal(node.transform.position, searcher.transform.position);
		float radius = searcher.GetComponent<SphereCollider>().radius;
		Play.Do("wait 0.2");
		Assert.True(searcher.GetComponent<SphereCollider>().radius > radius);

		Assert.True(Play.Until(() => searcher.foundGOs.Count > 0, 30f));
		Assert.True(searcher.particleSystem.particleCount > 0);
		// Finding stops at exactly four objects, each tagged Branch or Node.
		Assert.True(Play.Until(() => searcher.foundGOs.Count >= 4, 120f));
		Assert.Equal(4, searcher.foundGOs.Count);
		Assert.All(searcher.foundGOs.ToArray(), go => Assert.True(((GameObject)go).CompareTag("Branch") || ((GameObject)go).CompareTag("Node")));
		radius = searcher.GetComponent<SphereCollider>().radius;
		Play.Do("wait 1");
		// After the fourth find, the radius no longer grows.
		Assert.Equal(radius, searcher.GetComponent<SphereCollider>().radius);
	}
}
