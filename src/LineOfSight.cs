/*
 * Collects the agents this object can see into LOSList. While an Agent-tagged collider overlaps
 * the trigger, it must lie inside half of agent.LOSCone around transform.right. A ray is then cast
 * toward it up to the circle radius, and every Agent-tagged hit closer than the nearest wall is
 * added once.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineOfSight : MonoBehaviour
{
	public Agent agent;
	private CircleCollider2D col;
	public LayerMask myLayerMask;
	public List<GameObject> LOSList = new List<GameObject>();
	
	private void Start()
	{
		agent = base.transform.parent.GetComponent<Agent>();
		col = GetComponent<CircleCollider2D>();
	}
	
	private void OnTriggerStay2D(Collider2D other)
	{
		// Colliders named Playerr are excluded, as are agents already in the list.
		if (other.CompareTag("Agent") && other.name != "Playerr" && !LOSList.Contains(other.gameObject))
		{
			Vector2 toOther = other.transform.position - base.transform.position;
			// Vector2.Angle is unsigned, 0 to 180, so a LOSCone of 90 accepts targets up to 45
			// degrees on either side.
			float angle = Vector2.Angle(toOther, base.transform.right);
			if (angle < agent.LOSCone * 0.5f)
			{
				RaycastHit2D[] hits = Physics2D.RaycastAll(base.transform.position, toOther.normalized, col.radius, myLayerMask);
				// With no wall hit, the distance stays huge and every agent hit counts. Distances
				// use each collider's transform position, not the hit point.
				float wallDistance = 1E+06f;
				foreach (RaycastHit2D hit in hits)
				{
					if (hit.collider.CompareTag("Wall") && Vector2.Distance(base.transform.position, hit.collider.transform.position) < wallDistance)
					{
						wallDistance = Vector2.Distance(base.transform.position, hit.collider.transform.position);
					}
				}
				foreach (RaycastHit2D hit in hits)
				{
					if (hit.collider.CompareTag("Agent") && Vector2.Distance(base.transform.position, hit.collider.transform.position) < wallDistance)
					{
						Debug.Log(hit.collider.name);
						if (!LOSList.Contains(hit.collider.gameObject))
						{
							LOSList.Add(hit.collider.gameObject);
						}
					}
				}
			}
		}
	}
	
	private void Update()
	{
	}
}
