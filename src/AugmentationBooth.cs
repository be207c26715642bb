/*
 * Offers up to three trait augmentations, each paid for with one AugmentationCanister.
 * FindAugmentations runs at Start: it removes traits already held by player one (and player two in
 * co-op) from a fixed pool of seven, then draws up to three distinct ones into finalTraitList.
 * Each trait becomes a button with a tooltip filled in by EnteredButton. PressedButton grants the
 * chosen trait and removes it, and the booth becomes non-functional once none are left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AugmentationBooth : ObjectReal
{
	/// <summary>
	/// Working pool; traits are removed as they are found to be owned or are drawn.
	/// </summary>
	public List<string> potentialTraitList = new List<string>();

	/// <summary>
	/// Traits offered as buttons; one is removed each time it is bought.
	/// </summary>
	public List<string> finalTraitList = new List<string>();

	protected override void Awake()
	{
		base.Awake();
		shiftTowardWalls = true;
		faceAwayFromWalls = true;
		fourDirection = true;
		shiftAmountEW = 0.2f;
		shiftAmountN = 0.36f;
		damageThreshold = 15;
		buttonsHaveTooltips = true;
		pickUppable = true;
		customShadow = true;
	}

	protected override void Start()
	{
		base.Start();
		MinimapDisplay();
		FindAugmentations();
	}

	public void FindAugmentations()
	{
		potentialTraitList.Add("Likeable");
		potentialTraitList.Add("MoreFollowers");
		potentialTraitList.Add("GoodTrader");
		potentialTraitList.Add("KnockbackLess");
		potentialTraitList.Add("MedicalProfessional");
		potentialTraitList.Add("IdentifyScience");
		potentialTraitList.Add("RegenerateHealthWhenLow");
		foreach (var trait in gc.playerAgent.statusEffects.TraitList)
		{
			if (potentialTraitList.Contains(trait.traitName))
			{
				potentialTraitList.Remove(trait.traitName);
			}
		}
		if (gc.coopMode)
		{
			foreach (var trait in gc.playerAgent2.statusEffects.TraitList)
			{
				if (potentialTraitList.Contains(trait.traitName))
				{
					potentialTraitList.Remove(trait.traitName);
				}
			}
		}
		if (potentialTraitList.Count > 0)
		{
			// Random.Range with ints excludes the upper bound, so any index into the remaining
			// pool can be picked; removing the drawn trait prevents duplicates. Example: if the
			// players already hold five of the seven, only two remain and just two are offered.
			var trait = potentialTraitList[Random.Range(0, potentialTraitList.Count)];
			finalTraitList.Add(trait);
			potentialTraitList.Remove(trait);
		}
		if (potentialTraitList.Count > 0)
		{
			var trait = potentialTraitList[Random.Range(0, potentialTraitList.Count)];
			finalTraitList.Add(trait);
			potentialTraitList.Remove(trait);
		}
		if (potentialTraitList.Count > 0)
		{
			var trait = potentialTraitList[Random.Range(0, potentialTraitList.Count)];
			finalTraitList.Add(trait);
			potentialTraitList.Remove(trait);
		}
		// With nothing left to offer, the booth is marked non-functional from the start.
		if (finalTraitList.Count == 0)
		{
			functional = false;
		}
	}

	public override void Interact(Agent agent)
	{
		base.Interact(agent);
		if (!isBroken())
		{
			if (interactingAgent.inventory.HasItem("AugmentationCanister"))
			{
				ShowObjectButtons();
			}
			else
			{
				interactingAgent.SayDialogue("AugmentationBoothNoCanister");
				StopInteraction();
			}
		}
	}

	public override void DetermineButtons()
	{
		base.DetermineButtons();
		foreach (string text in finalTraitList)
		{
			buttons.Add(text);
		}
	}

	public override void EnteredButton(string buttonText)
	{
		base.EnteredButton(buttonText);
		Text nameText;
		Text descriptionText;
		Text extraText;
		// Keyboard players use the screen tooltip and others the world-space one; each has name,
		// description and extra text as its first three children.
		if (interactingAgent.controllerType == "Keyboard")
		{
			nameText = interactingAgent.mainGUI.invInterface.tooltip.transform.GetChild(0).GetComponent<Text>();
			descriptionText = interactingAgent.mainGUI.invInterface.tooltip.transform.GetChild(1).GetComponent<Text>();
			extraText = interactingAgent.mainGUI.invInterface.tooltip.transform.GetChild(2).GetComponent<Text>();
		}
		else
		{
			nameText = interactingAgent.mainGUI.invInterface.tooltipWorldSpace.transform.GetChild(0).GetComponent<Text>();
			descriptionText = interactingAgent.mainGUI.invInterface.tooltipWorldSpace.transform.GetChild(1).GetComponent<Text>();
			extraText = interactingAgent.mainGUI.invInterface.tooltipWorldSpace.transform.GetChild(2).GetComponent<Text>();
		}
		// Hovering Done clears the tooltip; any other button is treated as a trait name and looked
		// up for its name and description.
		if (buttonText == "Done")
		{
			nameText.text = string.Empty;
			descriptionText.text = string.Empty;
			extraText.text = string.Empty;
		}
		else
		{
			nameText.text = gc.nameDB.GetName(buttonText, "StatusEffect");
			descriptionText.text = gc.nameDB.GetName(buttonText, "Description");
			extraText.text = string.Empty;
		}
	}

	public override void PressedButton(string buttonText, int buttonPrice)
	{
		base.PressedButton(buttonText, buttonPrice);
		if (buttonText == "Done")
		{
			StopInteraction();
		}
		else
		{
			// The canister is checked again at press time, since it may have been used since
			// Interact.
			if (interactingAgent.inventory.HasItem("AugmentationCanister"))
			{
				interactingAgent.inventory.SubtractFromItemCount(interactingAgent.inventory.FindItem("AugmentationCanister"), 1);
				interactingAgent.statusEffects.AddTrait(buttonText);
				interactingAgent.SayDialogue("AugmentationBoothSuccess");
				finalTraitList.Remove(buttonText);
				if (finalTraitList.Count == 0)
				{
					functional = false;
				}
			}
			else
			{
				interactingAgent.SayDialogue("AugmentationBoothNoCanister");
			}
			StopInteraction();
		}
	}

	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
		base.DamagedObject(damagerObject, damageAmount);
		if (damageAmount >= damageThreshold)
		{
			DestroyMe(damagerObject);
		}
	}
}
