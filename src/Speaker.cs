/*
 * A speaker that cannot be used, is unlit, can be picked up and is placed against walls. Any
 * single hit of 15 damage or more destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class Speaker : ObjectReal
{
    protected override void Awake()
    {
        base.Awake();

        noLight = true;
        shiftTowardWalls = true;
        interactable = false;
        pickUppable = true;
        damageThreshold = 15;
        customShadow = true;
    }

    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);
        if(damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
    }

}
