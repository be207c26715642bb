/*
 * A marker that cannot be used, registers itself as gc.startingPoint in Awake and is flagged
 * notRealObject.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class StartingPoint : ObjectReal
{
    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        chestMoneyTier = 3;
        interactable = false;
        gc.startingPoint = this;
        notRealObject = true;
        damageAccumulates = false;
        damageThreshold = 30;
    }
}
