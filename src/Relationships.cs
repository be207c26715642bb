using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An agent's relationships with every other agent, keyed by the other agent's UID. Every agent in
/// gc.agentList gets an entry on both sides when this component starts, and any agent met later
/// gets one when it is first asked about. Hate of 5 or more makes an agent Hateful; friends and
/// followers take three strikes before they turn.
/// </summary>
public class Relationships : MonoBehaviour
{
	GameController gc;
	public Agent agent;

	public List<Relationship> RelList = new List<Relationship>();
	public Dictionary<int, Relationship> RelDic = new Dictionary<int, Relationship>();

	public const int hateLimit = 5;
	public const int strikeLimit = 3;

	void Awake()
	{
		gc = GameController.gameController;
		agent = GetComponent<Agent>();
	}

	void Start()
	{
		if (agent == null)
			agent = GetComponent<Agent>();
		SetupRelationships();
	}

	/// <summary>
	/// Makes sure this agent and every agent in gc.agentList know each other.
	/// </summary>
	public void SetupRelationships()
	{
		if (gc == null || gc.agentList == null)
			return;
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent other = gc.agentList[i];
			if (other == null || other == agent)
				continue;
			FindRel(other);
			if (other.relationships != null)
				other.relationships.FindRel(agent);
		}
	}

	/// <summary>
	/// The entry for otherAgent, made with its starting type when missing.
	/// </summary>
	public Relationship FindRel(Agent otherAgent)
	{
		if (otherAgent == null || agent == null)
			return null;
		Relationship rel;
		if (RelDic.TryGetValue(otherAgent.UID, out rel))
		{
			if (rel.agent == otherAgent)
				return rel;
			// The UID was reused by a new agent: start over.
			RelList.Remove(rel);
			RelDic.Remove(otherAgent.UID);
		}
		rel = new Relationship();
		rel.agent = otherAgent;
		rel.relType = StartingRel(otherAgent);
		if (rel.relType == "Hateful")
			rel.hate = hateLimit;
		RelList.Add(rel);
		RelDic.Add(otherAgent.UID, rel);
		return rel;
	}

	string StartingRel(Agent otherAgent)
	{
		if (agent.isPlayer > 0 && otherAgent.isPlayer > 0)
			return "Aligned";
		// The Killer robot and the players are at war from the start.
		if ((agent.agentName == "Robot" && otherAgent.isPlayer > 0) || (agent.isPlayer > 0 && otherAgent.agentName == "Robot"))
			return "Hateful";
		if (agent.employer == otherAgent || otherAgent.employer == agent)
			return "Aligned";
		if (agent.employer != null && agent.employer == otherAgent.employer)
			return "Aligned";
		if (agent.ownerID != 0 && agent.ownerID == otherAgent.ownerID && agent.startingChunk == otherAgent.startingChunk)
			return "Aligned";
		if (agent.prisoner > 0 && agent.prisoner == otherAgent.prisoner)
			return "Friendly";
		return "Neutral";
	}

	public string GetRel(Agent otherAgent)
	{
		if (otherAgent == null)
			return "Neutral";
		if (otherAgent == agent)
			return "Aligned";
		return FindRel(otherAgent).relType;
	}

	public void SetRel(Agent otherAgent, string relType)
	{
		if (otherAgent == null || otherAgent == agent)
			return;
		Relationship rel = FindRel(otherAgent);
		rel.relType = relType;
		if (relType == "Hateful")
		{
			if (rel.hate < hateLimit)
				rel.hate = hateLimit;
		}
		else if (relType == "Aligned" || relType == "LightAligned" || relType == "Submissive" || relType == "Friendly")
		{
			rel.hate = 0;
		}
	}

	/// <summary>
	/// Sets the hate toward otherAgent: hateLimit or more turns it Hateful, a little makes a
	/// neutral or friendly agent Annoyed, and 0 calms a hateful one back to Neutral.
	/// </summary>
	public void SetRelHate(Agent otherAgent, int hateAmount)
	{
		if (otherAgent == null || otherAgent == agent)
			return;
		Relationship rel = FindRel(otherAgent);
		rel.hate = Mathf.Max(0, hateAmount);
		UpdateRelFromHate(rel);
	}

	/// <summary>
	/// Adds hate toward otherAgent. Friends and followers only take a strike each time and turn
	/// Hateful at the third.
	/// </summary>
	public void AddRelHate(Agent otherAgent, int hateAmount)
	{
		if (otherAgent == null || otherAgent == agent || agent.dead)
			return;
		Relationship rel = FindRel(otherAgent);
		if (IsAlly(rel.relType))
		{
			rel.strikes++;
			if (rel.strikes < strikeLimit)
				return;
			rel.strikes = 0;
			if (agent.employer == otherAgent && agent.agentInteractions != null)
				agent.agentInteractions.LetGo(agent, otherAgent);
			rel.hate = hateLimit;
		}
		else
		{
			rel.hate += Mathf.Max(0, hateAmount);
		}
		UpdateRelFromHate(rel);
	}

	void UpdateRelFromHate(Relationship rel)
	{
		if (rel.hate >= hateLimit)
			rel.relType = "Hateful";
		else if (rel.hate > 0 && (rel.relType == "Neutral" || rel.relType == "Friendly"))
			rel.relType = "Annoyed";
		else if (rel.hate == 0 && (rel.relType == "Hateful" || rel.relType == "Annoyed"))
			rel.relType = "Neutral";
	}

	public void SetStrikes(Agent otherAgent, int strikes)
	{
		if (otherAgent == null || otherAgent == agent)
			return;
		FindRel(otherAgent).strikes = strikes;
	}

	static bool IsAlly(string relType)
	{
		return relType == "Aligned" || relType == "LightAligned" || relType == "Submissive";
	}

	/// <summary>
	/// Called on an ally of a victim that was just hit: the ally turns on everyone the victim now
	/// hates, unless it is itself aligned with them.
	/// </summary>
	public void AlignmentCheck(Agent victim)
	{
		if (victim == null || victim.relationships == null || agent.dead)
			return;
		List<Relationship> victimRels = victim.relationships.RelList;
		for (int i = 0; i < victimRels.Count; i++)
		{
			Relationship victimRel = victimRels[i];
			Agent enemy = victimRel.agent;
			if (victimRel.relType != "Hateful" || enemy == null || enemy == agent || enemy.dead)
				continue;
			string myRel = GetRel(enemy);
			if (myRel != "Aligned" && myRel != "Hateful")
			{
				SetRel(enemy, "Hateful");
				SetRelHate(enemy, hateLimit);
			}
		}
	}

	/// <summary>
	/// Called on a shooter whose bullet hit hitAgent. Hitting an ally only costs a strike with it
	/// and stays quiet (false); hitting anyone else is an attack others may hear (true).
	/// </summary>
	public bool HurtFriendCheck(Agent hitAgent)
	{
		if (hitAgent == null || hitAgent == agent)
			return false;
		string rel = GetRel(hitAgent);
		if (IsAlly(rel) && hitAgent.relationships != null)
		{
			hitAgent.relationships.FindRel(agent).strikes++;
			return false;
		}
		return true;
	}

	/// <summary>
	/// This agent and its allies that are alive and near (or anywhere when countFar).
	/// </summary>
	public int GetTeamSize(bool countFar)
	{
		int teamSize = 1;
		for (int i = 0; i < RelList.Count; i++)
		{
			Agent other = RelList[i].agent;
			if (other == null || other.dead || !IsAlly(RelList[i].relType))
				continue;
			if (countFar || Vector2.Distance(agent.tr.position, other.tr.position) < 13.44f)
				teamSize++;
		}
		return teamSize;
	}

	float FindPower(Agent someAgent)
	{
		float power = Mathf.Max(1f, someAgent.health);
		if (someAgent.inventory != null && someAgent.inventory.equippedWeapon != null && someAgent.inventory.equippedWeapon.invItemName != "Fist")
			power *= 1.5f;
		return power;
	}

	/// <summary>
	/// How well a fight against otherAgent looks: this side's power times its team size and
	/// myFactor, against otherAgent's with otherFactor. Hate makes a fight look better.
	/// </summary>
	public float AssessBattle(Agent otherAgent, int myTeamSize, int otherTeamSize, float myFactor, float otherFactor, Relationship otherRel)
	{
		float mine = FindPower(agent) * myTeamSize * myFactor;
		float theirs = FindPower(otherAgent) * otherTeamSize * otherFactor;
		float assessment = mine / Mathf.Max(1f, theirs);
		if (GetRel(otherAgent) == "Hateful")
			assessment *= 1.5f;
		if (otherRel != null && otherRel.relType == "Hateful")
			assessment *= 1.25f;
		return assessment;
	}

	/// <summary>
	/// How much fleeing from otherAgent appeals, measured the same way from the other side.
	/// </summary>
	public float AssessFlee(Agent otherAgent, int myTeamSize, int otherTeamSize, float myFactor, float otherFactor, Relationship otherRel)
	{
		float mine = FindPower(agent) * myTeamSize * myFactor;
		float theirs = FindPower(otherAgent) * otherTeamSize * otherFactor;
		float assessment = theirs / Mathf.Max(1f, mine);
		if (agent.health < agent.healthMax / 3f)
			assessment *= 1.5f;
		return assessment;
	}

	/// <summary>
	/// The percent chance that threateningAgent frightens this agent into giving in.
	/// </summary>
	public int FindThreat(Agent threateningAgent)
	{
		int theirTeam = threateningAgent.relationships != null ? threateningAgent.relationships.GetTeamSize(false) : 1;
		float theirs = FindPower(threateningAgent) * theirTeam;
		float mine = FindPower(agent) * GetTeamSize(false);
		int chance = (int)(50f * theirs / Mathf.Max(1f, mine));
		if (GetRel(threateningAgent) == "Hateful")
			chance -= 25;
		return Mathf.Clamp(chance, 0, 100);
	}

	/// <summary>
	/// Joins leader's party: this agent follows the leader as its employer, the two become allies,
	/// and so do the leader's other followers.
	/// </summary>
	public void JoinParty(Agent leader)
	{
		if (leader == null || leader == agent)
			return;
		agent.employer = leader;
		agent.following = leader;
		agent.job = "Follow";
		if (!IsAlly(GetRel(leader)))
			SetRel(leader, "Aligned");
		if (leader.relationships != null && leader.relationships.GetRel(agent) != "Aligned")
			leader.relationships.SetRel(agent, "Aligned");
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent follower = gc.agentList[i];
			if (follower == agent || follower == leader || follower.dead || follower.employer != leader || follower.relationships == null)
				continue;
			SetRel(follower, "Aligned");
			follower.relationships.SetRel(agent, "Aligned");
		}
	}

	public IEnumerator joinPartyDelay(Agent leader)
	{
		yield return null;
		JoinParty(leader);
	}

	/// <summary>
	/// Leaves leader's party: the bond with the leader's other followers falls back to Friendly.
	/// </summary>
	public void LeaveParty(Agent leader)
	{
		if (leader == null)
			return;
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent follower = gc.agentList[i];
			if (follower == agent || follower == leader || follower.employer != leader || follower.relationships == null)
				continue;
			if (GetRel(follower) == "Aligned")
				SetRel(follower, "Friendly");
			if (follower.relationships.GetRel(agent) == "Aligned")
				follower.relationships.SetRel(agent, "Friendly");
		}
	}
}
