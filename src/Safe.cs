/*
 * Models a lockable treasure safe that pays out when it is opened, broken or unlocked. Interact
 * shows buttons while the safe is locked and opens it directly once unlocked. DetermineButtons
 * picks the offered method from the agent's inventory. PressedButton, UseItemOnObject and
 * FinishedOperating then either unlock at once (UnlockSafe, ShowChest, TreasureBonus) or start the
 * timed Operating coroutine, which ends in FinishedOperating. The locked flag is the shared state:
 * UnlockSafe clears it, and playerHasUsableItem reports items only while it is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Pathfinding;
using UnityEngine.UI;
using System;

public class Safe : ObjectReal
{
    public Agent distributedKey;
    public bool locked = true;

    /// <summary>
    /// Pairs with DamagedObject below, which destroys the safe only when a single hit's
    /// damageAmount reaches damageThreshold (100); for example, a 60-damage hit leaves it standing.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        faceAwayFromWalls = true;
        fourDirection = true;
        shiftAmountN = 0.36f;
        chestMoneyTier = 3;
        distributedKey = null;
        chestReal = true;
        fireProof = true;
        damageAccumulates = false;
        cantMakeFollowersAttack = true;
        damageThreshold = 100;

        chestType = "Treasure";
        hackable = true;
        customShadow = true;
    }

    protected override void Start()
    {
        base.Start();
        MinimapDisplay();
    }

    public override void Interact(Agent agent)
    {
        base.Interact(agent);
        // Locked safes offer a choice of opening method; an unlocked safe opens straight away, and
        // TreasureBonus is called again on every such interaction.
        if (locked)
        {
            ShowObjectButtons();
        }
        else
        {
            ShowChest();
            TreasureBonus(interactingAgent);
        }
    }

    public override void InteractFar(Agent agent)
    {
        base.InteractFar(agent);
        // A far interaction starts a Hacking operation with the agent's current item;
        // FinishedOperating then re-shows the buttons, and for far interactions those contain only
        // HackSafe.
        if (isBroken() == false)
        {
            StartCoroutine(Operating(interactingAgent, interactingAgent.interactingUsingItem, 2, false, "Hacking"));
        }
    }

    public override void DetermineButtons()
    {
        base.DetermineButtons();
        // The far branch adds HackSafe without a buttonsExtra entry, unlike the near options
        // below.
        if (interactingAgent.interactionHelper.interactingFar == true)
        {
            buttons.Add("HackSafe");
        }
        else
        {
            // Priority order: every combination item whose chunks include this safe's starting
            // chunk adds a button; the cracking tool is offered only if none matched, and the
            // buster only if neither was offered.
            bool safeCombAvailable = false;
            foreach (InvItem myItem in interactingAgent.inventory.InvItemList)
            {
                if (myItem.invItemName == "SafeCombination")
                {
                    if (myItem.chunks.Contains(startingChunk))
                    {
                        buttons.Add("UseSafeCombination");
                        buttonsExtra.Add("");
                        safeCombAvailable = true;
                    }
                }
            }

            if (safeCombAvailable == false)
            {
                if (interactingAgent.inventory.HasItem("SafeCrackingTool") == true)
                {
                    buttons.Add("UseSafeCrackingTool");
                    buttonsExtra.Add("");
                    safeCombAvailable = true;
                }
            }

            if (safeCombAvailable == false)
            {
                if (interactingAgent.inventory.HasItem("SafeBuster") == true)
                {
                    buttons.Add("UseSafeBuster");
                    // The label shows the remaining buster count, e.g. " (3)" when three are held.
                    buttonsExtra.Add(" (" + interactingAgent.inventory.FindItem("SafeBuster").invItemCount + ")");
                    safeCombAvailable = true;
                }
            }

            // With no usable method on a locked safe, the agent speaks CantOpenSafe, and no
            // unlocking button is added.
            if (safeCombAvailable == false)
            {
                // Don't allow attempts at unlocking
                if (locked == true)
                {
                    interactingAgent.SayDialogue("CantOpenSafe");
                }
            }
        }
    }

    public override void PressedButton(string buttonText)
    {
        base.PressedButton(buttonText);
        switch (buttonText)
        {
            case "Unlock":
                ShowUseOn("Unlock");
                break;
            case "UseSafeCombination":
                // The first matching combination entry spends its chunk and unlocks the safe,
                // paying out TreasureBonus once.
                foreach (InvItem myItem in interactingAgent.inventory.InvItemList.ToArray())
                {
                    if (myItem.invItemName == "SafeCombination")
                    {
                        if (myItem.chunks.Contains(startingChunk))
                        {
                            // Removes this safe's chunk, sector and chunk description from the
                            // item so the combination no longer matches here, then spends one of
                            // the item. Iterating a ToArray snapshot keeps the loop valid if the
                            // inventory list changes.
                            myItem.chunks.Remove(startingChunk);
                            myItem.sectors.Remove(startingSector);
                            myItem.contents.Remove(startingChunkReal.description);
                            playerInvDatabase.SubtractFromItemCount(myItem, 1);
                            UnlockSafe();
                            ShowChest();
                            TreasureBonus(interactingAgent);
                            break;
                        }
                    }
                }
                break;
            // The tool and buster only start an Unlocking operation here; the payout and unlock
            // happen later in FinishedOperating.
            case "UseSafeCrackingTool":
                StartCoroutine(Operating(interactingAgent, interactingAgent.inventory.FindItem("SafeCrackingTool"), 2, true, "Unlocking"));
                break;
            case "UseSafeBuster":
                StartCoroutine(Operating(interactingAgent, interactingAgent.inventory.FindItem("SafeBuster"), 2, true, "Unlocking"));
                break;
            // Hacking unlocks without opening the chest or paying TreasureBonus; the next near
            // Interact takes the unlocked branch and does both.
            case "HackSafe":
                UnlockSafe();
                StopInteraction();
                break;
            default:
                StopInteraction();
                break;
        }
    }

    public void UnlockSafe()
    {
        locked = false;
        hackable = false;
    }

    /// <summary>
    /// Returns true for any accepted item even when combineType is not "Combine", but acts only on
    /// "Combine". Combinations match on specificChunk here, not on the chunks list used elsewhere.
    /// </summary>
    public override bool UseItemOnObject(InvItem item, int slotNum, string combineType, string useOnType)
    {
        if (item.invItemName == "SafeCombination")
        {
            if (item.specificChunk == startingChunk)
            {
                if (combineType == "Combine")
                {
                    playerInvDatabase.SubtractFromItemCount(item, 1);
                    UnlockSafe();
                    ShowChest();
                    TreasureBonus(interactingAgent);
                }
                return true;
            }
        }

        if (item.invItemName == "SafeBuster")
        {
            if (combineType == "Combine")
            {
                StartCoroutine(Operating(interactingAgent, item, 2, true, "Unlocking"));
            }
            return true;
        }

        if (item.invItemName == "SafeCrackingTool")
        {
            if (combineType == "Combine")
            {
                StartCoroutine(Operating(interactingAgent, item, 2, true, "Unlocking"));
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Every item is reported unusable once the safe is unlocked; combinations count only when
    /// their chunks contain this safe's chunk.
    /// </summary>
    public override bool playerHasUsableItem(InvItem myItem)
    {
        if (locked == true)
        {
            if (myItem.invItemName == "SafeBuster")
            {
                return true;
            }
            else if (myItem.invItemName == "SafeCrackingTool")
            {
                return true;
            }
            else if (myItem.invItemName == "SafeCombination")
            {
                if (myItem.chunks.Contains(startingChunk))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public override void FinishedOperating()
    {
        // Far operations (hacking) only return to the button list. Near operations branch on the
        // item: the buster loses one count, the cracking tool is kept, and both award
        // UnlockSafePoints.
        if (interactingAgent.interactionHelper.interactingFar == true)
        {
            ShowObjectButtons();
        }
        else
        {
            switch (operatingItem.invItemName)
            {
                case "SafeBuster":
                    operatingAgent.inventory.SubtractFromItemCount(operatingItem, 1);
                    UnlockSafe();
                    ShowChest();
                    TreasureBonus(interactingAgent);
                    operatingAgent.skillPoints.AddPoints("UnlockSafePoints");
                    break;
                case "SafeCrackingTool":
                    UnlockSafe();
                    ShowChest();
                    TreasureBonus(interactingAgent);
                    operatingAgent.skillPoints.AddPoints("UnlockSafePoints");
                    break;
            }
        }
    }

    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);
        // The destroyed safe still pays TreasureBonus, to lastHitByAgent rather than
        // interactingAgent.
        if (damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
            TreasureBonus(lastHitByAgent);
        }
    }
}
