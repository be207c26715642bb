/*
 * Makes a barrel with a permanent fire effect and light. Any single hit of 5 or more destroys it,
 * and DestroyMe3 leaves a fire where it stood.
 */
using UnityEngine;

public class FlamingBarrel : ObjectReal
{
    private PlayfieldObject savedDamagerObject;

	protected override void Awake()
	{
		base.Awake();

        damageThreshold = 5;
		interactable = false;
        Vector3 particlePosition = new Vector3(tr.position.x, tr.position.y + 0.24f, tr.position.z);
        // The particle effect sits 0.24 above the barrel and is scaled to 0.4.
        attachedParticleEffect = gc.spawnerMain.SpawnParticleEffect("FireBarrel", particlePosition, 0f).GetComponent<ParticleEffect>();
        attachedParticleEffect.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        myParticleSystem = attachedParticleEffect.GetComponent<ParticleSystem>();

        gc.spawnerMain.SpawnLightTemp(tr.position, this, "Fire");

        noLight = true;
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

    public override void DestroyMe(PlayfieldObject damagerObject)
    {
        this.savedDamagerObject = damagerObject;
        base.DestroyMe(damagerObject);
    }

    public override void DestroyMe3()
    {
        // Spawns the fire with a null owner at the barrel's position.
        gc.spawnerMain.SpawnFire(null, tr.position);
    }
}
