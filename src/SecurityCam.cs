/*
 * Runs a wall-mounted camera that sweeps a cone of particle beams, detects agents matching its
 * targets setting, and raises alarms or drives linked turrets. Start finds Turrets that share this
 * camera's chunk (or nonzero sector) and extraVar, and snaps the camera to its wall. It then
 * schedules MyUpdate every 0.1 s, while Update animates rotation and beam lengths each frame. The
 * functional flag, set by SwitchOn, SwitchOff and DestroyMe, gates both loops. MyUpdate rebuilds
 * agentsInView and respawns the particles when it changes between empty and non-empty. Players can
 * switch the camera or retarget it from afar, or try a 50% disarm up close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using UnityEngine.UI;

public class SecurityCam : ObjectReal
{
    public Agent opponent;
    public int stage;
    public float timeToNextStage;
    /// <summary>
    /// Rebuilt from scratch on every MyUpdate tick; SpawnParticles reads its count to choose the
    /// beam effect.
    /// </summary>
    public List<Agent> agentsInView = new List<Agent>();
    /// <summary>
    /// MyUpdate's filter recognizes "NonOwners", "Owners" and "Everyone".
    /// </summary>
    public string targets;
    public LayerMask myLayerMaskEfficient;
    /// <summary>
    /// Reusable buffer for RaycastNonAlloc; at most 20 hits per ray are recorded, and further hits
    /// are ignored.
    /// </summary>
    RaycastHit2D[] hitsAlloc = new RaycastHit2D[20];
    public int numBeams;
    public List<GameObject> particles = new List<GameObject>();
    /// <summary>
    /// Kept parallel to particles and beam, so index i refers to the same beam in all three lists.
    /// </summary>
    public List<ParticleSystem> particleSystems = new List<ParticleSystem>();
    public List<Transform> beam = new List<Transform>();
    public List<Transform> beamDirHelper = new List<Transform>();
    public List<Movement> beamMovement = new List<Movement>();
    public List<int> beamDirection = new List<int>();
    /// <summary>
    /// The z angle after Start has snapped the camera to its wall; RotateCamera swings around this
    /// centre.
    /// </summary>
    public float initialRotation;
    public bool rotatingCamera;

    public string securityType;
    public List<Turret> turrets = new List<Turret>();
    /// <summary>
    /// Holds the previous tick's detection state so MyUpdate can react only to transitions between
    /// seen and unseen.
    /// </summary>
    bool agentsPreviouslyInView;
    /// <summary>
    /// Set to 1 after an alarm and counted down by Update, so alarms repeat about once per second
    /// while agents stay visible. It is reset to 0 when the view empties, so the next sighting
    /// alarms at once.
    /// </summary>
    public float countdownToNoise;

    /// <summary>
    /// Agents closer than this are ignored, and beams start this far from the camera.
    /// </summary>
    public float blindSpotDistance;
    public LayerMask myLayerMask;
    /// <summary>
    /// Written by FindStoppingPoint and read by FindParticleShape right after each call.
    /// </summary>
    public float stoppingPointDistance;

    protected override void Awake()
    {
        base.Awake();
        numBeams = 8;
        shiftTowardWalls = true;
        faceAwayFromWalls = true;
        shiftAmountEW = 0.2f;
        shiftAmountN = 0.36f;
        noShadow = true;
        hackable = true;
        attachedToWall = true;
        hazardType = "NoFlee";
        timeToNextStage = 3f;
        targets = "NonOwners";

        hitsAlloc = new RaycastHit2D[20];

        damageThreshold = 15;

        blindSpotDistance = 0.96f;

        if (gc.levelType == "Tutorial")
        {
            spawnChanceSpecial = false;
        }
        else
        {
            spawnChanceSpecial = true;
        }

        // Builds the parallel per-beam lists from children named Beam0 to Beam7, each with its own
        // BeamDirHelper child; the prefab must provide all of them.
        for (int i = 0; i < numBeams; i++)
        {
            beam.Add(tr.FindChild("Beam" + i).transform);
            beamDirHelper.Add(beam[i].FindChild("BeamDirHelper").transform);
            beamMovement.Add(beam[i].GetComponent<Movement>());
            beamDirection.Add(0);
        }

        rotatingCamera = true;
    }

    protected override void Start()
    {
        base.Start();

        // Start overrides the hitbox, so values set in Awake or the prefab do not survive.
        objectHitbox.offset = new Vector2(0.16f, 0);
        objectHitbox.size = new Vector2(0.8f, 0.8f);

        securityType = "Noise";

        // Becomes "Turret" if any Turret shares this chunk (or this nonzero sector) and this
        // extraVar; otherwise it stays "Noise". It is set before SwitchOn because SpawnParticles
        // reads it.
        foreach (ObjectReal objectReal in gc.objectRealList)
        {
            if (objectReal.objectName == "Turret")
            {
                if (objectReal.startingChunk == startingChunk || (objectReal.startingSector == startingSector && startingSector != 0))
                {
                    if (objectReal.extraVar == extraVar)
                    {
                        securityType = "Turret";
                        break;
                    }
                }
            }
        }

        // Beam angles must exist before SwitchOn parents particles to the beams; Update's
        // RotateParticles later overwrites them.
        SetupBeams();

        SwitchOn();

        StartCoroutine(SpawnObjectAgentAtStart());

        // Uses the same matching rule as the securityType loop, but collects every match so
        // SwitchOff, DestroyMe and MyUpdate can drive them all.
        for (int i = 0; i < gc.objectRealList.Count; i++)
        {
            if (gc.objectRealList[i].objectName == "Turret")
            {
                if (gc.objectRealList[i].startingChunk == startingChunk || (gc.objectRealList[i].startingSector == startingSector && startingSector != 0))
                {
                    if (gc.objectRealList[i].extraVar == extraVar)
                    {
                        turrets.Add((Turret)gc.objectRealList[i]);
                    }
                }
            }
        }

        // MyUpdate first runs after 0.01 s and then every 0.1 s, so detection is cheaper than
        // per-frame.
        InvokeRepeating("MyUpdate", 0.01f, 0.1f);

        int xPos = 0;
        int yPos = 0;
        // Looks up the tile just below the camera. Its x neighbours decide whether the camera sits
        // in a corner and should face diagonally.
        gc.tileInfo.tilemapWalls.GetTileAtPosition(new Vector2(tr.position.x, tr.position.y - 0.16f), out xPos, out yPos);

        // Move and rotate cams to the wall
        switch (direction)
        {
            case "N":
                tr.rotation = Quaternion.Euler(0, 0, 90);
                // For example, an N camera with a wall tile to its left turns to 45° and moves
                // 0.16 left and 0.16 down; with no side wall it keeps 90° and only moves down.
                if (gc.tileInfo.tileArray[xPos - 1, yPos].wallMaterial != string.Empty)
                {
                    tr.rotation = Quaternion.Euler(0, 0, 45);
                    tr.position = new Vector3(tr.position.x - 0.16f, tr.position.y - 0.16f, tr.position.z);
                }
                else if (gc.tileInfo.tileArray[xPos + 1, yPos].wallMaterial != string.Empty)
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
                if (gc.tileInfo.tileArray[xPos - 1, yPos].wallMaterial != string.Empty)
                {
                    tr.rotation = Quaternion.Euler(0, 0, 315);
                    tr.position = new Vector3(tr.position.x - 0.16f, tr.position.y + 0.14f, tr.position.z);
                }
                else if (gc.tileInfo.tileArray[xPos + 1, yPos].wallMaterial != string.Empty)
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

        // A rotating camera starts 45° off centre. For a plain N wall, 90 becomes 135, and
        // RotateCamera then swings between 45 and 135. A fixed camera instead resets its sprite to
        // world rotation 0.
        initialRotation = tr.eulerAngles.z;
        if (rotatingCamera)
        {
            tr.rotation = Quaternion.Euler(0, 0, initialRotation + 45);
        }
        else
        {
            spr.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }

    public override void Interact(Agent agent)
    {
        base.Interact(agent);
        if (isBroken() == false)
        {
            ShowObjectButtons();
        }
    }

    public override void InteractFar(Agent agent)
    {
        base.InteractFar(agent);
        // Unlike Interact, there is no isBroken check before the Hacking operation starts.
        StartCoroutine(Operating(interactingAgent, interactingAgent.interactingUsingItem, 2, false, "Hacking"));
    }

    public override void FinishedOperating()
    {
        if (interactingAgent.interactionHelper.interactingFar == true)
        {
            ShowObjectButtons();
        }
        else
        {
            // A near attempt succeeds on percentChance(50) and switches the camera off. A failure
            // runs the same alarm steps as a sighting, aimed at the interacting agent, and also
            // calls OwnCheck.
            if (operatingBarType == "TurningOffSecurityCam")
            {
                if (gc.percentChance(FindDisarmPercentage()))
                {
                    SwitchOff();
                    StopInteraction();
                }
                else
                {
                    ChangeDoorTags();
                    gc.audioHandler.Play(this, "SecurityCamSpot");
                    gc.spawnerMain.SpawnStateIndicator(this, "HighVolume");
                    gc.spawnerMain.SpawnNoise(interactingAgent.tr.position, 4f, this, "Alarm", interactingAgent);
                    gc.OwnCheck(interactingAgent, this.gameObject, "Security", 0);
                    StopInteraction();
                }
            }
        }
    }

    public override void DetermineButtons()
    {
        base.DetermineButtons();
        // The far menu shows the opposite of the current power state plus three targeting modes.
        if (interactingAgent.interactionHelper.interactingFar == true)
        {
            if (functional == true)
            {
                buttons.Add("TurnCameraOff");
            }
            else
            {
                buttons.Add("TurnCameraOn");
            }

            buttons.Add("CamerasCaptureOwners");
            buttons.Add("CamerasCaptureNonOwners");
            buttons.Add("CamerasCaptureEveryone");
        }
        else
        {
            buttons.Add("AttemptTurnOffSecurityCam");
            // The label reads " (50%)" with the current constant.
            buttonsExtra.Add(" (" + FindDisarmPercentage() + "%)");
        }
    }

    public override void PressedButton(string buttonText, int buttonPrice)
    {
        base.PressedButton(buttonText, buttonPrice);
        switch (buttonText)
        {
            case "TurnCameraOff":
                SwitchOff();
                StopInteraction();
                break;
            case "TurnCameraOn":
                SwitchOn();
                StopInteraction();
                break;
            case "CamerasCaptureEveryone":
                targets = "Everyone";
                StopInteraction();
                break;
            case "CamerasCaptureAllies":
                targets = "Allies";
                StopInteraction();
                break;
            case "CamerasCaptureEnemies":
                targets = "Enemies";
                StopInteraction();
                break;
            case "CamerasCaptureOwners":
                targets = "Owners";
                StopInteraction();
                break;
            case "CamerasCaptureNonOwners":
                targets = "NonOwners";
                StopInteraction();
                break;
            case "AttemptTurnOffSecurityCam":
                StartCoroutine(Operating(interactingAgent, null, 2, true, "TurningOffSecurityCam"));
                break;
            default:
                StopInteraction();
                break;
        }
    }

    public void ToggleFunctional()
    {
        if (functional == true)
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
        SpawnParticles();
    }

    public void SwitchOff()
    {
        functional = false;
        RemoveParticles(true);
        
        // Clearing every linked turret's opponent stops the turrets from keeping a target the
        // camera no longer reports.
        for (int i = 0; i < turrets.Count; i++)
        {
            turrets[i].opponent = null;
        }
    }

    /// <summary>
    /// A constant 50; both the button label and the disarm roll use it.
    /// </summary>
    public int FindDisarmPercentage()
    {
        return 50;
    }

    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);
        if (damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
    }

    /// <summary>
    /// Returns true only inside a 50° cone (25° either side of tr.right) with no collider in
    /// myLayerMaskEfficient on the line. For example, an agent 30° off axis is ignored even in
    /// plain view.
    /// </summary>
    public bool HasLOSObjectNormal(PlayfieldObject playfieldObject)
    {
        Vector2 toV2 = playfieldObject.tr.position - tr.position;
        float angleBetween = Vector2.Angle(toV2, tr.right);
        if (angleBetween < 25)
        {
            if (Physics2D.Linecast(tr.position, playfieldObject.tr.position, myLayerMaskEfficient))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Places the helper blindSpotDistance along the beam's local y to get the ray direction, then
    /// casts 9 units. It keeps the nearest wall or blocking object and returns that collider's
    /// transform position, not the hit point. It returns Vector2.zero when nothing blocks, and sets
    /// stoppingPointDistance to the nearest distance or 9.
    /// </summary>
    public Vector2 FindStoppingPoint(int beamNum)
    {
        Vector2 stoppingPoint = Vector2.zero;
        beamDirHelper[beamNum].localPosition = new Vector3(0, blindSpotDistance, 0);
        Vector2 dir = beamDirHelper[beamNum].position - tr.position;
        int hitAmount = Physics2D.RaycastNonAlloc(tr.position, dir.normalized, hitsAlloc, 9f, myLayerMask);
        float closestDist = 9f;
        Vector2 pos = Vector2.zero;
        for (int i = 0; i < hitAmount; i++)
        {
            RaycastHit2D _hit = hitsAlloc[i];
            if (_hit.collider.CompareTag("Wall"))
            {
                // Hits are compared by the ray hit distance, the value that is stored.
                if (_hit.distance < closestDist)
                {
                    closestDist = _hit.distance;
                    pos = _hit.collider.transform.position;
                }
            }
            else if (_hit.collider.CompareTag("ObjectRealSprite"))
            {
                bool isAnObstacle = false;
                // A door blocks only while its sprite's mesh renderer is enabled; windows and
                // objects with blocksView always block.
                ObjectReal objectReal = _hit.collider.transform.parent.GetComponent<ObjectReal>();
                if (objectReal.objectName == "Door")
                {
                    if (objectReal.objectSprite.meshRenderer.enabled == true)
                    {
                        isAnObstacle = true;
                    }
                }
                else if (objectReal.objectName == "Window" || objectReal.blocksView == true)
                {
                    isAnObstacle = true;
                }

                if (isAnObstacle == true)
                {
                    if (_hit.distance < closestDist)
                    {
                        closestDist = _hit.distance;
                        pos = _hit.collider.transform.position;
                    }
                }
            }
        }
        stoppingPointDistance = closestDist;
        return pos;
    }

    /// <summary>
    /// Beams fan out around 270: with eight, slots 6, 0, 4, 5, 1 and 7 take 232.5 to 307.5 in 12.5°
    /// or 25° steps. Slots 2 and 3 are set only when there are four beams.
    /// </summary>
    public void SetupBeams()
    {
        beam[0].localRotation = Quaternion.Euler(0, 0, 245);
        beam[1].localRotation = Quaternion.Euler(0, 0, 295);
        if (numBeams == 4)
        {
            beam[2].localRotation = Quaternion.Euler(0, 0, 270);
            beam[3].localRotation = Quaternion.Euler(0, 0, 270);
        }
        if (numBeams == 8)
        {
            beam[4].localRotation = Quaternion.Euler(0, 0, 257.5f);
            beam[5].localRotation = Quaternion.Euler(0, 0, 282.5f);
            beam[6].localRotation = Quaternion.Euler(0, 0, 232.5f);
            beam[7].localRotation = Quaternion.Euler(0, 0, 307.5f);
        }
    }

    /// <summary>
    /// Does nothing while particles exist, so Update's per-frame call is cheap. Effects start with
    /// zero emission and shape length until FindParticleShape sizes them. SecurityCamBeam is used
    /// only while someone is in view.
    /// </summary>
    public void SpawnParticles()
    {
        if (particles.Count == 0)
        {
            for (int i = 0; i < numBeams; i++)
            {
                GameObject particle = null;
                if (agentsInView.Count == 0)
                {
                    if (securityType == "Turret")
                    {
                        particle = gc.spawnerMain.SpawnParticleEffect("SecurityCamBeam2", tr.position, tr.eulerAngles.z);
                    }
                    else if (securityType == "Noise")
                    {
                        particle = gc.spawnerMain.SpawnParticleEffect("SecurityCamBeam2", tr.position, tr.eulerAngles.z);
                    }
                }
                else
                {
                    particle = gc.spawnerMain.SpawnParticleEffect("SecurityCamBeam", tr.position, tr.eulerAngles.z);
                }

                particle.transform.parent = beam[i];
                particle.transform.localPosition = new Vector3(0, 0.16f, 0);
                particle.transform.localRotation = Quaternion.Euler(270, 90, 0);
                particle.transform.localScale = Vector3.one;

                particle.GetComponent<ParticleSystem>().emissionRate = 0;
                ParticleSystem.ShapeModule shapeModule = particle.GetComponent<ParticleSystem>().shape;
                shapeModule.length = 0;

                particles.Add(particle);

                particleSystems.Add(particle.GetComponent<ParticleSystem>());
            }
        }
    }

    /// <summary>
    /// The lists are cleared at once, even when fading, so SpawnParticles can build a fresh set
    /// while the old ones recycle one second later.
    /// </summary>
    public void RemoveParticles(bool fadeParticles)
    {
        if (particles.Count > 0)
        {
            for (int i = 0; i < numBeams; i++)
            {
                particleSystems[i].Stop();

                if (fadeParticles == true)
                {
                    StartCoroutine(RemoveParticlesDelayed(particles[i]));
                }
                else
                {
                    particles[i].Recycle();
                }
            }

            particles.Clear();
            particleSystems.Clear();
        }
    }

    IEnumerator RemoveParticlesDelayed(GameObject myParticles)
    {
        yield return new WaitForSeconds(1f);
        myParticles.Recycle();
    }

    /// <summary>
    /// Uses realtimeSinceStartup, so the sweep ignores timeScale. The swing is ±45° around
    /// initialRotation, with a period of about 12.6 s (2π / 0.5).
    /// </summary>
    public void RotateCamera()
    {
        Vector3 eulAng = tr.localEulerAngles;
        float rotation = 0;
        float directionSpeed = 0.5f;
        float amount = 45;
        rotation = initialRotation - Mathf.Sin((directionSpeed) * Time.realtimeSinceStartup) * amount;
        eulAng = new Vector3(0, 0, rotation);
        tr.localEulerAngles = eulAng;
    }

    /// <summary>
    /// Each beam oscillates ±25° (amount / 2) around 270 with a period of about 1.26 s. Beams pair
    /// as mirrors (+ and −) with phase offsets 0, 1.5, 0.75 and 2.25. For example, when the sine is
    /// 1, beam 0 sits at 295 and beam 1 at 245.
    /// </summary>
    public void RotateParticles()
    {
        for (int i = 0; i < numBeams; i++)
        {
            Vector3 eulAngle = beam[i].localEulerAngles;
            float rotation = 0;
            float directionSpeed = 5;
            float amount = 50;

            if (i == 0)
            {
                rotation = 270 + Mathf.Sin((directionSpeed) * Time.realtimeSinceStartup) * amount / 2;
            }
            else if (i == 1)
            {
                rotation = 270 - Mathf.Sin((directionSpeed) * Time.realtimeSinceStartup) * amount / 2;
            }
            else if (i == 2)
            {
                rotation = 270 + Mathf.Sin((directionSpeed) * Time.realtimeSinceStartup + 1.5f) * amount / 2;
            }
            else if (i == 3)
            {
                rotation = 270 - Mathf.Sin((directionSpeed) * Time.realtimeSinceStartup + 1.5f) * amount / 2;
            }
            else if (i == 4)
            {
                rotation = 270 + Mathf.Sin((directionSpeed) * Time.realtimeSinceStartup + 0.75f) * amount / 2;
            }
            else if (i == 5)
            {
                rotation = 270 - Mathf.Sin((directionSpeed) * Time.realtimeSinceStartup + 0.75f) * amount / 2;
            }
            else if (i == 6)
            {
                rotation = 270 + Mathf.Sin((directionSpeed) * Time.realtimeSinceStartup + 2.25f) * amount / 2;
            }
            else if (i == 7)
            {
                rotation = 270 - Mathf.Sin((directionSpeed) * Time.realtimeSinceStartup + 2.25f) * amount / 2;
            }

            eulAngle = new Vector3(0, 0, rotation);
            beam[i].localEulerAngles = eulAngle;
        }
    }

    /// <summary>
    /// For each beam, a blocker 4 units away gives y scale 2, emission 200 and shape length 3.04 (4
    /// − 0.96). With no blocker, the 9-unit values 4.5, 450 and 8.04 are used; a zero return from
    /// FindStoppingPoint is read as no blocker.
    /// </summary>
    public void FindParticleShape()
    {
        for (int i = 0; i < numBeams; i++)
        {
            beam[i].position = tr.position;
            Vector2 intersect = FindStoppingPoint(i);
            if (intersect != Vector2.zero)
            {
                beam[i].localScale = new Vector3(beam[i].localScale.x, stoppingPointDistance / 2, beam[i].localScale.z);
                particleSystems[i].emissionRate = stoppingPointDistance * 50;
                ParticleSystem.ShapeModule shapeModule = particleSystems[i].shape;
                shapeModule.length = stoppingPointDistance - blindSpotDistance;
            }
            else
            {
                beam[i].localScale = new Vector3(beam[i].localScale.x, 4.5f, beam[i].localScale.z);
                particleSystems[i].emissionRate = 450;
                ParticleSystem.ShapeModule shapeModule = particleSystems[i].shape;
                shapeModule.length = 9 - blindSpotDistance;
            }
            particles[i].transform.position = beam[i].position;
            // Moves the emitter blindSpotDistance along its own local forward, matching the shape
            // length that already excludes the blind spot.
            particles[i].transform.Translate(Vector3.forward * blindSpotDistance, Space.Self);
        }
    }

    /// <summary>
    /// Retags the pathfinding nodes of each locked door of this camera's positive prisonObject in
    /// this chunk to tag 4 through GraphUpdateScene. If any door changed, it marks that prison's
    /// tiles in this chunk as opened. A camera whose prisonObject is 0 changes nothing.
    /// </summary>
    public void ChangeDoorTags()
    {
        bool madeAChange = false;

        Door prisonDoor = null;
        for (int i = 0; i < gc.objectRealList.Count; i++)
        {
            if (gc.objectRealList[i].startingChunk == startingChunk && gc.objectRealList[i].prisonObject > 0 && gc.objectRealList[i].prisonObject == prisonObject && gc.objectRealList[i].objectName == "Door")
            {
                prisonDoor = (Door)gc.objectRealList[i];
                if (prisonDoor.locked == true)
                {
                    prisonDoor.graphUpdateScene.setTag = 4;
                    prisonDoor.graphUpdateScene.Apply();
                    madeAChange = true;
                }
            }
        }

        if (madeAChange == true)
        {
            // The tile grid is levelSizeAxis * 16 on each side; for example, 4 gives a 64 × 64
            // scan.
            for (int i = 0; i < gc.loadLevel.levelSizeAxis * 16; i++)
            {
                for (int j = 0; j < gc.loadLevel.levelSizeAxis * 16; j++)
                {
                    if (gc.tileInfo.tileArray[i, j].prison == prisonObject)
                    {
                        if (gc.tileInfo.tileArray[i, j].chunkID == startingChunk)
                        {
                            gc.tileInfo.tileArray[i, j].prisonOpened = true;
                        }
                    }
                }
            }
        }
    }

    public override void DestroyMe(PlayfieldObject damagerObject)
    {
        // Repeats SwitchOff's cleanup before the alarm, so linked turrets drop their targets when
        // the camera is destroyed.
        functional = false;

        for (int i = 0; i < turrets.Count; i++)
        {
            turrets[i].opponent = null;
        }

        RemoveParticles(true);

        gc.audioHandler.Play(this, "SecurityCamSpot");
        // The alarm is centred on the last hitting agent when there is one, otherwise on the
        // camera.
        if (lastHitByAgent != null)
        {
            gc.spawnerMain.SpawnNoise(lastHitByAgent.tr.position, 4f, this, "Alarm", lastHitByAgent);
        }
        else
        {
            gc.spawnerMain.SpawnNoise(tr.position, 4f, this, "Alarm");
        }

        base.DestroyMe(damagerObject);
    }

    /// <summary>
    /// Per-frame visuals only. The countdown drops only here, so it pauses while the camera is off,
    /// destroyed or inactive; an inactive camera fades out its particles.
    /// </summary>
    void Update()
    {
        if (functional == true)
        {
            if (destroyed == false)
            {
                if (activeObject)
                {
                    SpawnParticles();

                    if (rotatingCamera == true)
                    {
                        RotateCamera();
                    }
                    RotateParticles();
                    FindParticleShape();

                    if (countdownToNoise > 0)
                    {
                        countdownToNoise -= Time.deltaTime;
                    }
                }
                else
                {
                    RemoveParticles(true);
                }
            }
        }
    }

    /// <summary>
    /// Detection runs on the 0.1 s InvokeRepeating schedule and rebuilds agentsInView from
    /// gc.agentList.
    /// </summary>
    void MyUpdate()
    {
        if (functional == true)
        {
            if (destroyed == false)
            {
                if (activeObject)
                {
                    agentsInView.Clear();

                    for (int i = 0; i < gc.agentList.Count; i++)
                    {
                        bool isATarget = false;

                        if (gc.agentList[i].brain.active == true)
                        {
                            if (gc.agentList[i].invisible == false)
                            {
                                if (gc.agentList[i].ghost == false)
                                {
                                    if (gc.agentList[i].objectAgent == false)
                                    {
                                        if (gc.agentList[i].dead == false)
                                        {
                                            // Prisoners (prisoner > 0) are skipped unless they
                                            // have a nonzero ownerID.
                                            if (gc.agentList[i].prisoner <= 0 || gc.agentList[i].ownerID != 0)
                                            {
                                                if (targets == "NonOwners")
                                                {
                                                    // Another owner is a target. So is a same-owner
                                                    // agent from another chunk, unless it shares this
                                                    // camera's nonzero sector; for example, a same-owner
                                                    // agent from another chunk when the sector is 0 is
                                                    // flagged.
                                                    if (gc.agentList[i].ownerID != owner || (gc.agentList[i].startingChunk != startingChunk && (startingSector == 0 || gc.agentList[i].startingSector != startingSector)))
                                                    {
                                                        isATarget = true;
                                                    }
                                                }
                                                else if (targets == "Owners")
                                                {
                                                    if (gc.agentList[i].ownerID == owner)
                                                    {
                                                        // Only same-owner agents from this chunk, or from
                                                        // this nonzero sector, are flagged.
                                                        if (gc.agentList[i].startingChunk == startingChunk || (startingSector != 0 && gc.agentList[i].startingSector == startingSector))
                                                        {
                                                            isATarget = true;
                                                        }
                                                    }
                                                }
                                                else if (targets == "Everyone")
                                                {
                                                    isATarget = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (isATarget == true)
                        {
                            float dist = Vector2.Distance(gc.agentList[i].tr.position, tr.position);
                            // A target counts only if it is farther than the blind spot and nearer
                            // than 9, inside the view cone with a clear line, and on an indoor
                            // tile.
                            if (dist > blindSpotDistance && dist < 9 && HasLOSObjectNormal(gc.agentList[i]) && gc.tileInfo.IsIndoors(gc.agentList[i].tr.position))
                            {
                                agentsInView.Add(gc.agentList[i]);
                            }
                        }
                    }

                    // Turrets search for an opponent only while the camera sees someone; otherwise
                    // their view and opponent are cleared each tick.
                    if (securityType == "Turret")
                    {
                        for (int i = 0; i < turrets.Count; i++)
                        {
                            if (agentsInView.Count > 0)
                            {
                                turrets[i].FindOpponent();
                            }
                            else
                            {
                                turrets[i].agentsInView.Clear();
                                turrets[i].opponent = null;
                            }
                        }

                        if (agentsInView.Count > 0)
                        {
                            if (countdownToNoise <= 0)
                            {
                                // The countdown is checked once before this loop, so every agent
                                // in view gets its own alarm on the same tick; the reset to 1 only
                                // delays the next tick.
                                for (int i = 0; i < agentsInView.Count; i++)
                                {
                                    ChangeDoorTags();
                                    gc.audioHandler.Play(this, "SecurityCamSpot");
                                    gc.spawnerMain.SpawnStateIndicator(this, "HighVolume");
                                    gc.spawnerMain.SpawnNoise(agentsInView[i].tr.position, 4f, this, "Alarm", agentsInView[i]);

                                    if (targets == "Everyone" || targets == "Owners")
                                    {
                                        if (agentsInView[i].ownerID == owner)
                                        {
                                            if (agentsInView[i].startingChunk == startingChunk)
                                            {
                                                // Same-owner agents from this chunk become maximally
                                                // hostile to this camera's objectAgent when caught
                                                // under Everyone or Owners targeting.
                                                agentsInView[i].relationships.SetRel(objectAgent, "Hateful");
                                                agentsInView[i].relationships.SetRelHate(objectAgent, Relationships.hateLimit);
                                            }
                                        }
                                    }

                                    countdownToNoise = 1;
                                }
                            }
                        }
                        else if (agentsInView.Count == 0)
                        {
                            countdownToNoise = 0;
                        }
                    }
                    else if (securityType == "Noise")
                    {
                        // Same alarm steps as the turret branch, without any turret handling.
                        if (agentsInView.Count > 0)
                        {
                            if (countdownToNoise <= 0)
                            {
                                for (int i = 0; i < agentsInView.Count; i++)
                                {
                                    ChangeDoorTags();
                                    gc.audioHandler.Play(this, "SecurityCamSpot");
                                    gc.spawnerMain.SpawnStateIndicator(this, "HighVolume");
                                    gc.spawnerMain.SpawnNoise(agentsInView[i].tr.position, 4f, this, "Alarm", agentsInView[i]);

                                    if (targets == "Everyone" || targets == "Owners")
                                    {
                                        if (agentsInView[i].ownerID == owner)
                                        {
                                            if (agentsInView[i].startingChunk == startingChunk)
                                            {
                                                agentsInView[i].relationships.SetRel(objectAgent, "Hateful");
                                                agentsInView[i].relationships.SetRelHate(objectAgent, Relationships.hateLimit);
                                            }
                                        }
                                    }

                                    countdownToNoise = 1;
                                }
                            }
                        }
                        else if (agentsInView.Count == 0)
                        {
                            countdownToNoise = 0;
                        }
                    }

                    // On a change between seen and unseen, the particles are replaced at once
                    // without fading, so the effect switches between SecurityCamBeam2 and
                    // SecurityCamBeam.
                    if (agentsPreviouslyInView == false && agentsInView.Count > 0)
                    {
                        agentsPreviouslyInView = true;
                        RemoveParticles(false);
                        SpawnParticles();
                    }
                    else if (agentsPreviouslyInView == true && agentsInView.Count == 0)
                    {
                        agentsPreviouslyInView = false;
                        RemoveParticles(false);
                        SpawnParticles();
                    }
                }
            }
        }
    }
}
