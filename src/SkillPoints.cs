using System.Collections.Generic;
using UnityEngine;

// Points a player earns for deeds (picking locks, freeing prisoners, a level without killing...);
// every levelPoints points gain a level, and each gained level lets the player pick a trait at the
// level's end (levelsGained counts those picks still owed).
public class SkillPoints : MonoBehaviour
{
	GameController gc;
	public Agent agent;
	public int skillPoints;
	public int skillLevel = 1;
	public int levelsGained;
	public int levelPoints = 1000;

	static readonly Dictionary<string, int> pointValues = new Dictionary<string, int> {
		{ "LockpickPoints", 20 }, { "UnlockSafePoints", 30 }, { "DisarmDetonatorPoints", 30 },
		{ "TamperGeneratorPoints", 20 }, { "PoisonAirPoints", 20 }, { "RemoveSlaveHelmetPoints", 20 },
		{ "RemoveWindowPoints", 10 }, { "FreedSlave", 30 }, { "FreedPrisoner", 30 }, { "FindTreasure", 50 },
		{ "StealPoints", 10 }, { "StealPointsNegative", -10 },
		{ "NoGuns", 100 }, { "OnlyFists", 100 }, { "Destruction", 50 }, { "NoDestruction", 100 },
		{ "StoleLots", 100 }, { "NoAngerLevel", 100 }, { "NoKillLevel", 100 }, { "Massacre", 100 },
		{ "ManySleeping", 50 }, { "NoDamageTaken", 100 }, { "TimeBonus", 50 }
	};

	void Awake ()
	{
		gc = GameController.gameController;
		agent = GetComponent<Agent> ();
	}

	public void AddPoints (string pointsType)
	{
		AddPoints (pointsType, 1);
	}

	// extraNum multiplies the deed's worth (three freed prisoners are worth three times one).
	public void AddPoints (string pointsType, int extraNum)
	{
		if (agent == null || agent.isPlayer == 0)
			return;
		int value;
		if (!pointValues.TryGetValue (pointsType, out value))
			value = 10;
		int amount = value * Mathf.Max (extraNum, 1);
		skillPoints = Mathf.Max (skillPoints + amount, 0);
		if (amount != 0)
			gc.spawnerMain.SpawnStatusText (agent, "ExperienceGained", (amount > 0 ? "+" : string.Empty) + amount + " XP");
		while (skillPoints >= skillLevel * levelPoints) {
			skillLevel++;
			levelsGained++;
			gc.spawnerMain.SpawnStatusText (agent, "LevelUp", gc.nameDB.GetName ("LevelUp", "Interface"));
		}
	}
}
