using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a run carries from one level to the next: each player's session totals (endStats, indexed
/// by agent.isPlayer; index 0 is unused) and inventories stored by id, which InvDatabase takes back
/// when an agent is spawned (RetrieveInventory). Agents that go on to the next level stay alive
/// with their inventory, so nothing is stored there.
/// </summary>
public class SessionData : MonoBehaviour
{
	GameController gc;

	/// <summary>
	/// Session totals of one player. StatsScreen shows "level / session" with session = this
	/// level's Stats plus these; money and item counters are kept here directly.
	/// </summary>
	[System.Serializable]
	public class EndStats
	{
		public int killed;
		public int knockedOut;
		public int indirectlyKilled;
		public int innocentsKilled;
		public int angered;
		public int damageTaken;
		public float timeTaken;
		public int destruction;
		public int stoleItems;
		public int moneyFound;
		public int moneySpent;
		public int itemsUsed;
	}

	/// <summary>
	/// One item of a stored inventory.
	/// </summary>
	[System.Serializable]
	public class StoredItem
	{
		public string invItemName;
		public int invItemCount;
		public List<string> contents;
	}

	public List<EndStats> endStats = new List<EndStats>();

	/// <summary>
	/// Set once a player's inventory has been stored, so player inventories are taken back on the
	/// next level.
	/// </summary>
	public bool gotData;

	/// <summary>
	/// Stored inventories by id: the player number for players, the previous-level id
	/// (agent.npcFromPreviousLevel) for NPCs who follow a player to the next level.
	/// </summary>
	public Dictionary<int, List<StoredItem>> storedInventories = new Dictionary<int, List<StoredItem>>();

	void Awake()
	{
		gc = GameController.gameController;
		ResetEndStats();
	}

	/// <summary>
	/// Zeroes the session totals for a new game.
	/// </summary>
	public void ResetEndStats()
	{
		endStats.Clear();
		for (int i = 0; i < 3; i++)
		{
			endStats.Add(new EndStats());
		}
	}

	/// <summary>
	/// Gives back the inventory stored under id. A null agent means player number id. An NPC's
	/// stored inventory is used once; a player's stays until the next store.
	/// </summary>
	public void RetrieveInventory(int id, Agent agent)
	{
		if (agent == null)
		{
			agent = FindPlayer(id);
		}
		List<StoredItem> items;
		if (agent == null || !storedInventories.TryGetValue(id, out items))
		{
			return;
		}
		foreach (StoredItem stored in items)
		{
			List<string> contents = stored.contents == null ? null : new List<string>(stored.contents);
			agent.inventory.AddItem(stored.invItemName, stored.invItemCount, contents, -1, false, false);
		}
		if (agent.isPlayer == 0)
		{
			storedInventories.Remove(id);
		}
	}

	Agent FindPlayer(int playerNum)
	{
		if (playerNum == 1 && gc.playerAgent != null)
		{
			return gc.playerAgent;
		}
		if (playerNum == 2 && gc.playerAgent2 != null)
		{
			return gc.playerAgent2;
		}
		foreach (Agent agent in Object.FindObjectsOfType<Agent>())
		{
			if (agent.isPlayer == playerNum)
			{
				return agent;
			}
		}
		return null;
	}

	/// <summary>
	/// Adds this level's stats (gc.stats) to the session totals and clears them for the next level
	/// (Stats does this when the level number goes up).
	/// </summary>
	public void AddLevelStats()
	{
		Stats stats = gc.stats;
		for (int i = 0; i < endStats.Count; i++)
		{
			EndStats end = endStats[i];
			end.killed += stats.killed[i];
			end.knockedOut += stats.knockedOut[i];
			end.indirectlyKilled += stats.indirectlyKilled[i];
			end.innocentsKilled += stats.innocentsKilled[i];
			end.angered += stats.angered[i];
			end.damageTaken += stats.damageTaken[i];
			end.timeTaken += stats.timeTaken[i];
			end.destruction += stats.destruction[i];
			end.stoleItems += stats.stoleItems[i];
		}
		stats.ResetStats();
	}
}
