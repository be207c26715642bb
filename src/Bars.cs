/*
 * Prison bars that act as a wall segment: they mark their tile as a "Bars" wall and let bullets
 * through. They also let an agent behind them be talked to across them. Start picks the vertical
 * or horizontal layout from neighbouring bars and facing, and records the nearest agent as
 * counterAgent. Interact forwards to that agent. DestroyMe clears the tile wall and frees locked
 * prison doors that share this prisonObject and chunk.
 */
using UnityEngine;

public class Bars : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();
		colliderSize = "Wide";
		noLight = true;
		interactable = false;
		bulletsCanPass = true;
		var tileData = gc.tileInfo.GetTileData(tr.position);
		tileData.wallSide = "Bars";
		damageAccumulates = false;
		damageThreshold = 30;
		cantMakeFollowersAttack = true;
		fireProof = true;
		collidersDontDisappear = true;
		customShadow = true;
		mouseable = false;
	}

	protected override void Start()
	{
		base.Start();
		var barsAbove = false;
		var barsBelow = false;
		// Neighbours are checked one tile (0.64 units) above and below.
		if (gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x, tr.position.y + 0.64f), "ObjectReal", "Bars"))
		{
			barsAbove = true;
		}
		if (gc.tileInfo.IsOverlappingObject(new Vector2(tr.position.x, tr.position.y - 0.64f), "ObjectReal", "Bars"))
		{
			barsBelow = true;
		}
		// Bars stacked vertically or facing east or west get the north-south sprite, a narrow 0.24
		// x 0.64 collider and a 0.24 upward shift; otherwise the collider is a wide, thin 0.64 x
		// 0.2 strip.
		if (barsAbove || barsBelow)
		{
			spr.SetSprite(spr.GetSpriteIdByName("BarsNS20"));
			objectCollider.offset = new Vector2(0f, 0f);
			objectCollider.size = new Vector2(0.24f, 0.64f);
			transform.position = new Vector3(transform.position.x, transform.position.y + 0.24f, transform.position.z);
		}
		else if (direction == "E" || direction == "W")
		{
			spr.SetSprite(spr.GetSpriteIdByName("BarsNS20"));
			objectCollider.offset = new Vector2(0f, 0f);
			objectCollider.size = new Vector2(0.24f, 0.64f);
			transform.position = new Vector3(transform.position.x, transform.position.y + 0.24f, transform.position.z);
		}
		else
		{
			objectCollider.size = new Vector2(0.64f, 0.2f);
			objectCollider.offset = new Vector2(0f, 0.02f);
		}
		counterAgent = null;
		// Takes the first agent in gc.agentList within 0.74 units, not necessarily the closest;
		// with none, counterAgent stays null.
		for (var i = 0; i < gc.agentList.Count; i++)
		{
			var agent = gc.agentList[i];
			if (Vector2.Distance(tr.position, agent.tr.position) < 0.74f)
			{
				counterAgent = agent;
				return;
			}
		}
	}

	public override void Interact(Agent agent)
	{
		base.Interact(agent);
		if (counterAgent != null)
		{
			// Allows a bit more distance (0.84) than at Start, so an agent that has moved slightly
			// can still be reached.
			if (Vector2.Distance(tr.position, counterAgent.tr.position) < 0.84f)
			{
				StopInteraction();
				var otherAgent = counterAgent;
				if (agent.interactionHelper.CanInteractWithAgent(otherAgent))
				{
					// Redirects the interaction to the agent as a far, across-the-counter one.
					agent.interactionHelper.interactionObject = otherAgent.objectSprite.gameObject;
					agent.interactionHelper.interactingFar = true;
					agent.interactionHelper.interactingCounter = true;
					otherAgent.Interact(agent);
				}
			}
			else
			{
				StopInteraction();
			}
		}
		else
		{
			StopInteraction();
		}
	}

	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
		base.DamagedObject(damagerObject, damageAmount);
		if (damageAmount >= damageThreshold)
		{
			DestroyMe(damagerObject);
		}
	}

	public override void DestroyMe(PlayfieldObject damagerObject)
	{
		// The wall is cleared on the tile before base destruction runs.
		var tileData = gc.tileInfo.GetTileData(tr.position);
		tileData.wallMaterial = string.Empty;
		gc.tileInfo.DestroyDoorsWindowsNearWalls(tr.position.x, tr.position.y);
		base.DestroyMe(damagerObject);
		foreach (var current in gc.objectRealDic)
		{
			if (current.Value.objectName == "Door")
			{
				var door = (Door)current.Value;
				if (door.locked && door.prisonObject == prisonObject && door.startingChunk == startingChunk)
				{
					// prisonWallDown makes each door free its prisoners at most once; freerAgent
					// is set on Door before FreeFromPrison is called.
					if (door.prisonObject > 0 && !door.prisonWallDown)
					{
						Door.freerAgent = lastHitByAgent;
						door.FreeFromPrison("Wall");
					}
					door.prisonWallDown = true;
				}
			}
		}
	}
}
