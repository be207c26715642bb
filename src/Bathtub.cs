/*
 * Configures a wall-hugging bathtub that can't be interacted with and is destroyed by a single hit
 * of 30 or more.
 */
using UnityEngine;

public class Bathtub : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();
		noLight = true;
		shiftTowardWalls = true;
		interactable = false;
		damageThreshold = 30;
		pickUppable = true;
		customShadow = true;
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
