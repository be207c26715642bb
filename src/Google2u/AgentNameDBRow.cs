using System;

namespace Google2u
{
/// <summary>
/// Row of the agent name sheet. The key column is passed to the constructor but not stored, so
/// only the trimmed English text is kept.
/// </summary>
[System.Serializable]
public class AgentNameDBRow : IGoogle2uRow
{
    public string _English;

    public AgentNameDBRow(string __STRING_ID, string __English)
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
