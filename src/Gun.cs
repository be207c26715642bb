/*
 * Runs an agent's ranged weapon: it aims the gun sprite, spawns bullets with accuracy and tracking
 * rolls, spends ammo, sets the weapon cooldown, and drives item throwing and item targeting from
 * the same attack input. Each frame Update reads player input, or for non-player agents their
 * brain goal, and calls CheckAttack. CheckAttack checks GUI state, cooldown and pause, then calls
 * Shoot or throws the weapon; Shoot applies per-weapon effects and calls spawnBullet. LateUpdate
 * aims the visible gun and sets its depth against the agent sprite. The gun stays visible for a
 * countdown after each shot, and ShowGun and HideGun swap between the gun-holding arms and the
 * body's own arms.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Gun : MonoBehaviour {
	
	public Bullet bulletPrefab;
	GameController gc;
	public Agent agent;
	
	public Transform tr;
	public GameObject go;
	public Movement movement;
	
	public MeshRenderer meshRenderer;
	public MeshRenderer meshRendererArm1;
	public MeshRenderer meshRendererArm2;
	
	public tk2dSprite gunSprite;
	public tk2dSprite arm1Sprite;
	public tk2dSprite arm2Sprite;
	
	public Renderer gunSpriteRenderer;
	public Renderer arm1SpriteRenderer;
	public Renderer arm2SpriteRenderer;
	
	public Material gunOff;
	public Material arm1Off;
	public Material arm2Off;
	
	public Material gunLightUp;
	public Material arm1LightUp;
	public Material arm2LightUp;
	
	public Transform arm1Tr;
	public Transform arm2Tr;
	
	public MainGUI mainGUI;
	public WorldSpaceGUI worldSpaceGUI;
	
	public Animator gunAnim;
	public Animator gunContainerAnim;
	
	public Transform gunContainerTr;
	public Movement gunContainerMovement;
	
	public GameObject thrownItemTarget;
	public Transform thrownItemTargetTr;
	public Movement thrownItemTargetMovement;
	
	/// <summary>
	/// Seconds left before Update hides the gun; ShowGun sets it to 4 and HideGun to 0.
	/// </summary>
	public float visibleTime;
	/// <summary>
	/// Weapon that was equipped when the gun was last shown. If the equipped weapon differs, Update
	/// hides the gun, and null lets non-player agents show it again.
	/// </summary>
	public InvItem visibleGun;
	
	/// <summary>
	/// When true, the next attack press skips the melee check once; Update clears it after any
	/// attack.
	/// </summary>
	public bool justSwitchedWeapon;
	/// <summary>
	/// Set on a press with a rapid-fire weapon; while it stays true, holding the button keeps
	/// firing. Cleared on release or by a special ability press.
	/// </summary>
	public bool holdingAttack;
	
	/// <summary>
	/// Seconds since the last continuous-fire shot, counted up by Update until it passes 5;
	/// StartedFire reads it to tell whether firing has stopped.
	/// </summary>
	public float timeSinceLastExtendedFire;
	
	/// <summary>
	/// Set true on every shot and cleared only by stopShootAnim.
	/// </summary>
	public bool shootAnimPlaying;
	
	void Awake () {
		
		gc = GameController.gameController;
		
		// The agent sits four levels above this object and the gun container two levels above;
		// both lookups depend on that hierarchy.
		agent = transform.parent.transform.parent.transform.parent.transform.parent.GetComponent<Agent>();
		tr = transform;
		go = gameObject;
		movement = GetComponent<Movement>();
		
		gunAnim = GetComponent<Animator>();
		
		// Child order is fixed: child 0 is the gun sprite, 1 and 2 are the two arms.
		meshRenderer = tr.GetChild(0).GetComponent<MeshRenderer>();
		meshRendererArm1 = tr.GetChild(1).GetComponent<MeshRenderer>();
		meshRendererArm2 = tr.GetChild(2).GetComponent<MeshRenderer>();
		gunSprite = tr.GetChild(0).GetComponent<tk2dSprite>();
		arm1Sprite = tr.GetChild(1).GetComponent<tk2dSprite>();
		arm2Sprite = tr.GetChild(2).GetComponent<tk2dSprite>();
		gunSpriteRenderer = gunSprite.GetComponent<Renderer>();
		arm1SpriteRenderer = arm1Sprite.GetComponent<Renderer>();
		arm2SpriteRenderer = arm2Sprite.GetComponent<Renderer>();
		arm1Tr = arm1Sprite.transform;
		arm2Tr = arm2Sprite.transform;
		
		gunContainerAnim = tr.parent.transform.parent.GetComponent<Animator>();
		
		gunContainerTr = tr.parent.transform.parent.transform;
		gunContainerMovement = tr.parent.transform.parent.GetComponent<Movement>();
		
		// Only keyboard players get the throw reticle; for others it stays null, which Update
		// checks before using it.
		if (agent.controllerTypeSpecific == "Keyboard") {
			thrownItemTarget = agent.worldSpaceGUI.transform.FindChild ("Scaler").transform.FindChild("ThrownItemTarget").gameObject;
			thrownItemTargetTr = thrownItemTarget.transform;
			thrownItemTargetMovement = thrownItemTarget.GetComponent<Movement>();
		}
		
	}

	void Start () {
		
		mainGUI = agent.mainGUI;
		worldSpaceGUI = agent.worldSpaceGUI;
		
		// Both gun arms are tinted to the agent's skin color.
		arm1Sprite.color = agent.agentHitboxScript.skinColor;
		arm2Sprite.color = agent.agentHitboxScript.skinColor;
		
		// Starts hidden so the body's own arms show until the first shot.
		HideGun ();
		
		
		// Whichever Gun starts first builds the shared gun materials, and the flag on spawnerMain
		// makes later guns reuse them. The "off" materials are the spawner's agent and item
		// materials themselves, so setting their shader changes those shared materials. The
		// light-up materials are separate copies given the light-up shader.
		if (gc.spawnerMain.setGunMaterials == false) {
			gc.spawnerMain.setGunMaterials = true;
			
			gc.spawnerMain.gunArm1Off = gc.spawnerMain.agentsMaterial;
			gc.spawnerMain.gunArm2Off = gc.spawnerMain.agentsMaterial;
			gc.spawnerMain.gunOff = gc.spawnerMain.itemsMaterial;
			
			gc.spawnerMain.gunArm1Off.shader = agent.defaultShader;
			gc.spawnerMain.gunArm2Off.shader = agent.defaultShader;
			gc.spawnerMain.gunOff.shader = agent.defaultShader;
			
			gc.spawnerMain.gunArm1LightUp = (Material) Instantiate (gc.spawnerMain.gunArm1Off);
			gc.spawnerMain.gunArm1LightUp.shader = gc.lightUpShader;
			
			gc.spawnerMain.gunArm2LightUp = (Material) Instantiate (gc.spawnerMain.gunArm2Off);
			gc.spawnerMain.gunArm2LightUp.shader = gc.lightUpShader;
			
			gc.spawnerMain.gunLightUp = (Material) Instantiate (gc.spawnerMain.gunOff);
			gc.spawnerMain.gunLightUp.shader = gc.lightUpShader;
		}
		
		// Every gun ends up holding references to the same shared materials.
		arm1Off = gc.spawnerMain.gunArm1Off;
		arm2Off = gc.spawnerMain.gunArm2Off;
		gunOff = gc.spawnerMain.gunOff;
		
		arm1LightUp = gc.spawnerMain.gunArm1LightUp;
		arm2LightUp = gc.spawnerMain.gunArm2LightUp;
		gunLightUp = gc.spawnerMain.gunLightUp;
		
	}
	
	/// <summary>
	/// Spawns one bullet, or three for "Shotgun", then aims each one and moves it forward. It
	/// returns the last bullet spawned, so for a shotgun only the third pellet comes back. myWeapon
	/// must be non-null because its contents are read for every bullet.
	/// </summary>
	Bullet spawnBullet (string bulletType, InvItem myWeapon) {
		
		int numBullets;
		
		switch (bulletType) {
			case "Shotgun":
				numBullets = 3;
				break;
			default:
				numBullets = 1;
				break;
		}
		
		Bullet newBullet = null;
		PlayfieldObject target = null;
		
		bool firstBullet = false;
		
		// 999 marks that no miss offset has been chosen yet for non-player shots.
		float angle = 999f;
		
		for (int i=0; i<numBullets; i++) {
			newBullet = gc.spawnerMain.SpawnBullet(tr.position, bulletType, agent);
			
			newBullet.gun = myWeapon;
			
			int myBonus = 0;
			
			// An AccuracyMod in the weapon adds one point to the tracking chance and narrows the
			// random spread.
			if (myWeapon.contents.Contains ("AccuracyMod")) {
				myBonus++;
			}
			
			// Player path: the bullet is aimed at the mouse, at a locked target, or along the
			// stick.
			if (agent.isPlayer > 0 && ! agent.outOfControl) {
				agent.agentSpriteTransform.rotation = Quaternion.identity;
				
				//if player
				if (agent.controllerType == "Keyboard") {
					newBullet.movement.RotateToMouse (agent.agentCamera.actualCamera);
				} else {
					if (agent.target.AttackTowardTarget()) {
						newBullet.tr.rotation = Quaternion.Euler (0, 0, agent.target.transform.eulerAngles.z);
					} else {
						// FindWeaponAngleGamepad returns the facing angle, and the bullet's
						// rotation is 90 degrees less than that.
						newBullet.tr.rotation = Quaternion.Euler (0, 0, FindWeaponAngleGamepad () - 90f);
					}	
				}	
				
				//tracking
				if (gc.percentChance((agent.accuracyStatMod+1+myBonus) * 25) && i == 0) {
					target = agent.movement.FindAimTarget();
				}
			
				if (target != null) {
					newBullet.movement.AutoAim(agent, target, newBullet);
				}
		
			} else {
				
				// Non-player path: the bullet faces the opponent if there is one, otherwise the
				// agent's own facing.
				if (agent.opponent != null) {
					newBullet.movement.RotateToObjectOffset (agent.opponent.go);
					
					//shooting harder to shoot enemies is harder to hit
					if (agent.opponent.isPlayer > 0 && agent.opponent.statusEffects.hasTrait ("HardToShoot")) {
						// A player opponent with HardToShoot lowers this shooter's bonus by 2,
						// which cuts both the tracking chance and the accuracy.
						myBonus-=2;
					}
					
				} else {
					newBullet.movement.RotateToAngleTransform (agent.tr.eulerAngles.z);
				}
				
				
				//tracking
				if (gc.percentChance(Mathf.Clamp(agent.accuracyStatMod + 1 + myBonus, 1, 10) * 25) && i == 0 || agent.accuracyStatMod == 90) {
					firstBullet = true;
				}
				
				// When the roll fails, the first bullet is auto-aimed at the opponent and then
				// turned aside by an offset picked once, on a random side. Later pellets add that
				// same offset to their own rotation without calling AutoAim again.
				if (! firstBullet) {
					if (angle == 999f) {
						
						if (agent.opponent != null) {
							newBullet.movement.AutoAim(agent, agent.opponent, newBullet);
						}
				
						if (gc.percentChance (50)) {
							angle = Random.Range (-10, -20);
						} else {
							angle = Random.Range (10, 20);
						}
					}
					
					newBullet.movement.RotateToAngleTransform (newBullet.transform.eulerAngles.z + angle);
				}
			}
			
			float myBulletAngle = newBullet.tr.eulerAngles.z;
			
			//inaccuracy
			float inaccuracy = (4 - (agent.accuracyStatMod + 1 + myBonus)) * 4;
			myBulletAngle += Random.Range (-inaccuracy, inaccuracy);
			
			// Robot agents and agents with the Accurate trait discard the spread roll.
			if (agent.agentName == "Robot") {
				myBulletAngle = newBullet.tr.eulerAngles.z;
			}
			
			if (agent.statusEffects.hasTrait ("Accurate") == true) {
				myBulletAngle = newBullet.tr.eulerAngles.z;
			}
			
			// Shotgun pellets ignore the accuracy spread and use a fixed fan instead: pellet 0
			// stays near center, pellet 1 turns negative and pellet 2 turns positive. Integer
			// Random.Range excludes its upper bound, so pellet 0 gets −2 to 1 degrees.
			if (bulletType == "Shotgun") {
				float newAngle = newBullet.tr.eulerAngles.z;
				
				if (i == 0) {
					newAngle += Random.Range (-2, 2); 
				} else if (i == 1) {
					newAngle += Random.Range (-4, -2);
				} else if (i == 2) {
					newAngle += Random.Range (2, 4);
				}
				
				newBullet.movement.RotateToAngleTransform (newAngle);
			} else {
				newBullet.movement.RotateToAngleTransform (myBulletAngle);
			}
			
			//moving forward
			
			newBullet.movement.MoveForwardTransform (0.32f);
		}
		
		// Shoot uses the return value only for fire and ghost blaster bullets.
		return newBullet;
		
	}
	
	/// <summary>
	/// Takes ammo from the weapon. At zero or below it shows an out-of-ammo message, plays a sound
	/// and has the inventory pick another weapon; on tutorial levels it also calls the tutorial
	/// hook.
	/// </summary>
	public void SubtractBullets(int numBullets, InvItem myWeapon) {
		
		myWeapon.invItemCount -= numBullets;
		
	    if(myWeapon.invItemCount <= 0) {
			
			gc.spawnerMain.SpawnStatusText (agent, "OutOfAmmo", myWeapon.invItemRealName);
			gc.audioHandler.Play (agent, "AmmoOut");
			
			agent.inventory.ChooseWeapon();
			
			if (gc.levelType == "Tutorial") {
				gc.tutorial.OutOfBullets ();
			}
		}
	}
	
	/// <summary>
	/// Update counts the cooldown down, and CheckAttack, ThrowItem and TargetObject all wait until
	/// it reaches zero.
	/// </summary>
	public void SetWeaponCooldown (float cooldownTime) {
		
		agent.weaponCooldown = cooldownTime;
		
	}
	
	/// <summary>
	/// Maps FindAngle8Dir's compass name to the animator's "Dir" value. SE is 1, then E, NE, N, NW,
	/// W and SW count up to 7, and S is 8; any other string gives 0.
	/// </summary>
	public int GetAimAngleNumber (float myAngle) {
		
		string myAngleString = movement.FindAngle8Dir (myAngle);
		int myNumber = 0;
		
		switch (myAngleString) {
			case "S":
				myNumber = 8;
				break;
			case "SE":
				myNumber = 1;
				break;
			case "E":
				myNumber = 2;
				break;
			case "NE":
				myNumber = 3;
				break;
			case "N":
				myNumber = 4;
				break;
			case "NW":
				myNumber = 5;
				break;
			case "W":
				myNumber = 6;
				break;
			case "SW":
				myNumber = 7;
				break;
		}
		
		return myNumber;
	}
	
	 /// <summary>
	 /// Points the gun container in the aim direction, sets the animator's Dir value, and mirrors
	 /// the container when it points left. LateUpdate calls it only while the gun is visible.
	 /// </summary>
	 public void AimGun ()
	{
		InvItem myWeapon = agent.inventory.equippedWeapon;
		
		if (agent.isPlayer > 0 && ! agent.outOfControl) {
			agent.agentSpriteTransform.rotation = Quaternion.identity;
			
			//aims gun at target
			if (agent.controllerType == "Keyboard") {
				gunContainerMovement.RotateToMouse(agent.agentCamera.actualCamera);
			} else {
				// With a locked gamepad target, the body also turns to face it, 90 degrees off the
				// container's angle.
				if (agent.target.AttackTowardTarget()) {
					gunContainerTr.rotation = Quaternion.Euler (0, 0, agent.target.transform.eulerAngles.z);
					
					agent.tr.eulerAngles = new Vector3 (0, 0, gunContainerTr.eulerAngles.z + 90);
					agent.agentSpriteTransform.rotation = Quaternion.identity;
				}  else {
					gunContainerTr.rotation = Quaternion.Euler (0, 0, agent.tr.eulerAngles.z - 90f);
				}
			}
			
			// The container angle is the gun's angle plus 90, wrapped once into 0–360: a gun at
			// 300° gives 390, which becomes 30. The agent's body then rotates to that same angle.
			float myAngle = tr.eulerAngles.z + 90;
			
			if (myAngle >= 360) {
				myAngle -= 360;
			}
			
			int animNumber = GetAimAngleNumber (myAngle);
			
			gunAnim.SetInteger ("Dir", animNumber);
			
			gunContainerTr.rotation = Quaternion.Euler (0, 0, myAngle);
			agent.movement.RotateToAngle(gunContainerTr.eulerAngles.z);
			
		} else {
			
			// Non-player agents that are out of ammo switch weapons here, because Shoot does
			// nothing for them when empty.
			if (myWeapon.invItemCount <= 0) {
				gc.audioHandler.Play (agent, "AmmoOut");
				agent.inventory.ChooseWeapon ();
			} else {
				if (! agent.dead) {
				
					// A fleeing agent that is in gun range and can see its opponent aims back at
					// the opponent; otherwise the gun follows its facing. Goals must not be empty
					// at this point.
					if (agent.brain.Goals[0].goalName == "Flee" && agent.combat.inGunRange == true && agent.combat.canSee == true) {
						gunContainerMovement.RotateToObject (agent.opponent.gameObject);
					} else {
						gunContainerMovement.RotateToAngleTransform (agent.tr.eulerAngles.z);
					}
				}
				
				int animNumber = GetAimAngleNumber (tr.eulerAngles.z);
			
				gunAnim.SetInteger ("Dir", animNumber);
			}
		}
		
		// Between 91° and 271° the gun points into the left half, so the container is flipped
		// vertically to keep the sprite upright.
		if (gunContainerTr.eulerAngles.z > 91 && gunContainerTr.eulerAngles.z < 271) {
			gunContainerTr.localScale = new Vector3(1, -1, 1);
		} else {
			gunContainerTr.localScale = new Vector3(1, 1, 1);
		}
		
		// An agent sprite scale near 0.66 marks a shrunken agent, and the gun is scaled by the
		// melee's diminutive scale to match.
		if (agent.agentSpriteTransform.localScale.x > 0.65f && agent.agentSpriteTransform.localScale.x < 0.67f) {
			gunContainerTr.localScale = new Vector3(gunContainerTr.localScale.x * agent.melee.diminutiveScale.x, gunContainerTr.localScale.y * agent.melee.diminutiveScale.y, 1);
		}
	}
	
	/// <summary>
	/// Fires the equipped weapon or the special ability. The gun is shown and the per-weapon case
	/// runs only when ammo remains. A player with no ammo hears the empty sound and switches weapon
	/// instead.
	/// </summary>
	public void Shoot (bool specialAbility) {

		InvItem myWeapon;
		
		if (specialAbility) {
			myWeapon = agent.inventory.equippedSpecialAbility;
		} else {
			myWeapon = agent.inventory.equippedWeapon;
		}
		
		bool bulletsSpawned = false;
		
		if (myWeapon.invItemCount > 0) {
			bulletsSpawned = true;
		} else if (agent.isPlayer > 0) {
			gc.audioHandler.Play(agent, "AmmoOut");
			
			agent.inventory.ChooseWeapon ();
			
			Debug.Log ("Out of Ammo");
		}
		
		if (bulletsSpawned) {
			
			ShowGun ();
			
			// Most cases share the same steps: spawn, danger marker, cooldown, one ammo spent,
			// noise unless the weapon holds a Silencer, screen shake for players, sound and
			// vibration. TranquilizerGun skips the danger marker and the noise. RocketLauncherInf
			// skips the danger marker and vibration and has a 2.2 second cooldown. An unlisted
			// name spawns nothing and spends no ammo, but still plays the shoot animation.
			switch (myWeapon.invItemName) {
				case "Pistol":
					spawnBullet ("Normal", myWeapon);
					gc.spawnerMain.SpawnDanger(agent, "Minor", "Huge");
					
					SetWeaponCooldown (0.09f);
					SubtractBullets (1, myWeapon);
					
					if (! myWeapon.contents.Contains ("Silencer")) {
						gc.spawnerMain.SpawnNoise (agent.tr.position, 2, null, null, agent);
					}
					
					if (agent.isPlayer > 0) {
						gc.ScreenBump (2f, 10, agent);
					}
					
					gc.audioHandler.Play (agent, "PistolFire");
					gc.playerControl.Vibrate (agent.isPlayer, 0.1f, 0.075f);
					break;
				
				case "Shotgun":
					spawnBullet ("Shotgun", myWeapon);
					gc.spawnerMain.SpawnDanger(agent, "Minor", "Huge");
					
					SetWeaponCooldown (0.39f);
					SubtractBullets (1, myWeapon);
					
					if (! myWeapon.contents.Contains ("Silencer")) {
						gc.spawnerMain.SpawnNoise (agent.tr.position, 2, null, null, agent);
					}
					
					if (agent.isPlayer > 0) {
						gc.ScreenBump (2f, 20, agent);
					}
					
					gc.audioHandler.Play (agent, "ShotgunFire");
					gc.playerControl.Vibrate (agent.isPlayer, 0.15f, 0.2f);
					
					break;
					
				case "MachineGun":
					spawnBullet ("Normal", myWeapon);
					gc.spawnerMain.SpawnDanger(agent, "Minor", "Huge");
					
					SetWeaponCooldown (0.09f);
					SubtractBullets (1, myWeapon);
					
					if (! myWeapon.contents.Contains ("Silencer")) {
						gc.spawnerMain.SpawnNoise (agent.tr.position, 2, null, null, agent);
					}
					
					if (agent.isPlayer > 0) {
						gc.ScreenBump (2f, 10, agent);
					}
					
					gc.audioHandler.Play (agent, "MachineGunFire");
					gc.playerControl.Vibrate (agent.isPlayer, 0.1f, 0.075f);
					break;
					
				case "Flamethrower":
					
					Bullet fireBullet = spawnBullet ("Fire", myWeapon);
					gc.spawnerMain.SpawnDanger(agent, "Minor", "Huge");
					
					SetWeaponCooldown (0.05f);
					SubtractBullets (1, myWeapon);
					
					if (! myWeapon.contents.Contains ("Silencer")) {
						gc.spawnerMain.SpawnNoise (agent.tr.position, 2, null, null, agent);
					}
					
					if (agent.isPlayer > 0) {
						gc.ScreenBump (2f, 10, agent);
					}
					
					float volume = 1;
					
					if (gc.debugMode) {
						volume *= 0.8f;
					} else {
						volume *= gc.SFXVolume / 100f;
					}
					
					// Continuous-fire sound: the end clip is cut, and the start clip plays only
					// when neither it nor the loop is already playing, so held fire doesn't
					// restart it.
					if (gc.audioHandler.IsPlaying (agent, "FlamethrowerEnd")) {
						gc.audioHandler.Stop (agent, "FlamethrowerEnd");
					}
					
					if (! gc.audioHandler.IsPlaying (agent, "FlamethrowerFire") && ! gc.audioHandler.IsPlaying (agent, "FlamethrowerLoop")) {
						gc.audioHandler.Play (agent, "FlamethrowerFire");
					}
					
					// Each shot restarts the fade check in StartedFire.
					StartCoroutine (StartedFire (fireBullet));
					
					gc.playerControl.Vibrate (agent.isPlayer, 0.1f, 0.075f);
					break;
					
				case "GhostBlaster":
					
					Bullet beam = null;
					
					// An agent keeps at most one ghost blaster beam. An existing beam is kept
					// alive by resetting its launch time, and a new one is spawned only when none
					// is found.
					for (int i=0; i<gc.bulletList.Count; i++) {
						if (gc.bulletList[i].bulletType == "GhostBlaster" && gc.bulletList[i].agent == agent) {
							gc.bulletList[i].timeSinceLaunch = 0;
							beam = gc.bulletList[i];
							break;
						}
					}
					
					if (beam == null) {
						beam = spawnBullet ("GhostBlaster", myWeapon);
					}
					
					gc.spawnerMain.SpawnDanger(agent, "Minor", "Huge");
					
					SetWeaponCooldown (0.05f);
					SubtractBullets (1, myWeapon);
					
					if (! myWeapon.contents.Contains ("Silencer")) {
						gc.spawnerMain.SpawnNoise (agent.tr.position, 2, null, null, agent);
					}
					
					if (agent.isPlayer > 0) {
						gc.ScreenBump (2f, 10, agent);
					}
					
					if (gc.audioHandler.IsPlaying (agent, "GhostGibberEnd")) {
						gc.audioHandler.Stop (agent, "GhostGibberEnd");
					}
					
					if (! gc.audioHandler.IsPlaying (agent, "GhostGibberFire") && ! gc.audioHandler.IsPlaying (agent, "GhostGibberLoop")) {
						gc.audioHandler.Play (agent, "GhostGibberFire");
					}
					
					StartCoroutine (StartedFire (beam));
					
					gc.playerControl.Vibrate (agent.isPlayer, 0.1f, 0.075f);
					break;
					
				case "RocketLauncher":
					spawnBullet ("Rocket", myWeapon);
					gc.spawnerMain.SpawnLightTemp(tr.position, null, "GunFlash");
					gc.spawnerMain.SpawnDanger(agent, "Minor", "Huge");
					
					SetWeaponCooldown (0.39f);
					SubtractBullets (1, myWeapon);
					
					if (! myWeapon.contents.Contains ("Silencer")) {
						gc.spawnerMain.SpawnNoise (agent.tr.position, 2, null, null, agent);
					}
					
					if (agent.isPlayer > 0) {
						gc.ScreenBump (2f, 30, agent);
					}
					
					gc.audioHandler.Play (agent, "RocketLauncherFire");
					gc.playerControl.Vibrate (agent.isPlayer, 0.25f, 0.2f);
					break;
					
				case "RocketLauncherInf":
					spawnBullet ("Rocket", myWeapon);
					gc.spawnerMain.SpawnLightTemp(tr.position, null, "GunFlash");
					
					SetWeaponCooldown (2.2f);
					SubtractBullets (1, myWeapon);
					
					if (! myWeapon.contents.Contains ("Silencer")) {
						gc.spawnerMain.SpawnNoise (agent.tr.position, 2, null, null, agent);
					}
					
					if (agent.isPlayer > 0) {
						gc.ScreenBump (2f, 30, agent);
					}
					
					gc.audioHandler.Play (agent, "RocketLauncherFire");
					break;
				
				case "TranquilizerGun":
					spawnBullet ("Tranquilizer", myWeapon);
					
					SetWeaponCooldown (0.39f);
					SubtractBullets (1, myWeapon);
					
					if (agent.isPlayer > 0) {
						gc.ScreenBump (2f, 10, agent);
					}
					
					gc.audioHandler.Play (agent, "TranquilizerFire");
					gc.playerControl.Vibrate (agent.isPlayer, 0.1f, 0.075f);
					break;
					
				case "ShrinkRay":
					spawnBullet ("Shrink", myWeapon);
					gc.spawnerMain.SpawnDanger(agent, "Minor", "Huge");
					
					SetWeaponCooldown (0.39f);
					SubtractBullets (1, myWeapon);
					
					if (! myWeapon.contents.Contains ("Silencer")) {
						gc.spawnerMain.SpawnNoise (agent.tr.position, 2, null, null, agent);
					}
					
					if (agent.isPlayer > 0) {
						gc.ScreenBump (2f, 20, agent);
					}
					
					gc.audioHandler.Play (agent, "ShrinkRayFire");
					gc.playerControl.Vibrate (agent.isPlayer, 0.15f, 0.2f);
					break;
					
				case "FreezeRay":
					spawnBullet ("FreezeRay", myWeapon);
					gc.spawnerMain.SpawnDanger(agent, "Minor", "Huge");
					
					SetWeaponCooldown (0.39f);
					SubtractBullets (1, myWeapon);
					
					if (! myWeapon.contents.Contains ("Silencer")) {
						gc.spawnerMain.SpawnNoise (agent.tr.position, 2, null, null, agent);
					}
					
					if (agent.isPlayer > 0) {
						gc.ScreenBump (2f, 20, agent);
					}
					
					gc.audioHandler.Play (agent, "FreezeRayFire");
					gc.playerControl.Vibrate (agent.isPlayer, 0.15f, 0.2f);
					break;
			}

			gunContainerAnim.Play (string.Empty);
			gunContainerAnim.Play ("Gun-Shoot");
			shootAnimPlaying = true;
			
			//gun knockback push back
			if (agent.statusEffects.hasTrait ("GunKnockback")) {
				// GunKnockback pushes the shooter with force 300 on every shot.
				agent.movement.KnockBack(go, 300f);
			}
			
			if (agent.isPlayer > 0) {
				gc.stats.gunsUsed[agent.isPlayer] = true;
			}
		}
	}
	
	/// <summary>
	/// Detects the end of continuous fire. Each shot resets the timer, which Update counts up.
	/// After 0.15 s, if more than 0.1 s has passed since the latest reset, no newer shot came and
	/// the fire and loop sounds fade. For example, shots every 0.05 s keep the timer under 0.1,
	/// while releasing lets the last check see about 0.15 and fade. The flamethrower and ghost
	/// blaster sounds both fade either way.
	/// </summary>
	public IEnumerator StartedFire (Bullet myBullet) {
		timeSinceLastExtendedFire = 0;
		yield return new WaitForSeconds (0.15f);
		
		if (timeSinceLastExtendedFire > 0.1f) {
			gc.audioHandler.Fade (agent, "FlamethrowerFire");
			gc.audioHandler.Fade (agent, "FlamethrowerLoop");
			
			gc.audioHandler.Fade (agent, "GhostGibberFire");
			gc.audioHandler.Fade (agent, "GhostGibberLoop");
		}
	}
	
	public void stopShootAnim () {
		shootAnimPlaying = false;
	}
	
	/// <summary>
	/// The gun sprite comes from the equipped weapon's name even when a special ability fires. The
	/// body's own arms are hidden while the gun arms show.
	/// </summary>
	public void ShowGun () {
		
		meshRenderer.enabled = true;
		meshRendererArm1.enabled = true;
		meshRendererArm2.enabled = true;
		
		agent.agentHitboxScript.arm1.GetComponent<Renderer>().enabled = false;
		agent.agentHitboxScript.arm2.GetComponent<Renderer>().enabled = false;
		
		gunSprite.SetSprite(gunSprite.GetSpriteIdByName (agent.inventory.equippedWeapon.invItemName));
		
		// Keeps the gun visible for 4 seconds; each shot resets this.
		visibleTime = 4;
		
		visibleGun = agent.inventory.equippedWeapon;
	}
	
	public void HideGun () {
		
		meshRenderer.enabled = false;
		meshRendererArm1.enabled = false;
		meshRendererArm2.enabled = false;
		
		agent.agentHitboxScript.arm1.GetComponent<Renderer>().enabled = true;
		agent.agentHitboxScript.arm2.GetComponent<Renderer>().enabled = true;
		
		visibleTime = 0;
		visibleGun = null;
		
		//player corrective attack angle
		if (agent.isPlayer > 0 && gc.loadComplete && ! agent.outOfControl) {
			agent.tr.eulerAngles = gunContainerTr.eulerAngles;
		}
	}
	
	/// <summary>
	/// Returns a facing angle in degrees from the left stick of player isPlayer, which is a 1-based
	/// index into the Rewired players. Input shorter than 0.19 is zeroed, and longer input is
	/// rescaled so the dead-zone edge maps to 0: raw 0.595 becomes (0.595 − 0.19) / 0.81 = 0.5.
	/// </summary>
	public float FindWeaponAngleGamepad () {		
		//gamepad
		
		float gamePad_deadZone = 0.19f;
		
		float gamePad_hAxis = gc.playerControl.rewiredPlayer[agent.isPlayer - 1].GetAxis ("MoveXJ");
		float gamePad_vAxis = gc.playerControl.rewiredPlayer[agent.isPlayer - 1].GetAxis ("MoveYJ");
		
        Vector2 gamePad_direction = new Vector2( gamePad_hAxis, gamePad_vAxis );
		
        if ( gamePad_direction.magnitude < gamePad_deadZone ) {
            gamePad_direction = Vector2.zero;
		} else {
			gamePad_direction = gamePad_direction.normalized * ( ( gamePad_direction.magnitude - gamePad_deadZone ) / ( 1 - gamePad_deadZone ) );
		}
		
		// Atan2(x, y) measures clockwise from stick-up. Negating it, converting to degrees and
		// adding 90 gives 0 for stick right and 90 for stick up.
		float gamePad_Angle = Mathf.Atan2 (gamePad_direction.x, gamePad_direction.y);

		// The check uses the rescaled length, so raw input below about 0.344 also falls back to
		// the agent's current facing.
		if (gamePad_direction.magnitude >= gamePad_deadZone) {
			return -gamePad_Angle * 360 / (2 * Mathf.PI) + 90;
		} else {
			return agent.tr.eulerAngles.z;
		}
	}
	
	//delay checking attack if agent item was thrown
	public IEnumerator CheckAttackDelay () {
		// Waits 0.3 seconds before running a normal attack check.
		yield return new WaitForSeconds (0.3f);
		
		CheckAttack (false);
	}
	
	public void CheckAttack(bool specialAbility) {
		
		bool canAttack = true;
		
		InvItem myWeapon = null;
		
		if (specialAbility) {
			myWeapon = agent.inventory.equippedSpecialAbility;
		} else {
			myWeapon = agent.inventory.equippedWeapon;
		}
		
		// By operator precedence, only the two overInterface checks depend on the keyboard. The
		// other GUI states, a pending thrown item and isOperating block players on any controller.
		if (agent.isPlayer > 0 && ! agent.outOfControl) {
			if (agent.controllerType == "Keyboard" && (mainGUI.overInterface || 
			                                           worldSpaceGUI.overInterface) || mainGUI.showingTarget || 
			                                            worldSpaceGUI.openedObjectButtons || 
			                                            	worldSpaceGUI.preventClicks || mainGUI.showingInterface || 
			                                              		mainGUI.preventClicks || mainGUI.invInterface.thrownItem != null || agent.isOperating) {
				canAttack = false;
			}
		}
		
		// The attack also needs all of these: agent alive, cooldown at or below zero, no menu, no
		// pause without a freeze frame, and no visible melee swing. Projectile weapons shoot, and
		// thrown weapons leave the inventory and fly; both end limited invisibility. Any check
		// that passes, whatever the item type, takes the agent out of a box.
		if (canAttack && myWeapon != null && ! agent.dead && agent.weaponCooldown <= 0 && ! gc.mainGUI.menuGUI.onMenu && ! (Time.timeScale == 0 & gc.freezeFrame == -1f) && ! agent.melee.meshRendererMelee.enabled) {
			if (myWeapon.itemType == "WeaponProjectile") {
				Shoot(specialAbility);
				agent.statusEffects.RemoveInvisibleLimited();
			} else if (myWeapon.itemType == "WeaponThrown") {
				Item myItem = agent.inventory.ThrowWeapon(true, specialAbility);
				
				myItem.ThrowAsWeapon();
				
				agent.statusEffects.RemoveInvisibleLimited();
			}
			
			agent.statusEffects.ExitBox (false);
		}
	}
	
	/// <summary>
	/// Throws the item picked in the inventory interface, behind the same GUI and state conditions
	/// as an attack.
	/// </summary>
	public void ThrowItem () {
		if (mainGUI.invInterface.thrownItem != null && !mainGUI.overInterface && 
		    	!worldSpaceGUI.overInterface && !mainGUI.showingTarget && 
		      		! worldSpaceGUI.openedObjectButtons && ! worldSpaceGUI.preventClicks && ! mainGUI.showingInterface && ! mainGUI.preventClicks && ! agent.dead && agent.weaponCooldown <= 0
		            && ! gc.mainGUI.menuGUI.onMenu
		            && ! (Time.timeScale == 0 & gc.freezeFrame == -1f) && ! agent.melee.meshRendererMelee.enabled && ! agent.isOperating) {
				
			InvItem myWeapon = mainGUI.invInterface.thrownItem;
			
			// Non-stackable items and projectile or melee weapons are thrown whole, and their
			// inventory entry is destroyed. Other stackable items are thrown with true and kept.
			if (! myWeapon.stackable && ! myWeapon.stackableContents || (myWeapon.itemType == "WeaponProjectile" || myWeapon.itemType == "WeaponMelee")) {
				agent.inventory.ThrowItem (myWeapon, false);
				agent.inventory.DestroyItem (myWeapon);
			} else {
				agent.inventory.ThrowItem (myWeapon, true);
			}
			
			// justThrewItem stops the same click from arming rapid fire in Update until the button
			// is released.
			mainGUI.invInterface.justThrewItem = true;
		}
	}
	
	/// <summary>
	/// Uses the held target object or item on whatever the targeting cursor points at, and plays
	/// "CantDo" when that fails.
	/// </summary>
	public void TargetObject () {
		if (mainGUI.showingTarget && !mainGUI.overInterface && !worldSpaceGUI.overInterface && 
		    	! worldSpaceGUI.openedObjectButtons && ! worldSpaceGUI.preventClicks && ! mainGUI.showingInterface && ! mainGUI.preventClicks 
		            && ! agent.dead && agent.weaponCooldown <= 0
		            	&& ! gc.mainGUI.menuGUI.onMenu
		            		&& ! (Time.timeScale == 0 & gc.freezeFrame == -1f)
		            		  && ! agent.melee.meshRendererMelee.enabled && ! agent.isOperating) {
				
			if (agent.target != null) {
				if (agent.target.playfieldObject != null) {
					
					// targetObject takes precedence over targetItem.
					if (mainGUI.targetObject != null) {
						//TargetObject returns true if object is available to use with item
						if (mainGUI.targetObject.TargetObject (agent.target.playfieldObject, "Combine")) {
						} else {
							gc.audioHandler.Play (agent, "CantDo");
						}
						
					} else if (mainGUI.targetItem != null) {
						//TargetObject returns true if object is available to use with item
						if (mainGUI.targetItem.TargetObject (agent.target.playfieldObject, "Combine")) {
						} else {
							gc.audioHandler.Play (agent, "CantDo");
						}
						
					}
					
				} else {
					// With nothing under the cursor, the failure sound is skipped while the cursor
					// background is green.
					if (agent.mainGUI.invInterface.cursorTextBackgroundImage2.color != agent.mainGUI.invInterface.backgroundColorGreen) {
						gc.audioHandler.Play (agent, "CantDo");
					}
				}
				
			} else {
				gc.audioHandler.Play (agent, "CantDo");
			}
		}
	}

	/// <summary>
	/// Runs every frame: reads attack input, dispatches attacks, ticks timers, and shows or hides
	/// the gun.
	/// </summary>
	void Update () {
		bool attacked = false;
		bool specialAbility = false;
		
		if (agent.isPlayer > 0) {
			
			// A fresh press fires once. Rapid-fire weapons also arm holdingAttack, unless an item
			// throw is pending or has just happened.
			if (gc.playerControl.keyCheck ("Attack", agent) && ! agent.ghost) {
				attacked = true;
				holdingAttack = false;
		
				if (agent.inventory.equippedWeapon.rapidFire && mainGUI.invInterface.thrownItem == null && ! mainGUI.invInterface.justThrewItem) {
					holdingAttack = true;
				}
			} else if (gc.playerControl.releasedAttack[agent.isPlayer - 1]) {
				holdingAttack = false;
				mainGUI.invInterface.justThrewItem = false;
			} else if (agent.inventory.equippedWeapon != null && agent.inventory.equippedWeapon.rapidFire && gc.playerControl.keyCheckHeld ("Attack", agent) && holdingAttack) {
				attacked = true;
			}
		
			// A special ability that counts as a weapon overrides the normal attack this frame.
			if (agent.agentInvDatabase.equippedSpecialAbility != null && agent.agentInvDatabase.equippedSpecialAbility.isWeapon && gc.playerControl.keyCheck ("SpecialAbility", agent) && ! agent.ghost) {

				attacked = true;
				holdingAttack = false;
				specialAbility = true;
	
			}
			
			//targeting reticle for keyboard
			if (thrownItemTarget != null) {
				// Keyboard throw reticle: when the cursor is farther away than the thrown weapon's
				// range, the reticle is placed at the range limit along the cursor direction. Its
				// rotation is then reset so it stays upright; otherwise the reticle is hidden.
				if (agent.inventory.equippedWeapon.itemType == "WeaponThrown" && agent.controllerType == "Keyboard" && ! agent.dead) {
					if (! agent.mainGUI.showingInterface && agent.inventory.equippedWeapon.throwDistance < Vector2.Distance(agent.tr.position, mainGUI.agent.agentCamera.actualCamera.ScreenCamera.ScreenToWorldPoint(Input.mousePosition))) {
						thrownItemTarget.SetActive(true);
						
						thrownItemTargetTr.position = agent.tr.position;
					
						thrownItemTargetMovement.RotateToMouse(mainGUI.agent.agentCamera.actualCamera);
						thrownItemTargetMovement.MoveForwardTransform (agent.inventory.equippedWeapon.throwDistance);
						thrownItemTargetTr.eulerAngles = Vector3.zero;
					} else if (thrownItemTarget.activeSelf) {
						thrownItemTarget.SetActive (false);
					}
					
				} else if (thrownItemTarget.activeSelf) {
					thrownItemTarget.SetActive(false);
				}
			}
		}
		

		if (attacked) {
			
			
			// Both the gun check and the melee check run on each attack. justSwitchedWeapon skips
			// the melee check for one press, and a special melee attack also needs
			// CanSpecialAttack.
			if (! specialAbility) {
				CheckAttack(false);
				if (! justSwitchedWeapon) {
					agent.melee.CheckAttack(false);
				}
			} else {
				CheckAttack (true);
				if (! justSwitchedWeapon) {
					if (agent.statusEffects.CanSpecialAttack(true) != null) {
						agent.melee.CheckAttack (true);
					}
				}
			}

			justSwitchedWeapon = false;
			
			if (mainGUI.invInterface.thrownItem != null) {
				ThrowItem();
			}
			
			if (agent.target != null) {
				TargetObject();
			}
		}
		
		if (agent.weaponCooldown > 0) {
			agent.weaponCooldown -= Time.deltaTime;
		}
		
		// Non-player agents in a Battle goal that carry a projectile weapon show it. ShowGun sets
		// visibleGun, so this runs once until the gun is hidden again.
		if ((agent.isPlayer == 0 || agent.outOfControl) && visibleGun == null && ! agent.dead && agent.inventory.equippedWeapon != null
			&& agent.brain.Goals.Count > 0
			&& agent.inventory.equippedWeapon.itemType == "WeaponProjectile" && agent.brain.Goals[0].goalName == "Battle") {
			ShowGun ();	
		}
		
		if (visibleTime > 0) {
			visibleTime -= Time.deltaTime;
			
			// The gun hides when its 4 seconds run out, when the weapon changes, or when a
			// non-player agent's goal is no longer Battle, Flee or RobotFollow.
			if (visibleTime <= 0 || agent.inventory.equippedWeapon != visibleGun || ((agent.isPlayer == 0 || agent.outOfControl) && (agent.brain.Goals[0].goalName != "Battle" && agent.brain.Goals[0].goalName != "Flee" && agent.brain.Goals[0].goalName != "RobotFollow"))) {
				HideGun ();
			}
		}
		
		// Gamepad players update the free targeting cursor every frame, and attacked tells it
		// whether to act.
		if (agent.target != null && agent.controllerType != "Keyboard") {
			mainGUI.invInterface.TargetAnywhere(agent.target.tr.position, attacked);
		} 
		
		// Gamepad players throw and target with the Interact button instead.
		if (gc.playerControl.keyCheck("Interact", agent) && ! agent.ghost && agent.controllerType != "Keyboard" && ! mainGUI.showingInterface) {
			//throwing
				if (mainGUI.invInterface.thrownItem != null) {
					ThrowItem();
				}
				
				if (agent.target != null) {
					TargetObject();
				}
				
				if (agent.target != null && agent.controllerType != "Keyboard") {
					mainGUI.invInterface.TargetAnywhere(agent.target.tr.position, true);
				} 
		}
		
		// The timer stops counting once it passes 5; StartedFire only compares it with 0.1.
		if (timeSinceLastExtendedFire < 5) {
			timeSinceLastExtendedFire += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// A dead agent disables this component, which stops both Update and LateUpdate.
	/// </summary>
	void LateUpdate () {
		if (agent.dead) {
			enabled = false;
		} else {
			if (agent.brain.active) {
				if (meshRenderer.enabled && Time.timeScale != 0) {
					AimGun();
				}
				
				// For gun angles between 22.5° and 157.5°, the gun sits 0.0001 further along z
				// than the agent sprite, and 0.0001 nearer otherwise. This changes which of the
				// two draws on top as the aim moves.
				if (tr.eulerAngles.z >= 22.5f && tr.eulerAngles.z < 157.5f) {
					tr.position = new Vector3 (tr.position.x, tr.position.y, agent.spr.transform.position.z + 0.0001f);
				} else {
					tr.position = new Vector3 (tr.position.x, tr.position.y, agent.spr.transform.position.z - 0.0001f);
				}
			}
		}
	}
}
