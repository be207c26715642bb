/*
 * A cloning machine with two paths. Close use offers CloneItem (free to open, priced per item) and
 * CloneSelf (50). CloneItem goes through the use-on picker into UseItemOnObject, and CloneSelf
 * spawns a copy of the agent's own type. A remote hack (InteractFar, two seconds of Operating,
 * FinishedOperating) offers CloneRandomPerson instead. Both person clones go through ClonePerson,
 * which spawns the agent on a free neighbouring tile and hires it to the interacting agent.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloneMachine : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();
		shiftTowardWalls = true;
		faceAwayFromWalls = true;
		fourDirection = true;
		shiftAmountEW = 0.2f;
		shiftAmountN = 0.36f;
		damageThreshold = 15;
		hackable = true;
		pickUppable = true;
		customShadow = true;
	}

	protected override void Start()
	{
		base.Start();
		MinimapDisplay();
	}

	public override void Interact(Agent agent)
	{
		base.Interact(agent);
		if (!isBroken())
		{
			ShowObjectButtons();
		}
	}

	public override void InteractFar(Agent agent)
	{
		base.InteractFar(agent);
		if (!isBroken())
		{
			StartCoroutine(Operating(interactingAgent, interactingAgent.interactingUsingItem, 2f, false, "Hacking"));
		}
	}

	public override void FinishedOperating()
	{
		if (interactingAgent.interactionHelper.interactingFar)
		{
			ShowObjectButtons();
		}
	}

	public override void DetermineButtons()
	{
		base.DetermineButtons();
		// The remote list adds no price; the close list adds one price per button, in the same
		// order.
		if (interactingAgent.interactionHelper.interactingFar)
		{
			buttons.Add("CloneRandomPerson");
			return;
		}
		buttons.Add("CloneItem");
		buttonPrices.Add(0);
		buttons.Add("CloneSelf");
		buttonPrices.Add(50);
	}

	public override void PressedButton(string buttonText, int buttonPrice)
	{
		base.PressedButton(buttonText, buttonPrice);
		switch (buttonText)
		{
			case "CloneItem":
				ShowUseOn("CloneItem");
				break;
			case "CloneSelf":
				if (moneySuccess(buttonPrice))
				{
					ClonePerson("Self");
				}
				StopInteraction();
				break;
			case "CloneRandomPerson":
				ClonePerson("Random");
				// hackable is cleared after the random clone.
				hackable = false;
				StopInteraction();
				break;
			default:
				StopInteraction();
				break;
		}
	}

	public void ClonePerson(string personType)
	{
		var position = Vector3.zero;
		var south = new Vector3(tr.position.x, tr.position.y - 0.64f, tr.position.z);
		var north = new Vector3(tr.position.x, tr.position.y + 0.64f, tr.position.z);
		var east = new Vector3(tr.position.x + 0.64f, tr.position.y, tr.position.z);
		var west = new Vector3(tr.position.x - 0.64f, tr.position.y, tr.position.z);
		var southTile = gc.tileInfo.GetTileData(south);
		var northTile = gc.tileInfo.GetTileData(north);
		var eastTile = gc.tileInfo.GetTileData(east);
		var westTile = gc.tileInfo.GetTileData(west);
		// Tries south, north, east, then west, one tile (0.64) away, and takes the first without a
		// wall material.
		if (southTile.wallMaterial == string.Empty)
		{
			position = south;
		}
		else if (northTile.wallMaterial == string.Empty)
		{
			position = north;
		}
		else if (eastTile.wallMaterial == string.Empty)
		{
			position = east;
		}
		else if (westTile.wallMaterial == string.Empty)
		{
			position = west;
		}
		// By default the clone has the interacting agent's own type, which is what "Self" uses.
		string agentType = interactingAgent.agentName;
		if (personType == "Random")
		{
			var list = new List<string>();
			list.Add("Soldier");
			list.Add("Shopkeeper");
			list.Add("Gangbanger");
			list.Add("GangbangerB");
			list.Add("Hobo");
			list.Add("Thief");
			list.Add("DrugDealer");
			list.Add("Bartender");
			list.Add("Hacker");
			list.Add("Doctor");
			list.Add("Scientist");
			list.Add("OfficeDrone");
			list.Add("Guard");
			list.Add("Bouncer");
			list.Add("Slave");
			list.Add("Slavemaster");
			list.Add("Worker");
			list.Add("Gorilla");
			list.Add("Cop");
			list.Add("Vampire");
			list.Add("Athlete");
			list.Add("Assassin");
			list.Add("Comedian");
			list.Add("Wrestler");
			// Picks evenly from 24 agent types.
			agentType = list[Random.Range(0, list.Count)];
		}
		var agent = gc.spawnerMain.SpawnAgent(position, this, agentType);
		agent.agentInteractions.HireUnofficially(agent, interactingAgent);
		agent.SayDialogue("CloneMachineAgent");
		animator.Play("MachineOperate", -1, 0f);
		gc.spawnerMain.SpawnParticleEffect("Spawn", agent.tr.position, 0f);
		gc.audioHandler.Play(agent, "Spawn");
		// Set last, after the agent is hired and announced.
		agent.canGoBetweenLevels = true;
	}

	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
		base.DamagedObject(damagerObject, damageAmount);
		if (damageAmount >= damageThreshold)
		{
			DestroyMe(damagerObject);
		}
	}

	public override bool UseItemOnObject(InvItem item, int slotNum, string combineType, string useOnType)
	{
		// Quest items, uncloneable items, body and head armour, and all weapons are rejected.
		if (!item.questItem && !item.cantBeCloned && !item.isArmor && !item.isArmorHead && item.itemType != "WeaponProjectile" && item.itemType != "WeaponMelee")
		{
			if (combineType == "Combine")
			{
				// A full inventory is refused before any money is taken.
				if (!interactingAgent.inventory.hasEmptySlotForItem(item))
				{
					interactingAgent.inventory.PlayerFullResponse(interactingAgent);
				}
				else if (moneySuccess((int)(determineMoneyCost(item.itemValue) * 1.5f)))
				{
					var newItem = new InvItem();
					newItem.invItemName = item.invItemName;
					// The copy is always a single unit, whatever the original's count.
					newItem.invItemCount = 1;
					newItem.contents = item.contents;
					newItem.ItemSetup(true);
					interactingAgent.inventory.AddItem(newItem);
					interactingAgent.SayDialogue("CloneMachineItem");
					animator.Play("MachineOperate", -1, 0f);
				}
			}
			return true;
		}
		return false;
	}
}
