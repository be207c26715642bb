using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Makes the level's objects. There are no prefabs here: each Spawn builds a new GameObject with the
// components and named children that its scripts look up, keeps it inactive while building (so no
// Awake runs on a half-built object), then activates it and gives it its values.
public class SpawnerMain : MonoBehaviour
{
	public GameController gc;

	public Material agentsMaterial;
	public Material itemsMaterial;
	public Material objectRealsMaterial;
	public Material gunOff;
	public Material gunLightUp;
	public Material gunArm1Off;
	public Material gunArm1LightUp;
	public Material gunArm2Off;
	public Material gunArm2LightUp;
	public Material meleeOff;
	public Material meleeLightUp;
	public Material meleeArm1Off;
	public Material meleeArm1LightUp;
	public Material meleeArm2Off;
	public Material meleeArm2LightUp;
	public bool setGunMaterials;
	public bool setMeleeMaterials;
	public tk2dSpriteCollectionData itemSprites;

	// "Prefabs" that the game's scripts copy with Instantiate or Spawn. They sit under an
	// inactive holder, so their own scripts never wake; a copy is made at the root and wakes.
	public GameObject prefabsNest;
	public GameObject lightRealPrefab;
	public GameObject lightReal2Prefab;
	public tk2dSprite objectShadowPrefab;
	public GameObject specialInvDatabasePrefab;
	public GameObject statusEffectDisplayPiecePrefab;

	// Layers: 1 is what the scripts give destroyed walls and objects (nothing hits it), 2 ignores raycasts.
	public const int hitMask = ~((1 << 1) | (1 << 2));
	// Layer 8 holds the walls, 30 the objects: walls block a camera's or turret's sight; walls and
	// objects stop a camera's beams and a charging agent.
	public const int wallMask = 1 << 8;
	public const int wallObjectMask = (1 << 8) | (1 << 30);

	// Object names whose script class is not named after them.
	static readonly Dictionary<string, Type> objectScripts = new Dictionary<string, Type>
	{
		{ "Refrigerator", typeof(ChestBasic) },
		{ "Desk", typeof(ChestBasic) },
		{ "Chest", typeof(ChestBasic) },
		{ "Elevator", typeof(ObjectReal) },
	};

	// Objects that hold items (containers).
	static readonly List<string> containers = new List<string> { "ChestBasic", "Chest", "Crate", "Safe", "TrashCan", "WasteBasket", "SlotMachine", "Refrigerator", "Desk", "Counter", "Lamp" };

	private void Awake()
	{
		gc = GameController.gameController;
		agentsMaterial = NewMaterial("Agents");
		itemsMaterial = NewMaterial("Items");
		objectRealsMaterial = NewMaterial("ObjectReals");
		gunOff = NewMaterial("GunOff");
		gunLightUp = NewMaterial("GunLightUp");
		gunArm1Off = NewMaterial("GunArm1Off");
		gunArm1LightUp = NewMaterial("GunArm1LightUp");
		gunArm2Off = NewMaterial("GunArm2Off");
		gunArm2LightUp = NewMaterial("GunArm2LightUp");
		meleeOff = NewMaterial("MeleeOff");
		meleeLightUp = NewMaterial("MeleeLightUp");
		meleeArm1Off = NewMaterial("MeleeArm1Off");
		meleeArm1LightUp = NewMaterial("MeleeArm1LightUp");
		meleeArm2Off = NewMaterial("MeleeArm2Off");
		meleeArm2LightUp = NewMaterial("MeleeArm2LightUp");

		prefabsNest = new GameObject("Prefabs");
		prefabsNest.SetActive(false);
		prefabsNest.transform.SetParent(transform);
		itemSprites = Child(prefabsNest, "ItemSprites").AddComponent<tk2dSpriteCollectionData>();
		objectShadowPrefab = Sprite(Child(prefabsNest, "ObjectShadow"));
		lightRealPrefab = Child(prefabsNest, "LightReal");
		lightRealPrefab.AddComponent<Light>();
		lightRealPrefab.AddComponent<MeshRenderer>();
		lightRealPrefab.AddComponent<LightReal>();
		lightReal2Prefab = Child(prefabsNest, "LightReal2");
		lightReal2Prefab.AddComponent<Light>();
		lightReal2Prefab.AddComponent<MeshRenderer>();
		GameObject lightSprite = Child(lightReal2Prefab, "LightSprite");
		lightSprite.AddComponent<MeshRenderer>();
		lightSprite.AddComponent<Light2D.LightSprite>();
		lightReal2Prefab.AddComponent<LightReal>();
		specialInvDatabasePrefab = Child(prefabsNest, "SpecialInvDatabase", "SpecialInvDatabase");
		specialInvDatabasePrefab.AddComponent<InvDatabase>();
		statusEffectDisplayPiecePrefab = Child(prefabsNest, "StatusEffectDisplayPiece");
		statusEffectDisplayPiecePrefab.AddComponent<Text>();
		// The traps a floor switch places by name.
		foreach (string trap in new string[] { "TrapDoor", "Crusher", "DartTrap" })
			RegisterObjectPrefab(trap);
	}

	// ----- building blocks -----

