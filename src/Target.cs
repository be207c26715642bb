using UnityEngine;

// The spot an agent aims at. For a player it follows the pointer over the playfield and holds the
// object under it (playfieldObject); its z angle points from the agent to the spot, 0 facing north
// as a bullet's does. targetType is what
// the player is picking a target for (an order to a follower such as "Attack" or "GoHere").
public class Target : MonoBehaviour
{
	public Agent agent;
	public Transform tr;
	public PlayfieldObject playfieldObject;
	public string targetType = string.Empty;

	void Awake ()
	{
		tr = transform;
		agent = GetComponentInParent<Agent> ();
	}

	void LateUpdate ()
	{
		if (agent == null || agent.isPlayer == 0 || agent.dead)
			return;
		if (agent.controllerType == "Keyboard" && agent.agentCamera != null && agent.agentCamera.actualCamera != null
		    && agent.agentCamera.actualCamera.ScreenCamera != null) {
			Vector3 pos = agent.agentCamera.actualCamera.ScreenCamera.ScreenToWorldPoint (Input.mousePosition);
			tr.position = new Vector3 (pos.x, pos.y, agent.tr.position.z);
			playfieldObject = FindObjectAt (tr.position);
		} else if (playfieldObject != null) {
			tr.position = playfieldObject.tr.position;
		}
		Vector2 toTarget = tr.position - agent.tr.position;
		if (toTarget.sqrMagnitude > 0.0001f)
			tr.eulerAngles = new Vector3 (0f, 0f, Mathf.Atan2 (toTarget.y, toTarget.x) * Mathf.Rad2Deg - 90f);
	}

	// The playfield object under the point, not the agent itself; agents come before other objects.
	PlayfieldObject FindObjectAt (Vector3 pos)
	{
		PlayfieldObject found = null;
		foreach (Collider2D col in Physics2D.OverlapPointAll (pos)) {
			PlayfieldObject obj = col.GetComponent<PlayfieldObject> ();
			if (obj == null && col.transform.parent != null)
				obj = col.transform.parent.GetComponent<PlayfieldObject> ();
			// An object's stand-in agent (a turret's, a camera's) is not pointed at: the object is.
			if (obj == null || obj == agent || obj.transform.IsChildOf (agent.transform) || obj.notRealObject || (obj is Agent && ((Agent)obj).objectAgent))
				continue;
			if (obj is Agent)
				return obj;
			if (found == null)
				found = obj;
		}
		return found;
	}

	// True when attacks go toward the target rather than the way the agent faces: a controller
	// player who has an object in its sights.
	public bool AttackTowardTarget ()
	{
		return agent != null && agent.controllerType != "Keyboard" && playfieldObject != null;
	}
}
