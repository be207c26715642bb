using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The scene's game controller: holds the level's registries and subsystems, and starts the first level.
public class GameController : MonoBehaviour
{
	public static GameController gameController;

	// Subsystems
	public SpawnerMain spawnerMain;
	public AudioHandler audioHandler;
	public NameDB nameDB;
	public TileInfo tileInfo;
	public LoadLevel loadLevel;
	public RandomSelection rnd;
	public SessionData sessionData;
	public SessionDataBig sessionDataBig;
	public Stats stats;
	public Quests quests;
	public Unlocks unlocks;
	public Tutorial tutorial;
	public PlayerControl playerControl;
	public MainGUI mainGUI;
	public MainGUI2 mainGUI2;
	public WorldSpaceGUI worldSpaceGUI;
	public NonClickableGUI nonClickableGUI;
	public NonClickableGUI nonClickableGUI2;
	public Transform worldSpaceGUIP1Tr;
	public Transform worldSpaceGUIP2Tr;
	public Cinematics cinematics;
	public Clock clock;
	public SaveGame saveGame;
	public TwitchFunctions twitchFunctions;
	public AnalyticsFunctions analyticsFunctions;
	public StartingPoint startingPoint;

	// Nests that hold spawned objects
	public GameObject objectRealsNest;
	public GameObject bulletsNest;
	public GameObject lightsNest;
	public GameObject particleEffectsNest;
	public GameObject cameraContainer;
	public GameObject cameraContainerS1;
	public GameObject cameraContainerS2;

	// Players
	public Agent playerAgent;
	public Agent playerAgent2;

	// Registries
	public List<Agent> agentList = new List<Agent>();
	public List<Agent> agentListWithBackups = new List<Agent>();
	public Dictionary<int, Agent> agentDic = new Dictionary<int, Agent>();
	public Dictionary<int, Agent> agentDicWithBackups = new Dictionary<int, Agent>();
	public int playfieldObjectCount;
	public Dictionary<int, PlayfieldObject> playfieldObjectDic = new Dictionary<int, PlayfieldObject>();
	public int objectRealCount;
	public List<ObjectReal> objectRealList = new List<ObjectReal>();
	public Dictionary<int, ObjectReal> objectRealDic = new Dictionary<int, ObjectReal>();
	public int chestCount;
	public Dictionary<int, ObjectReal> chestDic = new Dictionary<int, ObjectReal>();
	public List<Item> itemList = new List<Item>();
	public Dictionary<int, Item> itemDic = new Dictionary<int, Item>();
	public List<Item> itemModifyEnvironmentList = new List<Item>();
	public int bulletCount;
	public List<Bullet> bulletList = new List<Bullet>();
	public Dictionary<int, Bullet> bulletDic = new Dictionary<int, Bullet>();
	public List<Noise> noiseList = new List<Noise>();
	public Dictionary<int, Noise> noiseDic = new Dictionary<int, Noise>();
	public List<Fire> firesList = new List<Fire>();
	public int lightRealCount;
	public List<LightReal> lightRealsList = new List<LightReal>();
	public List<LightReal> lightRealsAmbientList = new List<LightReal>();
	public List<ObjectInfo> objectInfoList = new List<ObjectInfo>();
	public List<StatusText> statusTextList = new List<StatusText>();
	public List<SoundHelper> soundHelperList = new List<SoundHelper>();
	public List<string> syringesIdentified = new List<string>();
	public List<string> challenges = new List<string>();

	// Level state
	public string levelType = "Normal";
	public string levelFeeling = string.Empty;
	public int levelShape;
	public string lightingType = "Full";
	public string floorName = string.Empty;
	public int floorNameNum;
	public bool loadComplete;
	public bool finishedLevel;

	// Settings and modes
	public bool coopMode;
	public bool splitScreen;
	public bool debugMode;
	public bool demoMode;
	public bool twitchMode;
	public bool showFPS;
	public bool scaledDown;
	public string version = "1.0";
	public string versionDate = "2016";
	public float SFXVolume = 1f;

	// Time and camera effects
	public float mainTimeScale = 1f;
	public float selectedTimeScale = 1f;
	public float secondaryTimeScale = 1f;
	float appliedTimeScale = 1f;
	public float freezeFrame = -1f;
	public float shakeAmount;
	public float shakeTime;
	public float bumpAmount;
	public LevelFeelings levelFeelings;
	public Color burntColor = new Color(0.25f, 0.25f, 0.25f, 1f);
	public Shader lightUpShader;

