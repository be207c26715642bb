/*
 * Trap hands the agent who set the trap off to Crush, which does the work. Crush first gathers the
 * agents inside the tile's square, then credits and damages each one, makes a noise and, when
 * someone set it off, shakes the screen. The crushing flag, cleared only by the Rise coroutine,
 * keeps the trap idle until it has risen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A floor trap that slams down on its tile: every agent standing under it (within crushRange)
/// takes a killing blow credited to the agent who set it off. It rises again after 1 second.
/// </summary>
public class Crusher : ObjectReal
{
	public bool crushing;
	public float crushRange = 0.48f;

	protected override void Awake()
	{
		base.Awake();
		objectName = "Crusher";
		OnFloor = true;
		interactable = false;
		hackable = true;
		noInterest = true;
		cantBeDestroyed = true;
		fireProof = true;
		hazardDamage = 200;
		hazardType = "Crusher";
	}

	public override void Trap(Agent myAgent)
	{
		base.Trap(myAgent);
		Crush(myAgent);
	}

	public void Crush(Agent causerAgent)
	{
		// Triggers that arrive during that second, or after the trap is destroyed, are ignored.
		if (crushing || destroyed || destroying)
			return;
		crushing = true;
		gc.audioHandler.Play(this, "Crusher");
		List<Agent> victims = new List<Agent>();
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent victim = gc.agentList[i];
			if (victim.dead || victim.ghost || victim.objectAgent)
				continue;
			// The test is a square, not a circle: an agent offset by (0.4, 0.4) is about 0.57 away
			// but is still hit.
			if (Mathf.Abs(victim.tr.position.x - tr.position.x) <= crushRange && Mathf.Abs(victim.tr.position.y - tr.position.y) <= crushRange)
				victims.Add(victim);
		}
		for (int i = 0; i < victims.Count; i++)
		{
			Agent victim = victims[i];
			victim.deathMethod = "Crusher";
			victim.deathMethodObject = objectName;
			// A crush the victim set off on itself, or one with no causer, is credited to
			// "Nature".
			if (causerAgent != null && causerAgent != victim)
			{
				victim.lastHitByAgent = causerAgent;
				victim.deathKiller = causerAgent.agentName;
			}
			else
			{
				victim.deathKiller = "Nature";
			}
			victim.statusEffects.ChangeHealth(-hazardDamage, this);
		}
		gc.spawnerMain.SpawnNoise(tr.position, 2f, this, "Normal", causerAgent);
		if (causerAgent != null)
			gc.ScreenShake(0.25f, 160f, Vector2.zero, causerAgent);
		StartCoroutine(Rise());
	}

	IEnumerator Rise()
	{
		yield return new WaitForSeconds(1f);
		crushing = false;
	}
}
