using System.Collections.Generic;
using UnityEngine;

// An agent's mind. Goals holds what it is doing, the first goal first: "Battle" or "Flee" against its
// opponent (an agent it hates, or the one its employer set it on), "DoJob" for a job given by an
// employer (Follow, GoHere, StandGuard, Attack), else its defaultGoal. A computer-run agent acts on
// its goal: it walks toward or away from its opponent, fights it with the equipped weapon, follows
// its employer or goes where it was sent. active is false while the agent is dead.
public class Brain : MonoBehaviour
{
	GameController gc;
	public Agent agent;
	public bool active = true;
	public List<Goal> Goals = new List<Goal>();
	public float thinkTime = 0.25f;
	public float thinkTimer;
	public float sightRange = 10f;
	public float meleeRange = 0.8f;
	bool moving;

	void Awake ()
	{
		gc = GameController.gameController;
		agent = GetComponent<Agent> ();
		if (Goals.Count == 0)
			Goals.Add (new Goal ("Idle"));
	}

	void Update ()
	{
		if (agent == null)
			return;
		active = !agent.dead;
		if (!active) {
			Stop ();
			return;
		}
		if (agent.pathfindingAI != null && agent.pathfindingAI.rePath) {
			agent.pathfindingAI.rePath = false;
			thinkTimer = 0f;
		}
		thinkTimer -= Time.deltaTime;
		if (thinkTimer <= 0f) {
			thinkTimer = thinkTime;
			Think ();
		}
		if (agent.isPlayer == 0 || agent.outOfControl)
			Act ();
	}

	// Picks the goal from the agent's foes and job.
	public void Think ()
	{
		if (agent == null || agent.dead)
			return;
		string goal;
		Agent foe = null;
		if ((agent.isPlayer == 0 || agent.outOfControl) && !agent.objectAgent)
			foe = FindOpponent ();
		if (foe != null) {
			agent.opponent = foe;
			bool canFlee = !agent.wontFlee && agent.employer == null && !agent.objectAgent;
			goal = (canFlee && agent.health < agent.healthMax * 0.25f) ? "Flee" : "Battle";
		} else {
			if (agent.isPlayer == 0)
				agent.opponent = null;
			goal = agent.job != string.Empty ? "DoJob" : agent.defaultGoal;
			if (string.IsNullOrEmpty (goal))
				goal = "Idle";
		}
		SetGoal (goal);
	}

	public void SetGoal (string goalName)
	{
		if (Goals.Count == 0)
			Goals.Add (new Goal (goalName));
		else if (Goals [0].goalName != goalName)
			Goals [0] = new Goal (goalName);
		agent.mostRecentGoal = goalName;
	}

	// The opponent: the target of an attack job, else the nearest agent in sight that it hates.
	Agent FindOpponent ()
	{
		if (agent.job == "Attack" && agent.assignedAgent != null && !agent.assignedAgent.dead && !agent.assignedAgent.ghost)
			return agent.assignedAgent;
		if (agent.relationships == null)
			return null;
		Agent best = null;
		float bestDistance = sightRange;
		for (int i = 0; i < gc.agentList.Count; i++) {
			Agent other = gc.agentList [i];
			if (other == null || other == agent || other.dead || other.ghost || other.invisible || other.objectAgent)
				continue;
			float distance = Vector2.Distance (agent.tr.position, other.tr.position);
			if (distance >= bestDistance)
				continue;
			if (agent.relationships.GetRel (other) != "Hateful")
				continue;
			if (agent.movement != null && !agent.movement.HasLOSObjectNormal (other))
				continue;
			best = other;
			bestDistance = distance;
		}
		return best;
	}

	// Carries out the first goal.
	void Act ()
	{
		if (agent.objectAgent || agent.frozen || agent.sleeping || agent.tripped || agent.knockedOut || agent.arrested || agent.tempDontMove
		    || agent.isOperating || (agent.movement != null && agent.movement.knockBackTime > 0f)) {
			Stop ();
			return;
		}
		string goal = Goals.Count > 0 ? Goals [0].goalName : "Idle";
		if (goal == "Battle" && agent.opponent != null) {
			Battle (agent.opponent);
		} else if (goal == "Flee" && agent.opponent != null) {
			MoveTo (agent.tr.position + (agent.tr.position - agent.opponent.tr.position), 0f);
		} else if (goal == "DoJob") {
			if (agent.job == "Follow" && agent.following != null)
				MoveTo (agent.following.tr.position, 1.28f);
			else if (agent.job == "CauseRuckus" && agent.assignedPos != Vector3.zero)
				CauseRuckus ();
			else if ((agent.job == "GoHere" || agent.job == "StandGuard" || agent.job == "Attack") && agent.assignedPos != Vector3.zero)
				MoveTo (agent.assignedPos, 0.32f);
			else
				Stop ();
		} else {
			Stop ();
		}
	}

	void Battle (Agent foe)
	{
		InvItem weapon = agent.inventory != null ? agent.inventory.equippedWeapon : null;
		float distance = Vector2.Distance (agent.tr.position, foe.tr.position);
		if (agent.movement != null)
			agent.movement.RotateToObject (foe.go);
		if (weapon != null && weapon.itemType == "WeaponProjectile") {
			if (agent.combat != null && agent.combat.canSee && agent.combat.inGunRange) {
				Stop ();
				if (agent.gun != null)
					agent.gun.CheckAttack (false);
			} else {
				MoveTo (foe.tr.position, 0f);
			}
		} else if (distance > meleeRange) {
			MoveTo (foe.tr.position, meleeRange * 0.75f);
		} else {
			Stop ();
			if (agent.melee != null && agent.weaponCooldown <= 0f)
				agent.melee.Attack (foe);
		}
	}

	// Make a Scene: goes to the spot it was sent to, shouts there to draw the people about (a
	// distraction, as a television's noise is), then follows its employer again.
	void CauseRuckus ()
	{
		MoveTo (agent.assignedPos, 0.32f);
		if (Vector2.Distance (agent.tr.position, agent.assignedPos) > 0.32f)
			return;
		agent.SayDialogue ("Ruckus");
		gc.spawnerMain.SpawnNoise (agent.tr.position, 3f, agent, "Attract", agent).distraction = true;
		agent.job = "Follow";
		agent.assignedPos = Vector3.zero;
	}

	// Walks toward pos until within stopDistance of it (0 walks on).
	void MoveTo (Vector3 pos, float stopDistance)
	{
		Vector2 toPos = pos - agent.tr.position;
		if (stopDistance > 0f && toPos.magnitude <= stopDistance) {
			Stop ();
			return;
		}
		if (agent.rb == null || toPos.sqrMagnitude < 0.0001f)
			return;
		float runSpeed = agent.speed * ((agent.alwaysRun || agent.tempRun) ? 1.5f : 1f);
		agent.rb.velocity = toPos.normalized * runSpeed;
		agent.playerDir = agent.movement != null ? agent.movement.FindAngle8Dir (Mathf.Atan2 (toPos.y, toPos.x) * Mathf.Rad2Deg) : agent.playerDir;
		agent.walking = true;
		agent.pathing = 1;
		moving = true;
	}

	void Stop ()
	{
		if (!moving)
			return;
		moving = false;
		agent.walking = false;
		agent.pathing = 0;
		if (agent.rb != null)
			agent.rb.velocity = Vector2.zero;
	}
}
