/*
 * A toilet that can be picked up and is placed against walls in four directions. Interacting only
 * makes the agent say the ToiletWontGo line and ends the interaction. A single hit of 15 damage or
 * more destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class Toilet : ObjectReal {
    protected override void Awake()
    {
        base.Awake();
        noLight = true;
        shiftTowardWalls = true;
        faceAwayFromWalls = true;
        fourDirection = true;
        shiftAmountEW = 0.2f;
        shiftAmountN = 0.36f;
        damageThreshold = 15;
        pickUppable = true;
        customShadow = true;
    }

    public override void Interact(Agent agent)
    {
        base.Interact(agent);
        interactingAgent.SayDialogue("ToiletWontGo");
        StopInteraction();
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
