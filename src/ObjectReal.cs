/*
 * Gives every placed level object (furniture, doors, chests, traps, switches) its shared
 * behaviour. Awake gives the object an ID and registers it in the game controller's object tables,
 * and Start caches components, makes it a chest when an InvDatabase is present, and looks up its
 * display name. Physics callbacks sort each collider by tag and route it to empty virtual hooks
 * that subclasses fill in. Damage totals the hits, and DestroyMe then runs a short teardown
 * coroutine that re-tags the pathing graph, spills loot, spawns wreckage and unregisters the
 * object. Several coroutines wait for gc.loadComplete before they link traps, spawn helper agents
 * or remove the object, since they need every other object registered first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class ObjectReal : PlayfieldObject
{
    protected override void Awake()
    {
        base.Awake();
        // The counter is post-incremented, so the first object gets the counter's current value.
        // Dictionary.Add throws on a duplicate key, so the counter must be the only source of
        // these IDs.
        this.objectRealID = this.gc.objectRealCount++;
        this.gc.objectRealDic.Add(this.objectRealID, this);
        this.gc.objectRealList.Add(this);
    }

    protected virtual void Start()
    {
        // Start runs after every Awake, so all objects are already registered when these lookups
        // run.
        this.playfieldObjectType = "ObjectReal";
        this.mainGUI = this.gc.mainGUI;
        this.worldSpaceGUI = this.gc.worldSpaceGUI;
        this.animator = base.GetComponent<Animator>();
        if (this.objectSprite != null)
        {
            this.tk2dAnimator = this.objectSprite.GetComponent<tk2dSpriteAnimator>();
        }
        if (base.transform.parent == null)
        {
            base.transform.parent = this.gc.objectRealsNest.transform;
        }
        this.objectCollider = base.GetComponent<BoxCollider2D>();
        // GetChild(0) throws when the object has no children; the empty catch leaves objectHitbox
        // null in that case, and the MeshRenderer lookup below is skipped.
        try
        {
            this.objectHitbox = base.transform.GetChild(0).GetComponent<BoxCollider2D>();
        }
        catch
        {
        }
        if (this.objectHitbox != null)
        {
            try
            {
                this.objectMeshRenderer = this.objectHitbox.GetComponent<MeshRenderer>();
            }
            catch
            {
            }
        }
        this.objectInvDatabase = base.GetComponent<InvDatabase>();
        // Only objects that have an InvDatabase get a chest ID. These IDs come from a counter
        // separate from objectRealID.
        if (this.objectInvDatabase != null)
        {
            this.chestID = this.gc.chestCount++;
            this.gc.chestDic.Add(this.chestID, this);
        }
        this.objectRealRealName = this.gc.nameDB.GetName(this.objectName, "Object");
        this.objectRealRealName2 = null;
        this.description = this.gc.nameDB.GetName(this.objectName, "Description");
        // Both quest links are cleared here, so any quest assignment must happen after Start or it
        // is lost.
        this.destroyForQuest = null;
        this.useForQuest = null;
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        this.CollisionEnter(other.collider, false);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // While danger is set, trigger enter, stay and exit events are all ignored;
        // solid-collision events still pass through.
        if (this.danger == null)
        {
            this.CollisionEnter(other, true);
        }
    }

    /// <summary>
    /// Sorts the collider by tag. Agents and dropped items always reach ObjectCollide. Walls and
    /// other object sprites are checked only for objects flagged movingObject, and any other tag
    /// does nothing.
    /// </summary>
    public void CollisionEnter(Collider2D collider2D, bool isTrigger)
    {
        if (collider2D.CompareTag("Agent"))
        {
            Agent otherAgent = collider2D.GetComponent<Agent>();
            // An agent already in AgentCollisions is skipped. This debounces the hook so one agent
            // triggers ObjectCollide at most once per 0.05 s window, even when trigger and solid
            // colliders both report the same contact.
            if (!this.AgentCollisions.Contains(otherAgent))
            {
                // Floor objects ignore agents with the DontTriggerFloorHazards trait; objects not
                // on the floor affect every agent.
                if (!this.OnFloor || !otherAgent.statusEffects.hasTrait("DontTriggerFloorHazards"))
                {
                    this.ObjectCollide(otherAgent, isTrigger);
                    this.AgentCollisions.Add(otherAgent);
                    base.StartCoroutine(this.AgentCollisionTimer(otherAgent));
                }
            }
        }
        else if (collider2D.CompareTag("ItemImage"))
        {
            // The tagged collider sits on a child of the item, so the Item component is read from
            // the parent.
            Item otherItem = collider2D.transform.parent.GetComponent<Item>();
            this.ObjectCollide(otherItem, isTrigger);
        }
        else if (this.movingObject)
        {
            if (collider2D.CompareTag("Wall"))
            {
                this.ObjectCollideWall(collider2D.gameObject, isTrigger);
            }
            else if (collider2D.CompareTag("ObjectRealSprite"))
            {
                ObjectReal otherObject = collider2D.transform.parent.GetComponent<ObjectReal>();
                // An object's own sprite collider can report a contact with the object itself;
                // that case is skipped.
                if (otherObject != this)
                {
                    this.ObjectCollide(otherObject, isTrigger);
                }
            }
        }
    }

    /// <summary>
    /// Releases the debounce entry from CollisionEnter once 0.05 s have passed.
    /// </summary>
    private IEnumerator AgentCollisionTimer(Agent myAgent)
    {
        yield return new WaitForSeconds(0.05f);
        this.AgentCollisions.Remove(myAgent);
        yield break;
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        this.CollisionStay(other.collider, false);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (this.danger == null)
        {
            this.CollisionStay(other, true);
        }
    }

    /// <summary>
    /// Unlike enter, stay and exit are not debounced, so ObjectCollideStay can fire every physics
    /// step while an agent stays in contact.
    /// </summary>
    private void CollisionStay(Collider2D collider2D, bool isTrigger)
    {
        if (collider2D.CompareTag("Agent"))
        {
            Agent otherAgent = collider2D.GetComponent<Agent>();
            if (!this.OnFloor || !otherAgent.statusEffects.hasTrait("DontTriggerFloorHazards"))
            {
                this.ObjectCollideStay(otherAgent, isTrigger);
            }
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        this.CollisionExit(other.collider, false);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (this.danger == null)
        {
            this.CollisionExit(other, true);
        }
    }

    private void CollisionExit(Collider2D collider2D, bool isTrigger)
    {
        if (collider2D.CompareTag("Agent"))
        {
            Agent otherAgent = collider2D.GetComponent<Agent>();
            if (!this.OnFloor || !otherAgent.statusEffects.hasTrait("DontTriggerFloorHazards"))
            {
                this.ObjectExit(otherAgent, isTrigger);
            }
        }
    }

    public override bool UseItemOnObject(InvItem item, int slotNum, string combineType, string useOnType)
    {
        return false;
    }

    public virtual void ObjectCollide(PlayfieldObject collidingObject, bool isTrigger)
    {
    }

    public virtual void ObjectCollideStay(PlayfieldObject collidingObject, bool isTrigger)
    {
    }

    public virtual void ObjectExit(PlayfieldObject collidingObject, bool isTrigger)
    {
    }

    public virtual void ObjectCollideWall(GameObject collidingObject, bool isTrigger)
    {
    }

    public virtual void Trap(Agent myAgent)
    {
    }

    public override void Interact(Agent agent)
    {
        base.Interact(agent);
        // Caches the interacting agent's inventory so later interaction steps can move items
        // between it and this object.
        this.playerInvDatabase = agent.GetComponent<InvDatabase>();
    }

    public override void InteractFar(Agent agent)
    {
        base.InteractFar(agent);
        this.playerInvDatabase = agent.GetComponent<InvDatabase>();
    }

    /// <summary>
    /// FindDamage gives the hit size, and a value of 9999 skips all handling below.
    /// Non-accumulating objects pass the single hit to DamagedObject. Accumulating ones add it to
    /// damageTotal and pass the running total; for example, hits of 5 and then 7 send 5 and then
    /// 12.
    /// </summary>
    public override void Damage(PlayfieldObject damagerObject)
    {
        base.Damage(damagerObject);
        int hitDamage = this.FindDamage(damagerObject);
        if (hitDamage != 9999)
        {
            if (!this.damageAccumulates)
            {
                this.DamagedObject(damagerObject, hitDamage);
                return;
            }
            // The sprite flashes only for positive hits on accumulating objects; GhostBlaster
            // bullets use their own flash style.
            if (hitDamage > 0)
            {
                if (damagerObject.bulletType == "GhostBlaster")
                {
                    this.objectSprite.Flash("GhostBlaster");
                }
                else
                {
                    this.objectSprite.Flash();
                }
            }
            this.damageTotal += hitDamage;
            this.DamagedObject(damagerObject, this.damageTotal);
        }
    }

    /// <summary>
    /// Keeps justDamaged true for exactly one frame. The caller must start this as a coroutine.
    /// </summary>
    public IEnumerator JustDamaged()
    {
        this.justDamaged = true;
        yield return null;
        this.justDamaged = false;
        yield break;
    }

    public virtual void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
    }

    public override void DestroyMe()
    {
        // Both overloads check destroying, so repeat calls while the teardown runs are ignored.
        if (!this.destroying)
        {
            this.DestroyMe(null);
        }
    }

    public override void DestroyMe(PlayfieldObject damagerObject)
    {
        if (!this.destroying)
        {
            // StartCoroutine runs DestroyMe2 synchronously up to its first yield, so destroying is
            // already true when this call returns.
            base.StartCoroutine(this.DestroyMe2(damagerObject));
        }
    }

    /// <summary>
    /// Applies a hit, then makes noise at the position FindDamageNoisePos picks. Ownership checks
    /// and screen shake run only when a causing agent is given.
    /// </summary>
    public void DestroyMeGeneric(PlayfieldObject damagerObject, Agent causerAgent)
    {
        this.Damage(damagerObject);
        this.gc.spawnerMain.SpawnNoise(this.FindDamageNoisePos(this.tr.position), this.noiseHitVol, null, "Normal", causerAgent);
        if (causerAgent != null)
        {
            this.gc.OwnCheck(causerAgent, this.go, "Normal", 0);
            this.gc.ScreenShake(0.2f, 80f, Vector2.zero, causerAgent);
        }
    }

    public IEnumerator DestroyMe2(PlayfieldObject damagerObject)
    {
        // Setting this first blocks re-entry through DestroyMe for the rest of the teardown.
        this.destroying = true;
        this.objectSprite.Flash();
        this.go.layer = 1;
        // Before the object disappears, the pathfinding tag of the area it covers is changed.
        // Doors set tag 8 only when they were locked or of type DoorNoEntry and also lead outside,
        // and set 0 otherwise. Windows also turn on modifyTag and set 8. Every other object sets
        // 0.
        if (this.objectName == "Door")
        {
            Door myDoor = (Door)this;
            if ((myDoor.wasLocked || myDoor.doorType == "DoorNoEntry") && myDoor.outsideDoor)
            {
                this.graphUpdateScene.setTag = 8;
            }
            else
            {
                this.graphUpdateScene.setTag = 0;
            }
        }
        else if (this.objectName == "Window")
        {
            this.graphUpdateScene.modifyTag = true;
            this.graphUpdateScene.setTag = 8;
        }
        else
        {
            this.graphUpdateScene.setTag = 0;
        }
        this.graphUpdateScene.Apply();
        // The destroy-quest tally is credited only when the last hitter is one of the two player
        // agents; a kill by anyone else leaves both tallies unchanged.
        if (this.destroyForQuest != null)
        {
            if (this.lastHitByAgent == this.gc.playerAgent)
            {
                this.destroyForQuest.player1Tally++;
            }
            else if (this.lastHitByAgent == this.gc.playerAgent2)
            {
                this.destroyForQuest.player2Tally++;
            }
        }
        if (!this.noDestroySound)
        {
            this.gc.audioHandler.Play(this, "ObjectDestroy");
        }
        // The 0.05 s wait gives the flash and sound a moment to play before the loot and wreckage
        // appear.
        yield return new WaitForSeconds(0.05f);
        // Only items that have a name and are marked doSpill are dropped. Each dropped item
        // remembers this container, its chunk and sector, and the explosion that hit it; the owner
        // is copied only when the item allows a starting owner.
        if (this.objectInvDatabase != null && this.canSpill)
        {
            foreach (InvItem invItem in this.objectInvDatabase.InvItemList)
            {
                if (invItem.invItemName != null && invItem.doSpill)
                {
                    Item myItem = this.gc.spawnerMain.SpillItem(base.transform.position, invItem);
                    myItem.SetCantPickUp(false);
                    myItem.containerExplosion = this.damagerExplosion;
                    myItem.startingChunk = this.startingChunk;
                    myItem.startingSector = this.startingSector;
                    if (invItem.canHaveStartingOwner)
                    {
                        myItem.startingOwner = this.owner;
                    }
                    myItem.source = this;
                }
            }
        }
        if (!this.noWreckage && !this.notRealObject)
        {
            // One InvItem is reused for all five pieces: its sprite is reloaded before each
            // SpawnWreckage call, so that call must read the sprite at call time.
            InvItem wreckage = new InvItem();
            wreckage.invItemName = "Wreckage";
            wreckage.SetupDetails(false);
            wreckage.LoadItemSprite(this.objectName + "Wreckage1");
            this.gc.spawnerMain.SpawnWreckage(this.tr.position, wreckage, this, damagerObject, false);
            wreckage.LoadItemSprite(this.objectName + "Wreckage2");
            this.gc.spawnerMain.SpawnWreckage(this.tr.position, wreckage, this, damagerObject, false);
            wreckage.LoadItemSprite(this.objectName + "Wreckage3");
            this.gc.spawnerMain.SpawnWreckage(this.tr.position, wreckage, this, damagerObject, false);
            wreckage.LoadItemSprite(this.objectName + "Wreckage4");
            gc.spawnerMain.SpawnWreckage(tr.position, wreckage, this, damagerObject, false);
            wreckage.LoadItemSprite(this.objectName + "Wreckage5");
            this.gc.spawnerMain.SpawnWreckage(this.tr.position, wreckage, this, damagerObject, false);
            this.gc.spawnerMain.SpawnParticleEffect("ObjectDestroyedSmoke", this.tr.position, 0f);
        }
        if (!this.notRealObject)
        {
            if (this.lastHitByAgent != null)
            {
                // The destruction stat is indexed by the agent's isPlayer value; non-players,
                // whose value is 0 or less, are not counted.
                if (this.lastHitByAgent.isPlayer > 0)
                {
                    gc.stats.destruction[lastHitByAgent.isPlayer]++;
                }
            }
        }
        if (this.attachedParticleEffect != null)
        {
            // Only emission is turned off, so particles already in the air play out rather than
            // vanishing at once.
            ParticleSystem particles = this.attachedParticleEffect.GetComponent<ParticleSystem>();
            ParticleSystem.EmissionModule emission = particles.emission;
            emission.enabled = false;
        }
        // Any exception from StopInteraction is swallowed so the subclass hook and base teardown
        // below still run.
        try
        {
            this.StopInteraction();
        }
        catch
        {
        }
        this.DestroyMe3();
        base.DestroyMe();
        yield break;
    }

    public virtual void DestroyMe3()
    {
    }

    /// <summary>
    /// Starts one coroutine for every registered object, this one included. Each coroutine waits a
    /// frame and then decides whether the link affects that object, so the actions run after this
    /// loop over objectRealDic has ended.
    /// </summary>
    public void SwitchLinkOperate(string type, string state, Agent myAgent)
    {
        foreach (KeyValuePair<int, ObjectReal> myPair in this.gc.objectRealDic)
        {
            ObjectReal otherObject = myPair.Value;
            base.StartCoroutine(this.SwitchLinkOperate2(type, state, myAgent, otherObject));
        }
    }

    private IEnumerator SwitchLinkOperate2(string type, string state, Agent myAgent, ObjectReal otherObject)
    {
        yield return null;
        // Linked means the same starting chunk, or the same starting sector when that sector is
        // nonzero; sector 0 never links by sector.
        if (otherObject.startingChunk == this.startingChunk || (otherObject.startingSector == this.startingSector && this.startingSector != 0))
        {
            if (otherObject.objectName == "Door")
            {
                // A null type matches every kind below. For kinds that read state, null toggles,
                // "On" switches on and "Off" switches off; any other state string does nothing.
                if (type == "Doors" || type == null)
                {
                    Door door = (Door)otherObject;
                    // Only doors that were locked respond. "On" locks and closes the door, and
                    // "Off" unlocks and opens it, disarming it instead when a detonator was placed
                    // on it at the start.
                    if (door.wasLocked)
                    {
                        if (state == null)
                        {
                            door.ToggleLock();
                        }
                        else if (state == "On")
                        {
                            door.Lock();
                            door.CloseDoor(myAgent, true);
                        }
                        else if (state == "Off")
                        {
                            if (door.placedDetonatorInitial)
                            {
                                door.Disarm();
                            }
                            else
                            {
                                door.Unlock();
                            }
                            door.OpenDoor(myAgent, true);
                        }
                    }
                }
            }
            // Switch floors, gas vents, trap doors and crushers ignore state and always perform
            // their single action.
            if (otherObject.objectName == "SwitchFloor" && (type == "SwitchFloors" || type == null))
            {
                SwitchFloor switchFloor = (SwitchFloor)otherObject;
                switchFloor.SwitchOn(myAgent);
            }
            if (otherObject.objectName == "GasVent" && (type == "GasVents" || type == null))
            {
                GasVent gasVent = (GasVent)otherObject;
                gasVent.Operate(myAgent);
            }
            if (otherObject.objectName == "TrapDoor" && (type == "TrapDoors" || type == null))
            {
                TrapDoor trapDoor = (TrapDoor)otherObject;
                trapDoor.OpenTrapDoor();
            }
            if (otherObject.objectName == "Crusher" && (type == "Crushers" || type == null))
            {
                Crusher crusher = (Crusher)otherObject;
                // The crusher is credited to the agent that set it off.
                crusher.Crush(myAgent);
            }
            if (otherObject.objectName == "LaserEmitter")
            {
                if (type == "LaserEmitters" || type == null)
                {
                    LaserEmitter laserEmitter = (LaserEmitter)otherObject;
                    if (state == null)
                    {
                        laserEmitter.ToggleLaser();
                    }
                    else if (state == "On")
                    {
                        laserEmitter.LaserOn();
                    }
                    else if (state == "Off")
                    {
                        laserEmitter.LaserOff();
                    }
                }
            }
            if (otherObject.objectName == "FireSpewer" && (type == "FireSpewers" || type == null))
            {
                FireSpewer fireSpewer = (FireSpewer)otherObject;
                if (state == null)
                {
                    fireSpewer.ToggleFunctional();
                }
                else if (state == "On")
                {
                    fireSpewer.SwitchOn();
                }
                else if (state == "Off")
                {
                    fireSpewer.SwitchOff();
                }
            }
            if (otherObject.objectName == "SecurityCam" && (type == "SecurityCams" || type == null))
            {
                SecurityCam securityCam = (SecurityCam)otherObject;
                if (state == null)
                {
                    securityCam.ToggleFunctional();
                }
                else if (state == "On")
                {
                    securityCam.SwitchOn();
                }
                else if (state == "Off")
                {
                    securityCam.SwitchOff();
                }
            }
            if (otherObject.objectName == "Turret")
            {
                if (type == "Turrets" || type == null)
                {
                    Turret turret = (Turret)otherObject;
                    if (state == null)
                    {
                        turret.ToggleFunctional();
                    }
                    else if (state == "On")
                    {
                        turret.SwitchOn();
                    }
                    else if (state == "Off")
                    {
                        turret.SwitchOff();
                    }
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// Waits for loading to finish so every object is registered. It then gathers, from this
    /// object's chunk or nonzero sector, each DartTrap, Crusher, TrapDoor, Turret, FireSpewer,
    /// FlameGrate or GasVent whose extraVar equals this one's, this object included if it
    /// qualifies.
    /// </summary>
    public IEnumerator FindTraps()
    {
        while (!this.gc.loadComplete)
        {
            yield return null;
        }
        foreach (KeyValuePair<int, ObjectReal> otherObject in this.gc.objectRealDic)
        {
            if (this.startingChunk == otherObject.Value.startingChunk || (this.startingSector == otherObject.Value.startingSector && this.startingSector != 0))
            {
                if (otherObject.Value.objectName == "DartTrap" && this.extraVar == otherObject.Value.extraVar)
                {
                    // potentialTrapTypes and potentialTraps always grow together, so index i in
                    // one matches index i in the other.
                    this.potentialTrapTypes.Add("DartTrap");
                    this.potentialTraps.Add(otherObject.Value);
                }
                else if (otherObject.Value.objectName == "Crusher" && this.extraVar == otherObject.Value.extraVar)
                {
                    this.potentialTrapTypes.Add("Crusher");
                    this.potentialTraps.Add(otherObject.Value);
                }
                else if (otherObject.Value.objectName == "TrapDoor" && this.extraVar == otherObject.Value.extraVar)
                {
                    this.potentialTrapTypes.Add("TrapDoor");
                    this.potentialTraps.Add(otherObject.Value);
                }
                else if (otherObject.Value.objectName == "Turret" && this.extraVar == otherObject.Value.extraVar)
                {
                    this.potentialTrapTypes.Add("Turret");
                    this.potentialTraps.Add(otherObject.Value);
                }
                else if (otherObject.Value.objectName == "FireSpewer" && this.extraVar == otherObject.Value.extraVar)
                {
                    this.potentialTrapTypes.Add("FireSpewer");
                    this.potentialTraps.Add(otherObject.Value);
                }
                else if (otherObject.Value.objectName == "FlameGrate" && this.extraVar == otherObject.Value.extraVar)
                {
                    this.potentialTrapTypes.Add("FlameGrate");
                    this.potentialTraps.Add(otherObject.Value);
                }
                else if (otherObject.Value.objectName == "GasVent" && this.extraVar == otherObject.Value.extraVar)
                {
                    this.potentialTrapTypes.Add("GasVent");
                    this.potentialTraps.Add(otherObject.Value);
                }
            }
        }
        // Laser emitters finish their setup only here, after loading is complete and the trap list
        // is built.
        if (this.objectName == "LaserEmitter")
        {
            LaserEmitter myLaserEmitter = (LaserEmitter)this;
            myLaserEmitter.SetupAfterLoadComplete();
        }
        yield break;
    }

    /// <summary>
    /// Picks one trap kind at random, weighted by how many entries it has, then fires every live
    /// trap of that kind. With types [DartTrap, Crusher, DartTrap], Random.Range(0, 3) returns 0, 1
    /// or 2, so dart traps are chosen two times in three and then both fire.
    /// </summary>
    public void TrapOperate(Agent myAgent)
    {
        if (this.potentialTraps.Count > 0)
        {
            string myTrapType = this.potentialTrapTypes[UnityEngine.Random.Range(0, this.potentialTraps.Count)];
            for (int i = 0; i < this.potentialTraps.Count; i++)
            {
                // Traps that are already destroyed or being destroyed are skipped, but they still
                // count toward the random pick.
                if (this.potentialTraps[i].objectName == myTrapType && !this.potentialTraps[i].destroyed && !this.potentialTraps[i].destroying)
                {
                    this.potentialTraps[i].Trap(myAgent);
                }
            }
        }
    }

    /// <summary>
    /// Has side effects: a broken object makes the interacting agent speak and ends the
    /// interaction. It needs interactingAgent to be set whenever functional is false.
    /// </summary>
    public bool isBroken()
    {
        if (!this.functional)
        {
            this.interactingAgent.SayDialogue("ObjectBroken");
            this.StopInteraction();
            return true;
        }
        return false;
    }

    public IEnumerator SpawnShadow()
    {
        // Waits one frame before creating shadows, so the sprite's current frame is set first.
        yield return null;
        if (!this.noShadow)
        {
            this.objectShadow = (UnityEngine.Object.Instantiate(this.gc.spawnerMain.objectShadowPrefab, this.tr.position, Quaternion.Euler(0f, 0f, 0f)) as tk2dSprite);
            this.objectShadow.transform.parent = this.spr.transform;
            this.objectShadow.transform.localPosition = new Vector3(0.04f, 0.04f, 0f);
            // The standard shadow copies the current sprite frame and is offset slightly up and
            // right from it.
            this.objectShadow.SetSprite(this.spr.GetSpriteIdByName(this.spr.CurrentSprite.name));
            if (this.tr.localScale.x < 0f)
            {
                this.objectShadow.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
        if (this.customShadow)
        {
            this.objectShadowCustom = (UnityEngine.Object.Instantiate(this.gc.spawnerMain.objectShadowPrefab, this.tr.position, Quaternion.Euler(0f, 0f, 0f)) as tk2dSprite);
            this.objectShadowCustom.transform.parent = this.spr.transform;
            this.objectShadowCustom.transform.localPosition = new Vector3(0f, -0.08f, 0f);
            // The custom shadow is black at alpha 96 of 255. Its sprite is the current frame name
            // plus "Shadow", except doors, which always use DoorShadow.
            this.objectShadowCustom.color = new Color32(0, 0, 0, 96);
            if (this.objectName == "Door")
            {
                this.objectShadowCustom.SetSprite(this.spr.GetSpriteIdByName("DoorShadow"));
            }
            else
            {
                this.objectShadowCustom.SetSprite(this.spr.GetSpriteIdByName(this.spr.CurrentSprite.name + "Shadow"));
            }
            if (this.tr.localScale.x < 0f)
            {
                this.objectShadowCustom.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
        yield break;
    }

    /// <summary>
    /// For each agent, removes at most one interest that points at this object. The break is needed
    /// because removing from agent.interests inside its foreach invalidates the enumerator.
    /// </summary>
    public void RemoveAgentInterests()
    {
        for (int i = 0; i < this.gc.agentList.Count; i++)
        {
            Agent agent = this.gc.agentList[i];
            foreach (Interest interest in agent.interests)
            {
                if (interest.playfieldObject == this)
                {
                    agent.interests.Remove(interest);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The condition matches a quest that targets this chunk (unless it is a Retrieve,
    /// RetrieveDontKill or FindBombs quest) or that has its giver or ender here. Each matching
    /// quest clears the chest and fills it again. objectInvDatabase must not be null.
    /// </summary>
    public void FillChestAfterQuestAssigned()
    {
        foreach (Quest quest in this.gc.quests.mainQuestList)
        {
            if ((quest.chunkTarget == this.startingChunk && quest.questType != "Retrieve" && quest.questType != "RetrieveDontKill" && quest.questType != "FindBombs") || quest.chunkQuestGiver == this.startingChunk || quest.chunkQuestEnder == this.startingChunk)
            {
                this.objectInvDatabase.ClearInventory();
                this.objectInvDatabase.FillChest(true);
            }
        }
    }

    /// <summary>
    /// Unregisters the object from the tables, refreshes the pathfinding graph for its area and
    /// destroys the GameObject. This skips the spill, wreckage and stat steps of DestroyMe2.
    /// </summary>
    public void RemoveMe()
    {
        this.RemoveAgentInterests();
        this.gc.playfieldObjectDic.Remove(this.UID);
        this.gc.objectRealDic.Remove(this.objectRealID);
        this.gc.objectRealList.Remove(this);
        this.graphUpdateScene.Apply();
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// Unregisters the object like RemoveMe but leaves the GameObject in place: it clears extras
    /// and hides the sprite by setting it to Clear.
    /// </summary>
    public void RemoveMeLight()
    {
        this.RemoveAgentInterests();
        this.gc.playfieldObjectDic.Remove(this.UID);
        this.gc.objectRealDic.Remove(this.objectRealID);
        this.gc.objectRealList.Remove(this);
        this.graphUpdateScene.Apply();
        this.DestroyObjectExtras();
        this.spr.SetSprite("Clear");
    }

    protected IEnumerator RemoveAtStartOfLevel()
    {
        // The do-while always yields at least one frame, even when loading is already complete.
        do
        {
            yield return null;
        }
        while (!this.gc.loadComplete);
        this.RemoveMe();
        yield break;
    }

    /// <summary>
    /// Uses the same quest-chunk test as FillChestAfterQuestAssigned. On a match, every
    /// SafeCombination item held by an agent that started in this chunk is destroyed before the
    /// object is removed.
    /// </summary>
    protected IEnumerator RemoveIfChunkHasQuest()
    {
        do
        {
            yield return null;
        }
        while (!this.gc.loadComplete);
        foreach (Quest myQuest in this.gc.quests.mainQuestList)
        {
            if ((myQuest.chunkTarget == this.startingChunk && myQuest.questType != "Retrieve" && myQuest.questType != "RetrieveDontKill" && myQuest.questType != "FindBombs") || myQuest.chunkQuestGiver == this.startingChunk || myQuest.chunkQuestEnder == this.startingChunk)
            {
                for (int i = 0; i < this.gc.agentList.Count; i++)
                {
                    Agent myAgent = this.gc.agentList[i];
                    if (myAgent.startingChunk == this.startingChunk && myAgent.inventory.HasItem("SafeCombination"))
                    {
                        InvItem safeCombination = myAgent.inventory.FindItem("SafeCombination");
                        myAgent.inventory.DestroyItem(safeCombination);
                    }
                }
                this.RemoveMe();
            }
        }
        yield break;
    }

    protected IEnumerator RemoveUseObjectIfNoQuest()
    {
        do
        {
            yield return null;
        }
        while (!this.gc.loadComplete);
        if (this.useForQuest == null)
        {
            this.RemoveMe();
        }
        yield break;
    }

    /// <summary>
    /// Removes the object if another ObjectReal is found on any of its four sides while a nearby
    /// point on that side is not indoors. East and west check for objects 0.88 out and indoors 0.64
    /// out; north and south use the two offsets the other way round.
    /// </summary>
    protected IEnumerator RemoveIfNextToObject()
    {
        do
        {
            yield return null;
        }
        while (!this.gc.loadComplete);
        bool doRemove = false;
        if (this.gc.tileInfo.IsOverlappingObject(new Vector2(this.tr.position.x + 0.88f, this.tr.position.y), "ObjectReal", "Any") && !this.gc.tileInfo.IsIndoors(new Vector3(this.tr.position.x + 0.64f, this.tr.position.y, 0f)))
        {
            doRemove = true;
        }
        else if (this.gc.tileInfo.IsOverlappingObject(new Vector2(this.tr.position.x - 0.88f, this.tr.position.y), "ObjectReal", "Any") && !this.gc.tileInfo.IsIndoors(new Vector3(this.tr.position.x - 0.64f, this.tr.position.y, 0f)))
        {
            doRemove = true;
        }
        else if (this.gc.tileInfo.IsOverlappingObject(new Vector2(this.tr.position.x, this.tr.position.y + 0.64f), "ObjectReal", "Any") && !this.gc.tileInfo.IsIndoors(new Vector3(this.tr.position.x, this.tr.position.y + 0.88f, 0f)))
        {
            doRemove = true;
        }
        else if (this.gc.tileInfo.IsOverlappingObject(new Vector2(this.tr.position.x, this.tr.position.y - 0.64f), "ObjectReal", "Any") && !this.gc.tileInfo.IsIndoors(new Vector3(this.tr.position.x, this.tr.position.y - 0.88f, 0f)))
        {
            doRemove = true;
        }
        if (doRemove)
        {
            this.RemoveMe();
        }
        yield break;
    }

    /// <summary>
    /// Waits for loading to finish, then spawns a helper agent tied to this object;
    /// SpawnObjectAgent does the same without waiting.
    /// </summary>
    public IEnumerator SpawnObjectAgentAtStart()
    {
        while (!this.gc.loadComplete)
        {
            yield return null;
        }
        this.objectAgent = this.gc.spawnerMain.SpawnAgent(this.tr.position, this, "ObjectAgent", this);
        yield break;
    }

    public Agent SpawnObjectAgent()
    {
        this.objectAgent = this.gc.spawnerMain.SpawnAgent(this.tr.position, this, "ObjectAgent", this);
        return this.objectAgent;
    }

    public void RemoveObjectAgent()
    {
        // The helper agent is marked dead, made to disappear and then dropped from this object, so
        // calling this a second time does nothing.
        if (this.objectAgent != null)
        {
            this.objectAgent.dead = true;
            this.objectAgent.statusEffects.Disappear();
            this.objectAgent = null;
        }
    }

    /// <summary>
    /// Only the two player agents raise a tally. useForQuest must be set before this is called.
    /// </summary>
    public void UseObjectForQuest(Agent myAgent)
    {
        this.usedQuestObject = myAgent;
        if (this.usedQuestObject == this.gc.playerAgent)
        {
            this.useForQuest.player1Tally++;
            return;
        }
        if (this.usedQuestObject == this.gc.playerAgent2)
        {
            this.useForQuest.player2Tally++;
        }
    }

    /// <summary>
    /// Runs an ownership check on the interacting agent every 0.4 s for as long as someone is
    /// interacting; the do-while guarantees at least one check.
    /// </summary>
    public IEnumerator HackOwnCheck()
    {
        do
        {
            this.gc.OwnCheck(this.interactingAgent, this.go, "Normal", 0);
            yield return new WaitForSeconds(0.4f);
        }
        while (this.interactingAgent != null);
        yield break;
    }

    public void TreasureBonus(Agent myAgent)
    {
    }

    public void SetLightBrightness()
    {
    }

    /// <summary>
    /// Key in gc.objectRealDic, set once in Awake.
    /// </summary>
    public int objectRealID;

    /// <summary>
    /// Key in gc.chestDic; it is set only for objects that have an InvDatabase.
    /// </summary>
    public int chestID;

    public int owner;

    public bool functional = true;

    public bool canSpill = true;

    public bool movingObject;

    public bool fireProof;

    public bool electronic;

    public bool usable;

    public bool plantable;

    public bool destroyableForQuest;

    public bool OnFloor;

    public bool noInterest;

    public bool noLight;

    public bool noWreckage;

    public bool noShadow;

    public bool faceAwayFromWalls;

    public bool faceAwayFromWallsFlipEW;

    public bool shiftTowardWalls;

    public bool shiftTowardWallsExclusive;

    public bool fourDirection;

    public bool destroyIfBetweenWalls;

    public bool needsHitBox;

    public bool startedFlashing;

    public bool questChest;

    public string chestType;

    public bool lookedInChest;

    public bool noBrokenSprite;

    public bool noDestroySound;

    public bool allowedToSteal;

    public bool attachedToWall;

    public bool pickUppable;

    public bool notInOriginalLocation;

    public bool customShadow;

    /// <summary>
    /// Running damage sum. It grows only when damageAccumulates is true and is what DamagedObject
    /// receives in that mode.
    /// </summary>
    public float damageTotal;

    public int maxCount = 999999;

    public int damageThreshold;

    public bool damageAccumulates = true;

    public int fireDamage;

    /// <summary>
    /// True from the start of DestroyMe2 onward; it blocks repeat destruction and makes TrapOperate
    /// skip this object.
    /// </summary>
    public bool destroying;

    public bool destroyed;

    public int noiseHitVol = 1;

    /// <summary>
    /// Set for a single frame by JustDamaged.
    /// </summary>
    public bool justDamaged;

    public bool collidersDontDisappear;

    public int prisonObject;

    public Agent usedQuestObject;

    /// <summary>
    /// When set, destroying this object credits the tally of the player who last hit it.
    /// </summary>
    public Quest destroyForQuest;

    public Quest useForQuest;

    public bool noStrikesIfDestroyed;

    public bool cantBeDestroyed;

    public bool cantMakeFollowersAttack;

    public bool strikeOnHit;

    public float shiftAmountN = 99f;

    public float shiftAmountS = 99f;

    public float shiftAmountEW = 99f;

    public int chestMoneyTier;

    public string direction;

    public Explosion damagerExplosion;

    public ParticleEffect attachedParticleEffect;

    /// <summary>
    /// Read on destruction to credit quest tallies and the destruction stats.
    /// </summary>
    public Agent lastHitByAgent;

    public Animator animator;

    public tk2dSpriteAnimator tk2dAnimator;

    /// <summary>
    /// Agents that touched this object less than 0.05 s ago; used to debounce CollisionEnter.
    /// </summary>
    private List<Agent> AgentCollisions = new List<Agent>();

    public tk2dSprite objectShadow;

    public tk2dSprite objectShadowCustom;

    /// <summary>
    /// Helper agent created by SpawnObjectAgent and cleared by RemoveObjectAgent.
    /// </summary>
    public Agent objectAgent;

    public PlayfieldObject dangerHelper;

    public PlayfieldObject pathingHelper;

    public bool activeObject;

    public ParticleSystem myParticleSystem;

    public string objectType;

    public string colliderSize;

    public string objectRealRealName;

    public string objectRealRealName2;

    /// <summary>
    /// Filled by FindTraps in step with potentialTrapTypes; TrapOperate reads both by the same
    /// index.
    /// </summary>
    public List<ObjectReal> potentialTraps = new List<ObjectReal>();

    public List<string> potentialTrapTypes = new List<string>();

    public int mult_ID;

    public BoxCollider2D objectCollider;

    /// <summary>
    /// Box collider on the first child, or null when there is no child.
    /// </summary>
    public BoxCollider2D objectHitbox;

    public MeshRenderer objectMeshRenderer;
}
