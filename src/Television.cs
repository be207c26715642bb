/*
 * A television that is hacked from afar with a 2-second Operating run, after which it offers to
 * raise its volume or explode. The volume option runs a coroutine that spawns four Attract noises
 * one second apart, and the explosion is credited to the interacting agent. Each frame, Update
 * drives a two-sprite flicker that swaps every 0.1 seconds. The flicker stops if the set faces
 * north, is being destroyed, is inactive or has been moved.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using InControl;

public class Television : ObjectReal
{
    private bool isHighVolume;

    protected override void Awake()
    {
        base.Awake();
        shiftTowardWalls = true;
        faceAwayFromWalls = true;
        fourDirection = true;
        shiftAmountEW = 0.2f;
        shiftAmountN = 0.36f;
        interactable = false;
        hackable = true;
        pickUppable = true;
        damageThreshold = 15;
        customShadow = true;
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
        // The buttons only open when the finished operation was started from a distance.
        if (interactingAgent.interactionHelper.interactingFar)
        {
            ShowObjectButtons();
        }
    }

    public override void DetermineButtons()
    {
        base.DetermineButtons();

        // IncreaseVolume is hidden while a volume run is in progress, so two runs cannot be
        // started from the menu at once.
        if (isHighVolume == false)
        {
            buttons.Add("IncreaseVolume");
        }

        buttons.Add("BlowUpTelevision");

    }

    public override void PressedButton(string buttonText)
    {
        base.PressedButton(buttonText);
        switch (buttonText)
        {
            case "IncreaseVolume":
                StartCoroutine(HighVolume());
                gc.spawnerMain.SpawnStateIndicator(this, "HighVolumeRepeating");
                StopInteraction();
                break;

            case "BlowUpTelevision":
                gc.spawnerMain.SpawnExplosion(interactingAgent, tr.position, "Normal");
                StopInteraction();
                break;

            default:
                StopInteraction();
                break;
        }
    }

    IEnumerator HighVolume()
    {
        isHighVolume = true;
        gc.audioHandler.Play(this, "HighVolume");

        for (int i = 0; i < 4; i++)
        {
            // A noise is spawned only while the set is functional and not destroyed, but the loop
            // keeps waiting, so the run always lasts about four seconds.
            if (functional == true && destroyed == false)
            {
                float xPos = 0f;
                float yPos = 0f;
                // The noise is placed 0.32 toward the facing side; any other direction leaves it
                // at the centre.
                switch (direction)
                {
                    case "N":
                        yPos = 0.32f;
                        break;
                    case "S":
                        yPos = -0.32f;
                        break;
                    case "E":
                        xPos = 0.32f;
                        break;
                    case "W":
                        xPos = -0.32f;
                        break;
                }

                Noise myNoise = gc.spawnerMain.SpawnNoise(new Vector3(tr.position.x + xPos, tr.position.y + yPos, tr.position.z), 3f, this, "Attract");
                myNoise.distraction = true;
            }
            yield return new WaitForSeconds(1f);

        }

        // Switches off any state indicator and clears isHighVolume, so the IncreaseVolume button
        // shows again.
        if(stateIndicator != null)
        {
            stateIndicator.StateIndicatorOff();
        }
        isHighVolume = false;    
    }


    /// <summary>
    /// This is the time left before the next sprite swap; because it starts at 0, the first
    /// eligible frame swaps at once.
    /// </summary>
    private float animationCountdown = 0;
    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);
        if(damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
    }

    public void AnimationSequence()
    {
        if (destroying == false && direction != "N" && activeObject == true && notInOriginalLocation == false)
        {
            animationCountdown -= Time.deltaTime;
            if (animationCountdown <= 0)
            {
                string myEnd = string.Empty;
                // East and west use an E or W sprite suffix, while south uses the bare name.
                // Example: facing E alternates TelevisionE and TelevisionE2.
                if (direction == "E" || direction == "W")
                {
                    myEnd = direction;
                }

                if (spr.CurrentSprite.name == "Television" + myEnd)
                {
                    spr.SetSprite("Television" + myEnd + "2");
                }
                else
                {
                    spr.SetSprite("Television" + myEnd);
                }
                objectSprite.RefreshRenderer();

                animationCountdown = 0.1f;
            }
        }
    }

    void Update()
    {
        AnimationSequence();
    }
}
