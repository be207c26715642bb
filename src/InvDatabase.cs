using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// This gets added to every agent and objectReal that has an inventory, as well as some special GameObjects that hold the arrays of possible items for enemies and chests
[System.Serializable]
public class InvDatabase : MonoBehaviour
{
    /// <summary>
    /// Cached from GameController.gameController in Awake and used for random tables, challenges,
    /// audio, spawning and session data, so nothing here can run before Awake.
    /// </summary>
    private GameController gc;
    /// <summary>
    /// Set in Awake for Agent-tagged objects and in Start for the shop from its parent; it stays
    /// null on containers. EquipWeapon, ChooseWeapon, ThrowItem and FillAgent dereference it
    /// without a check, so they only work on agent inventories.
    /// </summary>
    public Agent agent;
    public Transform tr;
    public GameObject go;
    /// <summary>
    /// Set only for ObjectReal-tagged objects; it supplies objectName for the random item tables
    /// and chestMoneyTier for FindMoneyAmt.
    /// </summary>
    public ObjectReal objectReal;

    // Used to track inventory for the player(s), agents, and chests.
    // This is the actual inventory! All the other scripts and lists are simply tools/debugging helpers for manipulating this one.
    public List<InvItem> InvItemList = new List<InvItem>();

    // Similar to InvItemList, but this one is sorted, and only displays if Auto Sort is checked on.
    public List<InvItem> sortedItemList = new List<InvItem>();
    public GameObject itemPrefab;

    // This list contains items that are usable. Currently not used
    public List<InvItem> newUsableItemList = new List<InvItem>(); 
    /// <summary>
    /// Copied from gc.rnd; RandomSelect(table, category) returns a string that callers either use
    /// as an item name or parse as an int.
    /// </summary>
    public RandomSelection rnd;

    // This is to track the weapons. "Fist" is always the first entry.
    // This list is updated every time there's a change in items, to make sure it's accurate.
    public List<InvItem> weaponList = new List<InvItem>();
    public List<WeaponSelectImage> weaponSelectImageList = new List<WeaponSelectImage>(); // This is for the weapon cycle UI. Each image is a weapon icon.
    public BuffDisplay buffDisplay; // UI that shows the player's current buffs and armor.
    public bool invItemListCreated;
    public bool usableItemListCreated; // Unused

    /// <summary>
    /// Main inventory size for players; toolbar slots come right after it, so with 20 main slots
    /// and a toolbar of 5 the toolbar occupies indexes 20 to 24.
    /// </summary>
    public int playerInvSlots = 20;
    /// <summary>
    /// Used for non-player agents and also for the shop, whose five random items in FillSpecialInv
    /// match this default of 5.
    /// </summary>
    public int npcInvSlots = 5;
    /// <summary>
    /// Number of blank slots CreateInventory gives an ObjectReal container; FillChest adds at most
    /// three random items or one stack of money.
    /// </summary>
    public int chestInvSlots = 3;
    /// <summary>
    /// Has no initializer, so it is 0 unless set on the component; with 0, the toolbar loops run no
    /// passes and players get only playerInvSlots slots.
    /// </summary>
    public int toolbarSlots;

    /// <summary>
    /// Set to the fist in Start, and UnequipWeapon falls back to the fist, so code that reads
    /// equippedWeapon.invItemName relies on Start having run.
    /// </summary>
    public InvItem equippedWeapon;
    /// <summary>
    /// Read by ThrowWeapon instead of equippedWeapon when its specialAbility argument is true.
    /// </summary>
    public InvItem equippedSpecialAbility;
    /// <summary>
    /// Null means no body armor; ChooseAfterPickup auto-equips new armor only in that case, and
    /// DepleteArmor needs it set when called with "Normal".
    /// </summary>
    public InvItem equippedArmor;
    public InvItem equippedArmorHead;
    /// <summary>
    /// Receives permanent head pieces from AddStartingHeadPiece2, which are kept here rather than
    /// placed in InvItemList.
    /// </summary>
    public InvItem defaultArmorHead;
    /// <summary>
    /// FillAgent hands this name to AddStartingHeadPiece when it is not empty; Awake resets it.
    /// </summary>
    public string startingHeadPiece;
    /// <summary>
    /// Set when the wait coroutine starts and not cleared in this class, so each component starts
    /// at most one head-piece wait.
    /// </summary>
    public bool addingStartingHeadPiece; // This is a separate variable because the head pieces are done using a Coroutine.

    /// <summary>
    /// Points at the Money entry of InvItemList, or at moneyEmpty when there is none; MoneyCheck
    /// refreshes it after changes, so callers can read money.invItemCount without a null check.
    /// </summary>
    public InvItem money;
    public InvItem moneyEmpty;

    /// <summary>
    /// Built in Start with a count of 1 and not stored in InvItemList; UnequipWeapon and
    /// ChooseWeapon fall back to it, and UpdateWeaponList puts it into weaponList first before
    /// sorting.
    /// </summary>
    public InvItem fist;

    /// <summary>
    /// Checked for null in the auto-sort paths, but UnequipWeapon, UnequipArmor and
    /// UnequipArmorHead dereference it for players, and TakeAll reads its chestDatabase.
    /// </summary>
    public InvInterface invInterface;

    public InvItem lastEquippedWeapon; // Used so that when we're automatically changing weapons, we know what the player last held.
    /// <summary>
    /// ChooseWeapon lets a player auto-select a projectile weapon only when this type was the last
    /// one equipped.
    /// </summary>
    public string lastEquippedWeaponType; // See above
    /// <summary>
    /// JustPlayedPickupTimer keeps this true for 0.05 seconds; meanwhile AddItem,
    /// AddItemAtEmptySlot, MoveItemToToolbarSlot and GiveItem skip their SelectItem sound, so
    /// several adds in one burst make one sound.
    /// </summary>
    public bool justPlayedPickup; // Sound-related boolean to avoid item sound duplicates.
    public bool cycledWeapon; // Set once the first weapon cycle has happened.
    /// <summary>
    /// AddItem clears it at the end of every call, so it silences one add only;
    /// DontPlayPickupSounds sets it together with dontPlayPickupSound2.
    /// </summary>
    public bool dontPlayPickupSound; // If true, the agent doesn't make the SelectItem sound, but does everything else involved in gaining an item
    /// <summary>
    /// AddItemAtEmptySlot clears it at the end of every call, so each silenced add has to set it
    /// again.
    /// </summary>
    public bool dontPlayPickupSound2; // If true, adding an item at an empty slot makes no sound.

    /// <summary>
    /// Runs before any Start, caching the controller, transform and random selector, and resetting
    /// equipment and the head-piece name so Start can install the fist.
    /// </summary>
    void Awake()
    {
        gc = GameController.gameController;
        tr = transform;
        go = gameObject;
        rnd = gc.rnd;

        // Agents need a reference to their Agent, containers to their ObjectReal.
        if (CompareTag("Agent"))
        {
            agent = GetComponent<Agent>();
        }
        else if (CompareTag("ObjectReal"))
        {
            objectReal = GetComponent<ObjectReal>();
        }

        equippedWeapon = null; // No weapon equipped, so the agent/player is using fists.
        equippedSpecialAbility = null;
        equippedArmor = null;
        equippedArmorHead = null;
        defaultArmorHead = null;
        startingHeadPiece = string.Empty;
    }

    /// <summary>
    /// The order of steps matters: the fist and money placeholder come first, then the blank slots,
    /// and only then the debug items, the shop fill and session retrieval, because adding fills
    /// existing blank slots or stacks and never grows the list.
    /// </summary>
    void Start()
    {
        // Only player agents own weapon select icons; they are found under the agent's world-space
        // GUI, at Scaler/WeaponSelection.
        if (CompareTag("Agent") && agent.isPlayer > 0)
        {
            GameObject weaponSelection =  agent.worldSpaceGUI.transform.FindChild("Scaler").transform.FindChild("WeaponSelection").gameObject;

            // In co-op, each player's icon row is moved under that player's own world-space GUI
            // Scaler and takes that GUI's layer, so player one's and player two's rows stay apart.
            if (gc.coopMode)
            {
                if (agent.isPlayer == 1)
                {
                    weaponSelection.transform.SetParent(gc.worldSpaceGUIP1Tr.transform.FindChild("Scaler").transform);
                    weaponSelection.gameObject.layer = gc.worldSpaceGUIP1Tr.gameObject.layer;
                }
                else if (agent.isPlayer == 2)
                {
                    weaponSelection.transform.SetParent(gc.worldSpaceGUIP2Tr.transform.FindChild("Scaler").transform);
                    weaponSelection.gameObject.layer = gc.worldSpaceGUIP2Tr.gameObject.layer;
                }
            }

            // Create the weapon Select UI
            foreach (Transform child in weaponSelection.transform)
            {
                // If it's just the box behind the actual weapons icons, ignore it
                if (child.name != "WeaponSelectBox")
                {
                    // The icon list keeps the child order here; UpdateWeaponSelectImages sorts it
                    // before indexing by position and reads nine positions, 0 to 8.
                    weaponSelectImageList.Add(child.GetComponent<WeaponSelectImage>());
                    child.GetComponent<WeaponSelectImage>().agent = agent;
                }
            }
        }

        // Setup fist, which you can't lose :)
        fist = new InvItem();
        fist.invItemName = "Fist";
        // SetupDetails(false) fills type and stats from the name "Fist"; the count of 1 lets
        // EquipWeapon's count > 0 check accept it.
        fist.SetupDetails(false);
        fist.invItemCount = 1;
        equippedWeapon = fist;
        lastEquippedWeapon = fist;
        // ChooseWeapon compares against lastEquippedWeaponType, so starting it at the fist's type
        // means a player does not auto-select a gun until a gun has been equipped.
        lastEquippedWeaponType = fist.itemType;
        weaponList.Add(fist);

        // This exists just to avoid breaking a lot of scripts, to make sure the agent/player has a Money item whether or not they have any money
        moneyEmpty = new InvItem();
        moneyEmpty.invItemName = "Money";
        moneyEmpty.SetupDetails(false);
        moneyEmpty.invItemCount = 0;
        // money starts at the zero-count placeholder; MoneyCheck swaps in the real Money entry
        // once one is added.
        money = moneyEmpty;

        // The shop inventory belongs to its parent agent
        if (CompareTag("SpecialInvDatabase"))
        {
            // Awake only sets agent for the Agent tag, so the shop takes its parent's Agent here;
            // FillSpecialInv needs it because AddRandItem builds the table name from
            // agent.agentName.
            agent = tr.parent.GetComponent<Agent>();
        }

        CreateInventory();

        // If Debug Mode is on, give a set of items to anyone who's a player
        if (CompareTag("Agent") && gc.debugMode)
        {
            if (agent.isPlayer > 0)
            {
                // Each call goes through the master AddItem, so stackable names merge into an
                // existing entry and the rest take the next blank slot, possibly moving to the
                // toolbar through ChooseAfterPickup.
                AddItem("Sword", 100);
                AddItem("Silencer", 1);
                AddItem("Hypnotizer", 3);
                AddItem("FreezeRay", 100);
                AddItem("GhostBlaster", 1000);
                AddItem("Flamethrower", 1000);
                AddItem("BananaPeel", 10);
                AddItem("BearTrap", 10);
                
                AddItem("FirstAidKit", 10);
                AddItem("Rock", 10);
                AddItem("MachineGun", 100);
                AddItem("BaseballBat", 100);
                AddItem("RocketLauncher", 100);
                AddItem("ResurrectionShampoo", 100);
                AddItem("Money", 100);
                AddItem("HologramItem", 10);
                AddItem("FriendPhone", 10);
            }
        }

        // Just for the shop inventory
        if (CompareTag("SpecialInvDatabase"))
        {
            FillSpecialInv();
        }

        // Any time an agent is first spawned, we check to see if they have data saved from a previous level
        if (agent != null)
        {
            // Players are restored by player number with no agent passed when the session holds
            // data; NPCs carried over from the previous level are restored by npcFromPreviousLevel
            // and pass themselves.
            if (agent.isPlayer > 0 && gc.sessionData.gotData)
            {
                gc.sessionData.RetrieveInventory(agent.isPlayer, null);
            }
            else if (agent.npcFromPreviousLevel > 0)
            {
                gc.sessionData.RetrieveInventory(agent.npcFromPreviousLevel, agent);
            }


            // Only the first player and, in co-op, the second get a BuffDisplay; EquipArmor and
            // the Unequip methods touch it only for agents with isPlayer > 0.
            if (agent == gc.playerAgent)
            {
                buffDisplay = gc.nonClickableGUI.GetComponentInChildren<BuffDisplay>();
            }
            else if (gc.coopMode && agent == gc.playerAgent2)
            {
                buffDisplay = gc.nonClickableGUI2.GetComponentInChildren<BuffDisplay>();
            }
        }
    }
    // This is for creating a blank set of InvItems to start with. They don't count as slots until an item is placed in them.
    // A blank slot is added to the list so we can access it and add more stuff later, rather than accessing a slot that doesn't exist.
    public void CreateInventory()
    {
        // Slot counts depend on the tag: players get playerInvSlots + toolbarSlots, other agents
        // and the shop npcInvSlots, containers chestInvSlots, and any other tag none. Entries are
        // appended, so a second call would double the slots.
        if (CompareTag("Agent"))
        {
            if (agent.isPlayer > 0)
            {
                for (int i = 0; i < playerInvSlots + toolbarSlots; i++)
                {
                    InvItemList.Add(new InvItem());
                }
            }
            else
            {
                for (int i = 0; i < npcInvSlots; i++)
                {
                    InvItemList.Add(new InvItem());
                }
            }
            // Every agent gets a player-sized sortedItemList whatever size InvItemList got, so
            // auto-sort indexes up to the end of the toolbar stay in range.
            for (int i = 0; i < playerInvSlots + toolbarSlots; i++)
            {
                sortedItemList.Add(new InvItem());
            }

        }

        else if (CompareTag("ObjectReal"))
        {
            for (int i = 0; i < chestInvSlots; i++)
            {
                InvItemList.Add(new InvItem());
            }
        }
        else if (CompareTag("SpecialInvDatabase"))
        {
            for (int i = 0; i < npcInvSlots; i++)
            {
                InvItemList.Add(new InvItem());
            }
        }
    }
    /// <summary>
    /// Replaces slots with new blank InvItems, using the same size fields as CreateInventory; if
    /// those fields change between the two calls, the indexes no longer match the list.
    /// </summary>
    public void ClearInventory()
    {
        if (CompareTag("Agent"))
        {
            if (agent.isPlayer > 0)
            {
                for (int i = 0; i < playerInvSlots + toolbarSlots; i++)
                {
                    // Player items marked cantDrop keep their slot; for example, a cantDrop item
                    // in slot 3 survives while slots 0 to 2 and 4 onward are cleared, and the
                    // weapon list is rebuilt after each cleared slot.
                    if (!InvItemList[i].cantDrop)
                    {
                        InvItemList[i] = new InvItem();
                        UpdateWeaponList();
                    }
                }
            }
            else
            {
                // NPCs, containers and the shop lose every item regardless of cantDrop, and their
                // weapon list is not refreshed.
                for (int i = 0; i < npcInvSlots; i++)
                {
                    InvItemList[i] = new InvItem();
                }
            }

        }

        else if (CompareTag("ObjectReal"))
        {
            for (int i = 0; i < chestInvSlots; i++)
            {
                InvItemList[i] = new InvItem();
            }
        }
        else if (CompareTag("SpecialInvDatabase"))
        {
            for (int i = 0; i < npcInvSlots; i++)
            {
                InvItemList[i] = new InvItem();
            }
        }
    }