	private void Awake()
	{
		gameController = this;
		objectRealsNest = new GameObject("ObjectRealsNest");
		bulletsNest = new GameObject("BulletsNest");
		lightsNest = new GameObject("LightsNest");
		particleEffectsNest = new GameObject("ParticleEffectsNest");
		cameraContainer = new GameObject("CameraContainer");
		cameraContainerS1 = new GameObject("CameraContainerS1");
		cameraContainerS2 = new GameObject("CameraContainerS2");

		// The game's subsystems sit on this object (scripts look some of them up with gc.GetComponent).
		rnd = Subsystem<RandomSelection>(gameObject);
		nameDB = Subsystem<NameDB>(gameObject);
		tileInfo = Subsystem<TileInfo>(gameObject);
		audioHandler = Subsystem<AudioHandler>(gameObject);
		sessionDataBig = Subsystem<SessionDataBig>(gameObject);
		sessionData = Subsystem<SessionData>(gameObject);
		stats = Subsystem<Stats>(gameObject);
		unlocks = Subsystem<Unlocks>(gameObject);
		loadLevel = Subsystem<LoadLevel>(gameObject);
		spawnerMain = Subsystem<SpawnerMain>(gameObject);
		quests = Subsystem<Quests>(gameObject);
		tutorial = Subsystem<Tutorial>(gameObject);
		cinematics = Subsystem<Cinematics>(gameObject);
		clock = Subsystem<Clock>(gameObject);
		saveGame = Subsystem<SaveGame>(gameObject);
		twitchFunctions = Subsystem<TwitchFunctions>(gameObject);
		analyticsFunctions = Subsystem<AnalyticsFunctions>(gameObject);
		playerControl = Subsystem<PlayerControl>(gameObject);

		// The screens, each on its own object.
		worldSpaceGUI = Subsystem<WorldSpaceGUI>(new GameObject("WorldSpaceGUI"));
		worldSpaceGUIP1Tr = worldSpaceGUI.transform;
		worldSpaceGUIP2Tr = Subsystem<WorldSpaceGUI>(new GameObject("WorldSpaceGUIP2")).transform;
		worldSpaceGUIP2Tr.gameObject.SetActive(false);
		nonClickableGUI = Subsystem<NonClickableGUI>(new GameObject("NonClickableGUI"));
		nonClickableGUI2 = Subsystem<NonClickableGUI>(new GameObject("NonClickableGUI2"));
		mainGUI2 = Subsystem<MainGUI2>(new GameObject("MainGUI2"));
		mainGUI = Subsystem<MainGUI>(new GameObject("MainGUI"));

		levelFeelings = gameObject.AddComponent<LevelFeelings>();
		loadLevel.levelFeelings = levelFeelings;
	}

	// A subsystem: a component on host when its class is one, else a plain object.
	T Subsystem<T>(GameObject host) where T : class
	{
		if (typeof(Component).IsAssignableFrom(typeof(T)))
			return (T)(object)host.AddComponent(typeof(T));
		return (T)Activator.CreateInstance(typeof(T));
	}

	// The first level: the tiles, the player and the level's objects.
	private void Start()
	{
		if (sessionDataBig.curLevel < 1)
			sessionDataBig.curLevel = 1;
		coopMode = sessionDataBig.coopMode;
		challenges = sessionDataBig.challenges;
		loadLevel.BuildLevel();
		SpawnPlayers();
		loadLevel.PopulateLevel();
	}

	public void SpawnPlayers()
	{
		playerAgent = SpawnPlayer(1, loadLevel.playerStartPos);
		if (coopMode)
			playerAgent2 = SpawnPlayer(2, loadLevel.playerStartPos + new Vector3(TileInfo.tileSize, 0f, 0f));
	}

	// A player's agent: made by the spawner like every agent, then given its controls, screens and kit.
	Agent SpawnPlayer(int playerNum, Vector3 pos)
	{
		Agent agent = spawnerMain.SpawnAgent(pos, null, "Player");
		agent.go.name = playerNum == 1 ? "Playerr" : "Playerr2";
		agent.isPlayer = playerNum;
		agent.controllerType = "Keyboard";
		agent.health = 100f;
		agent.healthMax = 100f;
		agent.agentRealName = "Player" + (playerNum == 1 ? string.Empty : " 2");
		if (playerNum == 1)
		{
			agent.mainGUI = mainGUI;
			agent.worldSpaceGUI = worldSpaceGUI;
			mainGUI.agent = agent;
		}
		else
		{
			agent.mainGUI = mainGUI2;
			mainGUI2.agent = agent;
			agent.worldSpaceGUI = worldSpaceGUIP2Tr.GetComponent<WorldSpaceGUI>();
			worldSpaceGUIP2Tr.gameObject.SetActive(true);
		}
		// The home base is no run: its players get their kit as they leave it (LoadLevel.NextLevel).
		if (levelType != "HomeBase")
			StartCoroutine(GiveStartingItems(agent));
		return agent;
	}

