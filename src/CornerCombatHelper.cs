/*
 * Creates an invisible, non-interactive placeholder that bullets and melee pass through. It takes
 * the current objectRealCount as its ID before incrementing it, registers itself in both shared
 * object tables and nests under objectRealsNest.
 */
using UnityEngine;


public class CornerCombatHelper : ObjectReal
{
    protected override void Start()
    {
        base.Start();
        notRealObject = true;
        interactable = false;
        mouseable = false;
        bulletsCanPass = true;
        meleeCanPass = true;
        noInterest = true;
        objectName = "CornerCombatHelper";
        objectRealID = gc.objectRealCount++;
        gc.objectRealDic.Add(objectRealID, this);
        gc.objectRealList.Add(this);
        tr.parent = gc.objectRealsNest.transform;
    }
}
