using UnityEngine;

// An agent's view of its opponent in a fight: whether it sees it and whether its gun reaches it.
public class Combat : MonoBehaviour
{
	public Agent agent;
	public bool canSee;
	public bool inGunRange;
	public float gunRange = 7f;

	void Awake ()
	{
		agent = GetComponent<Agent> ();
	}

	void Update ()
	{
		Agent foe = agent != null ? agent.opponent : null;
		if (foe == null || agent.dead || foe.dead) {
			canSee = false;
			inGunRange = false;
			return;
		}
		canSee = !foe.invisible && agent.movement != null && agent.movement.HasLOSObjectNormal (foe);
		inGunRange = Vector2.Distance (agent.tr.position, foe.tr.position) < gunRange;
	}
}
