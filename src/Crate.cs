/// <summary>
/// A breakable, pickable object flagged as a real chest with money tier 1 that is not directly
/// interactable. Start launches RemoveUseObjectIfNoQuest, and any single hit of 15 or more damage
/// destroys it through DestroyMe.
/// </summary>
public class Crate : ObjectReal
{
    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        chestMoneyTier = 1;
        chestReal = true;
        damageThreshold = 15;
        destroyableForQuest = true;
        interactable = false;
        pickUppable = true;
        customShadow = true;
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(RemoveUseObjectIfNoQuest());
    }

    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);
        if (damageAmount >= damageThreshold)
            DestroyMe(damagerObject);
    }
}
