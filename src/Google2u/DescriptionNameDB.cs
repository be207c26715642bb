/*
 * Keeps description rows from a sheet in a list and finds one by name. AddRowGeneric appends rows
 * in load order, Clear empties the list, and GetGenRow turns a name into its enum position and
 * indexes the list at that position.
 */
using System;
using System.Collections.Generic;

namespace Google2u
{
/// <summary>
/// Descriptions looked up by position: the enum value is used directly as an index into
/// Rows, so rows must be loaded in the same order as rowIds.
/// </summary>
public class DescriptionNameDB : Google2uComponentBase, IGoogle2uDB
{
    /// <summary>
    /// 65 members: the object names from AirConditioner (position 0) to WindowHelper (57), then
    /// seven more, from Likeable (58) to RegenerateHealthWhenLow (64).
    /// </summary>
    public enum rowIds
    {
        AirConditioner,
        AmmoDispenser,
        ArcadeGame,
        Ash,
        AugmentationBooth,
        BarStool,
        Bars,
        Bathtub,
        Bed,
        Chair,
        ChallengeSetter,
        Chest,
        ChestBasic,
        CloneMachine,
        Computer,
        CornerCombatHelper,
        Counter,
        Crate,
        Crusher,
        DartTrap,
        Desk,
        Door,
        DoorHelper,
        Elevator,
        ExitPoint,
        FireSpewer,
        FlameGrate,
        FlamingBarrel,
        GasVent,
        Generator,
        Gravestone,
        Jukebox,
        Lamp,
        Laser,
        LaserEmitter,
        Refrigerator,
        Safe,
        SecurityCam,
        Shelf,
        Sign,
        SlotMachine,
        Speaker,
        StartingPoint,
        Stove,
        SwitchBasic,
        SwitchFloor,
        Table,
        TableBig,
        Television,
        Toilet,
        Transmogrifier,
        TrapDoor,
        TrashCan,
        Turret,
        Unlocker,
        WasteBasket,
        Window,
        WindowHelper,
        Likeable,
        MoreFollowers,
        GoodTrader,
        KnockbackLess,
        MedicalProfessional,
        IdentifyScience,
        RegenerateHealthWhenLow
    }

    public List<DescriptionNameDBRow> Rows = new List<DescriptionNameDBRow>();

    /// <summary>
    /// The nth call fills position n-1. An input with fewer than two entries makes the indexer
    /// throw, and extra entries are ignored.
    /// </summary>
    public override void AddRowGeneric(List<string> input)
    {
        // input[0] is the key and input[1] the English text.
        Rows.Add(new DescriptionNameDBRow(input[0], input[1]));
    }

    public override void Clear()
    {
        Rows.Clear();
    }

    public IGoogle2uRow GetGenRow(string in_RowString)
    {
        IGoogle2uRow retVal = null;
        try
        {
            // Enum.Parse is case-sensitive and also accepts numbers. "Door" gives 21 and returns
            // Rows[21], and "3" returns Rows[3].
            retVal = Rows[(int)System.Enum.Parse(typeof(rowIds), in_RowString)];
        }
        catch (ArgumentException)
        {
            // Null input, and a position past the loaded rows, also end here, because their
            // exceptions derive from ArgumentException.
            UnityEngine.Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
        }
        return retVal;
    }
}
}
