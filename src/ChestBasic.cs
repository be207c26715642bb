/*
 * A treasure chest: opening it shows its contents and gives the opener a treasure bonus.
 * Destroying it with a single hit of 30 or more gives the bonus to the last agent that hit it.
 */
using UnityEngine;

public class ChestBasic : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();
		shiftTowardWalls = true;
		chestMoneyTier = 2;
		chestReal = true;
		damageThreshold = 30;
		chestType = "Treasure";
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
		ShowChest();
		TreasureBonus(interactingAgent);
	}

	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
		base.DamagedObject(damagerObject, damageAmount);
		if (damageAmount >= damageThreshold)
		{
			DestroyMe(damagerObject);
			// Runs after DestroyMe and is credited to lastHitByAgent, not to any interacting
			// agent.
			TreasureBonus(lastHitByAgent);
		}
	}
}
