using System.Collections.Generic;
using UnityEngine;

// Weighted random tables. RandomSelect(table, category) picks one value of the named table, each
// value as likely as its weight. The tables come from Resources/RandomSelection.txt: one value a
// line, "Category<TAB>Table<TAB>Value<TAB>Weight".
// A missing table throws, which the item rolls catch and retry; agents with no weapon table get "Empty".
public class RandomSelection : MonoBehaviour
{
	public class Entry
	{
		public string value;
		public int weight;
	}

	public Dictionary<string, List<Entry>> tables = new Dictionary<string, List<Entry>>();

	private void Awake()
	{
		TextAsset asset = Resources.Load<TextAsset>("RandomSelection");
		if (asset != null)
			LoadTables(asset.text);
	}

	public void LoadTables(string text)
	{
		foreach (string rawLine in text.Split('\n'))
		{
			string line = rawLine.TrimEnd('\r');
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			string[] parts = line.Split('\t');
			if (parts.Length < 4)
				continue;
			AddEntry(parts[0], parts[1], parts[2], int.Parse(parts[3]));
		}
	}

	public void AddEntry(string category, string tableName, string value, int weight)
	{
		string key = category + "/" + tableName;
		List<Entry> table;
		if (!tables.TryGetValue(key, out table))
		{
			table = new List<Entry>();
			tables[key] = table;
		}
		table.Add(new Entry { value = value, weight = weight });
	}

	public string RandomSelect(string tableName, string category)
	{
		List<Entry> table;
		if (!tables.TryGetValue(category + "/" + tableName, out table))
		{
			if (category == "AgentWeapons")
				return "Empty";
			throw new KeyNotFoundException("No random table " + tableName + " in " + category);
		}
		int total = 0;
		foreach (Entry entry in table)
			total += entry.weight;
		int roll = Random.Range(0, total);
		foreach (Entry entry in table)
		{
			if (roll < entry.weight)
				return entry.value;
			roll -= entry.weight;
		}
		return table[table.Count - 1].value;
	}
}
