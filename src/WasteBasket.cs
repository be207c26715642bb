/*
 * Quest container that takes the quest's starting item from an agent. Interact looks in the
 * agent's inventory for an item named like useForQuest.startingItem1, moves it into the basket's
 * inventory and records the quest use through PlantItem. PlantItem acts once, after which the
 * basket is no longer interactable and its highlight is off. Start launches
 * RemoveUseObjectIfNoQuest, and single hits of 15 or more destroy it.
 */
using UnityEngine;
using Pathfinding;


public class WasteBasket : ObjectReal
{
    public bool itemPlanted;


    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        damageThreshold = 15;
        plantable = true;
        pickUppable = true;
        customShadow = true;
    }


    protected override void Start()
    {
        base.Start();

        StartCoroutine(RemoveUseObjectIfNoQuest());
    }


    public override void Interact(Agent agent)
    {
        base.Interact(agent);

        // Without the item the agent says "CantPlant"; either way the interaction ends.
        InvItem item = interactingAgent.inventory.FindItem(useForQuest.startingItem1.invItemName);
        if (item != null)
        {
            // Set before PlantItem so the agent who planted is the one credited with the quest
            // use.
            lastHitByAgent = interactingAgent;
            interactingAgent.inventory.DestroyItem(item);
            objectInvDatabase.AddItem(item);
            PlantItem();
            gc.OwnCheck(interactingAgent, go, "Normal");
            StopInteraction();
        }
        else
        {
            interactingAgent.SayDialogue("CantPlant");
            StopInteraction();
        }
    }


    /// <summary>
    /// Used only when lastHitByAgent is null: it picks the first player, or in co-op the second
    /// player if strictly closer; a tie keeps the first player.
    /// </summary>
    public void determineCloserAgent()
    {
        if (lastHitByAgent == null)
        {
            lastHitByAgent = gc.playerAgent;
            if (gc.coopMode && Vector2.Distance(gc.playerAgent.tr.position, tr.position) > Vector2.Distance(gc.playerAgent2.tr.position, tr.position))
            {
                lastHitByAgent = gc.playerAgent2;
            }
        }
    }


    public void PlantItem()
    {
        // The flag makes repeat calls do nothing, so the quest use is recorded once.
        if (!itemPlanted)
        {
            itemPlanted = true;
            determineCloserAgent();
            UseObjectForQuest(lastHitByAgent);
            interactable = false;
            objectSprite.SetHighlight("Off");
        }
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
