using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A pit in the floor (an open trap door). An agent that walks onto it falls: it counts in
/// agentsInHole while falling, then dies and vanishes. Its noWalkZone child keeps pathfinding
/// agents away from it.
/// </summary>
public class Hole : PlayfieldObject
{
	public int agentsInHole;
	public NoWalkZone noWalkZone;
	public BoxCollider2D holeCollider;
	public float fallTime = 0.5f;
	public List<Agent> fallingAgents = new List<Agent>();

	protected override void Awake()
	{
		base.Awake();
		playfieldObjectType = "Hole";
		objectName = "Hole";
		if (gameObject.tag == "Untagged" || string.IsNullOrEmpty(gameObject.tag))
			gameObject.tag = "Hole";
		holeCollider = GetComponent<BoxCollider2D>();
		if (holeCollider == null)
		{
			holeCollider = gameObject.AddComponent<BoxCollider2D>();
			holeCollider.size = new Vector2(0.64f, 0.64f);
		}
		holeCollider.isTrigger = true;
		noWalkZone = GetComponentInChildren<NoWalkZone>(true);
		if (noWalkZone == null)
		{
			GameObject zone = new GameObject("NoWalkZone");
			zone.transform.SetParent(transform);
			zone.transform.localPosition = Vector3.zero;
			noWalkZone = zone.AddComponent<NoWalkZone>();
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		Agent fallingAgent = other.GetComponent<Agent>();
		if (fallingAgent == null || !IsOverHole(fallingAgent.transform.position))
			return;
		FallIn(fallingAgent);
	}

	void OnTriggerStay2D(Collider2D other)
	{
		OnTriggerEnter2D(other);
	}

	/// <summary>
	/// Whether position lies on the pit itself (the hole's own box, not the wider no-walk zone
	/// whose trigger messages also reach this object).
	/// </summary>
	public bool IsOverHole(Vector3 position)
	{
		Vector3 scale = tr.localScale;
		float halfX = holeCollider.size.x * Mathf.Abs(scale.x) / 2f;
		float halfY = holeCollider.size.y * Mathf.Abs(scale.y) / 2f;
		return Mathf.Abs(position.x - tr.position.x) <= halfX && Mathf.Abs(position.y - tr.position.y) <= halfY;
	}

	public void FallIn(Agent fallingAgent)
	{
		if (fallingAgent.dead || fallingAgent.ghost || fallingAgent.objectAgent || fallingAgents.Contains(fallingAgent))
			return;
		fallingAgents.Add(fallingAgent);
		agentsInHole++;
		StartCoroutine(Falling(fallingAgent));
	}

	IEnumerator Falling(Agent fallingAgent)
	{
		fallingAgent.fellInHole = true;
		if (fallingAgent.rb != null)
			fallingAgent.rb.velocity = Vector2.zero;
		gc.audioHandler.Play(fallingAgent, "FallInHole");
		yield return new WaitForSeconds(fallTime);
		if (fallingAgent != null)
		{
			fallingAgent.deathMethod = "FellInHole";
			if (fallingAgent.lastHitByAgent != null)
				fallingAgent.deathKiller = fallingAgent.lastHitByAgent.agentName;
			else
				fallingAgent.deathKiller = "Nature";
			fallingAgent.statusEffects.ChangeHealth(-fallingAgent.healthMax - 200f, this);
			fallingAgent.statusEffects.Disappear();
			fallingAgent.tr.position = tr.position;
		}
		fallingAgents.Remove(fallingAgent);
		agentsInHole--;
	}

	void OnDisable()
	{
		// A closed hole lets go of whoever was still counted as falling.
		fallingAgents.Clear();
		agentsInHole = 0;
	}
}
