/*
 * Makes a wall-hugging jukebox that can be picked up and is destroyed by any single hit of 15 or
 * more.
 */
using UnityEngine;

public class Jukebox : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();

		interactable = false;
        shiftTowardWalls = true;
		damageThreshold = 15;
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
