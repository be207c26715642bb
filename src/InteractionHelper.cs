using System.Collections.Generic;
using UnityEngine;

// The agent's reach: a trigger box around it (a child object). Whatever playfield object's sprite
// (its ObjectSprite child) overlaps the box is in TriggerList. When the player presses "Interact",
// the nearest interactable one becomes interactionObject and gets Interact(agent); walking out of
// reach of a close interaction ends it. interactingFar/interactingCounter mark interactions made from
// afar (InteractFar) or across a counter.
public class InteractionHelper : MonoBehaviour
{
	GameController gc;

	public Agent agent;
	public BoxCollider2D boxCollider2D;
	public List<GameObject> TriggerList = new List<GameObject>();

	public GameObject interactionObject;
	public Agent interactionAgent;
	public ObjectReal interactionObjectReal;
	public Item interactionItem;
	public bool interactingFar;
	public bool interactingCounter;
	// Set when the player throws an item: for a moment items are not picked up, so the throw is not
	// undone by the next interact press.
	public bool justThrewItem;
	public float justThrewItemTime;
	public float justThrewItemDelay = 0.5f;

	void Awake()
	{
		gc = GameController.gameController;
		agent = GetComponentInParent<Agent>();
		boxCollider2D = GetComponent<BoxCollider2D>();
		if (boxCollider2D == null)
		{
			boxCollider2D = gameObject.AddComponent<BoxCollider2D>();
			boxCollider2D.size = new Vector2(0.98f, 0.98f);
		}
		boxCollider2D.isTrigger = true;
	}

	// The playfield object a GameObject (a sprite in reach, a pusher) belongs to.
	public static PlayfieldObject OwnerOf(GameObject spriteGo)
	{
		if (spriteGo == null)
		{
			return null;
		}
		PlayfieldObject owner = spriteGo.GetComponent<PlayfieldObject>();
		if (owner == null)
		{
			owner = spriteGo.GetComponentInParent<PlayfieldObject>();
		}
		return owner;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		GameObject otherGo = other.gameObject;
		if (otherGo.GetComponent<ObjectSprite>() == null || TriggerList.Contains(otherGo))
		{
			return;
		}
		PlayfieldObject owner = OwnerOf(otherGo);
		if (owner == null || owner == agent)
		{
			return;
		}
		TriggerList.Add(otherGo);
	}

	void OnTriggerExit2D(Collider2D other)
	{
		GameObject otherGo = other.gameObject;
		if (!TriggerList.Remove(otherGo))
		{
			return;
		}
		// Walking away ends a close interaction with it.
		if (otherGo == interactionObject && !interactingFar)
		{
			PlayfieldObject owner = OwnerOf(otherGo);
			if (owner != null && owner.interactingAgent == agent)
			{
				owner.StopInteraction();
			}
			else
			{
				ClearInteraction();
			}
		}
	}

	// Whether this agent can talk to otherAgent (across a counter or bars).
	public bool CanInteractWithAgent(Agent otherAgent)
	{
		if (otherAgent == null || otherAgent == agent || agent == null)
		{
			return false;
		}
		// A player's ghost can be talked to, to revive it.
		if (otherAgent.dead || (otherAgent.ghost && otherAgent.isPlayer == 0) || agent.dead || agent.ghost || !otherAgent.interactable)
		{
			return false;
		}
		return otherAgent.objectSprite != null;
	}

	bool CanInteractWith(PlayfieldObject myObject)
	{
		if (myObject == null || myObject == agent || !myObject.interactable)
		{
			return false;
		}
		if (justThrewItem && myObject is Item)
		{
			return false;
		}
		Agent otherAgent = myObject as Agent;
		if (otherAgent != null)
		{
			return CanInteractWithAgent(otherAgent);
		}
		return true;
	}

	// The nearest interactable object in reach.
	public PlayfieldObject FindNearest()
	{
		PlayfieldObject nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (GameObject spriteGo in TriggerList)
		{
			PlayfieldObject myObject = OwnerOf(spriteGo);
			if (!CanInteractWith(myObject))
			{
				continue;
			}
			float distance = Vector2.Distance(myObject.transform.position, agent.transform.position);
			if (distance < nearestDistance)
			{
				nearest = myObject;
				nearestDistance = distance;
			}
		}
		return nearest;
	}

	// Interacts with the object: an interaction already going on ends first.
	public void InteractWith(PlayfieldObject myObject)
	{
		PlayfieldObject current = OwnerOf(interactionObject);
		if (current != null && current.interactingAgent == agent)
		{
			current.StopInteraction();
		}
		ClearInteraction();
		GameObject spriteGo = myObject.objectSprite != null ? myObject.objectSprite.gameObject : myObject.gameObject;
		interactionObject = spriteGo;
		interactionAgent = myObject as Agent;
		interactionObjectReal = myObject as ObjectReal;
		interactionItem = myObject as Item;
		myObject.Interact(agent);
		// An interaction that ended at once (an item picked up, nothing to do) leaves nothing behind;
		// one passed on to another object (a counter's clerk) keeps what that set.
		if (interactionObject == spriteGo && (myObject == null || myObject.interactingAgent != agent))
		{
			ClearInteraction();
		}
	}

	void ClearInteraction()
	{
		interactionObject = null;
		interactionAgent = null;
		interactionObjectReal = null;
		interactionItem = null;
	}

	void Update()
	{
		if (agent == null)
		{
			return;
		}
		TriggerList.RemoveAll(spriteGo => spriteGo == null || !spriteGo.activeInHierarchy);
		if (interactionObject == null && (interactionAgent != null || interactionObjectReal != null || interactionItem != null))
		{
			ClearInteraction();
		}
		if (agent.isPlayer == 0 || agent.dead || agent.ghost || agent.isOperating)
		{
			return;
		}
		if (justThrewItem)
		{
			justThrewItemTime += Time.deltaTime;
			if (justThrewItemTime >= justThrewItemDelay)
			{
				justThrewItem = false;
				justThrewItemTime = 0f;
			}
		}
		if (gc.playerControl.keyCheck("Interact", agent) && (agent.mainGUI == null || !agent.mainGUI.menuGUI.onMenu))
		{
			PlayfieldObject nearest = FindNearest();
			if (nearest != null)
			{
				InteractWith(nearest);
			}
		}
	}
}
