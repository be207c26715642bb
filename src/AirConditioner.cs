/*
 * Lets an agent who carries a syringe, a cocktail or a drug consumable put it into the machine, so
 * that the gas vents in the same chunk are loaded with it. Interact checks the inventory first.
 * The single InsertItem button opens the use-on picker, which calls UseItemOnObject. That starts a
 * two-second "Polluting" operation, and when it finishes FinishedOperating uses up one unit and
 * calls CreateGas to fill and trigger the vents.
 */
using UnityEngine;

public class AirConditioner : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();
		shiftTowardWalls = true;
		destroyIfBetweenWalls = true;
		pickUppable = true;
		damageThreshold = 30;
		customShadow = true;
	}

	protected override void Start()
	{
		base.Start();
		// Started after base.Start so placement is final before the neighbour check runs.
		StartCoroutine(RemoveIfNextToObject());
	}

	public override void Interact(Agent agent)
	{
		base.Interact(agent);
		if (!isBroken())
		{
			var hasUsableItem = false;
			// Stops at the first usable item; an empty inventory falls through to the refusal
			// line.
			for (var i = 0; i < interactingAgent.inventory.InvItemList.Count; i++)
			{
				if (playerHasUsableItem(interactingAgent.inventory.InvItemList[i]))
				{
					hasUsableItem = true;
					break;
				}
			}
			if (hasUsableItem)
			{
				ShowObjectButtons();
			}
			else
			{
				interactingAgent.SayDialogue("CantUseAirConditioner");
				StopInteraction();
			}
		}
	}

	public override void DetermineButtons()
	{
		base.DetermineButtons();
		buttons.Add("InsertItem");
	}

	public override void PressedButton(string buttonText, int buttonPrice)
	{
		base.PressedButton(buttonText, buttonPrice);
		switch (buttonText)
		{
			case "InsertItem":
				ShowUseOn("InsertItem");
				break;
			default:
				StopInteraction();
				break;
		}
	}

	public override bool UseItemOnObject(InvItem item, int slotNum, string combineType, string useOnType)
	{
		// && binds tighter than ||, so this reads Syringe || Cocktail || (Consumable && Drugs); a
		// non-drug consumable is rejected.
		if (item.invItemName == "Syringe" || item.invItemName == "Cocktail" || item.itemType == "Consumable" && item.Categories.Contains("Drugs"))
		{
			if (combineType == "Combine")
			{
				StartCoroutine(Operating(interactingAgent, item, 2f, true, "Polluting"));
			}
			// Returns true for any eligible item, but only the "Combine" use starts the operation.
			return true;
		}
		return false;
	}

	public override bool playerHasUsableItem(InvItem myItem)
	{
		if (myItem.invItemName == "Syringe" || myItem.invItemName == "Cocktail" || myItem.itemType == "Consumable" && myItem.Categories.Contains("Drugs"))
		{
			return true;
		}
		return false;
	}

	public override void FinishedOperating()
	{
		// One unit is subtracted before CreateGas reads operatingItem's contents and status
		// effect.
		operatingAgent.inventory.SubtractFromItemCount(operatingItem, 1);
		CreateGas(operatingItem);
		gc.OwnCheck(operatingAgent, go, "Normal", 0);
		operatingAgent.skillPoints.AddPoints("PoisonAirPoints");
		StopInteraction();
	}

	public void CreateGas(InvItem item)
	{
		// Every GasVent sharing this machine's startingChunk gets the item added to its contents,
		// so several vents in one chunk all receive it.
		foreach (var current in gc.objectRealDic)
		{
			if (current.Value.objectName == "GasVent" && startingChunk == current.Value.startingChunk)
			{
				var gasVent = (GasVent)current.Value;
				if (item.invItemName == "Syringe" || item.invItemName == "Cocktail")
				{
					// Syringes and cocktails add their first contents entry and are remembered as
					// the vent's syringe; drugs add their statusEffect instead.
					gasVent.contents.Add(item.contents[0]);
					gasVent.syringe = item;
				}
				else if (item.itemType == "Consumable" && item.Categories.Contains("Drugs"))
				{
					gasVent.contents.Add(item.statusEffect);
				}
			}
		}
		SwitchLinkOperate("GasVents", null, interactingAgent);
		animator.Play("MachineOperate", -1, 0f);
	}

	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
		base.DamagedObject(damagerObject, damageAmount);
		// A single hit must reach the threshold on its own: with 30, a 29-damage hit leaves it
		// standing.
		if (damageAmount >= damageThreshold)
		{
			DestroyMe(damagerObject);
		}
	}
}
