/*
 * Wall-mounted gun that, while switched on, turns toward the nearest visible agent matching its
 * target mode and fires every 0.3 seconds. FindOpponent rebuilds agentsInView from gc.agentList
 * using isOpponent and a clear linecast, then stores the closest agent as opponent, which Update
 * reads each frame to aim and shoot. The mode lives in the targets string. A remote hack leads
 * through FinishedOperating to buttons whose handler changes the mode and calls
 * SetTargetRelationships, rewriting how agents relate to the turret's objectAgent. Trap and
 * SwitchOn set functional, which both FindOpponent and Update require.
 */
using System.Collections.Generic;
using UnityEngine;


public class Turret : ObjectReal
{
    public Agent opponent;
    public int stage;
    public float timeToNextStage;
    /// <summary>
    /// Counts down in Update; a bullet fires when it reaches 0 and it is reset to 0.3.
    /// </summary>
    public float timeSinceLastBullet;
    public float timeSinceLastFlamethrowerFire;
    /// <summary>
    /// Starts as "NonOwners" from Awake; isOpponent acts on "NonOwners", "Owners" and "Everyone".
    /// </summary>
    public string targets;
    /// <summary>
    /// Layers whose colliders block the turret's line of sight in HasLOSObject360.
    /// </summary>
    public LayerMask myLayerMaskEfficient;

    /// <summary>
    /// Opponents already fired on; each entry triggers the hate spread in Update only once.
    /// </summary>
    public List<Agent> agentsWhoObjectHates = new List<Agent>();
    /// <summary>
    /// Cleared on every FindOpponent call and refilled only with opponents in clear line of sight.
    /// </summary>
    public List<Agent> agentsInView = new List<Agent>();

    Movement movement;


    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        faceAwayFromWalls = true;
        shiftAmountEW = 0.2f;
        shiftAmountN = 0.36f;
        interactable = false;
        attachedToWall = true;
        hackable = true;
        hazardType = "NoFlee";
        timeToNextStage = 3f;
        targets = "NonOwners";
        damageThreshold = 15;
        movement = GetComponent<Movement>();

