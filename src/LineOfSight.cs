using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vision cone: records agents that are inside the trigger circle, within half of LOSCone from the
/// facing direction, and nearer than the closest wall on the ray.
/// </summary>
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
		if (other.CompareTag("Agent") && other.name != "Playerr" && !LOSList.Contains(other.gameObject))
		{
			Vector2 vector = other.transform.position - base.transform.position;
			float num = Vector2.Angle(vector, base.transform.right);
			// Half the cone on each side, e.g. a 90 degree LOSCone accepts targets up to 45
			// degrees off transform.right.
			if (num < agent.LOSCone * 0.5f)
			{
				RaycastHit2D[] array = Physics2D.RaycastAll(base.transform.position, vector.normalized, col.radius, myLayerMask);
				// Wall distance is measured to the collider's transform, not the hit point; with
				// no wall on the ray every agent hit counts.
				float num2 = 1E+06f;
				foreach (RaycastHit2D item in array)
				{
					if (item.collider.CompareTag("Wall") && Vector2.Distance(base.transform.position, item.collider.transform.position) < num2)
					{
						num2 = Vector2.Distance(base.transform.position, item.collider.transform.position);
					}
				}
				foreach (RaycastHit2D item2 in array)
				{
					if (item2.collider.CompareTag("Agent") && Vector2.Distance(base.transform.position, item2.collider.transform.position) < num2)
					{
						Debug.Log(item2.collider.name);
						if (!LOSList.Contains(item2.collider.gameObject))
						{
							LOSList.Add(item2.collider.gameObject);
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
