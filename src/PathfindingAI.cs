using UnityEngine;

// An agent's path follower. Setting rePath (something now blocks or frees the way) makes the agent's
// brain work out its way again on its next frame.
public class PathfindingAI : MonoBehaviour
{
	public bool rePath;
}
