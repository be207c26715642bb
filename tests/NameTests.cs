/*
 * Checks NameDB against each table type's tab-separated resource file, where column 0 is the key
 * and column 1 the expected name; an unknown key or unknown type gives the key prefixed with "E_".
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class NameTests
{
	[Fact]
	public void EveryTypeFindsItsFileTextAndAMissingKeyGivesTheMarker()
	{
		Host.Reset();
		NameDB nameDB = new GameObject("NameDB").AddComponent<NameDB>();
		foreach (string type in NameDB.tableTypes)
		{
			string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", type + "NameDB.txt"));
			Assert.NotEmpty(lines);
			foreach (string line in lines)
			{
				string[] row = line.Split('\t');
				Assert.Equal(row[1], nameDB.GetName(row[0], type));
			}
			Assert.Equal("E_NoSuchKey", nameDB.GetName("NoSuchKey", type));
		}
		Assert.Equal("E_Door", nameDB.GetName("Door", "NoSuchType"));
	}
}
