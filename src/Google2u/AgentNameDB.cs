using System;
using System.Collections.Generic;

namespace Google2u
{
/// <summary>
/// Agent names looked up by position: the enum value is used directly as an index into
/// Rows, so rows must be loaded in the same order as rowIds.
/// </summary>
public class AgentNameDB : Google2uComponentBase, IGoogle2uDB
{
    public enum rowIds
    {
        FormerSlave,
        Assassin,
        Athlete,
        Bartender,
        Bouncer,
        Celebrity,
        Comedian,
        Cop,
        Doctor,
        DrugDealer,
        Gangbanger,
        GangbangerB,
        Ghost,
        Gorilla,
        Guard,
        Hacker,
        Hobo,
        Hologram,
        Judge,
        ObjectAgent,
        OfficeDrone,
        Player,
        Robot,
        Scientist,
        ShapeShifter,
        Shopkeeper,
        Slave,
        Slavemaster,
        Soldier,
        Thief,
        Vampire,
        Worker,
        Wrestler
    }

    public List<AgentNameDBRow> Rows = new List<AgentNameDBRow>();

    public override void AddRowGeneric(List<string> input)
    {
        // input[0] is the key and input[1] the English text.
        Rows.Add(new AgentNameDBRow(input[0], input[1]));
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
            retVal = Rows[(int)System.Enum.Parse(typeof(rowIds), in_RowString)];
        }
        catch (ArgumentException)
        {
            UnityEngine.Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
        }
        return retVal;
    }
}
}