    // Used during level generation to make sure NPCs have the keys and combinations they need, carry some money, and have random items.
    public void FillAgent()
    {

        // Counts key, combination, weapon and random items; extra items and money are only given
        // while it is below 3. With a key: key 1, weapon 2, second item 3, then no third item and
        // no money. Without one: weapon 1, second 2, third 3, and again no money.
        int questItemCount = 0;

        // Only owned agents that are not prisoners hand out keys and safe combinations.
        if (agent.ownerID > 0 && agent.prisoner == 0)
        {
            bool gotKey = false;
            bool gotSafeCombo = false;

            // Every object in gc.objectRealDic is checked; in levelShape 0 it must share the
            // agent's owner and starting chunk, in levelShape 2 only the starting sector, with no
            // owner check.
            foreach (KeyValuePair<int, ObjectReal> colItem in gc.objectRealDic)
            {
                ObjectReal myObjReal = colItem.Value;

                if ((gc.levelShape == 0 && myObjReal.owner == agent.ownerID && myObjReal.startingChunk == agent.startingChunk) ||
                    (gc.levelShape == 2 && myObjReal.startingSector == agent.startingSector))
                {
                    // In levelShape 0 only prison doors (prisonObject > 0) are handled, and doors
                    // with a detonator get no key.
                    if (gc.levelShape == 0 && myObjReal.objectName == "Door" && myObjReal.prisonObject > 0)
                    {
                        Door ourDoor = (Door)myObjReal;

                        if (!ourDoor.hasDetonator)
                        {
                            // Once this agent holds a key, each further matching door records the
                            // agent as its key holder without adding another Key item.
                            if (gotKey)
                            {
                                ourDoor.distributedKey = agent;
                            }
                            else if (ourDoor.distributedKey == null && ourDoor.locked)
                            {
                                // Only locked doors with no key holder yet get a key, and any
                                // non-guard agent qualifies by default.
                                bool giveKey = true;

                                // A Guard or Bouncer gives up the key when the scan finds another
                                // agent of the same owner and chunk that is not a guard, bouncer,
                                // prisoner or object agent, leaving the key for that other staff
                                // member.
                                if (agent.agentName == "Guard" || agent.agentName == "Bouncer")
                                {
                                    for(int i = 0; i < gc.agentList.Count; i++)
                                    {
                                        Agent somebody = gc.agentList[i];
                                        if (somebody != agent && somebody.ownerID == agent.ownerID && somebody.startingChunk == agent.startingChunk && 
                                            somebody.agentName != "Guard" && somebody.agentName != "Bouncer" && somebody.prisoner == 0 && !somebody.objectAgent)
                                        {
                                            if (somebody.prisoner == 0 || somebody.prisoner != ourDoor.prisonObject)
                                            {
                                                giveKey = false;
                                            }
                                        }
                                    }
                                }

                                if (giveKey)
                                {
                                    // The key is tied to the door's chunk and sector, and the
                                    // chunk description goes into contents; AddItem(InvItem) and
                                    // the stacking code copy or merge these lists later.
                                    InvItem myKey = AddItem("Key", 1);
                                    myKey.specificChunk = ourDoor.startingChunk;
                                    myKey.specificSector = ourDoor.startingSector;
                                    myKey.chunks.Add(ourDoor.startingChunk);
                                    myKey.sectors.Add(ourDoor.startingSector);
                                    myKey.contents.Add(ourDoor.startingChunkReal.description);
                                    ourDoor.distributedKey = agent;
                                    questItemCount++;
                                    gotKey = true;
                                }
                            }
                        }  
                    }
                    else if (gc.levelShape == 2 && myObjReal.objectName == "Door" && myObjReal.prisonObject == 0)
                    {
                        // levelShape 2 handles non-prison doors, and only agents whose
                        // chunkFunctionType is "Key" start out eligible.
                        Door ourDoor = (Door)myObjReal;

                        if (gotKey)
                        {
                            ourDoor.distributedKey = agent;
                        }
                        else if (ourDoor.distributedKey == null && ourDoor.locked)
                        {
                            bool giveKey = false;

                            if (agent.chunkFunctionType == "Key")
                            {
                                giveKey = true;
                            }

                            // In this branch prisonObject is 0, so a Guard or Bouncer loses the
                            // key whenever another same-owner, same-sector Key-function agent
                            // exists that is not a guard, bouncer or object agent.
                            if (agent.agentName == "Guard" || agent.agentName == "Bouncer")
                            {
                                for (int i = 0; i < gc.agentList.Count; i++)
                                {
                                    Agent somebody = gc.agentList[i];
                                    if (somebody != agent && somebody.ownerID == agent.ownerID && somebody.startingSector == agent.startingSector && somebody.chunkFunctionType == "Key" &&
                                        somebody.agentName != "Guard" && somebody.agentName != "Bouncer" && !somebody.objectAgent)
                                    {
                                        if (somebody.prisoner == 0 || somebody.prisoner != ourDoor.prisonObject)
                                        {
                                            giveKey = false;
                                        }
                                    }
                                }
                            }

                            if (giveKey)
                            {
                                InvItem myKey = AddItem("Key", 1);
                                myKey.specificChunk = ourDoor.startingChunk;
                                myKey.specificSector = ourDoor.startingSector;
                                myKey.chunks.Add(ourDoor.startingChunk);
                                myKey.sectors.Add(ourDoor.startingSector);
                                myKey.contents.Add(ourDoor.startingChunkReal.description);
                                ourDoor.distributedKey = agent;
                                questItemCount++;
                                gotKey = true;
                            }
                        }
                    }
                    else if (myObjReal.objectName == "Safe")
                    {
                        // Safes are handled in both level shapes, and the combination goes to the
                        // first eligible agent, like keys.
                        Safe ourSafe = (Safe)myObjReal;

                        if (gotSafeCombo)
                        {
                            ourSafe.distributedKey = agent;
                        }
                        else if (ourSafe.distributedKey == null)
                        {
                            // A Guard or Bouncer loses the combination to another same-owner,
                            // same-chunk staff member unless that agent is a nonzero prisoner
                            // matching this safe's prisonObject.
                            bool giveCombo = true;

                            if (agent.agentName == "Guard" || agent.agentName == "Bouncer")
                            {
                                for (int i = 0; i < gc.agentList.Count; i++)
                                {
                                    Agent somebody = gc.agentList[i];
                                    if (somebody != agent && somebody.ownerID == agent.ownerID && somebody.startingChunk == agent.startingChunk && 
                                        somebody.agentName != "Guard" && somebody.agentName != "Bouncer" && !somebody.objectAgent)
                                    {
                                        if (somebody.prisoner == 0 || somebody.prisoner != ourSafe.prisonObject)
                                        {
                                            giveCombo = false;
                                        }
                                    }
                                }
                            }

                            if (giveCombo)
                            {
                                InvItem mySafeCombo = AddItem("SafeCombination", 1);
                                mySafeCombo.specificChunk = ourSafe.startingChunk;
                                mySafeCombo.specificSector = ourSafe.startingSector;
                                mySafeCombo.chunks.Add(ourSafe.startingChunk);
                                mySafeCombo.sectors.Add(ourSafe.startingSector);
                                mySafeCombo.contents.Add(ourSafe.startingChunkReal.description);
                                ourSafe.distributedKey = agent;
                                questItemCount++;
                                gotSafeCombo = true;
                            }
                        }
                    }
                }
            }

            if (gotSafeCombo || gotKey)
            {
                // Agents holding a key or combination are marked as not fleeing.
                agent.wontFlee = true;
            }
        }

        // A default of 1 means no extra item; the parsed table result must be 0 to grant one. With
        // lowerItemChance, thirdItem stays at 1, so such an agent never gets a third item.
        int secondItem = 1;
        int thirdItem = 1;

        // Randomly decide if the agent will get a second and/or third random item. With lower item chance, only the second item is rolled, from a lower table.
        if (agent.lowerItemChance)
        {
            secondItem = int.Parse(rnd.RandomSelect("AgentSecondItemChanceLower", "Others"));
        }
        else
        {
            secondItem = int.Parse(rnd.RandomSelect("AgentSecondItemChance", "Others"));
            thirdItem = int.Parse(rnd.RandomSelect("AgentThirdItemChance", "Others"));
        }

        // Every agent that reaches this point rolls a weapon; AddRandWeapon reads agent directly,
        // so FillAgent is for agent inventories only.
        AddRandWeapon();

        // The weapon counts toward the limit of 3 even when AddRandWeapon returned null because
        // the roll or the challenge swap gave no item.
        questItemCount++;

        
        // Ghosts always get a random item
        if (secondItem == 0 && questItemCount < 3 || agent.agentName == "Ghost")
        {
            // The tables used are agentName + "1" and agentName + "2"; the third item is rolled
            // only inside the second item's branch.
            AddRandItem("1");
            questItemCount++;


            if (thirdItem == 0 && questItemCount < 3)
            {
                AddRandItem("2");
                questItemCount++;
            }
        }


        // Money uses the agent's moneyTier and is skipped when the roll gives 0 or three items
        // were already counted.
        int moneyAmt = FindMoneyAmt(false);

        if (moneyAmt != 0 && questItemCount < 3)
        {
            AddItem("Money", moneyAmt);
        }
        

        if (startingHeadPiece != string.Empty)
        {
            // The head piece is handled last; its coroutine path also waits until slots exist, so
            // the order of other items does not affect it.
            AddStartingHeadPiece(startingHeadPiece);
        }
    }


    public void FillChest()
    {
        // Callers without a quest context get the normal fill with random items.
        FillChest(false);
    }
    public void FillChest(bool afterQuestAssigned)
    {
        // The chest's ObjectReal must sit on the same GameObject; its owner, chunk and chest type
        // label every item placed here.
        ObjectReal myChest = GetComponent<ObjectReal>();
        // Both rolls happen up front even when they go unused, as they do in the tutorial or after
        // quest assignment; a parsed 0 grants the item.
        int secondItem = int.Parse(rnd.RandomSelect("ObjectSecondItemChance", "Others"));
        int thirdItem = int.Parse(rnd.RandomSelect("ObjectThirdItemChance", "Others"));
        bool skipMoney = false;

        InvItem randItem1 = null;
        InvItem randItem2 = null;
        InvItem randItem3 = null;

        if (gc.levelType == "Tutorial")
        {
            // Always get a lockpick to start the tutorial
            InvItem newItem = new InvItem();
            // The tutorial chest gets only a Lockpick and no random items or money;
            // AddItem(InvItem) stores a copy of this temporary.
            newItem.invItemName = "Lockpick";
            newItem.invItemCount = 1;
            newItem.SetupDetails(false);
            AddItem(newItem);
        }
        else
        {
            bool bankOrCasino = false;

            // Treasure chests in a chunk described as Bank or Casino skip the random items and
            // fall through to money.
            if (myChest.startingChunkReal != null && myChest.chestType == "Treasure")
            {
                if (myChest.startingChunkReal.description == "Bank" || myChest.startingChunkReal.description == "Casino")
                {
                    bankOrCasino = true;
                }
            }

            // Random items are only given before quest assignment, in a chain: the second needs a
            // non-null first, and the third a non-null second.
            if (!afterQuestAssigned && !bankOrCasino)
            {
                randItem1 = AddRandItem("1"); // This randomly decides the first item
                // Items in an owned container (owner > 0) are marked stealable, which TakeAll
                // later counts for steal points and ownership checks.
                if (myChest.owner > 0 && randItem1 != null)
                {
                    randItem1.stealable = true;
                }
                if (secondItem == 0 && randItem1 != null)
                {
                    randItem2 = AddRandItem("2"); // This randomly decides the second item.
                    if (myChest.owner > 0 && randItem2 != null)
                    {
                        randItem2.stealable = true;
                    }

                    if (thirdItem == 0 && randItem2 != null)
                    {
                        randItem3 = AddRandItem("3");
                        if (myChest.owner > 0 && randItem3 != null)
                        {
                            randItem3.stealable = true;
                        }
                        // Set once the third roll passes, even when that third AddRandItem
                        // returned null; with any item present, money is skipped anyway.
                        skipMoney = true;
                    }
                }
            }

            // Items in treasure containers are marked as treasure
            if (myChest.chestType == "Treasure")
            {

                if (randItem1 != null)
                {
                    randItem1.isTreasure = true;
                }
                if (randItem2 != null)
                {
                    randItem2.isTreasure = true;
                }
                if (randItem3 != null)
                {
                    randItem3.isTreasure = true;
                }
            }

            // Makes sure the items inside know where they came from and who owned the container
            if (randItem1 != null)
            {
                randItem1.startingChunk = myChest.startingChunk;
                randItem1.ownerID = myChest.owner;
            }
            if (randItem2 != null)
            {
                randItem2.startingChunk = myChest.startingChunk;
                randItem2.ownerID = myChest.owner;
            }
            if (randItem3 != null)
            {
                randItem3.startingChunk = myChest.startingChunk;
                randItem3.ownerID = myChest.owner;
            }

            // Money replaces items, so a container that got any random item gets no money;
            // containers filled after quest assignment always reach this check.
            if (randItem1 == null && randItem2 == null && randItem3 == null && !skipMoney)
            {
                // If no items were added, the container holds money instead.

                int moneyAmt = FindMoneyAmt(afterQuestAssigned);

                if (moneyAmt != 0)
                {
                    // The money stack carries the same origin, ownership, stealable and treasure
                    // marks as random items would.
                    InvItem moneyItem = AddItem("Money", moneyAmt);
                    moneyItem.startingChunk = myChest.startingChunk;
                    moneyItem.ownerID = myChest.owner;

                    if (myChest.owner > 0)
                    {
                        moneyItem.stealable = true;
                    }

                    if (myChest.chestType == "Treasure")
                    {
                        moneyItem.isTreasure = true;
                    }
                }
            }
        }
    }

    // This is just the inventory for trading with the shop
    public void FillSpecialInv()
    {
        // The tutorial shop holds a fixed Laptop and Banana; elsewhere five AddRandItem("") calls
        // draw from agentName + "SpecialInv", rerolling names already present, to fill the
        // npcInvSlots slots.
        if (gc.levelType == "Tutorial")
        {
            // Always just a banana and laptop in the tutorial shop
            InvItem newItem = new InvItem();
            newItem.invItemName = "Laptop";
            newItem.invItemCount = 1;
            newItem.SetupDetails(false);
            AddItem(newItem);

            InvItem newItem2 = new InvItem();
            newItem2.invItemName = "Banana";
            newItem2.invItemCount = 1;
            newItem2.SetupDetails(false);
            AddItem(newItem2);
        }
        else
        {
            // Put five random items in the shop
            AddRandItem("");
            AddRandItem("");
            AddRandItem("");
            AddRandItem("");
            AddRandItem("");
        }
    }


    // Adds a random item. It should be passed an item number, like 1, 2, or 3, unless the container is Special (the shop)
    public InvItem AddRandItem(string itemNum)
    {
        // The table name joins the owner's name with itemNum; for example, an agent named "Guard"
        // with "2" reads the table "Guard2". The shop ignores itemNum and uses its parent's
        // agentName + "SpecialInv".
        string curAgentItem = string.Empty;
        string curItem = string.Empty;

        if (CompareTag("Agent"))
        {
            curAgentItem = agent.agentName + itemNum;
        }
        else if (CompareTag("ObjectReal"))
        {
            curAgentItem = objectReal.objectName + itemNum;
        }
        else if (CompareTag("SpecialInvDatabase"))
        {
            curAgentItem = agent.agentName + "SpecialInv";
        }

        int failsafe = 0;
        bool findingItem = false;

        // This do...while statement loops until something is found that isn't in the inventory already
        // Failsafe stops it after 100 tries.

        do
        {
            // If there's no array associated with the item or enemy, treat it as a blank item.
            try
            {
                // A successful draw marks the search as done, and the duplicate check below can
                // undo that. When the table lookup throws, findingItem keeps false, so a missing
                // table runs all 100 passes and ends with "Empty".
                curItem = rnd.RandomSelect(curAgentItem, "Items");
                findingItem = true;
            }
            catch
            {
                curItem = "Empty";
            }

            // Any name already anywhere in InvItemList forces a reroll, so random fills add new
            // names instead of stacking onto existing ones.
            foreach (InvItem colInvItem in InvItemList)
            {
                if (colInvItem.invItemName == curItem)
                {
                    findingItem = false;
                } 
            }

            failsafe++;
        }
        while (findingItem == false && failsafe < 100);

        // After 100 passes the last draw is thrown away and the method adds nothing.
        if (failsafe == 100)
        {
            curItem = "Empty";
        }

        curItem = SwapWeaponTypes(curItem); // This makes sure weapons are being given out correctly when certain challenges are selected.

        // SwapWeaponTypes returns an empty string when both NoGuns and NoMelee forbid the weapon,
        // so that case also returns null.
        if (curItem != "Empty" && curItem != string.Empty)
        {
            InvItem newItem = AddItem(curItem, 1);
            int newItemCount = 1;
            // Melee weapons in an agent's hands get a durability from AgentMeleeDurability; every
            // other item, and melee weapons in containers, get the item's initCount.
            if (newItem.itemType == "WeaponMelee" && CompareTag("Agent"))
            {
                newItemCount = int.Parse(rnd.RandomSelect("AgentMeleeDurability", "Others"));
            }
            else
            {
                newItemCount = newItem.initCount;
            }

            // The count is written onto the object AddItem returned; when the item stacked, that
            // object is the temporary built in AddItem rather than the list entry that received
            // the count.
            newItem.invItemCount = newItemCount;

            return newItem;
        }
        return null;
    }

