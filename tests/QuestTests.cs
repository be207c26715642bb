/*
 * Plays the level's quests through Program's text commands: TakeJob accepts a giver's quest on its
 * sheet, the test does the job, and HandIn checks the completion notice, the hand-in and the money
 * reward. Start resets the host, starts the game and seeds Unity's random generator with 1, so the
 * level's rolls repeat from run to run; FindBombsLevel instead moves on to a next level that has
 * the FindBombs event. The fields belong to the instance, which xUnit creates anew for each test,
 * and the helpers read them, so Start or FindBombsLevel must run first.
 */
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

	void Start()
	{
		Host.Reset();
		gc = Program.Start();
		player = gc.playerAgent;
		UnityEngine.Random.InitState(1);
	}

	string Press(string key)
	{
		string shown = Cmd("press " + Name(key));
		// A reply that starts with "!" counts as a failed command, and that reply is shown as the
		// failure message.
		Assert.False(shown.StartsWith("!"), shown);
		return shown;
	}

	// The level's person offers the job; the player takes it on the sheet, where it then shows.
	Quest TakeJob(string giver, string questType)
	{
		Agent agent = (Agent)Program.Find(giver);
		Quest quest = agent.questGiverQuest;
		Assert.Equal(questType, quest.questType);
		// The giver's quest is already listed in the main quest list before the player takes it.
		Assert.Contains(quest, gc.quests.mainQuestList);
		Assert.Equal("NotAccepted", quest.questStatus);
		Assert.Contains("[" + Name("Quest") + "]", Cmd("interact " + giver));
		string sheet = Press("Quest");
		Assert.Contains(quest.questText, sheet);
		Assert.Contains("[" + Name("AcceptQuest") + "]", sheet);
		// The accepted quest's text is marked with the QuestAccepted name on the sheet.
		Assert.Contains(quest.questText + " (" + Name("QuestAccepted") + ")", Press("AcceptQuest"));
		Assert.Equal("Accepted", quest.questStatus);
		Assert.Contains(quest, player.myQuests);
		Press("Done");
		return quest;
	}

	// The job done, its ender pays for it on its sheet.
	void HandIn(Quest quest, string ender)
	{
		Assert.Equal("Completed", quest.questStatus);
		// The completion notice shows up in the output of the next command.
		Assert.Contains(Name("QuestCompleted") + ": " + quest.questText, Cmd("wait 1"));
		Cmd("interact " + ender);
		Press("Quest");
		// Money is read before the hand-in so the gain can be compared with the first reward's
		// count.
		int money = player.inventory.money.invItemCount;
		Assert.Contains(Name("QuestDone") + ": " + quest.questText, Press("HandInQuest"));
		Assert.Equal("Done", quest.questStatus);
		Assert.Equal(money + quest.reward1.invItemCount, player.inventory.money.invItemCount);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FlippingTheSwitchDoesTheJobThatAskedForIt()
	{
		Start();
		Quest quest = TakeJob("Worker", "UseObject");
		// The switch that is the quest's target points back to the quest as its use.
		Assert.Same(quest, ((ObjectReal)quest.questTarget1).useForQuest);
		Cmd("interact SwitchBasic");
		Assert.True(((SwitchBasic)quest.questTarget1).switchOn);
		HandIn(quest, "Worker");
	}

	[Fact]
	public void TheNoteGivenForTheJobIsPlantedInTheWastebasket()
	{
		Start();
		Quest quest = TakeJob("Clerk", "PlantItem");
		// Accepting the job hands the player its starting item.
		Assert.True(player.inventory.HasItem(quest.startingItem1.invItemName));
		Cmd("interact WasteBasket");
		// Interacting with the basket moves the note from the player into the basket.
		Assert.True(((WasteBasket)quest.questTarget1).objectInvDatabase.HasItem(quest.startingItem1.invItemName));
		Assert.False(player.inventory.HasItem(quest.startingItem1.invItemName));
		HandIn(quest, "Clerk");
	}

	[Fact]
	public void SmashingTheCrateDoesTheJob()
	{
		Start();
		Quest quest = TakeJob("Shopkeeper", "Destroy");
		// The crate is marked for destruction by this quest.
		Assert.Same(quest, ((ObjectReal)quest.questTarget1).destroyForQuest);
		Cmd("give BaseballBat");
		Cmd("use BaseballBat");
		Cmd("attack Crate");
		Assert.True(((ObjectReal)quest.questTarget1).destroyed);
		HandIn(quest, "Shopkeeper");
	}

	[Fact]
	public void TakingOutTheTargetDoesTheJob()
	{
		Start();
		Quest quest = TakeJob("DrugDealer", "Kill");
		Agent target = (Agent)quest.questTarget1;
		Assert.Same(quest, target.killForQuest);
		Cmd("give Sledgehammer");
		Cmd("use Sledgehammer");
		// Attacks at most 20 times and stops as soon as the target is dead.
		for (int i = 0; i < 20 && !target.dead; i++)
			Cmd("attack " + target.name);
		Assert.True(target.dead);
		HandIn(quest, "DrugDealer");
	}

	[Fact]
	public void ASlaveBoughtAndBroughtToTheGiverIsRescued()
	{
		Start();
		Quest quest = TakeJob("Bartender", "Rescue");
		Agent slave = (Agent)quest.questTarget1;
		Assert.Same(quest, slave.rescueForQuest);
		// 50 money is given so that the player can pay for the slave.
		Cmd("give Money 50");
		Cmd("interact Slavemaster");
		Cmd("press " + Name("PurchaseSlave"));
		Assert.Same(player, slave.employer);
		// Buying the slave counts as both buying the item and taking the retrieve target.
		Assert.True(quest.boughtItem && quest.tookRetrieveTarget);
		HandIn(quest, "Bartender");
	}

	[Fact]
	public void ThePackageBoughtFromItsHolderIsTakenByItsEnder()
	{
		Start();
		Quest quest = TakeJob("Slavemaster", "KillAndRetrieve");
		Agent holder = (Agent)quest.questTarget1;
		Assert.Same(quest, holder.killForQuest);
		// In this quest the giver and the ender are different agents, and the ender points back to
		// the quest.
		Assert.NotSame(quest.questGiver, quest.questEnder);
		Assert.Same(quest, quest.questEnder.questEnderQuest);
		Cmd("give Money 50");
		Cmd("interact " + holder.name);
		Press("BribeQuestMoney");
		Assert.True(player.inventory.HasItem(quest.questTargetName1));
		Assert.True(quest.boughtItem);
		// The ender's talk and its sheet together name the item that it takes.
		Assert.Contains(Name("QuestTakes") + " " + quest.targetItem.invItemRealName, Cmd("interact " + quest.questEnder.name) + Press("Quest"));
		HandIn(quest, quest.questEnder.name);
		// Handing in takes the package away from the player.
		Assert.False(player.inventory.HasItem(quest.questTargetName1));
	}

	// The next level loads with the FindBombs event set (as the level roll or a preset would set it).
	Quest FindBombsLevel()
	{
		Host.Reset();
		gc = Program.Start();
		UnityEngine.Random.InitState(3);
		player = gc.playerAgent;
		// The bomb time is set before the level change so the new level's clock counts down from
		// it.
		gc.clock.findBombsTime = 1.5f;
		gc.loadLevel.NextLevel();
		Host.Step(1);
		// The event is set after one step of the new level, and five more steps let the quest and
		// the clock start.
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
		// The bomb is taken by pressing its shown name, and Done closes the chest's menu.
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
		// Taking out one bomb leaves the quest open and the clock running.
		Assert.True(gc.clock.countingDown);

		// Steps at most 400 times, stopping as soon as the clock ends.
		for (int i = 0; i < 400 && gc.clock.countingDown; i++)
			Host.Step(1);
		Assert.False(gc.clock.countingDown);
		// Only the two chests that still held bombs blow up; the defused one stays whole.
		Vector3[] blasts = Object.FindObjectsOfType<Explosion>().Select(e => e.transform.position).ToArray();
		Assert.Equal(2, blasts.Length);
		Assert.All(targets.Where(t => t != defused), t => Assert.Contains(t.transform.position, blasts));
		Assert.DoesNotContain(defused.transform.position, blasts);
		Assert.True(defused != null && !((ObjectReal)defused).destroyed);
		Assert.Equal("Failed", quest.questStatus);
		// The failure notice shows up in the output of the next command.
		Assert.Contains(Name("QuestFailed") + ": " + Name("QuestFindBombs"), Cmd("wait 1"));
		// The giant blast's fade ends with the player blown up.
		Cmd("wait 60");
		Assert.True(player.dead);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AllThreeBombsTakenOutEndTheJobDoneAndStopTheClock()
	{
		Quest quest = FindBombsLevel();
		foreach (PlayfieldObject chest in new[] { quest.questTarget1, quest.questTarget2, quest.questTarget3 })
			TakeBombOut(chest);
		// With all three bombs taken out, the job is done and the clock stops at once.
		Assert.Equal("Done", quest.questStatus);
		Assert.False(gc.clock.countingDown);
		Assert.Contains(Name("QuestDone") + ": " + Name("QuestFindBombs"), Cmd("wait 1"));
		Assert.Empty(Host.Errors);
	}
}
