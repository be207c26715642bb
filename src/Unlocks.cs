using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Builds the unlock lists in SessionDataBig from the data file Resources/UnlockData and keeps
/// them: DoUnlock unlocks an entry, IsUnlocked asks, SaveUnlockData writes what has to last (the
/// unlock flags, diamonds, chosen challenges, loadouts, total deaths and the pro tips still to show) and
/// LoadUnlockData reads it back. The save is kept in savedData and written to a file in the folder where
/// the engine keeps the game's saved data, so the next start reads it back.
/// </summary>
public class Unlocks : MonoBehaviour
{
	GameController gc;

	public bool loadedUnlocks;
	public string savedData = string.Empty;

	static string SaveFilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "Unlocks.txt"); }
	}

	void Awake()
	{
		gc = GameController.gameController;
	}

	void Start()
	{
		LoadUnlockData();
	}

	/// <summary>
	/// The SessionDataBig list holding unlocks of this type.
	/// </summary>
	public List<Unlock> GetList(string unlockType)
	{
		SessionDataBig sdb = gc.sessionDataBig;
		switch (unlockType)
		{
			case "Challenge": return sdb.challengeUnlocks;
			case "Floor": return sdb.floorUnlocks;
			case "Item": return sdb.itemUnlocks;
			case "Loadout": return sdb.loadoutUnlocks;
			case "Trait": return sdb.traitUnlocks;
			case "Achievement": return sdb.achievementUnlocks;
		}
		return null;
	}

	public Unlock FindUnlock(string unlockName, string unlockType)
	{
		List<Unlock> list = GetList(unlockType);
		if (list != null)
		{
			foreach (Unlock unlock in list)
			{
				if (unlock.unlockName == unlockName)
				{
					return unlock;
				}
			}
		}
		return null;
	}

	// A name that is no unlock of this type has nothing to unlock (the menus ask about a trait
	// prerequisite as an item first).
	public bool IsUnlocked(string unlockName, string unlockType)
	{
		Unlock unlock = FindUnlock(unlockName, unlockType);
		return unlock == null || unlock.unlocked;
	}

	/// <summary>
	/// Unlocks the entry and saves. Unknown names are ignored.
	/// </summary>
	public void DoUnlock(string unlockName, string unlockType)
	{
		Unlock unlock = FindUnlock(unlockName, unlockType);
		if (unlock == null || unlock.unlocked)
		{
			return;
		}
		unlock.unlocked = true;
		unlock.nowAvailable = true;
		SaveUnlockData();
	}

	/// <summary>
	/// Builds the lists once (from Resources/UnlockData: type, name, cost, unlocked at start,
	/// prerequisites, agents, English name, English description; tab-separated, "-" for none),
	/// sets Unlock's counts, then applies the saved data.
	/// </summary>
	public void LoadUnlockData()
	{
		if (!loadedUnlocks)
		{
			loadedUnlocks = true;
			TextAsset data = Resources.Load<TextAsset>("UnlockData");
			if (data != null)
			{
				foreach (string rawLine in data.text.Split('\n'))
				{
					string line = rawLine.TrimEnd('\r');
					if (line.Trim() == string.Empty || line.StartsWith("#"))
					{
						continue;
					}
					string[] col = line.Split('\t');
					if (col.Length < 8 || GetList(col[0]) == null)
					{
						continue;
					}
					Unlock unlock = new Unlock(col[1], col[0]);
					unlock.cost = int.Parse(col[2]);
					unlock.unlocked = col[3] == "1";
					unlock.nowAvailable = unlock.unlocked;
					unlock.prerequisites = SplitList(col[4]);
					unlock.agents = SplitList(col[5]);
					unlock.unlockRealName = LookUp(unlock.unlockName, unlock.unlockType, col[6]);
					unlock.unlockDescription = LookUp("D_" + unlock.unlockName, unlock.unlockType, col[7]);
					GetList(unlock.unlockType).Add(unlock);
				}
			}
			SessionDataBig sdb = gc.sessionDataBig;
			Unlock.challengeCount = sdb.challengeUnlocks.Count;
			Unlock.floorCount = sdb.floorUnlocks.Count;
			Unlock.itemCount = sdb.itemUnlocks.Count;
			Unlock.loadoutCount = sdb.loadoutUnlocks.Count;
			Unlock.traitCount = sdb.traitUnlocks.Count;
			Unlock.achievementCount = sdb.achievementUnlocks.Count;
		}

		if (File.Exists(SaveFilePath))
		{
			ApplySave(File.ReadAllText(SaveFilePath));
		}
	}

	List<string> SplitList(string field)
	{
		List<string> result = new List<string>();
		if (field != "-" && field != string.Empty)
		{
			result.AddRange(field.Split(','));
		}
		return result;
	}

	/// <summary>
	/// The name table's text for key when it has one, else the data file's English text.
	/// </summary>
	string LookUp(string key, string unlockType, string fallback)
	{
		string table = "Unlock";
		if (unlockType == "Item" || unlockType == "Loadout")
		{
			table = "Item";
		}
		else if (unlockType == "Trait")
		{
			table = "StatusEffect";
		}
		return gc.nameDB != null ? gc.nameDB.GetNameOr(key, table, fallback) : fallback;
	}

	/// <summary>
	/// Writes the save: one line per unlock ("U", type, name, unlocked, nowAvailable), the diamonds,
	/// the chosen challenges and loadouts, the early-tips flag and the tips still to show.
	/// </summary>
	public void SaveUnlockData()
	{
		SessionDataBig sdb = gc.sessionDataBig;
		List<string> lines = new List<string>();
		string[] types = { "Challenge", "Floor", "Item", "Loadout", "Trait", "Achievement" };
		foreach (string unlockType in types)
		{
			foreach (Unlock unlock in GetList(unlockType))
			{
				lines.Add("U\t" + unlockType + "\t" + unlock.unlockName + "\t" + (unlock.unlocked ? 1 : 0) + "\t" + (unlock.nowAvailable ? 1 : 0));
			}
		}
		lines.Add("Diamonds\t" + string.Join(",", sdb.diamonds));
		lines.Add("Challenges\t" + string.Join(",", sdb.challenges));
		lines.Add("Loadouts1\t" + string.Join(",", sdb.loadouts1));
		lines.Add("Loadouts2\t" + string.Join(",", sdb.loadouts2));
		lines.Add("FinishedEarlyProTips\t" + (sdb.finishedEarlyProTips ? 1 : 0));
		lines.Add("TotalDeaths\t" + sdb.totalDeaths);
		if (sdb.earlyProTips != null)
		{
			foreach (string tip in sdb.earlyProTips)
			{
				lines.Add("EarlyProTip\t" + tip);
			}
		}
		if (sdb.proTips != null)
		{
			foreach (string tip in sdb.proTips)
			{
				lines.Add("ProTip\t" + tip);
			}
		}
		savedData = string.Join("\n", lines);
		File.WriteAllText(SaveFilePath, savedData);
	}

	void ApplySave(string saved)
	{
		if (string.IsNullOrEmpty(saved))
		{
			return;
		}
		SessionDataBig sdb = gc.sessionDataBig;
		List<string> earlyTips = new List<string>();
		List<string> tips = new List<string>();
		foreach (string line in saved.Split('\n'))
		{
			string[] col = line.Split('\t');
			switch (col[0])
			{
				case "U":
					Unlock unlock = FindUnlock(col[2], col[1]);
					if (unlock != null)
					{
						unlock.unlocked = col[3] == "1";
						unlock.nowAvailable = col[4] == "1";
					}
					break;
				case "Diamonds":
					List<string> counts = SplitList(col[1]);
					for (int i = 0; i < counts.Count && i < sdb.diamonds.Count; i++)
					{
						sdb.diamonds[i] = int.Parse(counts[i]);
					}
					break;
				case "Challenges":
					sdb.challenges.Clear();
					sdb.challenges.AddRange(SplitList(col[1]));
					break;
				case "Loadouts1":
					sdb.loadouts1.Clear();
					sdb.loadouts1.AddRange(SplitList(col[1]));
					break;
				case "Loadouts2":
					sdb.loadouts2.Clear();
					sdb.loadouts2.AddRange(SplitList(col[1]));
					break;
				case "FinishedEarlyProTips":
					sdb.finishedEarlyProTips = col[1] == "1";
					break;
				case "TotalDeaths":
					sdb.totalDeaths = int.Parse(col[1]);
					break;
				case "EarlyProTip":
					earlyTips.Add(col[1]);
					break;
				case "ProTip":
					tips.Add(col[1]);
					break;
			}
		}
		// The tip lists are filled in place, since ProTip may already share them.
		if (sdb.earlyProTips == null)
		{
			sdb.earlyProTips = new List<string>();
		}
		if (sdb.proTips == null)
		{
			sdb.proTips = new List<string>();
		}
		sdb.earlyProTips.Clear();
		sdb.earlyProTips.AddRange(earlyTips);
		sdb.proTips.Clear();
		sdb.proTips.AddRange(tips);
	}
}
