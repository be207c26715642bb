/*
 * A hackable, pickable electronic console that gives agents a command menu over nearby machinery.
 * Direct use shows the menu unless the agent has NoTechSkill, and far use first runs a Hacking
 * operation. DetermineButtons scans gc.objectRealDic for doors, gas vents, trap doors, crushers,
 * security devices and safes that share its chunk or nonzero sector. PressedButton then carries
 * the chosen command out through SwitchLinkOperate or by changing those objects directly.
 * Destroying the console raises an alarm and switches linked doors and security Off, and Update
 * flips the screen sprite on a 0.2 second timer.
 */
using System.Collections.Generic;
using UnityEngine;


public class Computer : ObjectReal
{
    //Private Variables
    private float animationCountdown;
    #region Asset Tools
    private static Dictionary<string, int> tx;
    #endregion //Asset Tools



    #region Core
    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        faceAwayFromWalls = true;
        fourDirection = true;
        electronic = true;
        hackable = true;
        pickUppable = true;
        // A single hit of 15 or more destroys the computer in DamagedObject; a hit of 14.9 leaves
        // it standing.
        damageThreshold = 15;
        customShadow = true;
    }
    #endregion //Core



    #region Interaction
    /// <summary>
    /// After the base call, a broken computer offers nothing. An agent with the NoTechSkill trait
    /// says CantUseTech and the interaction ends, and any other agent gets the command menu.
    /// </summary>
    public override void Interact(Agent agent)
    {
        base.Interact(agent);
        if (!isBroken())
        {
            if (interactingAgent.statusEffects.hasTrait("NoTechSkill"))
            {
                interactingAgent.SayDialogue("CantUseTech");
                StopInteraction();
            }
            else
                ShowObjectButtons();
        }
    }

    /// <summary>
    /// Remote use runs the Operating coroutine labelled Hacking with the agent's current item
    /// instead of opening the menu at once; showing the menu is left to FinishedOperating.
    /// </summary>
    public override void InteractFar(Agent agent)
    {
        base.InteractFar(agent);
        if (!isBroken())
            StartCoroutine(Operating(interactingAgent, interactingAgent.interactingUsingItem, 2f, false, "Hacking"));
    }

    public override void FinishedOperating()
    {
        // The menu opens only while the interaction is still flagged as far, so remote hacking and
        // direct use end on the same menu.
        if (interactingAgent.interactionHelper.interactingFar == true)
            ShowObjectButtons();
    }

    /// <summary>
    /// ReadEmail is always offered. Every further command is added only after a scan of
    /// gc.objectRealDic finds a matching object in this computer's scope.
    /// </summary>
    public override void DetermineButtons()
    {
        base.DetermineButtons();
        buttons.Add("ReadEmail");
        bool canOpenDoor = false;
        bool canCloseDoor = false;
        //Check for doors on the chunk
        foreach (KeyValuePair<int, ObjectReal> gcObjects in gc.objectRealDic)
        {
            if (gcObjects.Value.objectName == "Door")
            {
                // Because && binds tighter than ||, an object qualifies when its chunk equals this
                // one, or when its sector equals this one and that sector is not 0. For example,
                // chunks 3 and 5 in sector 0 fail, while chunks 3 and 5 both in sector 2 pass.
                if (startingChunk == gcObjects.Value.startingChunk || startingSector == gcObjects.Value.startingSector && startingSector != 0)
                {
                    Door doorObj = (Door)gcObjects.Value;
                    // Only doors that were locked count. A closed one enables OpenDoors and an
                    // open one only sets canCloseDoor; the loop scans on, so a single closed door
                    // anywhere in scope is enough.
                    if (doorObj.wasLocked == true)
                    {
                        if (doorObj.open == false)
                            canOpenDoor = true;
                        else
                            canCloseDoor = true;
                    }
                }
            }
        }
        //Add all the buttons for commands
        if (canOpenDoor == true)
            buttons.Add("OpenDoors");
        else if (canOpenDoor == false && canCloseDoor == true)
        {
        }

        //Check for GasVents
        foreach (KeyValuePair<int, ObjectReal> gcObjects in gc.objectRealDic)
        {
            if (gcObjects.Value.objectName == "GasVent")
            {
                if (startingChunk == gcObjects.Value.startingChunk || startingSector == gcObjects.Value.startingSector && startingSector != 0)
                {
                    // Gas, trap door, crusher and security commands all need the TechExpert trait.
                    // The first vent in scope whose gas is not yet released adds ReleaseGas once
                    // and ends the scan.
                    if (interactingAgent.statusEffects.hasTrait("TechExpert"))
                    {
                        GasVent gasVentObj = (GasVent)gcObjects.Value;
                        if (gasVentObj.releasedGas == false)
                        {
                            buttons.Add("ReleaseGas");
                            break;
                        }
                    }
                }
            }
        }

        //Check for TrapDoors
        foreach (KeyValuePair<int, ObjectReal> gcObjects in gc.objectRealDic)
        {
            if (gcObjects.Value.objectName == "TrapDoor")
            {
                if (startingChunk == gcObjects.Value.startingChunk || startingSector == gcObjects.Value.startingSector && startingSector != 0)
                {
                    if (interactingAgent.statusEffects.hasTrait("TechExpert"))
                    {
                        TrapDoor trapDoorObj = (TrapDoor)gcObjects.Value;
                        // Any trap door in scope adds the button; the door's own state is not
                        // checked, and the crusher scan below works the same way.
                        buttons.Add("OpenTrapDoors");
                        break;
                    }
                }
            }
        }

        //Check for Crushers
        foreach (KeyValuePair<int, ObjectReal> gcObjects in gc.objectRealDic)
        {
            if (gcObjects.Value.objectName == "Crusher")
            {
                if (startingChunk == gcObjects.Value.startingChunk || startingSector == gcObjects.Value.startingSector && startingSector != 0)
                {
                    if (interactingAgent.statusEffects.hasTrait("TechExpert"))
                    {
                        Crusher crusherObj = (Crusher)gcObjects.Value;
                        buttons.Add("OperateCrushers");
                        break;
                    }
                }
            }
        }

        //Check for Security Systems
        bool canTurnOnSecurity = false;
        // Objects are visited in dictionary order and security commands never appear in the
        // tutorial. The first emitting laser or functional camera adds TurnOffSecuritySystem and
        // stops the scan, while an inactive laser or camera only sets canTurnOnSecurity.
        foreach (KeyValuePair<int, ObjectReal> gcObjects in gc.objectRealDic)
        {
            if (startingChunk == gcObjects.Value.startingChunk || startingSector == gcObjects.Value.startingSector && startingSector != 0)
            {
                if (interactingAgent.statusEffects.hasTrait("TechExpert"))
                {
                    if (gcObjects.Value.objectName == "LaserEmitter")
                    {
                        LaserEmitter emitter = (LaserEmitter)gcObjects.Value;
                        if (emitter.emittingLaser == true && gc.levelType != "Tutorial")
                        {
                            buttons.Add("TurnOffSecuritySystem");
                            // Clearing the flag before the break keeps the On button out. For
                            // example, an inactive camera seen first sets the flag, then an
                            // emitting laser adds Off and resets the flag, so only Off is offered.
                            canTurnOnSecurity = false;
                            break;
                        }
                        else if (gc.levelType != "Tutorial")
                            canTurnOnSecurity = true;
                    }
                    else if (gcObjects.Value.objectName == "SecurityCam")
                    {
                        if ((gcObjects.Value.functional == true) && gc.levelType != "Tutorial")
                        {
                            buttons.Add("TurnOffSecuritySystem");
                            canTurnOnSecurity = false;
                            break;
                        }
                        else if (gc.levelType != "Tutorial")
                            canTurnOnSecurity = true;
                    }
                }
            }
        }
        // The flag survives only when no active laser or camera was found and at least one
        // inactive one was.
        if (canTurnOnSecurity == true)
            buttons.Add("TurnOnSecuritySystem");

        //Check for any locked safes
        foreach (KeyValuePair<int, ObjectReal> gcObjects in gc.objectRealDic)
        {
            if (gcObjects.Value.objectName == "Safe")
            {
                if (startingChunk == gcObjects.Value.startingChunk || startingSector == gcObjects.Value.startingSector && startingSector != 0)
                {
                    Safe safeObj = (Safe)gcObjects.Value;
                    // One locked safe in scope is enough to add UnlockSafe once.
                    if (safeObj.locked == true)
                    {
                        buttons.Add("UnlockSafe");
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every command case except ReadEmail and UseOn calls OwnCheck on this object before
    /// StopInteraction. UseOn leaves the interaction running, and any unknown text just ends it.
    /// </summary>
    public override void PressedButton(string buttonText)
    {
        base.PressedButton(buttonText);
        switch (buttonText)
        {
            case "ReadEmail":
                interactingAgent.SayDialogue("ComputerCheckEmail");
                StopInteraction();
                break;
            case "OpenDoors":
                // Opening maps to the Off state of the linked doors and closing maps to On.
                SwitchLinkOperate("Doors", "Off", interactingAgent);
                gc.OwnCheck(interactingAgent, base.go, "Normal", 0);
                StopInteraction();
                if (gc.levelType == "Tutorial")
                    gc.tutorial.TargetSomething();
                break;
            case "CloseDoors":
                SwitchLinkOperate("Doors", "On", interactingAgent);
                gc.OwnCheck(interactingAgent, base.go, "Normal", 0);
                StopInteraction();
                break;
            case "ReleaseGas":
                //Add the Poisoned gas to all gasVents
                foreach (KeyValuePair<int, ObjectReal> gcObjects in gc.objectRealDic)
                {
                    if (gcObjects.Value.objectName == "GasVent")
                    {
                        // Gas goes only into vents in this exact chunk, with no sector match,
                        // before the linked vents are switched. Each vent gets Poisoned in its
                        // contents and releasedGas set, which keeps ReleaseGas out of later menus.
                        if (startingChunk == gcObjects.Value.startingChunk)
                        {
                            GasVent gasVentObj = (GasVent)gcObjects.Value;
                            gasVentObj.contents.Add("Poisoned");
                            gasVentObj.releasedGas = true;
                        }
                    }
                }
                //Then switch it on
                SwitchLinkOperate("GasVents", null, interactingAgent);
                gc.OwnCheck(interactingAgent, base.go, "Normal", 0);
                StopInteraction();
                break;
            case "OpenTrapDoors":
                SwitchLinkOperate("TrapDoors", null, interactingAgent);
                gc.OwnCheck(interactingAgent, base.go, "Normal", 0);
                StopInteraction();
                break;
            case "OperateCrushers":
                SwitchLinkOperate("Crushers", null, interactingAgent);
                gc.OwnCheck(interactingAgent, base.go, "Normal", 0);
                StopInteraction();
                break;
            case "TurnOffSecuritySystem":
                // Turning security off plays the shutdown sound and sets all five linked security
                // kinds Off; turning it on sets the same five On without a sound.
                gc.audioHandler.Play(this, "SecurityShutdown");
                SwitchLinkOperate("LaserEmitters", "Off", interactingAgent);
                SwitchLinkOperate("SecurityCams", "Off", interactingAgent);
                SwitchLinkOperate("Turrets", "Off", interactingAgent);
                SwitchLinkOperate("FireSpewers", "Off", interactingAgent);
                SwitchLinkOperate("SwitchFloors", "Off", interactingAgent);
                gc.OwnCheck(interactingAgent, base.go, "Normal", 0);
                StopInteraction();
                break;
            case "TurnOnSecuritySystem":
                SwitchLinkOperate("LaserEmitters", "On", interactingAgent);
                SwitchLinkOperate("SecurityCams", "On", interactingAgent);
                SwitchLinkOperate("Turrets", "On", interactingAgent);
                SwitchLinkOperate("FireSpewers", "On", interactingAgent);
                SwitchLinkOperate("SwitchFloors", "On", interactingAgent);
                gc.OwnCheck(interactingAgent, base.go, "Normal", 0);
                StopInteraction();
                break;
            case "UnlockSafe":
                //Find all safes and unlock them
                foreach (KeyValuePair<int, ObjectReal> gcObjects in gc.objectRealDic)
                {
                    if (gcObjects.Value.objectName == "Safe")
                    {
                        // Safes are unlocked by chunk, or by sector when it is not 0, as the button
                        // is shown.
                        if (startingChunk == gcObjects.Value.startingChunk || startingSector == gcObjects.Value.startingSector && startingSector != 0)
                        {
                            Safe safeObj = (Safe)gcObjects.Value;
                            // UnlockSafe is called on every safe in scope, including safes that
                            // are already unlocked.
                            safeObj.UnlockSafe();
                        }
                    }
                }
                gc.OwnCheck(interactingAgent, base.go, "Normal", 0);
                StopInteraction();
                break;
            case "UseOn":
                break;
            default:
                StopInteraction();
                break;

        }      
    }
    #endregion //Interaction



    #region Object
    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);
        if (damageAmount >= damageThreshold)
            DestroyMe(damagerObject);
    }

    /// <summary>
    /// After the base destruction, the computer plays the shutdown sound and spawns an Alarm noise
    /// at its position. It then switches doors and the five security kinds Off in the name of
    /// lastHitByAgent, so wrecking it opens linked doors just as the OpenDoors command does.
    /// </summary>
    public override void DestroyMe(PlayfieldObject damagerObject)
    {
        base.DestroyMe(damagerObject);
        gc.audioHandler.Play(this, "SecurityShutdown");
        gc.spawnerMain.SpawnNoise(tr.position, 4f, this, "Alarm");
        SwitchLinkOperate("Doors", "Off", lastHitByAgent);
        SwitchLinkOperate("LaserEmitters", "Off", lastHitByAgent);
        SwitchLinkOperate("SecurityCams", "Off", lastHitByAgent);
        SwitchLinkOperate("Turrets", "Off", lastHitByAgent);
        SwitchLinkOperate("FireSpewers", "Off", lastHitByAgent);
        SwitchLinkOperate("SwitchFloors", "Off", lastHitByAgent);
    }

    public override bool UseItemOnObject(InvItem item, int slotNum, string combineType, string useOnType)
    {
        // Beer is always claimed by returning true, but only a Combine use consumes it and marks
        // the computer non-functional. Any other item returns false so it falls through.
        if (item.invItemName == "Beer")
        {
            if (combineType == "Combine")
            {
                playerInvDatabase.DestroyItem(item);
                functional = false;
                Debug.Log("You broke the computer!");
            }
            return true;
        }
        else
            return false;
    }

    public override bool playerHasUsableItem(InvItem myItem)
    {
        // A Laptop or a HackingTool counts as usable here.
        if ((myItem.invItemName == "Laptop") || (myItem.invItemName == "HackingTool"))
            return true;
        return false;
    }
    #endregion //Object

    #region Animation
    public void AnimationSequence()
    {
        // The animation runs only while the computer is active, not being destroyed and still
        // where it was placed.
        if (destroying == false && activeObject == true && notInOriginalLocation == false)
        {
            animationCountdown -= Time.deltaTime;
            string whichDirection = string.Empty;
            // South-facing computers use no suffix, so a south sprite toggles between Computer and
            // Computer2 while an east one toggles between ComputerE and ComputerE2.
            if (direction != "S")
                whichDirection = direction;
            if (animationCountdown <= 0f)
            {
                if (spr.CurrentSprite.name == "Computer" + whichDirection)
                    spr.SetSprite("Computer" + whichDirection + "2");
                else
                    spr.SetSprite("Computer" + whichDirection);
                objectSprite.RefreshRenderer();
                // Resetting the timer to 0.2 after each toggle flips the screen about five times a
                // second. The field starts at 0, so the first active frame toggles at once.
                animationCountdown = 0.2f;
            }
        }
    }
    #endregion //Animation
    
    #region Event Handlers
    private void Update()
    {
        AnimationSequence();
    }
    #endregion //Event Handlers
}