	Material NewMaterial(string materialName)
	{
		Material material = new Material((Shader)null);
		material.name = materialName;
		return material;
	}

	// A new root object, inactive until Activate.
	public GameObject Build(string objectName, Vector3 pos, string tagName)
	{
		GameObject go = new GameObject(objectName);
		go.SetActive(false);
		if (tagName != null)
			go.tag = tagName;
		go.transform.position = pos;
		return go;
	}

	public GameObject Child(GameObject parent, string childName)
	{
		return Child(parent, childName, null);
	}

	public GameObject Child(GameObject parent, string childName, string tagName)
	{
		GameObject child = new GameObject(childName);
		child.transform.SetParent(parent.transform);
		child.transform.localPosition = Vector3.zero;
		child.layer = parent.layer;
		if (tagName != null)
			child.tag = tagName;
		return child;
	}

	tk2dSprite Sprite(GameObject go)
	{
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<tk2dSprite>();
	}

	T Collider<T>(GameObject go, bool trigger) where T : Collider2D
	{
		T col = go.AddComponent<T>();
		col.isTrigger = trigger;
		return col;
	}

	Rigidbody2D Body(GameObject go)
	{
		return go.AddComponent<Rigidbody2D>();
	}

	// The visual child every playfield object has first: sprite, renderer, hitbox and ObjectSprite.
	ObjectSprite SpriteChild(GameObject parent, string tagName, Vector2 hitboxSize)
	{
		GameObject spriteGo = Child(parent, "ObjectSprite", tagName);
		Sprite(spriteGo);
		BoxCollider2D hitbox = Collider<BoxCollider2D>(spriteGo, true);
		hitbox.size = hitboxSize;
		spriteGo.AddComponent<tk2dSpriteAnimator>();
		return spriteGo.AddComponent<ObjectSprite>();
	}

	void Activate(GameObject go)
	{
		go.SetActive(true);
	}

	int ChunkAt(Vector3 pos)
	{
		TileData tile = gc.tileInfo.GetTileData(pos);
		return tile != null ? tile.chunkID : 0;
	}

	Chunk ChunkRealAt(Vector3 pos)
	{
		return gc.loadLevel.GetChunk(ChunkAt(pos));
	}

	// Who owns what stands here: the chunk's owner, for the inside of its buildings.
	int OwnerAt(Vector3 pos)
	{
		Chunk chunk = ChunkRealAt(pos);
		return chunk != null && gc.tileInfo.IsIndoors(pos) ? chunk.owner : 0;
	}

	// ----- agents -----

	public Agent SpawnAgent(Vector3 pos, PlayfieldObject spawner, string agentName)
	{
		return SpawnAgent(pos, spawner, agentName, null);
	}

