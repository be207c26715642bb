using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The run's state that lasts across levels and games: the level reached, the unlock lists and
/// diamonds (built and saved by Unlocks), chosen challenges and loadouts, pro tips still to show,
/// and the text shown while the next floor generates.
/// </summary>
public class SessionDataBig : MonoBehaviour
{
	public int curLevel;
	public string nextLevelType = "Normal";
	public bool coopMode;
	public int totalDeaths;
	/// <summary>
	/// Minimap mode; "AlwaysOn" keeps it shown.
	/// </summary>
	public string minimapSetting = "Normal";

	public List<Unlock> challengeUnlocks = new List<Unlock>();
	public List<Unlock> floorUnlocks = new List<Unlock>();
	public List<Unlock> itemUnlocks = new List<Unlock>();
	public List<Unlock> loadoutUnlocks = new List<Unlock>();
	public List<Unlock> traitUnlocks = new List<Unlock>();
	public List<Unlock> achievementUnlocks = new List<Unlock>();

	/// <summary>
	/// Diamonds each player can spend on unlocks, indexed by agent.isPlayer.
	/// </summary>
	public List<int> diamonds = new List<int> { 0, 0, 0 };

	/// <summary>
	/// Chosen challenges; ScrollingMenu points this at gc.challenges.
	/// </summary>
	public List<string> challenges = new List<string>();
	/// <summary>
	/// The loadout chosen by player 1 and player 2 (at most one entry each).
	/// </summary>
	public List<string> loadouts1 = new List<string>();
	public List<string> loadouts2 = new List<string>();

	public List<string> proTips = new List<string>();
	public List<string> earlyProTips = new List<string>();
	public bool finishedEarlyProTips;
	public string generatingFloorText = string.Empty;
	public string proTipText = string.Empty;
}
