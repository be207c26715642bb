/*
 * Wall-attached, four-direction object that shows on the minimap from Start, opens an "Items"
 * scrolling menu on interaction, and is destroyed by any single hit of 15 or more damage.
 */
using UnityEngine;


public class Unlocker : ObjectReal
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

        ShowScrollingMenu("Items");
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
