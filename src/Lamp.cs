/*
 * Makes a lamp that can be picked up, gives off light only when the level's lighting type is
 * "Full", and is destroyed by any single hit of 30 or more. Spilling is off by default and is
 * turned on at destruction only if the last agent to hit it carries the CubeOfLampey item.
 */
using UnityEngine;

public class Lamp : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();

        noLight = true;
		interactable = false;
        chestMoneyTier = 1;
        damageThreshold = 30;
        canSpill = false;
        colliderSize = "Long";
        pickUppable = true;
        customShadow = true;
	}

    protected override void Start()
    {
        base.Start();

        if (gc.lightingType == "Full")
        {
            LightTemp tempLight = gc.spawnerMain.SpawnLightTemp(transform.position, this, "Lamp");
            // Raises the light 0.24 above the lamp's base.
            tempLight.transform.position = new Vector3(tempLight.transform.position.x, tempLight.transform.position.y + 0.24f, tempLight.transform.position.z + 0);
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

    public override void DestroyMe(PlayfieldObject damagerObject)
    {
        // Checked before base destruction runs, so the flag takes effect during that teardown.
        if (lastHitByAgent != null)
        {
            if (lastHitByAgent.inventory.HasItem("CubeOfLampey"))
            {
                canSpill = true;
            }
        }
        base.DestroyMe(damagerObject);
    }
}
