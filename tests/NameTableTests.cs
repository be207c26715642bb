/*
 * Fills a DialogueNameDB with one row per entry of its own rowNames and checks lookups by string
 * key, by row id and by generic row, and that an unknown key gives null.
 */
using System.Collections.Generic;
using Google2u;
using UnityEngine;
using Xunit;

public class NameTableTests
{
	[Fact]
	public void RowsAddedInOrderAreFoundByKeyNameAndRowId()
	{
		DialogueNameDB db = new GameObject("Names").AddComponent<DialogueNameDB>();
		foreach (string key in db.rowNames)
			db.AddRowGeneric(new List<string> { key, " text of " + key + " " });

		Assert.Equal("text of Cop_Strike1", db.GetRow("Cop_Strike1")._English);
		Assert.Equal("text of Cop_Strike1", db.GetRow(DialogueNameDB.rowIds.Cop_Strike1).GetStringDataByIndex(0));
		Assert.Equal("text of NA_InventoryFull", db.GetGenRow("NA_InventoryFull").GetStringDataByIndex(0));
		Assert.Null(db.GetRow("NoSuchKey"));
	}
}
