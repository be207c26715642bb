/*
 * Holds one item's fixed details and its per-copy state. SetupDetails turns the item's name into
 * details by reading a one-line row from a static table: four positional fields, then optional
 * tags. From these it derives the weapon flag, a default throw distance, a random syringe effect,
 * the display name and the icon. ItemSetup runs SetupDetails and then binds the item to an
 * inventory database through its agent or container; slotNum reads the item's position back from
 * that database. Using and targeting go through the item's ItemFunctions, and CompareTo gives the
 * weapon-cycle order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The data of one item in an inventory (or of an item lying on the floor). An empty inventory slot
// is an InvItem with no name. SetupDetails fills the item's details from the table below, keyed by
// invItemName.
[System.Serializable]
public class InvItem : IComparable<InvItem>
{
	/// <summary>
	/// Key into the details table and also the Resources path of the icon. A null name, or one
	/// missing from the table, gets SetupDetails' default row instead of an error.
	/// </summary>
	public string invItemName;
	/// <summary>
	/// Display name. It comes from the game controller's name database when that gives a usable
	/// one, otherwise it is invItemName with spaces inserted.
	/// </summary>
	public string invItemRealName;
	public int invItemCount;
	public string itemType;
	public int itemValue;
	/// <summary>
	/// Third field of the row (24 for Pistol). initCountAI starts equal to it and changes only
	/// where an aiInit tag sets it; every aiInit in the table repeats initCount.
	/// </summary>
	public int initCount;
	public float initCountAI;
	public int maxAmmo;
	/// <summary>
	/// Set from hier. CompareTo uses it to order weapons of one type.
	/// </summary>
	public float hierarchy;
	public bool stackable;
	/// <summary>
	/// Set by stackC, which only Cocktail and Syringe have; neither row sets the plain stackable
	/// flag.
	/// </summary>
	public bool stackableContents;
	/// <summary>
	/// Effect names the item carries: an armor's has value, or a new syringe's random effect.
	/// SetupDetails never clears it, and addStatusEffectFromContents applies each entry.
	/// </summary>
	public List<string> contents = new List<string>();
	/// <summary>
	/// Replaced by a new list on every SetupDetails call, so it holds only the current row's cat
	/// values.
	/// </summary>
	public List<string> Categories = new List<string>();
	public string statusEffect;
	public float healthChange;

	public bool isWeapon;
	public bool isArmor;
	public bool isArmorHead;
	public bool rapidFire;
	public bool nonLethal;
	public bool specialMeleeTexture;
	public float meleeDamage;
	public float throwDamage;
	public float touchDamage;
	public float otherDamage;
	public int throwDistance;
	public string armorDepletionType;
	public int chanceToWear;
	public bool permanentHeadPiece;
	public bool canFix;
	public int speedMod;
	public int enduranceMod;
	public int accuracyMod;
	public int strengthMod;

	public bool questItem;
	public bool cantDrop;
	public bool cantBeCloned;
	public bool canHaveStartingOwner;
	/// <summary>
	/// The one flag that starts true; only the noSpill tag (TossItem, Wreckage) turns it off.
	/// </summary>
	public bool doSpill = true;
	public bool goesInToolbar;
	public bool dontAutomaticallySelect;

	// State of this particular item
	public bool equipped;
	public bool used;
	public bool identifiedContents;
	public bool isTreasure;
	public bool stealable;
	public bool addedToMoneyCount;
	/// <summary>
	/// 0 makes CanSteal return true for any thief.
	/// </summary>
	public int ownerID;
	public int startingChunk;
	public int specificChunk;
	public int specificSector;
	public List<int> chunks = new List<int>();
	public List<int> sectors = new List<int>();
	public int tiedToItemCode;
	public int autoSortToolbarSlot = -1;

	// Where the item is held
	public Agent agent;
	public ObjectReal objectReal;
	public InvDatabase database;
	public InvInterface invInterface;
	public ItemFunctions itemFunctions = new ItemFunctions();

	public string spriteName;
	/// <summary>
	/// Null when no Sprite exists at invItemName's Resources path.
	/// </summary>
	public Sprite itemIcon;
	public ParticleSystem particleSystem;

	// The item's index in its player's inventory, as shown in the inventory slots; -1 when it is not
	// in a player's inventory.
	public int slotNum
	{
		// Recomputed by a list search on every read. This costs a linear scan and gives -1 for an
		// item that isn't in the chosen list.
		get
		{
			// isPlayer is an int here; 0 marks a non-player agent, whose items have no visible
			// slot.
			if (database == null || agent == null || agent.isPlayer == 0)
			{
				return -1;
			}
			// With auto-sort on and an interface attached, slots follow the sorted list, so an
			// item can get a different number than its place in InvItemList.
			List<InvItem> list = (InvSlot.autoSort && database.invInterface != null) ? database.sortedItemList : database.InvItemList;
			// InvItem doesn't override Equals, so IndexOf finds this exact instance, not an
			// equal-looking copy.
			return list.IndexOf(this);
		}
	}

	// Details table: itemType, value, initCount, maxAmmo, then tags (name=value, or a flag).
	// Tags: stack, stackC (stacks by contents), hier, aiInit, melee, throw, touch, other, dist,
	// health, effect, cat (comma list), rapid, nonLethal, spMelee, armor, head, deplete, wear,
	// permanent, canFix, speed, endur, acc, str, quest, cantDrop, noClone, owner, noSpill, toolbar,
	// noAuto (not equipped by itself when picked up), has (a starting content: for armor, the
	// effect it gives while worn).
	static readonly Dictionary<string, string> Details = new Dictionary<string, string>
	{
		{ "Fist", "WeaponMelee 0 1 1 melee=10 cantDrop noClone" },
		{ "Knife", "WeaponMelee 40 100 200 stack hier=2 melee=12 owner" },
		{ "BaseballBat", "WeaponMelee 50 100 200 stack hier=3 melee=15 owner" },
		{ "Crowbar", "WeaponMelee 60 100 200 stack hier=3 melee=13 canFix owner" },
		{ "Wrench", "WeaponMelee 40 100 200 stack hier=2 melee=12 canFix owner" },
		{ "PoliceBaton", "WeaponMelee 50 100 200 stack hier=3 melee=14 owner" },
		{ "Shovel", "WeaponMelee 50 100 200 stack hier=3 melee=15 owner" },
		{ "Axe", "WeaponMelee 80 100 200 stack hier=5 melee=20 owner" },
		{ "Sword", "WeaponMelee 100 100 200 stack hier=6 melee=22 owner" },
		{ "FlamingSword", "WeaponMelee 150 100 200 stack hier=7 melee=25 owner" },
		{ "Sledgehammer", "WeaponMelee 100 100 200 stack hier=6 melee=25 owner" },
		{ "Chainsaw", "WeaponMelee 150 100 200 stack hier=8 melee=30 owner" },
		{ "Blowtorch", "WeaponMelee 80 100 200 stack hier=4 melee=15 owner" },
		{ "FlamingHook", "WeaponMelee 0 100 200 stack hier=5 melee=20 cantDrop noClone" },
		{ "Jackhammer", "WeaponMelee 0 100 200 stack hier=6 melee=25 cantDrop noClone" },
		{ "KnockerMelee", "WeaponMelee 0 100 200 stack hier=4 melee=15 cantDrop noClone" },
		{ "ChloroformHankie", "WeaponMelee 80 1 1 hier=1 melee=1 nonLethal spMelee owner" },
		{ "Handcuffs", "WeaponMelee 60 1 1 hier=1 melee=1 nonLethal spMelee owner" },
		{ "StealingGlove", "WeaponMelee 100 1 1 hier=1 melee=1 nonLethal spMelee owner" },

		{ "Pistol", "WeaponProjectile 60 24 60 stack hier=2 aiInit=24 owner" },
		{ "Shotgun", "WeaponProjectile 120 12 30 stack hier=4 aiInit=12 owner" },
		{ "MachineGun", "WeaponProjectile 150 60 150 stack hier=5 aiInit=60 rapid owner" },
		{ "RocketLauncher", "WeaponProjectile 250 5 10 stack hier=7 aiInit=5 owner" },
		{ "RocketLauncherInf", "WeaponProjectile 0 99 99 stack hier=7 aiInit=99 cantDrop noClone" },
		{ "TranquilizerGun", "WeaponProjectile 100 10 20 stack hier=1 aiInit=10 nonLethal owner" },
		{ "FreezeRay", "WeaponProjectile 150 10 20 stack hier=3 aiInit=10 owner" },
		{ "ShrinkRay", "WeaponProjectile 150 10 20 stack hier=3 aiInit=10 owner" },
		{ "Flamethrower", "WeaponProjectile 200 100 200 stack hier=6 aiInit=100 rapid owner" },
		{ "GhostBlaster", "WeaponProjectile 200 100 200 stack hier=6 aiInit=100 rapid owner" },

		{ "Rock", "WeaponThrown 5 5 20 stack hier=1 throw=10 dist=8" },
		{ "BananaPeel", "WeaponThrown 2 1 20 stack hier=1 throw=2 touch=5 dist=6 noAuto" },
		{ "BearTrap", "WeaponThrown 40 1 10 stack hier=1 throw=5 touch=30 dist=4 noAuto owner" },
		{ "TossItem", "WeaponThrown 0 1 1 throw=30 dist=6 cantDrop noClone noSpill" },

		{ "BalletShoes", "Armor 60 100 100 armor hier=1 deplete=Everything speed=1 owner" },
		{ "BraceletStrength", "Armor 80 100 100 armor hier=1 deplete=MeleeAttack str=1 owner" },
		{ "BulletproofVest", "Armor 100 100 100 armor hier=2 deplete=Bullet endur=1 canFix owner has=ResistBullets" },
		{ "FireproofSuit", "Armor 100 100 100 armor hier=2 deplete=Fire owner has=ResistFire" },
		{ "HardHat", "Armor 40 100 100 head hier=1 deplete=Everything wear=30 owner has=ResistDamageSmall" },
		{ "SlaveHelmet", "Armor 0 100 100 head hier=9 deplete=Everything wear=100 permanent cantDrop noClone" },

		{ "Banana", "Food 5 1 0 stack health=10 cat=Food,Usable toolbar owner" },
		{ "BaconCheeseburger", "Food 20 1 0 stack health=35 cat=Food,Usable toolbar owner" },
		{ "HamSandwich", "Food 15 1 0 stack health=25 cat=Food,Usable toolbar owner" },
		{ "Beer", "Food 10 1 0 stack health=15 cat=Food,Alcohol,Usable toolbar owner" },
		{ "Whiskey", "Food 20 1 0 stack health=25 cat=Food,Alcohol,Usable toolbar owner" },
		{ "FirstAidKit", "Consumable 40 1 0 stack health=50 cat=Health,Usable toolbar owner" },
		{ "Cocktail", "Consumable 30 1 0 stackC cat=Drink,Usable toolbar owner" },
		{ "Flask", "Tool 15 1 0 cat=Drink,Usable toolbar owner" },
		{ "Syringe", "Consumable 30 1 0 stackC cat=Drugs,Usable toolbar owner" },
		{ "Cigarettes", "Consumable 10 1 0 stack effect=Nicotine cat=Drugs,Usable toolbar owner" },
		{ "Cocaine", "Consumable 40 1 0 stack effect=Fast cat=Drugs,Usable toolbar owner" },
		{ "Cologne", "Consumable 20 1 0 stack effect=NiceSmelling cat=Usable toolbar owner" },
		{ "CritterUpper", "Consumable 30 1 0 stack effect=Strength cat=Drugs,Usable toolbar owner" },
		{ "ElectroPill", "Consumable 40 1 0 stack effect=ElectroTouch cat=Drugs,Usable toolbar owner" },
		{ "Giantizer", "Consumable 60 1 0 stack effect=Giant cat=Drugs,Usable toolbar owner" },
		{ "Shrinker", "Consumable 40 1 0 stack effect=Shrunk cat=Drugs,Usable toolbar owner" },
		{ "KillerThrower", "Consumable 50 1 0 stack effect=KillerThrower cat=Drugs,Usable toolbar owner" },
		{ "RagePoison", "Consumable 40 1 0 stack effect=Enraged cat=Drugs,Usable toolbar owner" },
		{ "Steroids", "Consumable 40 1 0 stack effect=Strength cat=Drugs,Usable toolbar owner" },
		{ "ResurrectionShampoo", "Consumable 100 1 0 stack effect=Resurrection cat=Usable toolbar owner" },

		{ "Lockpick", "Tool 20 3 0 stack cat=NonUsableTool owner" },
		{ "SkeletonKey", "Tool 100 1 0 stack cat=NonUsableTool owner" },
		{ "SafeCrackingTool", "Tool 60 1 0 stack cat=NonUsableTool owner" },
		{ "SafeBuster", "Tool 60 1 0 stack cat=NonUsableTool owner" },
		{ "WindowCutter", "Tool 30 3 0 stack cat=NonUsableTool owner" },
		{ "DoorDetonator", "Tool 50 1 0 stack cat=NonUsableTool owner" },
		{ "Saw", "Tool 30 1 0 stack cat=NonUsableTool owner" },
		{ "SlaveHelmetRemover", "Tool 50 1 0 stack cat=NonUsableTool owner" },
		{ "Key", "Tool 0 1 0 stack cat=NonUsableTool quest noClone" },
		{ "KeyCard", "Tool 0 1 0 stack cat=NonUsableTool quest noClone" },
		{ "SafeCombination", "Tool 0 1 0 stack cat=NonUsableTool quest noClone" },
		{ "AugmentationCanister", "Tool 100 1 0 stack cat=NonUsableTool owner" },
		{ "FreeItemVoucher", "Tool 50 1 0 stack cat=Passive owner" },
		{ "Translator", "Tool 60 1 0 cat=Passive owner" },
		{ "FourLeafClover", "Tool 40 1 0 cat=Passive owner" },
		{ "FiveLeafClover", "Tool 60 1 0 cat=Passive owner" },
		{ "SixLeafClover", "Tool 80 1 0 cat=Passive owner" },
		{ "MiniFridge", "Tool 60 1 0 cat=Passive owner" },
		{ "CigaretteLighter", "Tool 10 1 0 cat=Passive owner" },
		{ "CubeOfLampey", "Tool 100 1 0 quest cat=Passive" },
		{ "Package", "Tool 0 1 0 cat=NonUsableTool quest noClone" },
		{ "Money", "Tool 1 1 0 stack owner" },

		{ "Silencer", "Combine 40 1 0 stack owner" },
		{ "AccuracyMod", "Combine 40 1 0 stack owner" },
		{ "IdentifyWand", "Combine 40 1 0 stack owner" },
		{ "ArmorDurabilityDoubler", "Combine 50 1 0 stack owner" },
		{ "MeleeDurabilityDoubler", "Combine 50 1 0 stack owner" },
		{ "DrinkMixer", "Combine 60 1 0 owner" },
		{ "FoodProcessor", "Combine 60 1 0 owner" },
		{ "AmmoProcessor", "Combine 80 1 0 owner" },
		{ "PortableSellOMatic", "Combine 80 1 0 owner" },

		{ "AmmoStealer", "Tool 60 1 0 stack cat=Usable toolbar owner" },
		{ "HackingTool", "Tool 60 1 0 cat=Usable toolbar owner" },
		{ "Laptop", "Tool 80 1 0 cat=Usable toolbar owner" },
		{ "RemoteControl", "Tool 60 1 0 cat=Usable toolbar owner" },
		{ "Hypnotizer", "Tool 80 1 0 stack cat=Usable toolbar owner" },
		{ "Hypnotizer2", "Tool 120 1 0 stack cat=Usable toolbar owner" },
		{ "Haterator", "Tool 60 1 0 stack cat=Usable toolbar owner" },
		{ "BodyVanisher", "Tool 40 1 0 stack cat=Usable toolbar owner" },
		{ "Boombox", "Tool 40 1 0 cat=Usable toolbar owner" },
		{ "CardboardBox", "Tool 30 1 0 cat=Usable toolbar owner" },
		{ "Depossessor", "Tool 0 1 0 cat=Usable toolbar cantDrop noClone" },
		{ "FriendPhone", "Tool 80 1 0 stack cat=Usable toolbar owner" },
		{ "HearingBlocker", "Tool 50 1 0 stack cat=Usable toolbar owner" },
		{ "HologramItem", "Tool 40 1 0 stack cat=Usable toolbar owner" },
		{ "ItemTeleporter", "Tool 60 1 0 cat=Usable toolbar owner" },
		{ "MagicLamp", "Tool 100 1 0 cat=Usable toolbar owner" },
		{ "Map", "Tool 20 1 0 cat=Usable toolbar owner" },
		{ "MindReaderDevice", "Tool 60 1 0 cat=Usable toolbar owner" },
		{ "Newspaper", "Tool 5 1 0 cat=Usable toolbar owner" },
		{ "Note", "Tool 0 1 0 cat=Usable toolbar owner" },
		{ "QuickEscapeTeleporter", "Tool 60 1 0 stack cat=Usable toolbar owner" },
		{ "Teleporter", "Tool 80 1 0 stack cat=Usable toolbar owner" },
		{ "SlaveHelmetRemote", "Tool 0 1 0 cat=Usable toolbar noClone" },
		{ "TimeBomb", "Tool 80 1 0 stack cat=Usable,Explosive toolbar owner" },
		{ "BigBomb", "Tool 120 1 0 stack cat=Explosive owner" },
		{ "VisionDetector", "Tool 40 1 0 cat=Usable toolbar owner" },
		{ "WallBypasser", "Tool 60 1 0 stack cat=Usable toolbar owner" },
		{ "WarpZoner", "Tool 150 1 0 stack cat=Usable toolbar owner" },

		{ "Wreckage", "NonItem 0 1 0 throw=5 noClone noSpill" },
	};

	// Effects a new syringe may hold.
	static readonly string[] SyringeEffects = { "Poisoned", "Fast", "Strength", "Giant", "Shrunk", "Enraged", "Slow", "Weak", "Confused", "RegenerateHealth" };

	/// <summary>
	/// Treats the item as new, so starting contents are added too.
	/// </summary>
	public void SetupDetails()
	{
		SetupDetails(false);
	}

	// Fills the item's details from the table. A new item (notNew false) also gets its starting
	// contents; a copy of an existing item keeps the contents it came with.
	public void SetupDetails(bool notNew)
	{
		string row;
		// Falls back to a default unusable tool worth 10 with a starting count of 1, instead of
		// throwing.
		if (invItemName == null || !Details.TryGetValue(invItemName, out row))
		{
			row = "Tool 10 1 0 cat=NonUsableTool owner";
		}

		// Fields are separated by single spaces, and the first four are positional. A doubled
		// space there would leave an empty field that int.Parse rejects.
		string[] parts = row.Split(' ');
		// For Pistol, "WeaponProjectile 60 24 60 stack hier=2 aiInit=24 owner" gives itemType
		// WeaponProjectile, itemValue 60, initCount 24 and maxAmmo 60. Its tags then set
		// stackable, hierarchy 2, initCountAI 24 and canHaveStartingOwner, and further down
		// throwDistance becomes 6.
		itemType = parts[0];
		itemValue = int.Parse(parts[1]);
		initCount = int.Parse(parts[2]);
		maxAmmo = int.Parse(parts[3]);
		initCountAI = initCount;
		// Only the categories are reset. Every other tagged field is assigned only when its tag is
		// present. So running SetupDetails again after changing invItemName keeps the earlier
		// row's flags and values wherever the new row lacks the tag.
		Categories = new List<string>();

		// Tags start at the fifth field. A tag without '=' gets an empty value, and a tag name the
		// switch doesn't list is ignored.
		for (int i = 4; i < parts.Length; i++)
		{
			string[] tag = parts[i].Split('=');
			string val = tag.Length > 1 ? tag[1] : string.Empty;
			switch (tag[0])
			{
				case "stack": stackable = true; break;
				case "stackC": stackableContents = true; break;
				case "hier": hierarchy = float.Parse(val); break;
				case "aiInit": initCountAI = float.Parse(val); break;
				case "melee": meleeDamage = float.Parse(val); break;
				case "throw": throwDamage = float.Parse(val); break;
				case "touch": touchDamage = float.Parse(val); break;
				case "other": otherDamage = float.Parse(val); break;
				case "dist": throwDistance = int.Parse(val); break;
				case "health": healthChange = float.Parse(val); break;
				case "effect": statusEffect = val; break;
				// Beer's cat=Food,Alcohol,Usable adds three entries, in that order.
				case "cat": Categories.AddRange(val.Split(',')); break;
				case "rapid": rapidFire = true; break;
				case "nonLethal": nonLethal = true; break;
				case "spMelee": specialMeleeTexture = true; break;
				case "armor": isArmor = true; break;
				case "head": isArmorHead = true; break;
				case "deplete": armorDepletionType = val; break;
				case "wear": chanceToWear = int.Parse(val); break;
				case "permanent": permanentHeadPiece = true; break;
				case "canFix": canFix = true; break;
				case "speed": speedMod = int.Parse(val); break;
				case "endur": enduranceMod = int.Parse(val); break;
				case "acc": accuracyMod = int.Parse(val); break;
				case "str": strengthMod = int.Parse(val); break;
				case "quest": questItem = true; break;
				case "cantDrop": cantDrop = true; break;
				case "noClone": cantBeCloned = true; break;
				case "owner": canHaveStartingOwner = true; break;
				case "noSpill": doSpill = false; break;
				case "toolbar": goesInToolbar = true; break;
				case "noAuto": dontAutomaticallySelect = true; break;
				// Only for a new item, and never twice: a new BulletproofVest gets ResistBullets
				// once, even if SetupDetails runs on it again.
				case "has": if (!notNew && !contents.Contains(val)) contents.Add(val); break;
			}
		}

		// Armor, food, tools and the other types are never weapons, whatever damage tags their
		// rows carry.
		isWeapon = itemType == "WeaponMelee" || itemType == "WeaponProjectile" || itemType == "WeaponThrown";
		// A weapon without dist gets 6, as Knife and Pistol do. Rock keeps 8, BearTrap keeps 4,
		// and non-weapons such as Wreckage stay at 0.
		if (isWeapon && throwDistance == 0)
		{
			throwDistance = 6;
		}

		// A new syringe that holds nothing yet gets one of the ten effects. With int bounds
		// Random.Range excludes the maximum, so indices 0 to 9 are all possible. A copy (notNew
		// true) keeps what it holds.
		if (!notNew && invItemName == "Syringe" && contents.Count == 0)
		{
			contents.Add(SyringeEffects[UnityEngine.Random.Range(0, SyringeEffects.Length)]);
		}

		// Starts from the key so the item has a name even without a game controller or name
		// database.
		invItemRealName = invItemName;
		GameController gc = GameController.gameController;
		if (gc != null && gc.nameDB != null && invItemName != null)
		{
			string realName = gc.nameDB.GetName(invItemName, "Item");
			// A null or empty answer, or one beginning with E_, is rejected and the key stays.
			if (!string.IsNullOrEmpty(realName) && !realName.StartsWith("E_"))
			{
				invItemRealName = realName;
			}
		}
		// This also runs when the name database returned exactly the key. Further examples:
		// Hypnotizer2 becomes Hypnotizer 2, and CubeOfLampey becomes Cube Of Lampey.
		if (invItemRealName == invItemName && invItemName != null)
		{
			// Without a name in the item table, "FirstAidKit" shows as "First Aid Kit".
			invItemRealName = System.Text.RegularExpressions.Regex.Replace(invItemName, "(?<=[a-z])(?=[A-Z0-9])", " ");
		}

		// The icon is looked up by the key, not by the display name.
		LoadItemSprite(invItemName);
	}

	// Sets up an item that is about to go into an inventory: its details, and the database it sits
	// in (from its agent or container).
	public void ItemSetup(bool notNew)
	{
		// A null ItemFunctions is replaced before anything else, since UseItem and TargetObject
		// call through it.
		if (itemFunctions == null)
		{
			itemFunctions = new ItemFunctions();
		}
		SetupDetails(notNew);

		// A database already set is kept. Otherwise the agent's inventory wins over a container's;
		// with neither, database stays null and slotNum gives -1.
		if (database == null)
		{
			if (agent != null)
			{
				database = agent.inventory;
			}
			else if (objectReal != null)
			{
				database = objectReal.objectInvDatabase;
			}
		}
	}

	/// <summary>
	/// spriteName is set even when loading fails, so it can name a sprite that itemIcon doesn't
	/// hold.
	/// </summary>
	public void LoadItemSprite(string newSpriteName)
	{
		spriteName = newSpriteName;
		itemIcon = Resources.Load<Sprite>(newSpriteName);
	}

	/// <summary>
	/// Passes the item's own agent, which is null for an item no agent holds.
	/// </summary>
	public void UseItem()
	{
		itemFunctions.UseItem(this, agent);
	}

	public bool TargetObject(PlayfieldObject otherObject, string combineType)
	{
		return itemFunctions.TargetObject(this, agent, otherObject, combineType);
	}

	/// <summary>
	/// With no causing agent, no effect has its cause set.
	/// </summary>
	public void addStatusEffectFromContents(Agent myAgent)
	{
		addStatusEffectFromContents(myAgent, null);
	}

	// Gives the agent every status effect the item holds (a syringe's, cocktail's or flask's
	// contents). When another agent caused it, that agent is remembered as the cause.
	public void addStatusEffectFromContents(Agent myAgent, Agent causingAgent)
	{
		// Empty contents add nothing. A name listed twice is added twice and matched twice.
		foreach (string effect in contents)
		{
			myAgent.statusEffects.AddStatusEffect(effect);

			if (causingAgent != null)
			{
				// Every status effect with that name gets the cause, including one the agent
				// already had before this call.
				foreach (StatusEffect statusEffect in myAgent.statusEffects.StatusEffectList)
				{
					if (statusEffect.statusEffectName == effect)
					{
						statusEffect.causingAgent = causingAgent;
					}
				}
			}
		}
	}

	// An item taken from a container counts as stolen unless the taker owns the container's area.
	public bool CanSteal(Agent thief)
	{
		if (ownerID == 0)
		{
			return true;
		}
		// Otherwise the result is false only when both the owner and the starting chunk match.
		// With ownerID 3 and startingChunk 7, a thief with ownerID 3 from chunk 7 gets false,
		// while the same owner from chunk 8 gets true.
		return !(thief.ownerID == ownerID && thief.startingChunk == startingChunk);
	}

	// Weapon order for the weapon cycle: the fist first, then melee, thrown and projectile weapons,
	// each by hierarchy, then by name.
	public int CompareTo(InvItem other)
	{
		// Any item sorts after null.
		if (other == null)
		{
			return 1;
		}
		// The fist comes first, whatever its type or hierarchy.
		int mine = invItemName == "Fist" ? 0 : 1;
		int theirs = other.invItemName == "Fist" ? 0 : 1;
		if (mine != theirs)
		{
			return mine.CompareTo(theirs);
		}
		// Type decides before hierarchy: Knife (melee, hier 2) comes before Rock (thrown, hier 1).
		int typeOrder = TypeOrder(itemType).CompareTo(TypeOrder(other.itemType));
		if (typeOrder != 0)
		{
			return typeOrder;
		}
		// Within a type, lower hierarchy comes first: Axe (5) before Sword (6).
		int hierOrder = hierarchy.CompareTo(other.hierarchy);
		if (hierOrder != 0)
		{
			return hierOrder;
		}
		// Ties fall back to ordinal name order: Knife comes before Wrench, both melee with
		// hierarchy 2.
		return string.CompareOrdinal(invItemName, other.invItemName);
	}

	/// <summary>
	/// Every other type, including null, gets 3 and so sorts after all weapons.
	/// </summary>
	static int TypeOrder(string type)
	{
		if (type == "WeaponMelee") return 0;
		if (type == "WeaponThrown") return 1;
		if (type == "WeaponProjectile") return 2;
		return 3;
	}
}
