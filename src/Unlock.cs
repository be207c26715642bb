using System.Collections.Generic;

/// <summary>
/// One entry of an unlock menu (challenges, floors, items, loadouts, traits, achievements). The
/// static counts are the sizes of SessionDataBig's lists, which ScrollingMenu uses as its number of
/// buttons; Unlocks sets them when it builds the lists.
/// </summary>
[System.Serializable]
public class Unlock
{
	public static int challengeCount;
	public static int floorCount;
	public static int itemCount;
	public static int loadoutCount;
	public static int traitCount;
	public static int achievementCount;

	/// <summary>
	/// Key of the unlock: an item, trait, challenge or floor name.
	/// </summary>
	public string unlockName;
	public string unlockRealName;
	public string unlockDescription;
	/// <summary>
	/// "Challenge", "Floor", "Item", "Loadout", "Trait" or "Achievement".
	/// </summary>
	public string unlockType;
	/// <summary>
	/// Price in diamonds for item and trait unlocks.
	/// </summary>
	public int cost;
	public bool unlocked;
	/// <summary>
	/// Set once all prerequisites are unlocked; it stays set and is saved.
	/// </summary>
	public bool nowAvailable;
	public List<string> prerequisites = new List<string>();
	/// <summary>
	/// For traits: the characters for whom this trait is the first one offered at a level up.
	/// </summary>
	public List<string> agents = new List<string>();

	public Unlock()
	{
	}

	public Unlock(string myName, string myType)
	{
		unlockName = myName;
		unlockType = myType;
	}
}
