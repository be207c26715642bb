/*
 * Runs a wall-mounted fire trap that alternates between idle and spewing fire bullets toward the
 * first wall in its facing direction. Start finds that wall, and SetupDanger sizes a danger zone
 * and a pathing zone to span the gap up to it. Update drives a two-state timer, and agents inside
 * the danger zone are frozen, released and re-pathed as the state changes. Trap starts spewing and
 * turns the spewer into a moving object that slides sideways and reverses when it hits a wall or a
 * solid object. SwitchOff and SwitchOn tear down and rebuild the danger zone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

/// <summary>
/// The two state times are drawn once per instance in Awake, so each spewer keeps its own fixed
/// rhythm.
/// </summary>
public class FireSpewer : ObjectReal
{
	/// <summary>
	/// 0 is idle and 1 is spewing. Update switches between them and StartSpewing enters 1.
	/// </summary>
	public int state;
	public float timeToNextstate;
	/// <summary>
	/// Despite the name, this counts down to the next bullet: 0.05 seconds between shots while
	/// spewing.
	/// </summary>
	public float timeSinceLastBullet;
	/// <summary>
	/// Counts up in Update, capped near 5, and is reset to zero by every new bullet. StartedFire
	/// reads it to tell whether firing has stopped.
	/// </summary>
	public float timeSinceLastFlamethrowerFire;
    /// <summary>
    /// Counts down to the next 0.2-second check that freezes agents crossing the flame.
    /// </summary>
    public float timeSinceLastPathChange;
    /// <summary>
    /// Only set once the spewer becomes a moving object, always perpendicular to its facing
    /// direction.
    /// </summary>
    string movementDirection;
    public float state0Time;
    public float state1Time;
    /// <summary>
    /// False after a spewing check has frozen agents. Idle mode uses it to release them only once.
    /// </summary>
    public bool agentsCanMove;
    /// <summary>
    /// Recorded before Start rotates or shifts anything, so the wall search steps from a fixed
    /// origin.
    /// </summary>
    Vector3 originalPosition;
    /// <summary>
    /// The first wall found in the facing direction. SetupDanger measures both zones against it, so
    /// it must be found first.
    /// </summary>
    GameObject myBlocker;

    protected override void Awake()
	{
		base.Awake();

		shiftTowardWalls = true;
		faceAwayFromWalls = true;
		fourDirection = true;
		shiftAmountEW = 0.2f;
		shiftAmountN = 0.36f;
		interactable = false;
		hazardType = "NoFlee";
		fireProof = true;
        noInterest = true;
        attachedToWall = true;

		// Both helpers are child objects. The danger zone hangs off dangerHelper, and
		// pathingHelper carries the pathing tag.
		dangerHelper = tr.FindChild("DangerHelper").GetComponent<PlayfieldObject>();
        pathingHelper = tr.FindChild("PathingHelper").GetComponent<PlayfieldObject>();

        // Each phase lasts between 1 and 3 seconds and starts in the idle phase.
        state0Time = UnityEngine.Random.Range(1f, 3f);
        state1Time = UnityEngine.Random.Range(1f, 3f);
        timeToNextstate = state0Time;
        agentsCanMove = true;
        originalPosition = tr.position;

		if (gc.levelType == "Tutorial")
			spawnChanceSpecial = false;
		else
			spawnChanceSpecial = true;
	}

	protected override void Start()
	{
		base.Start();

        float tempRotation = 0;
		// Maps facing to a z rotation: N 0, S 180, E 270, W 90. For E and W the danger helper is
		// turned 90 degrees so its box lies along the horizontal flame.
		switch (direction)
		{
		case "N":
                tempRotation = 0;
			break;
		case "S":
                tempRotation = 180;
			break;
		case "E":
                tempRotation = 270;
			dangerHelper.tr.rotation = Quaternion.Euler(0, 0, 90);
			break;
		case "W":
                tempRotation = 90;
			dangerHelper.tr.rotation = Quaternion.Euler(0, 0, 90);
			break;
		}
        tr.rotation = Quaternion.Euler(0, 0, tempRotation);
		// Keeps the sprite upright even though the object itself is rotated.
		spr.transform.rotation = Quaternion.Euler(0, 0, 0);

        // Set danger based on any walls in the same row or column
        if (!movingObject)
        {
            
            // Steps outward one 0.64-unit tile at a time, for up to 100 steps, until a Wall
            // overlap is found. For example, facing E with a wall three tiles away, the third
            // probe at x + 1.92 finds it.
            bool foundBlocker = false;
            int count = 0;
            while (foundBlocker == false && count < 100)
            {
                count++;
                Vector2 dangerPosition = Vector2.zero;
                if (direction == "E")
                {
                    dangerPosition = new Vector2(originalPosition.x + (count * 0.64f), originalPosition.y);
                }
                else if (direction == "W")
                {
                    dangerPosition = new Vector2(originalPosition.x - (count * 0.64f), originalPosition.y);
                }
                else if (direction == "N")
                {
                    // The northward probe adds an extra 0.08 upward offset that the other
                    // directions do not have.
                    dangerPosition = new Vector2(originalPosition.x, originalPosition.y + (count * 0.64f) + 0.08f);
                }
                else if (direction == "S")
                {
                    dangerPosition = new Vector2(originalPosition.x, originalPosition.y - (count * 0.64f));
                }
                this.myBlocker = gc.tileInfo.IsOverlapping(dangerPosition, "Wall");
                if (this.myBlocker != null)
                {
                    foundBlocker = true;
                }
            }
            // 6 is maximum number of fire or flame blocks
            if (count > 6)
            {
                count = 6;
            }

            SetupDanger();
        }
    }

    /// <summary>
    /// Both colliders are centred on the midpoint between the spewer and myBlocker and stretched to
    /// their distance. The danger box is 3 wide and shortened by 0.32, or 0.64 facing S, then
    /// shifted toward the spewer. For example, facing N with the wall 3.2 units away, the danger is
    /// 3 by 2.88, centred 0.16 below the midpoint. SwitchOn calls this again, reusing the myBlocker
    /// found in Start.
    /// </summary>
    public void SetupDanger()
    {
        Danger tempDanger = gc.spawnerMain.SpawnDanger(dangerHelper, "FireSpewer", "Varied");
        // The pathing box is 1 wide and exactly as long as the spewer-to-wall distance, with no
        // inset.
        pathingHelper.GetComponent<BoxCollider2D>().size = new Vector2(1, Vector2.Distance(tr.position, myBlocker.transform.position));
        pathingHelper.GetComponent<BoxCollider2D>().transform.position = new Vector2((tr.position.x + myBlocker.transform.position.x) / 2, (tr.position.y + myBlocker.transform.position.y) / 2);


        if (direction == "N")
        {
            tempDanger.GetComponent<BoxCollider2D>().size = new Vector2(3, Vector2.Distance(tr.position, myBlocker.transform.position) - 0.32f);
            tempDanger.GetComponent<BoxCollider2D>().transform.position = new Vector2((tr.position.x + myBlocker.transform.position.x) / 2, (tr.position.y + myBlocker.transform.position.y) / 2 - 0.16f);
        }
        else if (direction == "S")
        {
            tempDanger.GetComponent<BoxCollider2D>().size = new Vector2(3, Vector2.Distance(tr.position, myBlocker.transform.position) - 0.64f);
            tempDanger.GetComponent<BoxCollider2D>().transform.position = new Vector2((tr.position.x + myBlocker.transform.position.x) / 2, (tr.position.y + myBlocker.transform.position.y) / 2 + 0.32f);
        }
        else if (direction == "E")
        {
            tempDanger.GetComponent<BoxCollider2D>().size = new Vector2(Vector2.Distance(tr.position, myBlocker.transform.position) - 0.32f, 3);
            tempDanger.GetComponent<BoxCollider2D>().transform.position = new Vector2((tr.position.x + myBlocker.transform.position.x) / 2 - 0.16f, (tr.position.y + myBlocker.transform.position.y) / 2);
        }
        else if (direction == "W")
        {
            tempDanger.GetComponent<BoxCollider2D>().size = new Vector2(Vector2.Distance(tr.position, myBlocker.transform.position) - 0.32f, 3);
            tempDanger.GetComponent<BoxCollider2D>().transform.position = new Vector2((tr.position.x + myBlocker.transform.position.x) / 2 + 0.16f, (tr.position.y + myBlocker.transform.position.y) / 2);
        }

        // Nudges the spewer's own collider slightly down.
        objectCollider.offset = new Vector2(0, -0.06f);
        // Sets a 100000 penalty on the helper's danger and passes it to a spawner coroutine. The
        // lines below then apply penaltyDelta 0 directly and refresh tile penalties at the
        // danger's position.
        UpdateDanger();

        // Marks the danger so agents are not told to flee from it.
        tempDanger.noFlee = true;

        tempDanger.GetComponent<GraphUpdateScene>().penaltyDelta = 0;
        tempDanger.GetComponent<GraphUpdateScene>().Apply();
        gc.tileInfo.RefreshPenalties(dangerHelper.danger.tr.position);

        // Update tag to walkable after adding penalty, so that the flamethrower path will not be erased (and it will stay within tag 0 for fleeing)
        tempDanger.GetComponent<GraphUpdateScene>().setTag = 0;
        tempDanger.GetComponent<GraphUpdateScene>().Apply();

        // Change pathing
        pathingHelper.GetComponent<GraphUpdateScene>().setTag = 7;
        pathingHelper.GetComponent<GraphUpdateScene>().Apply();
    }

    /// <summary>
    /// A triggered trap starts spewing immediately and then, if still static, starts sliding.
    /// </summary>
    public override void Trap(Agent myAgent)
	{
		base.Trap(myAgent);

        StartSpewing();

        if (movingObject == false)
        {
            BecomeMovingObject();
        }
	}

	public override void Interact(Agent agent)
	{
		base.Interact(agent);

	}

    /// <summary>
    /// Becomes a trigger on layer 23 and stops being static. It moves perpendicular to its facing:
    /// N goes E, S goes W, E goes N, W goes S. The collider is resized for the new heading.
    /// </summary>
    public void BecomeMovingObject()
    {
        movingObject = true;
        interactable = false;
        go.isStatic = false;
        objectCollider.isTrigger = true;
        go.layer = 23;
        noBrokenSprite = true;
        switch (direction)
        {
            case "N":
                movementDirection = "E";
                break;
            case "S":
                movementDirection = "W";
                break;
            case "E":
                movementDirection = "N";
                break;
            case "W":
                movementDirection = "S";
                break;
        }

        this.FindColliderSize();
    }

    /// <summary>
    /// Only agents whose pathing value is 1 are told to recompute their path.
    /// </summary>
    public void ChangePathing()
    {
        for (int i = 0; i < gc.agentList.Count; i++)
        {
            if (gc.agentList[i].pathing == 1)
            {
                gc.agentList[i].pathfindingAI.rePath = true;
            }
        }
    }

    /// <summary>
    /// Both collision paths feed MyCollision. A wall hit passes null, which always counts as a
    /// reason to turn around.
    /// </summary>
    public override void ObjectCollide(PlayfieldObject collidingObject, bool isTrigger)
    {
        base.ObjectCollide(collidingObject, isTrigger);
        MyCollision(collidingObject);
    }

    public override void ObjectCollideWall(GameObject collidingObject, bool isTrigger)
    {
        base.ObjectCollideWall(collidingObject, isTrigger);
        MyCollision(null);
    }

    /// <summary>
    /// Reverses movementDirection on a wall, or on a real object that is not on the floor. Agents
    /// and floor objects never cause a reversal. After a reversal the collider is resized for the
    /// new heading.
    /// </summary>
    public void MyCollision(PlayfieldObject collidingObject)
    {
        bool turnAround = false;
        if (collidingObject == null)
        {
            turnAround = true;
        }
        else if (collidingObject.CompareTag("ObjectReal"))
        {
            ObjectReal tempObject = (ObjectReal)collidingObject;
            if (!tempObject.notRealObject && !tempObject.OnFloor)
            {
                turnAround = true;
            }
        }
        else if (collidingObject.CompareTag("Agent"))
        {
            Agent tempAgent = (Agent)collidingObject;
            if (!tempAgent.objectAgent)
            {
            }
        }

        if (turnAround == true)
        {
            if (movementDirection == "N")
            {
                movementDirection = "S";
            }
            else if (movementDirection == "S")
            {
                movementDirection = "N";
            }
            else if (movementDirection == "E")
            {
                movementDirection = "W";
            }
            else if (movementDirection == "W")
            {
                movementDirection = "E";
            }
            this.FindColliderSize();
        }
    }

    /// <summary>
    /// Heading N gives a 0.32 by 0.28 collider, S gives 0.32 by 0.64, and E or W gives 0.64 by
    /// 0.24. Every case also clears the offset that SetupDanger set.
    /// </summary>
    public void FindColliderSize()
    {
        if (movementDirection == "N")
        {
            this.objectCollider.size = new Vector2(0.32f, 0.28f);
            objectCollider.offset = new Vector2(0, 0.0f);
        }
        else if (movementDirection == "S")
        {
            this.objectCollider.size = new Vector2(0.32f, 0.64f);
            objectCollider.offset = new Vector2(0, 0.0f);
        }
        else
        {
            this.objectCollider.size = new Vector2(0.64f, 0.24f);
            objectCollider.offset = new Vector2(0, 0.0f);
        }
    }

    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);

        // Only a single hit at or above damageThreshold destroys the spewer. Smaller hits do not
        // trigger destruction here.
        if (damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
    }

    /// <summary>
    /// Before the base teardown, fades the fire sound, clears the pathing tag back to 0, and
    /// releases every agent standing in the danger zone from being frozen or forced to run.
    /// </summary>
    public override void DestroyMe(PlayfieldObject damagerObject)
    {
        gc.audioHandler.Fade(this, "FireSpewerFire");
        pathingHelper.GetComponent<GraphUpdateScene>().setTag = 0;
        pathingHelper.GetComponent<GraphUpdateScene>().Apply();
        // Guarded because SwitchOff destroys the danger, so it may already be gone.
        if (dangerHelper.danger != null)
        {
            for (int i = 0; i < dangerHelper.danger.colliderList.Count; i++)
            {
                if (dangerHelper.danger.colliderList[i].CompareTag("AgentSprite"))
                {
                    // The danger's collider list holds agent sprites, and the Agent component sits
                    // on the sprite's parent.
                    Agent myAgent = dangerHelper.danger.colliderList[i].transform.parent.GetComponent<Agent>();
                    myAgent.tempDontMove = false;
                    myAgent.tempRun = false;
                }
            }
        }
        base.DestroyMe(damagerObject);
    }

    void UpdateDanger()
    {
        dangerHelper.danger.GetComponent<GraphUpdateScene>().penaltyDelta = 100000;
        StartCoroutine(gc.spawnerMain.UpdateDangerAfterLoad(dangerHelper.danger));
    }

    /// <summary>
    /// Every bullet starts one of these. Each resets the shared counter and checks it again 0.15
    /// seconds later. While spewing, a new bullet every 0.05 seconds keeps the counter below 0.1,
    /// so nothing happens. Once bullets stop, the last check sees about 0.15 and fades the sound.
    /// </summary>
    public IEnumerator StartedFire(Bullet myBullet)
    {
        this.timeSinceLastFlamethrowerFire = 0;
        yield return new WaitForSeconds(0.15f);

        if (this.timeSinceLastFlamethrowerFire > 0.1f)
        {
            gc.audioHandler.Fade(this, "FireSpewerFire");
        }
    }

    /// <summary>
    /// Puts the agent's helper point 3 units along the agent's local x axis. The agent must stop if
    /// its position and that point lie on opposite sides of the spewer's line. Facing N or S, the
    /// sides are compared on x; facing E or W, on y. For example, with the spewer at x = 5, an
    /// agent at x = 4 whose helper point is at x = 7 returns true.
    /// </summary>
    public bool MustStop(Agent myAgent)
    {
        myAgent.agentHelperTr.localPosition = new Vector3(3f, 0, 0);
        // Only stop npcs who are going straight at it
        if (direction == "N" || direction == "S")
        {
            if (myAgent.agentHelperTr.position.x > tr.position.x)
            {
                if (myAgent.tr.position.x < tr.position.x)
                    return true;
            }
            if (myAgent.agentHelperTr.position.x < tr.position.x)
            {
                if (myAgent.tr.position.x > tr.position.x)
                    return true;
            }
        }
        else
        {
            if (myAgent.agentHelperTr.position.y > tr.position.y)
            {
                if (myAgent.tr.position.y < tr.position.y)
                    return true;
            }
            if (myAgent.agentHelperTr.position.y < tr.position.y)
            {
                if (myAgent.tr.position.y > tr.position.y)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Switches to the spewing state for state1Time seconds. Zeroing both countdowns makes the
    /// first Update in state 1 fire a bullet and run a freeze check at once.
    /// </summary>
    public void StartSpewing()
    {
        timeToNextstate = state1Time;
        timeSinceLastBullet = 0;
        timeSinceLastPathChange = 0;
        state = 1;
        // Only a static spewer re-paths and freezes agents here. A moving one has no danger zone
        // set up for its current position.
        if (movingObject == false)
        {
            for (int i = 0; i < dangerHelper.danger.colliderList.Count; i++)
            {
                if (dangerHelper.danger.colliderList[i].CompareTag("AgentSprite"))
                {
                    Agent myAgent = dangerHelper.danger.colliderList[i].transform.parent.GetComponent<Agent>();
                    myAgent.pathfindingAI.rePath = true;
                    if (MustStop(myAgent))
                    {
                        myAgent.tempDontMove = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flips between SwitchOff and SwitchOn based on the functional flag.
    /// </summary>
    public void ToggleFunctional()
    {
        if (functional == true)
            SwitchOff();
        else
            SwitchOn();
    }

    /// <summary>
    /// Frees agents in the zone, zeroes the danger's penalty and refreshes tile penalties there,
    /// then destroys the danger. Update skips all behaviour while functional is false.
    /// </summary>
    public void SwitchOff()
    {
        functional = false;

        gc.audioHandler.Fade(this, "FireSpewerFire");

        for (int i = 0; i < dangerHelper.danger.colliderList.Count; i++)
        {
            if (dangerHelper.danger.colliderList[i].CompareTag("AgentSprite"))
            {
                Agent myAgent = dangerHelper.danger.colliderList[i].transform.parent.GetComponent<Agent>();
                myAgent.tempDontMove = false;
                myAgent.tempRun = false;
            }
        }
        dangerHelper.danger.GetComponent<GraphUpdateScene>().penaltyDelta = 0;
        dangerHelper.danger.GetComponent<GraphUpdateScene>().Apply();
        gc.tileInfo.RefreshPenalties(dangerHelper.danger.tr.position);

        dangerHelper.danger.DestroyMe(false);
    }

    /// <summary>
    /// Rebuilds the danger zone against the stored wall before re-enabling Update.
    /// </summary>
    public void SwitchOn()
    {
        SetupDanger();
        functional = true;
    }

    void Update ()
    {
        // Nothing runs once destroying or switched off, including the sliding movement.
        if (!destroyed && !destroying && functional)
        {
            if (state == 0)
            {
                // The idle countdown pauses while the object is inactive. The spewing countdown
                // below does not pause.
                if (activeObject == true)
                    timeToNextstate -= Time.deltaTime;
                // At 0.2 seconds into idle, agents frozen by the last burst are released and told
                // to run, once per burst.
                if (timeToNextstate <= (state0Time - 0.2f) && agentsCanMove == false && movingObject == false)
                {
                    for (int i = 0; i < dangerHelper.danger.colliderList.Count; i++)
                    {
                        if (dangerHelper.danger.colliderList[i].CompareTag("AgentSprite"))
                        {
                            Agent myAgent = dangerHelper.danger.colliderList[i].transform.parent.GetComponent<Agent>();
                            myAgent.tempDontMove = false;

                            myAgent.tempRun = true;
                        }
                    }
                    agentsCanMove = true;
                }
                if (timeToNextstate <= 0)
                {
                    
                    StartSpewing();
                }
            }
            else if (state == 1)
            {
                timeToNextstate -= Time.deltaTime;
                timeSinceLastBullet -= Time.deltaTime;
                this.timeSinceLastPathChange -= Time.deltaTime;

                // Spawns one fire bullet at the spewer's position every 0.05 seconds, rotated with
                // the same facing-to-angle mapping as Start.
                if (timeSinceLastBullet <= 0)
                {
                    timeSinceLastBullet = 0.05f;
                    Bullet tempBullet = gc.spawnerMain.SpawnBullet(tr.position, "Fire", this);
                    float tempRotation = 0;
                    switch (direction)
                    {
                        case "N":
                            tempRotation = 0;
                            break;
                        case "S":
                            tempRotation = 180;
                            break;
                        case "E":
                            tempRotation = 270;
                            break;
                        case "W":
                            tempRotation = 90;
                            break;
                    }
                    tempBullet.tr.rotation = Quaternion.Euler(0, 0, tempRotation);
                    gc.audioHandler.Play(this, "FireSpewerFire");
                    StartCoroutine(StartedFire(tempBullet));
                }

                // Every 0.2 seconds, freezes agents in the zone that are crossing the flame.
                // Marking agentsCanMove false lets idle mode release them later.
                if (timeSinceLastPathChange <= 0)
                {
                    timeSinceLastPathChange = 0.2f;
                    for (int i = 0; i < dangerHelper.danger.colliderList.Count; i++)
                    {
                        // This null check comes after the list has already been read through
                        // dangerHelper.
                        if (dangerHelper != null && dangerHelper.danger.colliderList[i].CompareTag("AgentSprite"))
                        {
                            Agent myAgent = dangerHelper.danger.colliderList[i].transform.parent.GetComponent<Agent>();
                            if (MustStop(myAgent))
                            {
                                myAgent.tempDontMove = true;
                            }
                        }
                    }

                    agentsCanMove = false;
                }
                if (timeToNextstate <= 0)
                {
                    timeToNextstate = state0Time;
                    state = 0;
                }
            }

            // Capping at 5 stops the counter from growing without bound while idle.
            if (timeSinceLastFlamethrowerFire < 5f)
            {
                this.timeSinceLastFlamethrowerFire += Time.deltaTime;
            }

            if (movingObject)
            {
                Vector2 movementVector = new Vector2(0, 0);
                switch (movementDirection)
                {
                    case "N":
                        movementVector = movementVector + Vector2.up;
                        break;
                    case "S":
                        movementVector = movementVector - Vector2.up;
                        break;
                    case "E":
                        movementVector = movementVector + Vector2.right;
                        break;
                    case "W":
                        movementVector = movementVector - Vector2.right;
                        break;
                }
                // Slides 3 units per second along movementDirection in world space, ignoring the
                // object's rotation.
                tr.Translate(movementVector * Time.deltaTime * 3, Space.World);
                // Derives depth from height: z = -2 + y / 1000, so at y = 5, z = -1.995. Objects
                // lower on screen sort nearer.
                tr.position = new Vector3(tr.position.x, tr.position.y, -2 + tr.position.y * 100 / 100000);
            }
        }
	}
}
