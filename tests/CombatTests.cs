/*
 * Tests of combat that each start a fresh game, drive it through Program commands, Host steps and
 * simulated Input, then check agent health, inventory counts, the fire, bullet and item lists, and
 * the tile wall arrays. StartGame must come first in every test, because the other helpers read
 * the GameController it returns. Spawn and Place create the things under test, Arm equips a
 * weapon, and ShootAt aims and fires. IsWall reads the tile arrays so tests can see whether a wall
 * survived.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

// Weapons, bullets, blasts, fires, thrown items and breaking walls, played through the example.
public class CombatTests
{
	static GameController StartGame()
	{
		Host.Reset();
		GameController gc = Program.Start();
		// The seed is set after Start, so draws made during Start are not governed by it. Every
		// draw after this point follows the same sequence on each run, which keeps stray angles
		// and similar rolls repeatable.
		UnityEngine.Random.InitState(7);
		return gc;
	}

	static T Spawn<T>(string kind) where T : PlayfieldObject
	{
		Program.Command("spawn " + kind);
		// The cast assumes Find returns the object just spawned under that kind. If the type
		// argument does not match, an InvalidCastException ends the test.
		return (T)Program.Find(kind);
	}

	static T Place<T>(GameController gc, string kind, int x, int y) where T : ObjectReal
	{
		T made = (T)gc.spawnerMain.SpawnObjectReal(gc.tileInfo.TilePosition(x, y), null, kind);
		// Two steps pass before the object is handed back, so the caller never works with an
		// object spawned in the same frame.
		Host.Step(2);
		return made;
	}

	// The weapon given, then made the one in hand (a give may already have equipped it).
	static void Arm(GameController gc, string weapon, int count)
	{
		Program.Command("give " + weapon + " " + count);
		if (!gc.playerAgent.inventory.FindItem(weapon).equipped)
			Program.Command("use " + weapon);
		// If neither the give nor the use left this weapon in hand, the test fails here rather
		// than later with a puzzling result.
		Assert.Equal(weapon, gc.playerAgent.inventory.equippedWeapon.invItemName);
	}

	static bool IsWall(GameController gc, int x, int y)
	{
		// Both conditions must hold. A tile that keeps its material but has lost its wall object
		// counts as no wall, and that is how a broken wall shows up.
		return gc.tileInfo.tileArray[x, y].wallMaterial != string.Empty && gc.tileInfo.wallObjects[x, y] != null;
	}

	// The pointer on a spot and the attack button pressed there, as a player aims at a place.
	static void ShootAt(GameController gc, Vector3 spot)
	{
		Input.SetMousePosition(gc.playerAgent.agentCamera.actualCamera.ScreenCamera.WorldToScreenPoint(spot));
		// One step with the pointer placed lets the aim register before the button goes down.
		Host.Step(1);
		Input.SetButton("Attack", true);
		Host.Step(1);
		Input.SetButton("Attack", false);
		// The button is held for a single step so it counts as one press. The 30 steps that follow
		// let the shot travel and land before the caller asserts.
		Host.Step(30);
	}

	[Fact]
	public void TheStartingFistPunchesTheAgentInFront()
	{
		GameController gc = StartGame();
		Agent cop = Spawn<Agent>("Cop");
		Assert.Equal("Fist", gc.playerAgent.inventory.equippedWeapon.invItemName);

		Program.Command("attack Cop");

		Assert.True(cop.health < cop.healthMax);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASwingWithinTheCooldownIsIgnoredAndTheNextOneHits()
	{
		GameController gc = StartGame();
		Agent cop = Spawn<Agent>("Cop");
		Program.Command("attack Cop");
		float afterFirst = cop.health;

		// This swing comes straight after the first one, inside the cooldown, so health must not
		// change.
		Program.Command("attack Cop");
		Assert.Equal(afterFirst, cop.health);

		// Thirty waited steps are enough for the cooldown to pass.
		Program.Command("wait 30");
		Program.Command("attack Cop");
		Assert.True(cop.health < afterFirst);
	}

	[Fact]
	public void APunchBreaksABarrelThatLeavesAFire()
	{
		GameController gc = StartGame();
		FlamingBarrel barrel = Spawn<FlamingBarrel>("FlamingBarrel");

		Program.Command("attack FlamingBarrel");

		Assert.True(barrel.destroyed || barrel.destroying);
		// The fire must sit within 0.1 of where the barrel stood.
		Assert.Contains(gc.firesList, f => Vector2.Distance(f.tr.position, barrel.tr.position) < 0.1f);
	}

	[Fact]
	public void APistolShotHurtsTheAgentAimedAtAndUsesABullet()
	{
		GameController gc = StartGame();
		Agent cop = Spawn<Agent>("Cop");
		Arm(gc, "Pistol", 24);

		Program.Command("attack Cop");

		Assert.True(cop.health < cop.healthMax);
		// Firing one shot takes the count from 24 to 23.
		Assert.Equal(23, gc.playerAgent.inventory.FindItem("Pistol").invItemCount);
		Assert.Empty(Host.Errors);
	}

	// The beam hurts only ghosts: a living agent in it is pushed away.
	[Fact]
	public void AGhostBlastersBeamPushesBackTheLivingAgentAimedAt()
	{
		GameController gc = StartGame();
		Agent cop = Spawn<Agent>("Cop");
		Arm(gc, "GhostBlaster", 100);
		Program.Command("go Cop W");
		// The distance is measured after the move, so any growth afterwards comes only from the
		// beam.
		float before = Vector2.Distance(cop.tr.position, gc.playerAgent.tr.position);

		Program.Command("attack Cop");

		Assert.True(Vector2.Distance(cop.tr.position, gc.playerAgent.tr.position) > before);
		// Health staying at its maximum shows the beam did no damage.
		Assert.Equal(cop.healthMax, cop.health);
		Assert.Empty(Host.Errors);
	}

	// A shot strays by up to 12 degrees from where the player aims; the Accurate trait takes the stray away.
	[Fact]
	public void AShotStraysFromTheAimUnlessTheShooterIsAccurate()
	{
		GameController gc = StartGame();
		Arm(gc, "Pistol", 24);
		Vector3 spot = gc.playerAgent.tr.position + new Vector3(2f, 0f, 0f);
		float Stray()
		{
			Input.SetMousePosition(gc.playerAgent.agentCamera.actualCamera.ScreenCamera.WorldToScreenPoint(spot));
			Host.Step(30);
			Input.SetButton("Attack", true);
			Host.Step(1);
			Input.SetButton("Attack", false);
			return Vector2.Angle(gc.bulletList.Last().tr.rotation * Vector3.up, spot - gc.playerAgent.tr.position);
		}

		// With seed 7 the first stray comes out above 1 degree.
		Assert.True(Stray() > 1f);
		gc.playerAgent.statusEffects.AddTrait("Accurate");
		Assert.True(Stray() < 0.1f);
	}

	[Fact]
	public void TheLastBulletPutsTheEmptyGunAway()
	{
		GameController gc = StartGame();
		Spawn<Agent>("Cop");
		Arm(gc, "Pistol", 1);

		string shown = Program.Command("attack Cop");

		Assert.Equal(0, gc.playerAgent.inventory.FindItem("Pistol").invItemCount);
		Assert.Equal("WeaponMelee", gc.playerAgent.inventory.equippedWeapon.itemType);
		Assert.Contains("\"" + gc.playerAgent.inventory.FindItem("Pistol").invItemRealName + "\"", shown);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AWallStopsABulletMeantForTheAgentBehindIt()
	{
		GameController gc = StartGame();
		Agent inside = gc.spawnerMain.SpawnAgent(gc.tileInfo.TilePosition(6, 11), null, "Cop");
		Agent outside = gc.spawnerMain.SpawnAgent(gc.tileInfo.TilePosition(6, 2), null, "Cop");
		Arm(gc, "Pistol", 24);
		// The player stands at column 6, row 5. The inside Cop at row 11 is past the wall at
		// (6,8), while the outside Cop at row 2 has nothing between.
		gc.playerAgent.tr.position = gc.tileInfo.TilePosition(6, 5);
		Host.Step(2);

		ShootAt(gc, inside.tr.position);
		Assert.Equal(inside.healthMax, inside.health);
		// An empty bullet list shows the bullet was removed at the wall and did not carry on to
		// the Cop.
		Assert.Empty(gc.bulletList);
		Assert.True(IsWall(gc, 6, 8));

		ShootAt(gc, outside.tr.position);
		Assert.True(outside.health < outside.healthMax);
		// Two shots fired leave 24 − 2 = 22.
		Assert.Equal(22, gc.playerAgent.inventory.FindItem("Pistol").invItemCount);
	}

	[Fact]
	public void ARocketBlowsUpOnTheAgentItHitsAndHurtsAllNearby()
	{
		GameController gc = StartGame();
		Agent cop = Spawn<Agent>("Cop");
		Agent far = Spawn<Agent>("Cop2");
		Arm(gc, "RocketLauncher", 5);

		Program.Command("attack Cop");

		// The Cop loses at least 30 health. The player, standing close, is caught by the blast as
		// well, while the farther Cop2 is untouched.
		Assert.True(cop.health <= cop.healthMax - 30);
		Assert.True(gc.playerAgent.health < gc.playerAgent.healthMax);
		Assert.Equal(far.healthMax, far.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ARiggedGeneratorBlowsUpHurtingThePlayerAndBreakingTheWallBehind()
	{
		GameController gc = StartGame();
		Generator generator = Spawn<Generator>("Generator");
		Program.Command("give Wrench 100");
		Program.Command("interact Generator");
		// The button's on-screen name is looked up before it is pressed.
		Program.Command("press " + gc.worldSpaceGUI.InterfaceName("UseWrenchToDetonate"));
		Assert.True(IsWall(gc, 12, 8));

		// The 650 waited steps cover the time before the generator blows.
		Program.Command("wait 650");

		Assert.True(generator.destroyed);
		Assert.True(gc.playerAgent.health <= gc.playerAgent.healthMax - 50);
		Assert.False(IsWall(gc, 12, 8));
		// The wall next to the generator breaks, but the row behind it stands.
		Assert.True(IsWall(gc, 12, 9));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ThickerSkinLessensTheDamageTaken()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		gc.spawnerMain.SpawnExplosion(null, player.tr.position, "Normal");
		Program.Command("wait 50");
		float plain = player.healthMax - player.health;
		// The damage is given back so the second blast starts from the same health, which the
		// closing difference depends on.
		player.statusEffects.ChangeHealth(plain);
		player.statusEffects.AddTrait("ResistDamageMedium");
		gc.spawnerMain.SpawnExplosion(null, player.tr.position, "Normal");
		Program.Command("wait 50");
		// With Medium resistance the damage is divided by 1.5 and truncated. For example, 30
		// becomes 20 and 25 becomes (int)16.67 = 16.
		Assert.Equal((int)(plain / 1.5f), player.healthMax - player.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASteelWallTakesABlastAndShieldsWhatIsBehindIt()
	{
		GameController gc = StartGame();
		TileInfo tiles = gc.tileInfo;
		tiles.tileArray[22, 5].wallMaterial = "Steel";
		tiles.wallObjects[22, 5] = tiles.MakeWall("WallSteel", 22, 5, 1, 1);
		// The blast goes off at (21,5), between a steel wall at (22,5) and a normal wall at
		// (21,6). The Cop at (23,5) is behind the steel, the Cop at (21,4) stands in the open, and
		// the chair at (20,4) is nearby.
		tiles.BuildWallTile(21, 6, "Normal");
		Agent open = gc.spawnerMain.SpawnAgent(tiles.TilePosition(21, 4), null, "Cop");
		Agent shielded = gc.spawnerMain.SpawnAgent(tiles.TilePosition(23, 5), null, "Cop");
		Chair chair = Place<Chair>(gc, "Chair", 20, 4);

		gc.spawnerMain.SpawnExplosion(null, tiles.TilePosition(21, 5), "Normal");
		Host.Step(20);
		// This Cop appears at the centre 20 steps after the blast and must stay unhurt, so the
		// blast does harm only in its first steps.
		Agent late = gc.spawnerMain.SpawnAgent(tiles.TilePosition(21, 5), null, "Cop");
		Host.Step(130);

		Assert.True(open.health < open.healthMax);
		Assert.Equal(shielded.healthMax, shielded.health);
		Assert.Equal(late.healthMax, late.health);
		Assert.True(IsWall(gc, 22, 5));
		Assert.False(IsWall(gc, 21, 6));
		Assert.True(chair.destroyed);
		// No Explosion object may remain once the 150 steps have passed.
		Assert.DoesNotContain(Object.FindObjectsOfType<Explosion>(), e => e != null);
	}

	[Fact]
	public void AShotBarrelsFireSpreadsToTheChairAndWallBesideItAndBurnsThemAway()
	{
		GameController gc = StartGame();
		FlamingBarrel barrel = Place<FlamingBarrel>(gc, "FlamingBarrel", 10, 7);
		// The barrel is at (10,7), right below the wall at (10,8), and the chair is beside it at
		// (11,7).
		Chair chair = Place<Chair>(gc, "Chair", 11, 7);
		Arm(gc, "Pistol", 24);

		Program.Command("attack FlamingBarrel");
		Assert.True(barrel.destroyed);
		Fire first = Assert.Single(gc.firesList);
		// The first fire burns on the floor where the barrel was, not on an object.
		Assert.True(first.noObject);

		Program.Command("wait 260");
		Assert.NotNull(chair.fire);
		Assert.Contains(gc.firesList, f => f.burningObject == gc.tileInfo.wallObjects[10, 8]);

		Program.Command("wait 600");
		Assert.True(chair.destroyed);
		Assert.False(IsWall(gc, 10, 8));
		// Unity's overloaded == makes a destroyed Fire compare equal to null, so this shows the
		// first fire has burnt out.
		Assert.True(first == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AFireBurnsAnAgentOnceAsItTouchesAndPushesItAway()
	{
		GameController gc = StartGame();
		Agent cop = Spawn<Agent>("Cop");
		Vector3 before = cop.tr.position, firePos = before + new Vector3(0.3f, 0f, 0f);
		// The fire is 0.3 to the Cop's right, and the player stands 0.64 below the fire.
		gc.playerAgent.tr.position = firePos + new Vector3(0f, -0.64f, 0f);
		gc.spawnerMain.SpawnFire(null, firePos);
		Host.Step(30);
		// Over 30 steps the Cop takes exactly 10 damage, only once.
		Assert.Equal(cop.healthMax - 10, cop.health);
		// The Cop is pushed to a lower x, away from the fire on its right.
		Assert.True(cop.tr.position.x < before.x);
		// A tile away is not touching.
		Assert.Equal(gc.playerAgent.healthMax, gc.playerAgent.health);
	}

	[Fact]
	public void AFlamethrowerSetsAlightTheChairItSpraysThrough()
	{
		GameController gc = StartGame();
		Chair chair = Spawn<Chair>("Chair");
		Arm(gc, "Flamethrower", 100);

		Program.Command("attack Chair");

		Assert.NotNull(chair.fire);
		Assert.Same(chair.gameObject, chair.fire.burningObject);
		// Sprayed on, it keeps the one fire; so does a wall.
		Program.Command("key Attack 30");
		// With the predicate, Single demands exactly one fire on the chair after 30 more steps of
		// spraying.
		Assert.Single(gc.firesList, f => f.burningObject == chair.gameObject);
		GameObject wall = gc.tileInfo.wallObjects[10, 8];
		Vector3 below = gc.tileInfo.TilePosition(10, 6);
		// The player moves to tile (10,6) and aims at the wall at (10,8) before spraying it.
		Program.Command("go " + below.x + " " + below.y);
		Input.SetMousePosition(gc.playerAgent.agentCamera.actualCamera.ScreenCamera.WorldToScreenPoint(wall.transform.position));
		Program.Command("key Attack 30");
		Assert.Single(gc.firesList, f => f.burningObject == wall);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AThrownRockHurtsTheAgentItHitsAndBreaksAnObject()
	{
		GameController gc = StartGame();
		Agent cop = Spawn<Agent>("Cop");
		FlamingBarrel barrel = Spawn<FlamingBarrel>("FlamingBarrel");
		Arm(gc, "Rock", 5);

		Program.Command("attack FlamingBarrel");
		Assert.True(barrel.destroyed || barrel.destroying);
		// Throwing one rock takes the stack from 5 to 4. The thrown rock becomes its own item,
		// holding a count of 1.
		Assert.Equal(4, gc.playerAgent.inventory.FindItem("Rock").invItemCount);
		Item rock = gc.itemList.Last(i => i != null && i.invItem.invItemName == "Rock");
		Assert.Equal(1, rock.invItem.invItemCount);

		// Throwing the rock did the thrower no harm.
		Assert.Equal(gc.playerAgent.healthMax, gc.playerAgent.health);

		Program.Command("wait 30");
		Program.Command("attack Cop");
		// A rock that hits the Cop costs it 10 health.
		Assert.Equal(cop.healthMax - 10, cop.health);

		// Once it lies still, the rock hurts no one who comes to it.
		Agent passer = Spawn<Agent>("Cop2");
		// The passer is placed on the newest rock in the list.
		passer.tr.position = gc.itemList.Last(i => i != null && i.invItem.invItemName == "Rock").tr.position;
		Host.Step(5);
		Assert.Equal(passer.healthMax, passer.health);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABananaPeelTripsWhoStepsOnItUnlessTheyAvoidFloorHazards()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		Item careful = Spawn<Item>("BananaPeel");
		player.statusEffects.AddTrait("DontTriggerFloorHazards");
		careful.tr.position = player.tr.position;
		// With the trait, standing on the peel does not trip the player.
		Host.Step(5);
		Assert.False(player.tripped);

		player.statusEffects.RemoveTrait("DontTriggerFloorHazards");
		Item peel = Spawn<Item>("BananaPeel");
		// The first peel is moved 5 units away, so only the new one lies under the player.
		careful.tr.position += new Vector3(5f, 0f, 0f);
		peel.tr.position = player.tr.position;
		Host.Step(5);
		Assert.True(player.tripped);

		Program.Command("wait 100");
		// After 100 steps the fall has cost 5 health and the player is on their feet again.
		Assert.Equal(player.healthMax - 5, player.health);
		Assert.False(player.tripped);
	}

	[Fact]
	public void AGiantBreaksTheWallItTouchesWhereANormalAgentDoesNot()
	{
		GameController gc = StartGame();
		Agent player = gc.playerAgent;
		// The player is nudged 0.2 up from tile (10,7) toward the wall at (10,8). At normal size,
		// touching the wall leaves it standing.
		player.tr.position = gc.tileInfo.TilePosition(10, 7) + new Vector3(0f, 0.2f, 0f);
		Host.Step(5);
		Assert.True(IsWall(gc, 10, 8));

		Program.Command("give Giantizer");
		Program.Command("use Giantizer");
		Assert.True(player.statusEffects.hasStatusEffect("Giant"));
		// Five steps after growing into a Giant, the same contact breaks the wall.
		Host.Step(5);

		Assert.False(IsWall(gc, 10, 8));
		Assert.Empty(Host.Errors);
	}

	// A body knocked through an owned wood wall breaks it, and the owners' people who see it turn hostile.
	[Fact]
	public void ABodyKnockedThroughAnOwnedWallAngersTheWallsOwners()
	{
		GameController gc = StartGame();
		TileInfo tiles = gc.tileInfo;
		// The wall tile is made Wood, so Wood's speed threshold applies to it.
		tiles.tileArray[10, 8].wallMaterial = "Wood";
		Agent body = gc.spawnerMain.SpawnAgent(tiles.TilePosition(11, 6), null, "Hobo");
		Agent owner = gc.spawnerMain.SpawnAgent(tiles.TilePosition(9, 9), null, "Worker"); // indoors, so one of the house owners' people
		Collider2D wall = tiles.wallObjects[10, 8].GetComponent<Collider2D>();
		// Within a frame, as the raycast meets the wall, at a speed above Wood's 17.
		IEnumerator KnockThrough()
		{
			yield return null;
			body.rb.velocity = new Vector2(0f, 20f);
			body.GetComponentInChildren<WallDestroyDetector>().collided(wall, true);
		}
		// The coroutine is started on the GameController, and the two steps let it run past its
		// yield.
		gc.StartCoroutine(KnockThrough());
		Host.Step(2);

		Assert.False(IsWall(gc, 10, 8));
		// Seeing the wall broken, the owner's worker turns Hateful toward the body.
		Assert.Equal("Hateful", owner.relationships.GetRel(body));
	}

	[Fact]
	public void TheLineOfSightListsAgentsInFrontButNotBehindAWall()
	{
		GameController gc = StartGame();
		Agent ahead = Spawn<Agent>("Cop");
		Agent walledOff = gc.spawnerMain.SpawnAgent(gc.tileInfo.TilePosition(6, 11), null, "Cop");
		LineOfSight sight = gc.playerAgent.GetComponentInChildren<LineOfSight>();
		Host.Step(5);

		// The Cop spawned in front is listed after five steps.
		Assert.Contains(ahead.gameObject, sight.LOSList);

		// The player is turned 90 degrees about z before the check that the Cop at (6,11) is not
		// listed.
		gc.playerAgent.tr.rotation = Quaternion.Euler(0f, 0f, 90f);
		Host.Step(5);
		Assert.DoesNotContain(walledOff.gameObject, sight.LOSList);
	}

	// Shotgun pellets knock a hobo toward the start house's corner: it stops at the wall, where the shots still reach it.
	[Fact]
	public void AnAgentKnockedBackStopsAtAWallAndIsShotDeadThere()
	{
		GameController gc = StartGame();
		Program.Command("go 5.12 4.2");
		Agent hobo = Spawn<Agent>("Hobo");
		Program.Command("go 7.5 2.9");
		Arm(gc, "Shotgun", 50);
		// Up to 12 shots are fired, stopping early once the hobo is dead.
		for (int shots = 0; shots < 12 && !hobo.dead; shots++)
		{
			Program.Command("attack Hobo");
			// After each shot, no Wall collider lies within 0.23 of the hobo, so the knockback
			// never pushes it into the wall.
			Assert.DoesNotContain(Physics2D.OverlapCircleAll(hobo.tr.position, 0.23f), c => c.CompareTag("Wall"));
		}
		Assert.True(hobo.dead);
	}
}