	public Agent SpawnAgent(Vector3 pos, PlayfieldObject spawner, string agentName, ObjectReal objectAgentFor)
	{
		pos = new Vector3(pos.x, pos.y, 0f);
		GameObject go = Build(agentName, pos, "Agent");
		go.layer = 10;
		Rigidbody2D body = Body(go);
		body.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
		Collider<CircleCollider2D>(go, false).radius = 0.24f;
		go.AddComponent<AudioSource>();

		// Child 0: the body the scripts call the agent sprite and hitbox.
		GameObject hitboxGo = Child(go, "AgentHitbox", "AgentSprite");
		tk2dSprite bodySprite = Sprite(hitboxGo);
		Collider<BoxCollider2D>(hitboxGo, true).size = new Vector2(0.48f, 0.64f);
		hitboxGo.AddComponent<ObjectSprite>();
		AgentHitbox hitbox = hitboxGo.AddComponent<AgentHitbox>();
		hitbox.arm1 = Child(hitboxGo, "Arm1");
		Sprite(hitbox.arm1);
		hitbox.arm2 = Child(hitboxGo, "Arm2");
		Sprite(hitbox.arm2);
		hitbox.heldItem = Sprite(Child(hitboxGo, "HeldItem"));
		hitbox.heldItem2 = Sprite(Child(hitboxGo, "HeldItem2"));
		hitbox.heldItemWB = Sprite(Child(hitboxGo, "HeldItemWB"));
		hitbox.heldItemRenderer = hitbox.heldItem.GetComponent<MeshRenderer>();
		hitbox.heldItem2Renderer = hitbox.heldItem2.GetComponent<MeshRenderer>();
		hitbox.heldItemWBRenderer = hitbox.heldItemWB.GetComponent<MeshRenderer>();
		hitbox.heldItemTR = hitbox.heldItem.transform;
		hitbox.heldItem2TR = hitbox.heldItem2.transform;
		bodySprite.SetSprite(agentName);

		Child(go, "AgentHelper");
		Collider<BoxCollider2D>(Child(go, "AgentItemCollider", "AgentItemCollider"), false).size = new Vector2(0.4f, 0.4f);

		GameObject interactionGo = Child(go, "InteractionHelper", "InteractionHelper");
		Collider<BoxCollider2D>(interactionGo, true).size = new Vector2(0.98f, 0.98f);
		interactionGo.AddComponent<InteractionHelper>();

		GameObject losGo = Child(go, "LineOfSight", "LineOfSight");
		losGo.layer = 2;
		Collider<CircleCollider2D>(losGo, true).radius = 13f;
		losGo.AddComponent<LineOfSight>().myLayerMask = hitMask;

		GameObject wallDetectorGo = Child(go, "WallDestroyDetector");
		wallDetectorGo.layer = 2;
		Collider<CircleCollider2D>(wallDetectorGo, true).radius = 0.28f;
		wallDetectorGo.AddComponent<WallDestroyDetector>().myLayerMask = wallObjectMask;

		Child(go, "Target").AddComponent<Target>();
		Child(go, "OperatingBar").AddComponent<OperatingBar>();
		Child(go, "AgentCamera").AddComponent<AgentCamera>();

		// Gun and melee sit four levels below the agent, under a container that aims them.
		GameObject weapons = Child(go, "Weapons");
		GameObject gunContainer = Child(weapons, "GunContainer");
		gunContainer.AddComponent<Animator>();
		gunContainer.AddComponent<Movement>();
		GameObject gunGo = Child(Child(gunContainer, "GunHolder"), "Gun");
		Sprite(Child(gunGo, "GunSprite"));
		Sprite(Child(gunGo, "GunArm1"));
		Sprite(Child(gunGo, "GunArm2"));
		gunGo.AddComponent<Animator>();
		gunGo.AddComponent<Movement>();
		gunGo.AddComponent<Gun>();

		GameObject meleeContainer = Child(weapons, "MeleeContainer");
		meleeContainer.AddComponent<Animator>();
		meleeContainer.AddComponent<Movement>();
		GameObject meleeGo = Child(Child(meleeContainer, "MeleeHolder"), "Melee", "Melee");
		GameObject meleeArm1 = Child(meleeGo, "MeleeArm1");
		Sprite(meleeArm1);
		Sprite(Child(meleeArm1, "MeleeSprite"));
		Child(meleeArm1, "HitParticles").AddComponent<ParticleSystem>();
		Sprite(Child(meleeGo, "MeleeArm2"));
		GameObject meleeHitboxGo = Child(meleeGo, "MeleeHitbox", "MeleeHitbox");
		// The swing reaches half a tile ahead, along the container's aim (its right); the swing
		// clips that would carry a punch forward are only drawn here.
		meleeHitboxGo.transform.localPosition = new Vector3(0.32f, 0f, 0f);
		Collider<BoxCollider2D>(meleeHitboxGo, true).size = new Vector2(0.64f, 0.48f);
		meleeHitboxGo.AddComponent<MeleeHitbox>();
		meleeGo.AddComponent<Movement>();
		meleeGo.AddComponent<Melee>();

		go.AddComponent<InvDatabase>();
		go.AddComponent<StatusEffects>();
		go.AddComponent<Relationships>();
		go.AddComponent<Movement>();
		go.AddComponent<Brain>();
		go.AddComponent<Combat>();
		go.AddComponent<PathfindingAI>();
		go.AddComponent<SkillPoints>();
		go.AddComponent<GraphUpdateScene>();
		Agent agent = go.AddComponent<Agent>();
		agent.agentName = agentName;
		Activate(go);

		agent.startingChunk = ChunkAt(pos);
		agent.startingChunkReal = ChunkRealAt(pos);
		agent.curChunk = agent.startingChunk;
		agent.startingPosition = pos;
		agent.agentHealthBar = SpawnHealthBar(agent);
		if (agentName == "Hologram")
		{
			agent.hologram = true;
			agent.inhuman = true;
		}
		if (objectAgentFor != null)
		{
			// A stand-in agent for an object (a turret or camera) that is blamed for what it does.
			agent.objectAgent = true;
			agent.inhuman = true;
			agent.startingChunk = objectAgentFor.startingChunk;
			agent.startingChunkReal = objectAgentFor.startingChunkReal;
			agent.ownerID = objectAgentFor.owner;
			go.GetComponent<CircleCollider2D>().enabled = false;
			hitboxGo.GetComponent<BoxCollider2D>().enabled = false;
			hitboxGo.GetComponent<MeshRenderer>().enabled = false;
			agent.tr.SetParent(objectAgentFor.tr);
		}
		else if (spawner != null && spawner is Agent)
		{
			agent.startingChunk = ((Agent)spawner).startingChunk;
		}
		// Level content (placed with no spawner) gets its random items once it has set itself up;
		// clones, holograms and players do not.
		if (spawner == null && objectAgentFor == null)
		{
			if (agent.ownerID == 0)
				agent.ownerID = OwnerAt(pos);
			StartCoroutine(FillLater(agent.inventory));
		}
		return agent;
	}

	IEnumerator FillLater(InvDatabase inventory)
	{
		while (!gc.loadComplete)
			yield return null;
		yield return null;
		if (inventory == null)
			yield break;
		if (inventory.CompareTag("Agent"))
		{
			Agent agent = inventory.GetComponent<Agent>();
			if (agent.isPlayer == 0 && !agent.objectAgent && !agent.dead)
				inventory.FillAgent();
		}
		else if (inventory.CompareTag("ObjectReal"))
			inventory.FillChest();
	}

