using System.Linq;
using UnityEngine;
using Xunit;

// The level's quests, played through the example's commands.
public class QuestTests
{
	GameController gc;
	Agent player;

	static string Cmd(string line) { return Program.Command(line); }

	string Name(string key) { return gc.nameDB.GetName(key, "Interface"); }

	// The next level loads with the FindBombs event set (as the level roll or a preset would set it).
	Quest FindBombsLevel()
	{
		Host.Reset();
		gc = Program.Start();
		UnityEngine.Random.InitState(3);
		player = gc.playerAgent;
		gc.clock.findBombsTime = 4f;
		gc.loadLevel.NextLevel();
		Host.Step(1);
		gc.levelFeeling = "FindBombs";
		Host.Step(5);
		Quest quest = Assert.Single(player.myQuests);
		Assert.Equal("FindBombs", quest.questType);
		Assert.Same(quest, Assert.Single(gc.quests.mainQuestList));
		Assert.Equal("Accepted", quest.questStatus);
		Assert.True(gc.clock.countingDown);
		return quest;
	}

	// The player takes the bomb out of the chest that holds it.
	void TakeBombOut(PlayfieldObject chest)
	{
		player.tr.position = chest.transform.position;
		Cmd("interact Chest");
		Cmd("press " + chest.objectInvDatabase.FindItem("BigBomb").invItemRealName);
		Cmd("press Done");
		Assert.False(chest.objectInvDatabase.HasItem("BigBomb"));
	}

	[Fact]
	public void ABombTakenOutBeforeTheClockRunsOutIsDefusedWhileTheOthersGoOffAndTheJobFails()
	{
		Quest quest = FindBombsLevel();
		PlayfieldObject[] targets = { quest.questTarget1, quest.questTarget2, quest.questTarget3 };
		Assert.All(targets, t => Assert.True(t.objectInvDatabase.HasItem("BigBomb")));

		PlayfieldObject defused = targets[0];
		TakeBombOut(defused);
		Assert.True(player.inventory.HasItem("BigBomb"));
		Assert.Equal("Accepted", quest.questStatus);
		Assert.True(gc.clock.countingDown);

		for (int i = 0; i < 400 && gc.clock.countingDown; i++)
			Host.Step(1);
		Assert.False(gc.clock.countingDown);
		Vector3[] blasts = Object.FindObjectsOfType<Explosion>().Select(e => e.transform.position).ToArray();
		Assert.Equal(2, blasts.Length);
		Assert.All(targets.Where(t => t != defused), t => Assert.Contains(t.transform.position, blasts));
		Assert.DoesNotContain(defused.transform.position, blasts);
		Assert.True(defused != null && !((ObjectReal)defused).destroyed);
		Assert.Equal("Failed", quest.questStatus);
		Assert.Contains(Name("QuestFailed") + ": " + Name("QuestFindBombs"), Cmd("wait 1"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AllThreeBombsTakenOutEndTheJobDoneAndStopTheClock()
	{
		Quest quest = FindBombsLevel();
		foreach (PlayfieldObject chest in new[] { quest.questTarget1, quest.questTarget2, quest.questTarget3 })
			TakeBombOut(chest);
		Assert.Equal("Done", quest.questStatus);
		Assert.False(gc.clock.countingDown);
		Assert.Contains(Name("QuestDone") + ": " + Name("QuestFindBombs"), Cmd("wait 1"));
		Assert.Empty(Host.Errors);
	}
}
