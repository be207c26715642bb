/*
 * A fire that burns on a host object, item, agent or wall, follows it, and spreads once by probing
 * nearby points. Each enabled fire registers in gc.firesList and lasts ten seconds. With five
 * seconds left it runs FireSpread, whose probes call SpreadFireIfPossible to spawn fires one
 * generation further on. Contact damages and knocks back living agents, with a shared static list
 * limiting repeat hits, and ignites eligible corpses. DestroyMe destroys objects and walls, marks
 * agents, passes any chunk-wide danger to another fire and, once the light fades, removes the
 * fire.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

public class Fire : PlayfieldObject
{
    public Agent agent = null;
    public int fireID = 0;
    public int damage;
    public TileInfo tileInfo;

    /// <summary>
    /// The host the fire sits on and follows; its tag decides what DestroyMe does to it.
    /// </summary>
    public GameObject burningObject = null;
    public ObjectReal objectReal = null;

    public float timeLeft;

    public bool fireHasSpread;

    public GameObject particles;

    public bool destroying;

    /// <summary>
    /// Number of spread steps between this fire and the first one; a fire that reaches 6 no longer
    /// spreads.
    /// </summary>
    public int generation; // generation...

    /// <summary>
    /// With noObject set, a missing host does not end the fire. mustDestroy lets ParticlesFaded
    /// remove the fire before its time runs out.
    /// </summary>
    public bool noObject;
    public bool mustDestroy;

    public List<GameObject> objectList = new List<GameObject>();

    public Transform ownCheckWallHelper;

    // so it doesn't repeatedly damage the same agent
    private static List<Agent> AgentCollisions = new List<Agent>();

    protected override void Awake()
    {
        base.Awake();
        playfieldObjectType = "Fire";
    }

    // Use this for initialization
    void OnEnable()
    {
        // Resets state on every enable and joins gc.firesList; OnDisable removes it again.
        timeLeft = 10f;

        agent = null;
        fireID = 0;

        damage = 10;

        generation = 0;

        objectList.Clear();

        burningObject = null;
        fireHasSpread = false;

        destroying = false;

        // Cleared here, but DestroyMe calls into particles, so it has to be assigned after
        // enabling and before the fire ends.
        particles = null;

        gc.firesList.Add(this);

        ownCheckWallHelper = tr.FindChild("OwnCheckWallHelper").transform;

        noObject = false;
        objectReal = null;
        mustDestroy = false;

        danger = null;
    }

    void OnDisable()
    {
        gc.firesList.Remove(this);
        burningObject = null;
        CancelInvoke();
    }

    // Use this for initialization
    void Start()
    {
        tileInfo = GameController.gameController.tileInfo;
        objectName = "Fire";
    }

    /// <summary>
    /// Credits the owner agent with the burning host through OwnCheck, and does nothing unless both
    /// are set.
    /// </summary>
    public void DoOwnChecks()
    {
        if(burningObject != null && agent != null)
        {
            gc.OwnCheck(agent, burningObject, "Fire", 0, this);
        }
    }

    /// <summary>
    /// Probes twelve points: right and left at 0.48 units, up and down at 0.64, 0.8 and 0.48, then
    /// four diagonals. The generation is raised first and copied to each new fire, so a chain
    /// started at 0 spreads six times and fires of generation 6 stop. Each successful spawn is
    /// followed by a one-frame wait, which spreads the work over several frames.
    /// </summary>
    public IEnumerator FireSpread()
    {
        generation++;
        float spreadOffset = 0.06f * 8f;
        float spreadOffsetUp = 0.08f * 8f;
        float spreadOffsetUp2 = 0.1f * 8f;

        if (SpreadFireIfPossible(new Vector2(tr.position.x + spreadOffset, tr.position.y)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x - spreadOffset, tr.position.y)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x, tr.position.y + spreadOffsetUp)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x, tr.position.y + spreadOffsetUp2)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x, tr.position.y + spreadOffset)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x, tr.position.y - spreadOffsetUp)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x, tr.position.y - spreadOffsetUp2)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x, tr.position.y - spreadOffset)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x + spreadOffset, tr.position.y + spreadOffsetUp)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x - spreadOffset, tr.position.y - spreadOffsetUp)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x + spreadOffset, tr.position.y - spreadOffsetUp)))
        {
            yield return null;
        }
        if (SpreadFireIfPossible(new Vector2(tr.position.x - spreadOffset, tr.position.y + spreadOffsetUp)))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Returns true when a fire was requested at pos, even if SpawnFire returned null. An object
    /// under pos goes first and must be visible, intact, not burning or burnt, and not fireproof;
    /// otherwise any wall overlapping pos is set alight. False means nothing eligible was found.
    /// </summary>
    public bool SpreadFireIfPossible(Vector2 pos)
    {
        bool successfulSpread = false;
        GameObject wall = tileInfo.IsOverlapping(pos, "ObjectRealSprite");
        if (wall != null)
        {
            // The overlap finds the sprite child, while the ObjectReal lives on its parent.
            wall = wall.transform.parent.gameObject;
            ObjectReal objectReal = wall.GetComponent<ObjectReal>();
            if (objectReal.spr.GetComponent<MeshRenderer>().enabled && !objectReal.destroyed
                && !objectReal.destroying && objectReal.fire == null
                && objectReal.destroyedByFire == null && !objectReal.fireProof)
            {
                Fire newFire = gc.spawnerMain.SpawnFire(this, wall);
                if (newFire != null)
                {
                    newFire.generation = generation;
                }
                successfulSpread = true;
                return true;
            }
        }
        if (!successfulSpread)
        {
            GameObject wall2 = tileInfo.IsOverlapping(pos, "Wall");
            if (wall2 != null)
            {
                Fire newFire = gc.spawnerMain.SpawnFire(this, wall2);
                if (newFire != null)
                {
                    newFire.generation = generation;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ends the fire. First, a chunk-sized danger marker moves to another fire that is not ending
    /// and shares this starting chunk, so the marker outlives this fire. Objects are marked burnt
    /// and destroyed, with windows using their own routine. Agents are only marked, and walls break
    /// much as in Explosion. The particles then stop, and removal waits for ParticlesFaded when the
    /// light is active.
    /// </summary>
    public override void DestroyMe()
    {

        if(danger != null && danger.dangerSize == "ChunkSize")
        {
            for(int i = 0; i < gc.firesList.Count; i++)
            {
                if(gc.firesList[i] != this && !gc.firesList[i].destroying && gc.firesList[i].startingChunk == startingChunk)
                {
                    danger.tr.SetParent(gc.firesList[i].tr);
                    gc.firesList[i].danger = danger;
                    danger.playfieldObject = gc.firesList[i];
                    danger = null;
                    break;
                }
            }
        }

        // Set before the host is handled, so other fires skip this one in a handoff and Update and
        // the trigger stop acting on it.
        destroying = true;

        gc.audioHandler.Stop(this, "FirePersist");

        if (burningObject != null)
        {
            if (burningObject.CompareTag("ObjectReal") || burningObject.CompareTag("Item") || 
                burningObject.CompareTag("Agent") || burningObject.CompareTag("Wall"))
            {
                if (burningObject.CompareTag("ObjectReal"))
                {
                    burningObject.transform.GetComponent<PlayfieldObject>().destroyedByFire = this;
                    burningObject.transform.GetComponent<PlayfieldObject>().fire = null;
                    if (burningObject.transform.GetComponent<Window>() != null)
                    {
                        burningObject.transform.GetComponent<Window>().SpecialWindowDestroy(this);
                    }
                    else
                    {
                        burningObject.transform.GetComponent<PlayfieldObject>().DestroyMe();
                    }
                }
                else if (burningObject.CompareTag("Agent"))
                {
                    burningObject.transform.GetComponent<PlayfieldObject>().destroyedByFire = this;
                    burningObject.transform.GetComponent<PlayfieldObject>().fire = null;
                }
                else if (burningObject.CompareTag("Wall"))
                {
                    Door.freerAgent = agent;
                    tileInfo.DestroyWallTileAtPosition(burningObject.transform.position.x, burningObject.transform.position.y, true, true);
                    gc.audioHandler.Play(this, "WallDestroy");
                    // Same wall-break steps as in Explosion: layer 1, a pathfinding graph update,
                    // a noise of radius 1, and a destruction count for players.
                    burningObject.gameObject.layer = 1;
                    burningObject.GetComponent<GraphUpdateScene>().Apply();
                    gc.spawnerMain.SpawnNoise(burningObject.transform.position, 1f, null, null, agent);
                    if (agent != null && agent.isPlayer > 0)
                    {
                        gc.stats.destruction[agent.isPlayer]++;
                    }
                }
            }
        }
        particles.GetComponent<ParticleSystem>().Stop();
        if(lightTemp.gameObject.activeSelf)
        {
            lightTemp.LightFade();
            StartCoroutine(ParticlesFaded());
        }
    }

    /// <summary>
    /// After a one-second fade, the fire is removed only if its time ran out or mustDestroy is set.
    /// </summary>
    IEnumerator ParticlesFaded()
    {
        yield return new WaitForSeconds(1f);
        if(timeLeft <= 0f || mustDestroy)
        {
            base.DestroyMe();
        }
        
    }

    /// <summary>
    /// Runs two separate checks. A dead agent that is not burnt, gone or about to resurrect catches
    /// fire itself, except players in co-op. A living agent that is not a ghost, object or hologram
    /// takes damage, a singe sound and a knockback of 115.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Agent") && !destroying)
        {
            Agent otherAgent = other.GetComponent<Agent>();
            if (otherAgent.dead && !otherAgent.burnt && !otherAgent.disappeared)
            {
                if (otherAgent.isPlayer <= 0 || !gc.coopMode)
                {
                    if (!otherAgent.resurrect)
                    {
                        gc.spawnerMain.SpawnFire(otherAgent, otherAgent.go);
                        otherAgent.statusEffects.ChangeHealth(0f);
                    }
                }
            }
            // AgentCollisions is static, so all fires share it: once any fire hits an agent, no
            // fire hits it again until AgentCollisionTimer removes it 0.05 seconds later.
            if (!AgentCollisions.Contains(otherAgent) && !otherAgent.dead && !otherAgent.ghost && !otherAgent.objectAgent
                && !otherAgent.hologram)
            {
                otherAgent.Damage(this);
                gc.audioHandler.Play(otherAgent, "Singe");
                otherAgent.movement.KnockBack(gameObject, 115f, this);
                AgentCollisions.Add(otherAgent);

                // When this fire's objectReal is a door, the door opens for the agent touching it.
                if(objectReal != null && objectReal.objectName == "Door")
                {
                    Door deDoor = (Door)objectReal;
                    deDoor.OpenDoor(otherAgent);
                }
                StartCoroutine(AgentCollisionTimer(otherAgent));
            }
        }
    }

    IEnumerator AgentCollisionTimer(Agent myAgent)
    {
        yield return new WaitForSeconds(0.05f);
        AgentCollisions.Remove(myAgent);
    }

    // Update is called once per frame
    void Update()
    {
        // If the host vanishes while noObject is false, the fire ends at once, unless it is already
        // ending.
        if(burningObject == null && !noObject && !destroying)
        {
            timeLeft = 0f;
            DestroyMe();
        }
        else if(!destroying && burningObject != null)
        {
            // A fire on an agent sits 0.1 units below the agent; on any other host it matches the
            // host's position exactly.
            if(burningObject.CompareTag("Agent"))
            {
                tr.position = new Vector3(burningObject.transform.position.x, burningObject.transform.position.y - 0.1f, 
                    burningObject.transform.position.z);
            }
            else
            {
                tr.position = burningObject.transform.position;
            }
        }

        if (timeLeft > 0f)
        {
            timeLeft -= Time.deltaTime;
            // Spreading happens once, when five of the ten seconds remain; fireHasSpread is set
            // even when the generation limit stops the spread.
            if (timeLeft <= 5f && !fireHasSpread)
            {
                if (generation < 6)
                {
                    StartCoroutine(FireSpread());
                }
                fireHasSpread = true;
            }

            // Skipped when DestroyMe has already run for another reason.
            if(timeLeft <= 0f && !destroying)
            {
                DestroyMe();
            }
        }
    }
}