	AgentHealthBar SpawnHealthBar(Agent agent)
	{
		GameObject go = Build("AgentHealthBar", agent.tr.position, null);
		go.AddComponent<CanvasGroup>().alpha = 0f;
		go.AddComponent<Canvas>();
		Child(go, "HealthBarStatic").AddComponent<Image>();
		Child(go, "HealthBarDynamic").AddComponent<Image>();
		AgentHealthBar bar = go.AddComponent<AgentHealthBar>();
		bar.agent = agent;
		bar.playfieldObject = agent;
		Activate(go);
		return bar;
	}

	// ----- objects -----

	public static Type ObjectScript(string objectName)
	{
		Type type;
		if (objectScripts.TryGetValue(objectName, out type))
			return type;
		type = typeof(ObjectReal).Assembly.GetType(objectName);
		if (type != null && typeof(ObjectReal).IsAssignableFrom(type))
			return type;
		return typeof(ObjectReal);
	}

	public ObjectReal SpawnObjectReal(Vector3 pos, PlayfieldObject spawner, string objectName)
	{
		return SpawnObjectReal(pos, spawner, objectName, string.Empty);
	}

	// Builds an object of the level (a door, a safe, a computer ...), with the script named after it.
	public ObjectReal SpawnObjectReal(Vector3 pos, PlayfieldObject spawner, string objectName, string direction)
	{
		pos = new Vector3(pos.x, pos.y, 0f);
		GameObject go = Build(objectName, pos, "ObjectReal");
		ObjectReal objectReal = BuildObjectReal(go, objectName, direction);
		Activate(go);

		objectReal.startingChunk = ChunkAt(pos);
		objectReal.curChunk = objectReal.startingChunk;
		objectReal.startingChunkReal = ChunkRealAt(pos);
		objectReal.startingPosition = pos;
		objectReal.owner = OwnerAt(pos);
		// What is not marked unlit carries a light of its own (a switch's lamp, a container's glow).
		if (!objectReal.noLight)
		{
			objectReal.lightReal = ((GameObject)Instantiate(lightRealPrefab, pos, Quaternion.identity)).GetComponent<LightReal>();
			objectReal.lightReal.transform.SetParent(go.transform);
		}
		InvDatabase inventory = go.GetComponent<InvDatabase>();
		if (inventory != null && spawner == null)
			StartCoroutine(FillLater(inventory));
		return objectReal;
	}

	// A copy-ready object kept for scripts that load one by name (Resources.Load(name)); it never wakes itself.
	public GameObject RegisterObjectPrefab(string objectName)
	{
		GameObject go = Child(prefabsNest, objectName, "ObjectReal");
		BuildObjectReal(go, objectName, string.Empty);
		Resources.Register(objectName, go);
		return go;
	}

	// Puts the parts, the script and its fixed references on an object that is not active yet.
	ObjectReal BuildObjectReal(GameObject go, string objectName, string direction)
	{
		Type script = ObjectScript(objectName);
		// Layer 30: the objects' layer, the one thrown items hit (ItemHitbox).
		go.layer = 30;
		Body(go).isKinematic = true;
		Collider<BoxCollider2D>(go, false).size = new Vector2(0.56f, 0.56f);
		ObjectSprite objectSprite = SpriteChild(go, "ObjectRealSprite", new Vector2(TileInfo.tileSize, TileInfo.tileSize));
		objectSprite.GetComponent<tk2dSprite>().SetSprite(objectName);
		go.AddComponent<Animator>();
		go.AddComponent<GraphUpdateScene>();
		if (containers.Contains(objectName))
			go.AddComponent<InvDatabase>();

		// Parts that some scripts look up by name.
		if (script == typeof(Door))
		{
			Sprite(Child(go, "AttachmentImage"));
			GameObject lightObstacle = Child(go, "LightObstacle");
			GameObject obstacleSprite = Child(lightObstacle, "LightObstacleSprite");
			obstacleSprite.AddComponent<MeshRenderer>();
			obstacleSprite.AddComponent<Light2D.LightObstacleSprite>();
		}
		if (script == typeof(FireSpewer) || script == typeof(SwitchFloor))
		{
			GameObject pathing = Child(go, "PathingHelper");
			Collider<BoxCollider2D>(pathing, true);
			pathing.AddComponent<GraphUpdateScene>();
			pathing.AddComponent<PlayfieldObject>().notRealObject = true;
		}
		if (script == typeof(FireSpewer))
			Child(go, "DangerHelper").AddComponent<PlayfieldObject>().notRealObject = true;
		if (script == typeof(SecurityCam))
		{
			for (int i = 0; i < 8; i++)
			{
				GameObject beam = Child(go, "Beam" + i);
				beam.AddComponent<Movement>();
				Child(beam, "BeamDirHelper");
			}
		}

		ObjectReal objectReal = (ObjectReal)go.AddComponent(script);
		objectReal.objectName = objectName;
		if (!string.IsNullOrEmpty(direction))
			objectReal.direction = direction;
		if (script == typeof(Door))
		{
			Door door = (Door)objectReal;
			door.doorType = string.Empty;
			// Where an agent stands to knock or wait: on both sides of the door.
			Vector3 side = direction == "E" || direction == "W" ? new Vector3(TileInfo.tileSize, 0f, 0f) : new Vector3(0f, TileInfo.tileSize, 0f);
			door.doorHelper = SpawnHelper(go, "DoorHelper", side);
			door.doorHelper2 = SpawnHelper(go, "DoorHelper", -side);
		}
		if (script == typeof(SecurityCam))
		{
			((SecurityCam)objectReal).myLayerMaskEfficient = wallMask;
			((SecurityCam)objectReal).myLayerMask = wallObjectMask;
		}
		if (script == typeof(Turret))
			((Turret)objectReal).myLayerMaskEfficient = wallMask;
		if (script == typeof(Window))
		{
			Window window = (Window)objectReal;
			// The helper stands on the side the window's direction names (a building's inside), else below it.
			Vector3 side = new Vector3(0f, -TileInfo.tileSize, 0f);
			if (!string.IsNullOrEmpty(direction))
			{
				window.windowHelperDir = direction;
				side = direction == "N" ? new Vector3(0f, TileInfo.tileSize, 0f) : direction == "S" ? side : new Vector3(direction == "E" ? TileInfo.tileSize : -TileInfo.tileSize, 0f, 0f);
			}
			window.windowHelper = (WindowHelper)SpawnHelper(go, "WindowHelper", side);
			window.windowHelper.window = window;
		}
		return objectReal;
	}

