/*
 * Makes a floor grate that lets bullets and melee pass. It loops a fire cycle of 3 seconds
 * burning, then 3 seconds off, while a danger marker warns agents without making them flee. TurnOn
 * starts the coroutine and spawns the danger, and TurnOff stops the coroutine and destroys the
 * danger. Trap uses the pair to restart the cycle.
 */
using UnityEngine;
using System.Collections;
using Pathfinding;

public class FlameGrate : ObjectReal
{
	public int state;
	public Fire myFire;

	protected override void Awake()
	{
		base.Awake();

		OnFloor = true;
		interactable = false;
		bulletsCanPass = true;
        meleeCanPass = true;
		damageAccumulates = false;
        noInterest = true;
        noLight = true;
        fireProof = true;
        damageAccumulates = false;
        noShadow = true;
	}

	protected override void Start ()
	{
		base.Start();

		TurnOn();
	}

	public override void Trap(Agent myAgent)
	{
		base.Trap(myAgent);

        TurnOff();
        TurnOn();
	}

	public override void Interact(Agent agent)
	{
		base.Interact(agent);

	}

    /// <summary>
    /// functional is only rechecked between full cycles, so a cycle that has started always
    /// finishes. While the object is inactive, the loop waits one frame at a time.
    /// </summary>
    IEnumerator FireCycle()
    {
        while (functional)
        { 
            if (activeObject)
            {
                state = 1;
                Operate(null);
                yield return new WaitForSeconds(3f);
                state = 0;
                StopFire();
                yield return new WaitForSeconds(3f);
            }
            else
            {
                yield return null;
            }
        }
    }

    public void TurnOn()
    {
        // Started by name, because StopCoroutine with a string only stops coroutines that were
        // started with that string.
        StartCoroutine("FireCycle");
        Danger tempDanger = gc.spawnerMain.SpawnDanger(this, "Major", "Normal");
        tempDanger.noFlee = true;
    }

    public void TurnOff()
    {
        StopCoroutine("FireCycle");
        // Destroys the base danger field, which is set elsewhere.
        danger.DestroyMe(false);
    }

	public void Operate(Agent myAgent)
	{
		// Keeps a reference to the spawned fire so StopFire can remove it.
		myFire = gc.spawnerMain.SpawnFire(this, tr.position);
	}

	public void StopFire()
	{
        if (myFire != null)
        {
            // mustDestroy is set before DestroyMe is called.
            myFire.mustDestroy = true;
            myFire.DestroyMe();
        }
	}
}
