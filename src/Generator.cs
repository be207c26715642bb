/*
 * Makes a generator that explodes either after wrench tampering or after heavy damage. Tampering
 * sets a 10-second timer that Update counts down, while Countdown shows the remaining seconds once
 * a second. A hit of 15 or more starts a 3-second flashing warning, and a hit of 30 or more
 * destroys it at once. The last damager or tamperer is stored and credited with the big explosion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Generator : ObjectReal
{
    /// <summary>
    /// Updated on every hit and by tampering, so the explosion is credited to whoever touched it
    /// last.
    /// </summary>
    private PlayfieldObject savedDamagerObject;
    private float animationCountdown;

	protected override void Awake()
	{
		base.Awake();

        damageThreshold = 30;
        noDestroySound = true;
        customShadow = true;
        fireProof = true;
	}

    public override void Interact(Agent agent)
    {
        base.Interact(agent);

        // While a countdown or warning is running, interaction is refused.
        if (timer > 0 || startedFlashing)
        {
            StopInteraction();
        }
        else
        {
            ShowObjectButtons();
        }
    }

    public override void DetermineButtons()
    {
        base.DetermineButtons();

        // Without a wrench, no button is added and the agent says a refusal line instead.
        if (interactingAgent.inventory.HasItem("Wrench"))
        {
            buttons.Add("UseWrenchToDetonate");
        }
        else
        {
            interactingAgent.SayDialogue("CantOperateGenerator");
        }
    }

    public override void PressedButton(string buttonText, int buttonPrice)
    {
        base.PressedButton(buttonText, buttonPrice);

        switch (buttonText)
        {
            case "UseWrenchToDetonate":
                // Operates for 2 with the wrench under the "Tampering" label, then continues in
                // FinishedOperating.
                StartCoroutine(Operating(interactingAgent, interactingAgent.inventory.FindItem("Wrench"), 2, true, "Tampering"));
                break;
            default:
                StopInteraction();
                break;
        }
    }

    public override void FinishedOperating()
    {
        switch (operatingItem.invItemName)
        {
            case "Wrench":
                // Starts a 10-second fuse. timer drives the explosion in Update, while
                // timeCountdownClock only drives the on-screen numbers.
                timer = 10;
                timeCountdownClock = (int)timer;
                // Calls Countdown after 0.01 seconds, then once a second.
                InvokeRepeating("Countdown", 0.01f, 1);
                interactable = false;
                savedDamagerObject = interactingAgent;
                // Tampering costs 30 from the wrench's count.
                interactingAgent.inventory.SubtractFromItemCount(interactingAgent.inventory.FindItem("Wrench"), 30);
                operatingAgent.skillPoints.AddPoints("TamperGeneratorPoints");
                gc.playerAgent.checkUseWithItemsAgain = true;
                StopInteraction();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows 10, 9, and so on down to 1. After showing 1, the clock reaches 0 and the repeating
    /// call is cancelled.
    /// </summary>
    public void Countdown()
    {
        string tempCountdownString = timeCountdownClock + "";
        gc.spawnerMain.SpawnStatusText(this, "NPCHealthDown", tempCountdownString);
        this.timeCountdownClock--;
        if (timeCountdownClock == 0)
        {
            // CancelInvoke with no argument cancels every pending Invoke on this component.
            CancelInvoke();
        }
    }

	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
        base.DamagedObject(damagerObject, damageAmount);

        savedDamagerObject = damagerObject;
        // The flashing warning starts at most once, since startedFlashing blocks it from starting
        // again.
        if (damageAmount >= 15 && !startedFlashing)
        {
            StartCoroutine(AboutToExplode());
        }

        if (damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
	}

    public override void DestroyMe3()
    {
        // Runs as part of destruction and spawns a big explosion credited to the stored damager.
        gc.spawnerMain.SpawnExplosion(savedDamagerObject, tr.position, "Big");
    }

    public override bool playerHasUsableItem(InvItem myItem)
    {
        // The wrench only counts as usable while no fuse or warning is active.
        if (myItem.invItemName == "Wrench" && timer == 0 && !startedFlashing)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Flashes, makes noise, smokes and plays the warning animation. It is removed as an object
    /// agent. After 3 seconds it explodes unless it is already being destroyed.
    /// </summary>
    public IEnumerator AboutToExplode()
    {
        interactable = false;
        startedFlashing = true;
        objectSprite.flashingRepeatedly = true;
        gc.spawnerMain.SpawnNoise(tr.position, 1, null, null, lastHitByAgent);
        gc.OwnCheck(lastHitByAgent, go, "Normal", 0);
        Vector3 particlePosition = new Vector3(tr.position.x, tr.position.y + 0.36f, tr.position.z);
        attachedParticleEffect = gc.spawnerMain.SpawnParticleEffect("Smoke", particlePosition, 0f).GetComponent<ParticleEffect>();
        animator.Play("MachineGoingToExplode", -1, 0f);
        RemoveObjectAgent();
        cantMakeFollowersAttack = true;

        yield return new WaitForSeconds(3);
        if (destroying == false)
        {

            DestroyMe(savedDamagerObject);
        }
    }

    /// <summary>
    /// Alternates between the two generator sprites every 0.5 seconds. It runs only while the
    /// generator is active, not being destroyed, and still in its original location.
    /// </summary>
    public void AnimationSequence()
    {
        if (!this.destroying && activeObject && !this.notInOriginalLocation)
        {
            this.animationCountdown -= Time.deltaTime;
            if (this.animationCountdown <= 0)
            {
                if (spr.CurrentSprite.name == "Generator")
                {
                    spr.SetSprite("Generator2");
                }
                else
                {
                    spr.SetSprite("Generator");
                }
                objectSprite.RefreshRenderer();
                this.animationCountdown = 0.5f;
            }
        }
    }

    void Update()
    {
        AnimationSequence();

        if (timer > 0)
        {
            timer -= Time.deltaTime;

            // The fuse ends the same way as damage, through DestroyMe with the stored damager.
            if (timer <= 0)
            {
                DestroyMe(savedDamagerObject);
            }
        }
    }
}
