/*
 * Plays the game without a screen: each test starts a fresh game, drives it through text commands
 * (spawn, interact, press, give, attack, go, wait, use, target) and fixed Host steps, then checks
 * agents, inventories, relationships and GUI state. Start must run first in every test, because it
 * resets Host, builds the game and sets gc and player, which every helper reads. The helpers build
 * on each other: Spawn and Place create agents, Press and Button turn an action into the label the
 * world-space GUI shows, and Line fetches dialogue text, so replies are matched against the name
 * database rather than fixed wording. Money checks start from the player's 50: when the test gives
 * 100 and a hire is then refused, the money stays at 150.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// NPC interactions (AgentInteractions), follower orders (PlayfieldObjectInteractions), quests and
// their markers, level events (LevelFeelings) and the health bar, played through the example.
public class AgentTests
{
	/// <summary>
	/// Both are set by Start. After a restart or a change of level type, player must be read again
	/// from gc, as the tests below do, because the player agent is replaced.
	/// </summary>
	GameController gc;
	Agent player;

	void Start(int seed = 1)
	{
		// Reset comes before Program.Start, so the new game is built on a cleared host.
		Host.Reset();
		gc = Program.Start();
		player = gc.playerAgent;
		// The seed is set after the game is built, so only rolls made from here on follow it; the
		// threaten and event-roll tests loop over seeds for that reason.
		Random.InitState(seed);
	}

	static string Cmd(string line) { return Program.Command(line); }

	Agent Spawn(string kind, string name = null)
	{
		Cmd("spawn " + kind + (name != null ? " " + name : string.Empty));
		// Looks the spawn up by its name, or by its kind when no name is given, so a second agent
		// of one kind gets its own name (Weak, Ender) to be found apart from the first.
		return (Agent)Program.Find(name ?? kind);
	}

	// Clicks the button the game labels with the action's interface name; the click raises no error.
	string Press(string action)
	{
		// A reply beginning with "!" marks a refused command. The reply is returned so callers can
		// look for the dialogue line the press produced.
		string shown = Cmd("press " + gc.worldSpaceGUI.InterfaceName(action));
		Assert.False(shown.StartsWith("!"), shown);
		return shown;
	}

	/// <summary>
	/// Only the opening bracket and the label are built, so a test can append " - $25]" or a price
	/// in items to check the cost printed on the button, or look for the label alone.
	/// </summary>
	string Button(string action) { return "[" + gc.worldSpaceGUI.InterfaceName(action); }

	/// <summary>
	/// Dialogue is looked up under the Dialogue category, so checks follow whatever text the
	/// database holds.
	/// </summary>
	string Line(string key) { return gc.nameDB.GetName(key, "Dialogue"); }

	int Money { get { return player.inventory.money.invItemCount; } }

	/// <summary>
	/// Sums every stack of the item, so split stacks add up; an item the agent lacks gives 0.
	/// </summary>
	static int Count(Agent a, string item) { return a.inventory.InvItemList.Where(i => i.invItemName == item).Sum(i => i.invItemCount); }

	// A level gives its sellers their stock while it loads, so the seller is placed during a load.
	Agent PlaceDuringLoad(string kind)
	{
		// One step after NextLevel the load is still running, which the assert guards.
		gc.loadLevel.NextLevel();
		Host.Step(1);
		Assert.False(gc.loadComplete);
		return Spawn(kind);
	}

	// The pointer on a spot of the floor and a click there, as the engine delivers them.
	void ClickAt(Vector3 spot)
	{
		// Turns the world spot into a screen position through the player's camera, as the pointer
		// would report it. The steps before, during and after let the game see the pointer, then
		// the button held for one step, then its release.
		Input.SetMousePosition(player.agentCamera.actualCamera.ScreenCamera.WorldToScreenPoint(spot));
		Host.Step(2);
		Input.SetButton("Attack", true);
		Host.Step(1);
		Input.SetButton("Attack", false);
		Host.Step(2);
	}

	InvItem Ware(Agent seller)
	{
		// Takes the first stock item that has a name and a value above zero; First throws if the
		// seller has none, which fails the test at once.
		return seller.specialInvDatabase.InvItemList.First(i => !string.IsNullOrEmpty(i.invItemName) && i.itemValue > 0);
	}

	[Fact]
	public void AShopkeeperStockedAsTheLevelLoadsSellsForItsPrice()
	{
		Start();
		Agent shop = (Agent)Program.Find("Shopkeeper");    // the level's
		Cmd("give Money 500");
		Cmd("interact Shopkeeper");
		Press("Buy");
		InvItem ware = Ware(shop);
		// The price is read from the GUI before buying, so the check below uses the price shown
		// rather than a value worked out here.
		int price = gc.worldSpaceGUI.ItemPrice(ware), money = Money, had = Count(player, ware.invItemName);
		Assert.True(price > 0);
		Cmd("press " + WorldSpaceGUI.ItemName(ware));
		Assert.Equal(money - price, Money);
		Assert.True(Count(player, ware.invItemName) > had);
		Assert.DoesNotContain(ware, shop.specialInvDatabase.InvItemList);
		Cmd("press Done");
		// A shopkeeper spawned after the load got no stock, so it offers no Buy button.
		Cmd("spawn Shopkeeper Late");
		Assert.DoesNotContain(Button("Buy"), Cmd("interact Late"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AVoucherBuysOneItemFreeAndIsUsedUp()
	{
		Start();
		Agent shop = PlaceDuringLoad("Shopkeeper");
		Cmd("give FreeItemVoucher 1");
		Cmd("interact Shopkeeper");
		Press("UseVoucher");
		InvItem ware = Ware(shop);
		int money = Money;
		Cmd("press " + WorldSpaceGUI.ItemName(ware));
		// A voucher purchase leaves the money as it was and uses up the voucher and the voucher
		// mode; once none is left the button is gone.
		Assert.Equal(money, Money);
		Assert.DoesNotContain(ware, shop.specialInvDatabase.InvItemList);
		Assert.False(player.inventory.HasItem("FreeItemVoucher"));
		Assert.False(player.usingVoucher);
		Assert.DoesNotContain(Button("UseVoucher"), Cmd("interact Shopkeeper"));
	}

	[Fact]
	public void ABribedBouncerAndItsFellowsLetThePlayerPassAndTakeNoMore()
	{
		Start();
		Agent bouncer = Spawn("Bouncer");
		// A fellow: placed by the level in the same chunk, with the same owner.
		Agent fellow = gc.spawnerMain.SpawnAgent(bouncer.tr.position + new Vector3(0f, 1.28f, 0f), null, "Bouncer");
		fellow.go.name = "Fellow";
		Host.Step(2);
		// The bribe costs 25 of the player's 50, leaving the 25 checked next.
		Assert.Contains(Button("Bribe") + " - $25]", Cmd("interact Bouncer"));
		Press("Bribe");
		Assert.Equal(25, Money);
		Assert.Equal("Friendly", bouncer.relationships.GetRel(player));
		Assert.Equal("Friendly", fellow.relationships.GetRel(player));
		// The fellow, now Friendly too, wants no money: there is no Bribe button and money stays
		// at 25.
		string shown = Cmd("interact Fellow");
		Assert.Contains(Line("Bouncer_DontNeedMoney"), shown);
		Assert.DoesNotContain(Button("Bribe"), shown);
		Assert.Equal(25, Money);
	}

	[Fact]
	public void ABouncerTakesABeerInsteadOfMoneyButNothingFromThePoor()
	{
		Start();
		Agent bouncer = Spawn("Bouncer");
		// With no cash the bribe is refused and the relationship stays Neutral; one beer then does
		// the job instead and is used up.
		player.inventory.money.invItemCount = 0;
		Cmd("interact Bouncer");
		Assert.Contains(Line("NA_NeedCash"), Press("Bribe"));
		Assert.Equal("Neutral", bouncer.relationships.GetRel(player));
		Cmd("give Beer 1");
		Cmd("interact Bouncer");
		// A lone bouncer, not counting itself as another, says the plain line.
		Assert.Contains(Line("Bouncer_CanPass"), Press("BribeBeer"));
		Assert.Equal("Friendly", bouncer.relationships.GetRel(player));
		Assert.False(player.inventory.HasItem("Beer"));
	}

	[Fact]
	public void AHiredBodyguardFollowsOneAtATimeAndLeavesAsAFriend()
	{
		Start();
		Agent gang = Spawn("Gangbanger"), soldier = Spawn("Soldier"), weak = Spawn("Gangbanger", "Weak");
		Cmd("give Money 100");
		// The hurt gangbanger is not hired and nothing is paid: 50 plus 100 stays at 150.
		weak.statusEffects.ChangeHealth(-70f);
		Cmd("interact Weak");
		Press("HireAsProtection");
		Assert.Null(weak.employer);
		Assert.Equal(150, Money);
		Cmd("interact Gangbanger");
		// Hiring the gangbanger costs 50 (150 to 100) and sets it to follow the player as a
		// LightAligned employee.
		Press("HireAsProtection");
		Assert.Equal(100, Money);
		Assert.Same(player, gang.employer);
		Assert.Same(player, gang.following);
		Assert.Equal("Follow", gang.job);
		Assert.Equal("LightAligned", gang.relationships.GetRel(player));
		Cmd("interact Soldier");
		// With one follower already, the soldier is not hired and no money goes.
		Press("HireAsProtection");
		Assert.Null(soldier.employer);
		Assert.Equal(100, Money);
		Cmd("interact Gangbanger");
		// Once dismissed, the gangbanger loses its employer and job and stays Friendly; the slot
		// is free again, so the soldier can now be hired.
		Press("YouCanGo");
		Assert.Null(gang.employer);
		Assert.Equal(string.Empty, gang.job);
		Assert.Equal("Friendly", gang.relationships.GetRel(player));
		Cmd("interact Soldier");
		Press("HireAsProtection");
		Assert.Same(player, soldier.employer);
	}

	[Fact]
	public void AGorillaJoinsForABananaOnlyWhenUnderstood()
	{
		Start();
		Agent gorilla = Spawn("Gorilla");
		// Without a Translator no hire button shows. With one, the hire is priced at one Banana,
		// and the money price is not shown.
		Assert.DoesNotContain(Button("HireAsProtection"), Cmd("interact Gorilla"));
		Cmd("give Translator 1");
		string shown = Cmd("interact Gorilla");
		Assert.Contains(Button("HireAsProtection") + " - 1 " + gc.nameDB.GetName("Banana", "Item") + "]", shown);
		Assert.DoesNotContain("$6789", shown);
		Press("HireAsProtection");
		Assert.Same(player, gorilla.employer);
		// Paying one banana leaves one, so the player began with two; money stays at 50.
		Assert.Equal(1, Count(player, "Banana"));
		Assert.Equal(50, Money);
	}

	[Fact]
	public void AFollowerAttacksWhatItIsToldToButNotItsAllies()
	{
		Start();
		Agent gang = Spawn("Gangbanger"), cop = Spawn("Cop"), pal = Spawn("Worker");
		Cmd("interact Gangbanger");
		Press("HireAsProtection");
		// The follower's Aligned pal is refused as a target: the job does not change and target
		// selection stays open until a valid target is chosen.
		gang.relationships.SetRel(pal, "Aligned");
		Cmd("interact Gangbanger");
		Press("Attack");
		Cmd("attack Worker");
		Assert.NotEqual("Attack", gang.job);
		Assert.True(gc.mainGUI.showingTarget);
		Cmd("attack Cop");
		Assert.Equal("Attack", gang.job);
		Assert.Same(cop, gang.assignedAgent);
		Assert.False(gc.mainGUI.showingTarget);
		Cmd("interact Gangbanger");
		Press("Attack");
		// An object is attacked through its objectAgent, which becomes the follower's assigned
		// agent.
		Cmd("spawn Television");
		ObjectReal tv = (ObjectReal)Program.Find("Television");
		Cmd("attack Television");
		Assert.NotNull(tv.objectAgent);
		Assert.Same(tv.objectAgent, gang.assignedAgent);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EveryoneAttacksOnlyWithMoreThanOneFollower()
	{
		Start();
		// MoreFollowers allows a second hire; AllAttack appears only once two agents follow.
		player.statusEffects.AddTrait("MoreFollowers");
		Agent a = Spawn("Gangbanger", "A"), b = Spawn("Soldier", "B"), cop = Spawn("Cop");
		Cmd("give Money 100");
		Cmd("interact A");
		Press("HireAsProtection");
		Assert.DoesNotContain(Button("AllAttack"), Cmd("interact A"));
		Press("Done");
		Cmd("interact B");
		Press("HireAsProtection");
		Assert.Same(player, b.employer);
		Cmd("interact A");
		Press("AllAttack");
		// One attack order under AllAttack gives the cop to both followers.
		Cmd("attack Cop");
		Assert.Same(cop, a.assignedAgent);
		Assert.Same(cop, b.assignedAgent);
	}

	[Fact]
	public void AFollowerToldToStandGuardGoesToTheSpotClickedAndComesBackWhenCalled()
	{
		Start();
		Agent gang = Spawn("Gangbanger");
		Cmd("interact Gangbanger");
		Press("HireAsProtection");
		Cmd("interact Gangbanger");
		// StandGuard asks where to stand, and the next click sets the spot.
		Assert.Contains(Line("NA_WhereToStand"), Press("StandGuard"));
		Vector3 spot = player.tr.position + new Vector3(0f, -1.92f, 0f);
		ClickAt(spot);
		Assert.Equal("GoHere", gang.job);
		// The last argument is the number of decimal places compared, so the spot must match to
		// one place.
		Assert.Equal(spot.x, gang.assignedPos.x, 1);
		Assert.Equal(spot.y, gang.assignedPos.y, 1);
		Assert.False(gc.mainGUI.showingTarget);
		// The follower gets 150 steps to walk there. While it is on guard, its menu offers
		// FollowMe in place of StandGuard.
		Host.Step(150);
		Assert.True(Vector2.Distance(gang.tr.position, spot) < 0.64f);
		string shown = Cmd("interact Gangbanger");
		Assert.Contains(Button("FollowMe"), shown);
		Assert.DoesNotContain(Button("StandGuard"), shown);
		Press("FollowMe");
		Assert.Equal("Follow", gang.job);
		Assert.Same(player, gang.following);
	}

	[Fact]
	public void AnOrderClickedOnSomeoneGivesTheOrderWithoutASwing()
	{
		Start();
		Agent gang = Spawn("Gangbanger"), worker = Spawn("Worker");
		Cmd("interact Gangbanger");
		Press("HireAsProtection");
		Cmd("interact Gangbanger");
		Press("StandGuard");
		// While a spot is being chosen, an attack on the worker puts the guard spot at the worker
		// instead of hitting it: health and relationship stay as they were.
		Cmd("attack Worker");
		Assert.Equal(worker.healthMax, worker.health);
		Assert.Equal("Neutral", worker.relationships.GetRel(player));
		Assert.Equal(worker.tr.position.x, gang.assignedPos.x, 1);
	}

	[Fact]
	public void AHiredHoboMakesASceneWhereItIsSentThenFollowsAgain()
	{
		Start();
		Agent hobo = Spawn("Hobo");
		Cmd("interact Hobo");
		Press("AssistMe");
		Cmd("interact Hobo");
		Press("CauseRuckus");
		Vector3 spot = player.tr.position + new Vector3(0f, -1.92f, 0f);
		ClickAt(spot);
		Assert.Equal("CauseRuckus", hobo.job);
		Assert.False(gc.mainGUI.showingTarget);
		string shown = string.Empty;
		// Waits in chunks of 20 steps, at most ten times, until the ruckus job ends, and keeps the
		// last reply; the assert expects the hobo's ruckus line in that reply.
		for (int i = 0; i < 10 && hobo.job == "CauseRuckus"; i++)
		{
			shown = Cmd("wait 20");
		}
		Assert.Contains(Line("Hobo_Ruckus_1"), shown);
		// The shout, a distraction, is made at the spot.
		Assert.Contains(gc.noiseList, n => n.distraction && n.playfieldObject == hobo && Vector2.Distance(n.transform.position, spot) < 0.64f);
		Assert.Equal("Follow", hobo.job);
		Assert.Same(player, hobo.following);
	}

	[Fact]
	public void ACelebrityIsHiredAndThenTakesOrders()
	{
		Start();
		Agent celebrity = Spawn("Celebrity");
		Cmd("interact Celebrity");
		// The hire takes the player's 50 down to 0; once hired, the celebrity takes orders as
		// other followers do.
		Press("Hire as Celebrity");
		Assert.Same(player, celebrity.employer);
		Assert.Equal(0, Money);
		string shown = Cmd("interact Celebrity");
		Assert.Contains(Button("SweetTalk"), shown);
		Assert.Contains(Button("StandGuard"), shown);
		Assert.Contains(Button("YouCanGo"), shown);
	}

	[Fact]
	public void TheDoctorHealsToFullForItsPriceButNotTheHealthy()
	{
		Start();
		Spawn("Doctor");
		Cmd("give Money 100");
		Cmd("interact Doctor");
		// At full health the doctor refuses and charges nothing (still 150). After the player
		// loses 40, the heal restores full health for 60 (150 to 90).
		Assert.Contains(Line("Doctor_CantHeal"), Press("Heal"));
		Assert.Equal(150, Money);
		player.statusEffects.ChangeHealth(-40f);
		Cmd("interact Doctor");
		Press("Heal");
		Assert.Equal(player.healthMax, player.health);
		Assert.Equal(90, Money);
	}

	[Fact]
	public void PaidOffCopsLetThePlayerBeAboveTheLaw()
	{
		Start();
		Spawn("Cop");
		// The price shown, 45, leaves 5 of the 50.
		Assert.Contains(Button("BribeCops") + " - $45]", Cmd("interact Cop"));
		Press("BribeCops");
		Assert.Equal(5, Money);
		Assert.True(player.statusEffects.hasStatusEffect("AboveTheLaw"));
		string shown = Cmd("interact Cop");
		Assert.Contains(Line("Cop_DontNeedMoney"), shown);
		Assert.DoesNotContain(Button("BribeCops"), shown);
	}

	[Fact]
	public void TheScientistIdentifiesASyringeOnceForItsPrice()
	{
		Start();
		Spawn("Scientist");
		Cmd("give Syringe 1");
		// The syringe's hidden contents are read first, so the test can check they were added to
		// the identified list.
		string contents = player.inventory.FindItem("Syringe").contents[0];
		Cmd("interact Scientist");
		Press("Identify");
		Cmd("press Syringe");
		Assert.Contains(contents, gc.syringesIdentified);
		// Identifying costs 20 (50 to 30); pressing the same syringe again costs nothing, and the
		// syringe is kept.
		Assert.Equal(30, Money);
		Cmd("press Syringe");
		Assert.Equal(30, Money);
		Assert.Equal(1, Count(player, "Syringe"));
	}

	[Fact]
	public void TheStealingGloveTakesAnItemInsteadOfABlow()
	{
		Start();
		Agent worker = Spawn("Worker");
		worker.inventory.AddItem("Beer", 1);
		Cmd("give StealingGlove 1");
		// With the glove, an attack takes the beer instead of doing damage, and the theft is
		// counted in the stats.
		Cmd("attack Worker");
		Assert.True(player.inventory.HasItem("Beer"));
		Assert.False(worker.inventory.HasItem("Beer"));
		Assert.Equal(worker.healthMax, worker.health);
		Assert.Equal(1, gc.stats.stoleItems[player.isPlayer]);
	}

	[Fact]
	public void AnItemGivenToAFollowerIsTheirs()
	{
		Start();
		Agent soldier = Spawn("Soldier");
		Cmd("interact Soldier");
		Press("HireAsProtection");
		Cmd("give Wrench 1");
		Cmd("interact Soldier");
		Press("GiveItem");
		Cmd("press Wrench");
		Assert.False(player.inventory.HasItem("Wrench"));
		Assert.True(soldier.inventory.HasItem("Wrench"));
	}

	[Fact]
	public void AFollowerWhoWearsNoneTakesAWornOutVestWithoutPuttingItOn()
	{
		Start();
		Agent soldier = Spawn("Soldier");
		Cmd("interact Soldier");
		Press("HireAsProtection");
		Cmd("give BulletproofVest 100");
		player.inventory.DepleteArmor("Normal", 100); // worn out: kept at 0, to be fixed
		Cmd("interact Soldier");
		Press("GiveItem");
		// The vest is pressed by the name the GUI shows for it. The reply must not be a refusal,
		// and the follower holds the vest without wearing it.
		string shown = Cmd("press " + WorldSpaceGUI.ItemName(player.inventory.FindItem("BulletproofVest")));
		Assert.False(shown.StartsWith("!"), shown);
		Assert.True(soldier.inventory.HasItem("BulletproofVest"));
		Assert.Null(soldier.inventory.equippedArmor);
	}

	// The level's slavemaster owns its slaves, each in a helmet.
	Agent Slave(Agent master, string name)
	{
		Agent slave = Spawn("Slave", name);
		slave.slaveOwners.Add(master);
		slave.inventory.AddItem("SlaveHelmet", 1);
		return slave;
	}

	[Fact]
	public void ABoughtSlaveObeysItsRemoteAndOrdersAndCanBeFreed()
	{
		Start();
		Agent master = Spawn("Slavemaster");
		Cmd("interact Slavemaster");
		// With no slave of its own the master says it is out of slaves; once it owns one, a
		// purchase costs 60 (150 to 90).
		Assert.Contains(Line("Slavemaster_OutOfSlaves"), Press("PurchaseSlave"));
		Agent slave = Slave(master, "Slave");
		Cmd("give Money 100");
		Cmd("interact Slavemaster");
		Press("PurchaseSlave");
		Assert.Equal(90, Money);
		Assert.Equal(new[] { player }, slave.slaveOwners);
		Assert.Same(player, slave.employer);
		// The remote and the helmet share a nonzero tiedToItemCode, which is what ties one to the
		// other.
		InvItem remote = player.inventory.FindItem("SlaveHelmetRemote");
		Assert.NotEqual(0, remote.tiedToItemCode);
		Assert.Equal(remote.tiedToItemCode, slave.inventory.FindItem("SlaveHelmet").tiedToItemCode);
		Cmd("interact Slave");
		Press("GoHere");
		Vector3 spot = player.tr.position + new Vector3(1.28f, 0f, 0f);
		ClickAt(spot);
		Assert.Equal("GoHere", slave.job);
		Assert.Equal(spot.x, slave.assignedPos.x, 1);
		Cmd("interact Slave");
		Press("FollowMe");
		Assert.Equal("Follow", slave.job);
		Cmd("interact Slave");
		// Freeing clears the owners and the employer, removes the helmet, records the player as
		// former owner, makes the slave Friendly and closes the object buttons.
		Press("YoureFree");
		Assert.Empty(slave.slaveOwners);
		Assert.Same(player, slave.formerSlaveOwner);
		Assert.Null(slave.employer);
		Assert.False(slave.inventory.HasItem("SlaveHelmet"));
		Assert.Equal("Friendly", slave.relationships.GetRel(player));
		Assert.False(gc.worldSpaceGUI.openedObjectButtons);
		Assert.Empty(Host.Errors);
	}

	// The level's own slaves wear the helmets of its layout; each bought one comes with a remote of its own.
	[Fact]
	public void EachOfTheLevelsBoughtSlavesHasItsOwnRemote()
	{
		Start();
		// These are the level's own slaves, found by the names the level gives them.
		Agent[] slaves = { (Agent)Program.Find("Slave"), (Agent)Program.Find("Slave2") };
		Cmd("give Money 200");
		Cmd("interact Slavemaster");
		Press("PurchaseSlave");
		Cmd("interact Slavemaster");
		Press("PurchaseSlave");
		// Each purchase adds its own remote as a stack of one, not one stack of two.
		InvItem[] remotes = player.inventory.InvItemList.Where(i => i.invItemName == "SlaveHelmetRemote").ToArray();
		Assert.Equal(2, remotes.Length);
		Assert.All(remotes, r => Assert.Equal(1, r.invItemCount));
		// The codes are compared sorted, because the order of purchase and the order of the
		// inventory need not match.
		Assert.Equal(remotes.Select(r => r.tiedToItemCode).OrderBy(c => c), slaves.Select(a => a.inventory.FindItem("SlaveHelmet").tiedToItemCode).OrderBy(c => c));
		Agent first = slaves.Single(a => a.inventory.FindItem("SlaveHelmet").tiedToItemCode == remotes[0].tiedToItemCode);
		// The use command takes the first remote in the inventory, so the slave tied to remotes[0]
		// dies and the other keeps its helmet.
		Cmd("use SlaveHelmetRemote");
		Assert.True(first.dead);
		Assert.NotNull(slaves.Single(a => a != first).inventory.FindItem("SlaveHelmet"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnAlignedSlavemasterGivesOneSlaveFree()
	{
		Start();
		Agent master = Spawn("Slavemaster");
		Agent first = Slave(master, "First"), second = Slave(master, "Second");
		// An Aligned master gives a slave for nothing (money stays at 50), and only once.
		// MoreFollowers keeps the follower limit out of the way.
		master.relationships.SetRel(player, "Aligned");
		player.statusEffects.AddTrait("MoreFollowers");
		Cmd("interact Slavemaster");
		Press("GiveMeSlave");
		Assert.Equal(50, Money);
		Assert.Single(new[] { first, second }, s => s.employer == player);
		Cmd("interact Slavemaster");
		Assert.Contains(Line("Slavemaster_GaveSlaveAlready"), Press("GiveMeSlave"));
		Assert.Single(new[] { first, second }, s => s.employer == player);
	}

	[Fact]
	public void AWrenchTakesASlavesHelmetOffAndItsOwnerTurnsOnBoth()
	{
		Start();
		Agent master = Spawn("Slavemaster");
		Agent slave = Slave(master, "Slave");
		Cmd("give Wrench 100");
		Cmd("interact Slave");
		Press("RemoveHelmetWrench");
		// Over the 150-step wait the helmet comes off; the wrench count drops from 100 to 70, and
		// the former owner turns Hateful toward both the slave and the player.
		Cmd("wait 150");
		Assert.Empty(slave.slaveOwners);
		Assert.Same(master, slave.formerSlaveOwner);
		Assert.False(slave.inventory.HasItem("SlaveHelmet"));
		Assert.Equal(70, Count(player, "Wrench"));
		Assert.Equal("Hateful", master.relationships.GetRel(slave));
		Assert.Equal("Hateful", master.relationships.GetRel(player));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheHomeBasePeopleOpenMenusTheTutorialAndCoop()
	{
		Start();
		// RestartGame(0) leads to the home base. Each level change replaces the player agent, so
		// player is read from gc again after each one.
		gc.loadLevel.RestartGame(0);
		Host.Step(5);
		Assert.Equal("HomeBase", gc.levelType);
		player = gc.playerAgent;
		Spawn("Doctor");
		Cmd("interact Doctor");
		// In the home base the Doctor offers Challenges, which opens the scrolling menu of that
		// type.
		Press("Challenges");
		Assert.True(gc.mainGUI.openedScrollingMenu);
		Assert.Equal("Challenges", gc.mainGUI.scrollingMenuScript.menuType);
		Spawn("Soldier");
		Cmd("interact Soldier");
		Press("StartTutorial");
		Host.Step(5);
		Assert.Equal("Tutorial", gc.levelType);
		player = gc.playerAgent;
		Spawn("Soldier", "Teacher");
		Cmd("interact Teacher");
		Press("EndTutorial");
		Host.Step(5);
		Assert.Equal("HomeBase", gc.levelType);
		player = gc.playerAgent;
		Spawn("Bartender");
		Cmd("interact Bartender");
		// StartCoop turns coop mode on and brings in a second player agent.
		Press("StartCoop");
		Host.Step(5);
		Assert.True(gc.coopMode);
		Assert.NotNull(gc.playerAgent2);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnAlignedOwnerHandsOverKeyAndSafeCodeAndItsDoorsAndSafesOpenToThePlayer()
	{
		Start();
		Agent owner = Spawn("Worker");
		owner.inventory.AddItem("Key", 1);
		owner.inventory.AddItem("SafeCombination", 1);
		owner.relationships.SetRel(player, "Aligned");
		// The door and the safe are placed next to the owner. After the handover the door counts
		// the key as bought in its chunk and the safe allows stealing; an Aligned owner charges
		// nothing, so money stays at 50.
		Door door = (Door)gc.spawnerMain.SpawnObjectReal(owner.tr.position + new Vector3(0f, 1.28f, 0f), null, "Door");
		Safe safe = (Safe)gc.spawnerMain.SpawnObjectReal(owner.tr.position + new Vector3(0.64f, 1.28f, 0f), null, "Safe");
		Host.Step(2);
		Cmd("interact Worker");
		Press("GiveMeKeyAndSafeCombination");
		Assert.True(player.inventory.HasItem("Key") && player.inventory.HasItem("SafeCombination"));
		Assert.False(owner.inventory.HasItem("Key") || owner.inventory.HasItem("SafeCombination"));
		Assert.True(door.boughtKeyInChunk);
		Assert.True(safe.allowedToSteal);
		Assert.Equal(50, Money);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ADealerSellsTheKeyAndTheWholeChunkWarmsToTheBuyer()
	{
		Start();
		// With ArtOfTheDeal the price shown is 40, leaving 10 of 50, and the neighbour placed
		// beside the owner turns Friendly as well.
		player.statusEffects.AddTrait("ArtOfTheDeal");
		Agent owner = Spawn("Worker");
		Agent neighbour = gc.spawnerMain.SpawnAgent(owner.tr.position + new Vector3(0f, 1.28f, 0f), null, "Worker");
		owner.inventory.AddItem("Key", 1);
		owner.inventory.AddItem("SafeCombination", 1);
		Assert.Contains(Button("BuyKeyAndSafeCombination") + " - $40]", Cmd("interact Worker"));
		Press("BuyKeyAndSafeCombination");
		Assert.Equal(10, Money);
		Assert.True(player.inventory.HasItem("Key") && player.inventory.HasItem("SafeCombination"));
		Assert.Equal("Friendly", owner.relationships.GetRel(player));
		Assert.Equal("Friendly", neighbour.relationships.GetRel(player));
		Assert.Empty(Host.Errors);
	}

	// An agent the player must kill for a quest, carrying the quest's item.
	Agent QuestHolder()
	{
		Agent holder = Spawn("Worker");
		holder.killForQuest = new Quest { questType = "KillAndRetrieve", questStatus = "Accepted" };
		// AddItem returns the added item, so the diary can be marked as the quest item right away.
		holder.inventory.AddItem("Diary", 1).questItem = true;
		return holder;
	}

	[Fact]
	public void AQuestItemIsHandedOverToAnAllyOrSoldForItsPrice()
	{
		Start();
		Agent holder = QuestHolder();
		string shown = Cmd("interact Worker");
		// The price of 55 is more than the player's 50, so the first try is refused. After 50 more
		// are given, paying 55 leaves 45.
		Assert.Contains(Button("BribeQuestMoney") + " - $55]", shown);
		Assert.Contains(Button("Threaten") + " (", shown);
		Assert.Contains(Line("NA_NeedCash"), Press("BribeQuestMoney"));
		Assert.False(player.inventory.HasItem("Diary"));
		Cmd("give Money 50");
		Cmd("interact Worker");
		Press("BribeQuestMoney");
		Assert.Equal(45, Money);
		Assert.True(player.inventory.HasItem("Diary"));
		Assert.True(holder.killForQuest.boughtItem);
		// A second Start rebuilds the game, so the Aligned case runs with a fresh player holding
		// 50.
		Start();
		holder = QuestHolder();
		holder.relationships.SetRel(player, "Aligned");
		Cmd("interact Worker");
		Press("GiveMeQuestItem");
		Assert.True(player.inventory.HasItem("Diary") && !holder.inventory.HasItem("Diary"));
		Assert.Equal(50, Money);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AQuestItemIsTradedOnlyForSomethingWorthItsPrice()
	{
		Start();
		Agent holder = QuestHolder();
		Cmd("give Sword 100");
		Cmd("interact Worker");
		Press("BribeQuestItem");
		// A banana is refused as not worth the diary and the sword is taken; the two bananas the
		// player began with are untouched.
		Assert.StartsWith("!", Cmd("press Banana"));
		Cmd("press Sword");
		Assert.True(player.inventory.HasItem("Diary"));
		Assert.False(player.inventory.HasItem("Sword"));
		Assert.Equal(2, Count(player, "Banana"));
		Assert.True(holder.killForQuest.boughtItem);
	}

	[Fact]
	public void AThreatenedHolderEitherGivesUpTheItemOrTurnsOnThePlayer()
	{
		bool gave = false, fought = false;
		// Across six fresh games, the seeds must produce both outcomes: the holder gives up the
		// item, or it turns Hateful.
		for (int seed = 1; seed <= 6; seed++)
		{
			Start(seed);
			Agent holder = QuestHolder();
			Cmd("interact Worker");
			Press("Threaten");
			if (player.inventory.HasItem("Diary"))
			{
				gave = true;
				// A holder who gives in marks the item as bought and can no longer sleep.
				Assert.True(holder.killForQuest.boughtItem && holder.cantSleep);
			}
			else
			{
				fought = true;
				Assert.Equal("Hateful", holder.relationships.GetRel(player));
			}
			Assert.Empty(Host.Errors);
		}
		Assert.True(gave && fought);
	}

	[Fact]
	public void TheQuestButtonShowsAnOpenQuestOrACompletedOneToEnd()
	{
		Start();
		Agent giver = Spawn("Worker"), ender = Spawn("Worker", "Ender");
		Quest quest = new Quest { questType = "Retrieve", questText = "Bring back the diary", questGiver = giver, questEnder = ender };
		giver.questGiverQuest = quest;
		ender.questEnderQuest = quest;
		// While the quest is open only the giver shows the Quest button, and pressing it opens the
		// quest sheet on this quest. Once the quest is Completed the ender shows the button, and
		// at Done the giver no longer does.
		Assert.DoesNotContain(Button("Quest"), Cmd("interact Ender"));
		Cmd("interact Worker");
		Assert.Contains(quest.questText, Press("Quest"));
		Assert.True(gc.mainGUI.openedQuestSheet);
		Assert.Same(quest, gc.mainGUI.questSheetScript.myQuest);
		Press("Done");
		quest.questStatus = "Completed";
		Assert.Contains(Button("Quest"), Cmd("interact Ender"));
		Press("Done");
		quest.questStatus = "Done";
		Assert.DoesNotContain(Button("Quest"), Cmd("interact Worker"));
	}

	// The next level loads with this event set (as the level-3 roll or a preset would set it).
	void LoadLevelWith(string feeling)
	{
		gc.loadLevel.NextLevel();
		Host.Step(1);
		// The event is set one step into the load, while the level is still loading.
		gc.levelFeeling = feeling;
	}

	/// <summary>
	/// Tile coordinates become a world position through tileInfo, and the agent exists as soon as
	/// SpawnAgent returns.
	/// </summary>
	Agent Place(int x, int y, string kind) { return gc.spawnerMain.SpawnAgent(gc.tileInfo.TilePosition(x, y), null, kind); }

	[Fact]
	public void EveryThirdLevelRollsAnEventButTheThirdNeverFindsBombs()
	{
		string[] events = { "HarmAtIntervals", "DropBombs", "Lockdown", "Riot", "Killer", "FindBombs" };
		for (int seed = 1; seed <= 4; seed++)
		{
			Start(seed);
			// curLevel 2 makes the next load the third level, which must roll one of the listed
			// events but never FindBombs; the load after it rolls none.
			gc.sessionDataBig.curLevel = 2;
			gc.loadLevel.NextLevel();
			Host.Step(3);
			Assert.Contains(gc.levelFeeling, events);
			Assert.NotEqual("FindBombs", gc.levelFeeling);
			gc.loadLevel.NextLevel();
			Host.Step(3);
			Assert.Equal(string.Empty, gc.levelFeeling);
		}
	}

	[Fact]
	public void ALockdownLocksTheOutsideDoorsAndSendsEveryoneIndoorsOnGuard()
	{
		Start();
		LoadLevelWith("Lockdown");
		Agent inside = Place(8, 11, "Worker"), outside = Place(20, 5, "Worker");
		Host.Step(3);
		// The worker placed outside has been removed; a destroyed Unity object compares equal to
		// null.
		Assert.True(outside == null);
		// The worker indoors protects property at level 2, and the house's outside door is locked.
		Assert.Equal(2, inside.modProtectsProperty);
		Door door = (Door)Program.Find("Door");     // the house's
		Assert.True(door.outsideDoor && door.locked);
	}

	[Fact]
	public void ARiotTurnsTheStreetsHostileAndAKillerRobotStartsFarAway()
	{
		Start();
		LoadLevelWith("Riot");
		Host.Step(10);
		// There are at least 35 rioters; outdoors, every rioter other than a slave hates the
		// player, and the player always runs.
		Assert.True(gc.agentList.Count(a => a.rioter) >= 35);
		// Those outdoors turn; slaves riot too, but never change whom they like.
		Assert.All(gc.agentList.Where(a => a.rioter && a.agentName != "Slave" && !gc.tileInfo.IsIndoors(a.tr.position)), a => Assert.Equal("Hateful", a.relationships.GetRel(player)));
		Assert.True(player.alwaysRun);
		LoadLevelWith("Killer");
		Host.Step(3);
		// Killer places exactly one Robot, at least 40 from the player.
		Agent robot = gc.agentList.Single(a => a.agentName == "Robot");
		Assert.True(Vector2.Distance(robot.tr.position, player.tr.position) >= 40f);
		// It is on the map at once, comes for the player and attacks.
		Host.Step(10);
		Assert.True(robot.nonQuestObjectMarker.playerSeen);
		Assert.Equal("RobotFollow", robot.brain.Goals[0].goalName);
		float far = Vector2.Distance(robot.tr.position, player.tr.position);
		Host.Step(25);
		// Over 25 steps the robot closes by more than 0.5. Teleported 1.92 to the player's side,
		// it hurts the player within 60 steps.
		Assert.True(Vector2.Distance(robot.tr.position, player.tr.position) < far - 0.5f);
		robot.Teleport(player.tr.position + new Vector3(1.92f, 0f, 0f));
		Host.Step(60);
		Assert.True(player.health < player.healthMax);
	}

	[Fact]
	public void AKnockBringsTheOwnerToTheDoorAndATurnedUpTelevisionDrawsACop()
	{
		Start();
		Cmd("go 20 15");
		Cmd("spawn Door");
		Door door = (Door)Program.Find("Door");
		// The door and the worker share owner ID 1. A knock on the locked door sends the worker to
		// answer it, and after 80 steps the door is open.
		door.owner = 1;
		door.Lock();
		Agent owner = gc.spawnerMain.SpawnAgent(door.tr.position + new Vector3(0f, 2.56f, 0f), null, "Worker");
		owner.ownerID = 1;
		Cmd("interact Door");
		Press("Knock");
		Assert.True(owner.answeringDoor);
		Host.Step(80);
		Assert.True(door.open);
		Cmd("go 20 26");
		Cmd("give HackingTool");
		Cmd("spawn Television");
		Agent cop = Spawn("Cop");
		// The hacking tool is aimed at the TV, and 120 steps pass before the cop's distance is
		// measured. Turning the volume up must then draw the cop more than 1 closer within 60
		// steps.
		Cmd("target HackingTool Television");
		Host.Step(120);
		Vector3 tv = Program.Find("Television").transform.position;
		float before = Vector2.Distance(cop.tr.position, tv);
		Press("IncreaseVolume");
		Host.Step(60);
		Assert.True(Vector2.Distance(cop.tr.position, tv) < before - 1f);
		Assert.Empty(Host.Errors);
	}

	// Walks the agent for a while: never inside a wall; how near it came to the place.
	float WalkNear(Agent agent, Vector3 place)
	{
		// Checks every 5 steps, 80 times (400 steps in all), that the agent never overlaps a wall,
		// and returns the least distance reached.
		float nearest = float.MaxValue;
		for (int i = 0; i < 80; i++)
		{
			Host.Step(5);
			Assert.Null(gc.tileInfo.IsOverlapping(agent.tr.position, "Wall"));
			nearest = Mathf.Min(nearest, Vector2.Distance(agent.tr.position, place));
		}
		return nearest;
	}

	[Fact]
	public void ACopCalledByTheOfficeCameraComesInByItsDoor()
	{
		Start();
		// The cop is spawned where the player stands; the player then goes into the office. The
		// cop must come within 0.7 of the front door and end indoors.
		Cmd("go 15.5 19.5");
		Agent cop = Spawn("Cop");
		Cmd("go 14.08 24.96");
		Assert.True(WalkNear(cop, Program.Find("FrontDoor").transform.position) < 0.7f);
		Assert.True(gc.tileInfo.IsIndoors(cop.tr.position));
	}

	[Fact]
	public void AFollowerFollowsThePlayerIntoTheOfficeByItsDoor()
	{
		Start();
		Cmd("go 17 19");
		Agent gang = Spawn("Gangbanger");
		Cmd("give Money 100");
		Cmd("interact Gangbanger");
		Press("HireAsProtection");
		Cmd("interact FrontDoor");
		// The front door is lockpicked and given 150 steps before the player goes inside; the
		// follower must come within 1.4 of the player and be indoors too.
		Cmd("press Use Lockpick");
		Cmd("wait 150");
		Cmd("go 16.6 25.6");
		Assert.True(WalkNear(gang, player.tr.position) < 1.4f);
		Assert.True(gc.tileInfo.IsIndoors(gang.tr.position));
	}

	[Fact]
	public void AHateratedAgentIsSetUponAndTheCopsArrestWhomTheyBringDown()
	{
		Start();
		Cmd("go 20 20");
		Cmd("give Haterator");
		Agent victim = Spawn("Worker", "Victim"), other = Spawn("Worker", "Other");
		Cmd("target Haterator Victim");
		// Within 60 steps the hated victim is hurt, and the other worker has taken it as its
		// opponent.
		Host.Step(60);
		Assert.True(victim.health < victim.healthMax);
		Assert.Same(victim, other.opponent);
		Cmd("go 30 20");
		// A Hateful cop beside a player who has lost 80 health brings the player down within 180
		// steps: arrested, knocked out and dead by arrest, with the cop's arrestingAgent cleared
		// afterwards.
		Agent cop = gc.spawnerMain.SpawnAgent(player.tr.position + new Vector3(1.92f, 0f, 0f), null, "Cop");
		cop.relationships.SetRel(player, "Hateful");
		player.statusEffects.ChangeHealth(-80f);
		Host.Step(180);
		Assert.True(player.arrested && player.knockedOut && player.dead);
		Assert.Equal("Arrested", player.deathMethod);
		Assert.Null(cop.arrestingAgent);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ADeadCoopPlayerIsAGhostTheOtherRevives()
	{
		Start();
		// coopMode is set before the restart, so the home base is built with two players; then the
		// next level loads.
		gc.sessionDataBig.coopMode = true;
		gc.loadLevel.RestartGame(0);
		Host.Step(5);
		gc.loadLevel.NextLevel();
		Host.Step(3);
		player = gc.playerAgent;
		Agent second = gc.playerAgent2;
		second.Teleport(new Vector3(20f, 20f, 0f));
		// The second player dies away from the first and becomes a ghost, and the game is not over
		// while the other player lives.
		second.statusEffects.ChangeHealth(-second.healthMax);
		Assert.True(second.ghost);
		Assert.False(gc.mainGUI.questNotification.gameIsOver);
		Cmd("interact Playerr2");
		// Reviving by giving health leaves both players at exactly 50.
		Press("ReviveTakeHealth");
		Assert.False(second.ghost || second.dead);
		Assert.Equal(50f, second.health);
		Assert.Equal(50f, player.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AWarpToTheNextFloorStopsTheLevelClockAndBringsThePlayerBack()
	{
		Start();
		// curLevel 3, plus the NextLevel inside LoadLevelWith, gives level 4, and the warp lands
		// on level 5. Meanwhile the player is hidden; afterwards the clock is stopped and control
		// is back.
		gc.sessionDataBig.curLevel = 3;
		LoadLevelWith("HarmAtIntervals");
		Host.Step(3);
		Assert.True(gc.clock.countingDown);
		Cmd("give WarpZoner 1");
		Cmd("use WarpZoner");
		Assert.True(player.fakeDead && player.disappeared);
		Cmd("wait 40");
		Assert.Equal(5, gc.sessionDataBig.curLevel);
		Assert.False(gc.clock.countingDown);
		Assert.False(player.fakeDead || player.disappeared || gc.playerControl.cantPressButtons);
		Assert.Contains(Button("Buy"), Cmd("interact Shopkeeper"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RadiationHurtsOnlyThoseOutdoorsEachTimeTheClockRunsOut()
	{
		Start();
		LoadLevelWith("HarmAtIntervals");
		Agent inside = Place(8, 11, "Worker");
		Host.Step(3);
		Assert.True(gc.clock.countingDown);
		// Steps one harm interval plus 20 steps: the interval in seconds over the seconds per
		// fixed step gives the step count, so for example 10 s at 0.02 s a step is 500 steps, plus
		// 20. The player outdoors ends at 80 health, and the worker placed indoors is unhurt.
		Host.Step((int)(gc.clock.harmInterval / Time.fixedDeltaTime) + 20);
		Assert.Equal(80f, player.health);
		Assert.Equal(inside.healthMax, inside.health);
	}

	[Fact]
	public void ThoseTakenAwayBeforeRadiationLeaveNoTiesWithTheOthers()
	{
		Start();
		LoadLevelWith("HarmAtIntervals");
		// The worker at tile 2, 2 is outdoors and is removed during the load, and no agent keeps a
		// relationship entry pointing at it.
		Agent outside = Place(2, 2, "Worker");
		Agent inside = Place(8, 11, "Worker");
		Assert.Equal("Neutral", inside.relationships.GetRel(outside));
		Host.Step(3);
		Assert.True(outside == null);
		Assert.All(gc.agentList, a => Assert.DoesNotContain(a.relationships.RelList, r => ReferenceEquals(r.agent, outside)));
	}

	[Fact]
	public void BombsFallNearThePlayerAndFindingBombsRunsAgainstTheClock()
	{
		Start();
		LoadLevelWith("DropBombs");
		// After 110 steps a falling bomb is within 3.84 of the player; 70 steps later it is gone,
		// and an explosion sits where it was.
		Host.Step(110);
		BombFalling bomb = Object.FindObjectOfType<BombFalling>();
		Assert.True(Vector2.Distance(bomb.transform.position, player.tr.position) <= 3.84f);
		Vector3 spot = bomb.transform.position;
		Host.Step(70);
		Assert.True(bomb == null);
		Assert.Contains(Object.FindObjectsOfType<Explosion>(), e => Vector2.Distance(e.transform.position, spot) < 0.1f);
		LoadLevelWith("FindBombs");
		Host.Step(3);
		// FindBombs makes the level's one quest FindBombs and starts the clock.
		Assert.Equal("FindBombs", gc.quests.oneQuest);
		Assert.True(gc.clock.countingDown);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AQuestMarkerFollowsItsQuestAndGoesWithIt()
	{
		Start();
		Agent giver = Spawn("Worker");
		Quest quest = new Quest { questType = "Retrieve", questGiver = giver, player = player };
		QuestMarker marker = gc.quests.CreateQuestMarker(giver, quest, "Giver");
		// After ten steps the giver's marker has found its quest: the quest is discovered, the
		// mission sprite shows, the small image is visible and the marker sits above the giver.
		Host.Step(10);
		Assert.True(quest.discovered);
		Assert.Equal("MissionMarker", marker.mySprite.CurrentSprite.name);
		Assert.Equal(marker.vis, marker.smallImage.color);
		Assert.True(marker.tr.position.y > giver.tr.position.y);
		quest.questStatus = "Accepted";
		Host.Step(1);
		// Accepting hides the giver's marker. A Completed quest gives the ender's marker the
		// complete sprite.
		Assert.Equal(marker.transparent, marker.mySprite.color);
		QuestMarker ender = gc.quests.CreateQuestMarker(giver, quest, "Ender");
		quest.questStatus = "Completed";
		Host.Step(2);
		Assert.Equal("MissionCompleteMarker", ender.mySprite.CurrentSprite.name);
		QuestMarkerSmall small = marker.questMarkerSmall;
		quest.questStatus = "Failed";
		Host.Step(2);
		// A Failed quest destroys both markers and the small one, and each destroyed object
		// compares equal to null.
		Assert.True(marker == null && ender == null && small == null);
	}

	[Fact]
	public void AnObjectsMapMarkerShowsItsNameOnceSeen()
	{
		Start();
		Cmd("spawn ChestBasic");
		ObjectReal chest = (ObjectReal)Program.Find("ChestBasic");
		// Ten steps in view mark the chest's map marker as seen, and its second small label shows
		// the chest's real name.
		Host.Step(10);
		QuestMarker marker = chest.nonQuestObjectMarker;
		Assert.True(marker.playerSeen);
		Assert.Equal(chest.objectRealRealName, marker.questMarkerSmall2.myText.text);
		Assert.Equal(marker.vis, marker.smallImage2.color);
	}

	[Fact]
	public void TheBigQuestSlotSaysItIsComingSoon()
	{
		Start();
		gc.mainGUI.ShowQuestSheet(player);
		// The big slot's child objects are built by hand with these names under the open quest
		// sheet. A step later GetQuestInfo gives the title the coming-soon text and leaves the
		// description empty.
		GameObject slotGo = new GameObject("QuestSlotBig");
		slotGo.transform.SetParent(gc.mainGUI.questSheetScript.transform);
		new GameObject("QuestBackground").AddComponent<Image>().transform.SetParent(slotGo.transform);
		new GameObject("QuestTitle").AddComponent<Text>().transform.SetParent(slotGo.transform);
		new GameObject("QuestDescription").AddComponent<Text>().transform.SetParent(slotGo.transform);
		QuestSlotBig slot = slotGo.AddComponent<QuestSlotBig>();
		Host.Step(1);
		slot.GetQuestInfo();
		Assert.Same(player, slot.agent);
		Assert.Equal("Big Quest\n(Coming Soon)", slot.questTitle.text);
		Assert.Equal(string.Empty, slot.questDescription.text);
	}

	[Fact]
	public void AHurtAgentsHealthBarShowsItsShareOfHealthAboveItThenFades()
	{
		Start();
		Agent worker = Spawn("Worker");
		AgentHealthBar bar = worker.agentHealthBar;
		Host.Step(2);
		// At full health the bar is hidden. Losing a quarter shows it at full alpha above the
		// worker, with the fill scaled to 0.75, compared to two places. After 300 steps it has
		// faded, and a death does not show it again.
		Assert.Equal(0f, bar.canvasGroup.alpha);
		worker.statusEffects.ChangeHealth(-worker.healthMax / 4f);
		Host.Step(2);
		Assert.Equal(1f, bar.canvasGroup.alpha);
		Assert.Equal(0.75f, bar.dTr.localScale.x, 2);
		Assert.True(bar.tr.position.y > worker.tr.position.y);
		Host.Step(300);
		Assert.Equal(0f, bar.canvasGroup.alpha);
		worker.statusEffects.ChangeHealth(-worker.healthMax);
		Host.Step(2);
		Assert.Equal(0f, bar.canvasGroup.alpha);
	}
}
