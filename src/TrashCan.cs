/*
 * Breakable chest that can be picked up: interacting opens its contents with ShowChest, and Start
 * launches RemoveIfNextToObject right after base setup.
 */
using UnityEngine;


public class TrashCan : ObjectReal
{
    GameObject astar;


    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        destroyIfBetweenWalls = true;
        chestMoneyTier = 1;
        chestReal = true;
        damageThreshold = 5;
        pickUppable = true;
        customShadow = true;
    }


    protected override void Start()
    {
        base.Start();

        StartCoroutine(RemoveIfNextToObject());
    }


    public override void Interact(Agent agent)
    {
        base.Interact(agent);

        ShowChest();
    }


    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);

        // Each hit is compared on its own: a 4-damage hit leaves the can, a 5-damage hit destroys
        // it.
        if (damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
    }
}
