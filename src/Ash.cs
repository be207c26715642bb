/*
 * Configures a fire-proof, shadowless, non-interactive ash object that bullets and melee pass
 * through.
 */
using UnityEngine;

public class Ash : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();
		interactable = false;
		mouseable = false;
		bulletsCanPass = true;
		meleeCanPass = true;
		noLight = true;
		damageAccumulates = false;
		fireProof = true;
		noShadow = true;
	}
}