	// The kit every player starts a run with, and the loadout the player chose at the home base,
	// given once the inventory has set itself up.
	public IEnumerator GiveStartingItems(Agent agent)
	{
		yield return null;
		if (agent == null)
			yield break;
		agent.inventory.AddItemPlayerStart("Money", 50);
		agent.inventory.AddItemPlayerStart("Banana", 2);
		agent.inventory.AddItemPlayerStart("Lockpick", 2);
		agent.inventory.AddItemPlayerStart("Knife", 0);
		foreach (string loadout in agent.isPlayer == 2 ? sessionDataBig.loadouts2 : sessionDataBig.loadouts1)
			agent.inventory.AddItemPlayerStart(loadout, 0);
	}

	// Applies mainTimeScale (menus, weapon select) and secondaryTimeScale (slow motion) when they change.
	void ApplyTimeScale()
	{
		float wanted = mainTimeScale * secondaryTimeScale;
		if (freezeFrame == -1f && wanted != appliedTimeScale)
		{
			Time.timeScale = wanted;
			appliedTimeScale = wanted;
		}
	}

	private void Update()
	{
		ApplyTimeScale();
		if (shakeTime > 0f)
			shakeTime -= Time.unscaledDeltaTime;
		if (bumpAmount > 0f)
			bumpAmount = Mathf.Max(0f, bumpAmount - Time.unscaledDeltaTime * 20f);
	}

	public bool percentChance(int percent)
	{
		return UnityEngine.Random.Range(0, 100) < percent;
	}

	public T Choose<T>(T first, T second, params T[] more)
	{
		int pick = UnityEngine.Random.Range(0, 2 + more.Length);
		if (pick == 0)
			return first;
		if (pick == 1)
			return second;
		return more[pick - 2];
	}

	public void OwnCheck(Agent myAgent, GameObject hitObject, string ownCheckType)
	{
		OwnCheck(myAgent, hitObject, ownCheckType, 0, null);
	}

	public void OwnCheck(Agent myAgent, GameObject hitObject, string ownCheckType, int extraSpecial)
	{
		OwnCheck(myAgent, hitObject, ownCheckType, extraSpecial, null);
	}

	// Something owned (an object, a wall, an item, or one of the owners' people) was used, hit or
	// broken by myAgent: its owners who see it (or whose alarm it is) turn on myAgent. Walking through
	// an owned door only annoys; using or stealing annoys more; breaking, burning or hitting
	// (extraSpecial 1, explosions, fire, bodies) makes them hostile.
	public void OwnCheck(Agent myAgent, GameObject hitObject, string ownCheckType, int extraSpecial, Fire fire)
	{
		if (myAgent == null || hitObject == null || myAgent.dead)
			return;
		int ownerID = 0;
		int chunk = 0;
		int sector = 0;
		ObjectReal objectReal = hitObject.GetComponent<ObjectReal>();
		Agent victim = hitObject.GetComponent<Agent>();
		Item item = hitObject.GetComponent<Item>();
		if (objectReal != null)
		{
			if (objectReal.objectAgent == myAgent)
				return;
			ownerID = objectReal.owner;
			chunk = objectReal.startingChunk;
			sector = objectReal.startingSector;
		}
		else if (victim != null)
		{
			if (victim == myAgent)
				return;
			ownerID = victim.ownerID;
			chunk = victim.startingChunk;
			sector = victim.startingSector;
		}
		else if (item != null)
		{
			ownerID = item.startingOwner;
			chunk = item.startingChunk;
			sector = item.startingSector;
		}
		else if (hitObject.CompareTag("Wall"))
		{
			TileData tile = tileInfo.GetTileData(hitObject.transform.position);
			chunk = tile.chunkID;
			Chunk chunkReal = loadLevel.GetChunk(chunk);
			ownerID = chunkReal != null ? chunkReal.owner : 0;
		}
		if (ownerID == 0)
			return;

		int hate = 2;
		if (ownCheckType == "Door")
			hate = 1;
		if (extraSpecial > 0 || ownCheckType == "Explosion" || ownCheckType == "Fire" || ownCheckType == "AgentBody" || ownCheckType == "Security" || victim != null || (objectReal != null && objectReal.destroying))
			hate = Relationships.hateLimit;
		Vector2 pos = hitObject.transform.position;
		foreach (Agent owner in new List<Agent>(agentList))
		{
			if (owner == null || owner == myAgent || owner.dead || owner.isPlayer > 0 || owner.objectAgent || owner.ownerID != ownerID)
				continue;
			if (owner.startingChunk != chunk && (sector == 0 || owner.startingSector != sector))
				continue;
			string rel = owner.relationships.GetRel(myAgent);
			if (rel == "Aligned" || rel == "Submissive")
				continue;
			bool noticed = ownCheckType == "Security" || owner.movement.HasLOSObjectNormal(myAgent) || Vector2.Distance(owner.tr.position, pos) < 1.5f;
			if (!noticed)
				continue;
			bool wasHateful = rel == "Hateful";
			owner.relationships.AddRelHate(myAgent, hate);
			if (!wasHateful && owner.relationships.GetRel(myAgent) == "Hateful" && myAgent.isPlayer > 0)
				stats.angered[myAgent.isPlayer]++;
		}
	}