	// A small invisible object that stands beside another (where an agent stands to knock on a door).
	ObjectReal SpawnHelper(GameObject parent, string helperName, Vector3 localPos)
	{
		GameObject go = Child(parent, helperName, "ObjectReal");
		go.transform.localPosition = localPos;
		Collider<BoxCollider2D>(go, true).size = new Vector2(TileInfo.tileSize, TileInfo.tileSize);
		SpriteChild(go, "ObjectRealSprite", new Vector2(TileInfo.tileSize, TileInfo.tileSize));
		go.AddComponent<GraphUpdateScene>();
		ObjectReal helper = (ObjectReal)go.AddComponent(ObjectScript(helperName));
		helper.objectName = helperName;
		helper.notRealObject = true;
		helper.interactable = false;
		return helper;
	}

	// ----- items -----

	GameObject BuildItem(Vector3 pos, string tagName)
	{
		GameObject go = Build("Item", new Vector3(pos.x, pos.y, 0f), tagName);
		go.layer = 13;
		Rigidbody2D body = Body(go);
		body.drag = 8f;
		Collider<CircleCollider2D>(go, true).radius = 0.16f;
		GameObject image = Child(go, "ItemImage", "ItemImage");
		Sprite(image);
		Collider<BoxCollider2D>(image, true).size = new Vector2(0.32f, 0.32f);
		image.AddComponent<ObjectSprite>();
		GameObject itemHitbox = Child(go, "ItemHitbox", "ItemHitbox");
		Collider<CircleCollider2D>(itemHitbox, true).radius = 0.2f;
		itemHitbox.AddComponent<ItemHitbox>();
		go.AddComponent<Movement>();
		return go;
	}

	public Item SpawnItem(Vector3 pos, InvItem invItem)
	{
		GameObject go = BuildItem(pos, "Item");
		Item item = go.AddComponent<Item>();
		Activate(go);
		SetupItem(item, invItem);
		return item;
	}

	void SetupItem(Item item, InvItem invItem)
	{
		item.invItem = invItem;
		item.objectName = invItem.invItemName;
		item.startingChunk = ChunkAt(item.tr.position);
		// An owned item (from an owned container) stays its owner's on the floor, where the item allows
		// it, as ObjectReal gives a spilled item its container's owner.
		if (invItem.canHaveStartingOwner)
		{
			item.startingOwner = invItem.ownerID;
		}
		item.itemImageReal.SetSprite(string.IsNullOrEmpty(invItem.spriteName) ? invItem.invItemName : invItem.spriteName);
	}

	// An item thrown out of an agent's hand: it keeps the weapon's own InvItem.
	public Item SpawnItemWeapon(Vector3 pos, InvItem invItem, PlayfieldObject hoistingObject)
	{
		Item item = SpawnItem(pos, invItem);
		if (hoistingObject is ObjectReal)
			item.itemObject = (ObjectReal)hoistingObject;
		return item;
	}

	// An item thrown out of a broken container, flying a short way in a random direction.
	public Item SpillItem(Vector3 pos, InvItem invItem)
	{
		Item item = SpawnItem(pos, invItem);
		Vector2 push = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
		item.rb.velocity = push.normalized * UnityEngine.Random.Range(1f, 3f);
		return item;
	}

	// Shards and bits left by a broken object or window: an item that cannot be picked up.
	public void SpawnWreckage(Vector3 pos, InvItem wreckage, PlayfieldObject destroyedObject, PlayfieldObject damagerObject)
	{
		SpawnWreckage(pos, wreckage, destroyedObject, damagerObject, true);
	}

