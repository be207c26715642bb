/*
 * Counter pieces pick their sprite and collider from which neighbouring counters touch them, and
 * they pass player interactions on to a clerk standing behind them. Start finds that clerk, and
 * Interact forwards to the clerk while it stays in range. SetCounterSprite probes the four
 * neighbours one tile (0.64) away. DestroyMe3 asks those neighbours to recompute, so a row of
 * counters reshapes when a piece goes.
 */
using System.Collections;
using UnityEngine;


public class Counter : ObjectReal
{
    #region Core
    protected override void Awake()
    {
        base.Awake();
        noLight = true;
        mouseable = false;
        bulletsCanPass = true;
        noInterest = true;
        damageThreshold = 30;
        customShadow = true;
    }

    /// <summary>
    /// Sets the sprite from the current neighbours, then takes as clerk the first agent in
    /// gc.agentList with an ownerID above 0 that stands closer than 0.74. If no agent qualifies,
    /// counterAgent stays null.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        SetCounterSprite();
        counterAgent = null;
        for (int i = 0; i < gc.agentList.Count; i++)
        {
            Agent currAgent = gc.agentList[i];
            if ((Vector2.Distance(tr.position, currAgent.tr.position) < 0.74f) && currAgent.ownerID > 0)
            {
                counterAgent = currAgent;
                // Only OfficeDrone and Cop clerks are given the Guard goal; any other owned agent
                // still becomes the clerk but keeps its goal.
                if ((currAgent.agentName == "OfficeDrone" || currAgent.agentName == "Cop") && currAgent.ownerID > 0)
                {
                    //we want him to guard the counter
                    currAgent.defaultGoal = "Guard";
                }
                break;
            }
        }
    }
    #endregion //Core



    #region Interaction
    /// <summary>
    /// The counter's own interaction is stopped first, and the clerk must be within 0.84, slightly
    /// wider than the 0.74 used to find it. For example, a clerk found at 0.7 who later moved 0.9
    /// away gives the player nothing.
    /// </summary>
    public override void Interact(Agent agent)
    {
        base.Interact(agent);
        if (counterAgent != null)
        {
            if (Vector2.Distance(tr.position, counterAgent.tr.position) < 0.84f)
            {
                StopInteraction();
                Agent clerk = counterAgent;
                // If the player may not interact with the clerk, the interaction simply ends here.
                if (agent.interactionHelper.CanInteractWithAgent(clerk))
                {
                    // Points the player's interaction at the clerk's sprite and marks it as far
                    // and through a counter before the clerk handles it.
                    agent.interactionHelper.interactionObject = clerk.objectSprite.gameObject;
                    agent.interactionHelper.interactingFar = true;
                    agent.interactionHelper.interactingCounter = true;
                    clerk.Interact(agent);
                }
            }
            else
                StopInteraction();
        }
        else
            StopInteraction();
    }
    #endregion //Interaction



    #region Player
    /// <summary>
    /// Re-runs SetCounterSprite after one frame plus one second.
    /// </summary>
    private IEnumerator SetCounterDelay()
    {
        yield return null;
        yield return new WaitForSeconds(1f);
        SetCounterSprite();
    }
    #endregion //Player



    #region Object
    /// <summary>
    /// A single hit of 30 or more destroys the counter, and in the tutorial it also reports the
    /// break of an owned object.
    /// </summary>
    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);
        if (damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
            if (gc.levelType == "Tutorial")
                gc.tutorial.BreakOwned();
        }
    }

    /// <summary>
    /// Straight runs are checked first, then corners, then single-neighbour ends, so a piece with
    /// east, west and south neighbours becomes CounterEW. With no neighbours, no branch runs and
    /// the sprite and collider stay as they were.
    /// </summary>
    public void SetCounterSprite()
    {
        bool counterEast = gc.tileInfo.IsOverlappingObject((Vector2)tr.position + new Vector2(0.64f, 0f), "ObjectReal", "Counter");
        bool counterWest = gc.tileInfo.IsOverlappingObject((Vector2)tr.position + new Vector2(-0.64f, 0f), "ObjectReal", "Counter");
        bool counterNorth = gc.tileInfo.IsOverlappingObject((Vector2)tr.position + new Vector2(0f, 0.64f), "ObjectReal", "Counter");
        bool counterSouth = gc.tileInfo.IsOverlappingObject((Vector2)tr.position + new Vector2(0f, -0.64f), "ObjectReal", "Counter");
        if (counterEast && counterWest)
        {
            spr.SetSprite(spr.GetSpriteIdByName("CounterEW"));
            //Set offset and bounds
            objectCollider.offset = new Vector2(0f, 0.02f);
            objectCollider.size = new Vector2(0.64f, 0.12f);
        }
        else if (counterNorth && counterSouth)
        {
            spr.SetSprite(spr.GetSpriteIdByName("CounterNS"));
            //Set offset and bounds
            objectCollider.offset = new Vector2(0f, 0f);
            objectCollider.size = new Vector2(0.36f, 0.64f);
        }
        else if (counterEast && counterSouth)
        {
            // Corner sprites are named for where the piece sits: with neighbours to the east and
            // south, it is the north-west corner.
            spr.SetSprite(spr.GetSpriteIdByName("CounterNW"));
            //Set offset and bounds
            objectCollider.offset = new Vector2(0f, -0.1f);
            objectCollider.size = new Vector2(0.36f, 0.36f);
        }
        else if (counterWest && counterSouth)
        {
            spr.SetSprite(spr.GetSpriteIdByName("CounterNE"));
            //Set offset and bounds
            objectCollider.offset = new Vector2(0f, -0.1f);
            objectCollider.size = new Vector2(0.36f, 0.36f);
        }
        else if (counterEast && counterNorth)
        {
            spr.SetSprite(spr.GetSpriteIdByName("CounterSW"));
            //Set offset and bounds
            objectCollider.offset = new Vector2(0f, 0.12f);
            objectCollider.size = new Vector2(0.36f, 0.32f);
        }
        else if (counterWest && counterNorth)
        {
            spr.SetSprite(spr.GetSpriteIdByName("CounterSE"));
            //Set offset and bounds
            objectCollider.offset = new Vector2(0f, 0.12f);
            objectCollider.size = new Vector2(0.36f, 0.32f);
        }
        else if (counterEast)
        {
            // An end with only an east neighbour probes 0.48 west for a wall. If it finds one, the
            // end moves 0.06 toward the wall and takes the wall-capped sprite, and the west-only
            // and south-only ends mirror this.
            spr.SetSprite(spr.GetSpriteIdByName("CounterEWEndW"));
            //Set offset and bounds
            objectCollider.offset = new Vector2(0f, 0.02f);
            objectCollider.size = new Vector2(0.64f, 0.12f);
            if (gc.tileInfo.IsOverlapping((Vector2)tr.position + new Vector2(-0.48f, 0f), "Wall"))
            {
                tr.position = new Vector3(tr.position.x - 0.06f, tr.position.y, tr.position.z);
                spr.SetSprite(spr.GetSpriteIdByName("CounterEWEndWWall"));
                //Set offset and bounds
                objectCollider.offset = new Vector2(0f, 0.02f);
                objectCollider.size = new Vector2(0.64f, 0.12f);
            }
        }
        else if (counterWest)
        {
            spr.SetSprite(spr.GetSpriteIdByName("CounterEWEndE"));
            //Set offset and bounds
            objectCollider.offset = new Vector2(0f, 0.02f);
            objectCollider.size = new Vector2(0.64f, 0.12f);
            if (gc.tileInfo.IsOverlapping((Vector2)tr.position + new Vector2(0.48f, 0f), "Wall"))
            {
                tr.position = new Vector3(tr.position.x + 0.06f, tr.position.y, tr.position.z);
                spr.SetSprite(spr.GetSpriteIdByName("CounterEWEndEWall"));
                //Set offset and bounds
                objectCollider.offset = new Vector2(0f, 0.02f);
                objectCollider.size = new Vector2(0.64f, 0.12f);
            }
        }
        else if (counterNorth)
        {
            spr.SetSprite(spr.GetSpriteIdByName("CounterNSEndS"));
            //Set offset and bounds
            objectCollider.offset = new Vector2(0f, 0.12f);
            objectCollider.size = new Vector2(0.36f, 0.32f);
            // The end with only a north neighbour probes a full 0.64 south, and on a wall it
            // changes sprite and collider without moving.
            if (gc.tileInfo.IsOverlapping((Vector2)tr.position + new Vector2(0f, -0.64f), "Wall"))
            {
                spr.SetSprite(spr.GetSpriteIdByName("CounterNSEndSWall"));
                //Set offset and bounds
                objectCollider.offset = new Vector2(0f, 0f);
                objectCollider.size = new Vector2(0.36f, 0.64f);
            }
        }
        else if (counterSouth)
        {
            spr.SetSprite(spr.GetSpriteIdByName("CounterNSEndN"));
            //Set offset and bounds
            objectCollider.offset = new Vector2(0f, -0.1f);
            objectCollider.size = new Vector2(0.36f, 0.36f);
            if (gc.tileInfo.IsOverlapping((Vector2)tr.position + new Vector2(0f, 0.64f), "Wall"))
            {
                tr.position = new Vector3(tr.position.x, tr.position.y + 0.06f, tr.position.z);
                spr.SetSprite(spr.GetSpriteIdByName("CounterNSEndNWall"));
                //Set offset and bounds
                objectCollider.offset = new Vector2(0f, 0f);
                objectCollider.size = new Vector2(0.36f, 0.64f);
            }
        }
    }
    /// <summary>
    /// Tells each adjacent counter to recompute its sprite, so the row or corner reshapes around
    /// the gap this piece leaves.
    /// </summary>
    public override void DestroyMe3()
    {
        GameObject oldCounter;
        oldCounter = gc.tileInfo.IsOverlappingObject((Vector2)tr.position + new Vector2(0.64f, 0f), "ObjectReal", "Counter");
        // The overlap result is used here as a GameObject and tested with Unity's implicit bool
        // before its Counter is refreshed.
        if (oldCounter)
            oldCounter.GetComponent<Counter>().SetCounterSprite();
        oldCounter = gc.tileInfo.IsOverlappingObject((Vector2)tr.position + new Vector2(-0.64f, 0f), "ObjectReal", "Counter");
        if (oldCounter)
            oldCounter.GetComponent<Counter>().SetCounterSprite();
        oldCounter = gc.tileInfo.IsOverlappingObject((Vector2)tr.position + new Vector2(0f, 0.64f), "ObjectReal", "Counter");
        if (oldCounter)
            oldCounter.GetComponent<Counter>().SetCounterSprite();
        oldCounter = gc.tileInfo.IsOverlappingObject((Vector2)tr.position + new Vector2(0f, -0.64f), "ObjectReal", "Counter");
        if (oldCounter)
            oldCounter.GetComponent<Counter>().SetCounterSprite();
    }
    #endregion //Object
}
