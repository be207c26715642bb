using UnityEngine;
using Pathfinding;

/// <summary>
/// The area around a hole that pathfinding keeps agents off. size is the zone's box; its
/// GraphUpdateScene tag marks the area on the graph while the hole is open.
/// </summary>
public class NoWalkZone : MonoBehaviour
{
	public BoxCollider2D boxCollider;
	public GraphUpdateScene graphUpdateScene;
	Vector2 mySize = new Vector2(1f, 1f);

	public Vector2 size
	{
		get { return mySize; }
		set
		{
			mySize = value;
			if (boxCollider != null)
				boxCollider.size = value;
		}
	}

	void Awake()
	{
		boxCollider = GetComponent<BoxCollider2D>();
		if (boxCollider == null)
		{
			boxCollider = gameObject.AddComponent<BoxCollider2D>();
			boxCollider.isTrigger = true;
		}
		boxCollider.size = mySize;
		if (GetComponent<MeshRenderer>() == null)
			gameObject.AddComponent<MeshRenderer>();
		graphUpdateScene = GetComponent<GraphUpdateScene>();
		if (graphUpdateScene == null)
			graphUpdateScene = gameObject.AddComponent<GraphUpdateScene>();
		graphUpdateScene.modifyTag = true;
	}
}