	// Enforcers (cops and the like) near a fight who see attacker hit an innocent victim go after the attacker.
	public void EnforcerAlertAttack(Agent attacker, Agent victim, float distance)
	{
		if (attacker == null || victim == null || attacker.dead || victim.justHitByAgent != attacker)
			return;
		foreach (Agent enforcer in new List<Agent>(agentList))
		{
			if (enforcer == null || !enforcer.enforcer || enforcer.dead || enforcer == attacker || enforcer == victim || enforcer.isPlayer > 0)
				continue;
			if (Vector2.Distance(enforcer.tr.position, attacker.tr.position) > distance)
				continue;
			string relToAttacker = enforcer.relationships.GetRel(attacker);
			string relToVictim = enforcer.relationships.GetRel(victim);
			if (relToAttacker == "Aligned" || relToAttacker == "Submissive" || relToVictim == "Hateful")
				continue;
			if (!enforcer.movement.HasLOSObjectNormal(attacker) && !enforcer.movement.HasLOSObjectNormal(victim))
				continue;
			enforcer.relationships.SetRel(attacker, "Hateful");
			enforcer.relationships.SetRelHate(attacker, Relationships.hateLimit);
		}
	}

	// How tough a place is, 1 (first floors) to 5; quest chunks and guarded owners count one more.
	public int FindScenarioDifficulty(PlayfieldObject myObject)
	{
		int level = sessionDataBig != null ? sessionDataBig.curLevel : 1;
		int difficulty = Mathf.Clamp(1 + (level - 1) / 3, 1, 5);
		if (myObject != null && myObject.startingChunkReal != null && myObject.startingChunkReal.quested)
			difficulty++;
		return Mathf.Clamp(difficulty, 1, 5);
	}

	// Camera effects: they are only shown, so only their state is kept.
	public void ScreenShake(float shakeTime, float shakeAmount, Vector2 direction, Agent myAgent)
	{
		if (myAgent != null && myAgent.isPlayer == 0 && !myAgent.objectAgent && playerAgent != null && Vector2.Distance(myAgent.tr.position, playerAgent.tr.position) > 13f)
			return;
		this.shakeTime = Mathf.Max(this.shakeTime, shakeTime);
		this.shakeAmount = Mathf.Max(this.shakeAmount, shakeAmount);
	}

	public void ScreenBump(float bumpTime, int bumpAmount, Agent myAgent)
	{
		if (myAgent == null || myAgent.isPlayer == 0)
			return;
		this.bumpAmount = Mathf.Max(this.bumpAmount, bumpAmount);
	}

	// Stops the game for a few frames so a hit is felt.
	public void FreezeFrames(int frames)
	{
		if (frames <= 0 || freezeFrame != -1f)
			return;
		StartCoroutine(FreezeFramesRoutine(frames));
	}

	IEnumerator FreezeFramesRoutine(int frames)
	{
		freezeFrame = frames;
		Time.timeScale = 0f;
		for (int i = 0; i < frames; i++)
			yield return null;
		freezeFrame = -1f;
		appliedTimeScale = -1f;
		ApplyTimeScale();
	}

	// Slow motion (a big blast): time runs at timeScale for duration real seconds.
	public IEnumerator SetSecondaryTimeScale(float timeScale, float duration)
	{
		secondaryTimeScale = timeScale;
		ApplyTimeScale();
		float startTime = Time.realtimeSinceStartup;
		float elapsed = 0f;
		while (elapsed < duration)
		{
			yield return null;
			elapsed += Time.unscaledDeltaTime;
			if (Time.realtimeSinceStartup - startTime > duration * 4f)
				break;
		}
		secondaryTimeScale = 1f;
		ApplyTimeScale();
	}

	// The floor's name as the loading screen shows it: its area and its number within the area.
	public void findFloorName()
	{
		int level = sessionDataBig != null ? Mathf.Max(1, sessionDataBig.curLevel) : 1;
		string[] areas = { "Slums", "Industrial", "Park", "Downtown", "Uptown", "MayorVillage" };
		int area = Mathf.Clamp((level - 1) / 3, 0, areas.Length - 1);
		floorNameNum = (level - 1) % 3 + 1;
		string areaName = nameDB.GetNameOr("Floor" + areas[area], "Interface", areas[area]);
		floorName = areaName + " " + floorNameNum;
	}
}
