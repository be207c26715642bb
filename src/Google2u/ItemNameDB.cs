/*
 * Keeps item-name rows in a list that AddRowGeneric fills in load order and Clear empties.
 * GetGenRow finds a row by parsing an item name into its enum position and indexing the list with
 * it, so the enum order and the load order must agree.
 */
using System;
using System.Collections.Generic;

namespace Google2u
{
/// <summary>
/// Item names looked up by position: the enum value is used directly as an index into
/// Rows, so rows must be loaded in the same order as rowIds.
/// </summary>
public class ItemNameDB : Google2uComponentBase, IGoogle2uDB
{
    /// <summary>
    /// 119 members, from Fist at 0 to Wreckage at 118. These are the same names, in the same order,
    /// as the keys of InvItem's details table, so any invItemName from that table parses here.
    /// </summary>
    public enum rowIds
    {
        Fist,
        Knife,
        BaseballBat,
        Crowbar,
        Wrench,
        PoliceBaton,
        Shovel,
        Axe,
        Sword,
        FlamingSword,
        Sledgehammer,
        Chainsaw,
        Blowtorch,
        FlamingHook,
        Jackhammer,
        KnockerMelee,
        ChloroformHankie,
        Handcuffs,
        StealingGlove,
        Pistol,
        Shotgun,
        MachineGun,
        RocketLauncher,
        RocketLauncherInf,
        TranquilizerGun,
        FreezeRay,
        ShrinkRay,
        Flamethrower,
        GhostBlaster,
        Rock,
        BananaPeel,
        BearTrap,
        TossItem,
        BalletShoes,
        BraceletStrength,
        BulletproofVest,
        FireproofSuit,
        HardHat,
        SlaveHelmet,
        Banana,
        BaconCheeseburger,
        HamSandwich,
        Beer,
        Whiskey,
        FirstAidKit,
        Cocktail,
        Flask,
        Syringe,
        Cigarettes,
        Cocaine,
        Cologne,
        CritterUpper,
        ElectroPill,
        Giantizer,
        Shrinker,
        KillerThrower,
        RagePoison,
        Steroids,
        ResurrectionShampoo,
        Lockpick,
        SkeletonKey,
        SafeCrackingTool,
        SafeBuster,
        WindowCutter,
        DoorDetonator,
        Saw,
        SlaveHelmetRemover,
        Key,
        KeyCard,
        SafeCombination,
        AugmentationCanister,
        FreeItemVoucher,
        Translator,
        FourLeafClover,
        FiveLeafClover,
        SixLeafClover,
        MiniFridge,
        CigaretteLighter,
        CubeOfLampey,
        Package,
        Money,
        Silencer,
        AccuracyMod,
        IdentifyWand,
        ArmorDurabilityDoubler,
        MeleeDurabilityDoubler,
        DrinkMixer,
        FoodProcessor,
        AmmoProcessor,
        PortableSellOMatic,
        AmmoStealer,
        HackingTool,
        Laptop,
        RemoteControl,
        Hypnotizer,
        Hypnotizer2,
        Haterator,
        BodyVanisher,
        Boombox,
        CardboardBox,
        Depossessor,
        FriendPhone,
        HearingBlocker,
        HologramItem,
        ItemTeleporter,
        MagicLamp,
        Map,
        MindReaderDevice,
        Newspaper,
        Note,
        QuickEscapeTeleporter,
        Teleporter,
        SlaveHelmetRemote,
        TimeBomb,
        BigBomb,
        VisionDetector,
        WallBypasser,
        WarpZoner,
        Wreckage
    }

    public List<ItemNameDBRow> Rows = new List<ItemNameDBRow>();

    /// <summary>
    /// Appends, so the nth call fills position n-1. Fewer than two input entries make the indexer
    /// throw, and later entries are ignored.
    /// </summary>
    public override void AddRowGeneric(List<string> input)
    {
        // input[0] is the key and input[1] the English text.
        Rows.Add(new ItemNameDBRow(input[0], input[1]));
    }

    /// <summary>
    /// Afterwards every lookup falls out of range, so GetGenRow logs an error and returns null
    /// until rows are added again.
    /// </summary>
    public override void Clear()
    {
        Rows.Clear();
    }

    public IGoogle2uRow GetGenRow(string in_RowString)
    {
        IGoogle2uRow retVal = null;
        try
        {
            // Example: "Pistol" parses to 19 and returns Rows[19]. Parsing is case-sensitive, so
            // "pistol" fails, while a number string such as "5" is taken directly as a position.
            retVal = Rows[(int)System.Enum.Parse(typeof(rowIds), in_RowString)];
        }
        catch (ArgumentException)
        {
            // Null input and a position beyond the loaded rows also end here:
            // ArgumentNullException and ArgumentOutOfRangeException derive from ArgumentException.
            // In every case the method logs and returns null rather than throwing.
            UnityEngine.Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
        }
        return retVal;
    }
}
}
