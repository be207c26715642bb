/*
 * Makes an inert gravestone that can be picked up and is destroyed by any single hit of 30 or
 * more.
 */
using UnityEngine;

public class Gravestone : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();

        noLight = true;
		interactable = false;
		damageThreshold = 30;
        fireProof = true;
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
