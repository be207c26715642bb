/*
 * Sets up the test assembly and checks a game's first frames. Tests run one after another, and
 * ScratchSaveFolderAttribute runs around each test, so every test saves into a folder of its own.
 * StartTests builds the game by adding the GameController component and stepping frames, then
 * checks the player's starting state and the level's locked door.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Xunit.Sdk;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// Each test keeps the game's saved data in a scratch folder of its own, never in the user's.
[assembly: ScratchSaveFolder]

/// <summary>
/// Before points the save path variable at a new folder under the temp path; After deletes that
/// folder with its contents, but only if the test created it.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
public class ScratchSaveFolderAttribute : BeforeAfterTestAttribute
{
	string folder;

	public override void Before(MethodInfo test)
	{
		folder = Path.Combine(Path.GetTempPath(), "tests-save-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("STANDIN_DATA_PATH", folder);
	}

	public override void After(MethodInfo test)
	{
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}
}

public class StartTests
{
	// As the example (and a scene) does: the GameController object, then frames.
	static GameController StartGame()
	{
		Host.Reset();
		GameController gc = new GameObject("GameController").AddComponent<GameController>();
		// Ten frames let the new controller build the level and the player.
		Host.Step(10);
		return gc;
	}

	[Fact]
	public void TheStartMakesALivePlayerWithFullHealthAndTheStartingKit()
	{
		GameController gc = StartGame();

		Agent player = gc.playerAgent;
		Assert.NotNull(player);
		Assert.Same(player, GameController.gameController.playerAgent);
		Assert.Equal(1, player.isPlayer);
		Assert.False(player.dead);
		Assert.Equal(player.healthMax, player.health);
		Assert.True(player.health > 0f);
		Assert.Equal(50, player.inventory.money.invItemCount);
		Assert.Equal(2, player.inventory.FindItem("Banana").invItemCount);
		Assert.Equal(2, player.inventory.FindItem("Lockpick").invItemCount);
		Assert.True(player.inventory.HasItem("Knife"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheLevelsLockedDoorShowsItsButtonsAndTheLockpickOpensIt()
	{
		Host.Reset();
		GameController gc = Program.Start();
		Agent player = gc.playerAgent;
		Door door = (Door)Program.Find("FrontDoor");
		Assert.True(door.locked);
		Assert.NotEqual(0, door.owner);

		string shown = Program.Command("interact FrontDoor");
		string lockpick = gc.worldSpaceGUI.InterfaceName("UseLockpick");
		// (2) is the count of lockpicks the player carries.
		Assert.Contains("[" + lockpick + " (2)]", shown);
		Assert.Contains("[" + gc.worldSpaceGUI.InterfaceName("Done") + "]", shown);
		Assert.False(door.open);

		Program.Command("press " + lockpick);
		// Two hundred frames let the pick finish; it uses one lockpick, so 2 becomes 1.
		Host.Step(200);
		Assert.False(door.locked);
		Assert.True(door.open);
		Assert.Equal(1, player.inventory.FindItem("Lockpick").invItemCount);
		Assert.Empty(Host.Errors);
	}
}