    // This is like the above, but Weapon specific instead of anything in the inventory.
    public InvItem AddRandWeapon()
    {
        int weaponTier = 1;

        // Owned agents and quest kill targets get the full scenario difficulty as weapon tier;
        // others get Unity's integer Random.Range(1, d), whose top is exclusive, so a difficulty
        // of 3 gives tier 1 or 2, and a difficulty of 1 gives 1.
        if (agent.ownerID > 0 || (agent.killForQuest != null))
        {
            weaponTier = gc.FindScenarioDifficulty(agent);
        }
        else
        {
            weaponTier = Random.Range(1, gc.FindScenarioDifficulty(agent));
        }

        string curItem = "Empty";

        // For example, an agent named "Guard" at tier 2 reads the AgentWeapons table
        // "GuardWeapon2".
        curItem = rnd.RandomSelect(agent.agentName + "Weapon" + weaponTier, "AgentWeapons");

        curItem = SwapWeaponTypes(curItem); // This makes sure weapons are being given out correctly when certain challenges are selected.

        if (curItem != "Empty" && curItem != string.Empty)
        {
            InvItem newItem = AddItem(curItem, 1);
            int newItemCount = 1;
            if (newItem.itemType == "WeaponMelee" && CompareTag("Agent"))
            {
                newItemCount = int.Parse(rnd.RandomSelect("AgentMeleeDurability", "Others"));
            }
            else if(newItem.itemType == "WeaponProjectile" && CompareTag("Agent"))
            {
                // The rolled bullet number is read as tenths of initCountAI and truncated: a roll
                // of 7 with initCountAI 24 gives 0.7 × 24 = 16.8, so 16 rounds.
                float numBullets = int.Parse(rnd.RandomSelect("AgentProjectileBullets", "Others"));
                float fraction = numBullets / 10;
                newItemCount = (int)(newItem.initCountAI * fraction);
            }
            else
            {
                // Weapons of other types, such as thrown ones, and items in non-agent inventories
                // get the item's initCount.
                newItemCount = newItem.initCount;
            }
            newItem.invItemCount = newItemCount;
            return newItem;
        }
        return null;
    }

    // Works out how much money an agent or container gets, from its money tier
    public int FindMoneyAmt(bool afterQuestAssigned)
    {
        string curAgentMoneyTier = string.Empty;

        // The tier comes from the agent's moneyTier or the container's chestMoneyTier.
        if (CompareTag("Agent"))
        {
            curAgentMoneyTier = agent.moneyTier.ToString();
        }
        else if (CompareTag("ObjectReal"))
        {
            curAgentMoneyTier = objectReal.chestMoneyTier.ToString();
        }

        string curItem = string.Empty;

        // This checks to see if there's an existing money array for the Agent/ObjectReal tier. Otherwise, it will treat it as the first money tier.
        try
        {
            // The table "MoneyTier" + tier yields one of the MoneyAmt names handled below; a
            // failed lookup falls back to MoneyAmt0, which gives no money.
            curItem = rnd.RandomSelect("MoneyTier" + curAgentMoneyTier, "Items");
        }
        catch
        {
            curItem = "MoneyAmt0";
        }

        // This only works for agents. If "lower item chance" is on, there's a 50% chance the money drops to tier 0,
        // no matter how high a tier the money is supposed to be.
        if (agent != null)
        {
            // gc.percentChance(50) gives a coin flip here, and on a hit the amount becomes 0
            // whatever the tier.
            if (agent.lowerItemChance && gc.percentChance(50))
            {
                curItem = "MoneyAmt0";
            }
        }

        int moneyAmt = 0;

        // Unity's integer Random.Range excludes its top value, so the amounts are 1–5, 6–15,
        // 16–25, 26–35 and 36–49 for MoneyAmt1 to 5; any other name gives 0.
        switch (curItem)
        {
            case "MoneyAmt0":
                moneyAmt = 0;
                break;
            case "MoneyAmt1":
                moneyAmt = UnityEngine.Random.Range(1, 6);
                break;
            case "MoneyAmt2":
                moneyAmt = UnityEngine.Random.Range(6, 16);
                break;
            case "MoneyAmt3":
                moneyAmt = UnityEngine.Random.Range(16, 26);
                break;
            case "MoneyAmt4":
                moneyAmt = UnityEngine.Random.Range(26, 36);
                break;
            case "MoneyAmt5":
                moneyAmt = UnityEngine.Random.Range(36, 50);
                break;
            default:
                break;
        }

        // The cast truncates: 25 becomes (int)(25 × 0.66666) = (int)16.6665 = 16.
        if (afterQuestAssigned)
        {
            moneyAmt = (int)(moneyAmt * 0.66666f); // When a container is filled after a quest was assigned, its money is reduced to two thirds.
        }

        return moneyAmt;
    }

    public void PickUpItem()
    {
    }

    // Replaces or removes weapons that the active challenges forbid.
    public string SwapWeaponTypes(string originalItem)
    {
        // With both challenges active, a temporary InvItem is set up to learn the item's type;
        // guns and every melee weapon except StealingGlove become an empty string, which
        // AddRandItem, AddRandWeapon and FillAgent treat as no item.
        if (gc.challenges.Contains("NoGuns") && gc.challenges.Contains("NoMelee"))
        {

            InvItem newItem = new InvItem();
            newItem.invItemName = originalItem;
            newItem.SetupDetails(false);

            if (newItem.itemType == "WeaponProjectile" || (newItem.itemType == "WeaponMelee" && newItem.invItemName != "StealingGlove"))
            {
                return string.Empty;
            }
            else
            {
                return originalItem;
            }
        }
        else
        {
            // NoGuns alone maps each listed gun to a melee weapon and returns every other name
            // unchanged.
            if (gc.challenges.Contains("NoGuns"))
            {
                switch (originalItem)
                {
                    case "MachineGun":
                        return "Sword";
                    case "Pistol":
                        return "BaseballBat";
                    case "RocketLauncher":
                        return "Sledgehammer";
                    case "Shotgun":
                        return "Sword";
                    case "TranquilizerGun":
                        return "Knife";
                    default:
                        return originalItem;
                }
            }

            // NoMelee alone maps each listed melee weapon to a gun; unlisted names, StealingGlove
            // among them, pass through unchanged.
            if (gc.challenges.Contains("NoMelee"))
            {
                switch (originalItem)
                {
                    case "Axe":
                        return "Shotgun";
                    case "BaseballBat":
                        return "Pistol";
                    case "Chainsaw":
                        return "MachineGun";
                    case "ChloroformHankie":
                        return "Pistol";
                    case "Crowbar":
                        return "Pistol";
                    case "FlamingSword":
                        return "Shotgun";
                    case "Handcuffs":
                        return "Pistol";
                    case "Knife":
                        return "Pistol";
                    case "PoliceBaton":
                        return "Pistol";
                    case "Shovel":
                        return "Pistol";
                    case "Sledgehammer":
                        return "MachineGun";
                    case "Sword":
                        return "Shotgun";
                    case "Wrench":
                        return "Pistol";
                    default:
                        break;
                }
            }

            return originalItem;
        }
    }

