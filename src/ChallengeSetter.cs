/*
 * A wall terminal whose Interact opens the "Challenges" scrolling menu; a single hit of 15 or more
 * destroys it.
 */
using UnityEngine;

public class ChallengeSetter : ObjectReal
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
	}

	protected override void Start()
	{
		base.Start();
		MinimapDisplay();
	}

	public override void Interact(Agent agent)
	{
		base.Interact(agent);
		ShowScrollingMenu("Challenges");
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
