/*
 * Each test starts a fresh example game through Begin, which resets Host and starts Program, then
 * drives it with text commands through Do and inspects the player's agent and inventory directly.
 * The helpers look items and agents up by name after each command rather than holding on to them,
 * so a used-up item reads as a count of 0 and not as a stale object. Give returns whatever stack
 * carries the name afterwards, which may be an existing stack the count was added to. Every test
 * must call Begin before touching P or Inv, because gc is only set there.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Items through the example's give / use / target / combine commands: what each item does
// (ItemFunctions), the inventory's rules (InvDatabase) and a key opening its door.
public class ItemTests : System.IDisposable
{
	/// <summary>
	/// xUnit creates a new instance for each test and disposes it afterwards, so any error Host
	/// recorded during the test fails that test even when its own asserts passed.
	/// </summary>
	public void Dispose() { Assert.Empty(Host.Errors); }
	GameController gc;
	Agent P { get { return gc.playerAgent; } }
	InvDatabase Inv { get { return gc.playerAgent.inventory; } }

	void Begin() { Host.Reset(); gc = Program.Start(); }
	static string Do(string line) { return Program.Command(line); }
	/// <summary>
	/// An item missing from the inventory counts as 0 instead of throwing, so tests can assert that
	/// something was used up.
	/// </summary>
	int Count(string name) { InvItem i = Inv.FindItem(name); return i == null ? 0 : i.invItemCount; }
	/// <summary>
	/// Health is moved through ChangeHealth by the difference, so the game's own health path runs:
	/// at health 30, HealthTo(10) applies -20.
	/// </summary>
	void HealthTo(float h) { P.statusEffects.ChangeHealth(h - P.health); }
	/// <summary>
	/// The returned stack is looked up after the command, so it is null when the item never
	/// arrived, as when a challenge swaps it for something else.
	/// </summary>
	InvItem Give(string name, int count) { Do("give " + name + " " + count); return Inv.FindItem(name); }
	/// <summary>
	/// The cast fails if the spawned name resolves to an object that is not an agent.
	/// </summary>
	Agent Spawn(string kind, string name) { Do("spawn " + kind + " " + name); return (Agent)Program.Find(name); }

	[Fact]
	public void FoodAndDrinkHealByTheirValueAndAreUsedUpOnceEach()
	{
		Begin();
		foreach (string food in new[] { "Banana", "BaconCheeseburger", "HamSandwich", "Beer", "Whiskey", "FirstAidKit" })
		{
			// Bananas already start at 2, so for the banana the stack goes to 3 and before is 3,
			// not 1.
			InvItem item = Give(food, 1);
			int before = item.invItemCount;
			// Health is reset to 10 before every food, so each heal is measured from the same base
			// and the expected value is 10 plus the item's own healthChange.
			HealthTo(10);
			Do("use " + food);
			Assert.Equal(10 + item.healthChange, P.health);
			Assert.Equal(before - 1, Count(food));
		}
		Do("use Banana");
		// One peel came from the banana eaten in the loop and one from this use, and both land in
		// a single stack.
		Assert.Equal(2, Count("BananaPeel"));
		// The two bananas came from one stack: the stack counts as one item used.
		Assert.Equal(6, gc.sessionData.endStats[1].itemsUsed);
	}

	[Fact]
	public void BloodDrinkersRefuseFoodAndKeepIt()
	{
		Begin();
		// With this trait both the food and the first aid kit are refused, so health, both counts
		// and the absence of a peel all stay as they were.
		P.statusEffects.AddTrait("BloodRestoresHealth");
		Give("FirstAidKit", 1);
		HealthTo(10);
		Do("use Banana");
		Do("use FirstAidKit");
		Assert.Equal(10, P.health);
		Assert.Equal(2, Count("Banana"));
		Assert.Equal(1, Count("FirstAidKit"));
		Assert.False(Inv.HasItem("BananaPeel"));
	}

	[Fact]
	public void TraitsAndAFridgeMultiplyWhatFoodHeals()
	{
		Begin();
		P.statusEffects.AddTrait("BananaLover");
		Give("MiniFridge", 1);
		HealthTo(10);
		Do("use Banana");
		Assert.Equal(34, P.health); // 10 x2 (banana lover) x1.2 (fridge) = 24
		P.statusEffects.AddTrait("MedicalProfessional");
		Give("FirstAidKit", 1);
		// Starting at 1, the doubled first aid amount is enough to fill health completely, so the
		// result is healthMax itself.
		HealthTo(1);
		Do("use FirstAidKit");
		Assert.Equal(P.healthMax, P.health); // 50 x2 (medic); the fridge is for food only
	}

	[Fact]
	public void DrugsAndTonicsGiveTheirEffectAndAreUsedUp()
	{
		Begin();
		foreach (string drug in new[] { "Cocaine", "Cologne", "CritterUpper", "ElectroPill", "Giantizer", "Shrinker", "KillerThrower", "RagePoison", "Steroids", "ResurrectionShampoo" })
		{
			// The effect name is read from the given item before use, because the item is gone
			// afterwards and each drug is checked against its own statusEffect.
			string effect = Give(drug, 1).statusEffect;
			Do("use " + drug);
			Assert.True(P.statusEffects.hasStatusEffect(effect), drug);
			Assert.False(Inv.HasItem(drug), drug);
		}
	}

	[Fact]
	public void CigarettesNeedSomethingToLightThem()
	{
		Begin();
		// The stack is kept so its statusEffect can still be read after one cigarette is smoked.
		InvItem smokes = Give("Cigarettes", 2);
		string shown = Do("use Cigarettes");
		// Without a lighter nothing is consumed and only the refusal text is shown.
		Assert.Equal(2, Count("Cigarettes"));
		Assert.Contains(gc.nameDB.GetName("NA_CigaretteNeedLighter", "Dialogue"), shown);
		Give("CigaretteLighter", 1);
		shown = Do("use Cigarettes");
		Assert.Equal(1, Count("Cigarettes"));
		Assert.True(P.statusEffects.hasStatusEffect(smokes.statusEffect));
		Assert.DoesNotContain("E_", shown);
		// The lighter only enables smoking and is never spent.
		Assert.True(Inv.HasItem("CigaretteLighter"));
	}

	[Fact]
	public void SyringesAndFlasksGiveWhatTheyHold()
	{
		Begin();
		InvItem syringe = Give("Syringe", 1);
		// The drug is read before use because the syringe leaves the inventory when used.
		string drug = syringe.contents[0];
		Do("use Syringe");
		Assert.True(P.statusEffects.hasStatusEffect(drug));
		Assert.Contains(drug, gc.syringesIdentified);
		Assert.False(Inv.HasItem("Syringe"));
		// A flask is emptied, not used up; an empty one does nothing.
		InvItem flask = Give("Flask", 1);
		// The contents are filled in by hand so the flask has something to give.
		flask.contents.Add("Strength");
		Do("use Flask");
		Assert.True(P.statusEffects.hasStatusEffect("Strength"));
		Assert.Empty(flask.contents);
		Assert.True(Inv.HasItem("Flask"));
		// A cocktail given this way holds nothing, so using it spends nothing.
		Give("Cocktail", 1);
		Do("use Cocktail");
		Assert.Equal(1, Count("Cocktail"));
	}

	[Fact]
	public void AimingItemsStartAndStopAiming()
	{
		Begin();
		foreach (string tool in new[] { "AmmoStealer", "HackingTool", "Haterator", "Hypnotizer", "Hypnotizer2", "RemoteControl" })
		{
			InvItem item = Give(tool, 1);
			// The first use starts aiming with that exact stack, the second stops it, and neither
			// use spends the tool.
			Do("use " + tool);
			Assert.True(gc.mainGUI.showingTarget, tool);
			Assert.Same(item, gc.mainGUI.targetItem);
			Do("use " + tool);
			Assert.False(gc.mainGUI.showingTarget, tool);
			Assert.Equal(1, Count(tool));
		}
		Give("Laptop", 1);
		Do("use Laptop");
		// The laptop differs from the other tools: a second use leaves aiming on.
		Do("use Laptop");
		Assert.True(gc.mainGUI.showingTarget);
		// Without tech skill the hacking tool cannot be aimed.
		P.statusEffects.AddTrait("NoTechSkill");
		// Aiming left over from the laptop is cleared first so the next check sees only the
		// hacking tool's result.
		gc.mainGUI.invInterface.HideTarget();
		Do("use HackingTool");
		Assert.False(gc.mainGUI.showingTarget);
	}

	[Fact]
	public void TheCardboardBoxIsPutOnAndTakenOff()
	{
		Begin();
		Give("CardboardBox", 1);
		Do("use CardboardBox");
		Assert.True(P.underBox);
		Do("use CardboardBox");
		Assert.False(P.underBox);
		// An invisible player cannot put the box on, and the box is kept.
		P.invisible = true;
		Do("use CardboardBox");
		Assert.False(P.underBox);
		Assert.True(Inv.HasItem("CardboardBox"));
	}

	[Fact]
	public void TheBodyVanisherRemovesTheNearestCorpseInReach()
	{
		Begin();
		Agent near = Spawn("Worker", "Near"), far = Spawn("Worker", "Far");
		// Both workers are killed while still at their spawn points, where no corpse is within
		// reach, so the first use spends nothing.
		near.statusEffects.ChangeHealth(-1000);
		far.statusEffects.ChangeHealth(-1000);
		Give("BodyVanisher", 2);
		Do("use BodyVanisher");
		Assert.Equal(2, Count("BodyVanisher")); // no corpse within reach
		// Both corpses are then moved close, the near one at 0.3 and the far one at 0.5; only the
		// nearer goes, and one vanisher is spent for it.
		near.tr.position = P.tr.position + new Vector3(0.3f, 0f, 0f);
		far.tr.position = P.tr.position + new Vector3(0f, 0.5f, 0f);
		Do("use BodyVanisher");
		Assert.True(near.bodyVanished && near.disappeared);
		Assert.False(far.bodyVanished);
		Assert.Equal(1, Count("BodyVanisher"));
	}

	[Fact]
	public void TheBoomboxAndTheTimeBombAreSetDownAndRun()
	{
		Begin();
		Give("Boombox", 1);
		Do("use Boombox");
		Assert.False(Inv.HasItem("Boombox"));
		// Single fails if the scene holds no boombox item or more than one, so this also checks
		// that exactly one was set down.
		Item boombox = Object.FindObjectsOfType<Item>().Single(i => i.invItem.invItemName == "Boombox");
		Assert.True(boombox.cantPickUp);
		Do("wait 800");
		Assert.False(boombox.cantPickUp); // the music stops after 15 seconds
		Give("TimeBomb", 1);
		Do("use TimeBomb");
		Item bomb = Object.FindObjectsOfType<Item>().Single(i => i.invItem.invItemName == "TimeBomb");
		Assert.True(bomb.cantPickUp);
		// Once set down the bomb carries a danger and is listed among the items that change the
		// environment.
		Assert.NotNull(bomb.danger);
		Assert.Contains(bomb, gc.itemModifyEnvironmentList);
		Do("wait 450");
		// Unity's overloaded equality makes a destroyed object compare equal to null, which is how
		// these lines tell whether the bomb still exists.
		Assert.True(bomb != null);
		Do("wait 100");
		Assert.True(bomb == null); // blown up after ten seconds
		// The bomb was set down beside the player, so the blast hurts the player too.
		Assert.True(P.health < P.healthMax);
	}

	[Fact]
	public void ThePhoneCallsTwoFriendsAndTheHologramAppears()
	{
		Begin();
		Agent foe = Spawn("Cop", "Foe");
		// The foe is given the player as its opponent so that the called friends take up hatred
		// against it.
		foe.opponent = P;
		Give("FriendPhone", 1);
		Do("use FriendPhone");
		// Called friends are recognised as agents sharing the player's agentName, other than the
		// player.
		Agent[] friends = gc.agentList.Where(a => a.agentName == P.agentName && a != P).ToArray();
		Assert.Equal(2, friends.Length);
		Assert.All(friends, f => Assert.Equal("Aligned", f.relationships.GetRel(P)));
		Assert.All(friends, f => Assert.Equal("Hateful", f.relationships.GetRel(foe)));
		Assert.False(Inv.HasItem("FriendPhone"));
		Give("HologramItem", 1);
		Do("use HologramItem");
		// Exactly one hologram exists after the use, and the item is spent.
		Assert.Single(gc.agentList, a => a.hologram);
		Assert.False(Inv.HasItem("HologramItem"));
	}

	[Fact]
	public void TheHearingBlockerPlugsEveryoneElsesEars()
	{
		Begin();
		Agent cop = Spawn("Cop", "Cop");
		Give("HearingBlocker", 1);
		Do("use HearingBlocker");
		// Everyone except the user gets the effect, and the blocker is used up.
		Assert.True(cop.statusEffects.hasStatusEffect("HearingBlocked"));
		Assert.False(P.statusEffects.hasStatusEffect("HearingBlocked"));
		Assert.False(Inv.HasItem("HearingBlocker"));
	}

	[Fact]
	public void TeleportersJumpFarAway()
	{
		Begin();
		foreach (string tool in new[] { "QuickEscapeTeleporter", "Teleporter" })
		{
			Give(tool, 1);
			Vector3 from = P.tr.position;
			Do("use " + tool);
			// Converting to Vector2 drops z, so the distance is measured in the plane only and
			// must be at least 20.
			Assert.True(Vector2.Distance(from, P.tr.position) >= 20f, tool);
			Assert.False(Inv.HasItem(tool));
		}
	}

	[Fact]
	public void TheWallBypasserGoesThroughAWallButNotIntoOne()
	{
		Begin();
		Give("WallBypasser", 2);
		P.tr.position = gc.tileInfo.TilePosition(3, 10);  // the house's west wall is at x 4
		Do("wait 2");
		Do("use WallBypasser");
		// The player lands at tile x 5, just past the wall, compared to two decimal places, and
		// one bypasser is spent.
		Assert.Equal(gc.tileInfo.TilePosition(5, 10).x, P.tr.position.x, 2);
		Assert.Equal(1, Count("WallBypasser"));
		P.tr.position = gc.tileInfo.TilePosition(10, 10); // the east wall (x 12) is where it would land
		Do("use WallBypasser");
		// Landing inside the wall is refused: the player stays put and nothing is spent.
		Assert.Equal(gc.tileInfo.TilePosition(10, 10).x, P.tr.position.x, 2);
		Assert.Equal(1, Count("WallBypasser"));
	}

	[Fact]
	public void TheWarpZonerTakesThePlayerToTheNextLevel()
	{
		Begin();
		// The level is read before use so the jump can be checked as exactly one level on.
		int level = gc.sessionDataBig.curLevel;
		Give("WarpZoner", 1);
		Do("use WarpZoner");
		// Until the level changes the player is fake-dead, hidden and barred from pressing
		// buttons.
		Assert.True(P.fakeDead && P.disappeared && gc.playerControl.cantPressButtons);
		Do("wait 100");
		Assert.Equal(level + 1, gc.sessionDataBig.curLevel);
	}

	[Fact]
	public void TheHelmetRemoteBlowsUpWhatIsTiedToIt()
	{
		Begin();
		Agent slave = Spawn("Slave", "Slave");
		// The helmet and the remote share tie code 7, and that shared code is what links them.
		slave.inventory.AddItem("SlaveHelmet", 100).tiedToItemCode = 7;
		Give("SlaveHelmetRemote", 2).tiedToItemCode = 7;
		Do("use SlaveHelmetRemote");
		// The wearer of the tied helmet dies and the helmet leaves their inventory.
		Assert.True(slave.dead);
		Assert.False(slave.inventory.HasItem("SlaveHelmet"));
		// A tied item placed in the world goes off instead of any helmet.
		Agent other = Spawn("Slave", "Other");
		other.inventory.AddItem("SlaveHelmet", 100).tiedToItemCode = 7;
		Do("spawn Rock");
		Item rock = (Item)Program.Find("Rock");
		// A world item tied to the same code takes priority: the rock is destroyed while the
		// second slave keeps the helmet, and this use spends the last remote.
		rock.invItem.tiedToItemCode = 7;
		Do("use SlaveHelmetRemote");
		Assert.True(rock == null);
		Assert.True(other.inventory.HasItem("SlaveHelmet"));
		Assert.False(Inv.HasItem("SlaveHelmetRemote"));
	}

	[Fact]
	public void ReadingAndPassiveItemsAreKept()
	{
		Begin();
		foreach (string thing in new[] { "Newspaper", "Note" })
		{
			Give(thing, 1);
			Do("use " + thing);
			Assert.True(gc.mainGUI.openedBigImage, thing);
			// The big image is hidden before the next item so that each openedBigImage check
			// starts fresh.
			gc.mainGUI.HideBigImage();
			Assert.True(Inv.HasItem(thing));
		}
		foreach (string thing in new[] { "CigaretteLighter", "ItemTeleporter", "MagicLamp", "Map", "MindReaderDevice", "MiniFridge", "SafeCombination", "VisionDetector" })
		{
			Give(thing, 1);
			Do("use " + thing);
			// These passive items do nothing on use and are never spent, and none of them starts
			// aiming.
			Assert.Equal(1, Count(thing));
		}
		Assert.False(gc.mainGUI.showingTarget);
	}

	[Fact]
	public void TheDepossessorEndsAPossession()
	{
		Begin();
		Give("Depossessor", 1);
		// Possession is set by hand; the depossessor ends it and is kept.
		P.possessing = true;
		Do("use Depossessor");
		Assert.False(P.possessing);
		Assert.True(Inv.HasItem("Depossessor"));
	}

	[Fact]
	public void TheHypnotizersBefriendAndAlignButNotTwice()
	{
		Begin();
		Agent cop = Spawn("Cop", "Cop"), hidden = Spawn("Cop", "Hidden");
		Give("Hypnotizer", 2);
		Do("target Hypnotizer Cop");
		// A successful hypnosis makes the relation friendly in both directions and spends one of
		// the two hypnotizers.
		Assert.Equal("Friendly", cop.relationships.GetRel(P));
		Assert.Equal("Friendly", P.relationships.GetRel(cop));
		Assert.Equal(1, Count("Hypnotizer"));
		// A second try on someone already friendly is refused, so aiming stays on and nothing is
		// spent; the use that follows stops the aiming.
		Do("target Hypnotizer Cop"); // already a friend: refused, still aiming
		Assert.True(gc.mainGUI.showingTarget);
		Do("use Hypnotizer");
		// An invisible target is refused in the same way, so the count is still 1 afterwards and
		// the hidden cop is not befriended.
		hidden.invisible = true;
		Do("target Hypnotizer Hidden");
		Assert.True(gc.mainGUI.showingTarget);
		Do("use Hypnotizer");
		Assert.Equal(1, Count("Hypnotizer"));
		Assert.NotEqual("Friendly", hidden.relationships.GetRel(P));
		// The stronger one also works on friends, and aligns them.
		Give("Hypnotizer2", 1);
		// The stronger hypnotizer accepts a friend, makes the relation aligned both ways, and is
		// used up since only one was given.
		Do("target Hypnotizer2 Cop");
		Assert.Equal("Aligned", cop.relationships.GetRel(P));
		Assert.Equal("Aligned", P.relationships.GetRel(cop));
		Assert.False(Inv.HasItem("Hypnotizer2"));
	}

	[Fact]
	public void TheHateratorMakesAnAgentHatedUnlessItResists()
	{
		Begin();
		Agent worker = Spawn("Worker", "Worker"), tough = Spawn("Worker", "Tough");
		// An agent that prevents mind control is refused, and the use that follows stops the
		// aiming before the next target.
		tough.preventsMindControl = true;
		Give("Haterator", 2);
		Do("target Haterator Tough");
		Assert.False(tough.haterated);
		Do("use Haterator");
		Do("target Haterator Worker");
		Assert.True(worker.haterated);
		// Only the successful hateration spent one of the two.
		Assert.Equal(1, Count("Haterator"));
	}

	[Fact]
	public void TheLaptopAndHackingToolHackFromAfar()
	{
		Begin();
		Do("spawn Computer");
		Computer computer = (Computer)Program.Find("Computer");
		Give("Laptop", 1);
		// The laptop opens the computer from a distance, sets interactingFar and makes noise.
		Do("target Laptop Computer");
		Assert.Same(P, computer.interactingAgent);
		Assert.True(P.interactionHelper.interactingFar);
		Assert.True(gc.noiseList.Count > 0); // the laptop is heard
		Do("wait 200");
		// After a wait, pressing Done ends the interaction and clears interactingAgent.
		Do("press Done");
		Assert.Null(computer.interactingAgent);
		Give("HackingTool", 1);
		Do("target HackingTool Computer");
		Assert.Same(P, computer.interactingAgent);
		// With the hacking tool the interaction records the tool itself as the item used.
		Assert.Same(Inv.FindItem("HackingTool"), P.interactingUsingItem);
	}

	[Fact]
	public void TheRemoteControlWorksAComputersSwitches()
	{
		Begin();
		Door door = (Door)Program.Find("Door"); // the house's door
		// The door starts locked so that the remote's switch can be seen unlocking it.
		door.Lock();
		Do("spawn Computer");
		Computer computer = (Computer)Program.Find("Computer");
		// Giving the computer the door's starting chunk puts the door among what the computer
		// switches.
		computer.startingChunk = door.startingChunk;
		Give("RemoteControl", 1);
		// The computer's quoted name appears in the output when it is worked, and it is gone again
		// after the wait.
		Assert.Contains("\"" + computer.objectRealRealName + "\"", Do("target RemoteControl Computer"));
		Assert.False(door.locked);
		Assert.DoesNotContain("\"" + computer.objectRealRealName + "\"", Do("wait 120"));   // the switched object's name goes
		// A second use toggles the door back to locked, and the remote is never spent.
		Do("target RemoteControl Computer");
		Assert.True(door.locked);
		Assert.True(Inv.HasItem("RemoteControl"));
	}

	[Fact]
	public void TheAmmoStealerDrainsAGunAndFillsYours()
	{
		Begin();
		Agent cop = Spawn("Cop", "Cop");
		Do("wait 5");
		// 75 rounds against a maximum of 150 makes the gun half full.
		InvItem theirs = cop.inventory.AddItem("MachineGun", 75); // half of 150
		cop.inventory.EquipWeapon(theirs);
		InvItem mine = Give("Pistol", 10);
		Give("AmmoStealer", 1);
		Do("target AmmoStealer Cop");
		Assert.False(cop.inventory.HasItem("MachineGun"));
		// Worked through: 0.5 / 4 = 0.125 of 60 is 7.5, and the count ends at 17, so the half
		// round is dropped; the cop's gun is taken entirely.
		Assert.Equal(17, mine.invItemCount); // 10 + 60 x (0.5 / 4)
		Assert.False(Inv.HasItem("AmmoStealer"));
	}

	[Fact]
	public void ModsFitAGunOnce()
	{
		Begin();
		InvItem pistol = Give("Pistol", 24);
		Give("Silencer", 2);
		Give("AccuracyMod", 1);
		Do("combine Silencer Pistol");
		Do("combine AccuracyMod Pistol");
		// Mods are stored in the order they were fitted, and each fitting spends one mod.
		Assert.Equal(new[] { "Silencer", "AccuracyMod" }, pistol.contents);
		Assert.Equal(1, Count("Silencer"));
		Assert.False(Inv.HasItem("AccuracyMod"));
		// Fitting a second silencer is refused, and the tranquilizer gun counts as already silent,
		// so the silencer count stays at 1 and neither gun gains contents.
		Do("combine Silencer Pistol"); // it has one already
		InvItem tranq = Give("TranquilizerGun", 10);
		Do("combine Silencer TranquilizerGun"); // already silent
		Assert.Equal(1, Count("Silencer"));
		Assert.Empty(tranq.contents);
		Assert.Equal(2, pistol.contents.Count);
	}

	[Fact]
	public void TheIdentifyWandIdentifiesASyringeOnce()
	{
		Begin();
		InvItem syringe = Give("Syringe", 1);
		Give("IdentifyWand", 2);
		Do("combine IdentifyWand Syringe");
		// Combining identifies the syringe's drug; a second combine on the same syringe is refused
		// and spends no wand.
		Assert.Contains(syringe.contents[0], gc.syringesIdentified);
		Assert.Equal(1, Count("IdentifyWand"));
		Do("combine IdentifyWand Syringe");
		Assert.Equal(1, Count("IdentifyWand"));
	}

	[Fact]
	public void TheDrinkMixerMakesCocktailsOfSyringesAndDrugs()
	{
		Begin();
		string drug = Give("Syringe", 1).contents[0];
		Give("DrinkMixer", 1);
		Do("combine DrinkMixer Syringe");
		InvItem cocktail = Inv.FindItem("Cocktail");
		Assert.Equal(new[] { drug }, cocktail.contents);
		// A cocktail made from a syringe is not identified, since the syringe's drug was unknown.
		Assert.False(cocktail.identifiedContents);
		Assert.False(Inv.HasItem("Syringe"));
		// Mixing a cocktail again is refused, so a single cocktail remains.
		Do("combine DrinkMixer Cocktail"); // a cocktail is not mixed again
		Assert.Equal(1, Inv.InvItemList.Count(i => i.invItemName == "Cocktail"));
		Do("use Cocktail");
		Assert.True(P.statusEffects.hasStatusEffect(drug));
		Assert.False(Inv.HasItem("Cocktail"));
		Give("Steroids", 1);
		Do("combine DrinkMixer Steroids");
		cocktail = Inv.FindItem("Cocktail");
		// A known drug gives an identified cocktail holding Strength, and the mixer is never
		// spent.
		Assert.Equal(new[] { "Strength" }, cocktail.contents);
		Assert.True(cocktail.identifiedContents);
		Assert.True(Inv.HasItem("DrinkMixer"));
	}

	[Fact]
	public void TheFoodProcessorTurnsThingsIntoFood()
	{
		Begin();
		// Food is counted by stack size over every item in the Food category, so two bananas count
		// as 2.
		System.Func<int> food = () => Inv.InvItemList.Where(i => i.Categories.Contains("Food")).Sum(i => i.invItemCount);
		Give("FoodProcessor", 1);
		Do("combine FoodProcessor Knife"); // a weapon goes whole
		Assert.False(Inv.HasItem("Knife"));
		Do("combine FoodProcessor Lockpick");
		Assert.Equal(1, Count("Lockpick"));
		// The starting 2 bananas plus one food each from the knife and one lockpick make 4.
		Assert.Equal(2 + 2, food()); // two bananas and two new foods
		Give("Key", 1);
		Do("combine FoodProcessor Banana");
		Do("combine FoodProcessor Key");
		// Neither the banana nor the key raises the food total, and the key is kept.
		Assert.Equal(4, food());
		Assert.True(Inv.HasItem("Key"));
	}

	[Fact]
	public void TheAmmoProcessorTurnsValueIntoAmmo()
	{
		Begin();
		InvItem pistol = Give("Pistol", 24), shotgun = Give("Shotgun", 29);
		Give("AmmoProcessor", 1);
		Do("combine AmmoProcessor Knife"); // worth 40 of 150
		Assert.False(Inv.HasItem("Knife"));
		// Worked through: 40 of 150 is 4/15, and 4/15 of the pistol's 60 maximum is 16.
		Assert.Equal(24 + 16, pistol.invItemCount);
		Assert.Equal(30, shotgun.invItemCount); // capped at its maximum
		Do("combine AmmoProcessor Banana"); // worth 5: every gun gains at least 1
		// The banana's 5 of 150 is 1/30 of 60, which is 2, so the pistol goes from 40 to 42.
		Assert.Equal(42, pistol.invItemCount);
		Do("combine AmmoProcessor Shotgun"); // a gun is not turned into ammo
		Assert.Same(shotgun, Inv.FindItem("Shotgun"));
		Assert.Equal(42, pistol.invItemCount);
		Assert.True(Inv.HasItem("AmmoProcessor"));
	}

	[Fact]
	public void TheSellOMaticPaysHalfTheSellingPrice()
	{
		Begin();
		Give("PortableSellOMatic", 1);
		Do("combine PortableSellOMatic Knife"); // 40 at full durability
		// Half of the knife's 40 is 20, added to the starting 50.
		Assert.Equal(50 + 20, Inv.money.invItemCount);
		Give("Sword", 50);
		Do("combine PortableSellOMatic Sword"); // 100 at half durability
		// The sword sells for 50 at half durability; half of that is 25, giving 95.
		Assert.Equal(70 + 25, Inv.money.invItemCount);
		Give("Key", 1);
		Do("combine PortableSellOMatic Key"); // worth nothing
		Assert.True(Inv.HasItem("Key"));
		Assert.Equal(95, Inv.money.invItemCount);
	}

	[Fact]
	public void DurabilityDoublersSetArmorAndMeleeTo200()
	{
		Begin();
		InvItem shoes = Give("BalletShoes", 40);
		Give("ArmorDurabilityDoubler", 1);
		Give("MeleeDurabilityDoubler", 1);
		Do("combine ArmorDurabilityDoubler Knife");
		Do("combine MeleeDurabilityDoubler BalletShoes");
		// Each doubler works only on its own kind, so the crossed pairs leave the knife at 100 and
		// the shoes at 40.
		Assert.Equal(100, Count("Knife"));
		Assert.Equal(40, shoes.invItemCount);
		Do("combine ArmorDurabilityDoubler BalletShoes");
		Do("combine MeleeDurabilityDoubler Knife");
		Assert.Equal(200, Count("Knife"));
		// The doubler sets the count to 200 instead of multiplying it: the shoes go from 40
		// straight to 200, and each doubler is spent.
		Assert.Equal(200, shoes.invItemCount);
		Assert.False(Inv.HasItem("ArmorDurabilityDoubler") || Inv.HasItem("MeleeDurabilityDoubler"));
	}

	// A locked cell door and a safe in the house, and a worker of the house placed inside.
	Agent HouseWorker(out Door door)
	{
		// Spawns land beside the player, so the player is moved first to choose where the safe and
		// the worker appear; the door is made a locked prison object before the worker is spawned.
		door = (Door)Program.Find("Door");
		door.prisonObject = 1;
		door.Lock();
		P.tr.position = gc.tileInfo.TilePosition(5, 10);
		Do("spawn Safe");
		P.tr.position = gc.tileInfo.TilePosition(1, 11);
		return Spawn("Worker", "Worker");
	}

	[Fact]
	public void AHouseWorkerCarriesTheKeyAndCombinationOfItsHouse()
	{
		Begin();
		Door door;
		Agent worker = HouseWorker(out door);
		InvItem key = worker.inventory.FindItem("Key");
		// The key's chunks include the door's chunk, which is what lets it open that door.
		Assert.Contains(door.startingChunk, key.chunks);
		Assert.Same(worker, door.distributedKey);
		Assert.Same(worker, ((Safe)Program.Find("Safe")).distributedKey);
		Assert.True(worker.inventory.HasItem("SafeCombination"));
		Assert.True(worker.wontFlee);
		// Key, combination and the weapon roll make three: no money on top.
		Assert.False(worker.inventory.HasItem("Money"));
	}

	[Fact]
	public void AKeyOpensItsDoorAndIsUsedUp()
	{
		Begin();
		Door door;
		Agent worker = HouseWorker(out door);
		// The worker's key is moved into the player's inventory.
		Inv.AddItem(worker.inventory.FindItem("Key"));
		P.tr.position = door.tr.position + new Vector3(0f, -1f, 0f);
		string shown = Do("interact Door");
		// The player also carries the starting lockpicks, yet only the key option is offered while
		// a matching key is held.
		Assert.Contains("[" + gc.worldSpaceGUI.InterfaceName("UseKey") + "]", shown);
		Assert.DoesNotContain(gc.worldSpaceGUI.InterfaceName("UseLockpick"), shown);
		shown = Do("press " + gc.worldSpaceGUI.InterfaceName("UseKey"));
		Assert.DoesNotContain("! ", shown);
		// One press unlocks and opens the door and spends the key.
		Assert.False(door.locked);
		Assert.True(door.open);
		Assert.False(Inv.HasItem("Key"));
	}

	[Fact]
	public void GivenItemsStackAndGunsKeepToTheirMaximum()
	{
		Begin();
		Do("give WindowCutter"); // no count: the item's own starting count
		Assert.Equal(3, Count("WindowCutter"));
		Do("give Lockpick 3");
		// Lockpicks start at 2, so giving 3 makes 5.
		Assert.Equal(5, Count("Lockpick"));
		InvItem pistol = Give("Pistol", 24);
		Do("give Pistol 50");
		// 24 plus 50 would be 74, but the pistol stops at its maximum of 60.
		Assert.Equal(60, pistol.invItemCount);
		pistol.invItemCount = 90; // over-full stays as it is
		Do("give Pistol 5");
		Assert.Equal(90, pistol.invItemCount);
		Give("Laptop", 1);
		Give("Laptop", 1);
		// Laptops do not stack, so two givings make two entries.
		Assert.Equal(2, Inv.InvItemList.Count(i => i.invItemName == "Laptop"));
		gc.challenges.Add("NoGuns");
		Do("give Shotgun 12"); // what the challenge forbids comes as something else
		Assert.False(Inv.HasItem("Shotgun"));
		// Under NoGuns the shotgun arrives as a sword with the same count of 12.
		Assert.Equal(12, Count("Sword"));
		Do("give Money 25");
		// Money adds to the one existing entry: 50 plus 25.
		Assert.Equal(75, Inv.money.invItemCount);
		Assert.Single(Inv.InvItemList, i => i.invItemName == "Money");
	}

	[Fact]
	public void AFullInventoryDropsWhatDoesNotFitAndRefusesPickups()
	{
		Begin();
		foreach (string f in new[] { "Laptop", "Map", "Flask", "Boombox", "Newspaper", "Translator", "MiniFridge", "Note", "HackingTool", "RemoteControl", "ItemTeleporter", "MagicLamp", "MindReaderDevice", "VisionDetector", "CardboardBox", "Depossessor" })
			Give(f, 1);
		Assert.False(Inv.hasEmptySlot());
		Do("use Banana"); // the peel has no room: it falls (and the player slips on it)
		Assert.False(Inv.HasItem("BananaPeel"));
		Item peel = Object.FindObjectsOfType<Item>().Single(i => i.invItem.invItemName == "BananaPeel");
		Do("wait 100");
		// Interacting with the peel shows the full-inventory text and leaves the peel in the
		// world.
		string shown = Do("interact " + peel.name);
		Assert.Contains(gc.nameDB.GetName("NA_InventoryFull", "Dialogue"), shown);
		Assert.True(peel != null);
		Do("give Lockpick 1"); // a stack still takes more
		Assert.Equal(3, Count("Lockpick"));
		// Eating the last banana removes its stack, which frees the slot the peel then takes.
		Do("use Banana"); // the last banana leaves a slot for its peel
		Assert.True(Inv.HasItem("BananaPeel"));
	}

	[Fact]
	public void CopyingAnAgentsItemsIntoAFullInventoryDropsWhatDoesNotFit()
	{
		Begin();
		Agent worker = Spawn("Worker", "Worker");
		// The worker's inventory is cleared so it holds exactly a beer and a banana, and the
		// player is then filled with laptops until no slot is empty.
		worker.inventory.ClearInventory();
		worker.inventory.AddItem("Beer", 1);
		worker.inventory.AddItem("Banana", 1);
		while (Inv.hasEmptySlot())
			Give("Laptop", 1);
		Inv.CopyAllFromOtherAgent(worker);
		Assert.False(worker.inventory.HasItem("Beer")); // no room: dropped by the worker
		Assert.Contains(Object.FindObjectsOfType<Item>(), i => i.invItem.invItemName == "Beer");
		// The banana joins the player's existing stack of 2.
		Assert.Equal(3, Count("Banana")); // a stack still takes more
	}

	[Fact]
	public void ADroppedItemLiesOnTheFloorUntilPickedUp()
	{
		Begin();
		InvItem knife = Inv.FindItem("Knife");
		Do("use Knife");
		Assert.Same(knife, Inv.equippedWeapon);
		// The count is changed before dropping to show that the dropped item keeps its count.
		knife.invItemCount = 70;
		Item dropped = Inv.DropItem(knife);
		// Dropping the equipped weapon returns the hand to the fist.
		Assert.Same(Inv.fist, Inv.equippedWeapon);
		Assert.False(Inv.HasItem("Knife"));
		Assert.Equal(70, dropped.invItem.invItemCount);
		// Interacting with the dropped item picks it up, destroys it in the world and equips the
		// knife again.
		Do("interact " + dropped.name);
		Assert.True(dropped == null);
		Assert.Equal(70, Count("Knife"));
		Assert.True(Inv.FindItem("Knife").equipped); // taken in hand again, and shown so
		Assert.Same(Inv.FindItem("Knife"), Inv.equippedWeapon);
	}

	[Fact]
	public void OverASlotTheDropKeyDropsItsItemAndTheThrowKeyThrowsIt()
	{
		Begin();
		Do("hover Banana");
		Do("key DropItem");
		Assert.False(Inv.HasItem("Banana"));
		Item banana = Object.FindObjectsOfType<Item>().Single(i => i.invItem.invItemName == "Banana");
		// The drop key drops the whole stack of 2, not a single banana.
		Assert.Equal(2, banana.invItem.invItemCount);
		Agent cop = Spawn("Cop", "Cop");
		Give("Rock", 5);
		Do("hover Lockpick");
		Do("key ThrowItem");
		// The throw key only marks the lockpick as the item to throw; the following attack throws
		// it instead of the weapon in hand.
		Assert.Same(Inv.FindItem("Lockpick"), gc.mainGUI.invInterface.thrownItem);
		Do("attack Cop"); // the lockpick flies, not the rock in hand
		Assert.Equal(1, Count("Lockpick"));
		Assert.Equal(5, Count("Rock"));
		// One of the two lockpicks flies, thrown by the player, and the mark is then cleared so it
		// is thrown only once.
		Assert.Single(Object.FindObjectsOfType<Item>(), i => i.invItem.invItemName == "Lockpick" && i.thrower == P);
		Assert.Null(gc.mainGUI.invInterface.thrownItem); // thrown once
	}

	[Fact]
	public void TheCycleKeysStepThroughTheWeaponsAndBack()
	{
		Begin();
		Give("Pistol", 24);
		Give("Rock", 5);
		// With the knife, pistol and rock held, cycling down twice and up once must land back on
		// the weapon reached first.
		InvItem held = Inv.equippedWeapon;
		Do("key CycleWeaponDown");
		InvItem next = Inv.equippedWeapon;
		Assert.NotSame(held, next);
		Do("key CycleWeaponDown");
		Assert.NotSame(next, Inv.equippedWeapon);
		Do("key CycleWeaponUp");
		Assert.Same(next, Inv.equippedWeapon);
		Assert.True(next.equipped);
		Do("wait 50");
		Assert.Equal(1f, Time.timeScale); // the slowed time of the weapon wheel ends
	}

	[Fact]
	public void ResurrectionShampooBringsTheDeadPlayerBackOnce()
	{
		Begin();
		Give("ResurrectionShampoo", 1);
		// The shampoo is used while still alive so that its effect is in place at death.
		Do("use ResurrectionShampoo");
		HealthTo(0);
		Assert.True(P.dead);
		// A dead player cannot use items, so the bananas stay at 2.
		Do("use Banana"); // the dead use nothing
		Assert.Equal(2, Count("Banana"));
		Do("wait 150");
		Assert.False(P.dead);
		// After the wait the player is back at half of healthMax.
		Assert.Equal(P.healthMax / 2, P.health);
		Agent worker = Spawn("Worker", "Worker");
		Do("attack Worker"); // and can fight again
		Assert.True(worker.health < worker.healthMax);
		HealthTo(0);
		Do("wait 150");
		// The same wait after a second death brings nothing back, since the shampoo works once.
		Assert.True(P.dead);
	}

	[Fact]
	public void ABulletproofVestLessensABulletsDamage()
	{
		Begin();
		Agent cop = Spawn("Cop", "Cop");
		Give("Pistol", 24);
		Do("attack Cop");
		// The first shot, taken without a vest, sets the baseline loss.
		float plainLoss = cop.healthMax - cop.health;
		cop.inventory.AddItem("BulletproofVest", 100);
		// Adding the vest to the cop's inventory equips it without a separate command.
		Assert.True(cop.inventory.FindItem("BulletproofVest").equipped);
		float before = cop.health;
		Do("wait 30");
		Do("attack Cop");
		Assert.True(plainLoss > 0f && before - cop.health > 0f);
		Assert.True(before - cop.health < plainLoss);
		// The vest both reduces the loss and wears down from 100.
		Assert.True(cop.inventory.FindItem("BulletproofVest").invItemCount < 100);
	}

	[Fact]
	public void ClickingWeaponsAndArmorPutsThemOnAndOff()
	{
		Begin();
		InvItem knife = Inv.FindItem("Knife");
		Do("use Knife");
		Assert.True(knife.equipped);
		// Using an equipped weapon again unequips it and returns to the fist.
		Do("use Knife");
		Assert.Same(Inv.fist, Inv.equippedWeapon);
		Assert.False(knife.equipped);
		int speed = P.speedStatMod;
		InvItem shoes = Give("BalletShoes", 100), vest = Give("BulletproofVest", 100);
		Assert.Same(shoes, Inv.equippedArmor); // the first armor picked up is worn
		// The shoes give +1 to speed, and the bonus goes when the vest replaces them.
		Assert.Equal(speed + 1, P.speedStatMod);
		Do("use BulletproofVest");
		Assert.Same(vest, Inv.equippedArmor);
		Assert.False(shoes.equipped);
		Assert.Equal(speed, P.speedStatMod);
		Do("use BulletproofVest");
		// Using the worn vest again takes it off and leaves no body armor.
		Assert.Null(Inv.equippedArmor);
		InvItem hat = Give("HardHat", 100);
		Assert.Same(hat, Inv.equippedArmorHead);
		Do("use HardHat");
		Assert.Null(Inv.equippedArmorHead);
		P.statusEffects.AddTrait("CantUseGuns");
		InvItem pistol = Give("Pistol", 24);
		Do("use Pistol");
		// With CantUseGuns, using a pistol does not equip it.
		Assert.False(pistol.equipped);
	}

	[Fact]
	public void WornOutArmorAndWeaponsBreakAndTheNextBestIsTaken()
	{
		Begin();
		InvItem vest = Give("BulletproofVest", 100), shoes = Give("BalletShoes", 100);
		// 150 damage takes the vest to 0; it is kept but taken off, and the shoes are put on in
		// its place.
		Inv.DepleteArmor("Normal", 150);
		Assert.Equal(0, vest.invItemCount); // fixable: kept, taken off
		Assert.False(vest.equipped);
		Assert.Same(shoes, Inv.equippedArmor);
		Inv.DepleteArmor("Normal", 100);
		// The shoes wear out to nothing and are removed from the inventory, not kept.
		Assert.False(Inv.HasItem("BalletShoes"));
		Assert.True(Give("BaseballBat", 100).equipped); // over bare fists
		Inv.DepleteMelee(100);
		Assert.False(Inv.HasItem("BaseballBat"));
		// When the bat breaks, the knife is taken over the fist.
		Assert.Equal("Knife", Inv.equippedWeapon.invItemName);
	}

	[Fact]
	public void AWornOutWrenchIsKeptAtNoneToBeFixed()
	{
		Begin();
		// A count of 1 means a single hit wears the wrench out.
		InvItem wrench = Give("Wrench", 1);
		Assert.True(wrench.equipped);
		Do("spawn Worker");
		Do("attack Worker");
		Assert.Same(wrench, Inv.FindItem("Wrench")); // fixable: kept at 0, put away
		Assert.Equal(0, wrench.invItemCount);
		Assert.False(wrench.equipped);
		Assert.Equal("Knife", Inv.equippedWeapon.invItemName);
	}

	[Fact]
	public void SpendingAllTheMoneyLeavesNone()
	{
		Begin();
		Inv.SubtractFromItemCount(Inv.money, 50);
		// At 0 money is no longer listed as held, yet the money stack remains, and later money
		// goes into it.
		Assert.False(Inv.HasItem("Money"));
		Assert.Equal(0, Inv.money.invItemCount);
		Do("give Money 10");
		Assert.Equal(10, Inv.money.invItemCount);
	}

	[Fact]
	public void AShopSellsAtItsPriceToThoseWhoCanPay()
	{
		Begin();
		gc.loadComplete = false; // placed as the level is filled, sellers get their stock
		Agent shop = Spawn("Shopkeeper", "Shop");
		gc.loadComplete = true;
		InvDatabase stock = shop.specialInvDatabase;
		// The stock is cleared so it holds exactly the two priced items.
		stock.ClearInventory();
		stock.AddItem("FirstAidKit", 1);
		stock.AddItem("BulletproofVest", 100);
		P.statusEffects.AddTrait("GoodTrader");
		Do("interact Shop");
		string shown = Do("press Buy");
		Assert.Contains("$30]", shown); // 40 x 0.75
		Assert.Contains("$75]", shown); // 100 x 0.75
		Do("press " + WorldSpaceGUI.ItemName(stock.FindItem("FirstAidKit")));
		// The kit costs 30, leaving 20 of the starting 50.
		Assert.Equal(20, Inv.money.invItemCount);
		Assert.True(Inv.HasItem("FirstAidKit"));
		Assert.False(stock.HasItem("FirstAidKit"));
		Do("press " + WorldSpaceGUI.ItemName(stock.FindItem("BulletproofVest")));
		// The vest costs 75, more than the 20 left, so the purchase is refused and the money is
		// unchanged.
		Assert.Equal(20, Inv.money.invItemCount);
		Assert.False(Inv.HasItem("BulletproofVest"));
	}

	[Fact]
	public void ChestsHoldItemsOrMoneyAndTakingFromAnOwnedOneIsStealing()
	{
		Begin();
		// Seeding Unity's random number generator makes the chests' contents the same on every
		// run.
		Random.InitState(3);
		P.tr.position = gc.tileInfo.TilePosition(5, 10); // beside the player: inside the house
		Do("spawn ChestBasic Owned");
		P.tr.position = gc.tileInfo.TilePosition(8, 5);
		Do("spawn ChestBasic Street");
		foreach (string name in new[] { "Owned", "Street" })
		{
			ObjectReal chest = (ObjectReal)Program.Find(name);
			InvItem[] held = chest.objectInvDatabase.InvItemList.Where(i => !string.IsNullOrEmpty(i.invItemName)).ToArray();
			Assert.NotEmpty(held);
			// A chest holds either money on its own or items without money.
			Assert.True(held.Length == 1 || !held.Any(i => i.invItemName == "Money"));
			// Items are stealable exactly when the chest has an owner above 0.
			Assert.All(held, i => Assert.Equal(chest.owner > 0, i.stealable));
			InvItem first = held[0];
			int had = Count(first.invItemName);
			Do("interact " + name);
			Do("press " + WorldSpaceGUI.ItemName(first));
			Assert.Equal(had + first.invItemCount, Count(first.invItemName));
			Assert.DoesNotContain(first, chest.objectInvDatabase.InvItemList);
			Do("press " + gc.worldSpaceGUI.InterfaceName("Done"));
		}
		// Only the owned chest's item counts as stolen, so the total is 1.
		Assert.Equal(1, gc.stats.stoleItems[1]);
	}

	[Fact]
	public void TakeEverythingEmptiesAnOwnedChestAsStealing()
	{
		Begin();
		Random.InitState(3);
		P.tr.position = gc.tileInfo.TilePosition(5, 10); // inside the house
		Do("spawn ChestBasic Owned");
		ObjectReal chest = (ObjectReal)Program.Find("Owned");
		InvItem[] held = chest.objectInvDatabase.InvItemList.Where(i => !string.IsNullOrEmpty(i.invItemName)).ToArray();
		Assert.True(held.Length > 1);
		Do("interact Owned");
		string shown = Do("press " + gc.worldSpaceGUI.InterfaceName("TakeAll"));
		Assert.All(held, i => Assert.True(Inv.HasItem(i.invItemName), i.invItemName));
		Assert.DoesNotContain(chest.objectInvDatabase.InvItemList, i => !string.IsNullOrEmpty(i.invItemName));
		// Once everything is taken, the TakeAll button is no longer shown.
		Assert.DoesNotContain("[" + gc.worldSpaceGUI.InterfaceName("TakeAll") + "]", shown);
		Assert.Equal(held.Count(i => i.canHaveStartingOwner), gc.stats.stoleItems[1]); // a rock has no owner
	}
}
