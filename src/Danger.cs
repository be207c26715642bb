using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

/// <summary>
/// A zone agents should keep out of (fire, gunfire, holes, a broken-open prison...). It sits on
/// its owner (playfieldObject.danger), keeps a trigger box sized by dangerSize and a pathfinding
/// penalty, and lists the colliders inside it. Short-lived kinds end by themselves.
/// </summary>
public class Danger : MonoBehaviour
{
	public Transform tr;
	public BoxCollider2D boxCollider;
	public GraphUpdateScene graphUpdateScene;

	public PlayfieldObject playfieldObject;
	public string dangerType;
	public string dangerSize;
	public bool noFlee;
	public float timeLeft = -1f;
	public bool destroyed;
	public bool followOwner;

	public List<Collider2D> colliderList = new List<Collider2D>();

	void Awake()
	{
		tr = transform;
		boxCollider = GetComponent<BoxCollider2D>();
		if (boxCollider == null)
			boxCollider = gameObject.AddComponent<BoxCollider2D>();
		boxCollider.isTrigger = true;
		graphUpdateScene = GetComponent<GraphUpdateScene>();
		if (graphUpdateScene == null)
			graphUpdateScene = gameObject.AddComponent<GraphUpdateScene>();
	}

	/// <summary>
	/// Places the danger on owner: it follows the owner and becomes owner.danger. dangerType is
	/// "Major", "Minor", "Targeted" (aimed at an agent), "Prison", "Hole", "FireSpewer"...;
	/// "Minor" lasts 1 second and "Targeted" 3, the rest until DestroyMe.
	/// </summary>
	public void SetupDanger(PlayfieldObject owner, string myDangerType, string myDangerSize, Agent myTargetAgent)
	{
		destroyed = false;
		playfieldObject = owner;
		dangerType = myDangerType;
		dangerSize = myDangerSize;
		noFlee = false;
		colliderList.Clear();
		followOwner = false;
		if (owner != null)
		{
			tr.position = owner.transform.position;
			// Agents are not made parents: the zone would become part of the agent's body and
			// send it the trigger messages of everything in the zone, so it follows instead.
			if (owner is Agent)
				followOwner = true;
			else
				tr.SetParent(owner.transform);
			owner.danger = this;
		}
		boxCollider.enabled = true;
		boxCollider.size = FindSize(myDangerSize);
		if (dangerType == "Minor")
			timeLeft = 1f;
		else if (dangerType == "Targeted")
			timeLeft = 3f;
		else
			timeLeft = -1f;
		graphUpdateScene.penaltyDelta = dangerType == "Minor" || dangerType == "Targeted" ? 0 : 10000;
		graphUpdateScene.Apply();
	}

	public static Vector2 FindSize(string size)
	{
		switch (size)
		{
		case "Huge": return new Vector2(5.12f, 5.12f);
		case "Spooked": return new Vector2(3.84f, 3.84f);
		case "ChunkSize": return new Vector2(10.24f, 10.24f);
		case "ChunkSizePlus": return new Vector2(12.8f, 12.8f);
		case "HoleSize": return new Vector2(1.12f, 1.12f);
		case "Varied": return new Vector2(1f, 1f);
		default: return new Vector2(1.28f, 1.28f);
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (!colliderList.Contains(other))
			colliderList.Add(other);
	}

	void OnTriggerExit2D(Collider2D other)
	{
		colliderList.Remove(other);
	}

	void Update()
	{
		colliderList.RemoveAll(c => c == null);
		if (followOwner && playfieldObject != null)
			tr.position = playfieldObject.transform.position;
		if (timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f)
				DestroyMe(false);
		}
	}

	/// <summary>
	/// Removes the danger and its pathfinding penalty; delayed waits a frame first.
	/// </summary>
	public void DestroyMe(bool delayed)
	{
		if (destroyed)
			return;
		if (delayed && gameObject.activeInHierarchy)
		{
			StartCoroutine(DestroyLater());
			return;
		}
		destroyed = true;
		graphUpdateScene.penaltyDelta = 0;
		graphUpdateScene.Apply();
		colliderList.Clear();
		if (playfieldObject != null && playfieldObject.danger == this)
			playfieldObject.danger = null;
		tr.SetParent(null);
		gameObject.Recycle();
	}

	IEnumerator DestroyLater()
	{
		yield return null;
		DestroyMe(false);
	}
}
