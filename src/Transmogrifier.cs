/*
 * A machine that offers a TransformItem use-on prompt when interacted with and calls
 * MinimapDisplay at Start. Combining a non-quest item with it destroys that item and has the agent
 * say the machine is broken. A single hit of 30 damage or more destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class Transmogrifier : ObjectReal
{       

    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        faceAwayFromWalls = true;
        fourDirection = true;
        shiftAmountEW = 0.2f;
        shiftAmountN = 0.36f;
        damageThreshold = 30;
        pickUppable = true;
        customShadow = true;
        
    }

    protected override void Start()
    {
        base.Start();
        MinimapDisplay();
    }

    public override void Interact(Agent agent)
    {
        base.Interact(agent);   
        if(!isBroken())
        {
            ShowUseOn("TransformItem");
        }
    }

    public override bool UseItemOnObject(InvItem item, int slotNum, string combineType, string useOnType)
    {
        // Quest items get false. Any other item returns true, but it is destroyed only when
        // combineType is Combine.
        if(!item.questItem)
        {
            if (combineType == "Combine")
            {
                playerInvDatabase.DestroyItem(item);
                interactingAgent.Say("Looks like the machine is broken...");
                StopInteraction();
            }

            return true;
        }

        return false;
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
