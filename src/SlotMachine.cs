/*
 * A slot machine that takes a stake of 5, 20 or 50, pays twice the stake on a win, and pays out of
 * its own money. An agent standing next to it gets the play buttons. Hacking from afar runs a
 * 2-second Operating and then offers a one-time odds boost. A play counter shared by all slot
 * machines turns every slot machine non-functional once it reaches a limit rolled at Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class SlotMachine : ObjectReal
{
    /// <summary>
    /// This counter is static, so plays on any slot machine count toward the same limit. Each
    /// machine's Start resets it to 0 and rerolls the limit as an integer from 7 to 10, since Range
    /// excludes its upper bound.
    /// </summary>
    private static int numPlays = 0;
    private static int numPlaysPossible;
    /// <summary>
    /// This value is added to the win chance; it is 0 until the hack button sets it to 15.
    /// </summary>
    private int advantage;

    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        faceAwayFromWalls = true;
        fourDirection = true;
        damageThreshold = 30;
        hackable = true;
        pickUppable = true;
        customShadow = true;
    }

	// Use this for initialization
	protected override void Start () {
		base.Start();

        numPlays = 0;

        numPlaysPossible = UnityEngine.Random.Range(7, 11);
	}

    public override void Interact(Agent agent)
    {
        base.Interact(agent);
        if (!isBroken())
        {
            ShowObjectButtons();
        }
    }

    public override void InteractFar(Agent agent)
    {
        base.InteractFar(agent);

        if (!isBroken())
        {
            StartCoroutine(Operating(interactingAgent, interactingAgent.interactingUsingItem, 2, false, "Hacking"));
        }
    }

    public override void FinishedOperating()
    {
        if (interactingAgent.interactionHelper.interactingFar)
        {
            ShowObjectButtons();
        }
    }

    public override void DetermineButtons()
    {
        base.DetermineButtons();

        if (interactingAgent.interactionHelper.interactingFar)
        {
            buttons.Add("IncreaseSlotMachineOdds"); 
        }
        else
        {
            // Names and prices are added in matching order, so each play button sits at the same
            // index as its price.
            buttons.Add("Play5");
            buttonPrices.Add(5);

            buttons.Add("Play20");
            buttonPrices.Add(20);

            buttons.Add("Play50");
            buttonPrices.Add(50);
        }

    }

    public override void PressedButton(string buttonText, int buttonPrice)
    {
        base.PressedButton(buttonText, buttonPrice);
        switch (buttonText)
        {
            case "Play5":
                Gamble(5);
                break;

            case "Play20":
                Gamble(20);
                break;

            case "Play50":
                Gamble(50);
                break;

            case "IncreaseSlotMachineOdds":
                advantage = 15;
                hackable = false;
                StopInteraction();
                break;

            default:
                StopInteraction();
                break;
        }
    }

    public void Gamble(int gambleAmt)
    {
        // When moneySuccess reports false, the play ends before the machine's money or the play
        // counter changes.
        if(moneySuccess(gambleAmt) == false)
        {
            StopInteraction();
            return;
        }

        objectInvDatabase.money.invItemCount += gambleAmt;

        // The chance passed to gc.percentChance is 48, plus 15 if hacked, plus 10, 20 and 30 for
        // each clover type held. Example: a hacked machine and a FourLeafClover give 48 + 15 + 10
        // = 73.
        int randNum = 48;

        randNum += advantage;

        if (interactingAgent.inventory.HasItem("FourLeafClover"))
        {
            randNum += 10;
        }

        if (interactingAgent.inventory.HasItem("FiveLeafClover"))
        {
            randNum += 20;
        }

        if (interactingAgent.inventory.HasItem("SixLeafClover"))
        {
            randNum += 30;
        }

        bool wonMoney = gc.percentChance(randNum);

        if (wonMoney)
        {
            // On a win the agent receives double the stake, and the same amount is subtracted from
            // the machine's money, so a 20 play pays 40.
            interactingAgent.inventory.AddItem("Money", gambleAmt * 2);
            objectInvDatabase.SubtractFromItemCount(objectInvDatabase.money, gambleAmt * 2);
            interactingAgent.SayDialogue("SlotMachineWon");
            animator.Play("MachineOperate", -1, 0f);
            gc.audioHandler.Play(this, "Win");
            StopInteraction();
        }
        else
        {
            interactingAgent.SayDialogue("SlotMachineLost");
            gc.audioHandler.Play(this, "Fail");
            StopInteraction();
        }

        // Wins and losses both count toward the shared limit.
        numPlays++;

        if(numPlays >= numPlaysPossible)
        {
            foreach (KeyValuePair<int, ObjectReal> pair in gc.objectRealDic)
            {
                ObjectReal objectScript = pair.Value;
                if (objectScript.objectName == "SlotMachine")
                {
                    objectScript.functional = false;
                }
            }
        }
    }

    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);
        if (damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
    }

}
