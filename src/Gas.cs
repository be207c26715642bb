using System.Collections.Generic;
using UnityEngine;

// A cloud of gas let out by a gas vent. For as long as it lasts, every agent who comes within its
// radius gets the status effects it carries, once each.
public class Gas : PlayfieldObject
{
	public Agent agent;
	public InvItem syringe;
	public List<string> contents = new List<string>();
	public List<Agent> affectedAgents = new List<Agent>();
	public float lifeTime = 10f;
	public float radius = 2.56f;

	protected override void Awake()
	{
		base.Awake();
		playfieldObjectType = "Gas";
	}

	void Update()
	{
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent myAgent = gc.agentList[i];
			if (!myAgent.dead && !myAgent.ghost && !affectedAgents.Contains(myAgent) && Vector2.Distance(myAgent.tr.position, tr.position) < radius)
			{
				affectedAgents.Add(myAgent);
				foreach (string effect in contents)
				{
					myAgent.statusEffects.AddStatusEffect(effect);
					// The agent who let the gas out is the cause of what it does.
					StatusEffect se = myAgent.statusEffects.FindStatusEffect(effect);
					if (agent != null && se != null)
						se.causingAgent = agent;
				}
			}
		}

		lifeTime -= Time.deltaTime;
		if (lifeTime <= 0f)
		{
			// A syringe's effect is known once its gas has been seen at work.
			if (syringe != null && syringe.contents.Count > 0 && affectedAgents.Count > 0 && !gc.syringesIdentified.Contains(syringe.contents[0]))
			{
				gc.syringesIdentified.Add(syringe.contents[0]);
			}
			DestroyMe();
		}
	}
}