    // Checks whether stolen items belonged to an innocent. Only matters for agents with the TheLaw trait.
    public bool stoleFromInnocent(int ownerID, int startingChunk)
    {
        bool ownerFound = false;
        // Only agents with the TheLaw trait can steal from an innocent; for everyone else this is
        // false.
        if (agent.statusEffects.hasTrait("TheLaw"))
        {
            for (int i = 0; i < gc.agentList.Count; i++)
            {
                // A match needs the same nonzero ownerID and the same nonzero starting chunk, so
                // an owner of 0 or a chunk of 0 never matches.
                if (ownerID == gc.agentList[i].ownerID && ownerID != 0 && startingChunk == gc.agentList[i].startingChunk && startingChunk != 0)
                {
                    ownerFound = true;
                    if (gc.agentList[i].statusEffects.IsInnocent(agent))
                    {
                        return true;
                    }
                }
            }
            // Owners were found but none was innocent, so the result is false; with no owner found
            // at all, as with an unowned container, the result is true.
            if (ownerFound)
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

    // Adds starting items to players
    public void AddItemPlayerStart(string itemName, int itemCount)
    {
        // && binds tighter than ||, so this reads as (a player in a Normal level) or an agent
        // named DummyAgent.
        if (agent.isPlayer >= 1 && gc.levelType == "Normal" || agent.name == "DummyAgent")
        {
            // Backup agents and agents that are possessing someone get no starting items.
            if (agent.name != "BackupAgent1" && agent.name != "BackupAgent2" && !agent.possessing)
            {
                itemName = SwapWeaponTypes(itemName);

                InvItem newItem = AddItem(itemName, itemCount);

                // A count of 0 means the item's default initCount.
                if (itemCount == 0)
                {
                    newItem.invItemCount = newItem.initCount;
                }

                // Items that belong on the toolbar are found among the main slots and moved; when
                // the item stacked, the returned object is not in the list and nothing moves.
                if (newItem.goesInToolbar && agent.isPlayer > 0)
                {
                    for (int i = 0; i < playerInvSlots; i++)
                    {
                        if (InvItemList[i] == newItem)
                        {
                            MoveItemToToolbar(i);
                            break;
                        }
                    }
                }
            }
        }
    }
    // This just makes it so the agent has to have an InvItemList before it can equip the headwear. It only works for agents, not ObjectReal containers
    public void AddStartingHeadPiece(string itemName)
    {
        // DummyAgent gets its head piece at once, without waiting for the slots.
        if (GetComponent<Agent>().name == "DummyAgent")
        {
            AddStartingHeadPiece2(itemName);
        }

        // Agents that are possessing someone skip the head piece.
        if (!addingStartingHeadPiece && !agent.possessing)
        {
            addingStartingHeadPiece = true;
            StartCoroutine(AddStartingHeadPieceWait(itemName));
        }
    }
    IEnumerator AddStartingHeadPieceWait(string itemName)
    {
        // Waits, one frame at a time, until CreateInventory has created the slots, so FillAgent
        // can call this before Start has run.
        while (InvItemList.Count == 0)
        {
            yield return null;
        }


        AddStartingHeadPiece2(itemName);
    }
    public void AddStartingHeadPiece2(string itemName)
    {
        InvItem newInvItem = new InvItem();
        newInvItem.invItemName = itemName;
        newInvItem.SetupDetails(false);

        // chanceToWear is a percentage passed to gc.percentChance, so a value of 30 wears the
        // piece in roughly three of ten rolls.
        if (gc.percentChance(newInvItem.chanceToWear))
        {
            // Permanent head pieces become defaultArmorHead and do not take an inventory slot.
            if (newInvItem.permanentHeadPiece)
            {
                defaultArmorHead = newInvItem;
            }
            else if (!gc.loadComplete)
            {
                // Other head pieces enter the inventory only while the level is still loading,
                // with their count set to initCount.
                newInvItem = AddItem(itemName, 1);
                newInvItem.invItemCount = newInvItem.initCount;
            }


            // Equipping also happens only during loading; after loadComplete this method only sets
            // defaultArmorHead.
            if (!gc.loadComplete)
            {
                EquipArmorHead(newInvItem);
            }
        }
    }

    // The below is for moving items to and from the toolbar slots, including the sorted list if autosort is on.
    public bool MoveItemToToolbar(int slotNum)
    {
        // Scans the toolbar range for the first blank slot and puts the same InvItem object there.
        for (int i = playerInvSlots; i < playerInvSlots + toolbarSlots; i++)
        {
            if (InvItemList[i].invItemName == null || InvItemList[i].invItemName == string.Empty)
            {
                InvItemList[i] = InvItemList[slotNum];
                InvItemList[i].agent = agent;
                InvItemList[i].database = this;

                // With auto sort, the first blank sorted toolbar slot gets the item too, with
                // autoSortToolbarSlot counted from 20; for example, sorted slot 22 stores toolbar
                // index 2.
                if (InvSlot.autoSort && invInterface != null)
                {
                    int j = 0;

                    // Only search for a new slot in the toolbar
                    j = playerInvSlots;

                    for (; j < playerInvSlots + toolbarSlots; j++)
                    {
                        if (sortedItemList[j].invItemName == null || sortedItemList[j].invItemName == string.Empty)
                        {
                            sortedItemList[j] = InvItemList[slotNum];
                            sortedItemList[j].agent = agent;
                            sortedItemList[j].database = this;
                            sortedItemList[j].autoSortToolbarSlot = j - 20;
                            break;
                        }
                    }
                }

                // DestroyItem is called with toolbarMove false, so blanking the source slot does
                // not start another toolbar refill. The method returns false when the toolbar is
                // full or toolbarSlots is 0.
                StartCoroutine(EquipItemAnim(InvItemList[i]));
                DestroyItem(slotNum, false);
                MoneyCheck();
                return true;
            }
        }
        return false;
    }

    // Moves a specific slot to a toolbar slot
    public void MoveItemToToolbarSlot(int slotNum, int toolbarSlotNum)
    {
        // oldSlotItem is only recorded when both the dragged slot and the target toolbar slot hold
        // items, so dropping onto a blank toolbar slot is a move, not a swap.
        InvItem oldSlotItem = null;

        // The auto-sort path changes sortedItemList only, and InvItemList stays as it was.
        if (InvSlot.autoSort && invInterface != null)
        {
            // Quest items, combinable, non-usable and passive items can't go on the toolbar.
            if (!sortedItemList[slotNum].questItem && sortedItemList[slotNum].itemType != "Combine" && !sortedItemList[slotNum].Categories.Contains("NonUsableTool") && !sortedItemList[slotNum].Categories.Contains("Passive"))
            {
                if (sortedItemList[slotNum].invItemName != string.Empty && sortedItemList[slotNum].invItemName != null && !justPlayedPickup && !dontPlayPickupSound)
                {
                    gc.audioHandler.Play(agent, "SelectItem");
                    StartCoroutine(JustPlayedPickupTimer());
                }
                if (sortedItemList[toolbarSlotNum].invItemName != null && sortedItemList[toolbarSlotNum].invItemName != string.Empty && sortedItemList[slotNum].invItemName != null && sortedItemList[slotNum].invItemName != string.Empty)
                {
                    oldSlotItem = sortedItemList[toolbarSlotNum];
                }
                // The item that was displaced gets -1 as its toolbar index, and the moved item
                // gets the target slot minus 20; slot 21 becomes toolbar index 1.
                sortedItemList[toolbarSlotNum] = sortedItemList[slotNum];

                if (oldSlotItem != null)
                {
                    oldSlotItem.autoSortToolbarSlot = -1;
                }
                sortedItemList[toolbarSlotNum].autoSortToolbarSlot = toolbarSlotNum - 20;
            }
        }
        else
        {
            // Quest items, combinable, non-usable and passive items can't go on the toolbar.
            if (!InvItemList[slotNum].questItem && InvItemList[slotNum].itemType != "Combine" && !InvItemList[slotNum].Categories.Contains("NonUsableTool") && !InvItemList[slotNum].Categories.Contains("Passive"))
            {
                if (InvItemList[slotNum].invItemName != string.Empty && InvItemList[slotNum].invItemName != null && !justPlayedPickup)
                {
                    gc.audioHandler.Play(agent, "SelectItem");
                    StartCoroutine(JustPlayedPickupTimer());
                }
                // Without auto sort, the same swap detection runs on InvItemList, and the source
                // slot is blanked afterwards with toolbarMove false.
                if (InvItemList[toolbarSlotNum].invItemName != null && InvItemList[toolbarSlotNum].invItemName != string.Empty && InvItemList[slotNum].invItemName != null && InvItemList[slotNum].invItemName != string.Empty)
                {
                    oldSlotItem = InvItemList[toolbarSlotNum];
                }
                InvItemList[toolbarSlotNum] = InvItemList[slotNum];
                if (InvSlot.autoSort && invInterface != null)
                {
                    if (oldSlotItem != null)
                    {
                        oldSlotItem.autoSortToolbarSlot = -1;
                    }
                    InvItemList[toolbarSlotNum].autoSortToolbarSlot = toolbarSlotNum - 20;
                }
                DestroyItem(slotNum, false);
            }
        }

        // Swaps are finished only without auto sort: an item displaced while dragging from the
        // toolbar takes the dragged item's old slot, otherwise it takes the first blank main slot,
        // and if no main slot is blank it is not placed back.
        if (oldSlotItem != null && !InvSlot.autoSort)
        {
            // Put the old item you replaced somewhere else if it isn't an empty space
            if (slotNum >= playerInvSlots)
            {
                // If it came from the toolbar, put it into the slot the dragged item left.
                InvItemList[slotNum] = oldSlotItem;
                InvItemList[slotNum].agent = agent;
                InvItemList[slotNum].database = this;
                MoneyCheck();
            }
            else
            {
                for (int i = 0; i < playerInvSlots; i++)
                {
                    if (InvItemList[i].invItemName == null || InvItemList[i].invItemName == string.Empty)
                    {
                        InvItemList[i] = oldSlotItem;
                        InvItemList[i].agent = agent;
                        InvItemList[i].database = this;
                        MoneyCheck();
                        break;
                    }
                }
            }
        }
    }
    public bool MoveItemFromToolbar(int slotNum)
    {
        bool success = false;

        // The search starts at slot 0, so the first blank slot may be in the main inventory or in
        // the toolbar.
        if (InvSlot.autoSort && invInterface != null)
        {
            for (int i = 0; i < playerInvSlots + toolbarSlots; i++)
            {
                if (sortedItemList[i].invItemName == null || sortedItemList[i].invItemName == string.Empty)
                {
                    sortedItemList[i] = sortedItemList[slotNum];
                    sortedItemList[i].agent = agent;
                    sortedItemList[i].database = this;

                    success = true;

                    // A sorted slot at index 20 or above keeps a toolbar index of i - 20; lower
                    // slots get -1. The auto-sort path does not clear the source entry.
                    if (i >= 20)
                    {
                        sortedItemList[i].autoSortToolbarSlot = i - 20;
                    }
                    else
                    {
                        sortedItemList[i].autoSortToolbarSlot = -1;
                    }
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < playerInvSlots + toolbarSlots; i++)
            {
                if (InvItemList[i].invItemName == null || InvItemList[i].invItemName == string.Empty)
                {
                    // Without auto sort, the item moves to the first blank slot and its source
                    // slot is blanked.
                    InvItemList[i] = InvItemList[slotNum];
                    InvItemList[i].agent = agent;
                    InvItemList[i].database = this;
                    InvItemList[i].autoSortToolbarSlot = -1;
                    DestroyItem(slotNum, false);
                    MoneyCheck();

                    success = true;
                    break;
                }
            }
        }

        return success;
    }

    // This copies any agent's items to your inventory. Items that don't fit are dropped by the other agent.
    public void CopyAllFromOtherAgent(Agent otherAgent)
    {
        // ToList takes a snapshot because DropItem replaces entries in the other agent's list, and
        // setting a List<T> element while a foreach runs over it throws.
        foreach (var item in otherAgent.inventory.InvItemList.ToList())
        {
            if (item != null && item.invItemName != string.Empty && item.invItemName != null)
            {
                if (!agent.inventory.hasEmptySlotForItem(item))
                {
                    otherAgent.inventory.DropItem(item);
                }
                else
                {
                    // AddItem and AddItemAtEmptySlot each reset one of the sound flags, so both
                    // are set again for every item. AddItem(InvItem) builds a new item, so the
                    // other agent keeps its own entry unless it was dropped.
                    DontPlayPickupSounds(true);
                    AddItem(item);
                    DontPlayPickupSounds(false);
                }
            }
        }
    }
        
    // Moves every item from the open container into the inventory, giving steal or treasure points and running the ownership check.
    // Returns false if the inventory ran out of room.
    public bool TakeAll()
    {
        bool hasOwnedItem = false;
        bool isTaggingInventory = false;
        int stolenItemCount = 0;

        // Walks every Chest-type slot of this agent's inventory interface, which shows the open
        // container.
        foreach (InvSlot slot in agent.mainGUI.invInterface.Slots)
        {
            if (slot.slotType == "Chest" && slot.item != null)
            {
                bool success = slot.MoveFromChestToInventory();

                // If there's no room, you can't take everything
                if (!success)
                {
                    // Stops at the first item that does not fit and makes the method return false,
                    // but items moved earlier keep their flags, and points are still handed out.
                    isTaggingInventory = true;
                    break;
                }
                else
                {
                    // Items this agent is allowed to take lose their stealable and treasure marks
                    // and count as neither theft nor treasure.
                    if (!slot.item.CanSteal(agent))
                    {
                        slot.item.stealable = false;
                        slot.item.isTreasure = false;
                    }
                    else if (slot.item.canHaveStartingOwner)
                    {
                        // Ownable items lose their treasure mark once taken; stealable ones raise
                        // the player's stolen-items stat, and only non-quest ones count toward
                        // points.
                        hasOwnedItem = true;

                        if (slot.item.isTreasure)
                        {
                            slot.item.isTreasure = false;
                        }
                        if (slot.item.stealable)
                        {
                            slot.item.stealable = false;

                            gc.stats.stoleItems[agent.isPlayer]++;
                            if (!slot.item.questItem)
                            {
                                stolenItemCount++;
                            }
                        }
                    }
                }
            }
        }

        // Points depend on the container being interacted with: Steal-type containers give
        // StealPointsNegative when stoleFromInnocent is true and StealPoints otherwise, one point
        // per item for 1 to 3 stolen items, and none for 0 or more than 3.
        if (agent.interactionHelper.interactionObjectReal != null)
        {
            if (agent.interactionHelper.interactionObjectReal.chestType == "Steal")
            {
                if (stoleFromInnocent(agent.interactionHelper.interactionObjectReal.owner, agent.interactionHelper.interactionObjectReal.startingChunk))
                {
                    if (stolenItemCount == 1)
                    {
                        agent.skillPoints.AddPoints("StealPointsNegative", 1);
                    }
                    else if (stolenItemCount == 2)
                    {
                        agent.skillPoints.AddPoints("StealPointsNegative", 2);
                    }
                    else if (stolenItemCount == 3)
                    {
                        agent.skillPoints.AddPoints("StealPointsNegative", 3);
                    }
                }
                else
                {
                    if (stolenItemCount == 1)
                    {
                        agent.skillPoints.AddPoints("StealPoints", 1);
                    }
                    else if (stolenItemCount == 2)
                    {
                        agent.skillPoints.AddPoints("StealPoints", 2);
                    }
                    else if (stolenItemCount == 3)
                    {
                        agent.skillPoints.AddPoints("StealPoints", 3);
                    }
                }
            }
            else if (agent.interactionHelper.interactionObjectReal.chestType == "Treasure" && stolenItemCount > 0)
            {
                // A Treasure container gives a single FindTreasure point whether one or several
                // items were stolen.
                agent.skillPoints.AddPoints("FindTreasure", 1);
            }
        }



        // The owner check runs only when something owned and stealable was taken and the container
        // does not allow stealing.
        if (hasOwnedItem && stolenItemCount > 0 && !invInterface.chestDatabase.gameObject.GetComponent<ObjectReal>().allowedToSteal)
        {
            gc.OwnCheck(agent, invInterface.chestDatabase.gameObject, "Normal", 0);
        }

        if (isTaggingInventory)
        {
            return false;
        }
        else
        {
            return true;
        }

    }

    // Adds a copy of an InvItem to your inventory, keeping its details
    public InvItem AddItem(InvItem item)
    {
        // Copies go in with slot -1 and notNew true, and the copied details are applied to the
        // returned object afterwards.
        InvItem newItem = AddItem(item.invItemName, item.invItemCount, item.contents, -1, true, false);

        newItem.tiedToItemCode = item.tiedToItemCode;
        newItem.identifiedContents = item.identifiedContents;
        newItem.specificChunk = item.specificChunk;
        newItem.specificSector = item.specificSector;

        for (int i = 0; i < item.chunks.Count; i++)
        {
            newItem.chunks.Add(item.chunks[i]);
        }
        for (int i = 0; i < item.sectors.Count; i++)
        {
            newItem.sectors.Add(item.sectors[i]);
        }

        // Key-like items merge the source's contents into the copy without duplicates, so a key
        // keeps every chunk description it opens.
        if (item.invItemName == "Key" || item.invItemName == "KeyCard" || item.invItemName == "SafeCombination")
        {
            foreach (string currentContent in item.contents)
            {
                if (!newItem.contents.Contains(currentContent))
                {
                    newItem.contents.Add(currentContent);
                }
            }
        }

        // The copy keeps the source's toolbar index, so a sorted toolbar entry stays on the
        // toolbar.
        newItem.autoSortToolbarSlot = item.autoSortToolbarSlot;

        return newItem;
    }


    // Adds a copy of an InvItem to a specific slot. Handy for dragging.
    public InvItem AddItem(InvItem item, int slotNum, bool puttingBack)
    {
        // Unlike the other copy overload, this one targets slotNum, passes puttingBack through,
        // and keeps the equipped flag, so an equipped item dragged between slots stays marked as
        // equipped.
        InvItem newItem = AddItem(item.invItemName, item.invItemCount, item.contents, slotNum, true, puttingBack);

        newItem.equipped = item.equipped;
        newItem.tiedToItemCode = item.tiedToItemCode;
        newItem.identifiedContents = item.identifiedContents;
        newItem.specificChunk = item.specificChunk;
        newItem.specificSector = item.specificSector;

        for (int i = 0; i < item.chunks.Count; i++)
        {
            newItem.chunks.Add(item.chunks[i]);
        }
        for (int i = 0; i < item.sectors.Count; i++)
        {
            newItem.sectors.Add(item.sectors[i]);
        }

        if (item.invItemName == "Key" || item.invItemName == "KeyCard" || item.invItemName == "SafeCombination")
        {
            foreach (string currentContent in item.contents)
            {
                if (!newItem.contents.Contains(currentContent))
                {
                    newItem.contents.Add(currentContent);
                }
            }
        }

        newItem.autoSortToolbarSlot = item.autoSortToolbarSlot;

        return newItem;
    }

    // Adds a new item by name, assuming there's room
    public InvItem AddItem(string itemName, int itemCount)
    {
        // A plain add by name: no contents, the first free slot, treated as a new item, and not a
        // putting-back move.
        return AddItem(itemName, itemCount, null, -1, false, false);
    }

    /// <summary>
    /// Sets both one-shot sound flags; AddItem clears dontPlayPickupSound and AddItemAtEmptySlot
    /// clears dontPlayPickupSound2.
    /// </summary>
    public void DontPlayPickupSounds(bool yesNo)
    {
        dontPlayPickupSound = yesNo;
        dontPlayPickupSound2 = yesNo;
    }
    // This is the master AddItem. It creates the item, stacks it onto an existing one if possible, and otherwise puts it in a slot.
    public InvItem AddItem(string itemName, int itemCount, List<string> contents, int slotNumber, bool notNew, bool puttingBack)
    {
        InvItem newItem = new InvItem();

        newItem.invItemName = itemName;
        newItem.invItemCount = itemCount;

        if (contents != null)
        {
            newItem.contents = contents;
        }

        // The new item points to its owner by tag; the shop tag sets neither reference here.
        if (CompareTag("Agent"))
        {
            newItem.agent = agent;
        }
        else if (CompareTag("ObjectReal"))
        {
            newItem.objectReal = objectReal;
        }

        // The shop also takes this branch, because Start sets its agent from the parent.
        if (agent != null)
        {
            newItem.invInterface = agent.mainGUI.invInterface;
        }
        else if (objectReal != null)
        {
            newItem.invInterface = objectReal.mainGUI.invInterface;
        }

        // ItemSetup fills in type, stackable flags and limits, and the stacking below reads them,
        // so it must come first.
        newItem.ItemSetup(notNew);

        bool added = false;

        if (newItem.stackable || newItem.stackableContents)
        {
            // If an equal item already exists, add to its count instead of using a new slot.
            for (int i = 0; i < InvItemList.Count; i++)
            {
                // Stacking targets the first entry with the same name; an entry whose
                // stackable-contents check fails is skipped and the scan goes on.
                if (InvItemList[i].invItemName == itemName)
                {
                    bool generateNewItem = false;

                    // Records a count that is already above maxAmmo before merging, so the merge
                    // below cannot change an over-full weapon.
                    int oldAmmo = 0;
					if (InvItemList[i].invItemCount > InvItemList[i].maxAmmo)
					{
						oldAmmo = InvItemList[i].invItemCount;
					}


                    // A stackable item adds its count and its chunk and sector lists to the entry;
                    // key-like items also merge contents without duplicates.
                    if (newItem.stackable)
                    {
                        InvItemList[i].invItemCount += newItem.invItemCount;
                        for (int j = 0; j < newItem.chunks.Count; j++)
                        {
                            InvItemList[i].chunks.Add(newItem.chunks[j]);
                        }
                        for (int j = 0; j < newItem.sectors.Count; j++)
                        {
                            InvItemList[i].sectors.Add(newItem.sectors[j]);
                        }
                        if (newItem.invItemName == "Key" || newItem.invItemName == "KeyCard" || newItem.invItemName == "SafeCombination")
                        {
                            foreach (string currentContent in newItem.contents)
                            {
                                if (!InvItemList[i].contents.Contains(currentContent))
                                {
                                    InvItemList[i].contents.Add(currentContent);
                                }
                            }
                        }

                        generateNewItem = true;
                    }
                    else if (newItem.stackableContents && newItem.contents[0] == InvItemList[i].contents[0])
                    {
                        // Items stackable by contents merge only when their first contents entry
                        // matches, so both lists need at least one entry.
                        InvItemList[i].invItemCount += newItem.invItemCount;
                        for (int j = 0; j < newItem.chunks.Count; j++)
                        {
                            InvItemList[i].chunks.Add(newItem.chunks[j]);
                        }
                        for (int j = 0; j < newItem.sectors.Count; j++)
                        {
                            InvItemList[i].sectors.Add(newItem.sectors[j]);
                        }
                        generateNewItem = true;
                    }

                    // Weapons are capped: with maxAmmo 50, an entry of 30 plus 30 becomes 50,
                    // while an entry already at 60 plus 10 goes back to 60.
                    if (InvItemList[i].itemType == "WeaponProjectile" || InvItemList[i].itemType == "WeaponMelee")
                    {
                        if (oldAmmo > 0)
                        {
                            InvItemList[i].invItemCount = oldAmmo;
                        }
                        else
                        {
                            if (InvItemList[i].invItemCount > InvItemList[i].maxAmmo)
                            {
                                InvItemList[i].invItemCount = InvItemList[i].maxAmmo;
                            }
                            foreach (string currentContent in newItem.contents)
                            {
                                if (!InvItemList[i].contents.Contains(currentContent))
                                {
                                    InvItemList[i].contents.Add(currentContent);
                                }
                            }
                        }
                    }

                    // With a merge, a player with auto sort gets the pickup animation on the stack
                    // unless the use-on menu is open.
                    if (generateNewItem)
                    {
                        added = true;
                        if (agent != null)
                        {
                            if (agent.isPlayer > 0 && InvSlot.autoSort && !agent.worldSpaceGUI.openedUseOn)
                            {
                                StartCoroutine(EquipItemAnim(InvItemList[i]));
                            }
                        }

                        // If we dragged an item and it stacked onto another slot, move the stack to the dragged-to slot.
                        if (slotNumber != i && slotNumber != -1)
                        {
                            // When a drag stacks onto an entry in another slot, the stack moves
                            // into the target slot, overwriting it, and its old slot is blanked
                            // without a toolbar refill.
                            InvItemList[slotNumber] = InvItemList[i];
                            DestroyItem(i, false);
                        }


                        break;
                    }
                }
            }
        }

        // If it didn't stack, add it to the first open slot or the given slot.
        if (!newItem.stackable && !newItem.stackableContents || !added)
        {
            // Reached for non-stackable items, or stackable ones that merged nowhere; -1 means the
            // first blank slot, whose false result when full is not checked here. An explicit slot
            // number is simply overwritten.
            if (slotNumber == -1)
            {
                AddItemAtEmptySlot(newItem, true, puttingBack);
            }
            else
            {
                InvItemList[slotNumber] = newItem;
            }
        }

        // The weapon list and money reference are refreshed whether the item stacked, was placed,
        // or found no room.
        UpdateWeaponList();
        MoneyCheck();

        // Count money picked up by the agent.
        if (itemName == "Money" && agent != null)
        {
            // agent is cleared for the call so AddToMoneyCount treats the money as coming from
            // outside a player's hands, then restored; the once-per-item flag stops it from
            // counting again.
            newItem.agent = null;
            AddToMoneyCount(newItem);
            newItem.agent = agent;
        }

        // Only after loading and not when putting an item back are toolbar moves and auto-equips
        // considered.
        if (gc.loadComplete && !puttingBack)
        {
            StartCoroutine(ChooseAfterPickup(newItem));
        }

        // The pickup sound needs a loaded level, no sound in the last 0.05 seconds, a non-dummy
        // agent and dontPlayPickupSound off; containers play it at the object.
        if (gc.loadComplete && !justPlayedPickup && (agent == null || !agent.isDummy) && !dontPlayPickupSound)
        {
            if (agent != null)
            {
                gc.audioHandler.Play(agent, "SelectItem");
            }
            else if (objectReal != null)
            {
                gc.audioHandler.Play(objectReal, "SelectItem");
            }
            StartCoroutine(JustPlayedPickupTimer());
        }
        dontPlayPickupSound = false;

        // The returned object is the newly built InvItem: when it stacked, the list entry that
        // received the count is another object, and when the inventory was full it sits in no
        // slot.
        return newItem;
    }


    IEnumerator JustPlayedPickupTimer()
    {
        // Opens the 0.05-second window in which further select sounds are skipped.
        justPlayedPickup = true;
        yield return new WaitForSeconds(0.05f);
        justPlayedPickup = false;
    }

    // This function is only to decide if an item CAN be added to an agent/player/chest inventory. It will update money tracking, but it won't actually add the item.
    public bool hasEmptySlotForItem(InvItem item)
    {
        bool stackable = false;
        bool hasRoom = false;

        // Only the stackable flag is checked for a merge target; items stackable by contents
        // always need a blank slot here.
        if (item.stackable)
        {
            for (int i = 0; i < InvItemList.Count; i++)
            {
                if (InvItemList[i].invItemName == item.invItemName)
                {
                    stackable = true;
                    hasRoom = true;
                    break;
                }
            }
        }

        if (!stackable)
        {
            for (int i = 0; i < InvItemList.Count; i++)
            {
                if (InvItemList[i].invItemName == null || InvItemList[i].invItemName == string.Empty)
                {
                    hasRoom = true;
                    break;
                }
            }
        }

        // Money is counted toward the found-money stat as soon as there is room, even though this
        // method adds nothing.
        if (hasRoom)
        {
            if (item.invItemName == "Money")
            {
                AddToMoneyCount(item);
            }
        }

        return hasRoom;
    }
    // Simply true or false if there's an empty slot in the inventory
    public bool hasEmptySlot()
    {
        // A slot counts as empty when its name is null or an empty string, the same test used by
        // the other slot scans.
        for (int i = 0; i < InvItemList.Count; i++)
        {
            if (InvItemList[i].invItemName == null || InvItemList[i].invItemName == string.Empty)
            {
                return true;
            }
        }
        return false;
    }

    // Similar to above, but checks for more than one slot
    public bool hasEmptySlots(int numSlots)
    {
        // Counts every blank slot; asking for 0 slots returns true.
        int emptySlots = 0;
        for (int i = 0; i < InvItemList.Count; i++)
        {
            if (InvItemList[i].invItemName == null || InvItemList[i].invItemName == string.Empty)
            {
                emptySlots++;
            }
        }

        if (emptySlots < numSlots)
        {
            return false;
        }
        return true;
    }

    // This just checks to see if your inventory only holds empty slots
    public bool isEmpty()
    {
        // An inventory with no slots at all also counts as empty.
        for (int i = 0; i < InvItemList.Count; i++)
        {
            if (InvItemList[i].invItemName != null && InvItemList[i].invItemName != string.Empty)
            {
                return false;
            }
        }
        return true;
    }

    public Item DropItem(int slotNum)
    {
        InvItem item = InvItemList[slotNum];
        return DropItem(item);
    }
    public Item DropItem(InvItem item)
    {
        // Unequipping happens before the item leaves, so the fist or no armor takes its place.
        if (item.equipped && item.isWeapon)
        {
            UnequipWeapon();
        }
        if (item.equipped && item.isArmor)
        {
            UnequipArmor();
        }
        if (item.equipped && item.isArmorHead)
        {
            UnequipArmorHead();
        }

        // A random offset of 0 to 0.08 on x and y keeps dropped items from landing at the exact
        // same spot.
        Vector3 spawnPos = new Vector3(tr.position.x + Random.Range(0f, 0.08f), tr.position.y + Random.Range(0f, 0.08f), tr.position.z);

        Item newItem = gc.spawnerMain.SpawnItem(spawnPos, item);

        // On a container, GetComponent<Agent> gives null, so the dropped item has no owner and the
        // player-only step below is skipped.
        newItem.owner = GetComponent<Agent>();
        newItem.SetCantPickUp(false);

        item.autoSortToolbarSlot = -1;
        // The toolbar index is cleared and the slot blanked with toolbarMove false, so dropping a
        // toolbar item leaves that slot empty rather than pulling another item up.
        DestroyItem(item, false);
        MoneyCheck();

        if (newItem.owner != null)
        {
            if (newItem.owner.isPlayer > 0)
            {
                newItem.owner.mainGUI.invInterface.justPressedAttackOnInterface = true;
            }
        }

        gc.audioHandler.Play(agent, "DropItem");

        return newItem;
    }
    public Item DropItemAmount(InvItem item, int amount)
    {
        Vector3 spawnPos = new Vector3(tr.position.x + Random.Range(0f, 0.08f), tr.position.y + Random.Range(0f, 0.08f), tr.position.z);

        // The world item is spawned from the whole stack, then its invItem is swapped for a
        // single-count copy, so the ground item holds 1.
        Item newItem = gc.spawnerMain.SpawnItem(spawnPos, item);

        newItem.owner = GetComponent<Agent>();
        newItem.SetCantPickUp(false);

        InvItem newInvItem = new InvItem();
        newInvItem.invItemName = item.invItemName;
        newInvItem.invItemCount = 1;
        newInvItem.contents = item.contents;
        newInvItem.autoSortToolbarSlot = -1;

        newInvItem.SetupDetails(true);

        newItem.invItem = newInvItem;

        // The inventory loses one, and the entry is removed once its count falls below 1.
        SubtractFromItemCount(item, 1);

        if (newItem.owner != null)
        {
            if (newItem.owner.isPlayer > 0)
            {
                newItem.owner.mainGUI.invInterface.justPressedAttackOnInterface = true;
            }
        }

        gc.audioHandler.Play(agent, "DropItem");

        return newItem;
    }

    public Item DropNewItem(InvItem item)
    {
        // Spawns an item that never entered this inventory, used by AddItemOrDrop when there is no
        // room; no slot, equipment or money state changes and no sound plays.
        Vector3 spawnPos = new Vector3(tr.position.x + Random.Range(0f, 0.08f), tr.position.y + Random.Range(0f, 0.08f), tr.position.z);

        Item newItem = gc.spawnerMain.SpawnItem(spawnPos, item);

        newItem.owner = GetComponent<Agent>();
        newItem.SetCantPickUp(false);

        item.autoSortToolbarSlot = -1;

        if (newItem.owner != null)
        {
            if (newItem.owner.isPlayer > 0)
            {
                newItem.owner.mainGUI.invInterface.justPressedAttackOnInterface = true;
            }
        }

        return newItem;
    }

    // Hands an item to another agent. Agents we employ equip or use it right away.
    public void GiveItem(InvItem myItem, Agent otherAgent)
    {
        InvItem newItemForDisplay = null;

        if (myItem.equipped && myItem.isWeapon)
        {
            UnequipWeapon();
        }
        if (myItem.equipped && myItem.isArmor)
        {
            UnequipArmor();
        }
        if (myItem.equipped && myItem.isArmorHead)
        {
            UnequipArmorHead();
        }
        // A Cocktail handed to someone who is not this agent's employee is drunk by that agent
        // instead: its effect is applied, its first contents entry is marked identified, one is
        // used up and the inventory closes.
        if (myItem.invItemName == "Cocktail" && otherAgent.employer != agent)
        {
            myItem.addStatusEffectFromContents(otherAgent, agent);
            gc.syringesIdentified.Add(myItem.contents[0]);
            gc.audioHandler.Play(otherAgent, "UseDrink");
            SubtractFromItemCount(myItem, 1);
            agent.mainGUI.HideInventory();
        }
        else
        {
            // For stackable items that are not weapons or armor, the receiver gets a copy and the
            // giver's stack drops by one; anything else is copied and then removed from the giver.
            if (myItem.itemType != "WeaponProjectile" && myItem.itemType != "WeaponMelee" && !myItem.isArmor && !myItem.isArmorHead && (myItem.stackable || myItem.stackableContents))
            {
                newItemForDisplay = otherAgent.inventory.AddItem(myItem);
                newItemForDisplay.autoSortToolbarSlot = -1;
                SubtractFromItemCount(myItem, 1);

            }
            else
            {
                newItemForDisplay = otherAgent.inventory.AddItem(myItem);
                DestroyItem(myItem);
            }
        }

        MoneyCheck();

        // Agents employed by this agent react to the gift at once; the Cocktail path never reaches
        // here because it requires a non-employee.
        if (otherAgent.employer == agent)
        {
            bool playSFX = true;

            // A weapon other than the current one makes the receiver pick its best weapon, which
            // need not be the one just given.
            if (myItem.isWeapon && myItem.invItemName != otherAgent.inventory.equippedWeapon.invItemName)
            {
                otherAgent.inventory.ChooseWeapon();
            }
            else if (myItem.isArmor && (otherAgent.inventory.equippedArmor == null || myItem.invItemName != otherAgent.inventory.equippedArmor.invItemName))
            {
                otherAgent.inventory.ChooseArmor();
            }
            else if (myItem.isArmorHead && (otherAgent.inventory.equippedArmorHead == null || myItem.invItemName != otherAgent.inventory.equippedArmorHead.invItemName))
            {
                otherAgent.inventory.ChooseArmorHead();
            }
            else if (myItem.itemType == "Food" | myItem.itemType == "Consumable")
            {
                // Food and consumables are used right away from the receiver's copy.
                newItemForDisplay.UseItem();
            }
            else
            {
                // When a helper for the EquipWeapon or EquipArmor clip has clipTicks of 0, the
                // select sound is skipped.
                for (int i = 0; i < gc.soundHelperList.Count; i++)
                {
                    if (gc.soundHelperList[i].clipName == "EquipWeapon" || gc.soundHelperList[i].clipName == "EquipArmor")
                    {
                        if (gc.soundHelperList[i].clipTicks == 0)
                        {
                            playSFX = false;
                        }
                    }
                }
                if (playSFX && !justPlayedPickup)
                {
                    gc.audioHandler.Play(agent, "SelectItem");
                    StartCoroutine(JustPlayedPickupTimer());
                }
            }
            if (playSFX)
            {
                gc.audioHandler.Play(agent, "SelectItem");
            }
        }
    }


    public void SubtractFromItemCount(int slotNum, int amount)
    {
        // The default refills the toolbar when the emptied slot is a toolbar slot.
        SubtractFromItemCount(slotNum, amount, true);
    }
    public void SubtractFromItemCount(int slotNum, int amount, bool toolbarMove)
    {
        InvItemList[slotNum].invItemCount -= amount;

        // Below 1 the item is removed: a count of 2 minus 3 gives -1 and clears the slot, after
        // unequipping it.
        if (InvItemList[slotNum].invItemCount < 1)
        {
            if (InvItemList[slotNum].equipped && InvItemList[slotNum].isWeapon)
            {
                UnequipWeapon();
            }
            if (InvItemList[slotNum].equipped && InvItemList[slotNum].isArmor)
            {
                UnequipArmor();
            }
            if (InvItemList[slotNum].equipped && InvItemList[slotNum].isArmorHead)
            {
                UnequipArmorHead();
            }
            // In the tutorial, running out of WallBypassers is reported to the tutorial before the
            // slot clears.
            if (gc.levelType == "Tutorial")
            {
                if (InvItemList[slotNum].invItemName == "WallBypasser")
                {
                    gc.tutorial.OutOfWallBypassers();
                }
            }
            DestroyItem(slotNum, toolbarMove);
            MoneyCheck();
        }
    }
    // Remove amount of a specific item
    public void SubtractFromItemCount(InvItem invItem, int amount)
    {
        SubtractFromItemCount(invItem, amount, true);
    }
    public void SubtractFromItemCount(InvItem invItem, int amount, bool toolbarMove)
    {
        // The object itself is decremented; removal finds its slot by reference, so a temporary
        // not in the list only changes its own count.
        invItem.invItemCount -= amount;

        if (invItem.invItemCount < 1)
        {
            if (invItem.equipped && invItem.isWeapon)
            {
                UnequipWeapon();
            }
            if (invItem.equipped && invItem.isArmor)
            {
                UnequipArmor();
            }
            if (invItem.equipped && invItem.isArmorHead)
            {
                UnequipArmorHead();
            }
            if (gc.levelType == "Tutorial")
            {
                if (invItem.invItemName == "WallBypasser")
                {
                    gc.tutorial.OutOfWallBypassers();
                }
            }
            DestroyItem(invItem, toolbarMove);
            MoneyCheck();
        }
    }

    // Picks an item to steal, skipping weapons and armor: quest items first, then safe combinations, keys, or a random other item.
    // This does NOT remove the item from the inventory.
    public InvItem StealItem()
    {
        InvItem finalItem = null;

        List<InvItem> potentialItems = new List<InvItem>();
        string questItem = null;
        bool safeCombo = false;
        bool key = false;

        foreach (InvItem colInvItem in InvItemList)
        {
            // Weapons and any armor are never picked for stealing.
            if (colInvItem.isWeapon)
            {
                continue;
            }
            if (colInvItem.isArmor || colInvItem.isArmorHead)
            {
                continue;
            }
            // When several quest items are present, the last one scanned wins; FindItem then
            // returns the first entry with that name.
            if (colInvItem.questItem)
            {
                questItem = colInvItem.invItemName;
            }
            else if (colInvItem.invItemName == "SafeCombination")
            {
                safeCombo = true;
            }
            else if (colInvItem.invItemName == "Key")
            {
                key = true;
            }
            else if (colInvItem.invItemName != string.Empty && colInvItem.invItemName != null)
            {
                potentialItems.Add(colInvItem);
            }
        }

        // Priority order: a quest item, then a safe combination, then a key, then a random
        // ordinary item; with none of these the result is null.
        if (questItem != null)
        {
            finalItem = FindItem(questItem);
        }
        else if (safeCombo)
        {
            finalItem = FindItem("SafeCombination");
        }
        else if (key)
        {
            finalItem = FindItem("Key");
        }
        else if (potentialItems.Count > 0)
        {
            // Each ordinary item has an equal chance; the pick goes through its name, so a
            // repeated name returns the first entry with it.
            string randItemName = potentialItems[Random.Range(0, potentialItems.Count)].invItemName;
            finalItem = FindItem(randItemName);
        }



        return finalItem;
    }

    // Lowers the durability of the equipped armor of the given type, and breaks it when it reaches zero
    public void DepleteArmor(string armorType, int amount)
    {
        InvItem depleteArmor = null;

        // armorType must be "Normal" or "Head", with that slot equipped; anything else leaves
        // depleteArmor null and the subtraction below throws.
        if (armorType == "Normal")
        {
            depleteArmor = equippedArmor;
        }
        else if (armorType == "Head")
        {
            depleteArmor = equippedArmorHead;
        }

        depleteArmor.invItemCount -= amount;

        // The count is clamped: 5 minus 8 gives -3, stored as 0.
        if (depleteArmor.invItemCount <= 0)
        {
            depleteArmor.invItemCount = 0;
            if (armorType == "Normal")
            {
                // Armor that can be fixed stays in the inventory at 0 and is only unequipped;
                // other armor is removed.
                if (depleteArmor.canFix)
                {
                    UnequipArmor();
                }
                else
                {
                    DestroyItem(depleteArmor);
                }
            }
            else if (armorType == "Head")
            {
                if (depleteArmor.canFix)
                {
                    UnequipArmorHead();
                }
                else
                {
                    DestroyItem(depleteArmor);
                }
            }
            gc.audioHandler.Play(agent, "ArmorBreak");
            gc.spawnerMain.SpawnStatusText(agent, "OutOfArmor", depleteArmor.invItemRealName);

            // The replacement search skips the broken piece because ChooseArmor requires a count
            // above 0.
            if (armorType == "Normal")
            {
                ChooseArmor();
            }
            else if (armorType == "Head")
            {
                ChooseArmorHead();
            }
        }
    }

    // Just like armor, but applies to the melee weapon instead
    public void DepleteMelee(int amount)
    {
        InvItem depleteMelee = null;

        // Reads the equipped weapon, which is the fist when nothing else is held.
        depleteMelee = equippedWeapon;

        // Fist, ChloroformHankie, StealingGlove and Handcuffs never wear down; the attack flag
        // limits wear to once per attack, and a weapon already at 0 is left alone.
        if (depleteMelee.invItemName != "Fist" && depleteMelee.invItemName != "ChloroformHankie" && depleteMelee.invItemName != "StealingGlove" && depleteMelee.invItemName != "Handcuffs" && !agent.melee.depletedDuringThisAttack && depleteMelee.invItemCount != 0)
        {
            depleteMelee.invItemCount -= amount;
            agent.melee.depletedDuringThisAttack = true;

            // For example, 2 minus 3 gives -1, stored as 0, so the weapon breaks.
            if (depleteMelee.invItemCount <= 0)
            {
                depleteMelee.invItemCount = 0;

                gc.audioHandler.Play(agent, "MeleeWeaponBreak");
                gc.spawnerMain.SpawnStatusText(agent, "OutOfAmmo", depleteMelee.invItemRealName);

                // Both branches pick a new weapon. Only items that can't be fixed are destroyed,
                // after the choice; the others are kept at 0.
                if (depleteMelee.canFix)
                {
                    ChooseWeapon();
                }
                else
                {
                    ChooseWeapon();
                    DestroyItem(depleteMelee);
                }

                if (gc.levelType == "Tutorial")
                {
                    gc.tutorial.OutOfMelee();
                }
            }
        }
    }

    // Waits until the attack animation is finished before choosing a new weapon and removing the old one.
    public IEnumerator ChooseWeaponAfterMeleeAttack()
    {
        // The do-while yields at least one frame even when no attack animation is playing.
        do
        {
            yield return null;
        }
        while (agent.melee.attackAnimPlaying);
        

        // The weapon is captured before ChooseWeapon replaces equippedWeapon, so the old one is
        // the one removed.
        InvItem myMelee = equippedWeapon;

        if (myMelee.canFix)
        {
            ChooseWeapon();
        }
        else
        {
            ChooseWeapon();
            DestroyItem(myMelee);
        }
    }

    // Throws an item from the inventory towards the mouse, target or opponent.
    // With gamepadChanges, a single item is split off the stack and thrown.
    public void ThrowItem(InvItem item, bool gamepadChanges)
    {
        // Unequipping first means a thrown weapon or armor piece no longer counts as worn.
        if (item.equipped && item.isWeapon)
        {
            UnequipWeapon();
        }
        if (item.equipped && item.isArmor)
        {
            UnequipArmor();
        }
        if (item.equipped && item.isArmorHead)
        {
            UnequipArmorHead();
        }

        agent.agentHitboxScript.prevDir = "X";

        Item throwItem = null;

        // With gamepad changes, a single-count copy is thrown and one is taken from the
        // interface's thrownItem, not from the item argument.
        if (gamepadChanges)
        {
            InvItem throwInvItem = new InvItem();
            throwInvItem.invItemName = item.invItemName;
            throwInvItem.invItemCount = 1;
            throwInvItem.contents = item.contents;
            throwInvItem.autoSortToolbarSlot = -1;

            throwInvItem.SetupDetails(true);

            SubtractFromItemCount(agent.mainGUI.invInterface.thrownItem, 1);

            throwItem = gc.spawnerMain.SpawnItem(tr.position, throwInvItem);
        }
        else
        {
            // Otherwise the whole InvItem is spawned as the thrown object.
            throwItem = gc.spawnerMain.SpawnItem(tr.position, item);
        }

        MoneyCheck();


        // The thrower is recorded, and the item cannot hit its owner.
        throwItem.owner = GetComponent<Agent>();
        throwItem.thrower = throwItem.owner;
        throwItem.throwerReal = throwItem.owner;
        throwItem.canHitOwner = false;
        throwItem.go.layer = 19; // Throw item layer
        throwItem.rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        // This handles the direction the item will be thrown in
        Movement movement = throwItem.GetComponent<Movement>();



        // Keyboard players aim at the mouse, gamepad players at their target object, and NPCs at
        // their opponent.
        if (agent.isPlayer > 0)
        {
            if (agent.controllerType == "Keyboard")
            {
                movement.RotateToMouse(agent.agentCamera.actualCamera);
            }
            else
            {
                movement.RotateToObjectOffset(agent.target.gameObject);
            }
        }
        else
        {
            movement.RotateToObject(agent.opponent.go);
        }

        // The throw distance is the distance to the mouse or the target image.
        float distanceToTarget = 0;

        // The throw distance is the distance to the mouse for keyboard control and to the target
        // image otherwise.
        if (agent.controllerType == "Keyboard")
        {
            distanceToTarget = movement.GetDistanceMouse(go, agent.agentCamera.actualCamera);
        }
        else
        {
            distanceToTarget = Vector2.Distance(tr.position, agent.targetImage.transform.position);
        }

        // Collisions with the thrower's circle collider and AgentItemCollider box are ignored, so
        // the item does not hit its own thrower as it leaves.
        Physics2D.IgnoreCollision(throwItem.GetComponent<CircleCollider2D>().GetComponent<Collider2D>(), agent.GetComponent<CircleCollider2D>().GetComponent<Collider2D>(), true);
        Physics2D.IgnoreCollision(throwItem.GetComponent<CircleCollider2D>().GetComponent<Collider2D>(), agent.tr.FindChild("AgentItemCollider").GetComponent<BoxCollider2D>().GetComponent<Collider2D>(), true);

        // Actually throw it after all that stuff above
        movement.Throw(distanceToTarget);

        agent.melee.Throw();

        if (agent.isPlayer > 0)
        {
            agent.interactionHelper.justThrewItem = true;
        }

        // Items of type WeaponThrown also switch to weapon behavior once in flight.
        if (item.itemType == "WeaponThrown")
        {
            throwItem.ThrowAsWeapon();
        }
    }

    // Similar to ThrowItem, but made specifically for thrown weapons and tossing hoisted objects.
    public Item ThrowWeapon(bool gamepadChanges, bool specialAbility)
    {
        InvItem weapon = null;

        // The special ability slot is thrown instead of the held weapon when requested.
        if (specialAbility)
        {
            weapon = equippedSpecialAbility;
        }
        else
        {
            weapon = equippedWeapon;
        }

        if (gamepadChanges)
        {
            InvItem throwInvItem = new InvItem();
            throwInvItem.invItemName = weapon.invItemName;
            throwInvItem.invItemCount = 1;
            throwInvItem.contents = weapon.contents;
            throwInvItem.autoSortToolbarSlot = -1;

            throwInvItem.SetupDetails(true);
        }

        // The hoisted object is passed to the spawner, which matters for the TossItem case below.
        Item throwItem = gc.spawnerMain.SpawnItemWeapon(tr.position, weapon, agent.hoistingObject);
        // throwDistance caps how far the throw travels, after the target distance is worked out.
        int throwDistance = weapon.throwDistance;

        throwItem.owner = GetComponent<Agent>();
        throwItem.thrower = throwItem.owner;
        throwItem.throwerReal = throwItem.owner;
        throwItem.canHitOwner = false;
        throwItem.go.layer = 19; // Throw item
        throwItem.rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        bool removeWeapon = false;
        bool tossItem = false;


        // The last one thrown runs out, unless it's a hoisted object being tossed.
        if (weapon.invItemCount <= 1)
        {
            // A normal thrown weapon at its last unit shows a status text and is removed, which
            // also unequips it; ChooseWeapon then picks the next weapon.
            if (weapon.invItemName != "TossItem")
            {
                gc.spawnerMain.SpawnStatusText(agent, "OutOfAmmo", weapon.invItemRealName);
                removeWeapon = true;
                SubtractFromItemCount(weapon, 1);
            }
            else
            {
                // TossItem is never used up: the last real weapon's equipped flag is cleared first
                // because EquipWeapon ignores items already marked equipped, and it is re-equipped
                // without sound.
                tossItem = true;
                lastEquippedWeapon.equipped = false;
                EquipWeapon(lastEquippedWeapon, false);
                // The hoisted object travels with the thrown item, is not mouseable, and the agent
                // stops hoisting it.
                throwItem.itemObject = agent.hoistingObject;
                throwItem.mouseable = false;
                agent.hoistingObject = null;
                agent.agentHitboxScript.heldItem2.SetSprite(gc.spawnerMain.itemSprites, agent.melee.meleeSprite.GetSpriteIdByName(weapon.spriteName));
                agent.agentHitboxScript.heldItem2Renderer.sharedMaterial = gc.spawnerMain.itemsMaterial;

                if (weapon.particleSystem != null)
                {
                    // SetParent keeps world position by default, so the local offset is saved
                    // beforehand and restored after reparenting.
                    Vector3 pos = weapon.particleSystem.transform.localPosition;
                    weapon.particleSystem.transform.SetParent(throwItem.transform); // The particles travel with the thrown object
                    weapon.particleSystem.transform.localPosition = pos;
                    weapon.particleSystem.transform.localEulerAngles = Vector3.zero;
                }
            }
        }
        else
        {
            // With more than one unit, one is used up; a TossItem count is never changed.
            if (weapon.invItemName != "TossItem")
            {
                SubtractFromItemCount(weapon, 1);
            }
        }

        if (removeWeapon)
        {
            ChooseWeapon();
        }

        Movement movement = throwItem.GetComponent<Movement>();



        if (agent.isPlayer > 0)
        {
            if (agent.controllerType == "Keyboard")
            {
                movement.RotateToMouse(agent.agentCamera.actualCamera);
            }
            else
            {
                // A gamepad player attacking toward a target throws along the target's rotation;
                // otherwise the gun's gamepad angle minus 90 is used.
                if (agent.target.AttackTowardTarget())
                {
                    throwItem.transform.rotation = Quaternion.Euler(0, 0, agent.target.transform.eulerAngles.z);
                }
                else
                {
                    throwItem.transform.rotation = Quaternion.Euler(0, 0, agent.gun.FindWeaponAngleGamepad() - 90);
                }
            }
        }
        else
        {
            movement.RotateToObjectOffset(agent.opponent.go);
        }

        float distanceToTarget = 0;

        // Keyboard control uses the mouse distance, whether the agent is a player or not.
        if (agent.controllerType == "Keyboard")
        {
            distanceToTarget = movement.GetDistanceMouse(go, agent.agentCamera.actualCamera);
        }
        else
        {
            if (agent.isPlayer > 0)
            {
                // When attacking toward a target, throw as far as the target
                if (agent.target.AttackTowardTarget())
                {

                    // Attacking toward a target throws exactly to the target image, within the cap
                    // applied below.
                    distanceToTarget = Vector2.Distance(tr.position, agent.targetImage.transform.position);
                }
                else
                {
                    // Full distance while moving
                    if (agent.walking || agent.chargingForward)
                    {
                        distanceToTarget = throwDistance;
                    }
                    // Otherwise half distance
                    else
                    {
                        // throwDistance is an int, so halving truncates: 7 gives 3.
                        distanceToTarget = throwDistance / 2;
                    }
                }
            }
            else if (agent.opponent != null)
            {
                // NPCs aim 2 units past their opponent, and the cap below still applies.
                distanceToTarget = Vector2.Distance(agent.tr.position, agent.opponent.tr.position) + 2;
            }
            else
            {
                distanceToTarget = throwDistance;
            }
        }

        // Clamp to the weapon's range: an opponent 10 away gives 12, cut to a throwDistance of 8.
        if (distanceToTarget > throwDistance)
        {
            distanceToTarget = throwDistance;
        }

        // The toss bonus is added after the clamp, so a tossed object can go 3 units beyond
        // throwDistance.
        if (tossItem)
        {
            distanceToTarget += 3;
        }

        // As in ThrowItem, the thrown item ignores the thrower's own colliders.
        Physics2D.IgnoreCollision(throwItem.GetComponent<CircleCollider2D>().GetComponent<Collider2D>(), agent.GetComponent<CircleCollider2D>().GetComponent<Collider2D>(), true);
        Physics2D.IgnoreCollision(throwItem.GetComponent<CircleCollider2D>().GetComponent<Collider2D>(), agent.tr.FindChild("AgentItemCollider").GetComponent<BoxCollider2D>().GetComponent<Collider2D>(), true);

        movement.Throw(distanceToTarget);

        agent.melee.Throw();

        return throwItem;
    }

    // Removes an item from its slot, unequipping it first. If a toolbar slot was emptied, the next toolbar item from the inventory moves up.
    #region Slot Destroy Items
    public void DestroyItem(int slotNum)
    {
        // The default toolbarMove true refills an emptied toolbar slot.
        DestroyItem(slotNum, true);
    }
    public void DestroyItem(int slotNum, bool toolbarMove)
    {
        // The item's flags decide what to unequip before it disappears.
        InvItem item = InvItemList[slotNum];
        if (item.equipped && item.isWeapon)
        {
            UnequipWeapon();
        }
        if (item.equipped && item.isArmor)
        {
            UnequipArmor();
        }
        if (item.equipped && item.isArmorHead)
        {
            UnequipArmorHead();
        }

        InvItemList[slotNum] = new InvItem();
        UpdateWeaponList();

        // When a toolbar slot was emptied, the first main-inventory item that goes on the toolbar
        // moves up; with 20 main slots and 5 toolbar slots this covers indexes 20 to 24.
        if (toolbarMove && slotNum >= playerInvSlots && slotNum < playerInvSlots + toolbarSlots)
        {
            for (int i = 0; i < playerInvSlots; i++)
            {
                if (InvItemList[i].goesInToolbar)
                {
                    MoveItemToToolbar(i);
                    break;
                }
            }
        }
        MoneyCheck();
    }

    public void DestroyItem(InvItem item)
    {
        DestroyItem(item, true);
    }
    public void DestroyItem(InvItem item, bool toolbarMove)
    {

        // The item's flags decide what to unequip, even when the item is not found in the list.
        if (item.equipped && item.isWeapon)
        {
            UnequipWeapon();
        }
        if (item.equipped && item.isArmor)
        {
            UnequipArmor();
        }
        if (item.equipped && item.isArmorHead)
        {
            UnequipArmorHead();
        }

        // If the item is not found, slotNum stays 0, which lies in the main inventory, so no
        // toolbar refill happens.
        int slotNum = 0;

        for (int i = 0; i < InvItemList.Count; i++)
        {
            if (InvItemList[i] == item)
            {
                InvItemList[i] = new InvItem();
                UpdateWeaponList();
                slotNum = i;
                break;
            }
        }

        // With auto sort, a player's refill candidate is looked up in sortedItemList, but
        // MoveItemToToolbar moves the InvItemList entry at that index.
        List<InvItem> thisList = null;
        if (agent != null)
        {
            if (InvSlot.autoSort && agent.isPlayer > 0)
            {
                thisList = sortedItemList;
            }
            else
            {
                thisList = InvItemList;
            }
        }
        else
        {
            thisList = InvItemList;
        }

        if (toolbarMove && slotNum >= playerInvSlots && slotNum < playerInvSlots + toolbarSlots)
        {
            for (int i = 0; i < playerInvSlots; i++)
            {
                if (thisList[i].goesInToolbar)
                {
                    MoveItemToToolbar(i);
                    break;
                }
            }
        }
        MoneyCheck();
    }
    #endregion


    public void DestroyAllItems()
    {
        // Every slot is blanked and the weapon list rebuilt after each one.
        for (int i = 0; i < InvItemList.Count; i++)
        {
            InvItemList[i] = new InvItem();
            UpdateWeaponList();
        }
    }
    public void ReplaceItem(InvItem item, int slotNum)
    {
        // Overwrites the slot as is and points the item at this inventory.
        InvItemList[slotNum] = item;
        InvItemList[slotNum].agent = agent;
        InvItemList[slotNum].database = this;
    }
    public void ChangeItemCount(InvItem item, int countChange)
    {
        // A count of 0 or less removes the item, with toolbar refill.
        item.invItemCount += countChange;

        if (item.invItemCount <= 0)
        {
            DestroyItem(item);
        }
    }


    #region Equip/Unequip
    public void EquipWeapon(InvItem item)
    {
        EquipWeapon(item, true);
    }
    public void EquipWeapon(InvItem item, bool sfx)
    {
        // Guns are refused to agents with CantUseGuns, and any weapon but the fist to agents with
        // CantUseWeapons.
        if (item.itemType != "WeaponProjectile" || !agent.statusEffects.hasTrait("CantUseGuns"))
        {
            if (item.invItemName == "Fist" || !agent.statusEffects.hasTrait("CantUseWeapons"))
            {
                // An item already marked equipped, or with no count left, is ignored; to re-equip
                // one, its flag has to be cleared first, as ThrowWeapon does.
                if (!item.equipped && item.invItemCount > 0)
                {
                    // Unequipping first clears any other weapon's flag, and equippedWeapon is then
                    // set to the new item.
                    UnequipWeapon(sfx);
                    item.equipped = true;
                    equippedWeapon = item;

                    bool sfx2 = true;
                    // When a helper for the AmmoOut clip has clipTicks of 0, the equip sound is
                    // skipped.
                    for (int i = 0; i < gc.soundHelperList.Count; i++)
                    {
                        if (gc.soundHelperList[i].clipName == "AmmoOut" && gc.soundHelperList[i].clipTicks == 0)
                        {
                            sfx2 = false;
                        }
                    }

                    if (sfx2 && gc.loadComplete && sfx)
                    {
                        gc.audioHandler.Play(agent, "EquipWeapon");
                    }

                    // If something other than the fist is equipped, the fist isn't.
                    if (equippedWeapon != fist)
                    {
                        // The fist's flag is cleared whenever another weapon takes over.
                        fist.equipped = false;
                    }

                    StartCoroutine(EquipItemAnim(item));

                    // TossItem is not remembered, so ThrowWeapon can return to the real weapon
                    // after a toss.
                    if (item.invItemName != "TossItem")
                    {
                        lastEquippedWeapon = item;
                        lastEquippedWeaponType = item.itemType;
                    }
                }
            }
            else
            {
                // Characters who can't use this weapon say so
                if (agent.agentName == "Gorilla")
                {
                    // Only Gorilla and Doctor say why they refuse; other agents refuse silently.
                    agent.SayDialogue("CantUseGuns");
                }
                else if (agent.agentName == "Doctor")
                {
                    agent.SayDialogue("CantUseWeapons");
                }
            }
        }
        else
        {
            // Characters who can't use this weapon say so
            if (agent.agentName == "Gorilla")
            {
                agent.SayDialogue("CantUseGuns");
            }
            else if (agent.agentName == "Doctor")
            {
                agent.SayDialogue("CantUseWeapons");
            }
        }
    }


    public void EquipArmor(InvItem item)
    {
        EquipArmor(item, true);
    }
    public void EquipArmor(InvItem item, bool sfx)
    {
        if (!item.equipped && item.invItemCount > 0)
        {
            // Any worn armor is taken off first, so at most one armor item is marked equipped.
            UnequipArmor(sfx);
            item.equipped = true;
            equippedArmor = item;
            bool sfx2 = true;
            // When a helper for the ArmorBreak clip has clipTicks of 0, the equip sound is
            // skipped.
            for (int i = 0; i < gc.soundHelperList.Count; i++)
            {
                if (gc.soundHelperList[i].clipName == "ArmorBreak" && gc.soundHelperList[i].clipTicks == 0)
                {
                    sfx2 = false;
                }
            }
            if (sfx2 && gc.loadComplete && sfx)
            {
                gc.audioHandler.Play(agent, "EquipArmor");
            }
            // itemFunctions applies the armor's effect to the agent.
            item.itemFunctions.EquipArmor(item, agent);
            agent.agentHitboxScript.prevDir = string.Empty;

            // buffDisplay exists only for player agents, set in Start.
            if (agent.isPlayer > 0)
            {
                buffDisplay.AddArmor("Armor");
            }
            StartCoroutine(EquipItemAnim(item));
        }
    }


    public void EquipArmorHead(InvItem item)
    {
        EquipArmorHead(item, true);
    }
    public void EquipArmorHead(InvItem item, bool sfx)
    {
        // Works like EquipArmor for the head slot and reports "ArmorHead" to the buff display.
        if (!item.equipped && item.invItemCount > 0)
        {
            UnequipArmorHead(sfx);
            item.equipped = true;
            equippedArmorHead = item;
            bool sfx2 = true;
            for (int i = 0; i < gc.soundHelperList.Count; i++)
            {
                if (gc.soundHelperList[i].clipName == "ArmorBreak" && gc.soundHelperList[i].clipTicks == 0)
                {
                    sfx2 = false;
                }
            }
            if (sfx2 && gc.loadComplete && sfx)
            {
                gc.audioHandler.Play(agent, "EquipArmor");
            }
            item.itemFunctions.EquipArmor(item, agent);
            agent.agentHitboxScript.prevDir = string.Empty;

            if (agent.isPlayer > 0)
            {
                buffDisplay.AddArmor("ArmorHead");
            }
            StartCoroutine(EquipItemAnim(item));
        }
    }


    public void UnequipWeapon()
    {
        UnequipWeapon(true);
    }
    public void UnequipWeapon(bool sfx)
    {
        // Does nothing on containers and shops without an agent.
        if (agent != null)
        {
            bool sfx2 = true;
            for (int i = 0; i < gc.soundHelperList.Count; i++)
            {
                if (gc.soundHelperList[i].clipName == "AmmoOut" && gc.soundHelperList[i].clipTicks == 0)
                {
                    sfx2 = false;
                }
            }
            if (sfx2 && gc.loadComplete && sfx)
            {
                gc.audioHandler.Play(agent, "EquipWeapon");
            }
            // Every list item flagged as an equipped weapon is cleared; equippedWeapon only falls
            // back to the fist when such an item is found.
            foreach (InvItem slot in InvItemList)
            {
                if (slot.equipped && slot.isWeapon)
                {
                    slot.equipped = false;
                    equippedWeapon = fist;
                }
            }
            // The item being dragged is checked too, and if it is an equipped weapon it is cleared
            // as well.
            if (agent.isPlayer > 0)
            {
                if (invInterface.draggedItem.activeSelf && invInterface.draggedInvItem.equipped && invInterface.draggedInvItem.isWeapon)
                {
                    invInterface.draggedInvItem.equipped = false;
                    equippedWeapon = fist;
                }
            }
        }
    }


    public void UnequipArmor()
    {
        UnequipArmor(true);
    }
    public void UnequipArmor(bool sfx)
    {
        if (agent != null)
        {
            // Each equipped armor item has its flag cleared, its effect removed through
            // itemFunctions and its buff icon removed for players.
            foreach (InvItem slot in InvItemList)
            {
                if (slot.equipped && slot.isArmor)
                {
                    slot.equipped = false;
                    equippedArmor = null;
                    slot.itemFunctions.UnequipArmor(slot, agent);
                    agent.agentHitboxScript.prevDir = string.Empty;
                    if (agent.isPlayer > 0)
                    {
                        buffDisplay.RemoveArmor("Armor");
                    }
                    bool sfx2 = true;
                    for (int i = 0; i < gc.soundHelperList.Count; i++)
                    {
                        if (gc.soundHelperList[i].clipName == "ArmorBreak" && gc.soundHelperList[i].clipTicks == 0)
                        {
                            sfx2 = false;
                        }
                    }
                    if (sfx2 && gc.loadComplete && sfx)
                    {
                        gc.audioHandler.Play(agent, "EquipArmor");
                    }
                }
            }
            if (agent.isPlayer > 0)
            {

                // The dragged item gets the same treatment when it is equipped armor.
                if (invInterface.draggedItem.activeSelf && invInterface.draggedInvItem.equipped && invInterface.draggedInvItem.isArmor)
                {
                    invInterface.draggedInvItem.equipped = false;
                    equippedArmor = null;
                    bool sfx2 = true;
                    for (int i = 0; i < gc.soundHelperList.Count; i++)
                    {
                        if (gc.soundHelperList[i].clipName == "ArmorBreak" && gc.soundHelperList[i].clipTicks == 0)
                        {
                            sfx2 = false;
                        }
                    }
                    if (sfx2 && gc.loadComplete && sfx)
                    {
                        gc.audioHandler.Play(agent, "EquipArmor");
                    }
                    invInterface.draggedInvItem.itemFunctions.UnequipArmor(invInterface.draggedInvItem, agent);
                    if (agent.isPlayer > 0)
                    {
                        buffDisplay.RemoveArmor("Armor");
                    }
                }
            }
        }
    }


    public void UnequipArmorHead()
    {
        UnequipArmorHead(true);
    }
    public void UnequipArmorHead(bool sfx)
    {
        if (agent != null)
        {
            // Same as UnequipArmor, for head pieces and the "ArmorHead" buff icon.
            foreach (InvItem slot in InvItemList)
            {
                if (slot.equipped && slot.isArmorHead)
                {
                    slot.equipped = false;
                    equippedArmorHead = null;
                    slot.itemFunctions.UnequipArmor(slot, agent);
                    agent.agentHitboxScript.prevDir = string.Empty;

                    if (agent.isPlayer > 0)
                    {
                        buffDisplay.RemoveArmor("ArmorHead");
                    }
                    bool sfx2 = true;
                    for (int i = 0; i < gc.soundHelperList.Count; i++)
                    {
                        if (gc.soundHelperList[i].clipName == "ArmorBreak" && gc.soundHelperList[i].clipTicks == 0)
                        {
                            sfx2 = false;
                        }
                    }
                    if (sfx2 && gc.loadComplete && sfx)
                    {
                        gc.audioHandler.Play(agent, "EquipArmor");
                    }
                }
            }
            if (agent.isPlayer > 0)
            {

                if (invInterface.draggedItem.activeSelf && invInterface.draggedInvItem.equipped && invInterface.draggedInvItem.isArmorHead)
                {
                    invInterface.draggedInvItem.equipped = false;
                    equippedArmorHead = null;
                    bool sfx2 = true;
                    for (int i = 0; i < gc.soundHelperList.Count; i++)
                    {
                        if (gc.soundHelperList[i].clipName == "ArmorBreak" && gc.soundHelperList[i].clipTicks == 0)
                        {
                            sfx2 = false;
                        }
                    }
                    if (sfx2 && gc.loadComplete && sfx)
                    {
                        gc.audioHandler.Play(agent, "EquipArmor");
                    }
                    invInterface.draggedInvItem.itemFunctions.UnequipArmor(invInterface.draggedInvItem, agent);
                    if (agent.isPlayer > 0)
                    {
                        buffDisplay.RemoveArmor("ArmorHead");
                    }
                }
            }
        }
    }
    #endregion

    // The anim that makes the item appear above its inventory slot so players know what happened
    public IEnumerator EquipItemAnim(InvItem item)
    {
        // Before loading completes the coroutine only waits a frame and shows nothing.
        if (gc.loadComplete)
        {
            // Waits a frame before reading the item's slot.
            yield return null;
            // A slotNum of -1 means the item is not shown in a slot, so there is no animation.
            if (item.slotNum != -1)
            {
                InvSlot mySlot = agent.mainGUI.invInterface.Slots[item.slotNum];

                // Player-type slots animate only with the inventory open; other slot types always
                // animate.
                if (mySlot.slotType != "Player" || agent.mainGUI.openedInventory)
                {
                    agent.gc.spawnerMain.SpawnUIAnim("EquipItem", mySlot.tr.position, mySlot.itemImage.sprite, agent.mainGUI);
                }

                // If this is a toolbar slot, also animate the on-screen toolbar slot so the player sees it even with the inventory closed
                if (item.slotNum >= 20)
                {
                    if (agent.controllerType != "Keyboard" && !agent.mainGUI.openedInventory)
                    {
                        // The matching on-screen toolbar slot is the one five entries further in
                        // the interface's Slots list.
                        InvSlot mySlot2 = agent.mainGUI.invInterface.Slots[item.slotNum + 5];
                        agent.gc.spawnerMain.SpawnUIAnim("EquipItem", mySlot2.tr.position, mySlot2.itemImage.sprite, agent.mainGUI);
                    }
                }
            }
        }
        else
        {
            yield return null;
        }
    }
    // Updates the row of weapon icons shown while cycling weapons, centered on the equipped weapon.
    public void UpdateWeaponSelectImages()
    {
        if (gc.loadComplete)
        {
            foreach (WeaponSelectImage ws in weaponSelectImageList)
            {
                // The first icon whose curPos is 0 triggers the rebuild; the break at the end
                // stops after that one.
                if (ws.curPos == 0)
                {
                    int myPlace = 0;

                    // Find the index of the equipped weapon
                    foreach (InvItem wL in weaponList)
                    {
                        // If the equipped weapon is not in the list, myPlace ends at the list's
                        // length and wraps to 0 below.
                        if (wL == equippedWeapon)
                        {
                            break;
                        }
                        myPlace++;
                    }

                    // Positions 4 to 8 get the equipped weapon and the next four, wrapping. With
                    // [Fist, Pistol, Sword] and Pistol equipped they get Pistol, Sword, Fist,
                    // Pistol, Sword.
                    int newImagePos = 4;
                    int flipPos = myPlace;

                    // Sorting the icons by their own ordering is what makes index 4 the middle
                    // position.
                    weaponSelectImageList.Sort();
                    for (int i = 0; i < 5; i++)
                    {
                        if (newImagePos > 8)
                        {
                            newImagePos = 0;
                        }
                        if (myPlace >= weaponList.Count)
                        {
                            myPlace = 0;
                        }
                        weaponSelectImageList[newImagePos].item = weaponList[myPlace];
                        weaponSelectImageList[newImagePos].SwitchImage();

                        newImagePos += 1;
                        myPlace += 1;
                    }


                    // Positions 3 down to 0 get the four previous weapons, wrapping; in the
                    // example above they get Fist, Sword, Pistol, Fist.
                    newImagePos = 3;
                    myPlace = flipPos - 1;

                    for (int i = 8; i > 4; i--)
                    {
                        if (newImagePos < 0)
                        {
                            newImagePos = 8;
                        }
                        if (myPlace < 0)
                        {
                            myPlace = weaponList.Count - 1;
                        }
                        weaponSelectImageList[newImagePos].item = weaponList[myPlace];
                        weaponSelectImageList[newImagePos].SwitchImage();

                        newImagePos -= 1;
                        myPlace -= 1;
                    }

                    break;
                }
            }
        }
    }

    public void cycleWeapon( string type )
    {
        // No cycling while hoisting an object.
        if ( agent.hoistingObject != null ) 
            return; 

        // During an attack animation the cycle is deferred until the animation ends.
        if (agent.melee.attackAnimPlaying)
        {
            StartCoroutine(CycleWeaponAfterAttack(type));
        }
        else
        {
            // On the first cycle, step down and back up once so the weapon select images get set up.
            if (!cycledWeapon)
            {
                // The flag is set before the nested calls so they do not repeat this step.
                cycledWeapon = true;
                cycleWeapon("Down");
                cycleWeapon("Up");
            }

            // Dead agents and ghosts cannot cycle.
            if (!agent.dead && !agent.ghost)
            {
                // Rebuilding the list first means newly gained or used-up weapons count in this
                // cycle.
                UpdateWeaponList();
                gc.audioHandler.Play(agent, "EquipWeapon");

                // The index is found by name; an equipped weapon not in the list leaves the index
                // equal to the list's length.
                int weaponIndex = 0;
                foreach (InvItem wL in weaponList)
                {
                    if (wL.invItemName == equippedWeapon.invItemName)
                    {
                        break;
                    }
                    weaponIndex++;
                }

                if (type == "Up")
                {
                    foreach (var weaponSelectImage in weaponSelectImageList)
                    {
                        weaponSelectImage.SelectUp();
                    }

                    // Up moves to the previous weapon and wraps from the first to the last: with
                    // [Fist, Pistol, Sword], Fist goes to Sword.
                    if (weaponIndex == 0)
                    {
                        EquipWeapon(weaponList[weaponList.Count - 1]);
                    }
                    else
                    {

                        EquipWeapon(weaponList[weaponIndex - 1]);
                    }
                    UpdateWeaponSelectImages();
                }
                if (type == "Down")
                {

                    foreach (var weaponSelectImage in weaponSelectImageList)
                    {
                        weaponSelectImage.SelectDown();
                    }
                    // Down moves to the next weapon and wraps from the last to the first: Sword
                    // goes to Fist.
                    if (weaponIndex == weaponList.Count - 1)
                    {
                        EquipWeapon(weaponList[0]);
                    }
                    else
                    {
                        try
                        {
                            EquipWeapon(weaponList[weaponIndex + 1]);
                        }
                        catch
                        {
                            Debug.LogError("weaponIndex: " + weaponIndex + " weaponList.Count: " + weaponList.Count);
                            Debug.LogError("Current weapon: " + weaponList[weaponIndex]);
                        }
                    }
                    UpdateWeaponSelectImages();
                }

                // The tutorial is told about the cycle.
                if (gc.levelType == "Tutorial")
                {
                    gc.tutorial.CycleWeapon();
                }


            }
        }
    }

    public IEnumerator CycleWeaponAfterAttack(string type)
    {
        // Waits until the attack animation stops, then one more frame before cycling.
        do
        {
            yield return null;
        }
        while (agent.melee.attackAnimPlaying);
        yield return null;
        cycleWeapon(type);
    }



    // After picking up an item, moves it to the toolbar if it belongs there and equips it if nothing of its kind is equipped.
    public IEnumerator ChooseAfterPickup(InvItem newItem)
    {
        // StartCoroutine runs this body up to its only yield at the end, so everything here
        // happens during the call that starts it.
        if (agent != null)
        {
            // Items that belong on the toolbar go there right away.
            if (newItem.goesInToolbar && agent.isPlayer > 0)
            {
                // Toolbar items are moved only when found among the main slots; an item that
                // stacked is not in the list and stays put.
                for (int i = 0; i < playerInvSlots; i++)
                {
                    if (InvItemList[i] == newItem)
                    {
                        MoveItemToToolbar(i);
                        
                        break;
                    }
                }
            }

            bool equippedNewItem = false;

            // Automatically equip a weapon if the agent is only holding fists
            if (newItem.isWeapon && equippedWeapon.invItemName == "Fist")
            {
                // dontAutomaticallySelect only holds back players; NPCs ignore it.
                if (!newItem.dontAutomaticallySelect || agent.isPlayer <= 0)
                {
                    if (gc.loadComplete)
                    {
                        // These trait checks match EquipWeapon's, so a refused weapon is not
                        // counted as equipped.
                        if (newItem.itemType != "WeaponProjectile" || !agent.statusEffects.hasTrait("CantUseGuns"))
                        {
                            if (!agent.statusEffects.hasTrait("CantUseWeapons"))
                            {
                                EquipWeapon(newItem);
                                equippedNewItem = true;
                            }
                        }
                    }
                }
            }

            // Same deal with armor
            if (!equippedNewItem && newItem.isArmor && equippedArmor == null)
            {
                if (gc.loadComplete)
                {
                    // Armor is only auto-equipped when no weapon was just equipped and no armor is
                    // worn.
                    if (!newItem.dontAutomaticallySelect || agent.isPlayer <= 0)
                    {
                        EquipArmor(newItem);
                        equippedNewItem = true;
                    }
                }
            }

            // The head piece is handled the same way when no head piece is worn.
            if (!equippedNewItem && newItem.isArmorHead && equippedArmorHead == null)
            {
                if (gc.loadComplete)
                {
                    if (!newItem.dontAutomaticallySelect || agent.isPlayer <= 0)
                    {
                        EquipArmorHead(newItem);
                    }
                }
            }

        }

        yield return null;
    }
    public void ChooseWeapon()
    {
        ChooseWeapon(false);
    }
    public void ChooseWeapon(bool noGuns)
    {
        // Only players rebuild the weapon list before choosing.
        if (agent.isPlayer > 0)
        {
            UpdateWeaponList();
        }

        // Pick the projectile weapon with the highest hierarchy, else the best melee weapon, else fists.
        InvItem bestWeapon = null;
        InvItem bestMelee = null;
        float highestTier = 0;
        float highestTierMelee = 0;
        bool noMelee = false;

        // CantUseGuns rules out guns; CantUseWeapons rules out guns and melee, leaving the fist.
        if (agent.statusEffects.hasTrait("CantUseGuns"))
        {
            noGuns = true;
        }

        if (agent.statusEffects.hasTrait("CantUseWeapons"))
        {
            noGuns = true;
            noMelee = true;
        }

        foreach (InvItem colRange in InvItemList)
        {
            // Comparisons are strict, so items with hierarchy 0 are never chosen and ties keep the
            // earlier slot.
            if (colRange.itemType == "WeaponProjectile" && colRange.hierarchy > highestTier && !noGuns && colRange.invItemCount > 0)
            {
                if (!colRange.dontAutomaticallySelect || agent.isPlayer <= 0)
                {
                    // Players only auto-pick a gun when their last equipped weapon type was a gun.
                    if (agent.isPlayer <= 0 || colRange.itemType == lastEquippedWeaponType)
                    {
                        bestWeapon = colRange;
                        highestTier = colRange.hierarchy;
                    }
                }
            }

            // Melee picks ignore the last weapon type and only honor dontAutomaticallySelect for
            // players.
            if (colRange.itemType == "WeaponMelee" && colRange.hierarchy > highestTierMelee && !noMelee && colRange.invItemCount > 0)
            {
                if (!colRange.dontAutomaticallySelect || agent.isPlayer <= 0)
                {
                    bestMelee = colRange;
                    highestTierMelee = colRange.hierarchy;
                }
            }
        }

        // NPCs prefer any usable gun over melee; players take the gun only when not holding a
        // melee weapon other than the fist. Otherwise the best melee weapon, or the fist, is
        // equipped.
        if (bestWeapon != null && (agent.isPlayer <= 0 || equippedWeapon.itemType != "WeaponMelee" || equippedWeapon==fist))
        {
            EquipWeapon(bestWeapon);
        }
        else
        {
            if (bestMelee != null)
            {
                EquipWeapon(bestMelee);
            }
            else
            {
                EquipWeapon(fist);
            }
        }
    }


    public void ChooseArmor()
    {
        // Picks the highest-hierarchy armor with a count above 0; with none, the current armor
        // stays as it is.
        InvItem bestArmor = null;
        float highestTier = 0;
        foreach (InvItem colRange in InvItemList)
        {
            if (colRange.isArmor && colRange.hierarchy > highestTier && colRange.invItemCount > 0)
            {
                if (!colRange.dontAutomaticallySelect || agent.isPlayer <= 0)
                {
                    bestArmor = colRange;
                    highestTier = colRange.hierarchy;
                }
            }
        }

        if (bestArmor != null)
        {
            EquipArmor(bestArmor);
        }
    }


    public void ChooseArmorHead()
    {
        // Same rule for head pieces.
        InvItem bestArmorHead = null;
        float highestTier = 0;
        foreach (InvItem colRange in InvItemList)
        {
            if (colRange.isArmorHead && colRange.hierarchy > highestTier && colRange.invItemCount > 0)
            {
                if (!colRange.dontAutomaticallySelect || agent.isPlayer <= 0)
                {
                    bestArmorHead = colRange;
                    highestTier = colRange.hierarchy;
                }
            }
        }

        if (bestArmorHead != null)
        {
            EquipArmorHead(bestArmorHead);
        }
    }

    public void ChooseHealthItem()
    {
        // Agents healed by blood skip health items.
        if (!agent.statusEffects.hasTrait("BloodRestoresHealth"))
        {
            List<InvItem> healthItems = new List<InvItem>();
            InvItem bestItem = null;

            // Candidates are food and anything in the Health category.
            foreach (InvItem item in InvItemList)
            {
                if (item.itemType == "Food" || item.Categories.Contains("Health"))
                {
                    healthItems.Add(item);
                }
            }
            int bestHeal = 0;

            foreach (InvItem item in healthItems)
            {
                int healthChange = item.itemFunctions.DetermineHealthChange(item, agent);

                // Picks the largest heal that does not overheal: at 60 of 100 health, a 30 heal
                // fits (60 ≤ 70) and a 50 heal does not (60 > 50), so the 30 is used. With no
                // fitting item nothing is used.
                if (agent.health <= (agent.healthMax - healthChange) && healthChange > bestHeal)
                {
                    bestItem = item;
                    bestHeal = healthChange;
                }
            }

            if (bestItem != null)
            {
                gc.spawnerMain.SpawnStatusText(agent, "UseItem", bestItem.invItemRealName);
                bestItem.UseItem();

                if (gc.levelType == "Tutorial")
                {
                    gc.tutorial.QuickHealth();
                }
            }
        }
    }

    public void PlayerFullResponse(Agent myAgent)
    {
        // Speaks through the agent passed in, not necessarily this inventory's owner.
        myAgent.SayDialogue("InventoryFull");
    }


    public void MoneyCheck()
    {
        // The scan does not stop at the first match, so the last Money entry in the list wins.
        bool hasMoney = false;

        foreach (InvItem colInvItem in InvItemList)
        {
            if (colInvItem.invItemName == "Money")
            {
                money = colInvItem;
                hasMoney = true;
            }
        }

        // Without money the zero-count placeholder is used, so money is never null after Start.
        if (!hasMoney)
        {
            money = moneyEmpty;
        }
    }
    // Adds money a player gains from the world or from an NPC to the player's found-money stat, once per item.
    public void AddToMoneyCount(InvItem item)
    {
        // Only players count found money, only once per item and only after loading.
        if (agent != null)
        {
            if (!item.addedToMoneyCount && gc.loadComplete)
            {
                bool addToMoney = false;

                // Money counts when the item has no agent, as world pickups do, or when it
                // belonged to a non-player.
                if (agent.isPlayer > 0)
                {
                    if (item.agent == null)
                    {
                        addToMoney = true;
                    }
                    else if (item.agent.isPlayer == 0)
                    {
                        addToMoney = true;
                    }
                }

                if (addToMoney)
                {
                    gc.sessionData.endStats[agent.isPlayer].moneyFound += item.invItemCount;
                    item.addedToMoneyCount = true;
                }
            }
        }
    }

    // Simple function to simply determine if you have something or not.
    public bool HasItem(string itemName)
    {
        // Matches the first entry with exactly this name.
        for (int i = 0; i < InvItemList.Count; i++)
        {
            if (InvItemList[i].invItemName == itemName)
            {
                return true;
            }
        }
        return false;
    }
    // Like above, except it returns the InvItem
    public InvItem FindItem(string itemName)
    {
        // Returns the first entry with this name, or null when there is none.
        for (int i = 0; i < InvItemList.Count; i++)
        {
            if (InvItemList[i].invItemName == itemName)
            {
                return InvItemList[i];
            }
        }
        return null;
    }

    public void UpdateWeaponList()
    {
        bool noGuns = false;

        // Containers and shops have no weapon list to rebuild.
        if (agent != null)
        {
            bool noMelee = false;
            bool onlyFist = false;

            if (agent.statusEffects.hasTrait("CantUseGuns"))
            {
                noGuns = true;
            }
            if (agent.statusEffects.hasTrait("CantUseWeapons"))
            {
                noGuns = true;
                noMelee = true;
                onlyFist = true;
            }

            // Only players rebuild the list; NPC lists keep whatever Start put there.
            if (agent.isPlayer > 0)
            {
                weaponList.Clear();
                weaponList.Add(fist);

                foreach (InvItem colInvItem in InvItemList)
                {
                    // Weapons with a count of 0 are left out, and trait filters follow
                    // ChooseWeapon's rules.
                    if (colInvItem.isWeapon && colInvItem.invItemCount > 0)
                    {
                        if (!noGuns || colInvItem.itemType != "WeaponProjectile")
                        {
                            if (!noMelee || colInvItem.itemType != "WeaponMelee")
                            {
                                if (!onlyFist)
                                {
                                    weaponList.Add(colInvItem);
                                }
                            }
                        }
                    }
                }
                // The order follows InvItem's own comparison, and the icons are refreshed from it.
                weaponList.Sort();

                UpdateWeaponSelectImages();
            }
        }
    }


    // Adds the item if there's room for it, otherwise drops it on the ground.
    public void AddItemOrDrop(string itemName, int itemCount)
    {
        InvItem newItem = new InvItem();
        newItem.invItemName = itemName;
        newItem.invItemCount = itemCount;
        // Contents are cleared before setup, so the item starts with no contents.
        newItem.contents.Clear();
        newItem.SetupDetails(false);

        // hasEmptySlotForItem also counts money toward the found-money stat when there is room.
        if (hasEmptySlotForItem(newItem))
        {
            AddItem(newItem);
        }
        else
        {
            // Without room the item is spawned on the ground and never enters the inventory.
            DropNewItem(newItem);
        }
    }


    public void AddItemOrDrop(InvItem item)
    {
        // When there is room, AddItem stores a copy, so the caller's object is not the one placed.
        if (hasEmptySlotForItem(item))
        {
            AddItem(item);
        }
        else
        {
            DropNewItem(item);
        }
    }

    // Stacks an item onto an existing one if possible, otherwise puts it in the first empty slot.

    #region Add Item
    // This adds an item to the first empty slot, or stacks it, and returns whether it was added
    public bool AddItemAtEmptySlot(InvItem item, bool showAnim, bool puttingBack)
    {
        bool added = false;
        bool success = false;

        // The same merge rules as the master AddItem apply, and a merged stack also takes the
        // incoming item's toolbar index and interface.
        if (item.stackable || item.stackableContents)
        {
            // If an equal item already exists, stack onto it rather than using a new slot.
            for (int i = 0; i < InvItemList.Count; i++)
            {
                if (InvItemList[i].invItemName == item.invItemName)
                {
                    bool generateNewItem = false;

                    int oldAmmo = 0;
                    // Records an over-full count before merging, as in AddItem.
                    if (InvItemList[i].invItemCount > InvItemList[i].maxAmmo)
                    {
                        oldAmmo = InvItemList[i].invItemCount;
                    }

                    // A stackable item adds its count and its location lists; key-like items merge
                    // contents without duplicates.
                    if (item.stackable)
                    {
                        InvItemList[i].invItemCount += item.invItemCount;
                        for (int j = 0; j < item.chunks.Count; j++)
                        {
                            InvItemList[i].chunks.Add(item.chunks[j]);
                        }
                        for (int j = 0; j < item.sectors.Count; j++)
                        {
                            InvItemList[i].sectors.Add(item.sectors[j]);
                        }
                        if (item.invItemName == "Key" || item.invItemName == "KeyCard" || item.invItemName == "SafeCombination")
                        {
                            foreach (string currentContent in item.contents)
                            {
                                if (!InvItemList[i].contents.Contains(currentContent))
                                {
                                    InvItemList[i].contents.Add(currentContent);
                                }
                            }
                        }
                        InvItemList[i].autoSortToolbarSlot = item.autoSortToolbarSlot;
                        if (agent != null)
                        {
                            InvItemList[i].invInterface = agent.mainGUI.invInterface;
                        }

                        generateNewItem = true;
                    }
                    else if (item.stackableContents && item.contents[0] == InvItemList[i].contents[0])
                    {
                        // Items stackable by contents merge only when their first contents entry
                        // matches.
                        InvItemList[i].invItemCount += item.invItemCount;
                        for (int j = 0; j < item.chunks.Count; j++)
                        {
                            InvItemList[i].chunks.Add(item.chunks[j]);
                        }
                        for (int j = 0; j < item.sectors.Count; j++)
                        {
                            InvItemList[i].sectors.Add(item.sectors[j]);
                        }
                        InvItemList[i].autoSortToolbarSlot = item.autoSortToolbarSlot;
                        if (agent != null)
                        {
                            InvItemList[i].invInterface = agent.mainGUI.invInterface;
                        }

                        generateNewItem = true;
                    }


                    // Weapons keep their ammo capped: an over-full count is kept as it was, otherwise the count is capped at the maximum.
                    if (InvItemList[i].itemType == "WeaponProjectile" || InvItemList[i].itemType == "WeaponMelee")
                    {
                        if (oldAmmo > 0)
                        {
                            InvItemList[i].invItemCount = oldAmmo;
                        }
                        else if (InvItemList[i].invItemCount > InvItemList[i].maxAmmo)
                        {
                            InvItemList[i].invItemCount = InvItemList[i].maxAmmo;
                        }

                        // Weapon contents are merged without duplicates after the cap.
                        foreach (string currentContent in item.contents)
                        {
                            if (!InvItemList[i].contents.Contains(currentContent))
                            {
                                InvItemList[i].contents.Add(currentContent);
                            }
                        }
                    }

                    if (generateNewItem)
                    {
                        added = true;
                        success = true;

                        // The animation on a merge plays only when the caller asks for it.
                        if (showAnim)
                        {
                            StartCoroutine(EquipItemAnim(InvItemList[i]));
                        }

                        break;
                    }
                }
            }
        }

        // Reached when nothing merged; the item object itself, not a copy, goes into the first
        // blank slot.
        if (!added && !success)
        {
            for (int i = 0; i < InvItemList.Count; i++)
            {
                if (InvItemList[i].invItemName == null || InvItemList[i].invItemName == string.Empty)
                {
                    // Put the item into the first empty slot

                    InvItemList[i] = item;
                    // The stored item is pointed at this inventory and, for agents, at the agent's
                    // interface.
                    InvItemList[i].agent = agent;
                    if (agent != null)
                    {
                        InvItemList[i].invInterface = agent.mainGUI.invInterface;
                    }
                    InvItemList[i].database = this;

                    // With auto sort, the first blank sorted slot gets the same item.
                    if (InvSlot.autoSort && invInterface != null)
                    {
                        for (int j = 0; j < InvItemList.Count; j++)
                        {
                            if (sortedItemList[j].invItemName == null || sortedItemList[j].invItemName == string.Empty)
                            {
                                sortedItemList[j] = item;
                                sortedItemList[j].agent = agent;
                                sortedItemList[j].database = this;
                                break;
                            }
                        }
                    }

                    success = true;
                    // Placing into a blank slot always starts the animation, whatever showAnim
                    // says.
                    StartCoroutine(EquipItemAnim(item));

                    UpdateWeaponList();

                    // Auto-equip and toolbar moves follow placement only after loading and when
                    // not putting an item back.
                    if (gc.loadComplete && !puttingBack)
                    {
                        StartCoroutine(ChooseAfterPickup(InvItemList[i]));
                    }

                    MoneyCheck();

                    break;
                }
            }
        }

        // Money counts toward the found-money stat on a merge as well as on placement.
        if (success)
        {
            if (item.invItemName == "Money")
            {
                AddToMoneyCount(item);
            }
        }

        bool dummyOrNoSfx = false;

        if (agent != null)
        {
            if (agent.isDummy)
            {
                dummyOrNoSfx = true;
            }
        }

        // The sound needs a loaded level, no sound in the last 0.05 seconds, a non-dummy agent and
        // dontPlayPickupSound2 off; containers play it at the object.
        if (success && gc.loadComplete && !justPlayedPickup && !dummyOrNoSfx && !dontPlayPickupSound2)
        {
            if (agent != null)
            {
                gc.audioHandler.Play(agent, "SelectItem");
            }
            else if (objectReal != null)
            {
                gc.audioHandler.Play(objectReal, "SelectItem");
            }
            StartCoroutine(JustPlayedPickupTimer());
        }
        dontPlayPickupSound2 = false;

        // False when no entry could take the stack and no slot was blank; the item was then not
        // placed anywhere.
        return success;
    }
    #endregion

}
