using System;

namespace Google2u
{
/// <summary>
/// Row of the description name sheet. The key column is passed to the constructor but not stored, so
/// only the trimmed English text is kept.
/// </summary>
[System.Serializable]
public class DescriptionNameDBRow : IGoogle2uRow
{
    public string _English;

    public DescriptionNameDBRow(string __STRING_ID, string __English)
    {
        _English = __English.Trim();
    }

    public int Length
    {
        get { return 1; }
    }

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
