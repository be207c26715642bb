using UnityEngine;
using UnityEngine.UI;
using InControl;

/// <summary>
/// Breakable table that bullets pass over; damage of at least 30 in one hit destroys it.
/// </summary>
public class Table : ObjectReal
{


    protected override void Awake()
    {
        base.Awake();

        noLight = true;
        bulletsCanPass = true;
        interactable = false;
        pickUppable = true;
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
