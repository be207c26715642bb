/*
 * Configures a wall-facing chair that can't be interacted with. It is destroyed by a single hit of
 * 30 or more, or of 5 or more for objects whose name contains "Chair2".
 */
using UnityEngine;

public class Chair : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();
		noLight = true;
		shiftTowardWalls = true;
		faceAwayFromWalls = true;
		fourDirection = true;
		bulletsCanPass = true;
		interactable = false;
		damageThreshold = 30;
		pickUppable = true;
		customShadow = true;
	}

	protected override void Start()
	{
		base.Start();
		// Runs after Awake, so this lower threshold replaces the 30 set there.
		if (name.Contains("Chair2"))
		{
			damageThreshold = 5;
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
