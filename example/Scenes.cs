// The start's scenes: the engine would load them from its scene files, which are not written, so
// they are built here in code, with the prefabs kept out of the running scene as the engine keeps
// its assets. Fields keep the scripts' defaults; only what has none that works is set.
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// A Color32 left at its struct default is 0,0,0,0, transparent black; this is white at alpha
	/// 255, used for the colors set below.
	/// </summary>
	static readonly Color32 Opaque = new Color32(255, 255, 255, 255);

	/// <summary>
	/// Run before Engine.LoadScene, whose scenes[name] lookup throws KeyNotFoundException for any
	/// name not registered here, including names requested through Application.LoadLevel.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("Menu", Menu);
		Engine.RegisterScene("0", Level);
	}

	static void Menu()
	{
		GameObject center = new GameObject("Center");
		GameObject camera = new GameObject("Main Camera");
		// Camera.main finds only an enabled Camera on an active object with this tag. Without it,
		// Commands.Pixel gets no camera, uses Vector3.zero with z 0, and prints (behind) for every
		// point.
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(-1000f, 500f, 0f);
		camera.AddComponent<Camera>();
		camera.AddComponent<RealStartCamera>().center = center;
		new GameObject("Menu").AddComponent<MenuGUI>().guiSkin = new GUISkin();
	}

	static void Level()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 18000f, 0f);
		camera.transform.eulerAngles = new Vector3(90f, 0f, 0f);
		camera.AddComponent<Camera>();
		CameraControls cc = camera.AddComponent<CameraControls>();
		LevelStartCam startCam = camera.AddComponent<LevelStartCam>();

		new GameObject("Arbiter").AddComponent<Arbiter>().guiSkin = new GUISkin();
		HelperText helperText = new GameObject("Helper Text").AddComponent<HelperText>();
		helperText.cc = cc;
		helperText.guiSkin = new GUISkin();
		Timer timer = new GameObject("Timer").AddComponent<Timer>();
		timer.guiSkin = new GUISkin();
		timer.labelColor = Opaque;
		timer.xPos = 0.5f;
		timer.yPos = 0.1f;
		timer.width = 384f;
		timer.height = 72f;

		GameObject rainingWarnings = new GameObject("Raining Warnings");
		rainingWarnings.AddComponent<ParticleSystem>();
		// Not built by Particles, so it keeps the default emissionRate of 10. At timeScale 1, each
		// Simulate adds 10/60 to emissionDue, so about every sixth frame adds a particle living 5
		// s, near 50 at once.
		rainingWarnings.AddComponent<RainingWarnings>();

		GameObject terrainObject = new GameObject("Terrain");
		// The ground box spans -10000 to 10000 in x and z, so this places the terrain at its
		// corner.
		terrainObject.transform.position = new Vector3(-10000f, 0f, -10000f);
		Particles(terrainObject);
		Terrain terrain = terrainObject.AddComponent<Terrain>();

		GameObject network = new GameObject("Network");
		NetworkCreator networkCreator = network.AddComponent<NetworkCreator>();
		// A live scene object, not a prefab, yet also handed to nodes below as
		// networkCreatorPrefab.
		startCam.center = network;

		GameObject ground = new GameObject("Ground");
		ground.transform.position = new Vector3(0f, -50f, 0f);
		// Centered at y -50 with half height 50, so the top face lies at y 0, where downward rays
		// stop.
		ground.AddComponent<BoxCollider>().extents = new Vector3(10000f, 50f, 10000f);
		ground.AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		ground.AddComponent<DisableIfGameOver>();

		// Kept out of Engine.objects, so it gets no Start or Update and is absent from
		// ShowingTexts, Find and raycasts; only clones made by Instantiate join the scene.
		GameObject text = Prefab("Text", "Untagged");
		text.AddComponent<TextMesh>();
		GameObject warning = Prefab("Warning", "Untagged");
		warning.AddComponent<ParticleSystem>();

		GameObject branchPrefab = Prefab("Branch", "Branch");
		Particles(branchPrefab);
		Branch branch = branchPrefab.AddComponent<Branch>();
		GameObject nodePrefab = Prefab("Node", "Node");
		Particles(nodePrefab);
		Node node = nodePrefab.AddComponent<Node>();
		// These prefabs refer to each other and to themselves, so the fields are set once both
		// exist; component copies keep the references, so clones point at the prefabs.
		branch.nodePrefab = nodePrefab;
		branch.branchPrefab = branchPrefab;
		branch.branchTextPrefab = text;
		branch.textColor = Opaque;
		branch.lineColor = Opaque;
		branch.lineSize = 10f;
		node.branchPrefab = branchPrefab;
		node.networkCreatorPrefab = network;
		node.nodeTextPrefab = text;
		node.individualParticleColor = Opaque;
		node.textColor = Opaque;
		networkCreator.branchPrefab = branchPrefab;

		GameObject playerNodePrefab = Prefab("Player Node", "Player Node");
		Particles(playerNodePrefab);
		PlayerNode playerNode = playerNodePrefab.AddComponent<PlayerNode>();
		GameObject playerBranchPrefab = Prefab("Player Branch", "Player Branch");
		Particles(playerBranchPrefab);
		PlayerBranch playerBranch = playerBranchPrefab.AddComponent<PlayerBranch>();
		playerNode.playerBranchPrefab = playerBranchPrefab;
		playerNode.nodeTextPrefab = text;
		playerNode.warningPrefab = warning;
		playerNode.individualParticleColor = Opaque;
		playerNode.textColor = Opaque;
		playerBranch.playerNodePrefab = playerNodePrefab;
		playerBranch.branchTextPrefab = text;
		playerBranch.lineColor = Opaque;
		playerBranch.textColor = Opaque;

		GameObject simpleTerrainPrefab = Prefab("Simple Terrain", "Untagged");
		Particles(simpleTerrainPrefab);
		SimpleTerrain simpleTerrain = simpleTerrainPrefab.AddComponent<SimpleTerrain>();
		simpleTerrain.simpleTerrainPrefab = simpleTerrainPrefab;
		simpleTerrain.pointColor = Opaque;
		simpleTerrain.secondsToSpawn = 5;
		terrain.simpleTerrainPrefab = simpleTerrainPrefab;
		terrain.pointColor = Opaque;

		// On the layer "Ignore Raycast", so that its growing sphere catches neither the pointer's ray
		// nor the branches'.
		GameObject searcherPrefab = Prefab("Searcher", "Untagged");
		// GameObject.Copy gives each clone this layer too, and Physics.Collide ignores layers.
		searcherPrefab.layer = 2;
		// Physics.Collide tests overlaps only from sphere colliders whose object has a started
		// behaviour with OnCollisionEnter.
		searcherPrefab.AddComponent<SphereCollider>();
		Particles(searcherPrefab);
		Searcher searcher = searcherPrefab.AddComponent<Searcher>();
		searcher.oceColor = Opaque;
		searcher.branchColor = Opaque;
		searcher.nodeColor = Opaque;

		cc.loSearchPrefab = searcherPrefab;
		cc.playerNodePrefab = playerNodePrefab;
		cc.playerBranchPrefab = playerBranchPrefab;
		cc.linePriceTextPrefab = text;
		cc.legalColor = Opaque;
		cc.linePriceColor = Opaque;
	}

	/// <summary>
	/// The GameObject constructor adds the object to Engine.objects; Engine.Prefab takes it out
	/// before the tag is set.
	/// </summary>
	static GameObject Prefab(string name, string tag)
	{
		GameObject prefab = Engine.Prefab(new GameObject(name));
		prefab.tag = tag;
		return prefab;
	}

	/// <summary>
	/// A particle system that emits only what its script emits.
	/// </summary>
	static void Particles(GameObject go)
	{
		// At rate 0 emissionDue never reaches 1, so particleCount counts only particles from Emit
		// that are still alive.
		go.AddComponent<ParticleSystem>().emissionRate = 0f;
	}
}
