/*
 * Drives the game's menus, HUD and forms through Program commands and Host frames, then checks
 * what each screen shows and what it changes in the session and save data. Every test starts from
 * a reset Host and a new game, opens what it needs, presses buttons by their shown label, and
 * steps frames so timed screens move on. Each test ends by requiring Host.Errors to be empty. Menu
 * and Row read the open scrolling menu and one of its rows by unlock name, so they only work while
 * a scrolling menu is showing. The feedback tests also run a local mail server and route the form
 * to it, undoing the routing in finally.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The screens: the scrolling menus (challenges, unlocks, loadouts, floors, level-up traits), the
// stats screen, the status effect, trait and buff displays, pro tips, the weapon wheel, the fader,
// the fps counter and the feedback form.
public class ScreenTests
{
	static GameController StartGame()
	{
		// Resetting first means no object or error from an earlier test carries into this one;
		// Program.Start then returns the new game's controller.
		Host.Reset();
		return Program.Start();
	}

	static ScrollingMenu Menu(GameController gc) { return gc.mainGUI.scrollingMenuScript; }

	static ButtonHelper Row(GameController gc, string unlockName)
	{
		// First throws if no row has this unlock name, so a wrong name fails the test at once
		// instead of yielding null.
		return Menu(gc).buttons.First(b => b.scrollingButtonType == unlockName);
	}

	// A home-base NPC's menu button, as the player talks to them.
	static void TalkAndPress(GameController gc, string npc, string label)
	{
		// The level type is set before spawning, so the NPC is spawned and talked to as at the
		// home base.
		gc.levelType = "HomeBase";
		Program.Command("spawn " + npc);
		Program.Command("interact " + npc);
		Program.Command("press " + label);
	}

	[Fact]
	public void TheChallengeTerminalTogglesChallengesAndLockedOnesCannotBePicked()
	{
		GameController gc = StartGame();
		Program.Command("spawn ChallengeSetter");
		string shown = Program.Command("interact ChallengeSetter");
		// The returned text is what the interaction shows, so the instruction line proves the
		// challenge menu opened, with one row per challenge.
		Assert.Contains(gc.nameDB.GetName("ChallengesInstr", "Interface"), shown);
		Assert.Equal(Unlock.challengeCount, Menu(gc).buttons.Count);

		Program.Command("press No Guns");
		Assert.Equal(new[] { "NoGuns" }, gc.challenges);
		// Same rather than Equal: the controller's list and the session's list must be one object,
		// so a toggle reaches the saved session without a copy.
		Assert.Same(gc.challenges, gc.sessionDataBig.challenges);
		Assert.True(Row(gc, "NoGuns").scrollingHighlighted);
		Program.Command("press No Guns");
		Assert.Empty(gc.challenges);

		Assert.False(Row(gc, "EveryoneHatesYou").button.interactable);
		// A non-interactable row cannot be pressed: the command reports that no button matched,
		// and the list stays empty.
		Assert.StartsWith("! no button", Program.Command("press Everyone Hates You"));
		Assert.Empty(gc.challenges);

		// Cancel closes the menu and releases the terminal, whose interactingAgent goes back to
		// null.
		Program.Command("key UICancel");
		Assert.False(gc.mainGUI.openedScrollingMenu);
		Assert.Null(Program.Find("ChallengeSetter").interactingAgent);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheUnlockStationSellsAnItemForDiamondsAndRevealsWhatItLeadsTo()
	{
		GameController gc = StartGame();
		// Diamonds are read and spent at index 1: 30 buys the Silencer at 20, leaving 10, which
		// then falls short of the Hypnotizer's 30.
		gc.sessionDataBig.diamonds[1] = 30;
		Program.Command("spawn Unlocker");
		string shown = Program.Command("interact Unlocker");
		Assert.Contains("[Silencer - $20]", shown);
		// Before the Silencer is bought, the Hypnotizer row is masked and disabled.
		Assert.Equal("?????", Row(gc, "Hypnotizer").myText.text);
		Assert.False(Row(gc, "Hypnotizer").button.interactable);

		Program.Command("press Silencer");
		Assert.True(gc.unlocks.IsUnlocked("Silencer", "Item"));
		Assert.Equal(10, gc.sessionDataBig.diamonds[1]);
		Assert.Equal("Silencer", Row(gc, "Silencer").myText.text);
		// Buying the Silencer shows it by name and reveals the Hypnotizer with its price.
		Assert.Equal("Hypnotizer - $30", Row(gc, "Hypnotizer").myText.text);
		// The purchase is written straight into the save text as a tab-separated line.
		Assert.Contains("U\tItem\tSilencer\t1\t1", gc.unlocks.savedData);

		// Too few diamonds: nothing is bought.
		Program.Command("press Hypnotizer");
		Assert.False(gc.unlocks.IsUnlocked("Hypnotizer", "Item"));
		Assert.Equal(10, gc.sessionDataBig.diamonds[1]);

		// A locked entry's details name the prerequisite, or hide it while it is hidden itself.
		Row(gc, "FreezeRay").OnPointerEnter(new PointerEventData());
		Assert.Equal("?????", Menu(gc).detailsTitle.text);
		Assert.Contains(gc.nameDB.GetName("Hypnotizer", "Item"), Menu(gc).detailsText.text);
		Row(gc, "GhostBlaster").OnPointerEnter(new PointerEventData());
		Assert.EndsWith("?????", Menu(gc).detailsText.text);

		// 24 rows do not fit: the wheel scrolls two rows of the twelve hidden ones a tick.
		Assert.True(Menu(gc).scrollBar.gameObject.activeSelf);
		Input.SetAxis("Mouse ScrollWheel", -1f);
		Host.Step(1);
		Input.SetAxis("Mouse ScrollWheel", 0f);
		// The bar reads 1 at the top. One tick of -1 scrolls two of the itemCount - 12 hidden
		// rows, so with 24 items it lands at 1 - 2/12, about 0.833, compared to three decimals.
		Assert.Equal(1f - 2f / (Unlock.itemCount - 12), Menu(gc).scrollBar.value, 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheNextStartReadsBackTheBoughtUnlocksAndChosenChallenges()
	{
		GameController gc = StartGame();
		gc.sessionDataBig.diamonds[1] = 30;
		Program.Command("spawn ChallengeSetter");
		Program.Command("interact ChallengeSetter");
		Program.Command("press No Guns");
		Program.Command("key UICancel");
		Program.Command("spawn Unlocker");
		Program.Command("interact Unlocker");
		Program.Command("press Silencer");

		// The save folder stays the same for the whole test, so the second start loads what the
		// first game wrote.
		gc = StartGame();
		Assert.True(gc.unlocks.IsUnlocked("Silencer", "Item"));
		Assert.Equal(10, gc.sessionDataBig.diamonds[1]);
		Assert.Equal(new[] { "NoGuns" }, gc.challenges);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheWorkerSellsTraitsAndALockedTraitListsTheTraitItNeeds()
	{
		GameController gc = StartGame();
		gc.sessionDataBig.diamonds[1] = 20;
		TalkAndPress(gc, "Worker", gc.nameDB.GetName("UnlockTraits", "Interface"));
		// The Worker's button opens one row per trait; the medium damage resistance starts masked.
		Assert.Equal(Unlock.traitCount, Menu(gc).buttons.Count);
		Assert.Equal("?????", Row(gc, "ResistDamageMedium").myText.text);

		Row(gc, "ResistDamageMedium").OnPointerEnter(new PointerEventData());
		Assert.Contains(gc.nameDB.GetName("ResistDamageSmall", "StatusEffect"), Menu(gc).detailsText.text);

		Program.Command("press " + Row(gc, "ResistDamageSmall").myText.text);
		Assert.True(gc.unlocks.IsUnlocked("ResistDamageSmall", "Trait"));
		// The 20 diamonds pay for the small trait exactly, leaving 0.
		Assert.Equal(0, gc.sessionDataBig.diamonds[1]);
		Assert.True(Row(gc, "ResistDamageMedium").button.interactable);
		// Once its prerequisite is owned, the medium trait becomes pressable and shows its real
		// name and a $40 price.
		Assert.StartsWith(Row(gc, "ResistDamageMedium").scrollingButtonUnlock.unlockRealName + " - $40", Row(gc, "ResistDamageMedium").myText.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheSoldiersLoadoutMenuKeepsOneChosenLoadoutAndAchievementsOnlyShow()
	{
		GameController gc = StartGame();
		TalkAndPress(gc, "Soldier", gc.nameDB.GetName("Loadouts", "Interface"));
		Assert.Equal(Unlock.loadoutCount, Menu(gc).buttons.Count);
		Program.Command("press Baseball Bat");
		// loadouts1 holds at most one entry: picking another replaces it, and pressing the chosen
		// one again empties the list.
		Assert.Equal(new[] { "BaseballBat" }, gc.sessionDataBig.loadouts1);
		Program.Command("press Lockpick");
		Assert.Equal(new[] { "Lockpick" }, gc.sessionDataBig.loadouts1);
		Assert.False(Row(gc, "BaseballBat").scrollingHighlighted);
		Program.Command("press Lockpick");
		Assert.Empty(gc.sessionDataBig.loadouts1);
		Assert.False(Row(gc, "Sword").button.interactable);

		// Done closes the loadout menu before the next NPC is talked to.
		Program.Command("press Done");
		TalkAndPress(gc, "DrugDealer", gc.nameDB.GetName("Achievements", "Interface"));
		Assert.Equal(Unlock.achievementCount, Menu(gc).buttons.Count);
		// Achievements are listed for display only: none of their rows can be pressed.
		Assert.All(Menu(gc).buttons, b => Assert.False(b.button.interactable));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PickingAFloorGoesToTheCharacterSelectWithTheFloorsFirstLevel()
	{
		GameController gc = StartGame();
		// Only the entry at index 2 is unlocked, so the Floor2 row stays disabled.
		gc.sessionDataBig.floorUnlocks[2].unlocked = true;
		gc.mainGUI.ShowScrollingMenu("Floors", null, gc.playerAgent);
		Assert.False(Row(gc, "Floor2").button.interactable);
		Program.Command("press " + Row(gc, "Floor3").myText.text);
		Assert.False(gc.mainGUI.openedScrollingMenu);
		Assert.True(gc.mainGUI.openedCharacterSelect);
		// Choosing Floor3 puts the session at level 4 and replaces the menu with the character
		// select.
		Assert.Equal(4, gc.sessionDataBig.curLevel);
		Assert.Empty(Host.Errors);
	}

	// ----- stats screen and level-up traits -----

	[Fact]
	public void TheExitEndsTheLevelAndAtTheHomeBaseOpensTheFloorsWhereARunStartsWithTheLoadout()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		string said = gc.nameDB.GetName("Shopkeeper_Interact_1", "Dialogue");
		Assert.Contains(said, Program.Command("interact Shopkeeper"));
		// Done closes the shopkeeper's dialogue before the exit is used.
		Program.Command("press " + gc.nameDB.GetName("Done", "Interface"));
		Program.Command("interact Exit");
		Assert.True(gc.finishedLevel && player.finishedLevel);
		Assert.True(gc.mainGUI.openedStatsScreen);
		// Twenty-five frames let the Continue button's guard run out before it is pressed.
		Host.Step(25);
		string shown = Program.Command("press " + gc.nameDB.GetName("Continue", "Interface"));
		// From level 1, Continue moves to level 2 and clears both finished flags.
		Assert.Equal(2, gc.sessionDataBig.curLevel);
		Assert.False(gc.finishedLevel || player.finishedLevel);
		Assert.Contains("\"" + gc.nameDB.GetName("GeneratingFloor", "Interface") + " 2", shown);
		Assert.DoesNotContain(said, shown);                          // the cleared level's lines go with it
		Assert.Contains(gc.nameDB.GetName("Sign_CopRules", "Dialogue"), Program.Command("interact Sign"));

		// After a death, the home base's exit opens the floors; a floor starts a run with the chosen loadout.
		gc.sessionDataBig.loadouts1.Add("BaseballBat");
		// The bat is added to the loadout before the restart, so the run started from the floors
		// menu equips it; three frames let the home base load.
		gc.loadLevel.RestartGame(0);
		Host.Step(3);
		Program.Command("interact Exit");
		Assert.Equal("Floors", Menu(gc).menuType);
		Program.Command("press " + gc.sessionDataBig.floorUnlocks[0].unlockRealName);
		Program.Command("press " + gc.nameDB.GetName("StartGame", "Interface"));
		// The run starts at level 1 on a normal level.
		Assert.Equal(1, gc.sessionDataBig.curLevel);
		Assert.Equal("Normal", gc.levelType);
		Assert.True(gc.playerAgent.inventory.HasItem("BaseballBat"));
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Sets finishedLevel before opening the stats screen, then steps two frames so the screen
	/// fills its texts and awards its bonuses. It returns the screen's script for reading.
	/// </summary>
	static StatsScreen FinishLevel(GameController gc)
	{
		gc.finishedLevel = true;
		gc.mainGUI.ShowStatsScreen(gc.playerAgent);
		Host.Step(2);
		return gc.mainGUI.statsScreenScript;
	}

	[Fact]
	public void TheLevelEndScreenShowsLevelAndRunStatsAndAwardsItsBonusesOnce()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		// Index 1 is the player's slot in each stats array, and endStats holds the run's earlier
		// totals, so the run column reads 5 + 20 = 25.
		gc.stats.killed[1] = 20;
		gc.sessionData.endStats[1].killed = 5;
		gc.stats.destruction[1] = 3;
		gc.stats.gunsUsed[1] = true;
		gc.stats.timeTaken[1] = 125.7f;
		StatsScreen stats = FinishLevel(gc);
		Assert.EndsWith(": </color>20 / 25", stats.killed.text);
		// 125.7 seconds is shown as 02:05: two minutes and five seconds, with the fraction
		// dropped.
		Assert.StartsWith("<color=white>" + gc.nameDB.GetName("StatsTimeTaken", "Interface") + ": </color>02:05 / ", stats.timeTaken.text);
		Assert.Contains(" E ", stats.instructionText.text);
		// Massacre, no anger, no damage: the other bonuses are not earned (guns, a kill, destruction, time).
		Assert.Equal(100 + 100 + 100, player.skillPoints.skillPoints);
		Host.Step(10);
		// Ten more frames leave the points at 300, so the bonuses are awarded only once.
		Assert.Equal(300, player.skillPoints.skillPoints);

		// The stats keep changing until the player goes on.
		gc.stats.killed[1] = 21;
		Host.Step(1);
		// One more kill updates both columns on the next frame: 21 for the level, 26 for the run.
		Assert.EndsWith("21 / 26", stats.killed.text);

		// No level gained: going on starts the next floor and the screen closes.
		int level = gc.sessionDataBig.curLevel;
		Host.Step(25);
		Program.Command("press " + gc.nameDB.GetName("Continue", "Interface"));
		Assert.Equal(level + 1, gc.sessionDataBig.curLevel);
		// Continuing sets dontChangeStats, which stops the texts from updating, and hides the
		// whole interface.
		Assert.True(stats.dontChangeStats);
		Assert.False(gc.mainGUI.openedStatsScreen);
		Assert.False(gc.mainGUI.showingInterface);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ContinuingAfterALevelUpOffersTraitsAndThePickedTraitIsAdded()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		// 900 points give exactly one level gained when the level ends.
		player.skillPoints.skillPoints = 900;
		StatsScreen stats = FinishLevel(gc);
		Assert.Equal(1, player.skillPoints.levelsGained);
		int level = gc.sessionDataBig.curLevel;

		// The screen ignores the button for half a second.
		string cont = gc.nameDB.GetName("Continue", "Interface");
		Program.Command("press " + cont);
		Assert.True(gc.mainGUI.openedStatsScreen);
		// Twenty-five frames let the half-second guard pass.
		Host.Step(25);
		Program.Command("press " + cont);
		Assert.False(gc.mainGUI.openedStatsScreen);
		Assert.True(gc.mainGUI.openedScrollingMenu);
		Assert.Equal(gc.nameDB.GetName("TraitSelection", "Interface"), Menu(gc).titleText.text);

		// Four traits, the first one of those meant for the player's character, none it has.
		Assert.Equal(4, Menu(gc).buttons.Count);
		// smallTraitList holds the Unlock behind each of the four rows, in row order.
		Unlock[] offered = Menu(gc).smallTraitList.ToArray();
		Assert.Contains(player.agentName, offered[0].agents);
		Assert.All(offered.Skip(1), u => Assert.DoesNotContain(player.agentName, u.agents));
		// Distinct over the four offers proves no trait is offered twice.
		Assert.Equal(4, offered.Distinct().Count());

		// The level is over: cancel cannot skip the choice.
		Program.Command("key UICancel");
		Assert.True(gc.mainGUI.openedScrollingMenu);

		// Pressing the second offer adds its trait and uses up the level gained; as the level is
		// over, it also moves on to the next level and closes the menu.
		Program.Command("press " + offered[1].unlockRealName);
		Assert.True(player.statusEffects.hasTrait(offered[1].unlockName));
		Assert.True(player.addedEndLevelTrait);
		Assert.Equal(0, player.skillPoints.levelsGained);
		Assert.Equal(level + 1, gc.sessionDataBig.curLevel);
		Assert.False(gc.mainGUI.openedScrollingMenu);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheSecondFloorsExitAwardsItsBonusesTooAndTheLevelGainedOpensTheTraitChoice()
	{
		GameController gc = StartGame();
		string cont = "press " + gc.nameDB.GetName("Continue", "Interface");
		Program.Command("interact Exit");
		Host.Step(25);
		Program.Command(cont);
		// Time passes on the new floor before its exit is used.
		Program.Command("wait 100");
		Program.Command("interact Exit");
		// With the second floor's bonuses added, the points reach one level gained.
		Assert.Equal(1, gc.playerAgent.skillPoints.levelsGained);
		Host.Step(25);
		Program.Command(cont);
		Assert.Equal(gc.nameDB.GetName("TraitSelection", "Interface"), Menu(gc).titleText.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TwoLevelsGainedReopenTheTraitChoiceAndATwitchVoteChoosesForThePlayer()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		// A fixed seed makes the offered traits the same on every run of the test.
		UnityEngine.Random.InitState(3);
		player.skillPoints.levelsGained = 2;
		gc.finishedLevel = true;
		gc.twitchMode = true;
		// A countdown limit of 1 lets the vote end within the 50 frames stepped below.
		gc.twitchFunctions.twitchCountdownLimit = 1;
		gc.mainGUI.ShowScrollingMenu("Traits", null, player);
		// Each row carries its vote number and count: the second row is #2, with no votes yet.
		Assert.EndsWith(" #2 (0)", Menu(gc).buttons[1].myText.text);

		// While the vote runs the player's click does nothing; the most votes win.
		Program.Command("press " + Menu(gc).smallTraitList[0].unlockRealName);
		// The ignored press leaves both levels gained in place.
		Assert.Equal(2, player.skillPoints.levelsGained);
		// One vote for the third offer, index 2, makes it the winner when the countdown ends.
		gc.twitchFunctions.voteCount[2]++;
		string voted = Menu(gc).smallTraitList[2].unlockName;
		Host.Step(50);
		Assert.True(player.statusEffects.hasTrait(voted));
		// The voted trait is added and one level is used: 2 becomes 1.
		Assert.Equal(1, player.skillPoints.levelsGained);

		// The menu comes back with a new choice that leaves out the trait just taken.
		Assert.False(Menu(gc).canPressButtons);
		// The reopened menu ignores presses for a few frames; after ten more, presses work again.
		Host.Step(10);
		Assert.True(Menu(gc).canPressButtons);
		Assert.True(gc.mainGUI.openedScrollingMenu);
		Assert.DoesNotContain(Menu(gc).smallTraitList, u => u.unlockName == voted);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithFewTraitsLeftTheChoiceShrinksToTheOnesThatQualify()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		// Every unlocked trait except Fast and GoodTrader is given to the player, so only those
		// two can still be offered.
		foreach (Unlock u in gc.sessionDataBig.traitUnlocks.Where(u => u.unlocked && u.unlockName != "Fast" && u.unlockName != "GoodTrader"))
			player.statusEffects.AddTrait(u.unlockName);
		gc.mainGUI.ShowScrollingMenu("Traits", null, player);
		Assert.Equal(new[] { "Fast", "GoodTrader" }, Menu(gc).buttons.Select(b => b.scrollingButtonType));
		Assert.Equal(Menu(gc).smallTraitList.Select(u => u.unlockRealName), Menu(gc).buttons.Select(b => b.myText.text));
		// Rows beyond the two are deactivated, so only two row objects under the content stay
		// active.
		Assert.Equal(2, Menu(gc).content.GetComponentsInChildren<ButtonHelper>().Count(b => b.gameObject.activeSelf));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheDeathScreenShowsRunTotalsTheCauseAndWhoKilledThePlayer()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		gc.stats.killed[1] = 2;
		gc.sessionData.endStats[1].killed = 3;
		player.deathMethod = "Fire";
		player.deathKiller = "Cop";
		player.statusEffects.ChangeHealth(-500f);
		Host.Step(2);
		StatsScreen stats = gc.mainGUI.statsScreenScript;
		Assert.True(gc.mainGUI.openedStatsScreen);
		// The death screen shows run totals alone: 2 this level plus 3 earlier is 5, with one
		// death and no instruction line.
		Assert.EndsWith(": </color>5", stats.killed.text);
		Assert.EndsWith(gc.nameDB.GetName("DeathMethod_Fire", "Interface"), stats.deathMethod.text);
		Assert.EndsWith(gc.nameDB.GetName("Cop", "Agent"), stats.deathKiller.text);
		Assert.EndsWith(": </color>1", stats.totalDeaths.text);
		Assert.Equal(string.Empty, stats.instructionText.text);

		// Killed by an item, which has no cause of death of its own, by nature or by his own hand.
		foreach (string how in new[] { "Knife", "Suicide" })
		{
			// Each case starts a new game, so the previous death does not carry over.
			Host.Reset();
			gc = Program.Start();
			player = gc.playerAgent;
			player.deathMethod = player.deathMethodItem = how;
			player.deathKiller = "Nature";
			if (how == "Suicide")
				gc.mainGUI.fader.Exploded();
			else
				player.statusEffects.ChangeHealth(-500f);
			Host.Step(2);
			stats = gc.mainGUI.statsScreenScript;
			Assert.True(player.dead);
			Assert.EndsWith(how == "Knife" ? gc.nameDB.GetName("Knife", "Item") : gc.nameDB.GetName("DeathMethod_Suicide", "Interface"), stats.deathMethod.text);
			// A Nature killer leaves the killer line blank.
			Assert.Equal(string.Empty, stats.deathKiller.text);
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void APlayerKilledByTheirOwnExplosionHasNoKillerLine()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		// Five health is low enough for the player's own explosion, spawned at their position, to
		// kill them.
		player.health = 5f;
		gc.spawnerMain.SpawnExplosion(player, player.tr.position, "Normal");
		Host.Step(5);
		Assert.True(player.dead);
		Assert.Equal("Playerr", player.deathKiller);
		Assert.True(gc.mainGUI.openedStatsScreen);
		// Although a killer is recorded, the screen leaves the killer line blank.
		Assert.Equal(string.Empty, gc.mainGUI.statsScreenScript.deathKiller.text);
		Assert.Empty(Host.Errors);
	}

	// ----- HUD -----

	static StatusEffectDisplay Display(string name)
	{
		// Single throws unless exactly one display with this object name belongs to the player,
		// where isPlayer is 1.
		return UnityEngine.Object.FindObjectsOfType<StatusEffectDisplay>().Single(d => d.name == name && d.agent.isPlayer == 1);
	}

	[Fact]
	public void AStatusEffectSlidesInCountsDownAndSlidesOutWhenItEnds()
	{
		GameController gc = StartGame();
		Program.Command("give Cocaine 1");
		string shown = Program.Command("use Cocaine");
		string fast = gc.nameDB.GetName("Fast", "StatusEffect");
		// Cocaine gives Fast, listed in magenta with 31 in white.
		Assert.Contains("<color=magenta>" + fast + " </color><color=white>31</color>", shown);
		StatusEffectDisplay display = Display("StatusEffectDisplay");
		StatusEffectDisplayPiece piece = Assert.Single(display.textPieces);
		Host.Step(30);
		// After 30 frames the piece has slid in to x -25, and the buff row has one slot filled.
		Assert.Equal(-25f, piece.tr.localPosition.x, 0);
		Assert.Equal(1, gc.nonClickableGUI.buffDisplay.slotsFilled);

		StatusEffect se = gc.playerAgent.statusEffects.FindStatusEffect("Fast");
		// With nine seconds left, the count is drawn in red.
		se.curTime = 9;
		Host.Step(50);
		Assert.Equal("<color=magenta>" + fast + " </color><color=red>9</color>", piece.myText.text);
		// At zero the effect ends: 50 frames later the piece is done, and 20 more remove it and
		// free its buff slot.
		se.curTime = 0;
		Host.Step(50);
		Assert.True(piece.isDone);
		Host.Step(20);
		Assert.Empty(display.textPieces);
		Assert.Equal(0, gc.nonClickableGUI.buffDisplay.slotsFilled);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheTraitListShowsTraitsAddedInGameButNotOnesRunningAsEffectsNorAtHome()
	{
		GameController gc = StartGame();
		StatusEffects effects = gc.playerAgent.statusEffects;
		effects.AddTrait("Likeable");
		effects.AddTrait("Fast");
		Host.Step(2);
		StatusEffectDisplay traits = Display("TraitDisplay");
		Assert.Equal(2, traits.textPieces.Count);
		// Traits are listed in the order they were added, in cyan.
		Assert.Equal("<color=cyan>" + gc.nameDB.GetName("Likeable", "StatusEffect") + "</color>", traits.textPieces[0].myText.text);
		// Once Fast also runs as a status effect, its trait line is blanked.
		effects.AddStatusEffect("Fast");
		Host.Step(2);
		Assert.Equal(string.Empty, traits.textPieces[1].myText.text);

		// With the inventory open the list moves aside.
		gc.mainGUI.ShowInventory();
		// Forty frames let the list slide to modPosition while the inventory is open.
		Host.Step(40);
		Assert.Equal(traits.modPosition.x, traits.tr.localPosition.x, 0);

		gc.levelType = "HomeBase";
		// At the home base, refreshing blanks the trait lines.
		effects.RefreshDisplays();
		Assert.Equal(string.Empty, traits.textPieces[0].myText.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AfterADeathTheListsShowTheNewCharactersEffectsNotTheDeadOnesTraits()
	{
		GameController gc = StartGame();
		// The dead character had a trait; after the restart and a new run, only the new
		// character's effects are shown.
		gc.playerAgent.statusEffects.AddTrait("MedicalProfessional");
		gc.playerAgent.statusEffects.ChangeHealth(-500f);
		Host.Step(2);
		gc.loadLevel.RestartGame(0);
		Host.Step(3);
		Program.Command("interact Exit");
		Program.Command("press " + gc.sessionDataBig.floorUnlocks[0].unlockRealName);
		Program.Command("press " + gc.nameDB.GetName("StartGame", "Interface"));
		Program.Command("give Cocaine 1");
		string shown = Program.Command("use Cocaine");
		Assert.Contains("<color=magenta>" + gc.nameDB.GetName("Fast", "StatusEffect") + " ", shown);
		Assert.DoesNotContain(gc.nameDB.GetName("MedicalProfessional", "StatusEffect"), shown);
		// The trait display follows the new player agent.
		Assert.Same(gc.playerAgent, Display("TraitDisplay").agent);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WornArmorTakesASlotInTheBuffRowAndLeavesItWhenTakenOff()
	{
		GameController gc = StartGame();
		BuffDisplay buffs = gc.nonClickableGUI.buffDisplay;
		Program.Command("give BulletproofVest 1");
		Program.Command("give Cocaine 1");
		Program.Command("use Cocaine");
		Assert.NotNull(buffs.myArmorSlot);
		// Using the vest again below takes it off, and one frame applies the removal.
		Assert.Equal(3, buffs.slotsFilled);                // the vest, its bullet resistance and the cocaine
		Assert.Equal(new Vector3(-654f, 434f, 0f), buffs.myArmorSlot.transform.localPosition);

		Program.Command("use BulletproofVest");
		Host.Step(1);
		// Compared with == rather than Assert.Null, so UnityEngine.Object's equality operator
		// decides, and it also counts a destroyed object as null.
		Assert.True(buffs.myArmorSlot == null);
		Assert.Empty(buffs.myBuffs);
		// Only the cocaine's slot is left.
		Assert.Equal(1, buffs.slotsFilled);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CyclingWeaponsShowsTheWheelInSlowTimeThenHidesIt()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		Host.Step(5);
		player.inventory.cycleWeapon("Down");
		// Cycling down equips the knife and slows time to 0.2 while the wheel is shown.
		Host.Step(5);
		Assert.Equal("Knife", player.inventory.equippedWeapon.invItemName);
		Assert.Equal(0.2f, gc.mainTimeScale);
		// The centre image, at curPos 0, holds the equipped knife, fully visible.
		WeaponSelectImage centre = player.inventory.weaponSelectImageList.First(w => w.curPos == 0);
		Assert.Equal("Knife", centre.item.invItemName);
		Assert.Equal("100", centre.myText.text);
		Assert.Equal(1f, centre.parentCanvasGroup.alpha);

		// Sixty frames later, normal time is back and the wheel has faded out.
		Host.Step(60);
		Assert.Equal(1f, gc.mainTimeScale);
		Assert.Equal(0f, centre.parentCanvasGroup.alpha);
		Assert.Empty(Host.Errors);
	}

	// ----- level end, pro tips, fader -----

	[Fact]
	public void TheLevelEndFadeShowsTheNextFloorWithAnUnseenTipAndLoadsTheBetweenScene()
	{
		GameController gc = StartGame();
		ProTip proTip = gc.mainGUI.proTip;
		Assert.False(proTip.gameObject.activeSelf);
		Assert.Equal(8, gc.sessionDataBig.earlyProTips.Count);
		// Slow time is set first to show that the end of the fade restores 1.
		gc.mainTimeScale = 0.2f;
		// FadedOut ends the fade, and two frames later the between-levels scene is loaded.
		gc.mainGUI.fader.FadedOut();
		Host.Step(2);
		Assert.Equal("BetweenLevels", UnityEngine.SceneManagement.SceneManager.lastLoadedScene);
		Assert.Equal(1f, gc.mainTimeScale);
		Assert.True(proTip.gameObject.activeSelf);
		// The tip alone is the stored text minus the Protip label and the two characters after it.
		string tip = gc.sessionDataBig.proTipText.Substring(gc.nameDB.GetName("Protip", "Interface").Length + 2);
		// The panel shows the generating line with floorNameNum, a blank line, then the labelled
		// tip.
		Assert.Equal(gc.nameDB.GetName("GeneratingFloor", "Interface") + " " + gc.floorNameNum + "\n\n" + gc.sessionDataBig.proTipText, proTip.myText.text);
		Assert.DoesNotContain(tip, gc.sessionDataBig.earlyProTips);
		// The shown early tip is taken off the list (8 becomes 7), and the change is saved.
		Assert.Equal(7, gc.sessionDataBig.earlyProTips.Count);
		Assert.Contains("EarlyProTip\t", gc.unlocks.savedData);

		// Once the early tips are all seen the full set takes over.
		gc.sessionDataBig.earlyProTips.RemoveRange(1, 6);
		gc.mainGUI.fader.FadedOut();
		Host.Step(2);
		Assert.True(gc.sessionDataBig.finishedEarlyProTips);

		// Going home shows no tip; the next level start shows what the fade left.
		gc.sessionDataBig.nextLevelType = "HomeBase";
		gc.mainGUI.fader.FadedOut();
		Host.Step(2);
		// A fade toward the home base shows the generating-home line with no tip.
		Assert.Equal(gc.nameDB.GetName("GeneratingHome", "Interface") + "\n\n", proTip.myText.text);
		proTip.ClearProTip();
		proTip.SetProTipLevelStart();
		Assert.True(proTip.gameObject.activeSelf);
		Assert.Equal(gc.nameDB.GetName("GeneratingHome", "Interface") + "\n\n", proTip.myText.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheFaderCanSkipTheSoldiersStory()
	{
		GameController gc = StartGame();
		TalkAndPress(gc, "Soldier", gc.nameDB.GetName("AboutMe", "Interface"));
		// Asking about the soldier starts a cinematic whose text is his first line.
		Assert.Equal(gc.nameDB.GetName(Cinematics.soldierLines[0], "Dialogue"), gc.cinematics.cinematicText.text);
		gc.mainGUI.fader.SkipCinematic();
		Assert.Equal(string.Empty, gc.cinematics.cinematicText.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheHudsFpsCounterShowsFramesASecondOnlyWhenAskedAndMenuButtonsSoundOnHover()
	{
		Host.Reset();
		// Start(true) starts a game that asks for the counter; after 30 frames it reads 45 to 55.
		GameController gc = Program.Start(true);
		Host.Step(30);
		Assert.InRange(int.Parse(gc.nonClickableGUI.GetComponentInChildren<FPSCounter>().GetComponent<Text>().text), 45, 55);
		gc = StartGame();
		Host.Step(30);
		// A plain start leaves the counter blank.
		Assert.Equal(string.Empty, gc.nonClickableGUI.GetComponentInChildren<FPSCounter>().GetComponent<Text>().text);

		// Hovering even a new FollowButtonHelper plays MenuMove, tied to the player agent.
		new GameObject("Follow").AddComponent<FollowButtonHelper>().OnPointerEnter(new PointerEventData());
		Assert.Contains(gc.soundHelperList, s => s.clipName == "MenuMove" && s.playfieldObject == gc.playerAgent);
	}

	// ----- feedback form -----

	// The pause key opens the menu, whose Feedback button shows the form in its place.
	static FeedbackForm OpenFeedbackForm(GameController gc, string mapTo)
	{
		// Routes the form's mail host to mapTo through an environment variable, so its request
		// reaches the test's server; callers clear the variable in finally so later tests see no
		// routing.
		Environment.SetEnvironmentVariable("STANDIN_HOST_MAP", "feedback.example=" + mapTo);
		Program.Command("key Pause");
		Assert.True(gc.mainGUI.menuGUI.onMenu);
		Program.Command("press " + gc.nameDB.GetName("Feedback", "Interface"));
		FeedbackForm form = gc.mainGUI.menuGUI.feedbackForm;
		Assert.True(form.gameObject.activeInHierarchy);
		// The form takes the menu's place: the menu object is deactivated.
		Assert.False(gc.mainGUI.menuGUI.gameObject.activeSelf);
		return form;
	}

	/// <summary>
	/// Find returns null if the child is missing, so a renamed status text fails with an exception
	/// here.
	/// </summary>
	static Text Status(FeedbackForm form) { return form.transform.Find("FeedbackStatus").GetComponent<Text>(); }

	static void Send(GameController gc, FeedbackForm form)
	{
		Program.Command("press " + gc.nameDB.GetName("FeedbackSendButton", "Interface"));
		// The send runs while frames go on, so the loop waits up to 1000 rounds of 5 ms plus a
		// frame, about five seconds, for isRunning to drop, then fails if it never did.
		for (int i = 0; i < 1000 && form.isRunning; i++)
		{
			Thread.Sleep(5);
			Host.Step(1);
		}
		Assert.False(form.isRunning);
	}

	[Fact]
	public void TheFeedbackFormFromTheMenuMailsTheMessageToTheMailScript()
	{
		GameController gc = StartGame();
		// using disposes the server, and finally clears the routing even when an assertion fails.
		using (MailServer server = new MailServer())
		{
			try
			{
				FeedbackForm form = OpenFeedbackForm(gc, server.HostPort);
				Program.Command("type FeedbackName Ann");
				Program.Command("type FeedbackEmail ann@example.org");
				Program.Command("type FeedbackInput The door & the key stick.");
				Send(gc, form);

				MailMessage mail = Assert.Single(server.Received);
				// The typed name and email go into the body, above the version line, with the
				// message last and its ampersand unchanged.
				Assert.Equal("Ann\nann@example.org\n\n" + gc.version + " - " + gc.versionDate + "\n\nThe door & the key stick.", mail.message);
				Assert.Equal("Feedback", mail.subject);
				// The sender fields are the form's fixed values, not what was typed.
				Assert.Equal("user@user.com", mail.email);
				Assert.Equal("User", mail.name);
				// The hash is the lowercase hex MD5 of the sender address, the subject and the
				// form's key joined in that order.
				Assert.Equal(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("user@user.comFeedbackYOUR_SECRET_KEY"))).ToLowerInvariant(), mail.hash);
				Assert.Equal("Successfully sent", Status(form).text);
				// A success clears the message and disables Send until the form is used again;
				// Close stays usable.
				Assert.Equal(string.Empty, form.feedbackText.text);
				Assert.False(form.sendButton.interactable);
				Assert.True(form.closeButton.interactable);
			}
			finally { Environment.SetEnvironmentVariable("STANDIN_HOST_MAP", null); }
		}
	}

	[Fact]
	public void AnEmptyMessageIsNotSentAnUnreachableServerReportsAnErrorAndBackShowsTheMenu()
	{
		GameController gc = StartGame();
		// Opening and disposing a server yields a port that nothing listens on.
		MailServer gone = new MailServer();
		string deadPort = gone.HostPort;
		gone.Dispose();
		try
		{
			FeedbackForm form = OpenFeedbackForm(gc, deadPort);
			Send(gc, form);
			// An empty message is refused before any request, and Send stays usable.
			Assert.Equal("Message field must be filled in", Status(form).text);
			Assert.True(form.sendButton.interactable);

			Program.Command("type FeedbackInput Hello");
			Send(gc, form);
			Assert.Equal("An error has occurred", Status(form).text);
			// A failed send keeps the typed message, so it can be sent again.
			Assert.Equal("Hello", form.feedbackText.text);
			Assert.True(form.sendButton.interactable);
			Assert.True(form.closeButton.interactable);

			Program.Command("press " + gc.nameDB.GetName("FeedbackCloseButton", "Interface"));
			// Close hides the form and shows the pause menu again.
			Assert.False(form.gameObject.activeSelf);
			Assert.True(gc.mainGUI.menuGUI.gameObject.activeSelf);
			Assert.True(gc.mainGUI.menuGUI.onMenu);
		}
		finally { Environment.SetEnvironmentVariable("STANDIN_HOST_MAP", null); }
	}
}
