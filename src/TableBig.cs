using UnityEngine;
using UnityEngine.UI;
using InControl;

/// <summary>
/// Huge, breakable table that bullets pass over; damage of at least 30 in one hit destroys it.
/// </summary>
public class TableBig : ObjectReal
{

    protected override void Awake()
    {
        base.Awake();
        colliderSize = "Huge";
        noLight = true;
        bulletsCanPass = true;
        interactable = false;
        damageThreshold = 30;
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
