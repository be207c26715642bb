/*
 * Drives the game's machines, traps, switches, security devices and lights through text commands
 * and checks the results against game state. Each test first calls Start, which resets the host
 * and builds a new level; some tests call it again partway through for a fresh level. Commands go
 * through Program.Command and return the text shown. Host.Step advances the game so timed effects
 * can play out. Expected text comes from the game's own name database, so the assertions follow
 * whatever wording it holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Machines, switches, traps, security and lights, played through the example's commands.
public class MachineTests
{
	/// <summary>
	/// Reassigned by every Start, so Player and Money always read the current level's controller
	/// rather than caching a player from an earlier level.
	/// </summary>
	GameController gc;
	Agent Player { get { return gc.playerAgent; } }
	/// <summary>
	/// The player's cash. Starting values in these tests work out to 50: for example, after "give
	/// Money 100" the expected total is 150.
	/// </summary>
	int Money { get { return Player.inventory.money.invItemCount; } }

	void Start()
	{
		// The reset comes before the new level is built so errors and state from an earlier level
		// or test do not carry over into Host.Errors, which every test checks is empty at its end.
		Host.Reset();
		gc = Program.Start();
	}

	/// <summary>
	/// Returns the text the command printed; tests search it for dialogue lines or for a leading
	/// "!".
	/// </summary>
	string Do(string line) { return Program.Command(line); }

	/// <summary>
	/// Casting null to a class gives null, so a name the level removed yields null and tests can
	/// assert Assert.Null on it.
	/// </summary>
	T Find<T>(string name) where T : PlayfieldObject { return (T)Program.Find(name); }

	/// <summary>
	/// Dialogue keys carry the "NA_" prefix, so Line("NeedCash") looks up "NA_NeedCash" in the
	/// "Dialogue" category.
	/// </summary>
	string Line(string key) { return gc.nameDB.GetName("NA_" + key, "Dialogue"); }

	/// <summary>
	/// Turns a button key into its shown label, so button assertions do not depend on wording.
	/// </summary>
	string Button(string key) { return gc.worldSpaceGUI.InterfaceName(key); }

	List<string> Buttons()
	{
		// Keeps the menu's order and drops null entries. Tests compare whole sequences, so both
		// order and count matter.
		return gc.worldSpaceGUI.objectButtonList.Where(b => b != null).Select(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text).ToList();
	}

	// Placed where the level's layout puts it (the house is indoors, owned by chunk 1's people).
	T Place<T>(float x, float y, string direction) where T : ObjectReal
	{
		// The z coordinate is always 0. A null direction is passed through unchanged for objects
		// that have no facing.
		T made = (T)gc.spawnerMain.SpawnObjectReal(new Vector3(x, y, 0f), null, typeof(T).Name, direction);
		// Two steps let the new object settle into its chunk before the test reads or uses it.
		Host.Step(2);
		return made;
	}

	// A blow, then the time the fist needs before the next one.
	void Hit(string name)
	{
		Do("attack " + name);
		Host.Step(40);
	}

	void Hack(string name)
	{
		// The tool is only given when missing, so repeated hacks on one level reuse the tool the
		// player already has.
		if (!Player.inventory.HasItem("HackingTool"))
			Do("give HackingTool");
		Do("target HackingTool " + name);
		// 150 steps give the hack time to finish and open the hacked menu; callers read Buttons()
		// right after.
		Host.Step(150);
	}

	[Fact]
	public void ASlotMachineShowsEachPriceOnceAndAPlayTakesTheBetAndPaysDoubleOnAWin()
	{
		Start();
		Do("spawn SlotMachine");
		SlotMachine machine = Find<SlotMachine>("SlotMachine");
		Do("interact SlotMachine");
		// Each play button carries its price once, and Done comes last.
		Assert.Equal(new[] { Button("Play5") + " - $5", Button("Play20") + " - $20", Button("Play50") + " - $50", Button("Done") }, Buttons());
		// Guards against the price being appended twice in the shown text.
		Assert.DoesNotContain("$5 - $5", Do("show"));

		// Read before the play so the machine's side of the bet can be checked afterwards.
		int machineMoney = machine.objectInvDatabase.money.invItemCount;
		string shown = Do("press " + Button("Play20") + " - $20");
		// The result is random here, so the test accepts either dialogue line and then branches on
		// the result.
		bool won = shown.Contains(Line("SlotMachineWon"));
		Assert.True(won || shown.Contains(Line("SlotMachineLost")));
		// From 50: a loss takes the 20 bet and leaves 30; a win takes 20 and pays 40, leaving 70.
		Assert.Equal(won ? 70 : 30, Money);
		// The machine's purse moves by the same 20 the other way.
		Assert.Equal(machineMoney + (won ? -20 : 20), machine.objectInvDatabase.money.invItemCount);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SlotMachineRulesCashOddsHackAndTheSharedPlayLimit()
	{
		Start();
		// The trailing word names the object, so Find can tell the two machines apart.
		Do("spawn SlotMachine Plain");
		Do("spawn SlotMachine Rigged");
		Do("give Money 500");

		// Hacking from afar rigs only that machine: the same roll (51) loses at 48% and wins at 63%.
		Hack("Rigged");
		Do("press " + Button("IncreaseSlotMachineOdds"));
		// After one rig the machine can no longer be hacked.
		Assert.False(Find<SlotMachine>("Rigged").hackable);
		Do("interact Plain");
		// Reseeding before each play gives both machines the same roll, so the hack is the only
		// difference between the two results.
		Random.InitState(13);
		Assert.Contains(Line("SlotMachineLost"), Do("press " + Button("Play5") + " - $5"));
		Do("interact Rigged");
		Random.InitState(13);
		Assert.Contains(Line("SlotMachineWon"), Do("press " + Button("Play5") + " - $5"));

		// 7 to 10 plays in all, then every slot machine on the level is broken.
		int plays = 2;
		// The bound of 11 ends the loop if the machine never breaks; the range check then fails
		// instead of the test looping forever.
		while (Find<SlotMachine>("Plain").functional && plays < 11)
		{
			Do("interact Plain");
			Do("press " + Button("Play5") + " - $5");
			plays++;
		}
		Assert.InRange(plays, 7, 10);
		// Breaking Plain also breaks Rigged, although Rigged was not played in the loop.
		Assert.False(Find<SlotMachine>("Rigged").functional);
		Assert.Contains(Line("ObjectBroken"), Do("interact Rigged"));
		Assert.Empty(Buttons());

		// Without the cash for the bet nothing is taken.
		Start();
		Do("spawn SlotMachine");
		Do("interact SlotMachine");
		Random.InitState(2);
		Do("press " + Button("Play50") + " - $50");     // a roll of 77 loses it all
		Do("interact SlotMachine");
		// After the 50 bet is lost the player has 0, so a 5 bet is refused and nothing is taken.
		Assert.Contains(Line("NeedCash"), Do("press " + Button("Play5") + " - $5"));
		Assert.Equal(0, Money);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AComputerReadsMailAndOpensTheLockedDoorsOfItsChunk()
	{
		Start();
		Do("spawn Sign");                     // the first place is in the start chunk; the rest share the next one
		Do("spawn Door");
		Do("spawn Computer");
		Door door = Find<Door>("Door");
		// Locked directly so the computer has a locked door to open.
		door.Lock();
		Do("interact Computer");
		Assert.Equal(new[] { Button("ReadEmail"), Button("OpenDoors"), Button("Done") }, Buttons());
		Assert.Contains(Line("ComputerCheckEmail"), Do("press " + Button("ReadEmail")));
		Do("interact Computer");
		Do("press " + Button("OpenDoors"));
		// Opening from the computer unlocks the door and also leaves it open.
		Assert.False(door.locked);
		Assert.True(door.open);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AComputerOffersWhatItsChunkHoldsAndTheTechExpertRunsIt()
	{
		Start();
		Place<Computer>(18.56f, 6.4f, null);                            // in the chunk next to the start
		// These objects sit in one row, 1.28 apart, so they share the computer's chunk.
		GasVent vent = Place<GasVent>(10.88f, 6.4f, null);
		Place<TrapDoor>(12.16f, 6.4f, null);
		Crusher crusher = Place<Crusher>(13.44f, 6.4f, null);
		Place<Safe>(14.72f, 6.4f, null);
		Place<SecurityCam>(16f, 6.4f, null);
		Place<Turret>(17.28f, 6.4f, null);
		Do("interact Computer");
		// Without the trait only mail and the safe are offered; the vent, trap door, crusher and
		// security buttons are withheld.
		Assert.Equal(new[] { Button("ReadEmail"), Button("UnlockSafe"), Button("Done") }, Buttons());
		Do("press " + Button("UnlockSafe"));
		Assert.False(Find<Safe>("Safe").locked);

		Player.statusEffects.AddTrait("TechExpert");
		Do("interact Computer");
		// TechExpert adds one button for each kind of device the chunk holds, in this fixed order.
		Assert.Equal(new[] { Button("ReadEmail"), Button("ReleaseGas"), Button("OpenTrapDoors"), Button("OperateCrushers"), Button("TurnOffSecuritySystem"), Button("Done") }, Buttons());
		Do("press " + Button("ReleaseGas"));
		// Releasing gas fills the vent with Poisoned and produces exactly one Gas object.
		Assert.Equal(new[] { "Poisoned" }, vent.contents);
		Assert.Single(Object.FindObjectsOfType<Gas>());
		Do("interact Computer");
		Do("press " + Button("OpenTrapDoors"));
		Assert.True(Find<TrapDoor>("TrapDoor").opened);
		// The victim stands on the crusher so it is killed when the crusher works.
		Agent victim = gc.spawnerMain.SpawnAgent(crusher.transform.position, null, "Thief");
		Do("interact Computer");
		Do("press " + Button("OperateCrushers"));
		Assert.True(crusher.crushing);
		Assert.True(victim.dead);
		Assert.Equal(Player.name, victim.deathKiller);             // the crush is the player's doing

		Do("interact Computer");
		Do("press " + Button("TurnOffSecuritySystem"));
		Assert.False(Find<SecurityCam>("SecurityCam").functional);
		Assert.False(Find<Turret>("Turret").functional);
		Do("interact Computer");
		// With security off, the menu offers the switch back on.
		Assert.Contains(Button("TurnOnSecuritySystem"), Buttons());
		Do("press " + Button("TurnOnSecuritySystem"));
		Assert.True(Find<SecurityCam>("SecurityCam").functional);
		Assert.True(Find<Turret>("Turret").functional);

		// Someone who cannot use tech gets no buttons.
		Player.statusEffects.AddTrait("NoTechSkill");
		Do("interact Computer");
		Assert.Empty(Buttons());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AComputerBeatenToPiecesOpensTheLockedDoorsOfItsChunk()
	{
		Start();
		Do("spawn Sign");
		Do("spawn Door");
		Do("spawn Computer");
		Door door = Find<Door>("Door");
		door.Lock();
		Hit("Computer");
		// One hit is below the threshold; the second brings it to the break.
		Assert.False(Find<Computer>("Computer").destroyed);
		Hit("Computer");                // the hits add up to its threshold of 15
		Assert.True(Find<Computer>("Computer").destroyed);
		// Destruction opens the door just as the OpenDoors button does.
		Assert.True(door.open);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AGeneratorRiggedWithAWrenchBlowsUpTenSecondsLater()
	{
		Start();
		Do("spawn Generator");
		Generator generator = Find<Generator>("Generator");
		// Without a wrench, the only button is Done.
		Assert.Contains(Line("CantOperateGenerator"), Do("interact Generator"));
		Assert.Equal(new[] { Button("Done") }, Buttons());
		Do("press " + Button("Done"));

		Do("give Wrench");
		Do("interact Generator");
		Do("press " + Button("UseWrenchToDetonate"));
		Host.Step(110);                       // two seconds of tampering
		// The tampering uses up part of the wrench, leaving a count of 70.
		Assert.Equal(70, Player.inventory.FindItem("Wrench").invItemCount);
		// Once rigged, the generator cannot be used again.
		Assert.False(generator.interactable);
		Host.Step(450);
		// At 560 steps after the press it still stands and at 620 it is gone, so the blast falls
		// between those two checks.
		Assert.False(generator.destroyed);
		Host.Step(60);
		Assert.True(generator.destroyed);
		// The player is near enough to the generator to be hurt by the blast.
		Assert.True(Player.health < Player.healthMax);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AGeneratorHitHardStartsToFlashAndBlowsUpThreeSecondsLater()
	{
		Start();
		Do("spawn Generator");
		Generator generator = Find<Generator>("Generator");
		// Placed 0.64 east of the generator, close enough for the blast to hit it.
		Agent bystander = gc.spawnerMain.SpawnAgent(generator.transform.position + new Vector3(0.64f, 0f, 0f), null, "Thief");
		Hit("Generator");
		// A single hit does not reach the fuse level.
		Assert.False(generator.startedFlashing);
		Hit("Generator");                // 20 in all: 15 or more lights the fuse, 30 would blow it at once
		Assert.True(generator.startedFlashing);
		Assert.False(generator.destroyed);
		// The 150 steps cover the three second fuse.
		Host.Step(150);
		Assert.True(generator.destroyed);
		Assert.Same(Player, bystander.lastHitByAgent);                 // the fists' owner set off the blast
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnAirConditionerTakesADrugAndGassesTheVentsOfItsChunk()
	{
		Start();
		Do("spawn GasVent FarVent");                                     // the start chunk has no air conditioner
		Do("spawn AirConditioner");
		Do("spawn GasVent");
		// The vent spawned in the start chunk is removed, since only vents in a chunk with an air
		// conditioner stay.
		Assert.Null(Find<GasVent>("FarVent"));
		// With no drug to insert, the machine only shows its refusal.
		Assert.Contains(Line("CantUseAirConditioner"), Do("interact AirConditioner"));

		Do("give Cocaine");
		Do("interact AirConditioner");
		Do("press " + Button("InsertItem"));
		// The inventory choice is made by pressing the item's name.
		Do("press Cocaine");
		Host.Step(110);
		// The whole Cocaine item is used up.
		Assert.False(Player.inventory.HasItem("Cocaine"));
		// Cocaine gives the vent the "Fast" content.
		Assert.Equal(new[] { "Fast" }, Find<GasVent>("GasVent").contents);
		Gas gas = Object.FindObjectsOfType<Gas>().Single();
		// The single Gas cloud appears at the vent and carries the same content.
		Assert.Equal(Find<GasVent>("GasVent").transform.position, gas.transform.position);
		Assert.Equal(new[] { "Fast" }, gas.contents);

		// A syringe gives what it holds.
		Do("give Syringe");
		InvItem syringe = Player.inventory.FindItem("Syringe");
		Do("interact AirConditioner");
		Do("press " + Button("InsertItem"));
		Do("press Syringe");
		Host.Step(110);
		// Contents add up: the syringe's first content comes after "Fast" and does not replace it.
		Assert.Equal(new[] { "Fast", syringe.contents[0] }, Find<GasVent>("GasVent").contents);
		// The vent keeps the syringe item itself.
		Assert.Same(syringe, Find<GasVent>("GasVent").syringe);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnAmmoDispenserRefillsAGunForItsValueAndLessOnceHacked()
	{
		Start();
		Do("spawn AmmoDispenser");
		// Without a gun in the inventory the dispenser refuses.
		Assert.Contains(Line("CantUseAmmoDispenser"), Do("interact AmmoDispenser"));

		Do("give Pistol 10");
		Do("give Money 100");
		Do("interact AmmoDispenser");
		Do("press " + Button("RefillGun"));
		// Pressing the gun's name in the inventory choice refills it.
		Assert.Contains(Line("AmmoDispenserFilled"), Do("press Pistol"));
		InvItem pistol = Player.inventory.FindItem("Pistol");
		Assert.Equal(pistol.maxAmmo, pistol.invItemCount);
		// From 150, the full refill costs the gun's whole item value.
		Assert.Equal(150 - pistol.itemValue, Money);
		// A full gun is refused and costs nothing, as the unchanged money on the next line shows.
		Assert.Contains(Line("AmmoDispenserFull"), Do("press Pistol"));
		Assert.Equal(150 - pistol.itemValue, Money);
		Do("press " + Button("Done"));

		Hack("AmmoDispenser");
		Do("press " + Button("ReduceAmmoPrices"));
		// Nearly empty the gun again so the hacked price can be charged.
		pistol.invItemCount = 1;
		Do("interact AmmoDispenser");
		Do("press " + Button("RefillGun"));
		Do("press Pistol");
		// The hacked refill costs 75% of the value, truncated to an int; a value of 30, for
		// example, would cost (int)22.5 = 22.
		Assert.Equal(150 - pistol.itemValue - (int)(pistol.itemValue * 0.75f), Money);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HackedArcadeGamesAndTelevisionsTurnUpToLureAndATelevisionBlowsUp()
	{
		Start();
		Do("spawn ArcadeGame");
		ArcadeGame arcade = Find<ArcadeGame>("ArcadeGame");
		Do("interact ArcadeGame");
		// Before a hack the arcade offers no buttons.
		Assert.Empty(Buttons());
		Hack("ArcadeGame");
		Do("press " + Button("IncreaseVolume"));
		// Exactly one noise is tied to the arcade; it is an attracting distraction.
		Noise noise = gc.noiseList.Single(n => n.playfieldObject == arcade);
		Assert.Equal("Attract", noise.type);
		Assert.True(noise.distraction);
		// The state indicator shows the repeating high-volume sprite while the burst lasts.
		Assert.Equal("HighVolumeRepeating", arcade.stateIndicator.spr.CurrentSprite.name);
		Hack("ArcadeGame");                   // no second burst while one runs
		Assert.Equal(new[] { Button("Done") }, Buttons());
		Do("press " + Button("Done"));
		Host.Step(150);
		// Once the burst ends, the indicator is hidden.
		Assert.False(arcade.stateIndicator.gameObject.activeSelf);

		Do("spawn Television");
		Television tv = Find<Television>("Television");
		Hack("Television");
		Do("press " + Button("IncreaseVolume"));
		// The television makes the same kind of attracting noise as the arcade.
		Assert.Contains(gc.noiseList, n => n.playfieldObject == tv && n.type == "Attract");
		Hack("Television");
		// Hacking the television a second time offers blowing it up in place of the volume button.
		Assert.Equal(new[] { Button("BlowUpTelevision"), Button("Done") }, Buttons());
		Do("press " + Button("BlowUpTelevision"));
		// Ten steps are enough for the television to be destroyed.
		Host.Step(10);
		Assert.True(tv.destroyed);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnAugmentationBoothSellsATraitForACanister()
	{
		Start();
		// A trait the player already holds is kept out of what the booth offers.
		Player.statusEffects.AddTrait("Likeable");
		Do("spawn AugmentationBooth");
		AugmentationBooth booth = Find<AugmentationBooth>("AugmentationBooth");
		Assert.Contains(Line("AugmentationBoothNoCanister"), Do("interact AugmentationBooth"));
		// The offer is fixed at three traits, even before the player has a canister.
		Assert.Equal(3, booth.finalTraitList.Count);
		Assert.DoesNotContain("Likeable", booth.finalTraitList);

		Do("give AugmentationCanister");
		Do("interact AugmentationBooth");
		string trait = booth.finalTraitList[0];
		// One button per offered trait, in list order, with Done last.
		Assert.Equal(booth.finalTraitList.Select(Button).Concat(new[] { Button("Done") }), Buttons());
		string details = "\"" + gc.nameDB.GetName(trait, "Description") + "\"";
		Assert.Contains(details, Do("hover " + Button(trait)));        // the pointer on a trait shows its details
		// Hovering over Done shows no trait description.
		Assert.DoesNotContain(details, Do("hover " + Button("Done")));
		Assert.Contains(Line("AugmentationBoothSuccess"), Do("press " + Button(trait)));
		// The sale grants the trait, takes the canister and removes the trait from the offer.
		Assert.True(Player.statusEffects.hasTrait(trait));
		Assert.False(Player.inventory.HasItem("AugmentationCanister"));
		Assert.DoesNotContain(trait, booth.finalTraitList);

		// Once all three are sold the booth is done.
		Do("give AugmentationCanister 2");
		// Each pass buys whichever trait is left first, so the two remaining traits are both sold.
		for (int i = 0; i < 2; i++)
		{
			Do("interact AugmentationBooth");
			Do("press " + Button(booth.finalTraitList[0]));
		}
		// With nothing left to sell, the booth stops working and reports itself broken.
		Assert.False(booth.functional);
		Assert.Contains(Line("ObjectBroken"), Do("interact AugmentationBooth"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ACloneMachineCopiesAnItemOrThePlayerForMoney()
	{
		Start();
		Do("spawn CloneMachine");
		Do("interact CloneMachine");
		// Only cloning oneself shows a price, which is $50.
		Assert.Equal(new[] { Button("CloneItem"), Button("CloneSelf") + " - $50", Button("Done") }, Buttons());
		Do("press " + Button("CloneItem"));
		// The reply beginning with "!" counts as the refusal.
		Assert.StartsWith("!", Do("press Knife"));          // weapons are not cloned
		Assert.Contains(Line("CloneMachineItem"), Do("press Banana"));
		// After the copy the banana count is 3.
		Assert.Equal(3, Player.inventory.FindItem("Banana").invItemCount);
		// The copy costs 1.5 times 5, truncated: (int)7.5 = 7, leaving 50 − 7 = 43.
		Assert.Equal(50 - (int)(5 * 1.5f), Money);
		Do("press " + Button("Done"));

		Do("give Money 50");
		Do("interact CloneMachine");
		Do("press " + Button("CloneSelf"));
		// From 43 + 50 = 93, the $50 self-clone leaves 43 again.
		Assert.Equal(50 - (int)(5 * 1.5f), Money);
		// The clone shares the player's agent name, and there is exactly one other such agent.
		Agent clone = gc.agentList.Single(a => a != Player && a.agentName == Player.agentName);
		Assert.Equal("Aligned", clone.relationships.GetRel(Player));
		Assert.True(clone.canGoBetweenLevels);

		// Hacked, it makes one random person, once.
		int agents = gc.agentList.Count;
		Hack("CloneMachine");
		Assert.Equal(new[] { Button("CloneRandomPerson"), Button("Done") }, Buttons());
		Do("press " + Button("CloneRandomPerson"));
		Assert.Equal(agents + 1, gc.agentList.Count);
		// The hacked option is one-time: afterwards the machine cannot be hacked again.
		Assert.False(Find<CloneMachine>("CloneMachine").hackable);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ATransmogrifierSwallowsAnItemAndAChallengeSetterShowsTheChallenges()
	{
		Start();
		Do("spawn Transmogrifier");
		Do("interact Transmogrifier");
		// The machine reports itself broken but still keeps the item.
		Assert.Contains("Looks like the machine is broken...", Do("press Banana"));
		Assert.False(Player.inventory.HasItem("Banana"));

		Do("spawn ChallengeSetter");
		// Interacting shows the challenges interface title.
		Assert.Contains(gc.nameDB.GetName("Challenges", "Interface"), Do("interact ChallengeSetter"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HitsBreakJukeboxesAndLampsAtTheirThresholdsAndABarrelLeavesFire()
	{
		Start();
		Do("give CubeOfLampey");                                        // its holder gets a lamp's money
		Do("spawn Jukebox");
		// The seed is set just before the lamp spawns, so the money it holds is fixed.
		Random.InitState(1);
		Do("spawn Lamp");
		Do("spawn FlamingBarrel");
		Lamp lamp = Find<Lamp>("Lamp");
		int money = lamp.objectInvDatabase.money.invItemCount;
		Assert.True(money > 0);
		LightTemp lampLight = lamp.GetComponentInChildren<LightTemp>();
		Assert.Equal("Lamp", lampLight.lightType);
		// The lamp's light is a lamp-type LightTemp that walls block.
		Assert.True(lampLight.wallsBlock);

		Hit("Jukebox");
		Assert.False(Find<Jukebox>("Jukebox").destroyed);
		Hit("Jukebox");
		// Two hits break the jukebox; the lamp takes three.
		Assert.True(Find<Jukebox>("Jukebox").destroyed);
		Hit("Lamp");
		Hit("Lamp");
		Assert.False(lamp.destroyed);
		Hit("Lamp");
		Assert.True(lamp.destroyed);
		// The broken lamp drops a Money item holding exactly the money it had.
		Assert.Contains(gc.itemList, i => i.invItem.invItemName == "Money" && i.invItem.invItemCount == money);

		FlamingBarrel barrel = Find<FlamingBarrel>("FlamingBarrel");
		Hit("FlamingBarrel");
		Assert.True(barrel.destroyed);
		// A single hit destroys the barrel and leaves a fire within 0.1 of the spot where it
		// stood.
		Assert.Contains(Object.FindObjectsOfType<Fire>(), f => Vector2.Distance(f.transform.position, barrel.transform.position) < 0.1f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASecurityCameraInTheHouseSpotsAnIntruderAndItsTurretShoots()
	{
		Start();
		// The turret sits 0.96 north of the camera, and both face east.
		Turret turret = Place<Turret>(3.2f, 8f, "E");
		SecurityCam cam = Place<SecurityCam>(3.2f, 7.04f, "E");
		// The camera is linked to a turret as its security type.
		Assert.Equal("Turret", cam.securityType);
		Player.tr.position = new Vector3(5.76f, 7.04f, 0f);       // in the house, in front of the camera
		// Thirty steps are enough for the camera to notice the player.
		Host.Step(30);
		Assert.Contains(Player, cam.agentsInView);
		Assert.Equal("HighVolume", cam.stateIndicator.spr.CurrentSprite.name);
		Assert.Same(Player, turret.opponent);
		// Sixty more steps let the turret fire and hit.
		Host.Step(60);
		Assert.True(Player.health < Player.healthMax);

		// Beaten to pieces it goes quiet and the turret loses its target.
		cam.lastHitByAgent = Player;
		cam.DestroyMe(Player);
		Host.Step(5);
		// With the camera gone the turret has no target, and the camera's particles are cleared.
		Assert.Null(turret.opponent);
		Assert.Empty(cam.particles);

		// Walls block the view: one before the turret keeps it from shooting what the camera sees,
		// one before the camera keeps it from seeing.
		Start();
		turret = Place<Turret>(3.2f, 8f, "E");
		cam = Place<SecurityCam>(3.2f, 7.04f, "E");
		// This first wall tile blocks only the turret's line, so the camera still sees the player.
		gc.tileInfo.BuildWallTile(7, 12, "Normal");
		Player.tr.position = new Vector3(5.76f, 7.04f, 0f);
		Host.Step(30);
		Assert.Contains(Player, cam.agentsInView);
		Assert.Null(turret.opponent);
		gc.tileInfo.BuildWallTile(7, 11, "Normal");
		Host.Step(10);
		// After the second tile, ten steps are enough for the view to empty.
		Assert.Empty(cam.agentsInView);
		// The turret never had a target, so the player took no damage.
		Assert.Equal(Player.healthMax, Player.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ATurretSwitchedOffWithAnIntruderInViewHoldsItsFireWhenTheCameraComesBackOn()
	{
		Start();
		Turret turret = Place<Turret>(3.2f, 8f, "E");
		SecurityCam cam = Place<SecurityCam>(3.2f, 7.04f, "E");
		Player.tr.position = new Vector3(5.76f, 7.04f, 0f);
		Host.Step(30);
		// The turret locks on before the remote is used.
		Assert.Same(Player, turret.opponent);

		// The remote switches the chunk's camera and turret off; the camera is hacked back on once
		// its sweep, which follows the clock, faces the intruder again, and the turret stays off.
		Do("give RemoteControl");
		Do("target RemoteControl Turret");
		Host.Step(5);
		Assert.False(turret.functional);
		Hack("SecurityCam");
		Host.Step(75);
		// The player is put back in front of the camera so that it is in view the moment the
		// camera comes back on.
		Player.tr.position = new Vector3(5.76f, 7.04f, 0f);
		Host.Step(1);
		// Health is read just before switching on, so any shot afterwards would lower it.
		float health = Player.health;
		Do("press " + Button("TurnCameraOn"));
		Host.Step(60);
		Assert.Contains(Player, cam.agentsInView);
		// The camera sees the player again, yet the switched-off turret takes no target.
		Assert.Null(turret.opponent);
		Assert.Equal(health, Player.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CameraAndTurretRulesTheCloseTryHackedSwitchingAndWhomTheyWatch()
	{
		Start();
		Do("spawn SecurityCam");
		SecurityCam cam = Find<SecurityCam>("SecurityCam");
		Do("interact SecurityCam");
		// The close attempt shows its 50% chance in the label.
		Assert.Equal(new[] { Button("AttemptTurnOffSecurityCam") + " (50%)", Button("Done") }, Buttons());
		Random.InitState(1);
		Do("press " + Button("AttemptTurnOffSecurityCam"));
		Host.Step(150);
		Assert.False(cam.functional);                             // the lucky half
		// Switched back on for the second attempt.
		cam.SwitchOn();
		Do("interact SecurityCam");
		Random.InitState(2);
		Do("press " + Button("AttemptTurnOffSecurityCam"));
		Host.Step(150);
		Assert.True(cam.functional);                              // the other half sounds the alarm
		// The failed attempt raises the indicator to high volume.
		Assert.Equal("HighVolume", cam.stateIndicator.spr.CurrentSprite.name);

		Hack("SecurityCam");
		// The hacked menu offers switching the camera off and three choices of whom it watches.
		Assert.Equal(new[] { Button("TurnCameraOff"), Button("CamerasCaptureOwners"), Button("CamerasCaptureNonOwners"), Button("CamerasCaptureEveryone"), Button("Done") }, Buttons());
		Do("press " + Button("TurnCameraOff"));
		Assert.False(cam.functional);
		Hack("SecurityCam");
		Do("press " + Button("TurnCameraOn"));
		Assert.True(cam.functional);

		// A camera watching only for its owners lets the intruder by.
		Start();
		SecurityCam houseCam = Place<SecurityCam>(3.2f, 7.04f, "E");
		// The player first stands away from the camera's view.
		Player.tr.position = new Vector3(3.2f, 3.2f, 0f);
		Hack("SecurityCam");
		Do("press " + Button("CamerasCaptureOwners"));
		// Choosing owners sets the camera's targets to "Owners".
		Assert.Equal("Owners", houseCam.targets);
		Player.tr.position = new Vector3(5.76f, 7.04f, 0f);
		Host.Step(30);
		// The player is not an owner, so the camera does not register them.
		Assert.Empty(houseCam.agentsInView);

		// A hacked turret changes whom it shoots.
		Do("spawn Turret");
		Turret turret = Find<Turret>("Turret");
		Hack("Turret");
		// A hacked turret offers the three target choices and Done.
		Assert.Equal(new[] { Button("TurretAttackOwners"), Button("TurretAttackNonOwners"), Button("TurretAttackEveryone"), Button("Done") }, Buttons());
		Do("press " + Button("TurretAttackEveryone"));
		Assert.Equal("Everyone", turret.targets);
		// When the turret attacks everyone, the player's relationship with its agent reads
		// Neutral.
		Assert.Equal("Neutral", Player.relationships.GetRel(turret.objectAgent));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABasicSwitchIsFlippedOnceForItsQuest()
	{
		Start();
		gc.levelType = "HomeBase";                                // where switches stay without a quest
		Do("spawn SwitchBasic");
		SwitchBasic button = Find<SwitchBasic>("SwitchBasic");
		// Attached directly, so the switch has a quest to count toward.
		Quest quest = new Quest();
		button.useForQuest = quest;
		Do("interact SwitchBasic");
		// One press turns the switch on, counts once, makes it no longer usable and hides its
		// light.
		Assert.True(button.switchOn);
		Assert.Equal(1, quest.player1Tally);
		Assert.False(button.interactable);
		Assert.False(button.lightReal.gameObject.activeSelf);
		// A later toggle does not add to the tally.
		button.ToggleSwitch();
		Assert.Equal(1, quest.player1Tally);

		// Elsewhere a switch no quest uses is taken away.
		gc.levelType = "Normal";
		Do("spawn SwitchBasic Unused");
		// On a normal level, an unused switch is removed as soon as it spawns.
		Assert.Null(Find<SwitchBasic>("Unused"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AFloorSwitchStepOnSetsOffTheTrapItPlaced()
	{
		Start();
		// The seed decides which trap the plate places; here it is a crusher, and with seed 5
		// below it is a dart trap.
		Random.InitState(3);
		Do("spawn SwitchFloor");
		SwitchFloor plate = Find<SwitchFloor>("SwitchFloor");
		// The crusher nearest the plate is taken as the plate's trap and must share its chunk.
		Crusher crusher = Object.FindObjectsOfType<Crusher>().OrderBy(c => Vector2.Distance(c.transform.position, plate.transform.position)).First();
		Assert.Equal(plate.startingChunk, crusher.startingChunk);
		Agent victim = gc.spawnerMain.SpawnAgent(crusher.transform.position, null, "Thief");
		Host.Step(2);
		// Nothing sets it off until someone steps on it.
		Assert.False(plate.switchOn);
		Player.tr.position = plate.transform.position;           // stepping on it
		Host.Step(5);
		Assert.True(plate.switchOn);
		Assert.True(crusher.crushing);
		Assert.True(victim.dead);

		// Another switch's dart trap shoots the one who steps on it.
		Start();
		Random.InitState(5);
		Do("spawn SwitchFloor");
		plate = Find<SwitchFloor>("SwitchFloor");
		Assert.Single(Object.FindObjectsOfType<DartTrap>());
		Player.tr.position = plate.transform.position;
		Host.Step(10);
		// The dart leaves the player with exactly one status effect.
		Assert.Single(Player.statusEffects.StatusEffectList);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AFlameGrateBurnsThreeSecondsAndRestsThreeWhileOnScreen()
	{
		Start();
		Do("spawn FlameGrate");
		FlameGrate grate = Find<FlameGrate>("FlameGrate");
		// Placed at x 40, far from the player, so it stays inactive for the whole test.
		FlameGrate farGrate = Place<FlameGrate>(40f, 3.2f, null);
		Fire fire = grate.myFire;
		// The near grate starts in state 1, with its fire on the grate.
		Assert.Equal(1, grate.state);
		Assert.Equal(grate.transform.position, fire.transform.position);
		Host.Step(150);
		Assert.Equal(0, grate.state);
		// After 150 steps it is in state 0 and its fire is being destroyed.
		Assert.True(fire.destroying);
		Host.Step(150);
		Assert.Equal(1, grate.state);
		// The next burning turn makes a new fire; the far grate never gets one.
		Assert.NotSame(fire, grate.myFire);
		Assert.Null(farGrate.myFire);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AFireSpewerSpewsFireInTurnsUntilTheComputerSwitchesItOff()
	{
		Start();
		Random.InitState(3);
		FireSpewer spewer = Place<FireSpewer>(3.2f, 3.2f, "W");
		// The second spewer, far away, stays idle while the first one fires.
		FireSpewer farSpewer = Place<FireSpewer>(40f, 3.2f, "W");
		Place<SecurityCam>(8.96f, 1.92f, null);                   // a camera gives the computer its security buttons
		Place<Computer>(7.68f, 1.92f, null);
		Host.Step(160);                                           // its idle turn lasts 1 to 3 seconds
		Assert.Equal(1, spewer.state);
		// While spewing, it adds "Fire" bullets owned by the spewer.
		Assert.Contains(gc.bulletList, b => b.objectReal == spewer && b.bulletType == "Fire");
		Assert.Equal(0, farSpewer.state);

		Player.statusEffects.AddTrait("TechExpert");
		Do("interact Computer");
		Do("press " + Button("TurnOffSecuritySystem"));
		// Switching security off also switches off the fire spewer.
		Assert.False(spewer.functional);
		Host.Step(60);
		// Checked after 60 and again after 360 steps, so no new flames appear later either.
		Assert.DoesNotContain(gc.bulletList, b => b.objectReal == spewer);
		Host.Step(300);
		Assert.DoesNotContain(gc.bulletList, b => b.objectReal == spewer);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AFireSpewerFacingWestSpewsItsFlamesWest()
	{
		Start();
		Random.InitState(1);
		FireSpewer spewer = Place<FireSpewer>(12.8f, 3.2f, "W");
		spewer.StartSpewing();                                    // its idle turn is random (see above)
		Host.Step(5);
		// The newest flame from this spewer is the one tracked.
		Bullet flame = gc.bulletList.Last(b => b.objectReal == spewer);
		Vector3 from = flame.transform.position;
		Host.Step(3);
		// Within three steps it moves more than 0.1 west, with y unchanged to two decimal places.
		Assert.True(flame.transform.position.x < from.x - 0.1f);
		Assert.Equal(from.y, flame.transform.position.y, 2);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ATrippedLaserSetsOffAnEastFacingFireSpewerThatThenSlidesNorthAlongItsWall()
	{
		Start();
		FireSpewer spewer = Place<FireSpewer>(12.8f, 1.92f, "E");
		LaserEmitter emitter = Place<LaserEmitter>(10.88f, 3.84f, "W");
		// Standing beside the beam first lets the emitter find the traps it can set off.
		Player.tr.position = new Vector3(13.44f, 4.48f, 0f);
		Host.Step(2);
		Assert.Contains(spewer, emitter.potentialTraps);
		Player.tr.position = new Vector3(13.44f, 3.84f, 0f);     // through the beam
		Host.Step(5);
		// Once set off, the spewer moves.
		Assert.True(spewer.movingObject);
		Vector3 from = spewer.transform.position;
		Host.Step(10);
		// x holds steady while y rises, so it slides north.
		Assert.Equal(from.x, spewer.transform.position.x, 2);
		Assert.True(spewer.transform.position.y > from.y + 0.1f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ATrippedLaserSetsOffTheGasVentLinkedToIt()
	{
		Start();
		// The air conditioner keeps the vent in this chunk, since a vent in a chunk without one is
		// removed.
		Place<AirConditioner>(17.92f, 5.12f, null);
		GasVent vent = Place<GasVent>(14.08f, 5.12f, null);
		Place<LaserEmitter>(10.88f, 3.84f, "W");
		Player.tr.position = new Vector3(13.44f, 4.48f, 0f);
		Host.Step(2);
		Player.tr.position = new Vector3(13.44f, 3.84f, 0f);     // through the beam
		Host.Step(5);
		Assert.Equal(new[] { "Poisoned" }, vent.contents);
		Assert.True(vent.releasedGas);
		// The released gas reaches the player and poisons them.
		Assert.True(Player.statusEffects.hasStatusEffect("Poisoned"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LightsPlacedByMarkersTakeTheirColourForTheLevelsLighting()
	{
		Start();
		// A marker built by hand spawns its light directly.
		SpawnerLight marker = new GameObject("LightMarker").AddComponent<SpawnerLight>();
		marker.transform.position = new Vector3(8f, 3f, 0f);
		marker.spawn("RedLight");
		Host.Step(1);
		LightReal light = gc.lightRealsAmbientList.Last();
		Light2D.LightSprite sprite = light.GetComponentInChildren<Light2D.LightSprite>();
		// Under the default lighting the red light is drawn as a sprite with this colour and a 12
		// × 12 scale.
		Assert.Equal((Color)new Color32(159, 0, 0, 200), sprite.Color);
		Assert.Equal(new Vector3(12f, 12f, 1f), sprite.transform.localScale);
		Assert.Contains(light, gc.lightRealsList);
		// Unity's null comparison shows the marker destroyed itself after spawning.
		Assert.True(marker == null);
		Object.Destroy(light.gameObject);
		Host.Step(1);
		// Destroying the light also drops it from the controller's list.
		Assert.DoesNotContain(light, gc.lightRealsList);

		gc.lightingType = "Med";
		marker = new GameObject("LightMarker").AddComponent<SpawnerLight>();
		marker.spawn("RedLight");
		Light medLight = gc.lightRealsAmbientList.Last().GetComponent<Light>();
		// With "Med" lighting the light is a Unity Light: red, with range 15.
		Assert.Equal(Color.red, medLight.color);
		Assert.Equal(15f, medLight.range);

		gc.lightingType = "None";
		int lights = gc.lightRealsAmbientList.Count;
		marker = new GameObject("LightMarker").AddComponent<SpawnerLight>();
		marker.spawn("RedLight");
		Host.Step(1);
		Assert.Equal(lights, gc.lightRealsAmbientList.Count);
		// With lighting "None" nothing is spawned and the marker stays in place.
		Assert.False(marker.spawned);
		Assert.True(marker != null);

		// A blast's light fades out and goes back to the pool.
		LightTemp flash = gc.spawnerMain.SpawnLightTemp(new Vector3(8f, 3f, 0f), null, "Explosion");
		Assert.True(flash.wallsBlock);
		Host.Step(10);
		// After ten steps the flash is parented under the lights nest and is partway through
		// fading.
		Assert.Same(gc.lightsNest.transform, flash.transform.parent);
		Assert.InRange(flash.fancyLight.Color.a, 0.01f, 0.99f);
		Host.Step(30);
		// After 30 more steps the flash compares equal to null under Unity's object rules.
		Assert.True(flash == null);
		Assert.Empty(Host.Errors);
	}
}
