/*
 * A wall-mounted dispenser that refills the equipped projectile weapon to maximum ammo for money.
 * Interact shows the buttons only if the agent carries some projectile weapon. RefillGun opens the
 * use-on picker, and UseItemOnObject charges the item's value and fills it. A remote hack
 * (InteractFar, two seconds of Operating, then FinishedOperating) offers ReduceAmmoPrices, which
 * sets hacked to 1 and cuts every later refill price to 75%. Update alternates two sprites to
 * animate the south-facing version.
 */
using UnityEngine;

public class AmmoDispenser : ObjectReal
{
	/// <summary>
	/// 0 normally; 1 after the price-reduction hack, which UseItemOnObject reads as the 0.75 price
	/// factor.
	/// </summary>
	public int hacked = 0;

	/// <summary>
	/// Seconds until the next sprite swap; it starts at 0, so the first eligible frame swaps at
	/// once.
	/// </summary>
	private float animationCountdown;

	protected override void Awake()
	{
		base.Awake();
		shiftTowardWalls = true;
		faceAwayFromWalls = true;
		fourDirection = true;
		shiftAmountEW = 0.2f;
		shiftAmountN = 0.36f;
		damageThreshold = 30;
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
			var hasGun = false;
			for (var i = 0; i < interactingAgent.inventory.InvItemList.Count; i++)
			{
				if (interactingAgent.inventory.InvItemList[i].itemType == "WeaponProjectile")
				{
					hasGun = true;
					break;
				}
			}
			if (hasGun)
			{
				ShowObjectButtons();
			}
			else
			{
				interactingAgent.SayDialogue("CantUseAmmoDispenser");
				StopInteraction();
			}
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
		// Only the remote path continues to the button list, where DetermineButtons then offers
		// the hack option.
		if (interactingAgent.interactionHelper.interactingFar)
		{
			ShowObjectButtons();
		}
	}

	public override void DetermineButtons()
	{
		base.DetermineButtons();
		// Remote interactions get only the hack button and close ones only the refill button.
		if (interactingAgent.interactionHelper.interactingFar)
		{
			buttons.Add("ReduceAmmoPrices");
		}
		else
		{
			buttons.Add("RefillGun");
		}
	}

	public override void PressedButton(string buttonText, int buttonPrice)
	{
		base.PressedButton(buttonText, buttonPrice);
		switch (buttonText)
		{
			case "RefillGun":
				ShowUseOn("RefillGun");
				break;
			case "ReduceAmmoPrices":
				hacked = 1;
				// hackable is cleared once the discount is applied.
				hackable = false;
				StopInteraction();
				break;
			default:
				StopInteraction();
				break;
		}
	}

	public void RefillGun(int buttonPrice)
	{
		var invItem = interactingAgent.inventory.equippedWeapon;
		// Rejects bare fists and non-projectile weapons before any price or ammo check.
		if (invItem.invItemName == "Fist" || invItem.itemType != "WeaponProjectile")
		{
			interactingAgent.SayDialogue("AmmoDispenserEquip");
			StopInteraction();
		}
		else if (invItem.invItemCount == invItem.maxAmmo)
		{
			interactingAgent.SayDialogue("AmmoDispenserFull");
			StopInteraction();
		}
		else if (!moneySuccess(buttonPrice))
		{
			StopInteraction();
		}
		else
		{
			invItem.invItemCount = invItem.maxAmmo;
			interactingAgent.SayDialogue("AmmoDispenserFilled");
			StopInteraction();
		}
	}

	public override bool UseItemOnObject(InvItem item, int slotNum, string combineType, string useOnType)
	{
		if (item.itemType == "WeaponProjectile")
		{
			if (combineType == "Combine")
			{
				var priceFactor = 1f;
				// Example: itemValue 40 gives 40 before the hack and (int)(40 * 0.75) = 30 after
				// it, before determineMoneyCost adjusts it.
				if (hacked == 1)
				{
					priceFactor = 0.75f;
				}
				// A full weapon is refused without charging.
				if (item.invItemCount == item.maxAmmo)
				{
					interactingAgent.SayDialogue("AmmoDispenserFull");
				}
				else if (moneySuccess(determineMoneyCost((int)(item.itemValue * priceFactor))))
				{
					item.invItemCount = item.maxAmmo;
					interactingAgent.SayDialogue("AmmoDispenserFilled");
					animator.Play("MachineOperate", -1, 0f);
				}
			}
			return true;
		}
		return false;
	}

	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
		base.DamagedObject(damagerObject, damageAmount);
		if (damageAmount >= damageThreshold)
		{
			DestroyMe(damagerObject);
		}
	}

	public void AnimationSequence()
	{
		// Animates only while the object faces south, is active, is not being destroyed and has
		// not been moved from where it was placed.
		if (!destroying && direction == "S" && activeObject && !notInOriginalLocation)
		{
			animationCountdown -= Time.deltaTime;
			if (animationCountdown <= 0f)
			{
				if (spr.CurrentSprite.name == "AmmoDispenser")
				{
					spr.SetSprite("AmmoDispenser2");
				}
				else
				{
					spr.SetSprite("AmmoDispenser");
				}
				objectSprite.RefreshRenderer();
				// Swaps between the two sprites every 0.2 seconds.
				animationCountdown = 0.2f;
			}
		}
	}

	private void Update()
	{
		AnimationSequence();
	}
}
