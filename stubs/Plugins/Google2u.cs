// Stand-in for the Google2u spreadsheet plug-in (not the real plug-in): the base types that the generated tables in src/Google2u build on.
using System.Collections.Generic;
using UnityEngine;

namespace Google2u
{
    public abstract class Google2uComponentBase : MonoBehaviour
    {
        public abstract void AddRowGeneric(List<string> input);

        public abstract void Clear();
    }

    public interface IGoogle2uDB
    {
        IGoogle2uRow GetGenRow(string in_RowString);
    }

    public interface IGoogle2uRow
    {
        int Length { get; }

        string GetStringDataByIndex(int index);
    }
}
