/*
 * Sets up a light stool that bullets pass through, that can't be interacted with and that a single
 * hit of 5 or more destroys.
 */
using UnityEngine;

public class BarStool : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();
		noLight = true;
		bulletsCanPass = true;
		interactable = false;
		damageThreshold = 5;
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
