using System.Linq;
using UnityEngine;
using Xunit;

// The level's quests, played through the example's commands.
public class QuestTests
{
	[Fact]
	public void ABombTakenOutBeforeTheClockRunsOutIsDefusedWhileTheOthersGoOff()
	{
		Host.Reset();
		GameController gc = Program.Start();
		UnityEngine.Random.InitState(3);
		Agent player = gc.playerAgent;
		gc.clock.findBombsTime = 4f;
		// The next level loads with the FindBombs event set (as the level roll or a preset would set it).
		gc.loadLevel.NextLevel();
		Host.Step(1);
		gc.levelFeeling = "FindBombs";
		Host.Step(5);

		Quest quest = Assert.Single(player.myQuests);
		Assert.Equal("FindBombs", quest.questType);
		Assert.Same(quest, Assert.Single(gc.quests.mainQuestList));
		PlayfieldObject[] targets = { quest.questTarget1, quest.questTarget2, quest.questTarget3 };
		Assert.All(targets, t => Assert.True(t.objectInvDatabase.HasItem("BigBomb")));
		Assert.True(gc.clock.countingDown);

		PlayfieldObject defused = Program.Find("Chest");
		Assert.Contains(defused, targets);
		Program.Command("interact Chest");
		Program.Command("press " + defused.objectInvDatabase.FindItem("BigBomb").invItemRealName);
		Program.Command("press Done");
		Assert.False(defused.objectInvDatabase.HasItem("BigBomb"));
		Assert.True(player.inventory.HasItem("BigBomb"));
		Assert.True(gc.clock.countingDown);

		for (int i = 0; i < 400 && gc.clock.countingDown; i++)
			Host.Step(1);
		Assert.False(gc.clock.countingDown);
		Vector3[] blasts = Object.FindObjectsOfType<Explosion>().Select(e => e.transform.position).ToArray();
		Assert.Equal(2, blasts.Length);
		Assert.All(targets.Where(t => t != defused), t => Assert.Contains(t.transform.position, blasts));
		Assert.DoesNotContain(defused.transform.position, blasts);
		Assert.True(defused != null && !((ObjectReal)defused).destroyed);
		Assert.Empty(Host.Errors);
	}
}
