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
		Host.Step(10);
		return gc;
	}

	static List<Button> ShownButtons(Component gui)
	{
		return gui.GetComponentsInChildren<Button>().Where(b => b.gameObject.activeInHierarchy && b.interactable).ToList();
	}

	static string Label(Button b)
	{
		return b.GetComponentInChildren<Text>().text;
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
	public void InteractingWithALockedDoorShowsItsButtonsAndTheLockpickOpensIt()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		Door door = (Door)gc.spawnerMain.SpawnObjectReal(player.tr.position + new Vector3(2.56f, 0f, 0f), null, "Door");
		door.Lock();
		player.tr.position = door.tr.position + new Vector3(0f, -0.64f, 0f);
		Host.Step(2);

		Input.SetButton("Interact", true);
		Host.Step(1);
		Input.SetButton("Interact", false);
		Host.Step(2);

		List<string> labels = ShownButtons(gc.worldSpaceGUI).Select(Label).ToList();
		string lockpick = gc.worldSpaceGUI.InterfaceName("UseLockpick");
		Assert.Contains(labels, l => l.StartsWith(lockpick));
		Assert.Contains(gc.worldSpaceGUI.InterfaceName("Done"), labels);
		Assert.False(door.open);

		ShownButtons(gc.worldSpaceGUI).First(b => Label(b).StartsWith(lockpick)).OnPointerClick(new PointerEventData());
		Host.Step(200);
		Assert.False(door.locked);
		Assert.True(door.open);
		Assert.Equal(1, player.inventory.FindItem("Lockpick").invItemCount);
		Assert.Empty(Host.Errors);
	}
}
