using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This level's statistics for each player, indexed by agent.isPlayer (index 0 collects what
/// non-players do and is never shown). StatsScreen shows them and awards bonuses from them;
/// SessionData.AddLevelStats moves them into the session totals at the end of a level.
/// </summary>
public class Stats : MonoBehaviour
{
	GameController gc;

	public List<int> killed = new List<int>();
	public List<int> knockedOut = new List<int>();
	public List<int> indirectlyKilled = new List<int>();
	public List<int> innocentsKilled = new List<int>();
	public List<int> angered = new List<int>();
	public List<int> damageTaken = new List<int>();
	public List<float> timeTaken = new List<float>();
	public List<int> destruction = new List<int>();
	public List<int> stoleItems = new List<int>();
	public List<bool> gunsUsed = new List<bool>();
	public List<bool> meleeUsed = new List<bool>();

	/// <summary>
	/// The level these stats belong to (sessionDataBig.curLevel); -1 before the first frame.
	/// </summary>
	public int statsLevel = -1;

	void Awake()
	{
		gc = GameController.gameController;
		ResetStats();
	}

	/// <summary>
	/// Zeroes every stat for a new level.
	/// </summary>
	public void ResetStats()
	{
		List<int>[] counters = { killed, knockedOut, indirectlyKilled, innocentsKilled, angered, damageTaken, destruction, stoleItems };
		foreach (List<int> counter in counters)
		{
			counter.Clear();
			counter.AddRange(new int[3]);
		}
		timeTaken.Clear();
		timeTaken.AddRange(new float[3]);
		gunsUsed.Clear();
		gunsUsed.AddRange(new bool[3]);
		meleeUsed.Clear();
		meleeUsed.AddRange(new bool[3]);
	}

	/// <summary>
	/// When the level number goes up, this level's stats go into the session totals and start over;
	/// when it goes down a new game has begun and the totals start over too. Then the level clock
	/// counts for each player in the level until the level (or, in co-op, that player) is finished.
	/// </summary>
	void Update()
	{
		int level = gc.sessionDataBig.curLevel;
		if (level != statsLevel)
		{
			if (statsLevel >= 0)
			{
				if (level > statsLevel)
				{
					gc.sessionData.AddLevelStats();
				}
				else
				{
					gc.sessionData.ResetEndStats();
					ResetStats();
				}
			}
			statsLevel = level;
		}
		if (!gc.loadComplete || gc.finishedLevel)
		{
			return;
		}
		if (gc.playerAgent != null && !gc.playerAgent.finishedLevel)
		{
			timeTaken[1] += Time.deltaTime;
		}
		if (gc.coopMode && gc.playerAgent2 != null && !gc.playerAgent2.finishedLevel)
		{
			timeTaken[2] += Time.deltaTime;
		}
	}
}
