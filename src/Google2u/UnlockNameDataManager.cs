/*
 * Keeps unlock names as one-column rows of English text in UnlockNameDB's Rows list, filled one
 * row at a time by AddRowGeneric and emptied by Clear. Lookups convert a rowIds value, or a name
 * parsed into one, to an integer and read that list position, so the load order must follow the
 * enum order.
 */
using System;
using System.Collections.Generic;

namespace Google2u
{
/// <summary>
/// Trims the English text and discards the STRING_ID argument; only index 0 and the column name
/// "_English" return the text, and anything else gives an empty string.
/// </summary>
[System.Serializable]
public class UnlockNameDBRow : IGoogle2uRow
{
    //column name and type
    public string _English;

    //constructor
    public UnlockNameDBRow(string __STRING_ID, string __English)
    {
        //argument 1: _STRING_ID is STRING_ID
        //argument 2: _English is English
                _English = __English.Trim();
    }

    //Length - number of non-key columns (so, the columns which directly correspond to the members of this class)
    public int Length
    {
        get { return 1; }
    }

    //index operator - returns non-key column, by index
    public string this[int i]
    {
        get
        {
            return GetStringDataByIndex (i);
        }
    }
    //getter for non-key string columns by index
    public string GetStringDataByIndex(int index)
    {
        string retVal = string.Empty;
        switch (index)
        {
            case 0:
                retVal = _English.ToString();
                break;
        }
        return retVal;
    }

    //getter for non-key columns by name
    public string GetStringData(string colID)
    {
        string retVal = string.Empty;
        switch (colID)
        {
            case "_English":
                retVal = _English.ToString();
                break;
        }
        return retVal;
    }

    //debug string - prints name and values of all columns
    public override string ToString()
    {
        string str = string.Empty;
        str += "{_English : " + _English.ToString() + "} ";
        return str;
    }
}

public class UnlockNameDB : Google2uComponentBase, IGoogle2uDB
{
    /// <summary>
    /// Names matching rowIds entry for entry, so rowNames[7] is "D_NoGuns", the name of enum value
    /// 7.
    /// </summary>
    public string[] rowNames = new string[] { "NoGuns", "NoMelee", "LowHealth", "EveryoneHatesYou", "TimeLimit", "TimeLimit2", "SpeedUp", "D_NoGuns", "D_NoMelee", "D_LowHealth", "D_EveryoneHatesYou", "D_TimeLimit", "D_TimeLimit2", "D_SpeedUp", "Thief_Q", "D_Thief_Q" };

    public enum rowIds
    {
        NoGuns,
        NoMelee,
        LowHealth,
        EveryoneHatesYou,
        TimeLimit,
        TimeLimit2,
        SpeedUp,
        D_NoGuns,
        D_NoMelee,
        D_LowHealth,
        D_EveryoneHatesYou,
        D_TimeLimit,
        D_TimeLimit2,
        D_SpeedUp,
        Thief_Q,
        D_Thief_Q
    }

        public List<UnlockNameDBRow> Rows = new List<UnlockNameDBRow>();

    public override void AddRowGeneric(List<string>input)
    {
        // Column 0 is the key and column 1 the English text; only the text is kept, so the row's
        // position carries its identity.
        Rows.Add(new UnlockNameDBRow(input[0], input[1]));
    }

	public override void Clear () {
		Rows.Clear ();
	}
    public IGoogle2uRow GetGenRow(string in_RowString)
    {
        IGoogle2uRow retVal = null;
        try
        {
            // An unknown or null name raises an exception derived from ArgumentException, which
            // the catch logs before null is returned.
            retVal = Rows[(int)System.Enum.Parse(typeof(rowIds), in_RowString)];
        }
        catch (ArgumentException)
        {
          UnityEngine.Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
        }
        return retVal;
    }
    public IGoogle2uRow GetGenRow(rowIds in_RowID)
    {
        IGoogle2uRow retVal = null;
        try
        {
            // D_NoGuns casts to 7, so this reads the eighth row added.
            retVal =Rows[(int)in_RowID];
        }
        catch (KeyNotFoundException e)
        {
            UnityEngine.Debug.LogError(in_RowID + " not found: " + e.Message);
        }
        return retVal;
    }
    public UnlockNameDBRow GetRow(rowIds in_RowID)
    {
        UnlockNameDBRow retVal = null;
        try
        {
            retVal = Rows[(int)in_RowID];
        }
        catch (KeyNotFoundException e)
        {
            UnityEngine.Debug.LogError(in_RowID + " not found: " + e.Message);
        }
        return retVal;
    }
    public UnlockNameDBRow GetRow(string in_RowString)
    {
        UnlockNameDBRow retVal = null;
        try
        {
            // Same path as GetGenRow(string) but typed; "Thief_Q" parses to 14 and returns
            // Rows[14].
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
