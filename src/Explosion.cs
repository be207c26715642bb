/*
 * A short-lived blast area that damages, knocks back and breaks what it reaches. Once its type is
 * set, SetupExplosion sizes the trigger circle, sets damage, and spawns effects along with
 * coroutines for noise and sound. For the first 0.2 seconds, ExplosionHit handles each collider
 * that enters or stays in the circle once: it checks line of sight with HasLOSExplosion, then
 * damages objects, items and agents, knocks them back, or breaks walls. Wall hits set initialBreak
 * and initialHitSteel, which PlaySoundAfterTick reads a few frames later to choose a sound. The
 * object removes itself after two seconds and keeps its depth tied to its height on screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Explosion : PlayfieldObject
{

    public Agent agent = null;

    public int explosionID = 0;
    public string explosionType; // Normal, Big, Huge, Ridiculous, EMP, Knocker

    public int damage;

    public TileInfo tileInfo;

    float timeLeft; // we only last this long
    /// <summary>
    /// Seconds left in which hits are accepted; FixedUpdate counts it down and ExplosionHit checks
    /// it.
    /// </summary>
    float canHit;

    /// <summary>
    /// Colliders this blast has already handled, so OnTriggerStay2D firing every physics step does
    /// not hit the same thing twice. A collider is added even when line of sight fails, so it is
    /// never checked again.
    /// </summary>
    public List<GameObject> objectList = new List<GameObject>();

    public Transform explosionHelperTr;

    public bool spawnedNoise;

    public CircleCollider2D circleCollider2D;

    /// <summary>
    /// Set by wall hits in ExplosionHit and read by PlaySoundAfterTick to choose between the
    /// wall-break, steel-hit and plain sound sets.
    /// </summary>
    public bool initialBreak, initialHitSteel;

    public AudioClip newClip;

    /// <summary>
    /// Layers that the line-of-sight raycast in HasLOSExplosion tests against.
    /// </summary>
    public LayerMask myLayerMask;

    protected override void Awake()
    {
        base.Awake();
        playfieldObjectType = "Explosion";
    }

    // Use this for initialization
    void OnEnable()
    {
        // OnEnable resets the per-blast state, so an object that is disabled and enabled again
        // starts as a fresh blast: two seconds to live and a 0.2-second hit window.
        timeLeft = 2f;
        canHit = 0.2f;

        agent = null;
        explosionID = 0;
        // The type is cleared here, so the caller must set explosionType before calling
        // SetupExplosion; otherwise no case matches and nothing is set up.
        explosionType = string.Empty;

        damage = 0;
        objectList.Clear();

        // The first child is the origin and facing for the line-of-sight check, and it is moved
        // onto the explosion's own position.
        explosionHelperTr = tr.GetChild(0).transform;
        explosionHelperTr.position = new Vector3(tr.position.x, tr.position.y, tr.position.z);

        tileInfo = GameController.gameController.tileInfo;

        spawnedNoise = false;

        initialBreak = false;
        initialHitSteel = false;

        circleCollider2D = GetComponent<CircleCollider2D>();
        // Turned back on because the Ridiculous setup disables it.
        circleCollider2D.enabled = true;
    }

    void OnDisable()
    {

    }

    /// <summary>
    /// Applies the per-type settings. Radius and damage grow from Normal (1.28, 30) to Big (1.92,
    /// 50) to Huge (5.12, 200). Ridiculous leaves damage at 0 and disables the collider, so its
    /// triggers hit nothing. EMP and Knocker only spawn noise, and an unknown type does nothing.
    /// </summary>
    public void SetupExplosion()
    {
        switch(explosionType)
        {
            case "Normal":
            StartCoroutine(SpawnNoiseLate());
            StartCoroutine(PlaySoundAfterTick());
            damage = 30;
            circleCollider2D.radius = 1.28f;
            gc.spawnerMain.SpawnParticleEffect("Explosion", tr.position);
            gc.spawnerMain.SpawnLightTemp(tr.position, this, "Explosion");
            gc.FreezeFrames(1);
            break;

            case "Big":
            StartCoroutine(SpawnNoiseLate());
            StartCoroutine(PlaySoundAfterTick());
            damage = 50;
            circleCollider2D.radius = 1.92f;
            GameObject newParticle = gc.spawnerMain.SpawnParticleEffect("Explosion", tr.position);
            newParticle.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            gc.spawnerMain.SpawnLightTemp(tr.position, this, "Explosion");
            bool shake = false;
            // Secondary time slows only when a player is within 0.07 × 192 = 13.44 units; in co-op
            // the second player is checked as well.
            if (Vector2.Distance(gc.playerAgent.tr.position, tr.position) < 0.07f * 192f)
            {
                shake = true;
            }
            if(gc.coopMode)
            {
                if (Vector2.Distance(gc.playerAgent2.tr.position, tr.position) < 0.07f * 192f)
                {
                    shake = true;
                }
            }
            
            if(shake)
            {
                // Big slows secondary time to 0.5 and Huge to 0.3.
                gc.StartCoroutine(gc.SetSecondaryTimeScale(0.5f, 0.8f));
            }
            gc.FreezeFrames(2);
            break;

            case "Huge":
            StartCoroutine(SpawnNoiseLate());
            StartCoroutine(PlaySoundAfterTick());
            damage = 200;
            circleCollider2D.radius = 5.12f;
            GameObject newParticleObjectHuge = gc.spawnerMain.SpawnParticleEffect("Explosion", tr.position);
            newParticleObjectHuge.transform.localScale = new Vector3(2f, 2f, 2f);
            gc.spawnerMain.SpawnLightTemp(tr.position, this, "Explosion");
            shake = false;
            if (Vector2.Distance(gc.playerAgent.tr.position, tr.position) < 0.07f * 192f)
            {
                shake = true;
            }
            if (gc.coopMode)
            {
                if (Vector2.Distance(gc.playerAgent2.tr.position, tr.position) < 0.07f * 192f)
                {
                    shake = true;
                }
            }
            if (shake)
            {
                gc.StartCoroutine(gc.SetSecondaryTimeScale(0.3f, 0.8f));
            }
            gc.FreezeFrames(2);
            break;

            case "Ridiculous":
            StartCoroutine(SpawnNoiseLate());
            StartCoroutine(PlaySoundAfterTick());
            circleCollider2D.enabled = false; // turn this off because it kills performance
            GameObject newParticleObjectRidiculous = gc.spawnerMain.SpawnParticleEffect("Explosion", tr.position);
            newParticleObjectRidiculous.transform.localScale = new Vector3(15f, 15f, 15f);
            gc.spawnerMain.SpawnLightTemp(tr.position, this, "Explosion");
            // Slows to 0.2 whatever the players' distance, unlike Big and Huge.
            gc.StartCoroutine(gc.SetSecondaryTimeScale(0.2f, 0.8f)); 
            break;

            case "EMP":
            StartCoroutine(SpawnNoiseLate());
            break;

            case "Knocker":
            StartCoroutine(SpawnNoiseLate());
            break;
        }
    }

    /// <summary>
    /// Spawns the blast's noise at most once, with radius 4 for Huge and 3 for every other type.
    /// Whichever runs first wins: a hit or SpawnNoiseLate.
    /// </summary>
    public void SpawnNoiseIfNotSpawned()
    {
        if(!spawnedNoise)
        {
            if(explosionType == "Huge")
            {
                gc.spawnerMain.SpawnNoise(tr.position, 4f, null, null, agent);
            }
            else
            {
                gc.spawnerMain.SpawnNoise(tr.position, 3f, null, null, agent);
            }
            spawnedNoise = true;
        }
    }

    /// <summary>
    /// Waits four frames so trigger callbacks can set initialBreak and initialHitSteel before the
    /// sound is chosen, and a broken wall takes priority over a steel hit. For Normal with a broken
    /// wall none of the three branches plays, because ExplosionHit already played WallDestroy in
    /// that case.
    /// </summary>
    public IEnumerator PlaySoundAfterTick()
    {
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        if(initialBreak && explosionType != "Normal")
        {
            if (explosionType == "Big")
            {
                gc.audioHandler.Play(this, "ExplodeBreakWallBig");
            }
            else if (explosionType == "Huge")
            { 
                gc.audioHandler.Play(this, "ExplodeBreakWallHuge");
            }
            else if (explosionType == "Ridiculous")
            {
                gc.audioHandler.Play(this, "ExplodeBreakWallRidiculous");
            }
            else
            {
                gc.audioHandler.Play(this, "ExplodeBreakWall");
            }
        }
        else if(initialHitSteel && !initialBreak)
        {
            if (explosionType == "Big")
            {
                gc.audioHandler.Play(this, "ExplodeHitSteelBig");
            }
            else if (explosionType == "Huge")
            {
                gc.audioHandler.Play(this, "ExplodeHitSteelHuge");
            }
            else if (explosionType == "Ridiculous")
            {
                gc.audioHandler.Play(this, "ExplodeHitSteelRidiculous");
            }
            else
            {
                gc.audioHandler.Play(this, "ExplodeHitSteel");
            }
        }
        else if (!initialBreak && !initialHitSteel)
        {
            if (explosionType == "Big")
            {
                gc.audioHandler.Play(this, "ExplodeBig");
            }
            else if (explosionType == "Huge")
            {
                gc.audioHandler.Play(this, "ExplodeHuge");
            }
            else if (explosionType == "Ridiculous")
            {
                gc.audioHandler.Play(this, "ExplodeRidiculous");
            }
            else
            {
                gc.audioHandler.Play(this, "Explode");
            }
        }
    }

    /// <summary>
    /// Gives noise even when nothing is hit: after 0.1 seconds it spawns, unless a hit already did.
    /// </summary>
    public IEnumerator SpawnNoiseLate()
    {
        yield return new WaitForSeconds(0.1f);
        SpawnNoiseIfNotSpawned();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        ExplosionHit(other);
    }

    /// <summary>
    /// Stay events are handled too, so colliders already inside the circle when it is enabled or
    /// resized still get hit; objectList limits each to one hit.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        ExplosionHit(other);
    }

    /// <summary>
    /// Returns true when the target is nearer than the nearest steel wall the ray crosses. The ray
    /// runs from the helper toward the target for 13.44 units. Only colliders tagged Wall with
    /// Steel in their name block, measured to the wall's centre. Example: steel wall centre 3 units
    /// away and target 5 away gives false; with no steel hit the limit stays 1000000, giving true.
    /// </summary>
    public bool HasLOSExplosion(GameObject otherGameObject)
    {
        float angleOfWidth = 360f;
        Vector2 directionToTarget = otherGameObject.transform.position - explosionHelperTr.position;
        float angle = Vector2.Angle(directionToTarget, explosionHelperTr.right);
        if (angle < angleOfWidth * 0.5f)
        {
            RaycastHit2D[] hitCol = Physics2D.RaycastAll(explosionHelperTr.position, directionToTarget.normalized, 0.07f * 192f, myLayerMask);
            float minDistanceWall = 1000000f;
            for (int i = 0; i < hitCol.Length; i++)
            {
                RaycastHit2D iHitCol = hitCol[i];
                bool doHasLOS = false;
                // A Huge blast skips steel colliders, so they never count as the nearest wall.
                if(explosionType == "Huge" && iHitCol.collider.name.Contains("Steel"))
                {
                    doHasLOS = true;
                }
                if(doHasLOS)
                {

                }
                else if (iHitCol.collider.CompareTag("Wall") && iHitCol.collider.name.Contains("Steel") &&
                    Vector2.Distance(explosionHelperTr.position, iHitCol.collider.transform.position) < minDistanceWall)
                {
                    minDistanceWall = Vector2.Distance(explosionHelperTr.position, iHitCol.collider.transform.position);
                }
            }
            if (Vector2.Distance(otherGameObject.transform.position, explosionHelperTr.position) < minDistanceWall)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Handles each collider once, and only during the hit window. Objects, items and agents are
    /// found through ObjectSprite, walls through their tag. Each branch checks line of sight before
    /// applying damage, and the owner agent, when set, is credited through OwnCheck.
    /// </summary>
    void ExplosionHit(Collider2D other)
    {
        if(!objectList.Contains(other.gameObject) && canHit > 0f)
        {
            if(other.CompareTag("ObjectRealSprite"))
            {
                objectList.Add(other.gameObject);
                ObjectReal objectReal = other.GetComponent<ObjectSprite>().objectReal;

                // Objects flagged notRealObject are skipped. damagerExplosion is set before Damage
                // is called.
                if (HasLOSExplosion(objectReal.go) && !objectReal.notRealObject)
                {
                    objectReal.damagerExplosion = this;
                    objectReal.Damage(this);
                    SpawnNoiseIfNotSpawned();
                    if(agent != null)
                    {
                        gc.OwnCheck(agent, other.gameObject, "Explosion");
                    }
               }
            }

            else if(other.CompareTag("ItemImage"))
            {
                objectList.Add(other.gameObject);
                Item itemTarget = other.GetComponent<ObjectSprite>().item;
                if (itemTarget != null)
                {
                    if(HasLOSExplosion(itemTarget.go))
                    {
                        // Items with justSpilled set are neither damaged nor knocked back. An item
                        // whose containerExplosion is this blast is knocked back but takes no
                        // damage.
                        if (!itemTarget.justSpilled)
                        {
                            if (itemTarget.containerExplosion != this)
                            {
                                itemTarget.Damage(this);
                            }
                            itemTarget.movement.KnockBack(gameObject, 300f, this);
                            itemTarget.justSpilled = false;
                            if (agent != null)
                            {
                                gc.OwnCheck(agent, other.gameObject, "Explosion");
                                // The owner becomes the thrower of the knocked-back item.
                                itemTarget.thrower = agent;
                            }
                        }
                    }


                }
            }

            else if (other.CompareTag("AgentSprite"))
            {
                objectList.Add(other.gameObject);
                Agent otherAgent = other.GetComponent<ObjectSprite>().agent;
                // Ghost agents are ignored.
                if (HasLOSExplosion(otherAgent.go) && !otherAgent.ghost)
                {
                    otherAgent.Damage(this);
                    // A stored rocket direction replaces the push away from the blast centre and
                    // is cleared after one use; Vector3.zero means no direction is stored.
                    if (otherAgent.hitByRocket == Vector3.zero)
                    {
                        otherAgent.movement.KnockBack(gameObject, 150f, this);
                    }
                    else
                    {
                        otherAgent.movement.KnockBackRocket(otherAgent.hitByRocket, 150f, this);
                        otherAgent.hitByRocket = Vector3.zero;
                    }
                    // KnockBack
                }
            }

            else if(other.CompareTag("Wall"))
            {
                objectList.Add(other.gameObject);
                bool hasLOS = HasLOSExplosion(other.gameObject);

                bool steel = false;

                if (other.name.Contains("Steel"))
                {
                    steel = true;
                }

                // Steel walls resist every type except Huge and only mark a steel hit, even
                // without line of sight. Other walls, and steel hit by Huge, break only with line
                // of sight.
                if(steel && explosionType != "Huge")
                {
                    initialHitSteel = true;
                } 
                else if(!steel || (steel && explosionType == "Huge"))
                {
                    if (hasLOS)
                    {
                        // Marks the break so PlaySoundAfterTick picks a wall-break sound.
                        initialBreak = true;
                        Door.freerAgent = agent;
                        tileInfo.DestroyWallTileAtPosition(other.transform.position.x, other.transform.position.y, true);
                        
                        if (explosionType == "Normal")
                        {
                            gc.audioHandler.Play(this, "WallDestroy");
                            
                        }
                        // Moves the broken wall to layer 1 and reapplies its pathfinding graph
                        // update so the graph follows the removed tile.
                        other.gameObject.layer = 1;
                        other.GetComponent<Pathfinding.GraphUpdateScene>().Apply();
                        gc.spawnerMain.SpawnNoise(other.transform.position, 1f, null, null, agent);
                        SpawnNoiseIfNotSpawned();
                        if (agent != null)
                        {
                            gc.OwnCheck(agent, other.gameObject, "Explosion");
                            if (agent.isPlayer > 0)
                            {
                                // Destruction is counted only when isPlayer is above zero, and
                                // isPlayer is the index into the per-player counts.
                                gc.stats.destruction[agent.isPlayer]++;
                            }
                        }
                    }
                }
                
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The explosion removes itself once two seconds have passed.
        timeLeft -= Time.deltaTime;
        if(timeLeft <= 0)
        {
            DestroyMe();
        }
    }

    void FixedUpdate()
    {
        if(canHit > 0f)
        {
            // Inside FixedUpdate, Time.deltaTime gives the fixed step, so with the default
            // 0.02-second step the window closes after about ten steps.
            canHit -= Time.deltaTime;
        }      
    }

    protected override void LateUpdate()
    {
        // Depth follows height: z = -2 + y/1000, so y = 5 gives z = -1.995, and lower objects get
        // a smaller z.
        Vector3 position = new Vector3(tr.position.x, tr.position.y, -2f + (tr.position.y * 100.0f / 100000.0f));
        tr.position = position;
    }
}
