/*
 * A switch that turns on once: by hand, when an item collides with it, or on any damage. It then
 * calls UseObjectForQuest for the agent held responsible. Outside the Tutorial and HomeBase level
 * types, Start begins RemoveUseObjectIfNoQuest.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class SwitchBasic : ObjectReal
{
    public bool switchOn;

    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        damageThreshold = 30;
        usable = true;
        customShadow = true;

    }

    protected override void Start()
    {
        base.Start();

        if(gc.levelType != "Tutorial" && gc.levelType != "HomeBase")
        {
            StartCoroutine(RemoveUseObjectIfNoQuest());
        }
    }

    public override void Interact(Agent agent)
    {
        base.Interact(agent);
        lastHitByAgent = interactingAgent;
        ToggleSwitch();
        StopInteraction();
    }

    public override void ObjectCollide(PlayfieldObject collidingObject, bool isTrigger)
    {
        base.ObjectCollide(collidingObject, isTrigger);
        // Only objects tagged Item trigger it here, and the item's owner becomes lastHitByAgent.
        if(collidingObject.tag == "Item")
        {
            lastHitByAgent = collidingObject.GetComponent<Item>().owner;
            ToggleSwitch();
        }
    }

    public void determineCloserAgent()
    {
        // An existing lastHitByAgent is kept. Otherwise player one is chosen, and in co-op player
        // two is chosen only when strictly closer, so ties go to player one.
        if(lastHitByAgent == null)
        {
            lastHitByAgent = gc.playerAgent;

            if(gc.coopMode == true)
            {
                if(Vector2.Distance(gc.playerAgent.tr.position, tr.position) > Vector2.Distance(gc.playerAgent2.tr.position, tr.position))
                {
                    lastHitByAgent = gc.playerAgent2;
                }
            }
        }
    }

    public void ToggleSwitch()
    {
        // The switch works one way: once switchOn is true, later calls from Interact, collisions
        // or damage change nothing.
        if(switchOn == false)
        {
            switchOn = true;
            determineCloserAgent();
            UseObjectForQuest(lastHitByAgent);
            interactable = false;
            objectSprite.SetHighlight("Off");
            lightReal.gameObject.SetActive(false);
            spr.SetSprite(spr.GetSpriteIdByName("SwitchBasicOff"));
            gc.OwnCheck(lastHitByAgent, go, "Normal");
            gc.audioHandler.Play(this, "ClickButton");
        }
    }

    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);
        // Every hit flips the switch, even one below the destroy threshold.
        ToggleSwitch();

        if (damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
    }
}
