/*
 * A floor plate that builds its own trap. At Start it measures the open corridor in four
 * directions, slides along the shorter axis, and spawns either a Crusher or DartTrap at one end or
 * a pair of TrapDoors. The first collision while it is off plays a sound, retags its pathing area
 * and fires every spawned trap at the colliding agent, or at null for any other object.
 * originalPosition is captured in Awake before the slide and anchors traps at the corridor's end;
 * TrapDoors are placed relative to the moved plate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class SwitchFloor : ObjectReal
{
    public bool switchOn;
    /// <summary>
    /// These are the traps spawned by SpawnTrap; OperateCreatedTraps fires each of them on
    /// activation.
    /// </summary>
    private List<ObjectReal> myTraps = new List<ObjectReal>();
    public bool moveNS;
    /// <summary>
    /// These hold the tile steps to the nearest wall in each direction, filled by FindPos. The
    /// count includes the wall tile, so an adjacent wall gives 1, and a wall that is never reached
    /// stops the count at 100.
    /// </summary>
    public int stepCountN;
    public int stepCountS;
    public int stepCountE;
    public int stepCountW;
    public Vector3 originalPosition;

    protected override void Awake()
    {
        base.Awake();
        OnFloor = true;
        interactable = false;
        fireProof = true;
        bulletsCanPass = true;
        meleeCanPass = true;
        noInterest = true;
        noLight = true;
        collidersDontDisappear = true;
        damageAccumulates = false;
        noShadow = true;

        // The position is taken in Awake, before Start's FindPos moves the plate.
        pathingHelper = tr.FindChild("PathingHelper").GetComponent<PlayfieldObject>();
        originalPosition = tr.position;
        StartCoroutine(FindTraps());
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
        FindPos();
        // The collider becomes a 0.4 by 0.16 strip offset 0.2 upward.
        objectCollider.offset = new Vector2(0f, 0.2f);
        objectCollider.size = new Vector2(0.4f, 0.16f);
    }

    public override void Interact(Agent agent)
    {
        base.Interact(agent);
    }

    public void FindPos()
    {
        bool wallFound = false;
        // Each loop probes one 0.64 tile further for a Wall until it finds one or reaches 100
        // steps; the north probe adds 0.08 to y.
        while (wallFound == false && stepCountE < 100)
        {
            stepCountE++;
            Vector2 posToFind = Vector2.zero;
            posToFind = new Vector2(tr.position.x + (stepCountE * 0.64f), tr.position.y);
            GameObject wall = gc.tileInfo.IsOverlapping(posToFind, "Wall");
            if (wall != null)
            {
                wallFound = true;
            }           
        }

        wallFound = false;
        while (wallFound == false && stepCountW < 100)
        {
            stepCountW++;
            Vector2 posToFind = Vector2.zero;
            posToFind = new Vector2(tr.position.x - (stepCountW * 0.64f), tr.position.y);
            GameObject wall = gc.tileInfo.IsOverlapping(posToFind, "Wall");
            if (wall != null)
            {
                wallFound = true;
            }
        }

        wallFound = false;
        while (wallFound == false && stepCountN < 100)
        {
            stepCountN++;
            Vector2 posToFind = Vector2.zero;
            posToFind = new Vector2(tr.position.x, tr.position.y + (stepCountN * 0.64f) + 0.08f);
            GameObject wall = gc.tileInfo.IsOverlapping(posToFind, "Wall");
            if (wall != null)
            {
                wallFound = true;
            }
        }

        wallFound = false;
        while (wallFound == false && stepCountS < 100)
        {
            stepCountS++;
            Vector2 posToFind = Vector2.zero;
            posToFind = new Vector2(tr.position.x, tr.position.y - (stepCountS * 0.64f));
            GameObject wall = gc.tileInfo.IsOverlapping(posToFind, "Wall");
            if (wall != null)
            {
                wallFound = true;
            }
        }


        // The axis with fewer total steps is chosen, and ties go to north-south. Example: N 2 + S
        // 3 = 5 against E 4 + W 6 = 10 gives moveNS true.
        if (stepCountN + stepCountS <= stepCountE + stepCountW)
        {
            moveNS = true;
        }
        else
        {
            moveNS = false;
        }
        
        string myTrapType;

            myTrapType = gc.Choose("Crusher", "DartTrap", "TrapDoor");

        if (moveNS)
        {
            // On this axis, Crusher and DartTrap always take this branch, and a TrapDoor takes it
            // half the time. The integer Random.Range excludes stepCountN, so the plate moves 0 to
            // stepCountN - 1 tiles and never onto the wall tile. The trap is then anchored at the
            // south end.
            if (gc.percentChance(50) || myTrapType == "Crusher" || myTrapType == "DartTrap")
            {                
                tr.position = new Vector3(tr.position.x, tr.position.y + UnityEngine.Random.Range(0, stepCountN) * 0.64f, tr.position.z);
                SpawnTrap("S", myTrapType);           
            }
            else
            {
                tr.position = new Vector3(tr.position.x, tr.position.y - (UnityEngine.Random.Range(0, stepCountS) * 0.64f), tr.position.z);
                SpawnTrap("N", myTrapType);
            }
        }
        else
        {
            // On the east-west axis every trap type splits evenly: slide east with the trap at the
            // west end, or slide west with it at the east end.
            if (gc.percentChance(50))
            {           
                tr.position = new Vector3(tr.position.x + UnityEngine.Random.Range(0, stepCountE) * 0.64f, tr.position.y, tr.position.z);
                SpawnTrap("W", myTrapType);
            }
            else
            {                
                tr.position = new Vector3(tr.position.x - (UnityEngine.Random.Range(0, stepCountW) * 0.64f), tr.position.y, tr.position.z);
                SpawnTrap("E", myTrapType);
            }
        }

    }

    public void SpawnTrap(string myDir, string trapType)
    {
        int numTimes = 1;
        Vector3 posToSpawnAt = Vector3.zero;
        Vector3 posToSpawnAt2 = Vector3.zero;

        // TrapDoors come as a pair, 1.28 either side of the moved plate across the given axis.
        // Other traps are a single object at the corridor end measured from originalPosition.
        if (trapType == "TrapDoor")
        {
            numTimes = 2;
            if (myDir == "N" || myDir == "S")
            {
                posToSpawnAt = new Vector3(tr.position.x + 1.28f, tr.position.y, tr.position.z);
                posToSpawnAt2 = new Vector3(tr.position.x - 1.28f, tr.position.y, tr.position.z);
            }
            else if(myDir == "E" || myDir == "W")
            {
                posToSpawnAt = new Vector3(tr.position.x, tr.position.y + 1.28f, tr.position.z);
                posToSpawnAt2 = new Vector3(tr.position.x, tr.position.y - 1.28f, tr.position.z);
            }          
        }
        else
        {
            switch (myDir)
            {
                case "N":
                    // stepCount - 1 is the last open tile before the wall. The south case adds
                    // 0.16 back, so stepCountS 3 puts the trap at originalPosition.y - 1.12.
                    posToSpawnAt = new Vector3(originalPosition.x, originalPosition.y + ((stepCountN - 1) * 0.64f), originalPosition.z);
                    break;
                case "S":
                    posToSpawnAt = new Vector3(originalPosition.x, originalPosition.y - ((stepCountS - 1) * 0.64f - 0.16f), originalPosition.z);
                    break;
                case "E":
                    posToSpawnAt = new Vector3(originalPosition.x + ((stepCountE - 1) * 0.64f), originalPosition.y, originalPosition.z);
                    break;
                case "W":
                    posToSpawnAt = new Vector3(originalPosition.x - ((stepCountW - 1) * 0.64f), originalPosition.y, originalPosition.z);
                    break;
                default:
                    break;
            }
        }

        for (int i=0; i<numTimes; i++)
        {
            Vector3 posToSpawnAtPermanently = posToSpawnAt;
            if (i == 1)
            {
                posToSpawnAtPermanently = posToSpawnAt2;
            }

            // The prefab is looked up in Resources by the trap type name itself.
            GameObject objectPrefab = Resources.Load(trapType) as GameObject;
            GameObject newObject = (GameObject)Instantiate(objectPrefab, posToSpawnAtPermanently, Quaternion.Euler(0, 0, 0));
            ObjectReal newScript = newObject.GetComponent<ObjectReal>();
            newObject.name = trapType + " (" + newScript.UID + ")";
            newScript.objectName = trapType;
            newScript.owner = owner;
            newScript.startingChunk = startingChunk;
            newScript.startingPosition = newScript.transform.position;
            newScript.transform.parent = gc.objectRealsNest.transform;
            newScript.extraVar = extraVar;
            if(trapType == "TrapDoor")
            {
                newScript.direction = myDir;
            }

            gc.spawnerMain.SetLighting(newScript);
            myTraps.Add(newScript);

            // z becomes -2 plus y / 1000, so lower traps get a lower z. Example: y 10 gives -1.99.
            Vector3 newerPosToSpawnAt = new Vector3(newScript.transform.position.x, newScript.transform.position.y, -2f + (newScript.transform.position.y * 100 / 100000));
            newScript.transform.position = newerPosToSpawnAt;

            // Each trap faces the reverse of the side it was placed on, back toward the plate.
            if (myDir == "N")
            {
                newScript.direction = "S";
            }
            else if (myDir == "S")
            {
                newScript.direction = "N";
            }
            else if (myDir == "E")
            {
                newScript.direction = "W";
            }
            else if (myDir == "W")
            {
                newScript.direction = "E";
            }

            // A wall-mounted trap marks the tile behind it, opposite its facing, as
            // isNearDoorGeneral.
            if (newScript.attachedToWall)
            {
                TileData myTileData = gc.tileInfo.GetTileData(newScript.tr.position);
                if (newScript.direction == "W")
                {
                    gc.tileInfo.tileArray[myTileData.posX + 1, myTileData.posY].isNearDoorGeneral = true;
                }
                else if (newScript.direction == "E")
                {
                    gc.tileInfo.tileArray[myTileData.posX - 1, myTileData.posY].isNearDoorGeneral = true;
                }
                else if (newScript.direction == "S")
                {
                    gc.tileInfo.tileArray[myTileData.posX, myTileData.posY + 1].isNearDoorGeneral = true;
                }
                else if (newScript.direction == "N")
                {
                    gc.tileInfo.tileArray[myTileData.posX, myTileData.posY - 1].isNearDoorGeneral = true;
                }
            }
        }
    }

    public void SwitchOn(Agent myAgent)
    {
        switchOn = true;
        // The Pathfinding GraphUpdateScene on the pathing helper gets tag 0, and Apply pushes the
        // change into the graph.
        pathingHelper.GetComponent<Pathfinding.GraphUpdateScene>().setTag = 0;
        pathingHelper.GetComponent<Pathfinding.GraphUpdateScene>().Apply();
        spr.SetSprite("SwitchFloorOn");
    } 

    public override void ObjectCollide(PlayfieldObject collidingObject, bool isTrigger)
    {
        base.ObjectCollide(collidingObject, isTrigger);

        // Only the first collision while off does anything, since SwitchOn sets switchOn. The
        // sound plays for any colliding object, agent or not.
        if (switchOn == false)
        {          
            gc.audioHandler.Play(this, "FloorTrap");
            if (collidingObject.playfieldObjectType == "Agent")
            {
                SwitchOn((Agent)collidingObject);
                OperateCreatedTraps((Agent)collidingObject);
            }
            else
            {
                SwitchOn(null);
                OperateCreatedTraps(null);
            }
        }
    }

    public void OperateCreatedTraps(Agent myAgent)
    {
        for (int i=0; i<myTraps.Count; i++)
        {
            myTraps[i].Trap(myAgent);
        }
    }
}
