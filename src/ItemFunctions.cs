/*
 * Applies the effects of inventory items for an agent. It handles using an item, scaling health
 * gains, adding and removing armor stat bonuses, aiming an item at a world object, and combining
 * two inventory items. Each public method first calls MyStart to cache the global game controller,
 * then picks behaviour by switching on the item's name string. Through that cached controller the
 * methods reach the agent list, the spawner, audio, tile lookups and the list of identified
 * syringes. UseItem hands healing amounts to DetermineHealthChange and slot feedback to
 * UseItemAnim. TargetObject and CombineItems return true for a valid pairing but change state only
 * when combineType is "Combine".
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Pathfinding.Serialization.JsonFx;

public class ItemFunctions
{
	/// <summary>
	/// Cached reference to the global game controller. It stays null until MyStart runs, which is
	/// why every public method calls MyStart before touching it.
	/// </summary>
	private GameController gc;

	/// <summary>
	/// Lazily fills gc from the static GameController.gameController. After the first successful
	/// lookup the null check skips the assignment, so repeated calls are cheap.
	/// </summary>
	public void MyStart ()
	{
		if (gc == null) //find gameController
		{
			gc = GameController.gameController;
		}
	}

	/// <summary>
	/// Runs the effect chosen by the item's name string. A name with no case, or with an empty
	/// case, gets only the usage bookkeeping above the switch. Most consuming cases remove one from
	/// the stack through the item's database and then call UseItemAnim so the inventory slot
	/// animates.
	/// </summary>
	public void UseItem (InvItem item, Agent agent)
	{
		MyStart ();
		// Counts a first use only: the used flag stops the same item from bumping itemsUsed twice.
		// Only player agents (isPlayer > 0) are counted, indexed by their player number. This runs
		// before the switch, so an item whose case refuses below, such as food for a blood
		// drinker, is still marked used.
		if (item.Categories.Contains("Usable") || item.itemType == "Consumable") 
		{
			if (!item.used)
			{
				item.used = true;
				if (agent.isPlayer > 0)
				{
					gc.sessionData.endStats[agent.isPlayer].itemsUsed ++;
				}
			}
		}

		switch (item.invItemName)
		{
		case "AmmoStealer":
			item.invInterface.ShowOrHideTarget (item);
			break;

		case "BaconCheeseburger":
			// Agents with the BloodRestoresHealth trait can't heal from food. They only speak a
			// line, and the item is neither consumed nor animated.
			if (agent.statusEffects.hasTrait ("BloodRestoresHealth"))
			{
				agent.SayDialogue ("OnlyBloodGivesHealth");
			}
			else
			{
				// The healing amount goes through DetermineHealthChange, which can double it or
				// scale it by 1.2, rather than using item.healthChange directly.
				agent.statusEffects.ChangeHealth (DetermineHealthChange (item, agent));
				
				item.database.SubtractFromItemCount (item, 1);
				
				gc.audioHandler.Play (agent, "UseFood");
				
				UseItemAnim (item, agent);
			}
			break;

		case "Banana":
			if (agent.statusEffects.hasTrait ("BloodRestoresHealth"))
			{
				agent.SayDialogue ("OnlyBloodGivesHealth");
			}
			else
			{
				agent.statusEffects.ChangeHealth (DetermineHealthChange (item, agent));
				
				item.database.SubtractFromItemCount (item, 1);
				
				// The peel is handed out after the banana has been counted down, so eating the
				// last banana still yields one BananaPeel.
				item.database.AddItemOrDrop ("BananaPeel", 1);
				
				gc.audioHandler.Play (agent, "UseFood");
				
				UseItemAnim (item, agent);
			}
			break;

		case "Beer":
			if (agent.statusEffects.hasTrait ("BloodRestoresHealth"))
			{
				agent.SayDialogue ("OnlyBloodGivesHealth");
			}
			else
			{
				agent.statusEffects.ChangeHealth (DetermineHealthChange (item, agent));
				
				item.database.SubtractFromItemCount (item, 1);
				
				gc.audioHandler.Play (agent, "UseDrink");
				
				UseItemAnim (item, agent);
			}
			break;

		case "BodyVanisher":
			// Starting at 100 only seeds the comparison. The real reach limit is TileInfo.tileSize
			// in the distance check below.
			float closestDist = 100;
			Agent closestAgent = null;

			for (int i = 0; i < gc.agentList.Count; i ++)
			{
				Agent thatAgent = gc.agentList [i];

				// Only real corpses qualify. Agents that already disappeared, fell into a hole or
				// are only faking death are skipped.
				if (thatAgent.dead && !thatAgent.disappeared && !thatAgent.fellInHole && !thatAgent.fakeDead)
				{
					float dist = Vector2.Distance (agent.tr.position, thatAgent.tr.position);

					// Keeps the nearest corpse that is within one tile. If none is that close,
					// closestAgent stays null and the item is not used up.
					if (dist < TileInfo.tileSize && dist < closestDist)
					{
						closestDist = dist;
						closestAgent = thatAgent;
					}
				}
			}

			if (closestAgent != null)
			{
				closestAgent.statusEffects.Disappear ();
				
				closestAgent.bodyVanished = true;

				gc.spawnerMain.SpawnStateIndicator (closestAgent, "NoAnim");

				gc.spawnerMain.SpawnParticleEffect ("Spawn", closestAgent.tr.position, 0);

				gc.audioHandler.Play (agent, "Spawn");

				item.database.SubtractFromItemCount (item, 1);

				UseItemAnim (item, agent);
			}
			break;

		case "Boombox":
			// Drops one boombox into the world as a separate Item, and the sound, indicator,
			// animation and coroutine all run on that dropped object. SetCantPickUp(true) blocks
			// pickup while it plays.
			Item boombox = agent.inventory.DropItemAmount (item, 1);

			gc.audioHandler.Play (boombox, "Boombox");

			gc.spawnerMain.SpawnStateIndicator (boombox, "MusicNotes");

			boombox.animator.Play ("BoomboxAnim", -1, 0); //start animation

			boombox.SetCantPickUp (true);

			boombox.StartCoroutine (boombox.BoomboxPlay ());
			break;

		case "CardboardBox":
			// Acts as a toggle. The agent enters a box only when not already under one and not
			// invisible; in every other case, including while invisible, ExitBox is called.
			if (!agent.underBox && !agent.invisible)
			{
				agent.statusEffects.EnterBox ();
			}
			else
			{
				agent.statusEffects.ExitBox (false);
			}
			break;
		
		case "CigaretteLighter":
			break;

		case "Cigarettes":
			// Either a CigaretteLighter or a Blowtorch in the same inventory lets the agent smoke,
			// and neither one is consumed.
			if ((item.database.HasItem("CigaretteLighter"))
				||
				(item.database.HasItem("Blowtorch")))
			{
				agent.statusEffects.AddStatusEffect (item.statusEffect);
				
				item.database.SubtractFromItemCount (item, 1);
				
				agent.SayDialogue ("CigaretteSmoked");
				
				UseItemAnim (item, agent);
			}
			else
			{
				agent.SayDialogue ("CigaretteNeedLighter");
			}
			break;

		case "Cocaine":	
			agent.statusEffects.AddStatusEffect (item.statusEffect);
			
			item.database.SubtractFromItemCount (item, 1);
			
			UseItemAnim (item, agent);
			break;

		case "Cocktail":
			// An empty Cocktail does nothing. Otherwise its first content is added to
			// gc.syringesIdentified, which IdentifyWand in CombineItems checks before identifying
			// a syringe.
			if (item.contents.Count > 0)
			{
				item.addStatusEffectFromContents (agent);
				
				gc.syringesIdentified.Add (item.contents[0]);
				
				item.database.SubtractFromItemCount (item, 1);
				
				gc.audioHandler.Play (agent, "UseDrink");
				
				UseItemAnim (item, agent);
			}
			break;

		case "Cologne":
			agent.statusEffects.AddStatusEffect (item.statusEffect);
			
			item.database.SubtractFromItemCount (item, 1);
			
			UseItemAnim (item, agent);
			break;

		case "CritterUpper":
			agent.statusEffects.AddStatusEffect (item.statusEffect);
			
			item.database.SubtractFromItemCount (item, 1);
			
			gc.audioHandler.Play (agent, "UseFood");
			
			UseItemAnim (item, agent);
			break;

		case "Depossessor":
			// When no possession is active, the item fires the agent's special ability. While
			// possessing, it ends the possession instead.
			if (!agent.possessing)
			{
				agent.statusEffects.PressedSpecialAbility ();
			}
			else
			{
				agent.statusEffects.Depossess (item, false);
			}
			break;

		case "ElectroPill":
			agent.statusEffects.AddStatusEffect (item.statusEffect);
			
			item.database.SubtractFromItemCount (item, 1);
			
			gc.audioHandler.Play (agent, "UseFood");
			
			UseItemAnim (item, agent);
			break;

		case "FirstAidKit":
			if (agent.statusEffects.hasTrait ("BloodRestoresHealth"))
			{
				agent.SayDialogue ("OnlyBloodGivesHealth2");
			}
			else
			{
				agent.statusEffects.ChangeHealth (DetermineHealthChange (item, agent));
				
				item.database.SubtractFromItemCount (item, 1);
				
				gc.audioHandler.Play (agent, "Heal");
				
				UseItemAnim (item, agent);
			}
			break;

		case "Flask":
			// Unlike Cocktail, the Flask is never counted down. Its contents are cleared so the
			// same flask remains, and nothing is added to syringesIdentified.
			if (item.contents.Count > 0)
			{
				item.addStatusEffectFromContents (agent);
				item.contents.Clear ();
				gc.audioHandler.Play (agent, "UseDrink");
				UseItemAnim (item, agent);
			}
			break;

		case "FriendPhone":
			item.database.SubtractFromItemCount (item, 1);

			// Spawns exactly two friends. Each is placed by FindLocationNearLocation between 0.32
			// and 0.96 units from the user, hired unofficially and allowed to follow between
			// levels. Each friend is then set to maximum hate toward every agent whose opponent is
			// the user.
			for (int j = 0; j < 2; j ++)
			{
				Agent friend = gc.spawnerMain.SpawnAgent (gc.tileInfo.FindLocationNearLocation (agent.tr.position, agent, 0.32f, 0.96f, true, false), agent, agent.agentName);
				
				friend.agentInteractions.HireUnofficially (friend, agent);
				friend.SayDialogue ("CloneMachineAgent");
				gc.spawnerMain.SpawnParticleEffect ("Spawn", friend.tr.position, 0);
				gc.audioHandler.Play (friend, "Spawn");
				friend.canGoBetweenLevels = true;

				for (int r = 0; r < gc.agentList.Count; r ++)
				{
					Agent otherAgent = gc.agentList [r];

					if (otherAgent.opponent == agent)
					{
						friend.relationships.SetRelHate (otherAgent, Relationships.hateLimit);
					}
				}
			}

			UseItemAnim (item, agent);
			break;

		case "Giantizer":
			agent.statusEffects.AddStatusEffect (item.statusEffect);
			
			item.database.SubtractFromItemCount (item, 1);
			
			gc.audioHandler.Play (agent, "UseFood");
			
			UseItemAnim (item, agent);
			break;

		case "HackingTool":
			if (agent.statusEffects.hasTrait ("NoTechSkill"))
			{
				agent.SayDialogue ("CantUseTech");
			}
			else
			{
				item.invInterface.ShowOrHideTarget (item);
			}
			break;

		case "HamSandwich":
			if (agent.statusEffects.hasTrait ("BloodRestoresHealth"))
			{
				agent.SayDialogue ("OnlyBloodGivesHealth");
			}
			else
			{
				agent.statusEffects.ChangeHealth (DetermineHealthChange (item, agent));
				
				item.database.SubtractFromItemCount (item, 1);
				
				gc.audioHandler.Play (agent, "UseFood");
				
				UseItemAnim (item, agent);
			}
			break;

		case "Haterator":
			item.invInterface.ShowOrHideTarget (item);
			break;

		case "HearingBlocker":
			for (int i = 0; i < gc.agentList.Count; i ++)
			{
				Agent thatAgent = gc.agentList[i];

				// Both player agents are exempt. Every other agent in gc.agentList, including the
				// user's hired allies, receives HearingBlocked.
				if ((thatAgent != gc.playerAgent) && (thatAgent != gc.playerAgent2))
				{
					thatAgent.statusEffects.AddStatusEffect ("HearingBlocked");
				}
			}

			item.database.SubtractFromItemCount (item, 1);
			UseItemAnim (item, agent);
			break;

		case "HologramItem":
			Agent hologram = gc.spawnerMain.SpawnAgent (agent.tr.position, agent, "Hologram");

			gc.spawnerMain.SpawnParticleEffect ("Spawn", hologram.tr.position, 0);

			gc.audioHandler.Play (hologram, "Spawn");

			item.database.SubtractFromItemCount (item, 1);

			UseItemAnim (item, agent);
			break;

		case "Hypnotizer":
			item.invInterface.ShowOrHideTarget (item);
			break;

		case "Hypnotizer2":
			item.invInterface.ShowOrHideTarget (item);
			break;

		case "ItemTeleporter":
			break;

		case "KillerThrower":
			agent.statusEffects.AddStatusEffect (item.statusEffect);

			item.database.SubtractFromItemCount (item, 1);

			gc.audioHandler.Play (agent, "UseFood");

			UseItemAnim (item, agent);
			break;

		case "Laptop":
			item.invInterface.ShowTarget (item);
			break;

		case "MagicLamp":
			break;

		case "Map":
			break;

		case "MindReaderDevice":
			break;

		case "MiniFridge":
			break;

		case "Newspaper":
			agent.mainGUI.ShowBigImage ("Newspaper Text", "BaconCheeseburger", null, null);
			break;

		case "Note":
			agent.mainGUI.ShowBigImage ("Newspaper Text", "BaconCheeseburger", null, null);
			break;
		
		case "QuickEscapeTeleporter":
			// Keeps drawing locations from FindRandLocation until one lies at least 20 units from
			// the agent. The first particle marks the departure point; the second, spawned after
			// Teleport, marks the arrival.
			Vector3 farAwayLocation = Vector3.zero;
			do
			{
				farAwayLocation = gc.tileInfo.FindRandLocation (agent);
			}
			while (Vector2.Distance(farAwayLocation, agent.tr.position) < 20f);

			gc.spawnerMain.SpawnParticleEffect ("Spawn", agent.tr.position, 0);
			
			agent.Teleport (farAwayLocation);
			agent.agentCamera.fastLerpTime = 1;

			item.database.SubtractFromItemCount (item, 1);
			
			gc.spawnerMain.SpawnParticleEffect ("Spawn", agent.tr.position, 0);

			gc.audioHandler.Play (agent, "Spawn");
			
			// This status text with the item's display name is the only step that sets
			// QuickEscapeTeleporter apart from the Teleporter case below.
			gc.spawnerMain.SpawnStatusText (agent, "UseItem", item.invItemRealName);
			
			UseItemAnim (item, agent);
			break;

		case "RagePoison":
			agent.statusEffects.AddStatusEffect (item.statusEffect);
			
			item.database.SubtractFromItemCount (item, 1);

			UseItemAnim (item, agent);
			break;

		case "RemoteControl":
			item.invInterface.ShowOrHideTarget (item);
			break;

		case "ResurrectionShampoo":
			agent.statusEffects.AddStatusEffect (item.statusEffect);
			
			item.database.SubtractFromItemCount (item, 1);
			
			gc.audioHandler.Play (agent, "UseDrink");
			
			UseItemAnim (item, agent);
			break;

		case "SafeCombination":
			break;

		case "Shrinker":
			agent.statusEffects.AddStatusEffect (item.statusEffect);
		
			item.database.SubtractFromItemCount (item, 1);
		
			gc.audioHandler.Play (agent, "UseFood");
		
			UseItemAnim (item, agent);
			break;

		case "SlaveHelmetRemote":
			// Records whether any dropped item tied to this remote exploded. The inventory search
			// below runs only if nothing did.
			bool blewUp = false;

			item.database.SubtractFromItemCount (item, 1);

			// Every world item whose invItem shares this remote's tiedToItemCode explodes and is
			// destroyed. The remote itself is counted down before the search, so it is spent even
			// when nothing matches.
			foreach (KeyValuePair <int, Item> itemInList in gc.itemDic)
			{
				if (itemInList.Value.invItem.tiedToItemCode == item.tiedToItemCode)
				{
					gc.spawnerMain.SpawnExplosion (agent, itemInList.Value.tr.position, "Big");
					itemInList.Value.DestroyMe ();
					blewUp = true;
				}
			}

			// Inventory fallback. The search stops at the first agent carrying a SlaveHelmet with
			// a matching code; that agent loses the helmet and 200 health at the site of a big
			// explosion.
			if (!blewUp)
			{
				for (int i = 0; i < gc.agentList.Count; i ++)
				{
					Agent otherAgent = gc.agentList[i];

					InvItem helmetConnected = otherAgent.inventory.FindItem ("SlaveHelmet");

					if (helmetConnected != null && (helmetConnected.tiedToItemCode == item.tiedToItemCode))
					{
						otherAgent.inventory.DestroyItem (helmetConnected);
						otherAgent.statusEffects.ChangeHealth (-200);
						gc.spawnerMain.SpawnExplosion (agent, otherAgent.tr.position, "Big");

						break;
					}
				}
			}
			break;

		case "Steroids":
			agent.statusEffects.AddStatusEffect (item.statusEffect);
			
			item.database.SubtractFromItemCount (item, 1);
			
			gc.audioHandler.Play (agent, "UseFood");
			
			UseItemAnim (item, agent);
			break;

		case "Syringe":
			if (item.contents.Count > 0)
			{
				item.addStatusEffectFromContents (agent);
				
				gc.syringesIdentified.Add (item.contents[0]);
				
				item.database.SubtractFromItemCount (item, 1);
				
				gc.audioHandler.Play (agent, "UseSyringe");
				
				UseItemAnim (item, agent);
			}
			break;

		case "Teleporter":
			Vector3 farAwayLocation2 = Vector3.zero;
			do
			{
				farAwayLocation2 = gc.tileInfo.FindRandLocation (agent);
			}
			while (Vector2.Distance(farAwayLocation2, agent.tr.position) < 20f);

			gc.spawnerMain.SpawnParticleEffect ("Spawn", agent.tr.position, 0);

			agent.Teleport (farAwayLocation2);
			agent.agentCamera.fastLerpTime = 1;

			item.database.SubtractFromItemCount (item, 1);

			gc.spawnerMain.SpawnParticleEffect ("Spawn", agent.tr.position, 0);

			gc.audioHandler.Play (agent, "Spawn");

			UseItemAnim (item, agent);
			break;
		
		case "TimeBomb":
			Item timeBomb = agent.inventory.DropItemAmount (item, 1);

			// Ten-second fuse. timeCountdownClock mirrors timer as an int, and TimeCountdown is
			// invoked every second, starting after 0.01 seconds.
			timeBomb.timer = 10;

			timeBomb.SetCantPickUp (true);

			// The dropped bomb registers a danger with the spawner and is added to
			// gc.itemModifyEnvironmentList. Like the boombox, it can't be picked up again.
			timeBomb.danger = gc.spawnerMain.SpawnDanger (timeBomb, "Major", "Huge");
			timeBomb.dangerPenaltyAmount = 100000;

			timeBomb.objectSprite.flashingRepeatedly = true;
			timeBomb.timeCountdownClock = (int) timeBomb.timer;

			timeBomb.InvokeRepeating ("TimeCountdown", .01f, 1);

			timeBomb.makeObjectsHaveColliders = true;
			
			gc.itemModifyEnvironmentList.Add (timeBomb);
			break;

		case "VisionDetector":
			break;

		case "WallBypasser":
			// The target point is the helper transform's world position after offsetting it 1.28
			// units along the agent's local x axis. The same point feeds both the overlap test and
			// the tile lookup.
			agent.agentHelperTr.localPosition = new Vector3(1.28f, 0, 0);
			Vector3 position = agent.agentHelperTr.position;
			TileData tileData = gc.tileInfo.GetTileData (agent.agentHelperTr.position);

			// The item fails silently, and is kept, when anything overlaps the target point or the
			// tile there has a wall material.
			if ((gc.tileInfo.IsOverlapping (position, "Anything"))
				|| tileData.wallMaterial != string.Empty)
			{
				//didn't work
			}
			else
			{
				gc.spawnerMain.SpawnParticleEffect ("Spawn", agent.tr.position, 0);

				// Keeps the agent's own z so only x and y change. Velocity is then zeroed so the
				// agent does not keep its prior motion at the new spot.
				agent.Teleport (new Vector3 (position.x, position.y, agent.tr.position.z), false, true);

				agent.rb.velocity = Vector2.zero;

				item.database.SubtractFromItemCount (item, 1);

				gc.spawnerMain.SpawnParticleEffect ("Spawn", agent.tr.position, 0);

				gc.audioHandler.Play (agent, "Spawn");

				UseItemAnim (item, agent);
			}
			break;

		case "WarpZoner":
			// Acts on gc.playerAgent, and in coop mode on gc.playerAgent2, not on whichever agent
			// used the item. Input is locked, each player is hidden and flagged fakeDead, the item
			// is spent, and NextLevelDelayed is started on loadLevel.
			Agent firstPlayerAgent = gc.playerAgent;
			Agent otherPlayerAgent = gc.playerAgent2;

			gc.playerControl.cantPressButtons = true;
			
			gc.spawnerMain.SpawnParticleEffect ("Spawn", firstPlayerAgent.tr.position, 0);
			
			gc.audioHandler.Play (agent, "Spawn");
			
			firstPlayerAgent.statusEffects.Disappear ();

			firstPlayerAgent.fakeDead = true;
			
			if (gc.coopMode)
			{
				gc.spawnerMain.SpawnParticleEffect ("Spawn", otherPlayerAgent.tr.position, 0);
				
				gc.audioHandler.Play (agent, "Spawn");
				
				otherPlayerAgent.statusEffects.Disappear ();

				otherPlayerAgent.fakeDead = true;
			}
			
			item.database.SubtractFromItemCount (item, 1);
			
			UseItemAnim (item, agent);
			
			gc.loadLevel.StartCoroutine (gc.loadLevel.NextLevelDelayed ());
			break;

		case "Whiskey":
			if (agent.statusEffects.hasTrait ("BloodRestoresHealth"))
			{
				agent.SayDialogue ("OnlyBloodGivesHealth");
			}
			else
			{
				agent.statusEffects.ChangeHealth (DetermineHealthChange (item, agent));
				
				item.database.SubtractFromItemCount (item, 1);
				
				gc.audioHandler.Play (agent, "UseDrink");
				
				UseItemAnim (item, agent);
			}
			break;

		}
	}

	/// <summary>
	/// Starts from item.healthChange and applies float multipliers that stack, then truncates to
	/// int. Example: healthChange 15 for a BananaLover becomes 30; if that item were also in Food
	/// while the agent carried a MiniFridge, it would become 30 * 1.2 = 36.
	/// </summary>
	public int DetermineHealthChange (InvItem item, Agent agent)
	{
		MyStart ();

		float newHealthChange = item.healthChange;

		switch (item.invItemName)
		{
		case "Banana":
			if (agent.statusEffects.hasTrait("BananaLover"))
			{
				newHealthChange *= 2;
			}
			break;

			default:
			break;
		}

		// Items in the Health category double their amount for MedicalProfessional agents, on top
		// of any item-specific bonus above.
		if (item.Categories.Contains ("Health"))
		{
			if (agent.statusEffects.hasTrait ("MedicalProfessional"))
			{
				newHealthChange *= 2;
			}
		}

		if (item.Categories.Contains ("Food"))
		{
			if (agent.inventory.HasItem ("MiniFridge"))
			{
				newHealthChange *= 1.2f;
			}
		}

		// The cast truncates toward zero, so fractional results lose their remainder. For example,
		// 7 * 1.2 = 8.4 returns 8.
		return (int) newHealthChange;

	}

	/// <summary>
	/// Plays the UseItem UI animation at the item's inventory slot. A slotNum of -1 means the item
	/// has no slot, so nothing is shown.
	/// </summary>
	public void UseItemAnim (InvItem item, Agent agent)
	{
		MyStart ();

		if (item.slotNum != -1)
		{
			InvSlot invSlot = agent.mainGUI.invInterface.Slots[item.slotNum];
			
			// Keyboard players always see the slot animation. Other controllers see it only while
			// the inventory is open.
			if (agent.controllerType == "Keyboard")
			{
				gc.spawnerMain.SpawnUIAnim ("UseItem", invSlot.tr.position, invSlot.itemImage.sprite, agent.mainGUI);
			}
			else
			{
				if (agent.mainGUI.openedInventory)
				{
					gc.spawnerMain.SpawnUIAnim ("UseItem", invSlot.tr.position, invSlot.itemImage.sprite, agent.mainGUI);
				}
				
				// For other controllers, an item in slot 20 or above also animates at
				// Slots[slotNum + 5], provided the inventory is closed.
				if (item.slotNum >= 20)
				{
					if (agent.controllerType == "Keyboard" || (!agent.mainGUI.openedInventory))
					{
						InvSlot invSlotExtra = agent.mainGUI.invInterface.Slots[item.slotNum + 5];
						gc.spawnerMain.SpawnUIAnim ("UseItem", invSlotExtra.tr.position, invSlotExtra.itemImage.sprite, agent.mainGUI);
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds each contents string as a status effect and adds every positive stat modifier to the
	/// agent's current stat mod. No case in the name switch does anything, so every item takes this
	/// generic path.
	/// </summary>
	public void EquipArmor (InvItem item, Agent agent)
	{
		MyStart ();

		switch (item.invItemName)
		{
		case "BalletShoes":
			break;
		case "BraceletStrength":
			break;
			
		default:
			break;
		}

		foreach (string contentsCategoryString in item.contents)
		{
			agent.statusEffects.AddStatusEffect (contentsCategoryString, false);
		}
		
		// Only positive modifiers are applied, matching the same checks in UnequipArmor so the two
		// calls cancel out. Example: speedStatMod 1 with speedMod 2 becomes 3, and unequipping
		// brings it back to 1.
		if (item.speedMod > 0)
		{
			agent.SetSpeed (agent.speedStatMod + item.speedMod);
		}

		if (item.enduranceMod > 0)
		{
			agent.SetEndurance (agent.enduranceStatMod + item.enduranceMod);
		}

		if (item.accuracyMod > 0)
		{
			agent.SetAccuracy (agent.accuracyStatMod + item.accuracyMod);
		}

		if (item.strengthMod > 0)
		{
			agent.SetStrength (agent.strengthStatMod + item.strengthMod);
		}
	}

	public void UnequipArmor (InvItem item, Agent agent)
	{
		MyStart ();

		switch (item.invItemName)
		{
		case "BalletShoes":
			break;
		case "BraceletStrength":
			break;
			
		default:
			break;
		}

		// With a null agent, UnequipArmor reverses nothing. Otherwise it removes the same contents
		// effects and subtracts the same positive mods that EquipArmor added.
		if (agent != null)
		{
			foreach (string contentsCategoryString in item.contents)
			{
				agent.statusEffects.RemoveStatusEffect (contentsCategoryString, false);
			}
			
			if (item.speedMod > 0)
			{
				agent.SetSpeed (agent.speedStatMod - item.speedMod);
			}
			
			if (item.enduranceMod > 0)
			{
				agent.SetEndurance (agent.enduranceStatMod - item.enduranceMod);
			}
			
			if (item.accuracyMod > 0)
			{
				agent.SetAccuracy (agent.accuracyStatMod - item.accuracyMod);
			}
			
			if (item.strengthMod > 0)
			{
				agent.SetStrength (agent.strengthStatMod - item.strengthMod);
			}
		}
	}

	static Dictionary<string, int> doubleCombineNumbers;
	static Dictionary<string, int> drugCombines;
	static Dictionary<string, int> missingItemFixer;
	static Dictionary<string, int> priceSetter;

	/// <summary>
	/// Decides whether the item can act on otherObject and returns true when it can. Effects happen
	/// only when combineType is "Combine", so any other value only tests the target. The first
	/// matching branch decides the result; a branch whose inner checks fail falls through to false.
	/// </summary>
	public bool TargetObject (InvItem item, Agent agent, PlayfieldObject otherObject, string combineType)
	{
		MyStart ();
		// Laptop hacks from a distance. It needs a hackable object that no agent is interacting
		// with and that is not on fire, and it makes a noise at the object and calls OwnCheck for
		// the user.
		if (item.invItemName == "Laptop" && 
			otherObject.hackable && 
			(otherObject.interactingAgent == null) && 
			(otherObject.fire == null))
		{
			if (combineType == "Combine")
			{
				item.invInterface.HideTarget ();

				otherObject.InteractFar (agent);

				otherObject.StartCoroutine (otherObject.GetComponent<ObjectReal>().HackOwnCheck ());

				gc.spawnerMain.SpawnNoise (otherObject.tr.position, 1, agent, "Normal", agent);
				
				gc.audioHandler.Play (otherObject, "Hack");
				
				gc.spawnerMain.SpawnParticleEffect ("Hack", otherObject.tr.position, 0);
				
				gc.OwnCheck (agent, otherObject.go, "Normal", 0);
			}

			return true;
		}
		else if (item.invItemName == "HackingTool" && otherObject.hackable && (otherObject.interactingAgent == null))
		{
			if (combineType == "Combine")
			{
				item.invInterface.HideTarget ();

				otherObject.InteractFar (agent);

				otherObject.StartCoroutine (otherObject.GetComponent<ObjectReal>().HackOwnCheck ());

				agent.interactingUsingItem = item;
			}

			return true;
		}
		else if (item.invItemName == "RemoteControl" && otherObject.hackable)
		{
			if (combineType == "Combine")
			{
                Debug.Log("Hacked!");

                item.invInterface.HideTarget ();

				agent.worldSpaceGUI.ShowObjectNameDisplay ();

                agent.worldSpaceGUI.objectNameDisplayText.text = otherObject.GetComponent<ObjectReal>().objectRealRealName;

                otherObject.GetComponent<ObjectReal>().SwitchLinkOperate(null, null, agent);
			}

			return true;
		}
		else if (item.invItemName == "Hypnotizer" && otherObject.playfieldObjectType == "Agent")
		{
			Agent hypnotizeTarget = (Agent) otherObject;

			if (agent != hypnotizeTarget)
			{
				Relationship otherRel = hypnotizeTarget.relationships.RelDic[agent.UID];

				if (hypnotizeTarget.isPlayer == 0 
				    && otherRel.relType != "Friendly" 
				    && otherRel.relType != "Aligned"
				    && !hypnotizeTarget.preventsMindControl 
					&& !hypnotizeTarget.invisible)
				{
					if (combineType == "Combine")
					{
						item.invInterface.HideTarget ();

						item.database.SubtractFromItemCount (item, 1);

						gc.audioHandler.Play (otherObject, "Hypnotize");

						gc.spawnerMain.SpawnParticleEffect ("Hack2", otherObject.tr.position, 0, hypnotizeTarget.tr);

						// Makes the target and each player, plus each agent employed by player one
						// (or by player two in coop), mutually Friendly, with hate and strikes
						// reset to 0 on both sides.
						for (int i = 0; i < gc.agentList.Count; i ++)
						{
							Agent otherAgent = gc.agentList[i];

							if (otherAgent.isPlayer > 0 || otherAgent.employer == otherAgent.gc.playerAgent ||
							    (otherAgent.gc.coopMode && otherAgent.employer == otherAgent.gc.playerAgent2))
							{
								hypnotizeTarget.relationships.SetRelHate (otherAgent, 0);
								hypnotizeTarget.relationships.SetStrikes (otherAgent, 0);
								hypnotizeTarget.relationships.SetRel (otherAgent, "Friendly");
								
								otherAgent.relationships.SetRelHate (hypnotizeTarget, 0);
								otherAgent.relationships.SetStrikes (hypnotizeTarget, 0);
								otherAgent.relationships.SetRel (hypnotizeTarget, "Friendly");
							}
						}
					}
					return true;
				}
			}
		}
		else if (item.invItemName == "Hypnotizer2" && otherObject.playfieldObjectType == "Agent")
		{
			Agent hypnotizeTarget = (Agent) otherObject;
			
			if (agent != hypnotizeTarget)
			{
				Relationship otherRel = hypnotizeTarget.relationships.RelDic[agent.UID];
				
				if (hypnotizeTarget.isPlayer == 0 
				    && otherRel.relType != "Aligned"
				    && !hypnotizeTarget.preventsMindControl
				    && !hypnotizeTarget.invisible)
				{
					if (combineType == "Combine")
					{
						item.invInterface.HideTarget ();
						
						item.database.SubtractFromItemCount (item, 1);
						
						gc.audioHandler.Play (otherObject, "Hypnotize");
						
						gc.spawnerMain.SpawnParticleEffect ("Hack2", otherObject.tr.position, 0, hypnotizeTarget.tr);
						
						for (int i = 0; i < gc.agentList.Count; i ++)
						{
							Agent otherAgent = gc.agentList[i];
							
							if (otherAgent.isPlayer > 0 || otherAgent.employer == otherAgent.gc.playerAgent ||
							    (otherAgent.gc.coopMode && otherAgent.employer == otherAgent.gc.playerAgent2))
							{
								hypnotizeTarget.relationships.SetRel (otherAgent, "Aligned");
								hypnotizeTarget.relationships.SetRelHate (otherAgent, 0);
								
								otherAgent.relationships.SetRel (hypnotizeTarget, "Aligned");
								otherAgent.relationships.SetRelHate (hypnotizeTarget, 0);
							}
						}
					}
					return true;
				}
			}
		}
		else if (item.invItemName == "Haterator" && otherObject.playfieldObjectType == "Agent")
		{
			Agent hateratorTarget = (Agent) otherObject;
			
			// Haterator needs only a non-player, non-mind-control-proof, visible agent. It does
			// not check relationships or whether the target is the user, and it sets the haterated
			// flag.
			if (hateratorTarget.isPlayer == 0 && !hateratorTarget.preventsMindControl && !hateratorTarget.invisible)
			{
				if (combineType == "Combine")
				{
					item.invInterface.HideTarget ();

					item.database.SubtractFromItemCount (item, 1);

					hateratorTarget.haterated = true;

					gc.audioHandler.Play (otherObject, "Hypnotize");

					gc.spawnerMain.SpawnParticleEffect ("Hack2", otherObject.tr.position, 0, hateratorTarget.tr);
				}
				
				return true;
			}
		}
		else if (item.invItemName == "AmmoStealer" && otherObject.playfieldObjectType == "Agent")
		{
			Agent otherAgent = (Agent) otherObject;

			// The target's equipped weapon must be a projectile weapon. Its fill fraction is
			// taken, its ammo is emptied, and each projectile weapon the user carries gains a
			// quarter of that fraction of its own maxAmmo.
			if (otherAgent.inventory.equippedWeapon.itemType == "WeaponProjectile" && !otherAgent.invisible)
			{
				if (combineType == "Combine")
				{
					InvItem otherInvItem = otherAgent.inventory.equippedWeapon;
					
					float ammoPercent = ((float) otherInvItem.invItemCount) / ((float) otherInvItem.maxAmmo);
					
					otherAgent.inventory.SubtractFromItemCount (otherInvItem, otherInvItem.invItemCount);
					
					foreach (InvItem invItem in agent.agentInvDatabase.InvItemList)
					{
						if (invItem.itemType == "WeaponProjectile")
						{
							// Example: target at 30 of 60 rounds gives ammoPercent 0.5. A user gun
							// with maxAmmo 40 gains (int)(40 * 0.125) = 5, capped at maxAmmo
							// below.
							int ammoToGive = (int) (invItem.maxAmmo * (ammoPercent / 4));
							
							invItem.invItemCount += ammoToGive;
							
							if (invItem.invItemCount > invItem.maxAmmo)
							{
								invItem.invItemCount = invItem.maxAmmo;
							}
						}
					}

					item.invInterface.HideTarget ();

					item.database.SubtractFromItemCount (item, 1);
					
					gc.audioHandler.Play (otherObject, "Hack");
					
					gc.spawnerMain.SpawnParticleEffect ("Hack", otherObject.tr.position, 0, otherAgent.tr);
				}
				
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks whether two inventory items combine and returns true when they do. Effects happen
	/// only for combineType "Combine". Branches are tried in order, and the first whose outer
	/// condition matches decides the result. Some branches, such as IdentifyWand on an already
	/// identified syringe, can still return false after matching.
	/// </summary>
	public bool CombineItems (InvItem item, Agent agent, InvItem otherItem, int slotNum, string combineType)
	{
		MyStart ();

		// Equal stackable names combine, except Syringes with different first contents. Here the
		// combine only plays a sound and puts the dragged item back; no counts are merged in this
		// method.
		if ((item.invItemName == otherItem.invItemName)
			&& (item.stackable))
		{
			if (item.invItemName == "Syringe" && item.contents[0] != otherItem.contents[0])
			{
				return false;
			}

			if (combineType == "Combine")
			{
				if (agent.controllerType != "Keyboard")
				{
					gc.audioHandler.Play (agent, "BeginCombine");
				}

				otherItem.agent.mainGUI.invInterface.PutDraggedItemBack ();
			}

			return true;
		}
		else if (item.invItemName == "Silencer" && otherItem.itemType == "WeaponProjectile" && (!otherItem.contents.Contains ("Silencer")) && item.invItemName != "TranquilizerGun" && otherItem.invItemName != "TranquilizerGun")
		{
			if (combineType == "Combine")
			{
				otherItem.contents.Add ("Silencer");

				// Non-keyboard controllers count down a Silencer found by name in the database,
				// while keyboard players count down the passed item.
				if (agent.controllerType != "Keyboard")
				{
					agent.agentInvDatabase.SubtractFromItemCount (agent.agentInvDatabase.FindItem ("Silencer"), 1);
				}
				else
				{
					agent.agentInvDatabase.SubtractFromItemCount (item, 1);
				}

				agent.mainGUI.invInterface.HideDraggedItem ();

				agent.mainGUI.invInterface.HideTarget ();
				
				gc.audioHandler.Play (agent, "CombineItem");
			}

			return true;
		}
		else if (item.invItemName == "IdentifyWand" && otherItem.invItemName == "Syringe" && (!agent.statusEffects.hasTrait("IdentifyScience")))
		{
			bool worked = true;

			InvItem invItemWand;
			InvItem invItemSyringe;

			if (item.invItemName == "IdentifyWand")
			{
				invItemWand = item;
				invItemSyringe = otherItem;
			}
			else
			{
				invItemWand = otherItem;
				invItemSyringe = item;
			}

			if (gc.syringesIdentified.Contains (invItemSyringe.contents[0]))
			{
				worked = false;
			}

			if (worked)
			{
				if (combineType == "Combine")
				{
					gc.syringesIdentified.Add (invItemSyringe.contents[0]);

					// As with the Silencer, the wand to count down is looked up by name for
					// non-keyboard controllers and taken directly for keyboard players.
					if (agent.controllerType != "Keyboard")
					{
						agent.agentInvDatabase.SubtractFromItemCount (agent.agentInvDatabase.FindItem ("IdentifyWand"), 1);
					}
					else
					{
						agent.inventory.SubtractFromItemCount (invItemWand, 1);
					}

					agent.mainGUI.invInterface.HideDraggedItem ();
					
					agent.mainGUI.invInterface.HideTarget ();
					
					gc.audioHandler.Play (agent, "CombineItem");
				}

				return true;
			}
		}
		else if (item.invItemName == "AccuracyMod" && otherItem.itemType == "WeaponProjectile" && !otherItem.contents.Contains ("AccuracyMod"))
		{
			if (combineType == "Combine")
			{
				// When the hovered item is itself the weapon, it gets the mod and the dragged item
				// is placed into slotNum through ReplaceItem. The tutorial is notified either way.
				if (item.isWeapon)//modded weapon is being hovered
				{
					item.contents.Add ("AccuracyMod");

					agent.inventory.ReplaceItem (agent.mainGUI.invInterface.draggedInvItem, slotNum);

					agent.mainGUI.invInterface.HideDraggedItem ();
				}
				else if (otherItem.isWeapon)
				{
					otherItem.contents.Add ("AccuracyMod");

					if (agent.controllerType != "Keyboard")
					{
						agent.agentInvDatabase.SubtractFromItemCount (agent.agentInvDatabase.FindItem ("AccuracyMod"), 1);
					}
					else
					{
						agent.inventory.SubtractFromItemCount (item, 1);
					}

					agent.mainGUI.invInterface.HideDraggedItem ();
					
					agent.mainGUI.invInterface.HideTarget ();
					
					gc.audioHandler.Play (agent, "CombineItem");
				}

				if (gc.levelType == "Tutorial")
				{
					gc.tutorial.CombineItems ();
				}
			}

			return true;
		}
		else if (item.invItemName == "DrinkMixer")
		{
			// Accepts a Syringe or a consumable in the Drugs category. A Cocktail matches that
			// rule but only plays CantDo, and still returns true.
			if (otherItem.invItemName == "Syringe" || (otherItem.itemType == "Consumable" && otherItem.Categories.Contains ("Drugs")))
			{
				if (combineType == "Combine")
				{
					if (otherItem.invItemName == "Cocktail")
					{
						gc.audioHandler.Play (agent, "CantDo");
					}
					else
					{
						//unequip
						if (agent.agentInvDatabase.equippedWeapon == otherItem)
						{
							agent.agentInvDatabase.UnequipWeapon ();
						}
						else if (agent.agentInvDatabase.equippedArmor == otherItem)
						{
							agent.agentInvDatabase.UnequipArmor ();
						}
						else if (agent.agentInvDatabase.equippedArmorHead == otherItem)
						{
							agent.agentInvDatabase.UnequipArmorHead ();
						}
		
						//subtract
						if (otherItem.isArmor || otherItem.isArmorHead || (otherItem.isWeapon && otherItem.itemType != "WeaponThrown"))
						{
							agent.agentInvDatabase.DestroyItem (otherItem);
						}
						else
						{
							agent.agentInvDatabase.SubtractFromItemCount (otherItem, 1);
						}

						//syringe gets converted to cocktail
						InvItem newCocktail = new InvItem ();
						newCocktail.invItemName = "Cocktail";
						newCocktail.invItemCount = 1;
						newCocktail.contents.Clear ();
						newCocktail.SetupDetails(false);			
						
						// A syringe's content is copied but stays unidentified. A drug's
						// statusEffect is copied and marked identified.
						if (otherItem.invItemName == "Syringe")
						{
							newCocktail.contents.Add (otherItem.contents [0]);
						}
						else if (otherItem.itemType == "Consumable" && otherItem.Categories.Contains ("Drugs"))
						{
							newCocktail.contents.Add (otherItem.statusEffect);
							newCocktail.identifiedContents = true;
						}

						agent.inventory.AddItemOrDrop (newCocktail);
						
						gc.audioHandler.Play (agent, "CombineItem");
					}
				}

				return true;
			}
		}
		else if (item.invItemName == "FoodProcessor" && (!otherItem.Categories.Contains("Food")) && (!otherItem.questItem) && otherItem.invItemName != "Money" && otherItem.invItemName != "BananaPeel" && item != otherItem && !otherItem.cantDrop)
		{
			if (combineType == "Combine")
			{
				InvItem selectedItem;
				if (item.invItemName == "FoodProcessor")
				{
					selectedItem = otherItem;
				}
				else
				{
					selectedItem = item;
				}	
			
				//unequip
				if (agent.agentInvDatabase.equippedWeapon == selectedItem)
				{
					agent.agentInvDatabase.UnequipWeapon ();
				}
				else if (agent.agentInvDatabase.equippedArmor == selectedItem)
				{
					agent.agentInvDatabase.UnequipArmor ();
				}
				else if (agent.agentInvDatabase.equippedArmorHead == selectedItem)
				{
					agent.agentInvDatabase.UnequipArmorHead ();
				}
				
				//subtract
				if (selectedItem.isArmor || selectedItem.isArmorHead || (selectedItem.isWeapon && selectedItem.itemType != "WeaponThrown"))
				{
					agent.agentInvDatabase.DestroyItem (selectedItem);
				}
				else
				{
					agent.agentInvDatabase.SubtractFromItemCount (selectedItem, 1);
				}

				InvItem newItem = new InvItem ();
				newItem.invItemName = gc.rnd.RandomSelect ("Food", "Items");
				newItem.invItemCount = 1;
				newItem.contents.Clear ();
				newItem.SetupDetails(false);			
				
				// Both paths add the new food the same way; only the one where otherItem is the
				// processor also hides the dragged item.
				if (otherItem.invItemName == "FoodProcessor")
				{
					agent.inventory.AddItemOrDrop (newItem);

					agent.mainGUI.invInterface.HideDraggedItem ();
				}
				else
				{
					agent.inventory.AddItemOrDrop (newItem);
				}
				
				gc.audioHandler.Play (agent, "CombineItem");
			}
			
			return true;
		}
		else if (item.invItemName == "AmmoProcessor"
			&& (otherItem.itemType != "WeaponProjectile")
			&& (!otherItem.questItem) 
			&& otherItem.invItemName != "Money" 
		    && item != otherItem
			&& !otherItem.cantDrop)
		{
			if (combineType == "Combine")
			{
				InvItem selectedItem;
				
				if (item.invItemName == "AmmoProcessor")
				{
					selectedItem = otherItem;
				}
				else
				{
					selectedItem = item;
				}	
				
				//unequip
				if (agent.agentInvDatabase.equippedWeapon == selectedItem)
				{
					agent.agentInvDatabase.UnequipWeapon ();
				}
				else if (agent.agentInvDatabase.equippedArmor == selectedItem)
				{
					agent.agentInvDatabase.UnequipArmor ();
				}
				else if (agent.agentInvDatabase.equippedArmorHead == selectedItem)
				{
					agent.agentInvDatabase.UnequipArmorHead ();
				}
				
				//subtract
				if (selectedItem.isArmor || selectedItem.isArmorHead || (selectedItem.isWeapon && selectedItem.itemType != "WeaponThrown"))
				{
					agent.agentInvDatabase.DestroyItem (selectedItem);
				}
				else
				{
					agent.agentInvDatabase.SubtractFromItemCount (selectedItem, 1);
				}
				
				// The refill fraction is itemValue / 150, clamped to 0..1. Each weapon gains at
				// least 1 round and never goes past maxAmmo. Example: itemValue 75 gives 0.5, so a
				// 24-round gun gains 12; a value of 300 or more refills fully.
				float percent = Mathf.Clamp01 (selectedItem.itemValue / 150f);
				
				int slotIndex = 0;
				
				foreach (InvItem invItem in agent.agentInvDatabase.InvItemList)
				{
					if (invItem.itemType == "WeaponProjectile")
					{
						int ammoGained = Mathf.Clamp ((int) (invItem.maxAmmo * percent), 1, 1000);

						invItem.invItemCount += ammoGained;

						if (invItem.invItemCount > invItem.maxAmmo)
						{
							invItem.invItemCount = invItem.maxAmmo;
						}

						// slotIndex advances alongside the foreach so EquipItemAnim receives the
						// same item by its list index.
						agent.agentInvDatabase.StartCoroutine (agent.agentInvDatabase.EquipItemAnim (agent.agentInvDatabase.InvItemList[slotIndex]));
					}
					
					slotIndex ++;
				}
				
				if (otherItem.invItemName == "AmmoProcessor")
				{
					agent.mainGUI.invInterface.HideDraggedItem ();
				}
				
				gc.audioHandler.Play (agent, "CombineItem");
			}
			
			return true;
		}
		else if (item.invItemName == "PortableSellOMatic" 
			&& (!otherItem.questItem) 
			&& otherItem.invItemName != "Money"
			&& otherItem.itemValue != 0
			&& item != otherItem
			&& !otherItem.cantDrop)
		{
			if (combineType == "Combine")
			{				
				//unequip
				if (agent.agentInvDatabase.equippedWeapon == otherItem)
				{
					agent.agentInvDatabase.UnequipWeapon ();
				}
				else if (agent.agentInvDatabase.equippedArmor == otherItem)
				{
					agent.agentInvDatabase.UnequipArmor ();
				}
				else if (agent.agentInvDatabase.equippedArmorHead == otherItem)
				{
					agent.agentInvDatabase.UnequipArmorHead ();
				}
				
				//subtract
				if (otherItem.isArmor || otherItem.isArmorHead || (otherItem.isWeapon && otherItem.itemType != "WeaponThrown"))
				{
					agent.agentInvDatabase.DestroyItem (otherItem);
				}
				else
				{
					agent.agentInvDatabase.SubtractFromItemCount (otherItem, 1);
				}

				InvItem newItem = new InvItem ();
				newItem.invItemName = "Money";
				
				newItem.invItemCount = agent.determineMoneyCostSelling (otherItem, otherItem.itemValue, "PortableSellOMatic");
				
				newItem.ItemSetup (true);

				agent.inventory.AddItemOrDrop (newItem);

				gc.audioHandler.Play (agent, "SellItem");
			}
			
			return true;
		}
		else if (item.invItemName == "ArmorDurabilityDoubler" && (otherItem.isArmor || otherItem.isArmorHead))
		{
			if (combineType == "Combine")
			{
				// Sets the armor's count to a flat 200 whatever its current value. The consumed
				// doubler is found by name for non-keyboard controllers, or is the passed item for
				// keyboard players.
				otherItem.invItemCount = 200;			
				
				if (agent.controllerType != "Keyboard")
				{
					agent.agentInvDatabase.SubtractFromItemCount (agent.agentInvDatabase.FindItem ("ArmorDurabilityDoubler"), 1);
				}
				else
				{
					agent.agentInvDatabase.SubtractFromItemCount (item, 1);
				}

				if (item.invItemName == "ArmorDurabilityDoubler")
				{
					agent.mainGUI.invInterface.HideDraggedItem ();
					
					agent.mainGUI.invInterface.HideTarget ();
				}
				else
				{
					agent.mainGUI.invInterface.PutDraggedItemBack ();
				}
				
				gc.audioHandler.Play (agent, "CombineItem");
			}
			
			return true;
		}
		else if (item.invItemName == "MeleeDurabilityDoubler" && otherItem.itemType == "WeaponMelee")
		{
			if (combineType == "Combine")
			{
			// Same flat 200 and consumption rule as the armor doubler, applied to melee weapons.
			otherItem.invItemCount = 200;
			
			if (agent.controllerType != "Keyboard")
			{
				agent.agentInvDatabase.SubtractFromItemCount (agent.agentInvDatabase.FindItem ("MeleeDurabilityDoubler"), 1);
			}
			else
			{
				agent.agentInvDatabase.SubtractFromItemCount (item, 1);
			}
			
			agent.mainGUI.invInterface.HideDraggedItem ();
			
			agent.mainGUI.invInterface.HideTarget ();
			
			gc.audioHandler.Play (agent, "CombineItem");
			}
			
			return true;
		}
		return false;
	}
}
