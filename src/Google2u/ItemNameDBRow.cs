using System;

namespace Google2u
{
/// <summary>
/// Row of the item name sheet. The key column is passed to the constructor but not stored, so only
/// the trimmed English text is kept.
/// </summary>
[System.Serializable]
public class ItemNameDBRow : IGoogle2uRow
{
    //column name and type
    public string _English;

    //constructor
    public ItemNameDBRow(string __STRING_ID, string __English)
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
                // Index 0 is the only column; any other index, including negatives, falls through
                // and returns an empty string instead of throwing.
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
            // The match is exact and case-sensitive; an unknown column name yields an empty
            // string.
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
}
