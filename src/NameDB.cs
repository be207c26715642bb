using System;
using System.Collections.Generic;
using Google2u;
using UnityEngine;

// Looks names and texts up in the name tables. GetName(key, type) reads the key's row in the table
// for that type (type "Dialogue" is table Google2u.DialogueNameDB, and so on); a key with no text
// gives "E_" + key, which callers treat as a missing entry.
// Each table fills itself from Resources/<Table>.txt: one row a line, the key, a tab, the English text.
public class NameDB : MonoBehaviour
{
	public static readonly string[] tableTypes = { "Dialogue", "Interface", "Item", "Object", "StatusEffect", "Unlock", "Agent", "Description" };

	public Dictionary<string, IGoogle2uDB> tables = new Dictionary<string, IGoogle2uDB>();
	Dictionary<string, Type> rowIdTypes = new Dictionary<string, Type>();

	private void Awake()
	{
		foreach (string type in tableTypes)
			LoadTable(type);
	}

	// Adds the table for a type (if its class exists) and fills it in its row order.
	void LoadTable(string type)
	{
		string tableName = type + "NameDB";
		Type tableType = typeof(NameDB).Assembly.GetType("Google2u." + tableName);
		if (tableType == null || !typeof(Google2uComponentBase).IsAssignableFrom(tableType))
			return;
		Google2uComponentBase table = (Google2uComponentBase)gameObject.AddComponent(tableType);
		Type rowIds = tableType.GetNestedType("rowIds");
		tables[type] = (IGoogle2uDB)table;
		if (rowIds != null)
			rowIdTypes[type] = rowIds;

		Dictionary<string, string> texts = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>(tableName);
		if (asset != null)
		{
			foreach (string rawLine in asset.text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				int tab = line.IndexOf('\t');
				if (tab <= 0)
					continue;
				texts[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		}
		table.Clear();
		if (rowIds != null)
		{
			// Rows go in rowIds order, so each row sits at its id's index whatever the file's order.
			foreach (string key in Enum.GetNames(rowIds))
			{
				string text;
				texts.TryGetValue(key, out text);
				table.AddRowGeneric(new List<string> { key, text ?? string.Empty });
			}
		}
		else
		{
			foreach (KeyValuePair<string, string> row in texts)
				table.AddRowGeneric(new List<string> { row.Key, row.Value });
		}
	}

	public string GetName(string myName, string type)
	{
		if (string.IsNullOrEmpty(myName))
			return "E_";
		IGoogle2uDB table;
		if (type == null || !tables.TryGetValue(type, out table))
			return "E_" + myName;
		Type rowIds;
		if (rowIdTypes.TryGetValue(type, out rowIds) && !Enum.IsDefined(rowIds, myName))
			return "E_" + myName;
		IGoogle2uRow row = table.GetGenRow(myName);
		if (row == null || row.Length == 0)
			return "E_" + myName;
		string text = row.GetStringDataByIndex(0);
		if (string.IsNullOrEmpty(text))
			return "E_" + myName;
		return text;
	}

	// GetName, or fallback where the table has no text for myName.
	public string GetNameOr(string myName, string type, string fallback)
	{
		string text = GetName(myName, type);
		return text.StartsWith("E_") ? fallback : text;
	}
}