        // Tutorial levels disable spawnChanceSpecial; every other level type enables it.
        if (gc.levelType == "Tutorial")
        {
            spawnChanceSpecial = false;
        }
        else
        {
            spawnChanceSpecial = true;
        }
    }


    protected override void Start()
    {
        base.Start();

        gc.spawnerMain.SpawnDanger(this, "Major", "Normal");
        StartCoroutine(SpawnObjectAgentAtStart());

        // The hitbox is 0.8 square, shifted 0.16 along the turret's local x axis.
        objectHitbox.offset = new Vector2(0.16f, 0f);
        objectHitbox.size = new Vector2(0.8f, 0.8f);

        int xIndex = 0;
        int yIndex = 0;
        // The lookup point is 0.16 below the turret; its indices select the neighbouring tiles
        // checked below.
        gc.tileInfo.tilemapWalls.GetTileAtPosition(new Vector3(tr.position.x, tr.position.y - 0.16f), out xIndex, out yIndex);
        // N and S first rotate to 90 or 270 degrees, then angle 45 degrees toward a side whose
        // tile has a wall material and shift 0.16 toward it. E and W only rotate and shift 0.16
        // horizontally. Example: N with a wall to the left gives 45 degrees and a move of (-0.16,
        // -0.16).
        switch (direction)
        {
            case "N":
                tr.rotation = Quaternion.Euler(0, 0, 90);

                if (gc.tileInfo.tileArray[xIndex - 1, yIndex].wallMaterial != string.Empty)
                {
                    tr.rotation = Quaternion.Euler(0, 0, 45);
                    tr.position = new Vector3(tr.position.x - 0.16f, tr.position.y - 0.16f, tr.position.z);
                }
                else if (gc.tileInfo.tileArray[xIndex + 1, yIndex].wallMaterial != string.Empty)
                {
                    tr.rotation = Quaternion.Euler(0, 0, 135);
                    tr.position = new Vector3(tr.position.x + 0.16f, tr.position.y - 0.16f, tr.position.z);
                }
                else
                {
                    tr.position = new Vector3(tr.position.x, tr.position.y - 0.16f, tr.position.z);
                }
                break;
            case "S":
                tr.rotation = Quaternion.Euler(0, 0, 270);

                // S uses the same side test as N but moves up 0.14 instead of down 0.16.
                if (gc.tileInfo.tileArray[xIndex - 1, yIndex].wallMaterial != string.Empty)
                {
                    tr.rotation = Quaternion.Euler(0, 0, 315);
                    tr.position = new Vector3(tr.position.x - 0.16f, tr.position.y + 0.14f, tr.position.z);
                }
                else if (gc.tileInfo.tileArray[xIndex + 1, yIndex].wallMaterial != string.Empty)
                {
                    tr.rotation = Quaternion.Euler(0, 0, 225);
                    tr.position = new Vector3(tr.position.x + 0.16f, tr.position.y + 0.14f, tr.position.z);
                }
                else
                {
                    tr.position = new Vector3(tr.position.x, tr.position.y + 0.14f, tr.position.z);
                }
                break;
            case "E":
                tr.rotation = Quaternion.Euler(0, 0, 0);
                tr.position = new Vector3(tr.position.x - 0.16f, tr.position.y, tr.position.z);
                break;
            case "W":
                tr.rotation = Quaternion.Euler(0, 0, 180);
                tr.position = new Vector3(tr.position.x + 0.16f, tr.position.y, tr.position.z);
                break;
        }
    }


    public override void Trap(Agent myAgent)
    {
        base.Trap(myAgent);
        SwitchOn();
    }


    public override void Interact(Agent agent)
    {
        base.Interact(agent);
    }


    public override void InteractFar(Agent agent)
    {
        base.InteractFar(agent);

        // Every remote interaction starts the 2-second hack; FinishedOperating then shows the
        // targeting buttons.
        StartCoroutine(Operating(interactingAgent, interactingAgent.interactingUsingItem, 2f, false, "Hacking"));
    }


    public override void FinishedOperating()
    {
        if (interactingAgent.interactionHelper.interactingFar)
        {
            ShowObjectButtons();
        }
    }


    public override void DetermineButtons()
    {
        base.DetermineButtons();

        buttons.Add("TurretAttackOwners");
        buttons.Add("TurretAttackNonOwners");
        buttons.Add("TurretAttackEveryone");
    }


    public override void PressedButton(string buttonText, int buttonPrice)
    {
        base.PressedButton(buttonText, buttonPrice);

        // Each recognised button sets targets and rewrites relationships at once, before the next
        // FindOpponent; unknown buttons only end the interaction.
        switch (buttonText)
        {
            case "TurretAttackEveryone":
                targets = "Everyone";
                SetTargetRelationships();
                StopInteraction();
                break;
            case "TurretAttackAllies":
                targets = "Allies";
                SetTargetRelationships();
                StopInteraction();
                break;
            case "TurretAttackEnemies":
                targets = "Enemies";
                SetTargetRelationships();
                StopInteraction();
                break;
            case "TurretAttackOwners":
                targets = "Owners";
                SetTargetRelationships();
                StopInteraction();
                break;
            case "TurretAttackNonOwners":
                targets = "NonOwners";
                SetTargetRelationships();
                StopInteraction();
                break;
            default:
                StopInteraction();
                break;
        }
    }


    /// <summary>
    /// Passes false for brainMustBeActive, so agents with inactive brains are reclassified too.
    /// Opponents get hate and strikes toward objectAgent zeroed and a mutual Neutral relationship.
    /// Non-opponents whose ownerID equals the turret's owner become mutually Aligned, and all
    /// others keep their relationships.
    /// </summary>
    public void SetTargetRelationships()
    {
        for (int i = 0; i < gc.agentList.Count; i++)
        {
            if (isOpponent(gc.agentList[i], false))
            {
                gc.agentList[i].relationships.SetRelHate(objectAgent, 0);
                gc.agentList[i].relationships.SetStrikes(objectAgent, 0);
                gc.agentList[i].relationships.SetRel(objectAgent, "Neutral");
                objectAgent.relationships.SetRel(gc.agentList[i], "Neutral");
            }
            else if (gc.agentList[i].ownerID == owner)
            {
                gc.agentList[i].relationships.SetRelHate(objectAgent, 0);
                gc.agentList[i].relationships.SetStrikes(objectAgent, 0);
                gc.agentList[i].relationships.SetRel(objectAgent, "Aligned");
                objectAgent.relationships.SetRel(gc.agentList[i], "Aligned");
            }
        }
    }


    public void ToggleFunctional()
    {
        if (functional)
        {
            SwitchOff();
        }
        else
        {
            SwitchOn();
        }
    }


    public void SwitchOn()
    {
        functional = true;
    }


    public void SwitchOff()
    {
        functional = false;
    }


    /// <summary>
    /// The result depends only on the linecast hitting nothing in myLayerMaskEfficient, so an agent
    /// behind the turret counts as visible.
    /// </summary>
    public bool HasLOSObject360(PlayfieldObject playfieldObject)
    {
        Vector2 vecToObject = playfieldObject.tr.position - tr.position;
        float angle = Vector2.Angle(vecToObject, tr.right);
        if (Physics2D.Linecast(tr.position, playfieldObject.tr.position, myLayerMaskEfficient))
        {
            return false;
        }

        return true;
    }


    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);

        // Each hit is compared alone: 14 damage leaves the turret, 15 destroys it.
        if (damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
    }


    public bool isOpponent(Agent myAgent, bool brainMustBeActive)
    {
        // Invisible, ghost and object agents never count, nor prisoners (prisoner above 0) with
        // ownerID 0; with brainMustBeActive set, inactive brains are excluded too.
        if (!brainMustBeActive || myAgent.brain.active)
        {
            if (!myAgent.invisible && !myAgent.ghost && !myAgent.objectAgent)
            {
                if (myAgent.prisoner <= 0 || myAgent.ownerID != 0)
                {
                    if (targets == "NonOwners")
                    {
                        // Example: turret owner 1, chunk 3, sector 0; an agent with ownerID 1 from
                        // chunk 5 still counts, because the chunks differ and the turret's sector
                        // is 0.
                        if (myAgent.ownerID != owner || (myAgent.startingChunk != startingChunk && (startingSector == 0 || myAgent.startingSector != startingSector)))
                        {
                            return true;
                        }
                    }
                    else if (targets == "Owners")
                    {
                        if (myAgent.ownerID == owner)
                        {
                            // "Owners" is the exact negation of the "NonOwners" test: the same
                            // ownerID and either the same starting chunk or the same nonzero
                            // starting sector.
                            if (myAgent.startingChunk == startingChunk || (startingSector != 0 && myAgent.startingSector == startingSector))
                            {
                                return true;
                            }
                        }
                    }
                    else if (targets == "Everyone")
                    {
                        return true;
                    }
                }
            }
        }

        // Any other targets value, or any agent filtered out above, gives false.
        return false;
    }


    public void FindOpponent()
    {
        // Clearing first drops a target that has left view or stopped qualifying.
        agentsInView.Clear();
        if (functional && !destroyed)
        {
            opponent = null;
            // When the turret is off or destroyed the list stays empty, so the closest-agent
            // search below finds no opponent.
            for (int i = 0; i < gc.agentList.Count; i++)
            {
                bool agentIsOpponent = isOpponent(gc.agentList[i], true);

                if (agentIsOpponent)
                {
                    if (HasLOSObject360(gc.agentList[i]))
                    {
                        agentsInView.Add(gc.agentList[i]);
                    }
                }
            }
        }

        opponent = null;
        Agent closestAgent = null;
        float distance = 100000f;
        // A strictly smaller distance is needed to replace the best, so ties keep the earlier
        // agent in gc.agentList order; the 100000 start lets any nearer agent win.
        for (int i = 0; i < agentsInView.Count; i++)
        {
            float dist = Vector2.Distance(tr.position, agentsInView[i].tr.position);
            if (dist < distance)
            {
                closestAgent = agentsInView[i];
                distance = dist;
            }
        }
        if (closestAgent != null)
        {
            opponent = closestAgent;
        }
    }


    void Update()
    {
        // Update never searches for targets; it only acts on the opponent FindOpponent stored.
        if (functional && !destroyed && activeObject && opponent != null)
        {
            timeSinceLastBullet -= Time.deltaTime;
            Vector3 dirToOpponent = opponent.tr.position - tr.position;
            dirToOpponent.Normalize();
            float angle = Mathf.Atan2(dirToOpponent.y, dirToOpponent.x) * Mathf.Rad2Deg;
            Quaternion newRot = Quaternion.Euler(0, 0, angle);
            // Slerp with t = deltaTime * 15 covers a share of the remaining turn each frame, about
            // a quarter at 60 frames a second, so the aim eases toward the target.
            tr.rotation = Quaternion.Slerp(tr.rotation, newRot, Time.deltaTime * 15);

            // At most one bullet per 0.3 seconds, checked once per frame.
            if (timeSinceLastBullet <= 0f)
            {
                timeSinceLastBullet = 0.3f;
                Bullet turretBullet = gc.spawnerMain.SpawnBullet(tr.position, "Normal", this);
                turretBullet.movement.RotateToObjectOffset(opponent.go);
                // The bullet spawns at the turret centre, is aimed at the opponent, then is moved
                // 0.48 units forward along that heading.
                turretBullet.movement.MoveForwardTransform(0.48f);

                gc.audioHandler.Play(this, "MachineGunFire");

                // On the first shot at a new opponent, every agent Aligned, LightAligned or
                // Submissive toward it adds 5 hate toward objectAgent; later shots at the same
                // opponent skip this.
                if (!(agentsWhoObjectHates.Contains(opponent)))
                {
                    agentsWhoObjectHates.Add(opponent);
                    for (int i = 0; i < gc.agentList.Count; i++)
                    {
                        string rel = gc.agentList[i].relationships.GetRel(opponent);
                        if (rel == "Aligned" || rel == "LightAligned" || rel == "Submissive")
                        {
                            gc.agentList[i].relationships.AddRelHate(objectAgent, 5);
                        }
                    }
                }
            }
        }
    }
}
