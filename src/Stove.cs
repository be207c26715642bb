/*
 * A stove that can be picked up and is placed against walls, facing away from them in four
 * directions. This override destroys it only when one hit alone reaches 30.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class Stove : ObjectReal {
    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        faceAwayFromWalls = true;
        fourDirection = true;
        shiftAmountN = 0.4f;
        shiftAmountEW = 0.2f;
        noLight = true;
        interactable = false;
        pickUppable = true;
        damageThreshold = 30;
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
