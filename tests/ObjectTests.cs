/*
 * Drives a fresh game through Program's text commands (spawn, interact, press, give, use, attack,
 * wait, show) and then reads object state directly. Every test begins with StartGame, which resets
 * the host and stores the controller and player in static fields that all helpers read, so nothing
 * here works before that call. Button, Press and Line build the shown text from the same name
 * tables the game uses, so the assertions follow whatever those tables hold. Each test ends by
 * asserting that the host logged no errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Doors, windows, safes, chests, counters and furniture, played through the example's commands.
public class ObjectTests
{
	/// <summary>
	/// Static so the static helpers can reach them; StartGame overwrites both at the start of every
	/// test, so they never carry over from an earlier one.
	/// </summary>
	static GameController gc;
	static Agent player;

	static void StartGame()
	{
		Host.Reset();
		gc = Program.Start();
		player = gc.playerAgent;
	}

	/// <summary>
	/// Runs the commands in order and returns only the last one's output, dropping the rest, so
	/// callers put the command whose reply they check last; with no lines it returns null.
	/// </summary>
	static string Do(params string[] lines)
	{
		string shown = null;
		foreach (string line in lines)
			shown = Program.Command(line);
		return shown;
	}

	/// <summary>
	/// Spawns through the spawn command, using the kind as the name when none is given, asserts
	/// that the reply starts with "Placed", then finds the object by that name and casts it, so a
	/// wrong T throws an InvalidCastException.
	/// </summary>
	static T Place<T>(string kind, string name = null) where T : PlayfieldObject
	{
		Assert.StartsWith("Placed", Program.Command("spawn " + kind + " " + (name ?? kind)));
		return (T)Program.Find(name ?? kind);
	}

	// A level's object placed at a spot of its own (beside a clerk, in one chunk with a computer).
	static T PlaceAt<T>(string kind, Vector3 pos) where T : ObjectReal
	{
		// Bypasses the spawn command so the caller fixes the exact position, then steps the host
		// twice before handing the object back.
		T made = (T)gc.spawnerMain.SpawnObjectReal(pos, null, kind);
		Host.Step(2);
		return made;
	}

	/// <summary>
	/// Shown buttons start with "[" and the interface name; the bracket is left open so callers can
	/// append a count such as " (2)]" or match any suffix.
	/// </summary>
	static string Button(string key) { return "[" + gc.worldSpaceGUI.InterfaceName(key); }

	static string Press(string key) { return "press " + gc.worldSpaceGUI.InterfaceName(key); }

	/// <summary>
	/// Dialogue lines live in the "Dialogue" table under the key with "NA_" in front.
	/// </summary>
	static string Line(string key) { return gc.nameDB.GetName("NA_" + key, "Dialogue"); }

	static int Count(string itemName)
	{
		InvItem item = player.inventory.FindItem(itemName);
		// An item the player lacks counts as 0 rather than failing.
		return item == null ? 0 : item.invItemCount;
	}

	// The player presses interact standing at a spot of the test's choosing.
	static string InteractFrom(Vector3 pos)
	{
		// Moves the player, steps twice so the move takes effect, then interacts; only the output
		// of "show" comes back.
		player.tr.position = pos;
		Host.Step(2);
		return Do("key Interact", "show");
	}

	static Door LockedDoor(string name = "Door")
	{
		Door door = Place<Door>("Door", name);
		door.Lock();
		return door;
	}

	// ----- doors -----

	[Fact]
	public void AnUnlockedDoorOpensOnInteractAndClosesAgainOnceItsCooldownIsOver()
	{
		StartGame();
		Door door = Place<Door>("Door");
		// The tile is read once and kept, so the later checks see how opening and closing change
		// its wall side.
		TileData tile = gc.tileInfo.GetTileData(door.tr.position);
		Assert.Equal("Door", tile.wallSide);

		Do("interact Door");
		Assert.True(door.open);
		Assert.True(door.bulletsCanPass);
		Assert.False(door.GetComponent<BoxCollider2D>().enabled);
		Assert.Equal(string.Empty, tile.wallSide);

		// An immediate second interact leaves the door open: it does not close again until its
		// cooldown has run.
		Do("interact Door");
		Assert.True(door.open);

		// After 20 waits the same command closes it, turning the collider back on and restoring
		// "Door" as the tile's wall side.
		Do("wait 20", "interact Door");
		Assert.False(door.open);
		Assert.True(door.GetComponent<BoxCollider2D>().enabled);
		Assert.Equal("Door", tile.wallSide);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void KnockingOnALockedDoorCallsAtItsHelperOnceAndEndsTheTalk()
	{
		StartGame();
		Door door = LockedDoor();
		string shown = Do("interact Door");
		Assert.Contains(Button("Knock"), shown);
		// The lockpick button shows the player's lockpick count, which is 2 at the start since the
		// player is never given one.
		Assert.Contains(Button("UseLockpick") + " (2)]", shown);

		// Knocking ends the talk at once: the knock button is gone from the reply and the door has
		// no interacting agent.
		shown = Do(Press("Knock"));
		Assert.DoesNotContain(Button("Knock"), shown);
		Assert.Null(door.interactingAgent);
		Do("interact Door", Press("Knock"));
		// After two knocks exactly one DoorHelper noise exists, and it sits at the door's helper
		// rather than at the door.
		Noise knock = gc.noiseDic.Values.Single(n => n.type == "DoorHelper");
		Assert.Equal(door.doorHelper.tr.position, knock.tr.position);
		Assert.False(door.open);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void OnlyAKeyForTheDoorsChunkOpensItAndTheKeyIsSpent()
	{
		StartGame();
		Door door = LockedDoor();
		Do("give Key");
		// A key carries the chunks it fits; one listing only a different chunk does not offer
		// UseKey.
		player.inventory.FindItem("Key").chunks.Add(door.startingChunk + 1);
		Assert.DoesNotContain(Button("UseKey"), Do("interact Door"));
		// Done closes the menu so the next interact starts a fresh talk.
		Do("press Done");

		player.inventory.FindItem("Key").chunks.Add(door.startingChunk);
		string shown = Do("interact Door");
		Assert.Contains(Button("UseKey"), shown);
		// With a fitting key the lockpick option is not offered at all.
		Assert.DoesNotContain(Button("UseLockpick"), shown);
		shown = Do(Press("UseKey"));
		Assert.DoesNotContain("Exception", shown);
		Assert.True(door.open);
		Assert.False(door.locked);
		Assert.Equal(0, Count("Key"));
		// Only the key is used up; the two lockpicks stay untouched.
		Assert.Equal(2, Count("Lockpick"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void OfTwoKeysThatFitADoorOnlyOneIsSpent()
	{
		StartGame();
		Door door = LockedDoor();
		Do("give Key", "give KeyCard");
		player.inventory.FindItem("Key").chunks.Add(door.startingChunk);
		player.inventory.FindItem("KeyCard").chunks.Add(door.startingChunk);
		Do("interact Door", Press("UseKey"));
		Assert.True(door.open);
		// Both keys fit the same chunk, yet pressing UseKey removes just one, so their counts add
		// up to 1.
		Assert.Equal(1, Count("Key") + Count("KeyCard"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ACrowbarCostsThirtyWhileASkeletonKeyOpensForFreeAndHidesTheOtherTools()
	{
		StartGame();
		Door door = LockedDoor();
		Do("give Crowbar");
		string shown = Do("interact Door");
		// The crowbar shows its count of 100 and the cost of 30; after forcing the door it reads
		// 100 - 30 = 70.
		Assert.Contains(Button("UseCrowbar") + " (100) -30]", shown);
		Do(Press("UseCrowbar"), "wait 150");
		Assert.True(door.open);
		Assert.False(door.locked);
		Assert.Equal(70, Count("Crowbar"));
		Assert.Equal(2, Count("Lockpick"));
		// Forcing the door leaves the player with 20 skill points.
		Assert.Equal(20, player.skillPoints.skillPoints);

		Door other = LockedDoor("Other");
		Do("give SkeletonKey");
		shown = Do("interact Other");
		Assert.Contains(Button("UseSkeletonKey"), shown);
		// With a skeleton key in hand, neither the crowbar nor the lockpick is offered.
		Assert.DoesNotContain(Button("UseCrowbar"), shown);
		Assert.DoesNotContain(Button("UseLockpick"), shown);
		Do(Press("UseSkeletonKey"));
		Assert.True(other.open);
		// The skeleton key is not spent, and the crowbar keeps its 70.
		Assert.Equal(1, Count("SkeletonKey"));
		Assert.Equal(70, Count("Crowbar"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WalkingAwayWhileLockpickingCancelsItAndKeepsTheLockpick()
	{
		StartGame();
		Door door = LockedDoor();
		Do("interact Door", Press("UseLockpick"), "wait 20");
		// After 20 waits the lockpicking is still under way.
		Assert.True(player.isOperating);
		// Moving the player 3 units down while operating is enough for the next steps to cancel
		// the work.
		player.tr.position += new Vector3(0f, -3f, 0f);
		string shown = Do("wait 5");
		Assert.Contains(gc.nameDB.GetName("Canceled", "Interface"), shown);
		// A long wait shows the cancelled work never completes: the door stays locked and no
		// lockpick is spent.
		Do("wait 150");
		Assert.False(player.isOperating);
		Assert.True(door.locked);
		Assert.False(door.open);
		Assert.Equal(2, Count("Lockpick"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void APlacedDoorDetonatorCountsDownFromTenAndBlowsTheDoorApart()
	{
		StartGame();
		Door door = LockedDoor();
		Do("give DoorDetonator");
		// The button shows the single detonator held.
		Assert.Contains(Button("PlaceDetonator") + " (1)]", Do("interact Door"));
		string shown = Do(Press("PlaceDetonator"), "wait 120");
		Assert.Equal(0, Count("DoorDetonator"));
		Assert.True(door.hasDetonator);
		// A quoted "10" in the output is the first countdown number shown after placing.
		Assert.Contains("\"10\"", shown);
		Assert.False(door.destroyed);

		// A window 1.28 units to the right of the door lies within reach of the blast that
		// follows.
		Window window = PlaceAt<Window>("Window", door.tr.position + new Vector3(1.28f, 0f, 0f));
		Do("wait 500");
		Assert.True(door.destroyed);
		Assert.False(door.hasDetonator);
		Assert.True(player.health < player.healthMax);
		Assert.True(window.destroyed);
		Assert.NotEqual("WanderFar", player.defaultGoal);        // no prison here: no one breaks out
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ADisarmAttemptEitherDisarmsAnArmedDoorOrSetsItOff()
	{
		foreach (int seed in new[] { 1, 0 })
		{
			StartGame();
			Door door = Place<Door>("Door");
			door.PlaceDetonatorInitial();
			string shown = Do("interact Door");
			// An armed door offers a disarm at 50% and no knock.
			Assert.Contains(Button("AttemptDisarmDoorDetonator") + " (50%)]", shown);
			Assert.DoesNotContain(Button("Knock"), shown);
			Do(Press("AttemptDisarmDoorDetonator"), "wait 80");
			// The seed is set after the press and 80 waits, so the roll made during the next 100
			// waits uses it: seed 1 leaves the door open, whole and the player unhurt; seed 0 sets
			// it off and hurts the player.
			UnityEngine.Random.InitState(seed);
			Do("wait 100");
			Assert.False(door.hasDetonator);
			Assert.Equal(seed == 1, door.open && !door.destroyed);
			Assert.Equal(seed == 1, player.health == player.healthMax);
			Assert.Empty(Host.Errors);
		}
	}

	[Fact]
	public void HitsOnADoorAddUpUntilItBreaksOpenForGood()
	{
		StartGame();
		Door door = Place<Door>("Door");
		Do("use Knife");
		// Index 1 of the destruction stats is read before the hits so the increase can be checked.
		int destroyedBefore = gc.stats.destruction[1];
		Do("attack Door", "wait 40", "attack Door", "wait 40");
		// Door damage builds up across hits: two knife hits total 24, which is not yet enough to
		// break it.
		Assert.Equal(24f, door.damageTotal);
		Assert.False(door.destroyed);

		Do("attack Door", "wait 40");
		Assert.True(door.destroyed);
		Assert.True(door.doorHelper.destroyed);
		// The broken door no longer counts as a wall side on its tile, and wreckage is left among
		// the world's items.
		Assert.Equal(string.Empty, gc.tileInfo.GetTileData(door.tr.position).wallSide);
		Assert.Equal(destroyedBefore + 1, gc.stats.destruction[1]);
		Assert.Contains(gc.itemList, i => i.invItem.invItemName == "Wreckage");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AgentsOnTheirWayOpenDoorsOfTheirChunkKnockOnOtherLockedOnesAndARobotBreaksThem()
	{
		StartGame();
		Door elsewhere = LockedDoor("Elsewhere");
		Door door = Place<Door>("Door"), locked = LockedDoor("Locked"), third = Place<Door>("Door", "Third");
		Agent cop = Place<Agent>("Cop"), robot = Place<Agent>("Robot");
		Assert.Equal(cop.startingChunk, locked.startingChunk);
		Assert.NotEqual(cop.startingChunk, elsewhere.startingChunk);
		// Pathing is set to 1 so the cop acts on the doors it is moved up against.
		cop.pathing = 1;
		foreach (Door each in new[] { door, locked, elsewhere })
		{
			// The cop is put 0.3 units below each door in turn, with five steps to react before
			// the next move.
			cop.tr.position = each.tr.position + new Vector3(0f, -0.3f, 0f);
			Host.Step(5);
		}
		Assert.True(door.open);
		Assert.True(locked.open);
		Assert.False(elsewhere.open);
		// The locked door in another chunk stops the cop; it knocks there, leaving a DoorHelper
		// noise at that door's helper.
		Assert.Same(elsewhere, cop.blockedByDoor);
		Assert.Contains(gc.noiseDic.Values, n => n.type == "DoorHelper" && n.playfieldObject == elsewhere.doorHelper);

		robot.tr.position = third.tr.position + new Vector3(0f, -0.3f, 0f);
		Host.Step(5);
		// The robot does not open the unlocked door but breaks it.
		Assert.True(third.destroyed);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AComputerOpensOnlyTheOnceLockedDoorsOfItsOwnChunk()
	{
		StartGame();
		Door elsewhere = LockedDoor("Elsewhere");
		ObjectReal computer = Place<ObjectReal>("Computer");
		// Both doors sit 1.28 units above the computer so that they share its chunk.
		Door locked = PlaceAt<Door>("Door", computer.tr.position + new Vector3(0f, 1.28f, 0f));
		Door plain = PlaceAt<Door>("Door", computer.tr.position + new Vector3(1.28f, 1.28f, 0f));
		locked.Lock();
		Assert.Equal(computer.startingChunk, locked.startingChunk);
		Assert.NotEqual(computer.startingChunk, elsewhere.startingChunk);

		Do("interact Computer", Press("OpenDoors"), "wait 5");
		Assert.True(locked.open);
		Assert.False(locked.locked);
		// The plain door was never locked, so OpenDoors leaves it closed.
		Assert.False(plain.open);
		// The door in another chunk stays locked.
		Assert.True(elsewhere.locked);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void OpeningAPrisonDoorFreesItsPrisonerAndCreditsThePlayer()
	{
		StartGame();
		Door door = Place<Door>("Door");
		Agent prisoner = gc.spawnerMain.SpawnAgent(door.tr.position + new Vector3(0f, 1.28f, 0f), null, "Gorilla");
		// A level's prison: its door and the agent in its cell share the prison's number.
		door.prisonObject = door.prisonDoor = prisoner.prisoner = 3;
		door.Lock();
		Do("give SkeletonKey");
		string shown = Do("interact Door");
		// A prison door offers no knock.
		Assert.DoesNotContain(Button("Knock"), shown);
		Do(Press("UseSkeletonKey"), "wait 5");
		Assert.True(door.open);
		Assert.Equal(0, prisoner.prisoner);
		// The freed prisoner keeps the prison's number 3 as its escape number and starts wandering
		// far.
		Assert.Equal(3, prisoner.prisonEscape);
		Assert.Equal("WanderFar", prisoner.defaultGoal);
		// Freeing the prisoner leaves the player with 30 skill points.
		Assert.Equal(30, player.skillPoints.skillPoints);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BreakingAPrisonsBarsFreesItsPrisoner()
	{
		StartGame();
		Door door = Place<Door>("Door");
		// Bars 1.92 units to the left of the door belong to the same prison number.
		ObjectReal bars = PlaceAt<ObjectReal>("Bars", door.tr.position - new Vector3(1.92f, 0f, 0f));
		Agent prisoner = gc.spawnerMain.SpawnAgent(door.tr.position + new Vector3(0f, 1.28f, 0f), null, "Gorilla");
		// A chunk's second prison: its door is a prison door, and its number is 2.
		door.prisonDoor = 1;
		door.prisonObject = bars.prisonObject = prisoner.prisoner = 2;
		door.Lock();
		// The blast hits only the bars; the door itself stays whole.
		gc.spawnerMain.SpawnExplosion(null, bars.tr.position, "Normal");
		Do("wait 40");
		Assert.True(bars.destroyed);
		Assert.False(door.destroyed);
		// Losing the bars marks the prison wall as down on the door, and the prisoner escapes with
		// number 2.
		Assert.True(door.prisonWallDown);
		Assert.Equal(0, prisoner.prisoner);
		Assert.Equal(2, prisoner.prisonEscape);
		Assert.Empty(Host.Errors);
	}

	// ----- windows -----

	[Fact]
	public void AWindowIsTappedOnFromInsideOnly()
	{
		StartGame();
		Window window = Place<Window>("Window");
		Assert.Equal("Window", gc.tileInfo.GetTileData(window.tr.position).wallSide);
		// From where the player starts, the window offers no rap.
		Assert.DoesNotContain(Button("RapOnWindow"), Do("interact Window"));
		Do("press Done");

		// From 0.64 units above the window the rap is offered.
		Assert.Contains(Button("RapOnWindow"), InteractFrom(window.tr.position + new Vector3(0f, 0.64f, 0f)));
		Do(Press("RapOnWindow"));
		// The rap's noise is told apart by its type2 and sits at the window's helper.
		Noise rap = gc.noiseDic.Values.Single(n => n.type2 == "RapOnWindow");
		Assert.Equal(window.windowHelper.tr.position, rap.tr.position);
		Assert.False(window.broken);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AWeakHitOnlyCracksAWindowWhileAWindowCutterTakesItOut()
	{
		StartGame();
		Window cracked = Place<Window>("Window", "Cracked"), cut = Place<Window>("Window", "Cut");
		Do("use Knife", "attack Cracked", "wait 40");
		Assert.True(cracked.broken);
		// A cracked window lets melee through while still standing.
		Assert.True(cracked.meleeCanPass);
		Assert.False(cracked.destroyed);

		Do("give WindowCutter");
		// The button shows the three cutters held.
		Assert.Contains(Button("UseWindowCutter") + " (3)]", Do("interact Cut"));
		Do(Press("UseWindowCutter"), "wait 150");
		Assert.True(cut.destroyed);
		Assert.Equal(2, Count("WindowCutter"));
		// Cutting spends one cutter and leaves the player with 10 skill points; the tile loses its
		// wall side and the helper goes too.
		Assert.Equal(10, player.skillPoints.skillPoints);
		Assert.Equal(string.Empty, gc.tileInfo.GetTileData(cut.tr.position).wallSide);
		Assert.True(cut.windowHelper.destroyed);
		Assert.Empty(Host.Errors);
	}

	// ----- safes and chests -----

	[Fact]
	public void ASafeWontBudgeWithoutATool()
	{
		StartGame();
		Safe safe = Place<Safe>("Safe");
		// Without a tool the player only speaks the CantOpenSafe line, shown in quotes.
		Assert.Contains("\"" + Line("CantOpenSafe") + "\"", Do("interact Safe"));
		Assert.True(safe.locked);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASafeBusterIsSpentOnASafeWhileACrackingToolGoesFirstAndIsKept()
	{
		StartGame();
		Safe safe = Place<Safe>("Safe"), other = Place<Safe>("Safe", "Other");
		Do("give SafeBuster");
		Assert.Contains(Button("UseSafeBuster") + " (1)]", Do("interact Other"));
		Do(Press("UseSafeBuster"), "wait 150");
		Assert.False(other.locked);
		Assert.Equal(0, Count("SafeBuster"));
		// Busting the safe leaves the player with 30 skill points.
		Assert.Equal(30, player.skillPoints.skillPoints);

		// Done closes the first safe's menu before the player is given a cracking tool and another
		// buster.
		Do("press Done", "give SafeCrackingTool", "give SafeBuster");
		string shown = Do("interact Safe");
		Assert.Contains(Button("UseSafeCrackingTool"), shown);
		// With both tools held, the cracking tool is offered and the buster is not.
		Assert.DoesNotContain(Button("UseSafeBuster"), shown);
		shown = Do(Press("UseSafeCrackingTool"), "wait 150");
		Assert.False(safe.locked);
		Assert.Equal(1, Count("SafeCrackingTool"));
		// The cracking tool is kept and the buster is untouched, each still at 1.
		Assert.Equal(1, Count("SafeBuster"));
		InvItem loot = safe.objectInvDatabase.InvItemList.First(i => !string.IsNullOrEmpty(i.invItemName));
		// Once the safe opens, its loot shows as buttons in the same output.
		Assert.Contains("[" + loot.invItemRealName, shown);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASafeCombinationForTheSafesChunkOpensItAtOnceAndAnOpenSafeGivesUpItsLoot()
	{
		StartGame();
		Safe safe = Place<Safe>("Safe");
		Do("give SafeCombination");
		InvItem combination = player.inventory.FindItem("SafeCombination");
		combination.chunks.Add(safe.startingChunk + 1);
		// A combination for another chunk is not offered, so the safe still answers with
		// CantOpenSafe.
		Assert.Contains(Line("CantOpenSafe"), Do("interact Safe"));
		Do("press Done");

		combination.chunks.Add(safe.startingChunk);
		Assert.Contains(Button("UseSafeCombination"), Do("interact Safe"));
		// The combination opens the safe with no wait and is used up.
		string shown = Do(Press("UseSafeCombination"));
		Assert.DoesNotContain("Exception", shown);
		Assert.False(safe.locked);
		Assert.Equal(0, Count("SafeCombination"));

		Do("press Done");
		InvItem loot = safe.objectInvDatabase.InvItemList.First(i => !string.IsNullOrEmpty(i.invItemName));
		// The item name is taken before the press, so the check afterwards does not depend on the
		// slot's state.
		string lootName = loot.invItemName;
		Assert.Contains("[" + loot.invItemRealName, Do("interact Safe"));
		Do("press " + loot.invItemRealName);
		Assert.True(player.inventory.HasItem(lootName));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnEmptiedChestCanNoLongerBeOpened()
	{
		StartGame();
		ObjectReal chest = Place<ObjectReal>("ChestBasic");
		Do("interact ChestBasic");
		// ToList takes a snapshot first, so pressing items that leave the chest cannot change the
		// sequence being walked.
		foreach (InvItem item in chest.objectInvDatabase.InvItemList.Where(i => !string.IsNullOrEmpty(i.invItemName)).ToList())
		{
			Do("press " + item.invItemRealName);
			Assert.True(player.inventory.HasItem(item.invItemName));
		}
		Do("press Done");
		Assert.False(chest.interactable);
		// Compared with == rather than Assert.Null, because a destroyed Unity object only equals
		// null through Unity's overloaded operator.
		Assert.True(chest.nonQuestObjectMarker == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABrokenChestSpillsWhatItHeld()
	{
		StartGame();
		ObjectReal chest = Place<ObjectReal>("ChestBasic");
		// Five waits pass before the contents are read, so the chest's items are in place by then.
		Do("wait 5");
		string[] held = chest.objectInvDatabase.InvItemList.Where(i => !string.IsNullOrEmpty(i.invItemName)).Select(i => i.invItemName).ToArray();
		Assert.NotEmpty(held);
		Do("use Knife", "attack ChestBasic", "wait 40", "attack ChestBasic", "wait 40", "attack ChestBasic", "wait 40");
		Assert.True(chest.destroyed);
		foreach (string name in held)
			Assert.Contains(gc.itemList, i => i.invItem.invItemName == name && !i.cantPickUp);
		Assert.Empty(Host.Errors);
	}

	// ----- furniture and the rest -----

	[Fact]
	public void FurnitureBreaksWhenItsHitsReachItsThresholdAndBarsOnlyToOneBigHit()
	{
		StartGame();
		ObjectReal stool = Place<ObjectReal>("BarStool"), shelf = Place<ObjectReal>("Shelf"), bars = Place<ObjectReal>("Bars");
		Do("use Knife", "attack BarStool", "wait 40", "attack Shelf", "wait 40");
		// One knife hit is enough for the stool, while the shelf needs a second.
		Assert.True(stool.destroyed);
		Assert.False(shelf.destroyed);
		Do("attack Shelf", "wait 40");
		Assert.True(shelf.destroyed);

		Do("attack Bars", "wait 40", "attack Bars", "wait 40", "attack Bars", "wait 40");
		// Three knife hits leave the bars with no damage at all.
		Assert.Equal(0f, bars.damageTotal);
		Assert.False(bars.destroyed);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABedAndAToiletOnlyAnswerWithALine()
	{
		StartGame();
		ObjectReal bed = Place<ObjectReal>("Bed"), toilet = Place<ObjectReal>("Toilet");
		Assert.Contains("Player: \"" + Line("BedWontSleep") + "\"", Do("interact Bed"));
		// Neither object keeps an interacting agent after its line.
		Assert.Null(bed.interactingAgent);
		Assert.Contains("Player: \"" + Line("ToiletWontGo") + "\"", Do("interact Toilet"));
		Assert.Null(toilet.interactingAgent);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheUnlockerOpensTheItemUnlocksMenu()
	{
		StartGame();
		ObjectReal unlocker = Place<ObjectReal>("Unlocker");
		Assert.Contains("\"" + gc.nameDB.GetName("ItemUnlocks", "Interface") + "\"", Do("interact Unlocker"));
		// The menu is tied to the unlocker and opened on its items list.
		Assert.Same(unlocker, gc.mainGUI.scrollingMenuScript.otherObject);
		Assert.Equal("Items", gc.mainGUI.scrollingMenuScript.menuType);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ACounterHandsTheCustomerOnToTheClerkBehindIt()
	{
		StartGame();
		// The clerk is put on tile (8, 12), directly behind the counter spawned on tile (8, 11).
		Agent clerk = gc.spawnerMain.SpawnAgent(gc.tileInfo.TilePosition(8, 12), null, "Cop");
		Host.Step(2);
		ObjectReal counter = gc.spawnerMain.SpawnObjectReal(gc.tileInfo.TilePosition(8, 11), null, "Counter");
		// The second counter goes on the next tile east; the host steps in PlaceAt let both
		// counters settle before any of the checks.
		ObjectReal next = PlaceAt<ObjectReal>("Counter", gc.tileInfo.TilePosition(9, 11));
		Assert.Same(clerk, counter.counterAgent);
		Assert.Null(next.counterAgent);
		Assert.Equal("Guard", clerk.defaultGoal);
		// Side by side, the two counters take the west and east end sprites, and the second one's
		// collider is 0.64 by 0.12.
		Assert.Equal("CounterEWEndW", counter.spr.CurrentSprite.name);
		Assert.Equal("CounterEWEndE", next.spr.CurrentSprite.name);
		Assert.Equal(new Vector2(0.64f, 0.12f), next.objectCollider.size);

		// Talking from 0.64 units in front of the counter reaches the clerk behind it, with the
		// counter marked on the player's interaction helper.
		string shown = InteractFrom(counter.tr.position + new Vector3(0f, -0.64f, 0f));
		Assert.Same(player, clerk.interactingAgent);
		Assert.True(player.interactionHelper.interactingCounter);
		Assert.Contains("[" + gc.worldSpaceGUI.InterfaceName("Done"), shown);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ATrapDoorOpenedFromAComputerSwallowsWhoStandsOnItAndShutsAgain()
	{
		StartGame();
		ObjectReal computer = Place<ObjectReal>("Computer");
		TrapDoor trapDoor = PlaceAt<TrapDoor>("TrapDoor", computer.tr.position + new Vector3(1.28f, 0f, 0f));
		// The victim is spawned right on the trap door's hole.
		Agent victim = gc.spawnerMain.SpawnAgent(trapDoor.hole.tr.position, null, "Cop");
		Host.Step(2);
		// The player is given the TechExpert trait before using the computer.
		player.statusEffects.AddTrait("TechExpert");
		Do("interact Computer", Press("OpenTrapDoors"), "wait 5");
		Assert.True(trapDoor.opened);
		Assert.True(trapDoor.hole.gameObject.activeSelf);
		// Over 150 waits the open hole kills the victim, then the trap door shuts and hides its
		// hole again.
		Do("wait 150");
		Assert.True(victim.dead);
		Assert.False(trapDoor.opened);
		Assert.False(trapDoor.hole.gameObject.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ATrippedLaserOpensTheTrapDoorLinkedToIt()
	{
		StartGame();
		// The trap door is placed 2.56 units right and 1.28 up from the player.
		TrapDoor trapDoor = PlaceAt<TrapDoor>("TrapDoor", player.tr.position + new Vector3(2.56f, 1.28f, 0f));
		LaserEmitter emitter = Place<LaserEmitter>("LaserEmitter");
		Agent cop = gc.spawnerMain.SpawnAgent(emitter.tr.position + new Vector3(0f, -1.28f, 0f), null, "Cop");
		Host.Step(2);
		// After the host steps, the emitter has the trap door among its potential traps.
		Assert.Contains(trapDoor, emitter.potentialTraps);
		Assert.False(trapDoor.opened);
		// Putting the cop on the laser's own position trips it.
		cop.tr.position = emitter.laser.tr.position;
		Host.Step(5);
		Assert.True(trapDoor.opened);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ObjectsThatOnlyAQuestUsesAreTakenAwayWithoutOne()
	{
		StartGame();
		Do("spawn Crate SpareCrate", "spawn WasteBasket SpareBasket", "wait 5");
		// Both objects are gone after five waits, as no quest uses them here.
		Assert.Null(Program.Find("SpareCrate"));
		Assert.Null(Program.Find("SpareBasket"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ATrashCanRightBesideAnotherObjectOutdoorsIsTakenAway()
	{
		StartGame();
		ObjectReal alone = Place<ObjectReal>("TrashCan");
		ObjectReal table = Place<ObjectReal>("Table");
		// This trash can goes 0.64 units to the left of the table, right beside it.
		ObjectReal beside = PlaceAt<ObjectReal>("TrashCan", table.tr.position + new Vector3(-0.64f, 0f, 0f));
		Do("wait 5");
		// Compared with != and ==, because a destroyed Unity object only equals null through
		// Unity's overloaded operator.
		Assert.True(alone != null);
		Assert.True(beside == null);
		Assert.Empty(Host.Errors);
	}

	// An agent flung so fast that it passed a wall between two steps breaks it: its wall detector casts
	// back along the step for the walls it passed.
	[Fact]
	public void AnAgentFlungThroughAWallBetweenTwoStepsBreaksIt()
	{
		StartGame();
		Agent thief = gc.spawnerMain.SpawnAgent(gc.tileInfo.TilePosition(3, 11), null, "Thief");
		Host.Step(2);
		// Tile (4, 11) starts as a normal wall between the thief's spawn point and tile (5, 11).
		Assert.Equal("Normal", gc.tileInfo.tileArray[4, 11].wallMaterial);
		// The thief is moved past the wall and flung on at 30 units to the right, so the wall lies
		// behind it along its step.
		thief.tr.position = gc.tileInfo.TilePosition(5, 11);
		thief.rb.velocity = new Vector2(30f, 0f);
		Host.Step(1);
		Assert.Equal(string.Empty, gc.tileInfo.tileArray[4, 11].wallMaterial);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheLevelsStartingPointMarksWhereThePlayerStarts()
	{
		StartGame();
		Assert.NotNull(gc.startingPoint);
		// The starting point stands exactly on the position the level load gives for the player.
		Assert.Equal(gc.loadLevel.playerStartPos, gc.startingPoint.tr.position);
	}

	[Fact]
	public void TheLevelsArmedBackDoorOffersADisarmAndAFailedTrySetsItOff()
	{
		StartGame();
		Door door = (Door)Program.Find("BackDoor");
		// The level's own back door begins both armed and locked.
		Assert.True(door.hasDetonator && door.locked);
		Assert.Contains(Button("AttemptDisarmDoorDetonator") + " (50%)]", Do("interact BackDoor"));
		Random.InitState(2); // a seed whose 50% try fails
		Do(Press("AttemptDisarmDoorDetonator"), "wait 150");
		Assert.True(door.destroyed);
		Assert.True(player.health < player.healthMax);
		Assert.Empty(Host.Errors);
	}
}
