using System;

namespace Google2u
{
/// <summary>
/// Row of the object name sheet. The key column is passed in but dropped; only the trimmed English
/// text is kept.
/// </summary>
[System.Serializable]
public class ObjectNameDBRow : IGoogle2uRow
{
    //column name and type
    public string _English;

    //constructor
    public ObjectNameDBRow(string __STRING_ID, string __English)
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
                // Only index 0 maps to a column; every other index returns an empty string rather
                // than throwing.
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
            // Exact, case-sensitive match; any other column name returns an empty string.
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
