/*
 * Builds the set of interaction buttons an NPC offers when another agent talks to it, then carries
 * out the action for whichever button is pressed. DetermineButtons fills three parallel lists that
 * the caller owns (names, extra text, prices) through AddButton, and the price stored there later
 * comes back to PressedButton as buttonPrice. PressedButton switches on the button name and hands
 * work to helpers for bribing, hiring, giving slaves and spreading relationships; most branches
 * end with agent.StopInteraction. UseItemOnObject handles items the player drops onto the agent
 * after ShowUseOn, and FinishedOperating completes timed operations such as an arrest or a helmet
 * removal.
 */
using System.Collections.Generic;
using UnityEngine;
public class AgentInteractions
{
    /// <summary>
    /// Set to true only by the AllAttack button, and cleared at the start of every PressedButton
    /// call, so it describes the latest press only.
    /// </summary>
    public bool allAttack = false;
    /// <summary>
    /// Holds the agent that pressed Attack or AllAttack. PressedButton resets it to null on every
    /// press, so other buttons leave it empty.
    /// </summary>
    public Agent interactor;
    /// <summary>
    /// These three hold references to the lists passed into DetermineButtons and stay null until
    /// that method runs, so AddButton needs DetermineButtons to have been called first. AddButton
    /// appends to all three together, which keeps entry i of each list tied to the same button.
    /// </summary>
    private List<string> buttons;
    private List<string> buttonsExtra;
    private List<int> buttonPrices;
    /// <summary>
    /// The level type picks one of three tables: HomeBase menus, the Tutorial exit, or the full
    /// in-level logic. The lists are not cleared here, so new buttons are added after anything the
    /// caller already put in them, and the later Contains checks see those entries too.
    /// </summary>
    public void DetermineButtons(Agent agent, Agent interactingAgent, List<string> buttons1, List<string> buttonsExtra1, List<int> buttonPrices1)
    {
        buttons = buttons1;
        buttonsExtra = buttonsExtra1;
        buttonPrices = buttonPrices1;
        // Stops a second "Quest" button when the same agent both gives a live quest and ends a
        // completed one.
        bool questButtonAdded = false;
        // Each HomeBase and Tutorial branch adds only menu buttons. None of the quest,
        // relationship or employment checks further down run for these level types.
        if (agent.gc.levelType == "HomeBase")
        {
            switch (agent.agentName)
            {
                case "Bartender":
                    agent.SayDialogue("Interact");
                    agent.gc.audioHandler.Play(agent, "AgentTalk");
                    if (!agent.gc.coopMode)
                    {
                        // The coop button flips with the current mode, so exactly one of StartCoop
                        // or EndCoop appears.
                        AddButton("StartCoop");
                    }
                    else
                    {
                        AddButton("EndCoop");
                    }

                    break;
                case "Doctor":
                    agent.SayDialogue("Interact");
                    agent.gc.audioHandler.Play(agent, "AgentTalk");
                    AddButton("Challenges");
                    AddButton("UnlockItems");
                    AddButton("UnlockTraits");
                    break;
                case "DrugDealer":
                    agent.SayDialogue("Interact");
                    agent.gc.audioHandler.Play(agent, "AgentTalk");
                    AddButton("Achievements");
                    break;
                case "Hacker":
                    agent.SayDialogue("Interact");
                    agent.gc.audioHandler.Play(agent, "AgentTalk");
                    AddButton("UnlockItems");
                    break;
                case "Soldier":
                    agent.SayDialogue("Interact");
                    agent.gc.audioHandler.Play(agent, "AgentTalk");
                    AddButton("StartTutorial");
                    AddButton("Loadouts");
                    AddButton("AboutMe");
                    // ContinueGame is offered only when the save game reports that it is valid.
                    // PressedButton's StartCoop invalidates that save.
                    if (agent.gc.saveGame.IsValid())
                    {
                        AddButton("ContinueGame");
                    }

                    break;
                case "Worker":
                    agent.SayDialogue("Interact");
                    agent.gc.audioHandler.Play(agent, "AgentTalk");
                    AddButton("UnlockTraits");
                    break;
            }
        }
        else if (agent.gc.levelType == "Tutorial")
        {
            switch (agent.agentName)
            {
                case "Soldier":
                    agent.SayDialogue("Interact");
                    agent.gc.audioHandler.Play(agent, "AgentTalk");
                    AddButton("EndTutorial");
                    break;
            }
        }
        else
        {
            // A quest from this giver stays offered in every status except "Failed" and "Done", so
            // a quest that is still in progress can be reopened.
            if (agent.questGiverQuest != null && agent.questGiverQuest.questStatus != "Failed" && agent.questGiverQuest.questStatus != "Done")
            {
                AddButton("Quest");
                questButtonAdded = true;
            }

            // The quest ender shows the button only once the quest status is "Completed" and the
            // giver check above has not already added one.
            if (agent.questEnderQuest != null && !questButtonAdded && agent.questEnderQuest.questStatus == "Completed")
            {
                AddButton("Quest");
            }

            // Give keys and combinations for alignment, or buy keys and combinations for money
            if (agent.relationships.GetRel(interactingAgent) == "Aligned")
            {
                // Only one key or combination button is shown: holding both gives the combined
                // option, otherwise the single item. Because this is an else-if chain, an Aligned
                // interactor always gets the free variant, even if it also has ArtOfTheDeal.
                if (agent.inventory.HasItem("Key") && agent.inventory.HasItem("SafeCombination"))
                {
                    AddButton("GiveMeKeyAndSafeCombination");
                }
                else if (agent.inventory.HasItem("Key"))
                {
                    AddButton("GiveMeKey");
                }
                else if (agent.inventory.HasItem("SafeCombination"))
                {
                    AddButton("GiveMeSafeCombination");
                }
            }
            else if (interactingAgent.statusEffects.hasTrait("ArtOfTheDeal"))
            {
                if (agent.inventory.HasItem("Key") && agent.inventory.HasItem("SafeCombination"))
                {
                    // Each bought variant uses the same base price of 40 passed through
                    // determineMoneyCost with the "ShopkeeperDeal" tag. PressedButton later
                    // charges whatever price is stored here.
                    AddButton("BuyKeyAndSafeCombination",
                        agent.determineMoneyCost(40, "ShopkeeperDeal"));
                }
                else if (agent.inventory.HasItem("Key"))
                {
                    AddButton("BuyKey",
                        agent.determineMoneyCost(40, "ShopkeeperDeal"));
                }
                else if (agent.inventory.HasItem("SafeCombination"))
                {
                    AddButton("BuySafeCombination",
                        agent.determineMoneyCost(40, "ShopkeeperDeal"));
                }
            }

            
            // numFollowing is reused by several cases below and recomputed before each use, so no
            // value carries from one case to another.
            int numFollowing;
            bool offerAttack = false;
            bool offerGoHere = false;
            bool offerGiveItem = false;
            bool offerYouCanGo = false;
            // An employed agent that can travel between levels is guaranteed the four employer
            // commands. The "Alternatives" block after the name switch adds any of them the switch
            // did not add.
            if (agent.employer == interactingAgent && agent.canGoBetweenLevels)
            {
                offerAttack = true;
                offerGoHere = true;
                offerGiveItem = true;
                offerYouCanGo = true;
            }

            // Give the quest item
            if (agent.killForQuest != null
                && agent.killForQuest.questType == "KillAndRetrieve"
                && agent.killForQuest.questStatus != "Failed" && agent.killForQuest.questStatus != "NotAccepted")
            {
                // Any inventory entry flagged questItem counts. The loop only records that one
                // exists and does not stop at the first match.
                bool hasQuestItem = false;
                foreach (InvItem invItem in agent.inventory.InvItemList)
                {
                    if (invItem.questItem)
                    {
                        hasQuestItem = true;
                    }
                }

                if (hasQuestItem)
                {
                    // An Aligned interactor gets the item for free. Anyone else gets three routes:
                    // trade an item, pay DetermineBribeQuestCost (difficulty 2 gives 40 + 30 = 70
                    // before determineMoneyCost), or threaten. The threat chance, for example 35,
                    // is shown as " (35%)" and is the same FindThreat value PressedButton rolls
                    // against.
                    if (agent.relationships.GetRel(interactingAgent) == "Aligned")
                    {
                        AddButton("GiveMeQuestItem");
                    }
                    else
                    {
                        AddButton("BribeQuestItem");
                        AddButton("BribeQuestMoney",
                            agent.determineMoneyCost(DetermineBribeQuestCost(agent)));
                        AddButton("Threaten", " (" + agent.relationships.FindThreat(interactingAgent) + "%)");
                    }
                }
            }

            // These first branches replace the name switch entirely: a ghost player can be revived
            // at a health cost, a knocked-out player can be revived, and a rescue target that is
            // not a Slave only talks and turns. A Slave rescue target still reaches the Slave
            // case.
            if (agent.isPlayer > 0 && agent.ghost)
            {
                AddButton("ReviveTakeHealth");
            }
            else if (agent.isPlayer > 0 && agent.knockedOut)
            {
                AddButton("Revive");
            }
            else if (agent.rescueForQuest != null && agent.agentName != "Slave")
            {
                agent.SayDialogue("Interact");
                agent.gc.audioHandler.Play(agent, "AgentTalk");
                agent.movement.RotateToObject(interactingAgent.go);
            }
            // Interactions for agentname
            else
            {
                // Each case plays the interaction dialogue and talk sound on its own, because some
                // cases (Bouncer, Cop, Gorilla, Slave) choose other dialogue keys or sounds.
                switch (agent.agentName)
                {
                    case "Bartender":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // Bartender, DrugDealer and Shopkeeper share this pattern: Buy appears
                        // only when the agent has a specialInvDatabase, and UseVoucher appears
                        // only if the interactor also holds a FreeItemVoucher.
                        if (agent.specialInvDatabase != null)
                        {
                            AddButton("Buy");
                            if (interactingAgent.inventory.HasItem("FreeItemVoucher"))
                            {
                                AddButton("UseVoucher");
                            }                            
                        }
                        break;
                    case "Bouncer":                       
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // A Friendly, Aligned or LightAligned bouncer offers no buttons. Otherwise
                        // at most one drink bribe is shown, Beer taking priority over Whiskey, and
                        // the money bribe always appears. DetermineBribeCost at difficulty 3 gives
                        // 10 + 45 = 55 before determineMoneyCost.
                        if (agent.relationships.GetRel(interactingAgent) == "Friendly"
                            || agent.relationships.GetRel(interactingAgent) == "Aligned"
                            || agent.relationships.GetRel(interactingAgent) == "LightAligned")
                        {
                            agent.SayDialogue("DontNeedMoney");
                        }
                        else
                        {
                            agent.SayDialogue("Interact");
                            if (interactingAgent.inventory.HasItem("Beer"))
                            {
                                AddButton("BribeBeer");
                            }
                            else if (interactingAgent.inventory.HasItem("Whiskey"))
                            {
                                AddButton("BribeWhiskey");
                            }
                            AddButton("Bribe", agent.determineMoneyCost(DetermineBribeCost(agent)));                            
                        }


                        break;
                    case "Celebrity":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // The hire price is a base of 50 with the "Job" tag. Once any employer is
                        // set, the command buttons are shown; this case does not compare that
                        // employer with interactingAgent.
                        if (agent.employer == null)
                        {
                            AddButton("Hire as Celebrity",
                                agent.determineMoneyCost(50, "Job"));
                        }                        
                        else
                        {
                            AddButton("SweetTalk");
                            AddButton("StandGuard");
                            AddButton("YouCanGo");
                        }

                        break;
                    case "Cop":
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // Enforcers only get the "InteractB" line. Other agents with AboveTheLaw
                        // are told they need not pay, and the rest get BribeCops, priced by
                        // DetermineBribeCopsCost from the current level (level 4 gives 40 + 20 =
                        // 60).
                        if (!interactingAgent.enforcer)
                        {
                            // Trait AboveTheLaw
                            if (interactingAgent.statusEffects.hasTrait("AboveTheLaw"))
                            {
                                agent.SayDialogue("DontNeedMoney");                                
                            }
                            else
                            {
                                agent.SayDialogue("Interact");
                                AddButton("BribeCops", agent.determineMoneyCost(DetermineBribeCopsCost(agent)));
                            }
                        }
                        else
                        {
                            agent.SayDialogue("InteractB");
                        }

                        break;
                    case "Doctor":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // Heal has a base price of 60 passed through determineMoneyCost.
                        // PressedButton refuses before charging if the patient is at full health
                        // or has BloodRestoresHealth.
                        AddButton("Heal", agent.determineMoneyCost(60));
                        break;
                    case "DrugDealer":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        if (agent.specialInvDatabase != null)
                        {
                            AddButton("Buy");
                            if (interactingAgent.inventory.HasItem("FreeItemVoucher"))
                            {
                                AddButton("UseVoucher");
                            }
                        }

                        break;
                    case "Gangbanger":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // An unemployed Gangbanger offers a paid hire to other agents and a free
                        // JoinMe to fellow Gangbangers. JoinMe stores price 0, which
                        // QualifyHireAsProtection treats as "no payment". Employed ones show
                        // FollowMe instead of StandGuard while their job is "GoHere", and show
                        // AllAttack only when more than one follower can attack.
                        if (agent.employer == null)
                        {
                            if (interactingAgent.agentName != "Gangbanger")
                            {
                                AddButton("HireAsProtection",
                                    agent.determineMoneyCost(50, "Job"));
                            }
                            else
                            {
                                AddButton("JoinMe");
                            }
                        }
                        else
                        {
                            if (agent.job == "GoHere")
                            {
                                AddButton("FollowMe");
                            }

                            numFollowing = agent.FindNumFollowingCanAttack(interactingAgent);
                            if (numFollowing > 1)
                            {
                                AddButton("AllAttack");
                            }

                            AddButton("Attack");
                            if (agent.job != "GoHere")
                            {
                                AddButton("StandGuard");
                            }

                            AddButton("GiveItem");
                            AddButton("YouCanGo");
                        }

                        break;
                    // Same layout as the Gangbanger case, except that the free JoinMe goes to
                    // interactors named "GangbangerB".
                    case "GangbangerB":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        if (agent.employer == null)
                        {
                            if (interactingAgent.agentName != "GangbangerB")
                            {
                                AddButton("HireAsProtection",
                                    agent.determineMoneyCost(50, "Job"));
                            }
                            else
                            {
                                AddButton("JoinMe");
                            }
                        }
                        else
                        {
                            if (agent.job == "GoHere")
                            {
                                AddButton("FollowMe");
                            }

                            numFollowing = agent.FindNumFollowingCanAttack(interactingAgent);
                            if (numFollowing > 1)
                            {
                                AddButton("AllAttack");
                            }

                            AddButton("Attack");
                            if (agent.job != "GoHere")
                            {
                                AddButton("StandGuard");
                            }

                            AddButton("GiveItem");
                            AddButton("YouCanGo");
                        }

                        break;
                    case "Ghost":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        break;
                    case "Gorilla":
                        // A Gorilla only talks business with another Gorilla, or when either side
                        // holds a Translator. Without that it just faces the interactor. Its hire
                        // price is the literal 6789 and is not passed through determineMoneyCost
                        // as the other hire prices are.
                        if (interactingAgent.agentName == "Gorilla" ||
                            interactingAgent.inventory.HasItem("Translator")
                            || agent.inventory.HasItem("Translator"))
                        {
                            agent.SayDialogue("InteractB");
                            agent.gc.audioHandler.Play(agent, "AgentTalk");
                            if (agent.employer == null)
                            {
                                if (interactingAgent.agentName != "Gorilla")
                                {
                                    AddButton("HireAsProtection", 6789);
                                }
                                else
                                {
                                    AddButton("JoinMe");
                                }
                            }
                            else
                            {
                                if (agent.job == "GoHere")
                                {
                                    AddButton("FollowMe");
                                }

                                numFollowing = agent.FindNumFollowingCanAttack(interactingAgent);
                                if (numFollowing > 1)
                                {
                                    AddButton("AllAttack");
                                }

                                AddButton("Attack");
                                if (agent.job != "GoHere")
                                {
                                    AddButton("StandGuard");
                                }

                                AddButton("GiveItem");
                                AddButton("YouCanGo");
                            }
                        }
                        else
                        {
                            agent.SayDialogue("Interact");
                            agent.gc.audioHandler.Play(agent, "AgentTalk");
                            agent.movement.RotateToObject(interactingAgent.go);
                        }

                        break;
                    case "Guard":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        break;
                    case "Hacker":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        agent.movement.RotateToObject(interactingAgent.go);
                        break;
                    case "Hobo":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // The hire is a base of 20 with the "Job" tag. Once employed, the Hobo
                        // offers CauseRuckus and dismissal instead.
                        if (agent.employer == null)
                        {
                            AddButton("AssistMe",
                                agent.determineMoneyCost(20, "Job"));
                        }
                        else
                        {
                            AddButton("CauseRuckus");
                            AddButton("YouCanGo");
                        }

                        break;
                    case "Judge":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // The price is a base of 50 passed through determineMoneyCost without a
                        // tag.
                        AddButton("IgnoreCrimesForLife", agent.determineMoneyCost(50));
                        break;
                    case "Scientist":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // Identify Syringe or Flask
                        AddButton("Identify",
                            agent.determineMoneyCost(20));
                        break;
                    case "Shopkeeper":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        if (agent.specialInvDatabase != null)
                        {
                            AddButton("Buy");
                            if (interactingAgent.inventory.HasItem("FreeItemVoucher"))
                            {
                                AddButton("UseVoucher");
                            }
                        }

                        break;
                    case "Slave":
                        // The branches are checked in order: a current owner gets commands, the
                        // former owner gets a one-line reaction, a stranger gets helmet-removal
                        // options while the slave still has owners, and a slave with no owners
                        // just talks.
                        if (agent.slaveOwners.Contains(interactingAgent))
                        {
                            agent.SayDialogue("InteractB");
                            agent.gc.audioHandler.Play(agent, "AgentTalk");
                            if (agent.job == "GoHere")
                            {
                                AddButton("FollowMe");
                            }

                            AddButton("GoHere");
                            AddButton("YoureFree");
                        }
                        else if (agent.formerSlaveOwner == interactingAgent)
                        {
                            agent.SayDialogue("InteractC");
                            agent.gc.audioHandler.Play(agent, "AgentTalk");
                            agent.movement.RotateToObject(interactingAgent.go);
                        }
                        else if (agent.slaveOwners.Count > 0)
                        {
                            agent.SayDialogue("Interact");
                            agent.gc.audioHandler.Play(agent, "AgentTalk");
                            bool hasTool = false;
                            // Check has remover
                            foreach (InvItem invItem in interactingAgent.inventory.InvItemList)
                            {
                                // One remover button is added for each matching inventory entry.
                                // Wrenches and saws are checked only when no remover was found.
                                if (invItem.invItemName == "SlaveHelmetRemover")
                                {
                                    hasTool = true;
                                    AddButton("RemoveHelmetSlaveHelmetRemover");
                                }
                            }

                            // check if has wrench or saw
                            if (!hasTool)
                            {
                                // The extra text shows the tool count and the cost, for example a
                                // Wrench stack of 80 gives " (80) -30". The 30 matches what
                                // FinishedOperating subtracts for a Wrench, while a Saw loses only
                                // 1.
                                foreach (InvItem invItem in interactingAgent.inventory.InvItemList)
                                {
                                    if (invItem.invItemName == "Wrench")
                                    {
                                        AddButton("RemoveHelmetWrench",
                                            " (" + interactingAgent.inventory.FindItem("Wrench").invItemCount + ") -30");
                                        hasTool = true;
                                    }

                                    if (invItem.invItemName == "Saw")
                                    {
                                        AddButton("RemoveHelmetSaw",
                                            " (" + interactingAgent.inventory.FindItem("Saw").invItemCount + ") -30");
                                        hasTool = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            agent.SayDialogue("InteractB");
                            agent.gc.audioHandler.Play(agent, "AgentTalk");
                        }

                        break;
                    case "Slavemaster":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // Aligned interactors also get a free slave. PurchaseSlave is always
                        // offered, priced by DetermineSlavePurchaseCost (difficulty 2 gives 30 +
                        // 60 = 90 before determineMoneyCost).
                        if (agent.relationships.GetRel(interactingAgent) == "Aligned")
                        {
                            AddButton("GiveMeSlave");
                        }

                        AddButton("PurchaseSlave",
                            agent.determineMoneyCost(DetermineSlavePurchaseCost(agent)));
                        break;
                    // Hire as Protection
                    case "Soldier":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        // Same hire price formula as the Celebrity and Gangbanger cases. Once
                        // employed, the Soldier offers GiveItem, StandGuard and YouCanGo.
                        if (agent.employer == null)
                        {
                            AddButton("HireAsProtection",
                                agent.determineMoneyCost(50, "Job"));
                        }                        
                        else
                        {
                            AddButton("GiveItem");
                            AddButton("StandGuard");
                            AddButton("YouCanGo");
                        }

                        break;
                    case "Thief":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        agent.movement.RotateToObject(interactingAgent.go);
                        // An unemployed Thief offers no buttons, and the Thief is the one case
                        // that turns toward the interactor before the employer check.
                        if (agent.employer == null)
                        {
                        }
                        else
                        {
                            AddButton("GiveItem");
                            AddButton("StandGuard");
                            AddButton("YouCanGo");
                        }

                        break;
                    case "Worker":
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        break;


                    // Any other name only speaks, plays the talk sound and turns toward the
                    // interactor, without adding buttons.
                    default:
                        agent.SayDialogue("Interact");
                        agent.gc.audioHandler.Play(agent, "AgentTalk");
                        agent.movement.RotateToObject(interactingAgent.go);
                        break;
                }
            }

            // Alternatives       
            if (offerAttack && !buttons.Contains("Attack"))
            {
                // The Contains checks keep the alternatives from duplicating buttons the name
                // switch already added, so an employer always ends up with Attack, a move order,
                // GiveItem and YouCanGo exactly when the offer flags were set.
                numFollowing = agent.FindNumFollowingCanAttack(interactingAgent);
                if (numFollowing > 1)
                {
                    AddButton("AllAttack");
                }

                AddButton("Attack");
            }

            // The move order is skipped if StandGuard or GoHere is already present. An agent whose
            // job is already "GoHere" is offered FollowMe to call it back instead.
            if (offerGoHere && !buttons.Contains("StandGuard") && !buttons.Contains("GoHere"))
            {
                if (agent.job == "GoHere")
                {
                    AddButton("FollowMe");
                }
                else
                {
                    AddButton("GoHere");
                }
            }

            if (offerGiveItem && !buttons.Contains("GiveItem"))
            {
                AddButton("GiveItem");
            }
            
            if (offerYouCanGo && !buttons.Contains("YouCanGo"))
            {
                AddButton("YouCanGo");
            }

            // Use item on person
            switch (interactingAgent.agentName)
            {
                // This switch looks at the interactor's name, not the NPC's. A Bartender
                // interactor holding a Cocktail can offer it to anyone, and a Shopkeeper
                // interactor always gets BuyItem.
                case "Bartender":
                    if (interactingAgent.inventory.HasItem("Cocktail"))
                    {
                        AddButton("OfferDrink");
                    }

                    break;
                case "Shopkeeper":
                    for (int i = 0; i < agent.inventory.InvItemList.Count; i++)
                    {
                        InvItem invItem = agent.inventory.InvItemList[i];
                        if (!invItem.questItem && invItem.invItemName != "Money" && invItem.itemValue != 0)
                        {
                        }
                    }

                    // BuyItem opens the NPC's own inventory as a chest through
                    // ShowNPCChest(agent.inventory).
                    AddButton("BuyItem");
                    break;
            }
        }
    }

    /// <summary>
    /// A button with no price and no extra text.
    /// </summary>
    public void AddButton(string buttonName)
    {
        AddButton(buttonName, 0, string.Empty);
    }

    /// <summary>
    /// A priced button with empty extra text. The price is what PressedButton later receives as
    /// buttonPrice.
    /// </summary>
    public void AddButton(string buttonName, int moneyCost)
    {
        AddButton(buttonName, moneyCost, string.Empty);
    }

    /// <summary>
    /// A button whose extra text (a percentage or tool count) is shown with it and whose price is
    /// 0.
    /// </summary>
    public void AddButton(string buttonName, string extraCost)
    {
        AddButton(buttonName, 0, extraCost);
    }

    /// <summary>
    /// Appending to all three lists in the same call keeps their indexes aligned. For example,
    /// AddButton("Bribe", 55) adds "Bribe", 55 and "" at the same position in each list.
    /// </summary>
    public void AddButton(string buttonName, int moneyCost, string extraCost)
    {
        this.buttons.Add(buttonName);
        this.buttonPrices.Add(moneyCost);
        this.buttonsExtra.Add(extraCost);
    }

    /// <summary>
    /// buttonPrice is the price DetermineButtons stored for this button. Interaction state is reset
    /// first, and numFollowing and canFollow start at 0 and false; only AssistMe changes them in
    /// this method before GiveSlave receives them.
    /// </summary>
    public void PressedButton(Agent agent, Agent interactingAgent, string buttonText, int buttonPrice)
    {

        int numFollowing = 0;
        bool canFollow = false;
        interactor = null;
        allAttack = false;

        switch (buttonText)
        {
            case "Done":
                agent.StopInteraction();
                break;
            // Shows a cinematic without ending the interaction.
            case "AboutMe":
                agent.gc.cinematics.AboutMeSoldier();
                break;
            case "ContinueGame":
                // continueGame is set before NextLevel so the level load picks up the saved run.
                agent.gc.loadLevel.continueGame = true;
                agent.gc.loadLevel.NextLevel();
                break;
            case "StartCoop":
                // Starting coop invalidates the save first, then sets the session flag and the
                // message before restarting at level 0. Ending coop leaves the save as it is.
                agent.gc.saveGame.Invalidate();
                agent.gc.sessionDataBig.coopMode = true;
                agent.gc.loadLevel.switchLevelMessage = "CoopMode";
                agent.gc.loadLevel.RestartGame(0);
                break;
            case "EndCoop":
                agent.gc.loadLevel.switchLevelMessage = "NoCoop";
                agent.gc.sessionDataBig.coopMode = false;
                agent.gc.loadLevel.RestartGame(0);
                break;
            case "StartTutorial":
                // The tutorial starts from level index 101, and EndTutorial returns to 0.
                agent.gc.loadLevel.RestartGame(101);
                break;
            case "EndTutorial":
                agent.gc.loadLevel.RestartGame(0);
                break;
            case "UnlockItems":
                // Each menu button opens a scrolling menu keyed by a string and leaves the
                // interaction open.
                agent.ShowScrollingMenu("Items");
                break;
            case "Loadouts":
                agent.ShowScrollingMenu("Loadouts");
                break;
            case "Challenges":
                agent.ShowScrollingMenu("Challenges");
                break;
            case "UnlockTraits":
                agent.ShowScrollingMenu("TraitUnlocks");
                break;
            case "Achievements":
                agent.ShowScrollingMenu("Achievements");
                break;
            case "Quest":
                Debug.Log("Getting Quest Info");
                // otherAgent is set before ShowQuestSheet so the sheet opens for this NPC. The
                // object buttons are hidden first.
                agent.HideObjectButtons();
                interactingAgent.mainGUI.questSheetScript.otherAgent = agent;
                interactingAgent.mainGUI.ShowQuestSheet(interactingAgent);
                break;
            case "Trade":
                Debug.Log("Trading");
                agent.StopInteraction();
                break;
            case "AlignWithMe":
                // When the payment fails, the interaction ends and no relationship changes.
                // Otherwise this NPC aligns with the interactor and with every player-side agent
                // it does not hate, and speaks a CanPass line.
                if (!agent.moneySuccess(buttonPrice))
                {
                    agent.StopInteraction();
                    break;
                }

                agent.relationships.SetRel(interactingAgent, "Aligned");
                BecomeAlignedWithAllies(agent, interactingAgent, true);
                agent.StopInteraction();
                break;
            case "AlignWithMeAndFriends":
                // Same as AlignWithMe, but the alignment also spreads to agents sharing this NPC's
                // startingChunk and ownerID.
                if (!agent.moneySuccess(buttonPrice))
                {
                    agent.StopInteraction();
                    break;
                }

                agent.relationships.SetRel(interactingAgent, "Aligned");
                BecomeAlignedWithAlliesAllInChunk(agent, interactingAgent, true);
                agent.StopInteraction();
                break;
            case "FollowMe":
                // jobBig is cleared along with the new Follow job, and following is set to the
                // interactor.
                agent.job = "Follow";
                agent.jobBig = string.Empty;
                agent.following = interactingAgent;
                agent.SayDialogue("FollowMeResponse");
                agent.gc.audioHandler.Play(agent, "AgentOK");
                agent.StopInteraction();
                break;
            case "Buy":
                // Buy and UseVoucher both open the NPC's chest. UseVoucher also marks the
                // interactor as paying with a voucher.
                agent.ShowNPCChest();
                break;
            case "UseVoucher":
                agent.ShowNPCChest();
                interactingAgent.usingVoucher = true;
                break;
            case "GiveMeQuestItem":
                // The slot check comes before any transfer. Each quest item found is destroyed in
                // the NPC's inventory and added at an empty slot in the interactor's, and the kill
                // quest is marked as resolved through boughtItem.
                if (!interactingAgent.inventory.hasEmptySlot())
                {
                    interactingAgent.SayDialogue("InventoryFull");
                    agent.StopInteraction();
                    break;
                }
                // A copy is walked, since DestroyItem replaces entries of InvItemList during the loop.
                foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                {
                    if (invItem.questItem)
                    {
                        agent.inventory.DestroyItem(invItem);
                        interactingAgent.inventory.AddItemAtEmptySlot(invItem, false, false);
                        agent.SayDialogue("GivingQuestItem");
                        agent.killForQuest.boughtItem = true;
                        agent.gc.audioHandler.Play(interactingAgent, "SelectItem");
                        agent.StopInteraction();
                    }
                }

                break;
            case "GiveMeKeyAndSafeCombination":
                // Two free slots are required because both items move.
                if (!interactingAgent.inventory.hasEmptySlots(2))
                {
                    interactingAgent.SayDialogue("InventoryFull");
                    agent.StopInteraction();
                    break;
                }
                foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                {
                    if (invItem.invItemName == "Key"
                        || invItem.invItemName == "SafeCombination")
                    {
                        agent.inventory.DestroyItem(invItem);
                        interactingAgent.inventory.AddItemAtEmptySlot(invItem, false, false);
                    }
                }

                // After the transfer, every Door and Safe in the NPC's starting chunk whose owner
                // matches its ownerID is unlocked for the interactor: doors through
                // boughtKeyInChunk and safes through allowedToSteal.
                for (int i = 0; i < agent.gc.objectRealList.Count; i++)
                {
                    if (agent.gc.objectRealList[i].objectName == "Door"
                        && agent.gc.objectRealList[i].startingChunk == agent.startingChunk
                        && agent.gc.objectRealList[i].owner == agent.ownerID)
                    {
                        Door door = (Door) agent.gc.objectRealList[i];
                        door.boughtKeyInChunk = true;
                    }

                    if (agent.gc.objectRealList[i].objectName == "Safe"
                        && agent.gc.objectRealList[i].startingChunk == agent.startingChunk
                        && agent.gc.objectRealList[i].owner == agent.ownerID)
                    {
                        Safe safe = (Safe)agent.gc.objectRealList[i];
                        safe.allowedToSteal = true;
                    }
                }

                // The NPC becomes Friendly and spreads friendliness to player-side agents and to
                // its chunk-mates through BecomeFriendlyWithAlliesAllInChunk.
                agent.relationships.SetRel(interactingAgent, "Friendly");
                BecomeFriendlyWithAlliesAllInChunk(agent, interactingAgent);
                agent.SayDialogue("GivingQuestItem");
                agent.gc.audioHandler.Play(interactingAgent, "SelectItem");
                agent.StopInteraction();
                break;
            case "GiveMeKey":
                // Same flow as the combined gift but for keys only. Door unlocking, the
                // relationship change and StopInteraction run once for each Key entry moved.
                if (!interactingAgent.inventory.hasEmptySlot())
                {
                    interactingAgent.SayDialogue("InventoryFull");
                    agent.StopInteraction();
                    break;
                }
                foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                {
                    if (invItem.invItemName == "Key")
                    {
                        agent.inventory.DestroyItem(invItem);
                        interactingAgent.inventory.AddItemAtEmptySlot(invItem, false, false);
                        for (int i2 = 0; i2 < agent.gc.objectRealList.Count; i2++)
                        {
                            if (agent.gc.objectRealList[i2].objectName == "Door"
                                && agent.gc.objectRealList[i2].startingChunk == agent.startingChunk
                                && agent.gc.objectRealList[i2].owner == agent.ownerID)
                            {
                                Door door = (Door) agent.gc.objectRealList[i2];
                                door.boughtKeyInChunk = true;
                            }
                        }

                        agent.relationships.SetRel(interactingAgent, "Friendly");
                        BecomeFriendlyWithAlliesAllInChunk(agent, interactingAgent);
                        agent.SayDialogue("GivingQuestItem");
                        agent.gc.audioHandler.Play(interactingAgent, "SelectItem");
                        agent.StopInteraction();
                    }
                }

                break;
            case "GiveMeSafeCombination":
                // Mirrors GiveMeKey for SafeCombination entries, unlocking only the matching
                // safes.
                if (!interactingAgent.inventory.hasEmptySlot())
                {
                    interactingAgent.SayDialogue("InventoryFull");
                    agent.StopInteraction();
                    break;
                }
                foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                {
                    if (invItem.invItemName == "SafeCombination")
                    {
                        agent.inventory.DestroyItem(invItem);
                        interactingAgent.inventory.AddItemAtEmptySlot(invItem, false, false);
                        for (int i2 = 0; i2 < agent.gc.objectRealList.Count; i2++)
                        {
                            if (agent.gc.objectRealList[i2].objectName == "Safe"
                                && agent.gc.objectRealList[i2].startingChunk == agent.startingChunk
                                && agent.gc.objectRealList[i2].owner == agent.ownerID)
                            {
                                Safe safe = (Safe) agent.gc.objectRealList[i2];
                                safe.allowedToSteal = true;
                            }
                        }

                        agent.relationships.SetRel(interactingAgent, "Friendly");
                        BecomeFriendlyWithAlliesAllInChunk(agent, interactingAgent);
                        agent.SayDialogue("GivingQuestItem");
                        agent.gc.audioHandler.Play(interactingAgent, "SelectItem");
                        agent.StopInteraction();
                    }
                }

                break;
            case "BuyKeyAndSafeCombination":
                // The slot check runs before payment, so a full inventory never costs money. If
                // the payment fails, nothing is transferred.
                if (!interactingAgent.inventory.hasEmptySlots(2))
                {
                    interactingAgent.SayDialogue("InventoryFull");
                    agent.StopInteraction();
                    break;
                }

                if (!agent.moneySuccess(buttonPrice))
                {
                    agent.StopInteraction();
                    break;
                }
                foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                {
                    if (invItem.invItemName == "Key"
                        || invItem.invItemName == "SafeCombination")
                    {
                        agent.inventory.DestroyItem(invItem);
                        interactingAgent.inventory.AddItemAtEmptySlot(invItem, false, false);
                    }
                }

                for (int i = 0; i < agent.gc.objectRealList.Count; i++)
                {
                    if (agent.gc.objectRealList[i].objectName == "Door"
                        && agent.gc.objectRealList[i].startingChunk == agent.startingChunk
                        && agent.gc.objectRealList[i].owner == agent.ownerID)
                    {
                        Door door = (Door) agent.gc.objectRealList[i];
                        door.boughtKeyInChunk = true;
                    }

                    if (agent.gc.objectRealList[i].objectName == "Safe"
                        && agent.gc.objectRealList[i].startingChunk == agent.startingChunk
                        && agent.gc.objectRealList[i].owner == agent.ownerID)
                    {
                        Safe safe = (Safe) agent.gc.objectRealList[i];
                        safe.allowedToSteal = true;
                    }
                }

                agent.relationships.SetRel(interactingAgent, "Friendly");
                BecomeFriendlyWithAlliesAllInChunk(agent, interactingAgent);
                agent.SayDialogue("ShopkeeperDeal");
                agent.gc.audioHandler.Play(interactingAgent, "SelectItem");
                agent.StopInteraction();
                // Only this purchase also makes every non-player agent in the same starting chunk
                // Friendly toward the interactor, whatever its owner.
                for (int i2 = 0; i2 < agent.gc.agentList.Count; i2++)
                {
                    Agent agent2 = agent.gc.agentList[i2];
                    if (agent2.isPlayer == 0 && agent2.startingChunk == agent.startingChunk)
                    {
                        agent2.relationships.SetRel(interactingAgent, "Friendly");
                    }
                }

                break;
            case "BuyKey":
                // Checks slots and money, then runs the same per-Key transfer and door unlocking
                // as GiveMeKey with the "ShopkeeperDeal" line.
                if (!interactingAgent.inventory.hasEmptySlot())
                {
                    interactingAgent.SayDialogue("InventoryFull");
                    agent.StopInteraction();
                    break;
                }

                if (!agent.moneySuccess(buttonPrice))
                {
                    agent.StopInteraction();
                    break;
                }
                foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                {
                    if (invItem.invItemName == "Key")
                    {
                        agent.inventory.DestroyItem(invItem);
                        interactingAgent.inventory.AddItemAtEmptySlot(invItem, false, false);
                        for (int i2 = 0; i2 < agent.gc.objectRealList.Count; i2++)
                        {
                            if (agent.gc.objectRealList[i2].objectName == "Door"
                                && agent.gc.objectRealList[i2].startingChunk == agent.startingChunk
                                && agent.gc.objectRealList[i2].owner == agent.ownerID)
                            {
                                Door door = (Door) agent.gc.objectRealList[i2];
                                door.boughtKeyInChunk = true;
                            }
                        }

                        agent.relationships.SetRel(interactingAgent, "Friendly");
                        BecomeFriendlyWithAlliesAllInChunk(agent, interactingAgent);
                        agent.SayDialogue("ShopkeeperDeal");
                        agent.gc.audioHandler.Play(interactingAgent, "SelectItem");
                        agent.StopInteraction();
                    }
                }

                break;
            case "BuySafeCombination":
                // Checks slots and money, then runs the same per-combination transfer and safe
                // unlocking as GiveMeSafeCombination.
                if (!interactingAgent.inventory.hasEmptySlot())
                {
                    interactingAgent.SayDialogue("InventoryFull");
                    agent.StopInteraction();
                    break;
                }

                if (!agent.moneySuccess(buttonPrice))
                {
                    agent.StopInteraction();
                    break;
                }
                foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                {
                    if (invItem.invItemName == "SafeCombination")
                    {
                        agent.inventory.DestroyItem(invItem);
                        interactingAgent.inventory.AddItemAtEmptySlot(invItem, false, false);
                        for (int i2 = 0; i2 < agent.gc.objectRealList.Count; i2++)
                        {
                            if (agent.gc.objectRealList[i2].objectName == "Safe"
                                && agent.gc.objectRealList[i2].startingChunk == agent.startingChunk
                                && agent.gc.objectRealList[i2].owner == agent.ownerID)
                            {
                                Safe safe = (Safe) agent.gc.objectRealList[i2];
                                safe.allowedToSteal = true;
                            }
                        }

                        agent.relationships.SetRel(interactingAgent, "Friendly");
                        BecomeFriendlyWithAlliesAllInChunk(agent, interactingAgent);
                        agent.SayDialogue("ShopkeeperDeal");
                        agent.gc.audioHandler.Play(interactingAgent, "SelectItem");
                        agent.StopInteraction();
                    }
                }

                break;
            case "BuyItem":
                agent.ShowNPCChest(agent.inventory);
                break;
            case "Bribe":
                // Money bribes pass the stored price. Drink bribes pass 0 because Bribe takes one
                // unit of the drink instead.
                Bribe(agent, interactingAgent, "Money", buttonPrice);
                break;
            case "BribeBeer":
                Bribe(agent, interactingAgent, "Beer", 0);
                break;
            case "BribeWhiskey":
                Bribe(agent, interactingAgent, "Whiskey", 0);
                break;
            case "BribeQuestMoney":
                // Paying for the quest item checks for a free slot before charging, then moves
                // every quest item and marks the kill quest's boughtItem.
                if (!interactingAgent.inventory.hasEmptySlot())
                {
                    interactingAgent.SayDialogue("InventoryFull");
                    agent.StopInteraction();
                    break;
                }

                if (!agent.moneySuccess(buttonPrice))
                {
                    agent.StopInteraction();
                    break;
                }
                foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                {
                    if (invItem.questItem)
                    {
                        agent.inventory.DestroyItem(invItem);
                        interactingAgent.inventory.AddItemAtEmptySlot(invItem, false, false);
                        agent.SayDialogue("Bought");
                        agent.killForQuest.boughtItem = true;
                        agent.StopInteraction();
                    }
                }

                break;
            case "BribeQuestItem":
                // Only opens the item picker. The trade itself happens in the BribeQuestItem
                // branch of UseItemOnObject.
                agent.ShowUseOn("BribeQuestItem");
                agent.SayDialogue("BribeQuestItem");
                break;
            case "BribeCops":
                // The trait is checked again here, so an interactor that gained AboveTheLaw after
                // the menu was built is not charged.
                if (interactingAgent.statusEffects.hasTrait("AboveTheLaw"))
                {
                    agent.SayDialogue("DontNeedMoney");
                    agent.StopInteraction();
                    break;
                }

                if (!agent.moneySuccess(buttonPrice))
                {
                    agent.StopInteraction();
                    break;
                }
                bool bribedGroup = false;
                // Every player, and every agent employed by player one (or player two in coop),
                // gets the AboveTheLaw status effect unless this cop is Hateful toward them. The
                // group line is used if anyone other than the interactor received it.
                for (int i = 0; i < agent.gc.agentList.Count; i++)
                {
                    Agent agent2 = agent.gc.agentList[i];
                    if (agent2.isPlayer > 0
                        || agent2.employer == agent2.gc.playerAgent
                        || agent2.gc.coopMode && agent2.employer == agent2.gc.playerAgent2)
                    {
                        if (agent.relationships.GetRel(agent2) != "Hateful")
                        {
                            agent2.statusEffects.AddStatusEffect("AboveTheLaw");
                            if (agent2 != interactingAgent)
                            {
                                bribedGroup = true;
                            }
                        }
                    }
                }

                if (bribedGroup)
                {
                    agent.SayDialogue("IgnoreCrimesGroupFloor");
                }
                else
                {
                    agent.SayDialogue("IgnoreCrimesFloor");
                }

                agent.StopInteraction();
                break;
            case "Threaten":
                // A full inventory stops the threat before any roll. The roll uses the same
                // FindThreat value the button displayed.
                if (!interactingAgent.inventory.hasEmptySlot())
                {
                    interactingAgent.SayDialogue("InventoryFull");
                    agent.StopInteraction();
                    break;
                }
                int threatChance = agent.relationships.FindThreat(interactingAgent);
                if (agent.gc.percentChance( threatChance))
                {
                    // On success every quest item moves and the NPC gets cantSleep. On failure,
                    // the code after this block runs: the NPC's hate for the interactor is set to
                    // hateLimit and it attacks in melee.
                    foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                    {
                        if (invItem.questItem)
                        {
                            agent.inventory.DestroyItem(invItem);
                            interactingAgent.inventory.AddItemAtEmptySlot(invItem, false, false);
                            agent.SayDialogue("ThreatenedScared");
                            agent.killForQuest.boughtItem = true;
                            agent.cantSleep = true;
                            agent.gc.audioHandler.Play(interactingAgent, "SelectItem");
                            agent.StopInteraction();
                        }
                    }

                    break;
                }

                agent.StopInteraction();
                agent.SayDialogue("ThreatenedAngry", true);
                agent.relationships.SetRelHate(interactingAgent, Relationships.hateLimit);
                agent.melee.Attack(interactingAgent);
                break;
            case "Heal":
                // Vampires (BloodRestoresHealth) and full-health patients are turned away before
                // any charge. Healing passes healthMax to ChangeHealth.
                if (interactingAgent.statusEffects.hasTrait("BloodRestoresHealth"))
                {
                    agent.SayDialogue("CantHealVampire");
                    agent.StopInteraction();
                    break;
                }

                if (interactingAgent.health == interactingAgent.healthMax)
                {
                    agent.SayDialogue("CantHeal");
                    agent.StopInteraction();
                    break;
                }

                if (!agent.moneySuccess(buttonPrice))
                {
                    agent.StopInteraction();
                    break;
                }

                agent.SayDialogue("Healed");
                interactingAgent.statusEffects.ChangeHealth(interactingAgent.healthMax);
                agent.gc.audioHandler.Play(agent, "Heal");
                agent.StopInteraction();
                break;
            case "Donate":
                if (!agent.moneySuccess(buttonPrice))
                {
                    agent.StopInteraction();
                    break;
                }

                // One of three thank-you lines is picked by gc.Choose.
                agent.SayDialogue(agent.gc.Choose<string>("Donated_1", "Donated_2", "Donated_3"));
                agent.StopInteraction();
                break;
            case "AssistMe":
                // MoreFollowers allows a hire while fewer than 3 already follow, and it is checked
                // before the Unlikeable refusal. Without it, Unlikeable without Likeable or
                // NiceSmelling refuses, and otherwise a hire needs zero current followers; one
                // follower gives WontJoinB. Payment is taken only after these checks pass.
                numFollowing = agent.FindNumFollowing(interactingAgent);
                if (interactingAgent.statusEffects.hasTrait("MoreFollowers")
                    && numFollowing < 3)
                {
                    canFollow = true;
                }
                else if (interactingAgent.statusEffects.hasTrait("Unlikeable") 
                    && !interactingAgent.statusEffects.hasTrait("Likeable")
                    && !interactingAgent.statusEffects.hasTrait("NiceSmelling"))
                {
                    agent.SayDialogue("WontJoinA");
                    agent.StopInteraction();
                }
                else if (numFollowing < 1)
                {
                    canFollow = true;
                }
                else
                {
                    agent.SayDialogue("WontJoinB");
                    agent.StopInteraction();
                }

                if (canFollow)
                {
                    if (!agent.moneySuccess(buttonPrice))
                    {
                        agent.StopInteraction();
                        break;
                    }

                    agent.SayDialogue("Joined");
                    agent.gc.audioHandler.Play(agent, "AgentJoin");
                    agent.job = "Follow";
                    agent.relationships.JoinParty(interactingAgent);
                    agent.following = interactingAgent;
                    agent.employer = interactingAgent;
                    agent.SetTraversable(string.Empty);
                    agent.StopInteraction();
                }

                break;
            case "JoinMe":
                // JoinMe stores price 0, so QualifyHireAsProtection skips the payment step and
                // only applies the follower rules.
                QualifyHireAsProtection(agent, interactingAgent, buttonPrice);
                break;
            case "HireAsProtection":
            case "Hire as Celebrity":
                QualifyHireAsProtection(agent, interactingAgent, buttonPrice);
                break;
            case "GiveMeSlave":
                // The gift and the purchase differ only in mustPay. GiveSlave recomputes
                // numFollowing and canFollow itself.
                GiveSlave(agent, interactingAgent, false, numFollowing, buttonPrice, canFollow);
                break;
            case "PurchaseSlave":
                GiveSlave(agent, interactingAgent, true, numFollowing, buttonPrice, canFollow);
                break;
            case "YoureFree":
                // An Aligned slave stays Aligned; otherwise it becomes Friendly. YoureFree is
                // offered only to a current owner, so FreeSlave finds at least one owner to
                // record. Each SlaveHelmet entry is then dropped.
                agent.SayDialogue("LetGo");
                if (agent.relationships.GetRel(interactingAgent) != "Aligned")
                {
                    agent.relationships.SetRel(interactingAgent, "Friendly");
                }

                FreeSlave(agent);
                foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                {
                    if (invItem.invItemName == "SlaveHelmet")
                    {
                        agent.inventory.DropItem(invItem);
                    }
                }

                agent.StopInteraction();
                break;
            case "YouCanGo":
                // LetGo decides the relationship that remains and clears employment.
                agent.SayDialogue("LetGo");
                LetGo(agent, interactingAgent);
                agent.StopInteraction();
                break;
            case "CauseRuckus":
                // These commands set the commander and then let the interactor pick a target with
                // ShowTarget. Attack and AllAttack also record the interactor on this object, and
                // AllAttack sets the allAttack flag.
                agent.commander = interactingAgent;
                interactingAgent.mainGUI.invInterface.ShowTarget(agent, "CauseRuckus");
                break;
            case "Attack":
                interactor = interactingAgent;
                agent.commander = interactingAgent;
                interactingAgent.mainGUI.invInterface.ShowTarget(agent, "Attack");
                break;
            case "AllAttack":
                allAttack = true;
                interactor = interactingAgent;
                agent.commander = interactingAgent;
                interactingAgent.mainGUI.invInterface.ShowTarget(agent, "AllAttack");
                break;
            case "GoHere":
                agent.SayDialogue("WhereToStand");
                agent.commander = interactingAgent;
                interactingAgent.mainGUI.invInterface.ShowTarget(agent, "GoHere");
                break;
            case "StandGuard":
                agent.SayDialogue("WhereToStand");
                agent.commander = interactingAgent;
                interactingAgent.mainGUI.invInterface.ShowTarget(agent, "StandGuard");
                break;
            case "Identify":
                // These buttons open the use-on picker with a mode string that UseItemOnObject
                // switches on.
                agent.ShowUseOn("Identify");
                break;
            case "GiveItem":
                agent.ShowUseOn("GiveItem");
                break;
            case "OfferDrink":
                agent.ShowUseOn("OfferDrink");
                break;
            case "RemoveHelmet":
                agent.ShowUseOn("RemoveHelmet");
                break;
            case "RemoveHelmetSlaveHelmetRemover":
                // Each tool button starts a 2-second "Removing" operation using the tool from the
                // interactor's inventory. FinishedOperating frees the slave and charges the tool
                // when it ends.
                agent.StartCoroutine(agent.Operating(interactingAgent, interactingAgent.inventory.FindItem("SlaveHelmetRemover"), 2f, true, "Removing"));
                break;
            case "RemoveHelmetWrench":
                agent.StartCoroutine(agent.Operating(interactingAgent, interactingAgent.inventory.FindItem("Wrench"), 2f, true, "Removing"));
                break;
            case "RemoveHelmetSaw":
                agent.StartCoroutine(agent.Operating(interactingAgent, interactingAgent.inventory.FindItem("Saw"), 2f, true, "Removing"));
                break;
            case "ReviveTakeHealth":
                // The reviver needs at least 20 health. The revive is refused if the ghost's tile
                // or any point 0.16 units up, left, right or down overlaps a collider tagged
                // ObjectReal or Wall.
                if (interactingAgent.health < 20)
                {
                    agent.SayDialogue("CantReviveWeak");
                    agent.StopInteraction();
                    break;
                }
                bool blocked = false;
                // Each break leaves only its own loop, so the other directions are still tested
                // after a hit. A single hit anywhere is enough to block.
                Collider2D[] collidersHere = Physics2D.OverlapPointAll(agent.tr.position);
                foreach (Collider2D collider2D in collidersHere)
                {
                    if (collider2D.CompareTag("ObjectReal") || collider2D.CompareTag("Wall"))
                    {
                        blocked = true;
                        break;
                    }
                }

                // Up
                Collider2D[] collidersUp =
                    Physics2D.OverlapPointAll(new Vector2(agent.tr.position.x, agent.tr.position.y + 0.16f));
                foreach (Collider2D collider2D in collidersUp)
                {
                    if (collider2D.CompareTag("ObjectReal") || collider2D.CompareTag("Wall"))
                    {
                        blocked = true;
                        break;
                    }
                }

                // Left
                Collider2D[] collidersLeft =
                    Physics2D.OverlapPointAll(new Vector2(agent.tr.position.x - 0.16f, agent.tr.position.y));
                foreach (Collider2D collider2D in collidersLeft)
                {
                    if (collider2D.CompareTag("ObjectReal") || collider2D.CompareTag("Wall"))
                    {
                        blocked = true;
                        break;
                    }
                }

                // Right
                Collider2D[] collidersRight =
                    Physics2D.OverlapPointAll(new Vector2(agent.tr.position.x + 0.16f, agent.tr.position.y));
                foreach (Collider2D collider2D in collidersRight)
                {
                    if (collider2D.CompareTag("ObjectReal") || collider2D.CompareTag("Wall"))
                    {
                        blocked = true;
                        break;
                    }
                }

                // Down
                Collider2D[] collidersDown =
                    Physics2D.OverlapPointAll(new Vector2(agent.tr.position.x, agent.tr.position.y - 0.16f));
                foreach (Collider2D collider2D in collidersDown)
                {
                    if (collider2D.CompareTag("ObjectReal") || collider2D.CompareTag("Wall"))
                    {
                        blocked = true;
                        break;
                    }
                }

                if (!blocked)
                {
                    // The ghost's health is zeroed and then raised by half the reviver's health,
                    // and the reviver loses the same half. Both halves come from the reviver's
                    // health before its own change: 50 health gives 25 and costs 25.
                    agent.statusEffects.ReturnFromGhost();
                    agent.health = 0f;
                    agent.statusEffects.ChangeHealth((int)(interactingAgent.health / 2));
                    interactingAgent.statusEffects.ChangeHealth(-(int)(interactingAgent.health / 2));
                    agent.StopInteraction();
                    break;
                }

                agent.SayDialogue("CantReviveNoRoom");
                agent.StopInteraction();
                break;
            case "Revive":
                // Zeroing health first makes the ChangeHealth amount the restored value, which is
                // the health recorded when the agent was knocked out.
                agent.statusEffects.Resurrect();
                agent.health = 0f;
                agent.statusEffects.ChangeHealth(agent.healthBeforeKnockout);
                agent.StopInteraction();
                break;
            default:
                // Any name not listed above, such as an unhandled button, just closes the
                // interaction.
                agent.StopInteraction();
                break;
        }
    }

    /// <summary>
    /// Makes this NPC and its chunk-mates Friendly toward the player side without any dialogue.
    /// Existing Hateful, Aligned and LightAligned ties are never overwritten.
    /// </summary>
    public void BecomeFriendlyWithAlliesAllInChunk(Agent agent, Agent interactingAgent)
    {
        for (int i = 0; i < agent.gc.agentList.Count; i++)
        {
            Agent agent2 = agent.gc.agentList[i];
            bool bribedGroup = false;
            bool bribedAnother = false;
            // The only agents processed are players, agents employed by player one, and in coop
            // those employed by player two. Everyone else is skipped.
            if (agent2.isPlayer <= 0
                && agent2.employer != agent2.gc.playerAgent
                && (!agent2.gc.coopMode || agent2.employer != agent2.gc.playerAgent2))
            {
                continue;
            }

            if (agent.relationships.GetRel(agent2) != "Hateful"
                && agent.relationships.GetRel(agent2) != "Aligned"
                && agent.relationships.GetRel(agent2) != "LightAligned")
            {
                agent.relationships.SetRel(agent2, "Friendly");
                if (agent2 != interactingAgent)
                {
                    bribedGroup = true;
                }

                // The inner loop covers every agent with the NPC's startingChunk and ownerID, the
                // NPC included, and applies the same rule against overwriting stronger ties.
                for (int j = 0; j < agent.gc.agentList.Count; j++)
                {
                    Agent agent3 = agent.gc.agentList[j];
                    if (agent3.startingChunk == agent.startingChunk
                        && agent3.ownerID == agent.ownerID
                        && agent3.relationships.GetRel(agent2) != "Hateful"
                        && agent3.relationships.GetRel(agent2) != "Aligned"
                        && agent3.relationships.GetRel(agent2) != "LightAligned")
                    {
                        agent3.relationships.SetRel(agent2, "Friendly");
                        bribedAnother = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Aligns only this NPC with each player-side agent it does not hate. The group line is chosen
    /// when an agent other than the interactor was aligned.
    /// </summary>
    public void BecomeAlignedWithAllies(Agent agent, Agent interactingAgent, bool sayDialog)
    {
        bool bribedGroup = false;
        bool bribedAnother = false;
        for (int i = 0; i < agent.gc.agentList.Count; i++)
        {
            Agent agent2 = agent.gc.agentList[i];
            if (agent2.isPlayer <= 0
                && agent2.employer != agent2.gc.playerAgent
                && (!agent2.gc.coopMode || agent2.employer != agent2.gc.playerAgent2))
            {
                continue;
            }

            if (agent.relationships.GetRel(agent2) != "Hateful")
            {
                agent.relationships.SetRel(agent2, "Aligned");
                if (agent2 != interactingAgent)
                {
                    bribedGroup = true;
                }
            }
        }

        if (sayDialog)
        {
            if (bribedGroup)
            {
                agent.SayDialogue("CanPassGroup");
            }
            else
            {
                agent.SayDialogue("CanPass");
            }
        }
    }

    /// <summary>
    /// Like BecomeAlignedWithAllies, but chunk-mates sharing startingChunk and ownerID (the NPC
    /// included) also become Aligned toward each player-side agent they do not hate. The dialogue
    /// then picks among four lines from the group and protector flags.
    /// </summary>
    public void BecomeAlignedWithAlliesAllInChunk(Agent agent, Agent interactingAgent, bool sayDialog)
    {
        bool bribedGroup = false;
        bool bribedAnother = false;
        for (int i = 0; i < agent.gc.agentList.Count; i++)
        {
            Agent agent2 = agent.gc.agentList[i];
            if (agent2.isPlayer <= 0
                && agent2.employer != agent2.gc.playerAgent
                && (!agent2.gc.coopMode || agent2.employer != agent2.gc.playerAgent2))
            {
                continue;
            }

            if (agent.relationships.GetRel(agent2) != "Hateful")
            {
                agent.relationships.SetRel(agent2, "Aligned");
                if (agent2 != interactingAgent)
                {
                    bribedGroup = true;
                }

                for (int j = 0; j < agent.gc.agentList.Count; j++)
                {
                    Agent agent3 = agent.gc.agentList[j];
                    if (agent3.startingChunk == agent.startingChunk
                        && agent3.ownerID == agent.ownerID
                        && agent3.relationships.GetRel(agent2) != "Hateful")
                    {
                        agent3.relationships.SetRel(agent2, "Aligned");
                        bribedAnother = true;
                    }
                }
            }
        }

        if (sayDialog)
        {
            if (bribedGroup)
            {
                if (bribedAnother)
                {
                    agent.SayDialogue("CanPassGroupProtector");
                }
                else
                {
                    agent.SayDialogue("CanPassGroup");
                }
            }
            else if (bribedAnother)
            {
                agent.SayDialogue("CanPassProtector");
            }
            else
            {
                agent.SayDialogue("CanPass");
            }
        }
    }

    /// <summary>
    /// Aligned ties are left untouched on both sides. LightAligned or Friendly become mutual
    /// Friendly, and anything else becomes mutual Neutral. Employment is then always cleared:
    /// party, job, follow target, employer, traversable setting and kill count.
    /// </summary>
    public void LetGo(Agent agent, Agent otherAgent)
    {
        if (agent.relationships.GetRel(otherAgent) != "Aligned")
        {
            if (agent.relationships.GetRel(otherAgent) == "LightAligned"
                || agent.relationships.GetRel(otherAgent) == "Friendly")
            {
                agent.relationships.SetRel(otherAgent, "Friendly");
                otherAgent.relationships.SetRel(agent, "Friendly");
            }
            else
            {
                agent.relationships.SetRel(otherAgent, "Neutral");
                otherAgent.relationships.SetRel(agent, "Neutral");
            }
        }

        agent.relationships.LeaveParty(otherAgent);
        agent.job = string.Empty;
        agent.jobBig = string.Empty;
        agent.following = null;
        agent.employer = null;
        agent.SetTraversable(string.Empty);
        agent.killsForEmployer = 0;
    }

    /// <summary>
    /// The checks run in order: prisoners refuse, Gangbangers at or below a third of max health
    /// refuse (30 of 90 refuses), then the same follower rules as AssistMe. A price of 0 skips
    /// payment entirely.
    /// </summary>
    public void QualifyHireAsProtection(Agent agent, Agent interactingAgent, int buttonPrice)
    {
        int numFollowing = agent.FindNumFollowing(interactingAgent);
        bool canFollow = false;
        if (agent.prisoner > 0)
        {
            agent.SayDialogue("WontJoinD");
            agent.StopInteraction();
        }
        else if ((agent.agentName == "Gangbanger" || agent.agentName == "GangbangerB")
            && agent.health <= agent.healthMax / 3f)
        {
            agent.SayDialogue("WontJoinC");
            agent.StopInteraction();
        }
        else if (interactingAgent.statusEffects.hasTrait("MoreFollowers")
            && numFollowing < 3)
        {
            canFollow = true;
        }
        else if (interactingAgent.statusEffects.hasTrait("Unlikeable") 
            && !interactingAgent.statusEffects.hasTrait("Likeable")
            && !interactingAgent.statusEffects.hasTrait("NiceSmelling"))
        {
            agent.SayDialogue("WontJoinA");
            agent.StopInteraction();
        }
        else if (numFollowing < 1)
        {
            canFollow = true;
        }
        else
        {
            agent.SayDialogue("WontJoinB");
            agent.StopInteraction();
        }

        if (canFollow)
        {
            // True unless a non-zero price fails the money check. Only then do the join dialogue
            // and HireAsProtection run.
            bool moneySuccess = true;
            if (buttonPrice == 0)
            {
                moneySuccess = true;
            }
            else if (!agent.moneySuccess(buttonPrice))
            {
                agent.StopInteraction();
                moneySuccess = false;
            }

            if (moneySuccess)
            {
                agent.SayDialogue("Joined");
                agent.gc.audioHandler.Play(agent, "AgentJoin");
                HireAsProtection(agent, interactingAgent);
                agent.StopInteraction();
            }
        }
    }

    /// <summary>
    /// An existing Aligned tie is kept; otherwise the NPC becomes LightAligned with its new
    /// employer. The kill counter restarts for the new job.
    /// </summary>
    public void HireAsProtection(Agent agent, Agent interactingAgent)
    {
        if (agent.relationships.GetRel(interactingAgent) != "Aligned")
        {
            agent.relationships.SetRel(interactingAgent, "LightAligned");
        }

        agent.relationships.JoinParty(interactingAgent);
        agent.job = "Follow";
        agent.following = interactingAgent;
        agent.employer = interactingAgent;
        agent.SetTraversable(string.Empty);
        agent.killsForEmployer = 0;
    }

    /// <summary>
    /// The parameters are ordered (otherAgent, agent). Both sides become Aligned with each other,
    /// and joining the party is delayed by running joinPartyDelay on otherAgent's Relationships
    /// component.
    /// </summary>
    public void HireUnofficially(Agent otherAgent, Agent agent)
    {
        Relationships otherRels = otherAgent.GetComponent<Relationships>();
        otherRels.SetRel(agent, "Aligned");
        agent.relationships.SetRel(otherAgent, "Aligned");
        otherRels.StartCoroutine(otherRels.joinPartyDelay(agent));
    }

    /// <summary>
    /// Unlike a hire, the relationship becomes Submissive unless already Aligned, and the slave's
    /// owners are replaced by the buyer alone.
    /// </summary>
    public void PurchaseSlave(Agent agent, Agent interactingAgent)
    {
        if (agent.relationships.GetRel(interactingAgent) != "Aligned")
        {
            agent.relationships.SetRel(interactingAgent, "Submissive");
        }

        agent.relationships.JoinParty(interactingAgent);
        agent.job = "Follow";
        agent.following = interactingAgent;
        agent.employer = interactingAgent;
        agent.SetTraversable(string.Empty);
        agent.slaveOwners.Clear();
        agent.slaveOwners.Add(interactingAgent);
    }

    /// <summary>
    /// All these costs are base values that callers pass through determineMoneyCost. The slave
    /// price is 30 per difficulty step plus 30: difficulty 0 gives 30 and difficulty 1 gives 60.
    /// </summary>
    public int DetermineSlavePurchaseCost(Agent agent)
    {
        int scenarioDifficulty = agent.gc.FindScenarioDifficulty(agent);
        return 30 + (scenarioDifficulty * 30);
    }

    public int DetermineAlignWithMeCost(Agent agent)
    {
        // At difficulty 2 this gives 20 + 10 = 30, while the friends variant below gives 40 + 10 =
        // 50.
        int scenarioDifficulty = agent.gc.FindScenarioDifficulty(agent);
        return 20 + (scenarioDifficulty * 5);
    }

    public int DetermineAlignWithMeAndFriendsCost(Agent agent)
    {
        int scenarioDifficulty = agent.gc.FindScenarioDifficulty(agent);
        return 40 + (scenarioDifficulty * 5);
    }

    public int DetermineBribeCost(Agent agent)
    {
        // The only cost here that grows with the current level rather than scenario difficulty is
        // DetermineBribeCopsCost below.
        int scenarioDifficulty = agent.gc.FindScenarioDifficulty(agent);
        return 10 + (scenarioDifficulty * 15);
    }

    public int DetermineBribeCopsCost(Agent agent)
    {
        return 40 + (agent.gc.sessionDataBig.curLevel * 5);
    }

    public int DetermineBribeQuestCost(Agent agent)
    {
        int scenarioDifficulty = agent.gc.FindScenarioDifficulty(agent);
        return 40 + (scenarioDifficulty * 15);
    }

    /// <summary>
    /// The search keeps the last matching slave owned by this NPC, but stops at the first one tied
    /// to a rescue quest, so quest slaves are handed over first. Without any owned slave the NPC
    /// says so and nothing changes.
    /// </summary>
    public void GiveSlave(Agent agent, Agent interactingAgent, bool mustPay, int numFollowing, int buttonPrice, bool canFollow)
    {
        Agent slaveAgent = null;
        for (int i = 0; i < agent.gc.agentList.Count; i++)
        {
            Agent agent2 = agent.gc.agentList[i];
            if (agent2.agentName == "Slave" && agent2.slaveOwners.Contains(agent))
            {
                slaveAgent = agent2;
                if (agent2.rescueForQuest != null)
                {
                    // Take quest slaves first
                    break;
                }
            }
        }

        if (slaveAgent == null)
        {
            agent.SayDialogue("OutOfSlaves");
            agent.StopInteraction();
            return;
        }

        // MoreFollowers with fewer than 3 followers allows the deal. The Unlikeable refusal
        // applies only when paying, so a free gift ignores it, and every remaining branch allows
        // the deal.
        numFollowing = agent.FindNumFollowing(interactingAgent);
        if (interactingAgent.statusEffects.hasTrait("MoreFollowers")
            && numFollowing < 3)
        {
            canFollow = true;
        }
        else if (mustPay && interactingAgent.statusEffects.hasTrait("Unlikeable") 
                         && !interactingAgent.statusEffects.hasTrait("Likeable")
                         && !interactingAgent.statusEffects.hasTrait("NiceSmelling"))
        {
            agent.SayDialogue("WontJoinA");
            agent.StopInteraction();
        }
        else if (numFollowing < 1)
        {
            canFollow = true;
        }
        else
        {
            canFollow = true;
        }

        if (canFollow)
        {
            // The remote is built first so the slot check can test this exact item before any
            // payment or free-gift flag is recorded.
            InvItem remoteItem = new InvItem();
            remoteItem.invItemName = "SlaveHelmetRemote";
            remoteItem.invItemCount = 1;
            remoteItem.SetupDetails(false);
            bool okToContinue = true;
            if (!interactingAgent.inventory.hasEmptySlotForItem(remoteItem))
            {
                interactingAgent.SayDialogue("InventoryFull");
                okToContinue = false;
                agent.StopInteraction();
            }
            else if (!mustPay)
            {
                // One free slave per chunk: every Slavemaster in the NPC's starting chunk is
                // flagged, so asking another one in that chunk gets "GaveSlaveAlready".
                if (agent.gaveFreeSlave)
                {
                    agent.SayDialogue("GaveSlaveAlready");
                    okToContinue = false;
                    agent.StopInteraction();
                }
                else
                {
                    for (int i = 0; i < agent.gc.agentList.Count; i++)
                    {
                        Agent agent3 = agent.gc.agentList[i];
                        if (agent3.agentName == "Slavemaster" && agent3.startingChunk == agent.startingChunk)
                        {
                            agent3.gaveFreeSlave = true;
                        }
                    }
                }
            }
            else if (!agent.moneySuccess(buttonPrice))
            {
                okToContinue = false;
                agent.StopInteraction();
            }

            if (okToContinue)
            {
                // The remote is added first, then the slave's first untied SlaveHelmet gets a
                // random code in [0, 1000000000). Every untied remote in the buyer's inventory,
                // including the new one, takes that same code, which pairs them.
                interactingAgent.inventory.AddItem(remoteItem);
                foreach (InvItem invItem in slaveAgent.inventory.InvItemList)
                {
                    if (invItem.invItemName == "SlaveHelmet" && invItem.tiedToItemCode == 0)
                    {       
                        int newItemCode = UnityEngine.Random.Range(0, 1000000000);
                        invItem.tiedToItemCode = newItemCode;
                        foreach (InvItem invItem2 in interactingAgent.inventory.InvItemList)
                        {
                            if (invItem2.invItemName == "SlaveHelmetRemote" && invItem2.tiedToItemCode == 0)
                            {
                                invItem2.tiedToItemCode = newItemCode;
                            }
                        }

                        break;
                    }
                }

                agent.SayDialogue("Joined");
                agent.gc.audioHandler.Play(agent, "AgentJoin");
                // The old owners and the slave are set to mutual Neutral before PurchaseSlave
                // clears and replaces slaveOwners. Doing this afterwards would only reach the new
                // owner.
                foreach (Agent current in slaveAgent.slaveOwners)
                {
                    slaveAgent.relationships.SetRel(current, "Neutral");
                    current.relationships.SetRel(slaveAgent, "Neutral");
                }

                PurchaseSlave(slaveAgent, interactingAgent);
                // Buying a rescue target marks its quest's boughtItem.
                if (slaveAgent.rescueForQuest != null)
                {
                    slaveAgent.rescueForQuest.boughtItem = true;
                }

                agent.StopInteraction();
            }
        }
    }

    /// <summary>
    /// slaveOwners[0] is read before the list is cleared, so the slave needs at least one owner; an
    /// empty list makes the index throw. The freed agent is renamed from the "FormerSlave" name
    /// list, wanders far, and takes off its head armor.
    /// </summary>
    public void FreeSlave(Agent agent)
    {
        agent.job = string.Empty;
        agent.jobBig = string.Empty;
        agent.agentRealName = agent.gc.nameDB.GetName("FormerSlave", "Agent");
        agent.following = null;
        agent.employer = null;
        agent.SetTraversable(string.Empty);
        agent.formerSlaveOwner = agent.slaveOwners[0];
        agent.slaveOwners.Clear();
        agent.defaultGoal = "WanderFar";
        agent.modLeashes = 0;
        agent.inventory.UnequipArmorHead();
        // Only a player former owner is credited with one FreedSlave skill award.
        if (agent.formerSlaveOwner.isPlayer > 0)
        {
            agent.formerSlaveOwner.skillPoints.AddPoints("FreedSlave", 1);
        }
    }

    /// <summary>
    /// Only Gangbanger and GangbangerB quit, and only while employed, at or below a third of max
    /// health (30 when healthMax is 90), not a rescue target and not in the middle of setting new
    /// health.
    /// </summary>
    public void QuitEmploymentCheck(Agent agent)
    {
        if (agent.employer != null 
            && agent.health <= agent.healthMax / 3f
            && agent.rescueForQuest == null
            && !agent.settingNewHealth)
        {
            if (agent.agentName == "Gangbanger" || agent.agentName == "GangbangerB")
            {
                agent.SayDialogue("LetGoLowHealth");
                // LetGo is called on the agent's own agentInteractions instance, with the current
                // employer as the other side.
                agent.agentInteractions.LetGo(agent, agent.employer);
            }
        }
    }

    /// <summary>
    /// Returns true when this agent accepts the item for the given use-on mode, and false to leave
    /// it to other handlers. Effects happen only when combineType is "Combine", so other values
    /// just report acceptance.
    /// </summary>
    public bool UseItemOnObject(Agent agent, Agent interactingAgent, InvItem item, int slotNum, string combineType, string useOnType)
    {
        if (useOnType == "Identify" && agent.agentName == "Scientist")
        {
            // A syringe is identified by its first content entry and added to the shared
            // syringesIdentified list for a base price of 20. Already-known contents, or an
            // interactor with IdentifyScience, get "AlreadyIdentified" instead. A failed payment
            // still returns true.
            if (item.invItemName == "Syringe") {
                if (combineType == "Combine")
                {
                    if (!agent.gc.syringesIdentified.Contains(item.contents[0])
                        && !(interactingAgent.statusEffects.hasTrait("IdentifyScience")))
                    {
                        if (!agent.moneySuccess(agent.determineMoneyCost(20)))
                        {
                            return true;
                        }

                        agent.SayDialogue("Bought");
                        agent.gc.syringesIdentified.Add(item.contents[0]);
                    }
                    else
                    {
                        interactingAgent.SayDialogue("AlreadyIdentified");
                    }
                }
                return true;
            }

            if (item.invItemName == "Flask")
            {
                if (combineType == "Combine")
                {
                }
                
                return true;
            }
        }
        else if (useOnType == "GiveItem" && agent.employer == interactingAgent)
        {
            // Only the employer can hand over items, and only weapons, armor, head armor,
            // consumables or food. A full inventory gets the full-inventory response instead of
            // the transfer.
            if (item.invItemName != string.Empty)
            {
                if (item.isWeapon || item.isArmor || item.isArmorHead || item.itemType == "Consumable" || item.itemType == "Food")
                {
                    if (combineType == "Combine")
                    {
                        if (!agent.inventory.hasEmptySlotForItem(item))
                        {
                            agent.inventory.PlayerFullResponse(agent);
                        }
                        else
                        {
                            item.database.GiveItem(item, agent);
                        }
                    }

                    return true;
                }
            }
        }
        else if (useOnType == "OfferDrink" && agent.interactingAgent != null)
        {
            // Only a Cocktail is accepted, and it goes through the item database's GiveItem just
            // like GiveItem does.
            if (item.invItemName == "Cocktail")
            {
                if (combineType == "Combine")
                {
                    if (!agent.inventory.hasEmptySlotForItem(item))
                    {
                        agent.inventory.PlayerFullResponse(agent);
                    }
                    else
                    {
                        item.database.GiveItem(item, agent);
                    }
                }

                return true;
            }
        }
        else if (useOnType == "RemoveHelmet" && agent.agentName == "Slave")
        {
            // Any of the three helmet tools starts the same 2-second removal as the direct tool
            // buttons.
            if (item.invItemName == "SlaveHelmetRemover" || item.invItemName == "Wrench" || item.invItemName == "Saw")
            {
                if (combineType == "Combine")
                {
                    agent.StartCoroutine(agent.Operating(interactingAgent, item, 2f, true, "Removing"));
                }
                return true;
            }
        }
        else if (useOnType == "BribeQuestItem"
                 && agent.interactingAgent != null
                 && item.invItemName != string.Empty
                 && !item.questItem
                 && agent.determineMoneyCost(DetermineBribeQuestCost(agent)) <= agent.determineMoneyCost(item, item.itemValue, string.Empty))
        {
            // The item is accepted only if its value, passed through determineMoneyCost, is at
            // least the money bribe price. For a bribe of 70, an item worth 60 is rejected and
            // false is returned.
            if (combineType == "Combine")
            {
                if (!interactingAgent.inventory.hasEmptySlot())
                {
                    interactingAgent.SayDialogue("InventoryFull");
                    agent.StopInteraction();
                    return true;
                }

                foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                {
                    if (invItem.questItem)
                    {
                        agent.inventory.DestroyItem(invItem);
                        interactingAgent.inventory.AddItemAtEmptySlot(invItem, false, false);
                    }
                }

                // Stackable items that are not weapons or armor give up one unit. Anything else is
                // destroyed whole.
                if (item.stackable && item.itemType != "WeaponProjectile" && item.itemType != "WeaponMelee"
                    && !item.isArmor && !item.isArmorHead)
                {
                    interactingAgent.inventory.SubtractFromItemCount(item, 1);
                }
                else
                {
                    interactingAgent.inventory.DestroyItem(item);
                }

                agent.SayDialogue("Bought");
                agent.killForQuest.boughtItem = true;
                agent.StopInteraction();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// No bribe is needed once the NPC is Friendly, Aligned or LightAligned. Drinks cost one unit
    /// from the interactor's stack, and money stops at a failed payment without changing anything.
    /// </summary>
    public void Bribe(Agent agent, Agent interactingAgent, string bribeType, int buttonPrice)
    {
        string rel = agent.relationships.GetRel(interactingAgent);
        if (rel == "Friendly" || rel == "Aligned" || rel == "LightAligned")
        {
            agent.SayDialogue("DontNeedMoney");
            agent.StopInteraction();
            return;
        }

        bool moneySuccess = true;
        if (bribeType == "Money")
        {
            if (!agent.moneySuccess(buttonPrice))
            {
                moneySuccess = false;
                agent.StopInteraction();
            }
        }
        else if (bribeType == "Beer")
        {
            InvItem item = interactingAgent.inventory.FindItem("Beer");
            interactingAgent.inventory.SubtractFromItemCount(item, 1);
            agent.gc.audioHandler.Play(interactingAgent, "SelectItem");
        }
        else if (bribeType == "Whiskey")
        {
            InvItem item = interactingAgent.inventory.FindItem("Whiskey");
            interactingAgent.inventory.SubtractFromItemCount(item, 1);
            agent.gc.audioHandler.Play(interactingAgent, "SelectItem");
        }

        if (moneySuccess)
        {
            agent.relationships.SetRel(interactingAgent, "Friendly");
            bool bribedGroup = false;
            bool bribedAnother = false;
            // The NPC becomes Friendly toward each player-side agent, without overwriting Hateful,
            // Aligned or LightAligned ties. Chunk-mates with the same ownerID follow the same
            // rule, and unlike the AllInChunk helpers this loop skips the NPC itself.
            for (int i = 0; i < agent.gc.agentList.Count; i++)
            {
                Agent agent2 = agent.gc.agentList[i];
                if (agent2.isPlayer <= 0
                    && agent2.employer != agent2.gc.playerAgent
                    && (!agent2.gc.coopMode || agent2.employer != agent2.gc.playerAgent2))
                {
                    continue;
                }

                if (agent.relationships.GetRel(agent2) != "Hateful"
                    && agent.relationships.GetRel(agent2) != "Aligned"
                    && agent.relationships.GetRel(agent2) != "LightAligned")
                {
                    agent.relationships.SetRel(agent2, "Friendly");
                    if (agent2 != interactingAgent)
                    {
                        bribedGroup = true;
                    }

                    for (int j = 0; j < agent.gc.agentList.Count; j++)
                    {
                        Agent agent3 = agent.gc.agentList[j];
                        if (agent3 != agent
                            && agent3.startingChunk == agent.startingChunk
                            && agent3.ownerID == agent.ownerID
                            && agent3.relationships.GetRel(agent2) != "Hateful"
                            && agent3.relationships.GetRel(agent2) != "Aligned"
                            && agent3.relationships.GetRel(agent2) != "LightAligned")
                        {
                            agent3.relationships.SetRel(agent2, "Friendly");
                            bribedAnother = true;
                        }
                    }
                }
            }

            // For example, a lone player with no employed followers and another bouncer in the
            // same chunk gives bribedGroup false and bribedAnother true, so the line is
            // "CanPassProtector".
            if (bribedGroup)
            {
                if (bribedAnother)
                {
                    agent.SayDialogue("CanPassGroupProtector");
                }
                else
                {
                    agent.SayDialogue("CanPassGroup");
                }
            }
            else if (bribedAnother)
            {
                agent.SayDialogue("CanPassProtector");
            }
            else
            {
                agent.SayDialogue("CanPass");
            }

            agent.StopInteraction();
        }
    }

    public void FinishedOperating(Agent agent)
    {
        // An arrest knocks the agent out, credits the arresting agent as killer, drops health by
        // 200 and plays the effects. Both arrest links are cleared last because the lines before
        // them still read gettingArrestedByAgent.
        if (agent.operatingBarType == "Arresting")
        {
            agent.knockedOut = true;
            agent.arrested = true;
            agent.gc.tileInfo.DirtyWalls();
            agent.lastHitByAgent = agent.gettingArrestedByAgent;
            agent.justHitByAgent2 = agent.gettingArrestedByAgent;
            agent.healthBeforeKnockout = agent.health;
            agent.deathMethod = "Arrested";
            agent.deathKiller = agent.gettingArrestedByAgent.agentName;
            agent.statusEffects.ChangeHealth(-200f);
            agent.gc.ScreenShake(0.25f, 160, new Vector2(0, 0), agent.gettingArrestedByAgent);
            agent.gc.audioHandler.Play(agent.gettingArrestedByAgent, "AgentArrest");
            agent.gc.playerControl.Vibrate(agent.gettingArrestedByAgent.isPlayer, 0.15f, 0.2f);
            agent.gc.playerControl.Vibrate(agent.isPlayer, 0.15f, 0.2f);
            agent.gettingArrestedByAgent.arrestingAgent = null;
            agent.gettingArrestedByAgent = null;
            agent.agentHitboxScript.SetWBSprites();
            agent.StopInteraction();
            return;
        }
        else
        {
            switch (agent.agentName)
            {
                // The operator becomes Friendly unless already Aligned. Every owner spawns a
                // danger, hates the slave at hateLimit and is set Neutral by it, and owners with
                // line of sight also hate the operator.
                case "Slave":
                    agent.SayDialogue("LetGo");
                    if (agent.relationships.GetRel(agent.operatingAgent) != "Aligned")
                    {
                        agent.relationships.SetRel(agent.operatingAgent, "Friendly");
                    }

                    foreach (Agent slaveOwner in agent.slaveOwners)
                    {
                        if (slaveOwner.movement.HasLOSObjectNormal(agent.operatingAgent))
                        {
                            slaveOwner.relationships.SetRel(agent.operatingAgent, "Hateful");
                            slaveOwner.relationships.SetRelHate(agent.operatingAgent, Relationships.hateLimit);
                        }
                        slaveOwner.gc.spawnerMain.SpawnDanger(slaveOwner, "Targeted", "Huge", agent);
                        slaveOwner.relationships.SetRel(agent, "Hateful");
                        slaveOwner.relationships.SetRelHate(agent, Relationships.hateLimit);
                        agent.relationships.SetRel(slaveOwner, "Neutral");
                    }

                    // FreeSlave runs after the owner loop because it records the first owner and
                    // then clears the list.
                    FreeSlave(agent);
                    foreach (InvItem invItem in agent.inventory.InvItemList.ToArray())
                    {
                        if (invItem.invItemName == "SlaveHelmet")
                        {
                            agent.inventory.DropItem(invItem);
                        }
                    }

                    
                    // The tool cost matches the button text: a remover is kept, a Saw loses 1 and
                    // a Wrench loses 30 from its count.
                    if (agent.operatingItem.invItemName == "SlaveHelmetRemover")
                    {
                        // Keep
                    }
                    else if (agent.operatingItem.invItemName == "Saw")
                    {
                        agent.operatingAgent.inventory.SubtractFromItemCount(agent.operatingItem, 1);
                    }
                    else if (agent.operatingItem.invItemName == "Wrench")
                    {
                        agent.operatingAgent.inventory.SubtractFromItemCount(agent.operatingItem, 30);
                    }

                    agent.operatingAgent.skillPoints.AddPoints("RemoveSlaveHelmetPoints");
                    agent.StopInteraction();
                    break;
            }

            return;
        }
    }

    /// <summary>
    /// Must be started as a coroutine. After 0.1 seconds, each non-player owner that can see
    /// otherAgent and is not Aligned with it turns Hateful, with hate set to hateLimit.
    /// </summary>
    public System.Collections.IEnumerator OwnCheckSlaveOwners(Agent agent, Agent otherAgent)
    {
        yield return new WaitForSeconds(0.1f);
        foreach (Agent current in agent.slaveOwners)
        {
            if (current.movement.HasLOSObjectNormal(otherAgent)
                && current.isPlayer == 0
                && current.relationships.GetRel(otherAgent) != "Aligned")
            {
                current.relationships.SetRel(otherAgent, "Hateful");
                current.relationships.SetRelHate(otherAgent, Relationships.hateLimit);
            }
        }
    }
}