	public void SpawnWreckage(Vector3 pos, InvItem wreckage, PlayfieldObject destroyedObject, PlayfieldObject damagerObject, bool flyFar)
	{
		InvItem piece = new InvItem();
		piece.invItemName = wreckage.invItemName;
		piece.SetupDetails(false);
		piece.spriteName = wreckage.spriteName;
		piece.invItemCount = 1;
		GameObject go = BuildItem(pos, "Wreckage");
		go.name = "Wreckage";
		Item item = go.AddComponent<Item>();
		Activate(go);
		SetupItem(item, piece);
		item.SetCantPickUp(true);
		Vector2 away = (Vector2)pos - (damagerObject != null ? (Vector2)damagerObject.transform.position : (Vector2)pos);
		if (away == Vector2.zero)
			away = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
		item.rb.velocity = (away.normalized + new Vector2(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f))) * UnityEngine.Random.Range(1f, flyFar ? 4f : 2f);
		if (destroyedObject != null && destroyedObject.burnt)
			item.itemImageReal.color = gc.burntColor;
	}

	// ----- shots, blasts and fires -----

	public Bullet SpawnBullet(Vector3 pos, string bulletType, PlayfieldObject shooter)
	{
		GameObject go = Build("Bullet", new Vector3(pos.x, pos.y, 0f), "Bullet");
		go.layer = 12;
		Body(go).collisionDetectionMode = CollisionDetectionMode2D.Continuous;
		Collider<BoxCollider2D>(go, true).size = new Vector2(0.08f, 0.24f);
		Sprite(Child(go, "BulletSprite"));
		Child(go, "DirHelper");
		GameObject hitboxGo = Child(go, "BulletHitbox");
		Collider<BoxCollider2D>(hitboxGo, true).size = new Vector2(0.16f, 0.32f);
		go.AddComponent<Movement>();
		Bullet bullet = go.AddComponent<Bullet>();
		bullet.tileInfo = gc.tileInfo;
		bullet.myLayerMask = hitMask;
		hitboxGo.AddComponent<BulletHitbox>().myLayerMask = hitMask;
		Activate(go);

		bullet.bulletType = bulletType;
		if (shooter is Agent)
		{
			bullet.agent = (Agent)shooter;
			bullet.tr.rotation = bullet.agent.tr.rotation;
		}
		else if (shooter is ObjectReal)
		{
			bullet.objectReal = (ObjectReal)shooter;
			bullet.agent = bullet.objectReal.objectAgent;
			bullet.tr.rotation = shooter.transform.rotation;
		}
		if (shooter != null)
			bullet.belongsToUID = shooter.UID;
		bullet.SetupBullet();
		if (bulletType == "Fire" || bulletType == "GhostBlaster")
		{
			bullet.particles = SpawnParticleEffect("Bullet" + bulletType, bullet.tr.position, 0f, bullet.tr);
			bullet.particles.transform.SetParent(bullet.tr);
		}
		return bullet;
	}

	public Explosion SpawnExplosion(PlayfieldObject causer, Vector3 pos, string explosionType)
	{
		GameObject go = Build("Explosion", new Vector3(pos.x, pos.y, 0f), "Explosion");
		go.layer = 2;
		Body(go).isKinematic = true;
		Collider<CircleCollider2D>(go, true).radius = 1.28f;
		Child(go, "ExplosionHelper");
		Explosion explosion = go.AddComponent<Explosion>();
		explosion.myLayerMask = hitMask;
		Activate(go);

		explosion.explosionType = explosionType;
		if (causer is Agent)
			explosion.agent = (Agent)causer;
		else if (causer is Bullet)
			explosion.agent = ((Bullet)causer).agent;
		else if (causer is Item)
			explosion.agent = ((Item)causer).thrower;
		else if (causer is Melee)
			explosion.agent = ((Melee)causer).agent;
		else if (causer is ObjectReal)
			explosion.agent = ((ObjectReal)causer).lastHitByAgent;
		explosion.SetupExplosion();
		return explosion;
	}

	// An object or wall that is already burning keeps its one fire, which is given back.
	public Fire SpawnFire(PlayfieldObject causer, GameObject burningObject)
	{
		PlayfieldObject burning = burningObject.GetComponent<PlayfieldObject>();
		if (burning != null && burning.fire != null)
			return burning.fire;
		foreach (Fire lit in gc.firesList)
		{
			if (lit.burningObject == burningObject && !lit.destroying)
				return lit;
		}
		Fire fire = MakeFire(causer, burningObject.transform.position);
		fire.burningObject = burningObject;
		fire.objectReal = burningObject.GetComponent<ObjectReal>();
		if (burning != null)
			burning.fire = fire;
		if (fire.objectReal != null || burningObject.CompareTag("Wall"))
			fire.DoOwnChecks();
		return fire;
	}

	public Fire SpawnFire(PlayfieldObject causer, Vector3 pos)
	{
		Fire fire = MakeFire(causer, pos);
		fire.noObject = true;
		return fire;
	}

	Fire MakeFire(PlayfieldObject causer, Vector3 pos)
	{
		GameObject go = Build("Fire", new Vector3(pos.x, pos.y, 0f), "Fire");
		go.layer = 2;
		Body(go).isKinematic = true;
		Collider<CircleCollider2D>(go, true).radius = 0.32f;
		Sprite(Child(go, "FireSprite"));
		Child(go, "OwnCheckWallHelper");
		Fire fire = go.AddComponent<Fire>();
		Activate(go);

		if (causer is Agent)
			fire.agent = (Agent)causer;
		else if (causer is Bullet)
			fire.agent = ((Bullet)causer).agent;
		else if (causer is Fire)
		{
			fire.agent = ((Fire)causer).agent;
			fire.generation = ((Fire)causer).generation + 1;
		}
		fire.startingChunk = ChunkAt(pos);
		fire.particles = SpawnParticleEffect("Fire", fire.tr.position, 0f, fire.tr);
		fire.lightTemp = SpawnLightTemp(fire.tr.position, fire, "Fire");
		fire.danger = SpawnDanger(fire, "Major", "Normal");
		gc.audioHandler.Play(fire, "FireStart");
		return fire;
	}

	public Gas SpawnGas(GasVent gasVent, Vector3 pos, List<string> contents, Agent causer)
	{
		GameObject go = Build("Gas", new Vector3(pos.x, pos.y, 0f), "Gas");
		go.layer = 2;
		Body(go).isKinematic = true;
		Collider<CircleCollider2D>(go, true).radius = 1.6f;
		Gas gas = go.AddComponent<Gas>();
		Activate(go);
		gas.agent = causer;
		gas.contents = new List<string>(contents);
		gas.startingChunk = gasVent != null ? gasVent.startingChunk : ChunkAt(pos);
		SpawnParticleEffect("Gas", pos, 0f, gas.transform);
		return gas;
	}

	public Hole SpawnHole(PlayfieldObject holeMaker, Vector3 pos, Vector3 scale, Quaternion rot, bool permanent)
	{
		GameObject go = Build("Hole", new Vector3(pos.x, pos.y, 0f), "Hole");
		go.transform.rotation = rot;
		go.transform.localScale = scale;
		Body(go).isKinematic = true;
		Collider<BoxCollider2D>(go, true).size = new Vector2(TileInfo.tileSize, TileInfo.tileSize);
		SpriteChild(go, "HoleSprite", new Vector2(TileInfo.tileSize, TileInfo.tileSize));
		GameObject noWalk = Child(go, "NoWalkZone");
		Collider<BoxCollider2D>(noWalk, true).size = new Vector2(TileInfo.tileSize, TileInfo.tileSize);
		NoWalkZone zone = noWalk.AddComponent<NoWalkZone>();
		Hole hole = go.AddComponent<Hole>();
		hole.noWalkZone = zone;
		Activate(go);
		hole.startingChunk = holeMaker != null ? holeMaker.startingChunk : ChunkAt(pos);
		return hole;
	}

	// ----- sound and alarm -----

	public Noise SpawnNoise(Vector3 pos, float volume, PlayfieldObject source, string noiseType)
	{
		return SpawnNoise(pos, volume, source, noiseType, null, false);
	}

	public Noise SpawnNoise(Vector3 pos, float volume, PlayfieldObject source, string noiseType, Agent causer)
	{
		return SpawnNoise(pos, volume, source, noiseType, causer, false);
	}

	// A noise in the world (a door answers the knocks it finds in gc.noiseDic), heard by those near; it goes away by itself.
	public Noise SpawnNoise(Vector3 pos, float volume, PlayfieldObject source, string noiseType, Agent causer, bool hitNoise)
	{
		GameObject go = Build("Noise", new Vector3(pos.x, pos.y, 0f), "Noise");
		go.layer = 2;
		Noise noise = go.AddComponent<Noise>();
		Activate(go);
		noise.SetupNoise(go.transform.position, volume, source, noiseType, causer, hitNoise);
		return noise;
	}

	public Danger SpawnDanger(PlayfieldObject source, string dangerType, string dangerSize)
	{
		return SpawnDanger(source, dangerType, dangerSize, null);
	}

	// An area that agents avoid and flee from (a fire, a gun being fired, a hole).
	public Danger SpawnDanger(PlayfieldObject source, string dangerType, string dangerSize, Agent target)
	{
		Vector3 pos = source != null ? source.transform.position : Vector3.zero;
		GameObject go = Build("Danger", new Vector3(pos.x, pos.y, 0f), "Danger");
		go.layer = 2;
		// A body of its own: the zone sits on its owner (a fire) without becoming part of the
		// owner's body, whose scripts would take the zone's touches for their own.
		Body(go).isKinematic = true;
		Collider<BoxCollider2D>(go, true);
		go.AddComponent<GraphUpdateScene>();
		Danger danger = go.AddComponent<Danger>();
		Activate(go);
		danger.SetupDanger(source, dangerType, dangerSize, target);
		return danger;
	}

	// Dangers placed while the level loads wait for it, then update the pathing penalties they set.
	public IEnumerator UpdateDangerAfterLoad(Danger danger)
	{
		while (!gc.loadComplete)
			yield return null;
		yield return null;
		if (danger != null)
		{
			danger.graphUpdateScene.Apply();
			gc.tileInfo.RefreshPenalties(danger.tr.position);
		}
	}

	public BombFalling SpawnBombFalling(Vector3 pos, string bombType)
	{
		GameObject go = Build("BombFalling", new Vector3(pos.x, pos.y, 0f), "BombFalling");
		Sprite(Child(go, "BombShadow"));
		Sprite(Child(go, "BombSprite"));
		BombFalling bomb = go.AddComponent<BombFalling>();
		Activate(go);
		bomb.bombType = bombType;
		return bomb;
	}

	// ----- lights and effects (only shown) -----

	public LightTemp SpawnLightTemp(Vector3 pos, PlayfieldObject source, string lightType)
	{
		GameObject go = Build("LightTemp(Clone)", new Vector3(pos.x, pos.y, -0.5f), "LightTemp");
		go.AddComponent<Light>();
		go.AddComponent<Animator>();
		GameObject lightSprite = Child(go, "LightSprite");
		lightSprite.AddComponent<MeshRenderer>();
		lightSprite.AddComponent<Light2D.LightSprite>();
		LightTemp light = go.AddComponent<LightTemp>();
		Activate(go);
		light.lightType = lightType;
		if (source != null && (lightType == "Lamp" || lightType == "Fire"))
			light.tr.SetParent(source.tr);
		else
			light.tr.SetParent(gc.lightsNest.transform);
		light.SetupLight();
		if (lightType == "Explosion" || lightType == "GunFlash")
			light.StartCoroutine(FadeLightLater(light, 0.1f));
		return light;
	}

	IEnumerator FadeLightLater(LightTemp light, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (light != null)
			light.LightFade();
	}

	public GameObject SpawnParticleEffect(string particleType, Vector3 pos)
	{
		return SpawnParticleEffect(particleType, pos, 0f, null);
	}

	public GameObject SpawnParticleEffect(string particleType, Vector3 pos, float rotation)
	{
		return SpawnParticleEffect(particleType, pos, rotation, null);
	}

	// A particle effect: kept by the ones that last (fire, smoke) and gone after a moment otherwise.
	public GameObject SpawnParticleEffect(string particleType, Vector3 pos, float rotation, Transform follow)
	{
		GameObject go = Build(particleType, pos, "ParticleEffect");
		go.transform.rotation = Quaternion.Euler(0f, 0f, rotation);
		go.AddComponent<ParticleSystem>();
		ParticleEffect effect = go.AddComponent<ParticleEffect>();
		Activate(go);
		go.transform.SetParent(gc.particleEffectsNest.transform);
		bool lasting = particleType.StartsWith("Fire") || particleType == "Smoke" || particleType == "Gas" || particleType == "BulletFire" || particleType == "BulletGhostBlaster" || particleType.StartsWith("SecurityCamBeam") || particleType == "MeleeTrail";
		effect.SetupParticleEffect(lasting ? -1f : 2f, follow);
		return go;
	}

	// The icon over an object's head telling its state (a loud machine, music notes ...).
	public void SpawnStateIndicator(PlayfieldObject myObject, string indicatorType)
	{
		if (myObject.stateIndicator == null)
		{
			GameObject go = Build("StateIndicator", myObject.tr.position + new Vector3(0f, 0.64f, 0f), "StateIndicator");
			Sprite(go);
			StateIndicator indicator = go.AddComponent<StateIndicator>();
			Activate(go);
			go.transform.SetParent(myObject.tr);
			myObject.stateIndicator = indicator;
		}
		myObject.stateIndicator.StateIndicatorOn(myObject, indicatorType);
	}

	// A short text shown over an object: damage numbers, "Out of ammo", a used item's name.
	public void SpawnStatusText(PlayfieldObject myObject, string textType, string text)
	{
		Vector3 pos = myObject != null ? myObject.tr.position + new Vector3(0f, 0.48f, 0f) : Vector3.zero;
		GameObject go = Build("StatusText", pos, "StatusText");
		Text uiText = go.AddComponent<Text>();
		StatusText statusText = go.AddComponent<StatusText>();
		statusText.text = uiText;
		Activate(go);
		statusText.Setup(myObject, textType, text);
		if (gc.worldSpaceGUI != null)
			go.transform.SetParent(gc.worldSpaceGUI.transform);
	}

	// A short animation on the GUI (an item icon moving into a slot): shown for a moment.
	public void SpawnUIAnim(string animType, Vector3 pos, Sprite sprite, MainGUI myGUI)
	{
		GameObject go = Build("UIAnim" + animType, pos, "UIAnim");
		Image image = go.AddComponent<Image>();
		image.sprite = sprite;
		go.AddComponent<Animator>();
		Activate(go);
		if (myGUI != null)
			go.transform.SetParent(myGUI.transform);
		go.GetComponent<Animator>().Play(animType);
		Destroy(go, 0.5f);
	}

	// Tints an object for the level's lighting: lit objects take the lit material, others the plain one.
	public void SetLighting(PlayfieldObject myObject)
	{
		if (myObject == null || myObject.spr == null)
			return;
		MeshRenderer renderer = myObject.spr.GetComponent<MeshRenderer>();
		if (renderer == null)
			return;
		if (myObject is Agent)
			renderer.sharedMaterial = agentsMaterial;
		else if (myObject is Item)
			renderer.sharedMaterial = itemsMaterial;
		else
			renderer.sharedMaterial = objectRealsMaterial;
		myObject.spr.color = gc.lightingType == "None" ? Color.white : new Color(0.9f, 0.9f, 0.9f, 1f);
	}
}
