/*
 * Runs a door on the level: its setup after loading, opening and closing, locking, detonator
 * traps, prison release, and the rules for when AI agents may pass through it. Start fixes the
 * door's type, name, hitbox and light obstacle, then coroutines wait one frame or until
 * gc.loadComplete before they inspect neighbouring tiles for walls and bars, mark the tile as a
 * door wall and perhaps make a locked door Hard. Players go through Interact, DetermineButtons and
 * PressedButton, and timed actions finish in FinishedOperating, while AI agents reach OpenDoor
 * through ObjectCollide. OpenDoor and CloseDoor keep open, the collider, pathfinding tag, tile
 * wallSide and light obstacle in step, and each sets a 0.25 second doorCooldown that Update counts
 * down. The static freerAgent, playerFreed and freedPrisoners are shared by all doors, and
 * LateUpdate turns them into skill points.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class Door : ObjectReal
{
	/// <summary>
	/// Trigger object beside the door: a player standing in its trigger can open a locked door by
	/// hand in Interact, knock noises are placed on it, Start widens it on indoor unlocked doors,
	/// and it is destroyed with the door.
	/// </summary>
	public ObjectReal doorHelper;
	public ObjectReal doorHelper2;
	public bool locked;
	/// <summary>
	/// Set by Lock and PlaceDetonatorInitial and never cleared in this class, so an outside door
	/// that was once locked keeps graph tag 8 on later opens and closes even after it is unlocked.
	/// </summary>
	public bool wasLocked;
	public bool open;
	public bool outsideDoor;
	/// <summary>
	/// Set by PlaceDetonatorInitial; while true, Interact only shows buttons, DetermineButtons
	/// offers nothing but the disarm attempt, and Start gives the door its armed name.
	/// </summary>
	public bool placedDetonatorInitial;
	public Agent distributedKey;
	/// <summary>
	/// Above zero, Lock and CloseDoor use graph tag 5 instead of 4, and closing the locked door
	/// calls PlaceInPrison.
	/// </summary>
	public int prisonDoor;
	public bool prisonWallDown;
	public bool doorPaused;
	/// <summary>
	/// Set when a player or a null agent opens the door; after that, ObjectCollide lets outsiders
	/// through a DoorNoEntry door.
	/// </summary>
	public bool noEntryCleared;
	public GameObject lightObstacle;
	public string doorType;
	/// <summary>
	/// Shared by all doors: the agent credited with the latest prison release. OpenDoor and
	/// DestroyMe set it before FreeFromPrison, FreeAgentSpecialCases may replace it with a player,
	/// and LateUpdate gives it the skill points.
	/// </summary>
	public static Agent freerAgent;
	public static bool playerFreed;
	/// <summary>
	/// Starts at -1 so the first open or close is allowed at once. Each open or close sets it to
	/// 0.25, and Interact, ObjectCollide and ObjectCollideStay act only once Update has counted it
	/// down to zero or below.
	/// </summary>
	public float doorCooldown = -1f;
	public bool openingOwnCheck;
	public Agent doorDetonatorAgent;
	public bool hasDetonator;
	public tk2dSprite attachmentImage;
	public bool hasLightObstacle;
	/// <summary>
	/// Count of prisoners released since the last LateUpdate of any door, shared by all doors.
	/// </summary>
	public static int freedPrisoners;
	/// <summary>
	/// When true, opening, closing and unlocking skip gc.OwnCheck and the delayed check.
	/// </summary>
	public bool boughtKeyInChunk;
	/// <summary>
	/// Set by HardIfBars when bars sit next to the door; MakeDoorHard then makes the door Hard
	/// whatever the random roll or quest state.
	/// </summary>
	private bool doorMustBeHard;
	/// <summary>
	/// Buffer reused by OverlapCircleNonAlloc in ObjectCollide, so no array is allocated per
	/// collision; hits beyond its 100 slots are not reported.
	/// </summary>
	private Collider2D[] hitsAlloc;

	/// <summary>
	/// Sets the flags before Start runs. The door begins with a light obstacle and without shadow
	/// or interest; SetLightObstacleStuff and PlaceDetonatorInitial may change that later.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		noShadow = true;
		noInterest = true;
		hasLightObstacle = true;
		hitsAlloc = new Collider2D[100];
		collidersDontDisappear = true;
	}

	protected override void Start()
	{
		base.Start();
		distributedKey = null;
		doorDetonatorAgent = null;
		attachmentImage = tr.FindChild("AttachmentImage").GetComponent<tk2dSprite>();
		attachmentImage.transform.position = new Vector3(tr.position.x, tr.position.y, objectSprite.tr.position.z - 0.0001f);
		graphUpdateScene.modifyTag = true;
		// An empty type becomes Normal. Normal and DoorNoEntry doors break at 30 damage and keep
		// damage accumulation, while every other type needs 50 from one hit with accumulation off.
		if (doorType == string.Empty)
		{
			doorType = "Normal";
		}
		if (doorType == "Normal" || doorType == "DoorNoEntry")
		{
			damageThreshold = 30;
		}
		else
		{
			damageAccumulates = false;
			damageThreshold = 50;
		}
		if (direction == "N" || direction == "S")
		{
			customShadow = true;
		}
		// Must run before the Hideout check below, which reads outsideDoor.
		DetermineIfOutsideDoor();
		// An unlocked, unarmed Normal door on the outside of a Hideout chunk becomes a DoorNoEntry
		// door. E and W facing doors take the sprite with the NS suffix.
		if (doorType == "Normal" && outsideDoor && startingChunkReal.description == "Hideout" && !locked && !hasDetonator)
		{
			string spriteSuffix = string.Empty;
			if (direction == "E" || direction == "W")
			{
				spriteSuffix = "NS";
			}
			spr.SetSprite("DoorNoEntry" + spriteSuffix);
			doorType = "DoorNoEntry";
		}
		// Name precedence: armed comes before locked, and locked before no-entry. Hard doors skip
		// the locked name because MakeDoorHard sets their name.
		if (placedDetonatorInitial)
		{
			objectRealRealName = gc.nameDB.GetName(objectName, "Object") + " " + gc.nameDB.GetName("DoorArmed", "Object");
			objectRealRealName2 = gc.nameDB.GetName(objectName, "Object") + "\n" + gc.nameDB.GetName("DoorArmed", "Object");
		}
		else if (doorType != "Hard" && locked)
		{
			objectRealRealName = gc.nameDB.GetName(objectName, "Object") + " " + gc.nameDB.GetName("DoorLocked", "Object");
			objectRealRealName2 = gc.nameDB.GetName(objectName, "Object") + "\n" + gc.nameDB.GetName("DoorLocked", "Object");
		}
		else if (doorType == "DoorNoEntry")
		{
			objectRealRealName = gc.nameDB.GetName(objectName, "Object") + " " + gc.nameDB.GetName("DoorNoEntry", "Object");
			objectRealRealName2 = gc.nameDB.GetName(objectName, "Object") + "\n" + gc.nameDB.GetName("DoorNoEntry", "Object");
			// Only no-entry doors on the outside get tag 8 at startup; graphUpdateScene.Apply is
			// not called here.
			if (outsideDoor)
			{
				graphUpdateScene.setTag = 8;
			}
		}
		noStrikesIfDestroyed = true;
		lightObstacle = tr.FindChild("LightObstacle").gameObject;
		// E and W doors get a tall hitbox and an obstacle shifted 0.24 along x; N and S doors get
		// a wide hitbox and an obstacle at local y 0.54. Both then wait one frame for the wall
		// check.
		if (direction == "E" || direction == "W")
		{
			objectSprite.objectHitbox.size = new Vector2(0.56f, 1.04f);
			lightObstacle.transform.position = new Vector3(lightObstacle.transform.position.x, lightObstacle.transform.position.y - 0.3f, lightObstacle.transform.position.z);
			lightObstacle.transform.position = new Vector3(transform.position.x + 0.24f, lightObstacle.transform.position.y, lightObstacle.transform.position.z);
			lightObstacle.transform.localScale = new Vector3(0.4f, 1.14f, 1f);
			StartCoroutine(SetLightObstacleStuff());
		}
		else
		{
			objectSprite.objectHitbox.size = new Vector2(0.64f, 0.56f);
			lightObstacle.transform.position = new Vector3(lightObstacle.transform.position.x, lightObstacle.transform.position.y - 0.36f + 0.25f, lightObstacle.transform.position.z);
			lightObstacle.transform.localScale = new Vector3(1.5f, 1.2f, 1f);
			lightObstacle.transform.localScale = new Vector3(1.1f, 0.2f, 1f);
			lightObstacle.transform.localPosition = new Vector3(0f, 0.54f, 0f);
			StartCoroutine(SetLightObstacleStuff());
		}
		StartCoroutine(SetDoorAsWall());
		// On indoor unlocked doors the helper moves onto doorHelper2's offset along the door's
		// axis and doubles in size along that axis. For an N or S door, x is set to 0, y is copied
		// from doorHelper2 and the y scale becomes 2.
		if (!outsideDoor && !locked)
		{
			if (direction == "N" || direction == "S")
			{
				doorHelper.tr.localPosition = new Vector3(0f, doorHelper2.tr.localPosition.y, 0f);
				doorHelper.tr.localScale = new Vector3(1f, 2f, 1f);
			}
			else
			{
				doorHelper.tr.localPosition = new Vector3(doorHelper2.tr.localPosition.x, 0f, 0f);
				doorHelper.tr.localScale = new Vector3(2f, 1f, 1f);
			}
		}
		if (doorType != "Hard")
		{
			StartCoroutine(HardIfBars());
		}
	}

	/// <summary>
	/// Waits one frame so objects nearby have spawned, then looks 0.64 away in each of the four
	/// directions for a Bars object. The flag it sets only matters if MakeDoorHard runs after it.
	/// </summary>
	public IEnumerator HardIfBars()
	{
		yield return null;
		if (gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x, tr.position.y + 0.64f), "ObjectReal", "Bars") || gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x, tr.position.y - 0.64f), "ObjectReal", "Bars") || gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x + 0.64f, tr.position.y), "ObjectReal", "Bars") || gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x - 0.64f, tr.position.y), "ObjectReal", "Bars"))
		{
			doorMustBeHard = true;
		}
	}

	/// <summary>
	/// After one frame, tints the obstacle sprite and looks 0.48 away on each side for a wall. A
	/// door with no wall on any side loses its light obstacle and gains a shadow, and because
	/// hasLightObstacle becomes false, OpenDoor and CloseDoor stop toggling it.
	/// </summary>
	public IEnumerator SetLightObstacleStuff()
	{
		yield return null;
		lightObstacle.transform.GetChild(0).GetComponent<Light2D.LightObstacleSprite>().Color = new Color32(0, 0, 0, 0);
		lightObstacle.transform.GetChild(0).GetComponent<Light2D.LightObstacleSprite>().AdditiveColor = new Color32(128, 128, 128, 79);
		Vector3 checkSidesN = new Vector3(tr.position.x, tr.position.y + 0.48f, tr.position.z);
		Vector3 checkSidesS = new Vector3(tr.position.x, tr.position.y - 0.48f, tr.position.z);
		Vector3 checkSidesE = new Vector3(tr.position.x + 0.48f, tr.position.y, tr.position.z);
		Vector3 checkSidesW = new Vector3(tr.position.x - 0.48f, tr.position.y, tr.position.z);
		if (!gc.tileInfo.IsOverlapping(checkSidesN, "Wall") && !gc.tileInfo.IsOverlapping(checkSidesS, "Wall") && !gc.tileInfo.IsOverlapping(checkSidesE, "Wall") && !gc.tileInfo.IsOverlapping(checkSidesW, "Wall"))
		{
			lightObstacle.SetActive(false);
			hasLightObstacle = false;
			noShadow = false;
		}
	}

	/// <summary>
	/// Waits for the level to finish loading, then marks the door's tile with wallSide "Door",
	/// removes lone door shadows at its cell and rebuilds the shadow tilemap. OpenDoor clears
	/// wallSide and CloseDoor sets it again.
	/// </summary>
	public IEnumerator SetDoorAsWall()
	{
		while (!gc.loadComplete)
		{
			yield return null;
		}
		TileData tileData = gc.tileInfo.GetTileData(tr.position);
		tileData.wallSide = "Door";
		gc.tileInfo.DestroyDoorAloneShadows(tileData.posX, tileData.posY);
		gc.tileInfo.tilemapShadows.Build();
	}

	/// <summary>
	/// After loading, picks "Yes" or something else from the random table named after the scenario
	/// difficulty, for example "DoorIsHard2" for difficulty 2. Non-prison doors in quested chunks
	/// are forced to "No", but doorMustBeHard still wins. A Hard door is fireproof, breaks only
	/// from 50 damage in one hit and stops followers being sent to attack it.
	/// </summary>
	public IEnumerator MakeDoorHard()
	{
		while (!gc.loadComplete)
		{
			yield return null;
		}
		int myDifficulty = gc.FindScenarioDifficulty(this);
		string hardChoice = gc.rnd.RandomSelect("DoorIsHard" + myDifficulty, "Others");
		if (startingChunkReal.quested && prisonDoor == 0)
		{
			hardChoice = "No";
		}
		if (hardChoice == "Yes" || doorMustBeHard)
		{
			doorType = "Hard";
			cantMakeFollowersAttack = true;
			string spriteSuffix = string.Empty;
			if (direction == "E" || direction == "W")
			{
				spriteSuffix = "NS";
			}
			spr.SetSprite("DoorHardLocked" + spriteSuffix);
			damageAccumulates = false;
			damageThreshold = 50;
			fireProof = true;
			objectRealRealName = gc.nameDB.GetName(objectName, "Object") + " " + gc.nameDB.GetName("DoorHardLocked", "Object");
			objectRealRealName2 = gc.nameDB.GetName(objectName, "Object") + "\n" + gc.nameDB.GetName("DoorHardLocked", "Object");
		}
	}

	/// <summary>
	/// The door counts as outside if any tile 0.64 away in the four directions is not indoors. This
	/// only ever sets the flag, never clears it.
	/// </summary>
	public void DetermineIfOutsideDoor()
	{
		if (!gc.tileInfo.IsIndoors(new Vector3(tr.position.x, tr.position.y + 0.64f, tr.position.z)) || !gc.tileInfo.IsIndoors(new Vector3(tr.position.x, tr.position.y - 0.64f, tr.position.z)) || !gc.tileInfo.IsIndoors(new Vector3(tr.position.x + 0.64f, tr.position.y, tr.position.z)) || !gc.tileInfo.IsIndoors(new Vector3(tr.position.x - 0.64f, tr.position.y, tr.position.z)))
		{
			outsideDoor = true;
		}
	}

	/// <summary>
	/// An open door closes unless its cooldown is running or another agent stands in it. A closed,
	/// unlocked and unarmed door opens. Locked or armed doors show buttons instead, except that an
	/// agent inside doorHelper's trigger on a levelShape 0 level, outside Tutorial and HomeBase,
	/// opens a locked door without any tool.
	/// </summary>
	public override void Interact(Agent agent)
	{
		base.Interact(agent);
		if (open)
		{
			if (doorCooldown <= 0f && !DoorBlocked())
			{
				CloseDoor(agent);
			}
			StopInteraction();
		}
		else
		{
			Agent interactor = interactingAgent;
			if (locked && !placedDetonatorInitial)
			{
				if (agent.interactionHelper.TriggerList.Contains(doorHelper.tr.FindChild("ObjectSprite").gameObject) && gc.levelShape == 0 && gc.levelType != "Tutorial" && gc.levelType != "HomeBase")
				{
					if (!open)
					{
						if (doorCooldown <= 0f)
						{
							OpenDoor(agent);
						}
						StopInteraction();
					}
					else if (open)
					{
						if (doorCooldown <= 0f && !DoorBlocked())
						{
							CloseDoor(agent);
						}
						StopInteraction();
					}
				}
				else
				{
					ShowObjectButtons();
				}
			}
			else if (placedDetonatorInitial)
			{
				ShowObjectButtons();
			}
			else
			{
				if (doorCooldown <= 0f)
				{
					OpenDoor(agent);
				}
				StopInteraction();
			}
			// A locked door that offers no buttons makes the agent say it cannot open it.
			if (buttons.Count == 0 && locked)
			{
				interactor.SayDialogue("CantOpenDoor");
			}
		}
		if (gc.levelType == "Tutorial")
		{
			gc.tutorial.InteractedDoor();
		}
	}

	/// <summary>
	/// buttons and buttonsExtra are parallel lists, so every Add to one has a matching Add to the
	/// other. An armed door returns early with only the disarm attempt, labelled " (50%)" by
	/// FindDisarmPercentage.
	/// </summary>
	public override void DetermineButtons()
	{
		base.DetermineButtons();
		if (placedDetonatorInitial)
		{
			buttons.Add("AttemptDisarmDoorDetonator");
			buttonsExtra.Add(" (" + FindDisarmPercentage() + "%)");
			return;
		}
		if (prisonObject == 0 && gc.levelShape == 0 && gc.levelType != "Tutorial" && gc.levelType != "HomeBase")
		{
			buttons.Add("Knock");
			buttonsExtra.Add(string.Empty);
		}
		// A key matches by its chunk list, or by its sector list when the door's sector is not 0.
		// Each matching item adds its own UseKey button, and any match hides the skeleton key,
		// lockpick and crowbar options.
		bool hasKey = false;
		foreach (InvItem invItem in interactingAgent.inventory.InvItemList)
		{
			if ((invItem.invItemName == "Key" || invItem.invItemName == "KeyCard") && (invItem.chunks.Contains(startingChunk) || (invItem.sectors.Contains(startingSector) && startingSector != 0)))
			{
				buttons.Add("UseKey");
				buttonsExtra.Add(string.Empty);
				hasKey = true;
			}
		}
		if (!hasKey && interactingAgent.inventory.HasItem("SkeletonKey"))
		{
			buttons.Add("UseSkeletonKey");
			buttonsExtra.Add(string.Empty);
			hasKey = true;
		}
		if (!hasKey && interactingAgent.inventory.HasItem("Lockpick"))
		{
			buttons.Add("UseLockpick");
			buttonsExtra.Add(" (" + interactingAgent.inventory.FindItem("Lockpick").invItemCount + ")");
		}
		if (!hasKey && interactingAgent.inventory.HasItem("Crowbar"))
		{
			buttons.Add("UseCrowbar");
			// The "-30" label shows the amount FinishedOperating subtracts for one crowbar use.
			buttonsExtra.Add(" (" + interactingAgent.inventory.FindItem("Crowbar").invItemCount + ") -30");
		}
		if (interactingAgent.inventory.HasItem("DoorDetonator") && !hasDetonator)
		{
			buttons.Add("PlaceDetonator");
			buttonsExtra.Add(" (" + interactingAgent.inventory.FindItem("DoorDetonator").invItemCount + ")");
		}
	}

	/// <summary>
	/// Lockpick, crowbar, detonator and disarm all start a 2 second Operating bar, and
	/// FinishedOperating applies the result. Disarm passes a null item so that FinishedOperating
	/// takes its disarm branch.
	/// </summary>
	public override void PressedButton(string buttonText)
	{
		base.PressedButton(buttonText);
		switch (buttonText)
		{
		case "Knock":
			KnockOnDoor(interactingAgent);
			StopInteraction();
			break;
		case "Unlock":
			ShowUseOn("Unlock");
			break;
		case "PlaceDetonator":
			StartCoroutine(Operating(interactingAgent, interactingAgent.inventory.FindItem("DoorDetonator"), 2f, true, "PlacingDetonator"));
			break;
		case "UseKey":
		{
			// Loops over a copy of the inventory list, so the list can change during the loop
			// without breaking the enumeration.
			foreach (InvItem invItem in interactingAgent.inventory.InvItemList.ToArray())
			{
				// The first matching key found loses this chunk, sector and description and is
				// spent; the others are kept.
				if ((invItem.invItemName == "Key" || invItem.invItemName == "KeyCard") && (invItem.chunks.Contains(startingChunk) || (invItem.sectors.Contains(startingSector) && startingSector != 0)))
				{
					invItem.chunks.Remove(startingChunk);
					invItem.sectors.Remove(startingSector);
					invItem.contents.Remove(startingChunkReal.description);
					playerInvDatabase.SubtractFromItemCount(invItem, 1);
					Unlock();
					OpenDoor(interactingAgent);
					StopInteraction();
					break;
				}
			}
			break;
		}
		case "UseLockpick":
			StartCoroutine(Operating(interactingAgent, interactingAgent.inventory.FindItem("Lockpick"), 2f, true, "Unlocking"));
			break;
		case "UseCrowbar":
			StartCoroutine(Operating(interactingAgent, interactingAgent.inventory.FindItem("Crowbar"), 2f, true, "Unlocking"));
			break;
		case "UseSkeletonKey":
			Unlock();
			OpenDoor(interactingAgent);
			StopInteraction();
			break;
		case "AttemptDisarmDoorDetonator":
			StartCoroutine(Operating(interactingAgent, null, 2f, true, "DisarmingDetonator"));
			break;
		default:
			StopInteraction();
			break;
		}
	}

	/// <summary>
	/// 75% of calls leave the door alone. The other 25% arm it, unless its chunk is quested.
	/// </summary>
	public void DetonatorOrNo()
	{
		if (gc.percentChance(75))
		{
		}
		else if (!startingChunkReal.quested)
		{
			PlaceDetonatorInitial();
		}
	}

	/// <summary>
	/// Each percentChance call is an independent roll. In a non-quested chunk the outcomes are: 50%
	/// nothing, 25% locked and maybe made Hard, 25% armed. A quested chunk always gets nothing.
	/// </summary>
	public void LockOrDetonatorOrNo()
	{
		if (gc.percentChance(50))
		{
		}
		else if (gc.percentChance(50) && !startingChunkReal.quested)
		{
			Lock();
			StartCoroutine(MakeDoorHard());
		}
		else if (!startingChunkReal.quested)
		{
			PlaceDetonatorInitial();
		}
	}

	/// <summary>
	/// 75% locked and maybe Hard, 25% armed, whatever the quest state; MakeDoorHard still keeps
	/// quested non-prison doors from becoming Hard. Lock sets the plain locked sprite first, and
	/// the Hard sprite from MakeDoorHard replaces it later.
	/// </summary>
	public void LockOrDetonator()
	{
		if (gc.percentChance(75))
		{
			Lock();
			StartCoroutine(MakeDoorHard());
		}
		else
		{
			PlaceDetonatorInitial();
		}
	}

	public void ToggleLock()
	{
		if (locked)
		{
			Unlock();
		}
		else
		{
			Lock();
		}
	}

	/// <summary>
	/// Sets the pathfinding tag and applies it at once: 5 for prison doors, 4 otherwise. E and W
	/// doors use the sprite with the NS suffix, the same way Start does.
	/// </summary>
	public void Lock()
	{
		locked = true;
		wasLocked = true;
		if (prisonDoor > 0)
		{
			graphUpdateScene.setTag = 5;
			graphUpdateScene.Apply();
		}
		else
		{
			graphUpdateScene.setTag = 4;
			graphUpdateScene.Apply();
		}
		if (direction == "N" || direction == "S")
		{
			spr.SetSprite(spr.GetSpriteIdByName("DoorLocked"));
		}
		else if (direction == "E" || direction == "W")
		{
			spr.SetSprite(spr.GetSpriteIdByName("DoorLockedNS"));
		}
		objectRealRealName = gc.nameDB.GetName(objectName, "Object") + " " + gc.nameDB.GetName("DoorLocked", "Object");
		objectRealRealName2 = gc.nameDB.GetName(objectName, "Object") + "\n" + gc.nameDB.GetName("DoorLocked", "Object");
	}

	/// <summary>
	/// Only a closed prison door's tag changes here, to 2; other doors keep their tag until they
	/// next open or close. A Hard door keeps its Hard sprite and name after unlocking.
	/// </summary>
	public void Unlock()
	{
		locked = false;
		if (prisonDoor > 0 && !open)
		{
			graphUpdateScene.setTag = 2;
			graphUpdateScene.Apply();
		}
		if (interactingAgent != null && !boughtKeyInChunk)
		{
			StartCoroutine(delayedOwnCheck(interactingAgent));
		}
		if (direction == "N" || direction == "S")
		{
			if (doorType == "Hard")
			{
				spr.SetSprite(spr.GetSpriteIdByName("DoorHard"));
			}
			else
			{
				spr.SetSprite(spr.GetSpriteIdByName("Door"));
			}
		}
		else if (direction == "E" || direction == "W")
		{
			if (doorType == "Hard")
			{
				spr.SetSprite(spr.GetSpriteIdByName("DoorHardNS"));
			}
			else
			{
				spr.SetSprite(spr.GetSpriteIdByName("DoorNS"));
			}
		}
		if (doorType == "Hard")
		{
			objectRealRealName = gc.nameDB.GetName(objectName, "Object") + " " + gc.nameDB.GetName("DoorHard", "Object");
			objectRealRealName2 = gc.nameDB.GetName(objectName, "Object") + "\n" + gc.nameDB.GetName("DoorHard", "Object");
		}
		else
		{
			objectRealRealName = gc.nameDB.GetName(objectName, "Object");
			objectRealRealName2 = gc.nameDB.GetName(objectName, "Object");
		}
		// Tells the player agent to re-check which items can be used, since the door's locked
		// state has changed.
		gc.playerAgent.checkUseWithItemsAgain = true;
	}

	/// <summary>
	/// Restores the 30-point accumulating damage rule, hides the detonator image, removes interest
	/// and unlocks the door, so a disarmed door is also an unlocked one.
	/// </summary>
	public void Disarm()
	{
		hasDetonator = false;
		placedDetonatorInitial = false;
		damageAccumulates = true;
		damageThreshold = 30;
		attachmentImage.gameObject.SetActive(false);
		noInterest = true;
		RemoveAgentInterests();
		Unlock();
	}

	/// <summary>
	/// Runs gc.OwnCheck 0.1 seconds after the triggering action, then clears openingOwnCheck and
	/// marks the walls dirty.
	/// </summary>
	public IEnumerator delayedOwnCheck(Agent myAgent)
	{
		yield return new WaitForSeconds(0.1f);
		gc.OwnCheck(myAgent, go, "Door", 0);
		openingOwnCheck = false;
		gc.tileInfo.DirtyWalls();
	}

	/// <summary>
	/// Looks for agent sprite colliders within 0.32 of the door. The interacting agent never counts
	/// as blocking; any other agent does.
	/// </summary>
	public bool DoorBlocked()
	{
		Collider2D[] nearby = Physics2D.OverlapCircleAll(tr.position, 0.32f);
		foreach (Collider2D nearbyCollider in nearby)
		{
			if (nearbyCollider.CompareTag("AgentSprite") && nearbyCollider.transform.parent.GetComponent<Agent>() != interactingAgent)
			{
				return true;
			}
		}
		return false;
	}

	public void OpenDoor(Agent myAgent)
	{
		OpenDoor(myAgent, false);
	}

	/// <summary>
	/// An armed door explodes instead of opening and stays shut. The opener is blamed for the
	/// explosion only if its ownerID differs from the door's owner; otherwise DoorDetonatorExplode
	/// falls back to lastHitByAgent.
	/// </summary>
	public void OpenDoor(Agent myAgent, bool remote)
	{
		if (hasDetonator)
		{
			if (myAgent.ownerID != owner)
			{
				doorDetonatorAgent = myAgent;
			}
			DoorDetonatorExplode();
			return;
		}
		// Opening a door that is already open or destroyed does nothing, so the cooldown, noise
		// and ownership checks below run once per real opening.
		if (open)
		{
			return;
		}
		if (destroyed)
		{
			return;
		}
		open = true;
		if (myAgent != null)
		{
			if (myAgent.isPlayer > 0)
			{
				noEntryCleared = true;
			}
		}
		else
		{
			noEntryCleared = true;
		}
		RemoveObjectAgent();
		if (myAgent != null)
		{
			if (myAgent.isPlayer > 0)
			{
				gc.audioHandler.Play(this, "DoorOpen");
			}
			else
			{
				gc.audioHandler.Play(this, "DoorOpenAI");
			}
		}
		else
		{
			gc.audioHandler.Play(this, "DoorOpen");
		}
		// Tag 2 is applied first and then replaced further down with 8 or 0, which is applied
		// again.
		graphUpdateScene.setTag = 2;
		graphUpdateScene.Apply();
		gc.tileInfo.DirtyWalls();
		gc.tileInfo.ToggleDoorAtPosition(tr.position.x, tr.position.y, false);
		StartCoroutine(OpenDoorAnim());
		if (objectShadow != null)
		{
			objectShadow.gameObject.SetActive(false);
		}
		if (objectShadowCustom != null)
		{
			objectShadowCustom.gameObject.SetActive(false);
		}
		// Turning off the collider and letting bullets and melee pass makes the open door
		// physically passable; CloseDoor reverses all three.
		GetComponent<BoxCollider2D>().enabled = false;
		bulletsCanPass = true;
		meleeCanPass = true;
		doorCooldown = 0.25f;
		gc.spawnerMain.SpawnNoise(tr.position, 0.2f, null, null, myAgent);
		// Ownership is checked only for a real, non-remote opener. Prison and no-entry doors also
		// schedule the delayed check, with openingOwnCheck set until it runs.
		if (myAgent != null && !remote && !boughtKeyInChunk)
		{
			gc.OwnCheck(myAgent, go, "Door", 0);
			if ((prisonObject > 0 || doorType == "DoorNoEntry") && interactingAgent != null)
			{
				StartCoroutine(delayedOwnCheck(interactingAgent));
				openingOwnCheck = true;
			}
		}
		if ((wasLocked || doorType == "DoorNoEntry") && outsideDoor)
		{
			graphUpdateScene.setTag = 8;
		}
		else
		{
			graphUpdateScene.setTag = 0;
		}
		graphUpdateScene.Apply();
		// Opening a prison door releases its prisoners, crediting the opener, and unlocks the door
		// if it is still locked.
		if (prisonObject > 0 && !prisonWallDown)
		{
			freerAgent = myAgent;
			FreeFromPrison("Door");
			if (locked)
			{
				Unlock();
			}
		}
		if (hasLightObstacle && lightObstacle.activeSelf)
		{
			lightObstacle.SetActive(false);
		}
		TileData tileData = gc.tileInfo.GetTileData(tr.position);
		tileData.wallSide = string.Empty;
		StopInteraction();
		// A burning door's fire is put out when it opens.
		if (fire != null && !fire.destroying)
		{
			fire.timeLeft = 0f;
			fire.DestroyMe();
		}
		// Agents that were waiting at this door after knocking are released so they can path
		// again.
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			if (gc.agentList[i].blockedByDoor == this)
			{
				gc.agentList[i].blockedByDoor = null;
			}
		}
	}

	public void CloseDoor(Agent myAgent)
	{
		CloseDoor(myAgent, false);
	}

	/// <summary>
	/// Closing a door that is already closed or destroyed does nothing. The noise is spawned only
	/// when a player closes it.
	/// </summary>
	public void CloseDoor(Agent myAgent, bool remote)
	{
		if (!open || destroyed)
		{
			return;
		}
		open = false;
		if (myAgent.isPlayer > 0)
		{
			gc.audioHandler.Play(this, "DoorClose");
		}
		else
		{
			gc.audioHandler.Play(this, "DoorCloseAI");
		}
		if (prisonDoor > 0 && locked)
		{
			graphUpdateScene.setTag = 5;
			graphUpdateScene.Apply();
		}
		else if (locked)
		{
			graphUpdateScene.setTag = 4;
			graphUpdateScene.Apply();
		}
		gc.tileInfo.DirtyWalls();
		StartCoroutine(CloseDoorAnim());
		if (objectShadow != null)
		{
			objectShadow.gameObject.SetActive(true);
		}
		if (objectShadowCustom != null)
		{
			objectShadowCustom.gameObject.SetActive(true);
		}
		GetComponent<BoxCollider2D>().enabled = true;
		bulletsCanPass = false;
		meleeCanPass = false;
		doorCooldown = 0.25f;
		if (myAgent.isPlayer > 0)
		{
			gc.spawnerMain.SpawnNoise(tr.position, 0.2f, null, null, myAgent);
		}
		if (myAgent != null && !remote && !boughtKeyInChunk)
		{
			gc.OwnCheck(myAgent, go, "Door", 0);
		}
		// When a locked prison door closes, each agent standing in a prison cell of its own
		// starting chunk whose number matches its prisoner value is reassigned to this door's
		// prisonObject. A prison door then calls PlaceInPrison to re-read every agent's tile.
		if (locked)
		{
			if (prisonObject > 0 && !prisonWallDown)
			{
				for (int i = 0; i < gc.agentList.Count; i++)
				{
					Agent agent = gc.agentList[i];
					TileData tileData = gc.tileInfo.GetTileData(agent.tr.position);
					if (tileData.chunkID == agent.startingChunk && tileData.prison == agent.prisoner && tileData.prison > 0)
					{
						agent.prisoner = prisonObject;
					}
				}
			}
			if (prisonDoor > 0)
			{
				graphUpdateScene.setTag = 5;
				PlaceInPrison();
			}
			else
			{
				graphUpdateScene.setTag = 4;
			}
		}
		else
		{
			// Unlocked doors that were once locked or are no-entry keep tag 8 when outside; all
			// other unlocked doors get tag 2.
			if ((wasLocked || doorType == "DoorNoEntry") && outsideDoor)
			{
				graphUpdateScene.setTag = 8;
			}
			else
			{
				graphUpdateScene.setTag = 2;
			}
		}
		graphUpdateScene.Apply();
		gc.tileInfo.ToggleDoorAtPosition(tr.position.x, tr.position.y, false);
		if (hasLightObstacle)
		{
			lightObstacle.SetActive(true);
		}
		TileData tileData2 = gc.tileInfo.GetTileData(tr.position);
		// Restores the wall marking that SetDoorAsWall first set and OpenDoor cleared.
		tileData2.wallSide = "Door";
	}

	/// <summary>
	/// The knock sound plays only if the knocker isn't already waiting at a door. At most one knock
	/// noise per door exists at a time: a new radius-2 noise at doorHelper is spawned only when no
	/// noise in gc.noiseDic already belongs to doorHelper.
	/// </summary>
	public void KnockOnDoor(Agent myAgent)
	{
		if (!myAgent.blockedByDoor)
		{
			gc.audioHandler.Play(this, "DoorKnock");
		}
		bool knockNoiseExists = false;
		foreach (KeyValuePair<int, Noise> noise in gc.noiseDic)
		{
			Noise value = noise.Value;
			if (value.playfieldObject == doorHelper)
			{
				knockNoiseExists = true;
			}
		}
		if (!knockNoiseExists)
		{
			gc.spawnerMain.SpawnNoise(new Vector3(doorHelper.tr.position.x, doorHelper.tr.position.y, doorHelper.tr.position.z), 2f, doorHelper, "DoorHelper", interactingAgent);
		}
	}

	/// <summary>
	/// Reads the floor tile under every agent in the level and sets its prisoner value to that
	/// tile's prison number. Agents outside prison tiles keep their current value.
	/// </summary>
	public void PlaceInPrison()
	{
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent agent = gc.agentList[i];
			int x;
			int y;
			gc.tileInfo.tilemapFloors.GetTileAtPosition(agent.tr.position, out x, out y);
			if (gc.tileInfo.tileArray[x, y].prison > 0)
			{
				agent.prisoner = gc.tileInfo.tileArray[x, y].prison;
			}
		}
	}

	/// <summary>
	/// Only agents from this door's chunk are touched, and every one of them is activated. Unowned
	/// prisoners of this door escape: they wander far, can leave the level, and a Danger is placed
	/// on the chunk. Owned prisoners are only released. Other objects and items of the same prison
	/// lose their prison number, this door keeps its own, and every matching tile is marked opened.
	/// </summary>
	public void FreeFromPrison(string openedType)
	{
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent agent = gc.agentList[i];
			if (agent.startingChunk != startingChunk)
			{
				continue;
			}
			agent.agentActive = true;
			if (agent.prisoner == prisonObject)
			{
				if (agent.ownerID == 0)
				{
					agent.prisoner = 0;
					agent.prisonEscape = prisonObject;
					agent.cantSleep = true;
					agent.agentActive = true;
					agent.defaultGoal = "WanderFar";
					agent.canGoBetweenLevels = true;
					Danger danger = gc.spawnerMain.SpawnDanger(this, "Prison", "ChunkSizePlus");
					danger.tr.position = startingChunkReal.transform.position;
					if (gc.percentChance(25))
					{
						agent.SayDialogue("PrisonEscape");
					}
					FreeAgentSpecialCases(agent);
					freedPrisoners++;
				}
				else
				{
					agent.prisoner = 0;
				}
			}
		}
		foreach (KeyValuePair<int, ObjectReal> objectPair in gc.objectRealDic)
		{
			ObjectReal otherObject = objectPair.Value;
			if (otherObject.startingChunk == startingChunk && otherObject.prisonObject == prisonObject && otherObject != this)
			{
				otherObject.prisonObject = 0;
			}
		}
		foreach (KeyValuePair<int, Item> itemPair in gc.itemDic)
		{
			Item otherItem = itemPair.Value;
			if (otherItem.startingChunk == startingChunk && otherItem.prisonObject == prisonObject)
			{
				otherItem.prisonObject = 0;
			}
		}
		// Scans the whole tile grid of levelSizeAxis * 16 per side; for example, levelSizeAxis 4
		// means 64 by 64, or 4096 tiles.
		for (int j = 0; j < gc.loadLevel.levelSizeAxis * 16; j++)
		{
			for (int k = 0; k < gc.loadLevel.levelSizeAxis * 16; k++)
			{
				if (gc.tileInfo.tileArray[j, k].prison == prisonObject && gc.tileInfo.tileArray[j, k].chunkID == startingChunk)
				{
					gc.tileInfo.tileArray[j, k].prisonOpened = true;
				}
			}
		}
	}

	/// <summary>
	/// If the freer isn't a player, a freed Gorilla credits player one in single play, or the
	/// nearer player in co-op. If a player freed them, playerFreed is set. Only Gorilla, Gangbanger
	/// and GangbangerB prisoners then join a player whose agentName matches theirs.
	/// </summary>
	public void FreeAgentSpecialCases(Agent myAgent)
	{
		if (freerAgent == null || (freerAgent != gc.playerAgent && freerAgent != gc.playerAgent2))
		{
			if (myAgent.agentName == "Gorilla")
			{
				if (!gc.coopMode)
				{
					freerAgent = gc.playerAgent;
				}
				else if (Vector2.Distance(myAgent.tr.position, gc.playerAgent.tr.position) < Vector2.Distance(myAgent.tr.position, gc.playerAgent2.tr.position))
				{
					freerAgent = gc.playerAgent;
				}
				else
				{
					freerAgent = gc.playerAgent2;
				}
			}
		}
		else
		{
			playerFreed = true;
		}
		if (freerAgent != null)
		{
			Agent agent = null;
			// The party leader is the freer when it is a player of the same kind. Otherwise it is
			// player one if that player matches, or player two in co-op. When both players match,
			// the nearer wins: at distances 3 and 5 it is playerAgent, and on a tie it is
			// playerAgent2.
			if (myAgent.agentName == "Gorilla" || myAgent.agentName == "Gangbanger" || myAgent.agentName == "GangbangerB")
			{
				if (freerAgent.agentName == myAgent.agentName && freerAgent.isPlayer > 0)
				{
					agent = freerAgent;
				}
				else
				{
					if (gc.playerAgent.agentName == myAgent.agentName)
					{
						agent = gc.playerAgent;
					}
					if (gc.coopMode && gc.playerAgent2.agentName == myAgent.agentName)
					{
						if (gc.playerAgent.agentName != myAgent.agentName)
						{
							agent = gc.playerAgent2;
						}
						else if (Vector2.Distance(myAgent.tr.position, gc.playerAgent.tr.position) < Vector2.Distance(myAgent.tr.position, gc.playerAgent2.tr.position))
						{
							agent = gc.playerAgent;
						}
						else
						{
							agent = gc.playerAgent2;
						}
					}
				}
				if (agent != null)
				{
					if (playerFreed)
					{
						myAgent.SayDialogue("Rescue");
					}
					myAgent.relationships.JoinParty(agent);
					myAgent.job = "Follow";
					myAgent.following = agent;
					myAgent.employer = agent;
					myAgent.SetTraversable(string.Empty);
					myAgent.killsForEmployer = 0;
				}
			}
		}
	}

	/// <summary>
	/// Returns true for any item that applies to this door, and acts only when combineType is
	/// "Combine". The key must match specificChunk here, while the buttons match keys by their
	/// chunk and sector lists.
	/// </summary>
	public override bool UseItemOnObject(InvItem item, int slotNum, string combineType, string useOnType)
	{
		if (item.invItemName == "Key" && item.specificChunk == startingChunk)
		{
			if (combineType == "Combine")
			{
				playerInvDatabase.SubtractFromItemCount(item, 1);
				Unlock();
				OpenDoor(interactingAgent);
				StopInteraction();
			}
			return true;
		}
		if (item.invItemName == "SkeletonKey")
		{
			if (combineType == "Combine")
			{
				Unlock();
				OpenDoor(interactingAgent);
				StopInteraction();
			}
			return true;
		}
		if (item.invItemName == "Crowbar")
		{
			if (combineType == "Combine")
			{
				StartCoroutine(Operating(interactingAgent, item, 2f, true, "Unlocking"));
			}
			return true;
		}
		if (item.invItemName == "Lockpick")
		{
			if (combineType == "Combine")
			{
				StartCoroutine(Operating(interactingAgent, item, 2f, true, "Unlocking"));
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only a locked door accepts items. Keys match by their chunk list, or by specificSector when
	/// the door's sector is not 0.
	/// </summary>
	public override bool playerHasUsableItem(InvItem myItem)
	{
		if (locked && (myItem.invItemName == "Lockpick" || myItem.invItemName == "SkeletonKey" || myItem.invItemName == "Crowbar" || myItem.invItemName == "DoorDetonator" || ((myItem.invItemName == "Key" || myItem.invItemName == "KeyCard") && (myItem.chunks.Contains(startingChunk) || (myItem.specificSector == startingSector && startingSector != 0)))))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A disarm attempt rolls FindDisarmPercentage, which is 50. On success the door is disarmed,
	/// opened and points are given. On failure OpenDoor is called while hasDetonator is still true,
	/// so the door explodes.
	/// </summary>
	public override void FinishedOperating()
	{
		if (operatingItem == null)
		{
			if (operatingBarType == "DisarmingDetonator")
			{
				if (gc.percentChance(FindDisarmPercentage()))
				{
					Disarm();
					OpenDoor(operatingAgent);
					operatingAgent.skillPoints.AddPoints("DisarmDetonatorPoints");
					StopInteraction();
				}
				else
				{
					OpenDoor(interactingAgent);
				}
			}
		}
		else
		{
			switch (operatingItem.invItemName)
			{
			case "Lockpick":
				operatingAgent.inventory.SubtractFromItemCount(operatingItem, 1);
				Unlock();
				OpenDoor(operatingAgent);
				operatingAgent.skillPoints.AddPoints("LockpickPoints");
				StopInteraction();
				if (gc.levelType == "Tutorial")
				{
					gc.tutorial.OpenedDoor();
				}
				break;
			case "Crowbar":
				// A crowbar loses 30 from its count per use, while a lockpick loses 1. Both unlock
				// and open the door and give LockpickPoints.
				operatingAgent.inventory.SubtractFromItemCount(operatingItem, 30);
				Unlock();
				operatingAgent.skillPoints.AddPoints("LockpickPoints");
				OpenDoor(operatingAgent);
				StopInteraction();
				break;
			// Placing a detonator spends one, credits the placer and starts a 10 second countdown
			// ticking once a second; countdownReachedZero then explodes the door.
			case "DoorDetonator":
				operatingAgent.inventory.SubtractFromItemCount(operatingItem, 1);
				doorDetonatorAgent = interactingAgent;
				timer = 10f;
				timeCountdownClock = (int)timer;
				InvokeRepeating("TimeCountdown", 0.01f, 1f);
				PlaceDetonator();
				StopInteraction();
				break;
			}
		}
	}

	/// <summary>
	/// Moves the agent's helper 1.28 along its local x, then tests whether the agent and its helper
	/// lie on opposite sides of the door along the door's axis. For example, with an E or W door at
	/// x 10, the agent at 9.5 and the helper at 10.78, it returns true. The call leaves the helper
	/// at that position.
	/// </summary>
	public bool DoorIsInFrontOfAgent(Agent myAgent)
	{
		myAgent.agentHelperTr.localPosition = new Vector3(1.28f, 0f, 0f);
		if (direction == "E" || direction == "W")
		{
			if (myAgent.agentHelperTr.position.x > tr.position.x && myAgent.tr.position.x < tr.position.x)
			{
				return true;
			}
			if (myAgent.agentHelperTr.position.x < tr.position.x && myAgent.tr.position.x > tr.position.x)
			{
				return true;
			}
		}
		else
		{
			if (myAgent.agentHelperTr.position.y > tr.position.y && myAgent.tr.position.y < tr.position.y)
			{
				return true;
			}
			if (myAgent.agentHelperTr.position.y < tr.position.y && myAgent.tr.position.y > tr.position.y)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An initially armed door is locked and tagged 5 whatever prisonDoor is, and becomes of
	/// interest to agents.
	/// </summary>
	public void PlaceDetonatorInitial()
	{
		placedDetonatorInitial = true;
		locked = true;
		wasLocked = true;
		noInterest = false;
		graphUpdateScene.setTag = 5;
		graphUpdateScene.Apply();
		PlaceDetonator();
	}

	/// <summary>
	/// An armed door breaks at 30 accumulated damage. The image offset, +0.08 for N and S or -0.128
	/// for E and W, is added to the image's current local position.
	/// </summary>
	public void PlaceDetonator()
	{
		hasDetonator = true;
		damageAccumulates = true;
		damageThreshold = 30;
		attachmentImage = tr.FindChild("AttachmentImage").GetComponent<tk2dSprite>();
		attachmentImage.gameObject.SetActive(true);
		Vector3 localPosition = attachmentImage.transform.localPosition;
		if (direction == "N" || direction == "S")
		{
			attachmentImage.SetSprite(attachmentImage.GetSpriteIdByName("DoorDetonator"));
			attachmentImage.transform.localPosition = new Vector3(localPosition.x, localPosition.y + 0.08f, localPosition.z);
		}
		else
		{
			attachmentImage.SetSprite(attachmentImage.GetSpriteIdByName("DoorDetonatorEW"));
			attachmentImage.transform.localPosition = new Vector3(localPosition.x, localPosition.y - 0.128f, localPosition.z);
		}
	}

	/// <summary>
	/// A fixed 50, used both for the button label and for the disarm roll.
	/// </summary>
	public int FindDisarmPercentage()
	{
		return 50;
	}

	public override void countdownReachedZero()
	{
		DoorDetonatorExplode();
	}

	/// <summary>
	/// Credits the placer if one is recorded, otherwise the last agent to hit the door, then
	/// forgets the placer. This clears the detonator but leaves locked and placedDetonatorInitial
	/// as they were, and frees prisoners without updating freerAgent.
	/// </summary>
	public void DoorDetonatorExplode()
	{
		Vector3 pos = new Vector3(tr.position.x, tr.position.y + 0.02f, tr.position.z);
		if (doorDetonatorAgent == null)
		{
			doorDetonatorAgent = lastHitByAgent;
		}
		gc.spawnerMain.SpawnExplosion(doorDetonatorAgent, pos, "Big");
		doorDetonatorAgent = null;
		hasDetonator = false;
		attachmentImage.gameObject.SetActive(false);
		if (prisonObject > 0 && !prisonWallDown)
		{
			FreeFromPrison("Door");
		}
	}

	public override void ObjectCollide(PlayfieldObject collidingObject, bool isTrigger)
	{
		base.ObjectCollide(collidingObject, isTrigger);
		// A Robot touching a closed door deals 300 damage, above either threshold, so the door is
		// destroyed or explodes. A burning door passes the agent on to its fire.
		if (collidingObject.CompareTag("Agent"))
		{
			Agent agent = (Agent)collidingObject;
			if (agent.agentName == "Robot" && !open)
			{
				DamagedObject(agent, 300f);
			}
			if (fire != null && !fire.destroying)
			{
				fire.OnTriggerEnter2D(agent.agentCollider);
			}
			else if (!agent.bouncy && agent.pathing > 0)
			{
				// Only AI agents, or players out of control, open doors by walking into them, and
				// only when the cooldown is over. Non-bouncy agents must be pathing. This unlocked
				// branch returns, so the locked branch below never runs for the same touch.
				if ((agent.isPlayer == 0 || agent.outOfControl) && doorCooldown <= 0f && !open && !locked)
				{
					bool letThrough = true;
					// A no-entry door keeps out agents from other chunks unless they are doing
					// their job, are enraged or rioting, or a player has opened the door before.
					// An agent already passing through, as DoorIsInFrontOfAgent reports, still
					// gets through.
					if (doorType == "DoorNoEntry" && startingChunk != agent.startingChunk && agent.brain.Goals[0].goalName != "DoJob" && !noEntryCleared && !agent.enraged && !agent.rioter)
					{
						letThrough = false;
						if (DoorIsInFrontOfAgent(agent))
						{
							letThrough = true;
						}
					}
					if (agent.brain.Goals[0].goalName == "Patrol" && !agent.runBackToPosition && !agent.goBackToPosition)
					{
						letThrough = false;
					}
					if (hasDetonator && !agent.answeringDoor && agent.mostRecentGoal != "FleeDanger")
					{
						letThrough = false;
					}
					if (letThrough)
					{
						OpenDoor(agent);
						doorCooldown = 0.25f;
						// After opening, knock noises at this doorHelper's position are expired.
						foreach (KeyValuePair<int, Noise> noise in gc.noiseDic)
						{
							Noise value = noise.Value;
							if (value.type == "DoorHelper" && value.tr.position == doorHelper.tr.position)
							{
								value.timeLeft = 0f;
							}
						}
					}
					return;
				}
				if ((agent.isPlayer == 0 || agent.outOfControl) && doorCooldown <= 0f && !open && locked)
				{
					int hitCount = 0;
					bool letThrough = false;
					// Through a locked door, an agent of the door's owner and chunk passes if the
					// prison wall is down, if it is not a prisoner and the door has no prison or
					// has tag 4, or if it is this door's prisoner fleeing danger. At a non-prison
					// door, anyone standing within 0.08 of a DoorHelper collider also passes.
					if (owner == agent.ownerID && startingChunk == agent.startingChunk && prisonWallDown)
					{
						letThrough = true;
					}
					else if (owner == agent.ownerID && startingChunk == agent.startingChunk && ((agent.prisoner == 0 && prisonObject == 0) || (agent.prisoner == 0 && graphUpdateScene.setTag == 4) || (prisonObject != 0 && prisonObject == agent.prisoner && agent.mostRecentGoal == "FleeDanger")))
					{
						letThrough = true;
					}
					if (!letThrough && prisonObject == 0)
					{
						hitCount = Physics2D.OverlapCircleNonAlloc(agent.tr.position, 0.08f, hitsAlloc);
						for (int i = 0; i < hitCount; i++)
						{
							Collider2D hit = hitsAlloc[i];
							if (hit.CompareTag("DoorHelper"))
							{
								letThrough = true;
							}
						}
					}
					// Armed doors open only for agents answering the door or fleeing danger.
					if (hasDetonator && !agent.answeringDoor && agent.mostRecentGoal != "FleeDanger")
					{
						letThrough = false;
					}
					if (letThrough)
					{
						OpenDoor(agent);
						doorCooldown = 0.25f;
						foreach (KeyValuePair<int, Noise> noise in gc.noiseDic)
						{
							Noise value = noise.Value;
							if (value.type == "DoorHelper" && value.tr.position == doorHelper.tr.position)
							{
								value.timeLeft = 0f;
							}
						}
					}
					else if (agent.prisoner == 0 && outsideDoor)
					{
						agent.justKnocked = 0.2f;
						KnockOnDoor(agent);
						if (agent.blockedByDoor == null)
						{
							agent.pathing = 0;
							agent.movement.PathStop();
							agent.blockedByDoorTime = 0.01f;
							agent.blockedByDoor = this;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Repeats the entry logic on every stay while a walking agent touches the door and the
	/// cooldown is over, so an agent waiting there tries again after each cooldown.
	/// </summary>
	public override void ObjectCollideStay(PlayfieldObject collidingObject, bool isTrigger)
	{
		base.ObjectCollideStay(collidingObject, isTrigger);
		if (collidingObject.CompareTag("Agent") && doorCooldown <= 0f)
		{
			Agent agent = (Agent)collidingObject;
			if (agent.walking)
			{
				ObjectCollide(agent, false);
			}
		}
	}

	/// <summary>
	/// Hides the hitbox mesh at once; the short wait after it does nothing more.
	/// </summary>
	private IEnumerator OpenDoorAnim()
	{
		objectHitbox.GetComponent<MeshRenderer>().enabled = false;
		yield return new WaitForSeconds(0.02f);
	}

	private IEnumerator CloseDoorAnim()
	{
		objectHitbox.GetComponent<MeshRenderer>().enabled = true;
		yield return new WaitForSeconds(0.02f);
	}

	/// <summary>
	/// Any damage to an armed door explodes it. Otherwise a single hit must reach damageThreshold:
	/// with a threshold of 30, a hit of 30 destroys the door and a hit of 29 does not.
	/// </summary>
	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
		base.DamagedObject(damagerObject, damageAmount);
		if (hasDetonator)
		{
			DoorDetonatorExplode();
		}
		else if (damageAmount >= damageThreshold)
		{
			DestroyMe(damagerObject);
		}
	}

	public override void DestroyMe(PlayfieldObject damagerObject)
	{
		// A locked prison door frees its prisoners before it is destroyed, crediting the last
		// agent that hit it. An armed door explodes as well.
		if (locked && prisonObject > 0 && !prisonWallDown)
		{
			freerAgent = lastHitByAgent;
			FreeFromPrison("Door");
		}
		if (hasDetonator)
		{
			DoorDetonatorExplode();
		}
		Unlock();
		gc.tileInfo.ToggleDoorAtPosition(tr.position.x, tr.position.y, true);
		TileData tileData = gc.tileInfo.GetTileData(tr.position);
		tileData.wallSide = string.Empty;
		// The helpers and light obstacle are destroyed before base.DestroyMe runs.
		doorHelper.DestroyMe();
		doorHelper2.DestroyMe();
		Object.Destroy(lightObstacle);
		base.DestroyMe(damagerObject);
		if (gc.levelType == "Tutorial")
		{
			gc.tutorial.InteractedDoor();
		}
	}

	/// <summary>
	/// Counts the cooldown down in real time while the door isn't paused; 0.25 lasts about 15
	/// frames at 60 frames per second.
	/// </summary>
	private void Update()
	{
		if (!doorPaused && doorCooldown > 0f)
		{
			doorCooldown -= Time.deltaTime;
		}
	}

	/// <summary>
	/// The first door whose LateUpdate runs while the shared counter is above zero pays it out and
	/// resets it. For example, 3 freed prisoners give AddPoints("FreedPrisoner", 3), but only when
	/// a freer is set and playerFreed is true; otherwise the count is dropped.
	/// </summary>
	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (freedPrisoners > 0)
		{
			if (freerAgent != null && playerFreed)
			{
				freerAgent.skillPoints.AddPoints("FreedPrisoner", freedPrisoners);
			}
			freedPrisoners = 0;
		}
	}
}
