using System;

namespace Google2u
{
/// <summary>
/// Row of the dialogue sheet, generated in the same form as the other name rows: the key column
/// is passed to the constructor but not stored, so only the trimmed English text is kept.
/// </summary>
[System.Serializable]
public class DialogueNameDBRow : IGoogle2uRow
{
    //column name and type
    public string _English;

    //constructor
    public DialogueNameDBRow(string __STRING_ID, string __English)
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
}
}
