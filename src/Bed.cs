/*
 * A bed that won't let the agent sleep: both Interact and the Sleep button only produce a refusal
 * line. Start sets its depth from its y position. Update turns off interactions, melee hits and
 * pick-up each frame while sleeperAgent is asleep.
 */
using UnityEngine;

public class Bed : ObjectReal
{
	public Agent sleeperAgent;

	protected override void Awake()
	{
		base.Awake();
		shiftTowardWalls = true;
		faceAwayFromWallsFlipEW = true;
		bulletsCanPass = true;
		damageThreshold = 30;
		noLight = true;
		pickUppable = true;
		customShadow = true;
	}

	protected override void Start()
	{
		base.Start();
		// z = -2 + (y + 1.28) / 1000; at y = 0 that gives -1.99872, so the depth shifts slightly
		// with height.
		var newPosition = new Vector3(transform.position.x, transform.position.y, -2f + (transform.position.y + 1.28f) * 100f / 100000f);
		transform.position = newPosition;
		// Places the first child just below the parent's local z.
		transform.GetChild(0).transform.localPosition = new Vector3(0f, 0f, -1E-06f);
	}

	public override void Interact(Agent agent)
	{
		base.Interact(agent);
		Sleep();
	}

	public override void DetermineButtons()
	{
		base.DetermineButtons();
		buttons.Add("Sleep");
	}

	public override void PressedButton(string buttonText)
	{
		base.PressedButton(buttonText);
		switch (buttonText)
		{
			case "Sleep":
				Sleep();
				break;
			default:
				StopInteraction();
				break;
		}
	}

	public void Sleep()
	{
		interactingAgent.SayDialogue("BedWontSleep");
		StopInteraction();
	}

	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
		base.DamagedObject(damagerObject, damageAmount);
		if (damageAmount >= damageThreshold)
		{
			DestroyMe(damagerObject);
		}
	}

	private void Update()
	{
		// With no sleeper, or a sleeper who is awake, the bed behaves as a normal object again.
		if (sleeperAgent != null)
		{
			if (sleeperAgent.sleeping)
			{
				tempNoInteractions = true;
				tempNoMeleeHits = true;
				pickUppable = false;
				return;
			}
			tempNoInteractions = false;
			tempNoMeleeHits = false;
			pickUppable = true;
		}
		else
		{
			tempNoInteractions = false;
			tempNoMeleeHits = false;
			pickUppable = true;
		}
	}
}
