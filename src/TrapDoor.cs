/*
 * Floor trap that opens a hidden hole beneath itself for a short time. The door opens when Trap
 * fires, or when an agent picks its button after a two-second remote hack. Start spawns the hole
 * once and keeps it inactive. OpenTrapDoor activates the hole, registers a danger and tags the
 * pathfinding graph under it. Update counts openTime and calls CloseTrapDoor once the door has
 * been open over 2.5 seconds and the hole holds no agents. Both open and close end with
 * ChangePathing, and colliding agents get overHole set while they stay and cleared when they
 * leave.
 */
using UnityEngine;
using Pathfinding;


public class TrapDoor : ObjectReal
{
    /// <summary>
    /// Created once in Start and kept; opening and closing only toggle its active state.
    /// </summary>
    public Hole hole;
    /// <summary>
    /// True between OpenTrapDoor and CloseTrapDoor; Update only counts time while it is set.
    /// </summary>
    public bool opened;
    /// <summary>
    /// Seconds since the last OpenTrapDoor, reset to zero there and advanced in Update.
    /// </summary>
    public float openTime;


    protected override void Awake()
    {
        base.Awake();
        // A floor object that bullets and melee pass over and that cannot be clicked or interacted
        // with directly; hacking is the only way to reach its buttons.
        OnFloor = true;
        interactable = false;
        bulletsCanPass = true;
        meleeCanPass = true;
        noInterest = true;
        mouseable = false;
        damageAccumulates = false;
        noShadow = true;
        hackable = true;
        fireProof = true;
        colliderSize = "Huge";
        noLight = true;
    }


    protected override void Start()
    {
        base.Start();

        Vector3 spawnPos = tr.position;
        // The hole sits 0.24 units below the door, e.g. a door at y = 3.00 gets its hole at y =
        // 2.76.
        spawnPos = new Vector3(tr.position.x, tr.position.y - 0.24f, tr.position.z);
        hole = gc.spawnerMain.SpawnHole(this, spawnPos, new Vector3(1.5f, 1.5f, 1f), Quaternion.identity, false);

        // The no-walk zone is 1.12 by 1.12, smaller than the hole's 1.5 scale, and its mesh
        // renderer is switched on.
        hole.noWalkZone.size = new Vector2(1.12f, 1.12f);
        hole.noWalkZone.gameObject.GetComponent<MeshRenderer>().enabled = true;
        hole.noWalkZone.transform.localPosition = new Vector3(0, 0, 1);
        // Kept inactive until OpenTrapDoor so the hole has no effect while the door is shut.
        hole.gameObject.SetActive(false);
    }


    public override void Trap(Agent myAgent)
    {
        base.Trap(myAgent);
        OpenTrapDoor();
    }


    public override void Interact(Agent agent)
    {
        base.Interact(agent);
    }


    public override void InteractFar(Agent agent)
    {
        base.InteractFar(agent);

        // A broken door offers no hack; otherwise the agent operates for 2 seconds, after which
        // FinishedOperating shows the buttons.
        if (!isBroken())
        {
            StartCoroutine(Operating(interactingAgent, interactingAgent.interactingUsingItem, 2f, false, "Hacking"));
        }
    }


    public override void ObjectCollideStay(PlayfieldObject collidingObject, bool isTrigger)
    {
        base.ObjectCollide(collidingObject, isTrigger);

        if (collidingObject.CompareTag("Agent"))
        {
            // The cast relies on the "Agent" tag being set only on Agent objects.
            Agent collidingAgent = (Agent)collidingObject;

            collidingAgent.overHole = true;
        }
    }


    public override void ObjectExit(PlayfieldObject collidingObject, bool isTrigger)
    {
        base.ObjectCollide(collidingObject, isTrigger);

        if (collidingObject.CompareTag("Agent"))
        {
            Agent collidingAgent = (Agent)collidingObject;

            collidingAgent.overHole = false;
        }
    }


    public override void DetermineButtons()
    {
        base.DetermineButtons();

        buttons.Add("OpenTrapDoor");
    }


    public override void FinishedOperating()
    {
        // Buttons appear only for a remote interaction, which is how InteractFar reaches this
        // point.
        if (interactingAgent.interactionHelper.interactingFar)
        {
            ShowObjectButtons();
        }
    }


    public override void PressedButton(string buttonText)
    {
        base.PressedButton(buttonText);

        switch (buttonText)
        {
            // This button opens the door and ends the interaction; any other button only ends it.
            case "OpenTrapDoor":
                OpenTrapDoor();
                StopInteraction();
                break;
            default:
                StopInteraction();
                break;
        }
    }


    /// <summary>
    /// Flags every agent whose pathing is 1 to recompute its route, so routes planned before the
    /// graph tag changed are rebuilt; agents with other pathing values are left alone.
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


    public void OpenTrapDoor()
    {
        // Resetting here means opening an already open door restarts its 2.5-second countdown.
        openTime = 0f;
        opened = true;
        hackable = false;
        hole.gameObject.SetActive(true);
        // The lines below and CloseTrapDoor dereference hole.danger, so SpawnDanger must leave it
        // set.
        gc.spawnerMain.SpawnDanger(hole, "Hole", "HoleSize");
        gc.audioHandler.Play(this, "TrapDoorClose");

        GameObject sparkEffect = gc.spawnerMain.SpawnParticleEffect("WallDestroyed", tr.position, 0);
        sparkEffect.transform.localScale = new Vector3(5, 5, 5);

        hole.danger.playfieldObject = hole;
        hole.danger.dangerType = "Hole";
        hole.danger.dangerSize = "HoleSize";

        // Tag 1 marks the graph nodes under the hole; CloseTrapDoor sets it back to 0 and
        // reapplies.
        hole.noWalkZone.gameObject.GetComponent<GraphUpdateScene>().setTag = 1;
        hole.noWalkZone.gameObject.GetComponent<GraphUpdateScene>().Apply();
        graphUpdateScene.Apply();

        ChangePathing();
    }


    public void CloseTrapDoor()
    {
        opened = false;
        hackable = true;
        // The penalty is zeroed, applied and the tile penalties refreshed before the danger is
        // destroyed, because these steps read hole.danger and its position.
        hole.danger.GetComponent<GraphUpdateScene>().penaltyDelta = 0;
        hole.danger.GetComponent<GraphUpdateScene>().Apply();
        gc.tileInfo.RefreshPenalties(hole.danger.tr.position);

        hole.danger.DestroyMe(false);

        hole.gameObject.SetActive(false);
        gc.audioHandler.Play(this, "OperateTrapDoor");

        hole.noWalkZone.gameObject.GetComponent<GraphUpdateScene>().setTag = 0;
        hole.noWalkZone.gameObject.GetComponent<GraphUpdateScene>().Apply();
        graphUpdateScene.Apply();

        ChangePathing();
    }


    public override void ObjectCollide(PlayfieldObject collidingObject, bool isTrigger)
    {
        base.ObjectCollide(collidingObject, isTrigger);
    }


    // Update is called once per frame
    public void Update()
    {
        if (opened)
        {
            // Example: at 60 frames a second openTime passes 2.5 after about 151 frames; if an
            // agent is still in the hole, the check repeats every frame until agentsInHole is 0.
            openTime += Time.deltaTime;

            if (openTime > 2.5f && hole.agentsInHole == 0)
            {
                CloseTrapDoor();
            }
        }
    }
}
