/*
 * Drives an agent's melee swings and throws: it aims the weapon container and picks each weapon's
 * animation, hitbox size, lunge and sound, and each frame it keeps the agent's held-item and arm
 * sprites matched to what is equipped. Awake caches renderers, sprites and transforms found at
 * fixed child and parent positions. Start builds the off and light-up materials once on
 * gc.spawnerMain and shares them with every Melee. Callers go through CheckAttack, or Attack with
 * a target object; these check GUI state, cooldown, death and pause, then either start
 * Attack(bool) or queue a repeat in didAttackAgain while attackAnimPlaying is set. Attack and
 * Throw call ShowMelee to bring in the swing sprites, HideMelee undoes that and restores the real
 * arms, and LateUpdate sets the container's draw depth and what each hand shows.
 */
using UnityEngine;
using Rewired;

public class Melee : PlayfieldObject
{
	public string meleeType;
	/// <summary>
	/// The item of the swing last started by Attack(bool), either the equipped weapon or the
	/// special ability; LateUpdate compares it with the special ability to decide which hand
	/// sprites to hide.
	/// </summary>
	public InvItem invItem;
	public Agent agent;
	public bool canDamage;
	/// <summary>
	/// Target passed to Attack(PlayfieldObject); agents not under player control aim their swing at
	/// it in Attack(bool), so it must be set before such an agent attacks.
	/// </summary>
	public PlayfieldObject attackObject;
	public int meleeState;
	public BoxCollider2D boxCollider2D;
	public int defaultDamage = 10;
	public Movement movement;
	public MeshRenderer meshRendererMelee;
	public MeshRenderer meshRendererArm1;
	public MeshRenderer meshRendererArm2;
	public tk2dSprite meleeSprite;
	public tk2dSprite arm1Sprite;
	public tk2dSprite arm2Sprite;
	public Renderer meleeSpriteRenderer;
	public Renderer arm1SpriteRenderer;
	public Renderer arm2SpriteRenderer;
	public Renderer realArm1;
	public Renderer realArm2;
	public Material meleeOff;
	public Material arm1Off;
	public Material arm2Off;
	public Material meleeLightUp;
	public Material arm1LightUp;
	public Material arm2LightUp;
	public Transform meleeTr;
	public Transform arm1Tr;
	public Transform arm2Tr;
	public Animator meleeContainerAnim;
	public Transform meleeContainerTr;
	public Movement meleeContainerMovement;
	/// <summary>
	/// Set to 100 when the swing sprites are shown and to 0 when they are hidden.
	/// </summary>
	public float visibleTime;
	/// <summary>
	/// Item whose sprite ShowMelee put up; null again after HideMelee.
	/// </summary>
	public InvItem visibleMelee;
	public MeleeHitbox meleeHitbox;
	/// <summary>
	/// Must be true for CheckAttack to start a swing; Start sets it, and Attack and Throw clear it.
	/// </summary>
	public bool canAttackAgain;
	/// <summary>
	/// Queued follow-up: while attackAnimPlaying is true, CheckAttack sets these instead of
	/// attacking, recording whether the queued attack was the special ability.
	/// </summary>
	public bool didAttackAgain;
	public bool didAttackAgainSpecial;
	/// <summary>
	/// Set in Start and cleared by each weapon that lunges forward in Attack(bool).
	/// </summary>
	public bool canMove;
	/// <summary>
	/// True from Throw until HideMelee; while set, ShowMelee hides the melee sprite, and HideMelee
	/// restores the arms even with a projectile equipped.
	/// </summary>
	public bool throwing;
	public bool depletedDuringThisAttack;
	public bool successfullyBackstabbed;
	/// <summary>
	/// Trail effect spawned by some swings and parented to the hitbox.
	/// </summary>
	public GameObject particles;
	public GameObject hitParticles;
	/// <summary>
	/// Moved per weapon in Attack(bool): zero for fists and small items, 0.3 up the blade for long
	/// weapons, 0.3 along x for the knife.
	/// </summary>
	public Transform hitParticlesTr;
	/// <summary>
	/// Set by swings that hide both real arms; HideMelee clears it, and LateUpdate uses it to
	/// decide whether the off hand may keep showing the special ability.
	/// </summary>
	public bool twoHandSwing;
	/// <summary>
	/// heldItemScale sizes a thrown item in hand, diminutiveScale multiplies sizes for agents whose
	/// sprite x scale lies strictly between 0.65 and 0.67, and meleeScale is the container's base
	/// scale during a swing.
	/// </summary>
	public Vector3 heldItemScale;
	public Vector3 diminutiveScale;
	public Vector3 meleeScale;
	/// <summary>
	/// Set from outside this class. During a special lunge, knockback is 400, the swing runs at 0.8
	/// speed, FastMelee is ignored, CheckAttack skips its over-interface test, and the Sword plays
	/// no swing sound.
	/// </summary>
	public bool specialLunge;
	public bool chargingSpecialLunge;
	public bool chargingSpecialCharge;
	/// <summary>
	/// Set by ShowMelee; while true, CheckAttack queues instead of attacking and LateUpdate keeps
	/// the held-item sprites out of the hand doing the swing.
	/// </summary>
	public bool attackAnimPlaying;

	protected override void Awake ()
	{
		base.Awake ();

		// The agent sits four parents above this object and the animated melee container two
		// parents above; the prefab must keep these depths, or these lookups return the wrong
		// objects or null.
		agent = transform.parent.transform.parent.transform.parent.transform.parent.GetComponent<Agent> ();
		movement = GetComponent<Movement> ();
		boxCollider2D = GetComponentInChildren<BoxCollider2D> ();
		// Child 0 is the first arm sprite and child 1 the second; the weapon sprite and
		// HitParticles are children of the first arm, so they move with it.
		meshRendererArm1 = transform.GetChild (0).GetComponent<MeshRenderer> ();
		meshRendererArm2 = transform.GetChild (1).GetComponent<MeshRenderer> ();
		// The agent's own arm renderers, hidden during swings and restored by HideMelee.
		realArm1 = agent.transform.GetChild (0).GetComponent<AgentHitbox> ().arm1.GetComponent<Renderer> ();
		realArm2 = agent.transform.GetChild (0).GetComponent<AgentHitbox> ().arm2.GetComponent<Renderer> ();
		meshRendererMelee = meshRendererArm1.transform.GetChild (0).GetComponent<MeshRenderer> ();
		arm1Sprite = transform.GetChild (0).GetComponent<tk2dSprite> ();
		arm2Sprite = transform.GetChild (1).GetComponent<tk2dSprite> ();
		meleeSprite = arm1Sprite.transform.GetChild (0).GetComponent<tk2dSprite> ();
		arm1SpriteRenderer = arm1Sprite.GetComponent<Renderer> ();
		arm2SpriteRenderer = arm2Sprite.GetComponent<Renderer> ();
		meleeSpriteRenderer = meleeSprite.GetComponent<Renderer> ();
		meleeTr = meleeSprite.transform;
		arm1Tr = arm1Sprite.transform;
		arm2Tr = arm2Sprite.transform;
		meleeContainerAnim = transform.parent.transform.parent.GetComponent<Animator> ();
		meleeContainerTr = transform.parent.transform.parent.transform;
		meleeContainerMovement = transform.parent.transform.parent.GetComponent<Movement> ();
		meleeHitbox = GetComponentInChildren<MeleeHitbox> ();
		// HitParticles must exist under the first arm sprite, or Awake fails here.
		hitParticles = arm1Sprite.transform.FindChild ("HitParticles").gameObject;
		hitParticlesTr = hitParticles.transform;
		heldItemScale = new Vector3 (0.7f, 0.7f, 1.0f);
		diminutiveScale = new Vector3 (1.5f, 1.5f, 1.0f);
		meleeScale = new Vector3 (1.3f, 1.3f, 1.0f);
	}

	void Start()
	{
		// Starts ready to attack; the arm sprites take the agent's skin color, and all swing
		// sprites start hidden.
		canAttackAgain = true;
		mainGUI = agent.mainGUI;
		worldSpaceGUI = agent.worldSpaceGUI;
		arm1Sprite.color = agent.agentHitboxScript.skinColor;
		arm2Sprite.color = agent.agentHitboxScript.skinColor;
		HideMelee ();
		// Both held-item renderers start off; LateUpdate turns on the ones the equipped items
		// need.
		agent.agentHitboxScript.heldItem.GetComponent<Renderer> ().enabled = false;
		agent.agentHitboxScript.heldItem2.GetComponent<Renderer> ().enabled = false;
		canMove = true;
		
		// The first Melee to start builds the shared materials and sets the flag, and every later
		// one only copies the references below. The off materials are the spawner's own agent and
		// item materials switched to the agent's default shader, and the light-up ones are
		// Object.Instantiate copies given gc.lightUpShader.
		if (!gc.spawnerMain.setMeleeMaterials)
		{
			gc.spawnerMain.setMeleeMaterials = true;
			gc.spawnerMain.meleeArm1Off = gc.spawnerMain.agentsMaterial;
			gc.spawnerMain.meleeArm2Off = gc.spawnerMain.agentsMaterial;
			gc.spawnerMain.meleeOff = gc.spawnerMain.itemsMaterial;
			gc.spawnerMain.meleeArm1Off.shader = agent.defaultShader;
			gc.spawnerMain.meleeArm2Off.shader = agent.defaultShader;
			gc.spawnerMain.meleeOff.shader = agent.defaultShader;
			gc.spawnerMain.meleeArm1LightUp = (Material)Object.Instantiate (gc.spawnerMain.meleeArm1Off);
			gc.spawnerMain.meleeArm1LightUp.shader = gc.lightUpShader;
			gc.spawnerMain.meleeArm2LightUp = (Material)Object.Instantiate (gc.spawnerMain.meleeArm2Off);
			gc.spawnerMain.meleeArm2LightUp.shader = gc.lightUpShader;
			gc.spawnerMain.meleeLightUp = (Material)Object.Instantiate (gc.spawnerMain.meleeOff);
			gc.spawnerMain.meleeLightUp.shader = gc.lightUpShader;
		}
		
		arm1Off = gc.spawnerMain.meleeArm1Off;
		arm2Off = gc.spawnerMain.meleeArm2Off;
		meleeOff = gc.spawnerMain.meleeOff;
		arm1LightUp = gc.spawnerMain.meleeArm1LightUp;
		arm2LightUp = gc.spawnerMain.meleeArm2LightUp;
		meleeLightUp = gc.spawnerMain.meleeLightUp;
	}

	/// <summary>
	/// Stores the wait on the agent; CheckAttack refuses to attack until agent.weaponCooldown is 0
	/// or below. Every swing and throw here passes 1.
	/// </summary>
	public void SetWeaponCooldown(float cooldownTime)
	{
		agent.weaponCooldown = cooldownTime;
	}

	/// <summary>
	/// Records who to swing at, then runs the same checks as a normal weapon attack; the target is
	/// only used for aiming by agents not under player control.
	/// </summary>
	public void Attack(PlayfieldObject myAttackObject)
	{
		attackObject = myAttackObject;
		CheckAttack(false);
	}
	
	/// <summary>
	/// Plays a throw as a punch with no weapon sprite. throwing is set before ShowMelee so that
	/// ShowMelee hides the melee sprite; any drawn gun is put away and the second real arm hidden.
	/// </summary>
	public void Throw()
	{
		throwing = true;
		ShowMelee(false);
		canAttackAgain = false;
		didAttackAgain = false;
		
		if (agent.gun.visibleGun != null)
		{
			agent.gun.HideGun();
		}
		
		realArm2.enabled = false;
		
		// A controlled player aims with the mouse on keyboard. On a gamepad, a pending thrown item
		// turns the container toward the target and clears the item; otherwise it faces the
		// target's angle plus 90 or the stick angle. The agent then turns to the container's
		// angle.
		if (agent.isPlayer > 0 && agent.outOfControl == false)
		{
			agent.agentSpriteTransform.rotation = Quaternion.identity;
			
			if (agent.controllerType == "Keyboard")
			{
				meleeContainerMovement.RotateToMouseOffset (agent.agentCamera.actualCamera);
			}
			else
			{
				if (agent.mainGUI.invInterface.thrownItem == null)
				{
					if (agent.target.AttackTowardTarget())
					{
						meleeContainerTr.rotation = Quaternion.Euler(0, 0, agent.target.transform.eulerAngles.z + 90);
					}
					else
					{
						meleeContainerTr.rotation = Quaternion.Euler(0, 0, agent.gun.FindWeaponAngleGamepad());
					}
				}
				else
				{
					meleeContainerMovement.RotateToObject(agent.target.gameObject);
					agent.mainGUI.invInterface.HideThrownItem();
				}
			}
			
			agent.movement.RotateToAngle(meleeContainerTr.eulerAngles.z);
		}
		else
		{
			// Agents not under player control face their opponent with both the container and this
			// object.
			agent.agentSpriteTransform.rotation = Quaternion.identity;
			meleeContainerMovement.RotateToObject(agent.opponent.gameObject);
			movement.RotateToObject(agent.opponent.gameObject);
		}
		
		// Same timing as a fist punch: cooldown 1 and the punch animation at speed 5, restarted
		// from its beginning.
		SetWeaponCooldown(1f);
		meleeContainerAnim.speed = 5f;
		meleeContainerAnim.Play("Melee-Punch", -1, 0f);
		gc.audioHandler.Play (agent, "ThrowItem");
		
		// Throwing calls ExitBox(false) and removes limited invisibility on the agent.
		agent.statusEffects.ExitBox(false);
		agent.statusEffects.RemoveInvisibleLimited();
	}

	/// <summary>
	/// Starts one swing with the equipped weapon, or with the special ability when specialAbility
	/// is true.
	/// </summary>
	public void Attack(bool specialAbility)
	{
		bool allowAttack = false;
		InvItem currentWeapon = null;
		
		if (specialAbility)
		{
			currentWeapon = agent.inventory.equippedSpecialAbility;
		}
		else
		{
			currentWeapon = agent.inventory.equippedWeapon;
		}
		
		// An item with invItemCount 0 or less does not swing; for players, ChooseWeapon is called
		// instead.
		if (currentWeapon.invItemCount > 0)
		{
			allowAttack = true;
		}
		else if (agent.isPlayer > 0)
		{
			agent.inventory.ChooseWeapon();
			Debug.Log("Melee Broken");
		}
		
		if (allowAttack)
		{
			// Swing sprites are shown and the hitbox collider enabled before the weapon is aimed
			// and animated.
			ShowMelee(specialAbility);
			boxCollider2D.enabled = true;
			
			if (specialAbility)
			{
				invItem = agent.inventory.equippedSpecialAbility;
			}
			else
			{
				invItem = agent.inventory.equippedWeapon;
			}
			
			// Blocks further attacks until canAttackAgain is set again, and clears any queued
			// follow-up.
			canAttackAgain = false;
			didAttackAgain = false;
			
			//Melee Weapon Selected
			if (agent.isPlayer > 0 && agent.outOfControl == false)
			{
				agent.agentSpriteTransform.rotation = Quaternion.identity;
				
				PlayfieldObject theAttackTarget = agent.movement.FindAimTarget();
				
				if (specialAbility && agent.statusEffects.specialAttackAimObject != agent)
				{
					theAttackTarget = agent.statusEffects.specialAttackAimObject;
				}
				
				// Without a target, keyboard aims at the mouse, and a gamepad uses either the
				// target marker's angle plus 90 or the stick angle, chosen by AttackTowardTarget.
				if (agent.controllerType == "Keyboard")
				{
					if (theAttackTarget != null)
					{
						meleeContainerMovement.RotateToObject (theAttackTarget.gameObject);
					}
					else
					{
						meleeContainerMovement.RotateToMouseOffset (agent.agentCamera.actualCamera);
					}
				}
				else
				{
					if (agent.target.AttackTowardTarget())
					{
						if (theAttackTarget != null)
						{
							meleeContainerMovement.RotateToObject (theAttackTarget.gameObject);
						}
						else
						{
							meleeContainerTr.rotation = Quaternion.Euler(0, 0, agent.target.transform.eulerAngles.z + 90);
						}
					}
					else
					{
						if (theAttackTarget != null)
						{
							meleeContainerMovement.RotateToObject (theAttackTarget.gameObject);
						}
						else
						{
							meleeContainerTr.rotation = Quaternion.Euler(0, 0, agent.gun.FindWeaponAngleGamepad());
						}
					}
				}
				
				// Copies the aim onto the agent's transform, which KnockForward reads below.
				agent.tr.eulerAngles = meleeContainerTr.eulerAngles;
			}
			else
			{
				// Other agents aim at the attackObject stored by Attack(PlayfieldObject).
				meleeContainerMovement.RotateToObject(attackObject.gameObject);
			}
			
			// Short-reach weapons lunge at lungeMeleeKnockbackSpeed and long ones at
			// longMeleeKnockbackSpeed. LongLunge multiplies by 1.5, so 40 becomes 60 and 80
			// becomes 120; a special lunge sets every speed to 400 and skips the trait.
			float meleeKnockbackSpeed = 20;
			float lungeMeleeKnockbackSpeed = 40;
			float longMeleeKnockbackSpeed = 80;
			
			if (specialLunge)
			{
				meleeKnockbackSpeed = 400;
				lungeMeleeKnockbackSpeed = 400;
				longMeleeKnockbackSpeed = 400;
			}
			else if (agent.statusEffects.hasTrait("LongLunge"))
			{
				meleeKnockbackSpeed = meleeKnockbackSpeed * 1.5f;
				lungeMeleeKnockbackSpeed = lungeMeleeKnockbackSpeed * 1.5f;
				longMeleeKnockbackSpeed = longMeleeKnockbackSpeed * 1.5f;
			}
			
			// Base swing size is 1.3; for diminutive agents it grows by 1.5 to 1.95 in x and y.
			meleeContainerTr.localScale = meleeScale;
			
			if (agent.agentSpriteTransform.localScale.x > 0.65f)
			{
				if (agent.agentSpriteTransform.localScale.x < 0.67f)
				{
					meleeContainerTr.localScale = new Vector3 (meleeContainerTr.localScale.x * diminutiveScale.x, meleeContainerTr.localScale.y * diminutiveScale.y, 1);
				}
			}
			
			// Each case sets cooldown, animation and speed, hitbox size and offset on MeleeHitbox,
			// lunge, which real arms hide, sound, trail and hit-particle position. A name that
			// matches no case gets a small two-handed swing with no lunge; FlamingHook, Jackhammer
			// and KnockerMelee set nothing here.
			switch (currentWeapon.invItemName)
			{
				case "Fist":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 5f;
					meleeContainerAnim.Play("Melee-Punch", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.16f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = 0;
					agent.movement.KnockForward(agent.tr.rotation, lungeMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr
					canMove = false;
					
					// A fist hides one real arm at random (Random.Range(0, 2) gives 0 or 1). If
					// the special ability has a special melee texture, the first arm is hidden
					// instead, with no random pick.
					bool fullPunch = true;
					
					if (agent.inventory.equippedSpecialAbility != null)
					{
						if (agent.inventory.equippedSpecialAbility.specialMeleeTexture)
						{
							realArm1.enabled = false;
							fullPunch = false;
						}
					}
					
					if (fullPunch)
					{
						if (Random.Range(0, 2) == 0)
						{
							realArm1.enabled = false;
						}
						else
						{
							realArm2.enabled = false;
						}
					}
					
					gc.audioHandler.Play (agent, "SwingWeaponFist");
					hitParticlesTr.localPosition = Vector3.zero;
					break;
				// Small held items share the punch animation and hitbox and use the second hand.
				case "ChloroformHankie":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 5f;
					meleeContainerAnim.Play("Melee-Punch", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.16f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = 0;
					agent.movement.KnockForward(agent.tr.rotation, lungeMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr

					canMove = false;
					
					realArm2.enabled = false;
					
					gc.audioHandler.Play (agent, "SwingWeaponSmall");
					hitParticlesTr.localPosition = Vector3.zero;
					break;
				case "Handcuffs":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 5f;
					meleeContainerAnim.Play("Melee-Punch", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.16f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = 0;
					agent.movement.KnockForward(agent.tr.rotation, lungeMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr

					canMove = false;
					
					realArm2.enabled = false;
					
					gc.audioHandler.Play (agent, "SwingWeaponSmall");
					hitParticlesTr.localPosition = Vector3.zero;
					break;
				case "StealingGlove":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 5f;
					meleeContainerAnim.Play("Melee-Punch", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.16f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = 0;
					agent.movement.KnockForward(agent.tr.rotation, lungeMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr

					canMove = false;
					
					realArm2.enabled = false;
					
					gc.audioHandler.Play (agent, "SwingWeaponSmall");
					hitParticlesTr.localPosition = Vector3.zero;
					break;
				// Two-handed swings hide both real arms, use a taller 0.16 by 0.36 hitbox shifted
				// 0.03 down and lunge at the long speed.
				case "Axe":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 4f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.36f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.03f;
					agent.movement.KnockForward(agent.tr.rotation, longMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr

					canMove = false;
					
					realArm1.enabled = false;
					realArm2.enabled = false;
					
					twoHandSwing = true;
					gc.audioHandler.Play (agent, "SwingWeaponLarge");
					// The trail is parented to the hitbox at (-0.12, 0.12), so it moves with the
					// swing.
					particles = gc.spawnerMain.SpawnParticleEffect("MeleeTrail", meleeHitbox.tr.position, 0);
					particles.transform.SetParent(meleeHitbox.tr);
					particles.transform.localPosition = new Vector3(-0.12f, 0.12f, 0.0f);
					hitParticlesTr.localPosition = new Vector3(0f, 0.3f, 0f);
					break;
				case "BaseballBat":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 4f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.36f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.03f;
					agent.movement.KnockForward(agent.tr.rotation, longMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr

					canMove = false;
					
					realArm1.enabled = false;
					realArm2.enabled = false;
					
					twoHandSwing = true;
					gc.audioHandler.Play (agent, "SwingWeaponLarge");
					particles = gc.spawnerMain.SpawnParticleEffect("MeleeTrail", meleeHitbox.tr.position, 0);
					particles.transform.SetParent(meleeHitbox.tr);
					particles.transform.localPosition = new Vector3(-0.12f, 0.12f, 0.0f);
					hitParticlesTr.localPosition = new Vector3(0f, 0.3f, 0f);
					break;
				// Blowtorch swings with no lunge, sound or particles, and with a 0.24-high hitbox.
				case "Blowtorch":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 4f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.24f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = 0;
					
					realArm1.enabled = false;
					realArm2.enabled = false;
					
					twoHandSwing = true;
					break;					
				// Chainsaw has no lunge and no trail.
				case "Chainsaw":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 4f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.36f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.03f;
					
					realArm1.enabled = false;
					realArm2.enabled = false;
					
					twoHandSwing = true;
					gc.audioHandler.Play (agent, "SwingWeaponLarge");
					hitParticlesTr.localPosition = new Vector3(0f, 0.3f, 0f);
					break;
				case "Crowbar":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 4f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.36f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.03f;
					agent.movement.KnockForward(agent.tr.rotation, longMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr

					canMove = false;
					
					realArm1.enabled = false;
					realArm2.enabled = false;
					
					twoHandSwing = true;
					gc.audioHandler.Play (agent, "SwingWeaponLarge");
					particles = gc.spawnerMain.SpawnParticleEffect("MeleeTrail", meleeHitbox.tr.position, 0);
					particles.transform.SetParent(meleeHitbox.tr);
					particles.transform.localPosition = new Vector3(-0.12f, 0.12f, 0.0f);
					hitParticlesTr.localPosition = new Vector3(0f, 0.3f, 0f);
					break;
				case "FlamingSword":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 4f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.36f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.03f;
					agent.movement.KnockForward(agent.tr.rotation, longMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr
					
					canMove = false;
					
					realArm1.enabled = false;
					realArm2.enabled = false;
					
					twoHandSwing = true;
					gc.audioHandler.Play (agent, "SwingWeaponLarge");
					hitParticlesTr.localPosition = new Vector3(0f, 0.3f, 0f);
					break;
				case "FlamingHook":
					break;
				case "Jackhammer":
					break;
				// Knife stabs with its own animation at the short lunge speed; its hit particles
				// move 0.3 along x instead of up.
				case "Knife":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 5f;
					meleeContainerAnim.Play("Melee-Knife", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.36f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.02f;
					agent.movement.KnockForward(agent.tr.rotation, lungeMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr

					canMove = false;
					
					realArm1.enabled = false;
					
					gc.audioHandler.Play (agent, "SwingWeaponSmall");
					hitParticlesTr.localPosition = new Vector3(0.3f, 0f, 0f);
					break;
				case "KnockerMelee":
					break;
				// One-handed long swing: only the first real arm hides, and twoHandSwing is not
				// set.
				case "PoliceBaton":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 5f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.36f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.03f;
					agent.movement.KnockForward(agent.tr.rotation, longMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr

					canMove = false;
					
					realArm1.enabled = false;
					
					gc.audioHandler.Play (agent, "SwingWeaponLarge");
					particles = gc.spawnerMain.SpawnParticleEffect("MeleeTrail", meleeHitbox.tr.position, 0);
					particles.transform.SetParent(meleeHitbox.tr);
					particles.transform.localPosition = new Vector3(-0.12f, 0.12f, 0.0f);
					hitParticlesTr.localPosition = new Vector3(0f, 0.3f, 0f);
					break;
				case "Shovel":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 4f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.36f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.03f;
					agent.movement.KnockForward(agent.tr.rotation, longMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr

					canMove = false;
					
					realArm1.enabled = false;
					realArm2.enabled = false;
					
					twoHandSwing = true;
					gc.audioHandler.Play (agent, "SwingWeaponLarge");
					particles = gc.spawnerMain.SpawnParticleEffect("MeleeTrail", meleeHitbox.tr.position, 0);
					particles.transform.SetParent(meleeHitbox.tr);
					particles.transform.localPosition = new Vector3(-0.12f, 0.12f, 0.0f);
					hitParticlesTr.localPosition = new Vector3(0f, 0.3f, 0f);
					break;
				case "Sledgehammer":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 4f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.36f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.03f;
					agent.movement.KnockForward(agent.tr.rotation, longMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr
					
					canMove = false;
					
					realArm1.enabled = false;
					realArm2.enabled = false;
					
					twoHandSwing = true;
					gc.audioHandler.Play (agent, "SwingWeaponLarge");
					particles = gc.spawnerMain.SpawnParticleEffect("MeleeTrail", meleeHitbox.tr.position, 0);
					particles.transform.SetParent(meleeHitbox.tr);
					particles.transform.localPosition = new Vector3(-0.12f, 0.12f, 0.0f);
					hitParticlesTr.localPosition = new Vector3(0f, 0.3f, 0f);
					break;
				case "Sword":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 4f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.36f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.03f;
					agent.movement.KnockForward(agent.tr.rotation, longMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr
					
					canMove = false;
					
					realArm1.enabled = false;
					realArm2.enabled = false;
					
					twoHandSwing = true;

					// No swing sound during a special lunge.
					if (!specialLunge)
					{
						gc.audioHandler.Play (agent, "SwingWeaponLarge");
					}

					particles = gc.spawnerMain.SpawnParticleEffect("MeleeTrail", meleeHitbox.tr.position, 0);
					particles.transform.SetParent(meleeHitbox.tr);
					particles.transform.localPosition = new Vector3(-0.12f, 0.12f, 0.0f);
					hitParticlesTr.localPosition = new Vector3(0f, 0.3f, 0f);
					break;
				// Wrench uses a 0.32-high hitbox shifted 0.04 down.
				case "Wrench":
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 5f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.32f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = -0.04f;
					agent.movement.KnockForward(agent.tr.rotation, longMeleeKnockbackSpeed, true); //Knockback here so player tr will be rotated properly before getting tr

					canMove = false;
					
					realArm1.enabled = false;
					
					gc.audioHandler.Play (agent, "SwingWeaponLarge");
					particles = gc.spawnerMain.SpawnParticleEffect("MeleeTrail", meleeHitbox.tr.position, 0);
					particles.transform.SetParent(meleeHitbox.tr);
					particles.transform.localPosition = new Vector3(-0.12f, 0.12f, 0.0f);
					hitParticlesTr.localPosition = new Vector3(0f, 0.3f, 0f);
					break;
				default:
					SetWeaponCooldown(1f);
					meleeContainerAnim.speed = 5f;
					meleeContainerAnim.Play("Melee-SwingShort", -1, 0f);
					meleeHitbox.boxColliderDefaultSizeX = 0.16f;
					meleeHitbox.boxColliderDefaultSizeY = 0.16f;
					meleeHitbox.boxColliderDefaultOffsetX = 0;
					meleeHitbox.boxColliderDefaultOffsetY = 0;

					realArm1.enabled = false;
					realArm2.enabled = false;
					
					twoHandSwing = true;
					break;
			}
			
			// The trail takes the agent sprite's x scale on all three axes.
			if (particles != null)
			{
				float attackParticlesScaleX = agent.spr.transform.localScale.x;
				particles.transform.localScale = new Vector3 (attackParticlesScaleX, attackParticlesScaleX, attackParticlesScaleX);
			}
			
			// Copies the weapon's nonLethal flag onto this object.
			nonLethal = currentWeapon.nonLethal;
			
			//Melee Speed Alteration
			
			if (specialLunge)
			{
				// A special lunge runs the swing at 0.8 of its speed, so 4 becomes 3.2.
				meleeContainerAnim.speed = meleeContainerAnim.speed * 0.8f;
			}
			else
			{
				// FastMelee multiplies by 1.25: 4 becomes 5, and 5 becomes 6.25.
				if (agent.statusEffects.hasTrait("FastMelee"))
				{
					meleeContainerAnim.speed = meleeContainerAnim.speed * 1.25f;
				}
			}
			
			//Other
			
			if (agent.isPlayer > 0)
			{
				// Records in gc.stats that this player swung a real weapon; fists do not count.
				if (currentWeapon.invItemName != "Fist")
				{
					gc.stats.meleeUsed[agent.isPlayer] = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Swaps in the swing sprites for the item in use and marks the attack animation as playing.
	/// Items with a special melee texture show their name plus "Melee" at 1.5 scale with both arm
	/// sprites hidden; other items show the sprite named after them; fists and throws show only the
	/// arms.
	/// </summary>
	public void ShowMelee (bool specialAbility)
	{
		InvItem theItem = null;
		
		if (specialAbility)
		{
			theItem = agent.inventory.equippedSpecialAbility;
		}
		else
		{
			theItem= agent.inventory.equippedWeapon;
		}
		
		attackAnimPlaying = true;
		meshRendererMelee.enabled = true;
		meshRendererArm1.enabled = true;
		meshRendererArm2.enabled = true;

		// The main hand's held-item sprite is hidden only for weapon swings; a special-ability
		// swing leaves it as it is.
		if (specialAbility == false)
		{
			agent.agentHitboxScript.heldItem.GetComponent<Renderer>().enabled = false;
		}
		
		if (theItem.specialMeleeTexture)
		{
			meleeSprite.SetSprite(meleeSprite.GetSpriteIdByName(theItem.invItemName + "Melee"));
			meshRendererArm1.enabled = false;
			meshRendererArm2.enabled = false;
			meleeSprite.transform.localScale = new Vector3(1.5f, 1.5f, 1);
		}
		else if (theItem.invItemName != "Fist" && !throwing)
		{
			meleeSprite.SetSprite(meleeSprite.GetSpriteIdByName(theItem.invItemName));
			meleeSprite.transform.localScale = new Vector3(1, 1, 1);
		}
		else
		{
			meshRendererMelee.enabled = false;
			meleeSprite.transform.localScale = new Vector3(1, 1, 1);
		}
		
		visibleTime = 100;
		visibleMelee = theItem;
	}
	
	/// <summary>
	/// Hides the three swing sprites and resets the swing state. Real arms come back unless a
	/// projectile weapon is equipped and this was not a throw; throwing is reset last because that
	/// arm check reads it.
	/// </summary>
	public void HideMelee()
	{
		meshRendererMelee.enabled = false;
		meshRendererArm1.enabled = false;
		meshRendererArm2.enabled = false;
		bool hideArms = true;

		if (agent.inventory.equippedWeapon != null)
		{
			if (agent.inventory.equippedWeapon.itemType == "WeaponProjectile" && !throwing)
			{
				hideArms = false;
			}
		}

		if (hideArms)
		{
			realArm1.enabled = true;
			realArm2.enabled = true;
		}
		
		twoHandSwing = false;
		
		visibleTime = 0;
		visibleMelee = null;
		
		throwing = false;
	}
	
	/// <summary>
	/// Gate for every melee attack. A controlled player is blocked while the GUI shows a target, an
	/// interface, object buttons or a pending thrown item, while clicks are prevented, or while the
	/// agent is operating. On keyboard, the player is also blocked while the pointer is over the
	/// interface, except during a special lunge.
	/// </summary>
	public void CheckAttack(bool specialAbility)
	{
		bool fullAllowAttack = true;
		InvItem theWeapon = null;
		
		if (specialAbility)
		{
			theWeapon = agent.inventory.equippedSpecialAbility;
		}
		else
		{
			theWeapon = agent.inventory.equippedWeapon;
		}
		
		if (agent.isPlayer > 0 && agent.outOfControl == false)
		{
			if ((((mainGUI.overInterface || worldSpaceGUI.overInterface) && specialLunge == false && agent.controllerType == "Keyboard") ||
			     mainGUI.showingTarget || worldSpaceGUI.openedObjectButtons || worldSpaceGUI.preventClicks || mainGUI.showingInterface || mainGUI.preventClicks ||
			     mainGUI.invInterface.thrownItem != null || agent.isOperating))
			{
				fullAllowAttack = false;
			}
		}
		
		// Next, the weapon must exist, the agent must be alive, cooldown must be at or below 0,
		// canAttackAgain must be set and no menu may be open. Time must also be running, unless
		// gc.freezeFrame is other than -1.
		if (fullAllowAttack && theWeapon != null && agent.dead == false && agent.weaponCooldown <= 0 && agent.melee.canAttackAgain && gc.mainGUI.menuGUI.onMenu == false)
		{
			if (Time.timeScale != 0 || gc.freezeFrame != -1)
			{
				if (agent.isPlayer <= 0 || (agent.isPlayer > 0 && agent.mainGUI.showingTarget == false)) //Added the showingTarget bool, so humans won't unintentionally backstab while pointing items
				{
					// Only melee items swing; while an animation is still playing, the request is
					// queued in didAttackAgain instead of restarting it.
					if (theWeapon.itemType == "WeaponMelee")
					{
						if (attackAnimPlaying)
						{
							didAttackAgain = true;
							didAttackAgainSpecial = specialAbility;
						}
						else
						{
							agent.melee.Attack(specialAbility);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Once the agent is dead, the component disables itself so this stops running, and the
	/// whole-body held item is hidden.
	/// </summary>
	protected override void LateUpdate () 
	{
		if (agent.dead)
		{
			enabled = false;
			agent.agentHitboxScript.heldItemWBRenderer.enabled = false;
		}
		else
		{
			// The rest runs only while agent.brain is active.
			if (agent.brain.active)
			{
				// For container angles below 22.5 or from 202.5 upward, the weapon sits 0.0001
				// below the body sprite's z, otherwise 0.0001 above; so 10 or 270 degrees give z -
				// 0.0001, and 90 gives z + 0.0001.
				if (meleeContainerTr.eulerAngles.z < 22.5f || meleeContainerTr.eulerAngles.z >= 202.5)
				{
					meleeContainerTr.position = new Vector3 (meleeContainerTr.position.x, meleeContainerTr.position.y, agent.spr.transform.position.z - 0.0001f);
				}
				else
				{
					meleeContainerTr.position = new Vector3 (meleeContainerTr.position.x, meleeContainerTr.position.y, agent.spr.transform.position.z + 0.0001f);
				}

				if (agent.inventory.equippedWeapon != null)
				{
					// While idle, a thrown weapon shows in the second hand with the first real arm
					// on; TossItem uses the object material at full size, other items 0.7 scale.
					// In any other case the second held item is hidden.
					if (agent.inventory.equippedWeapon.itemType == "WeaponThrown" && attackAnimPlaying == false && throwing == false)
					{
						realArm1.enabled = true;
						agent.agentHitboxScript.heldItem2Renderer.enabled = true;
						
						if (agent.inventory.equippedWeapon.invItemName == "TossItem")
						{
							agent.agentHitboxScript.heldItem2Renderer.sharedMaterial = gc.spawnerMain.objectRealsMaterial;
							agent.agentHitboxScript.heldItem2.scale = Vector3.one;
						}
						else
						{
							agent.agentHitboxScript.heldItem2.scale = heldItemScale;
						}
						
						agent.agentHitboxScript.heldItem2.SetSprite(agent.inventory.equippedWeapon.spriteName);
					}
					else
					{
						agent.agentHitboxScript.heldItem2Renderer.enabled = false;
					}
					
					// The main hand shows the equipped item when a melee weapon is idle or being
					// thrown, or when a projectile weapon's gun is not drawn. Fists show nothing
					// and keep the arm.
					if ((agent.inventory.equippedWeapon.itemType == "WeaponMelee" && (attackAnimPlaying == false || throwing)) || (agent.inventory.equippedWeapon.itemType == "WeaponProjectile" && agent.gun.visibleGun == null))
					{
						if (agent.inventory.equippedWeapon.invItemName != "Fist")
						{
							agent.agentHitboxScript.heldItemRenderer.enabled = true;

							// Whole-body mode 1 also shows the sprite on the heldItemWB renderer.
							if (agent.agentHitboxScript.wholeBodyMode == 1 && !agent.dead)
							{
								agent.agentHitboxScript.heldItemWBRenderer.enabled = true;
							}
							
							// A special melee texture replaces the first real arm; plain items are
							// held with the arm visible.
							if (agent.inventory.equippedWeapon.specialMeleeTexture)
							{
								agent.agentHitboxScript.heldItem.SetSprite(meleeSprite.GetSpriteIdByName(agent.inventory.equippedWeapon.invItemName + "Melee"));

								if (agent.agentHitboxScript.wholeBodyMode == 1 && !agent.dead)
								{
									agent.agentHitboxScript.heldItemWB.SetSprite(meleeSprite.GetSpriteIdByName(agent.inventory.equippedWeapon.invItemName + "Melee"));
								}

								realArm1.enabled = false;
							}
							else
							{
								agent.agentHitboxScript.heldItem.SetSprite(meleeSprite.GetSpriteIdByName(agent.inventory.equippedWeapon.invItemName));

								if (agent.agentHitboxScript.wholeBodyMode == 1)
								{
									agent.agentHitboxScript.heldItemWB.SetSprite(meleeSprite.GetSpriteIdByName(agent.inventory.equippedWeapon.invItemName));
								}

								realArm1.enabled = true;
							}
							
							Transform heldItemTr = agent.agentHitboxScript.heldItemTR;
							
							// Guns at rest: Pistol and MachineGun use their own offsets, others
							// 0.16 and 0.08. Facing SW or W mirrors x and the scale and tilts 65
							// degrees instead of 295.
							if (agent.inventory.equippedWeapon.itemType == "WeaponProjectile")
							{
								//Determine weapon position
								float xPos;
								float yPos;
								
								switch (agent.inventory.equippedWeapon.invItemName)
								{
									case "Pistol":
										xPos = 0.12f;
										yPos = 0.02f;
										break;
									case "MachineGun":
										xPos = 0.08f;
										yPos = 0.02f;
										break;
									default:
										xPos = 0.16f;
										yPos = 0.08f;
										break;
								}
								
								if (agent.playerDir == "SW" || agent.playerDir == "W")
								{
									heldItemTr.localPosition = new Vector3(-xPos, -yPos, arm1Tr.localPosition.z + 0.00001f);
									heldItemTr.localEulerAngles = new Vector3(0, 0, 65);
									heldItemTr.localScale = new Vector3(-1, 1, 1);
								}
								else
								{
									heldItemTr.localPosition = new Vector3(xPos, -yPos, arm1Tr.localPosition.z + 0.00001f);
									heldItemTr.localEulerAngles = new Vector3(0, 0, 295);
									heldItemTr.localScale = new Vector3(1, 1, 1);
								}
							}
							else
							{
								// Melee items stand upright in world space, 0.00001 past the arm's
								// local z.
								heldItemTr.eulerAngles = new Vector3(0, 0, 0);
								
								if (agent.inventory.equippedWeapon.specialMeleeTexture)
								{
									heldItemTr.localPosition = new Vector3(0, 0, arm1Tr.localPosition.z + 0.00001f);
									heldItemTr.localScale = new Vector3(1.5f, 1.5f, 1);
								}
								else
								{
									heldItemTr.localPosition = new Vector3(0.12f, 0.08f, arm1Tr.localPosition.z + 0.00001f);
									heldItemTr.localPosition = new Vector3(0f, 0.16f, arm1Tr.localPosition.z + 0.00001f);
									heldItemTr.localScale = new Vector3(1, 1, 1);
								}
							}
							
							// Diminutive agents get a held item 1.5 times larger, and melee items
							// move 0.08 higher; a plain melee item's scale of 1 becomes 1.5.
							if (agent.agentSpriteTransform.localScale.x > 0.65f)
							{
								if (agent.agentSpriteTransform.localScale.x < 0.67f)
								{
									heldItemTr.localScale = new Vector3 (heldItemTr.localScale.x * diminutiveScale.x, heldItemTr.localScale.y * diminutiveScale.y, 1);
									
									if (agent.inventory.equippedWeapon.itemType != "WeaponProjectile")
									{
										heldItemTr.localPosition = new Vector3 (heldItemTr.localPosition.x, heldItemTr.localPosition.y + 0.08f, heldItemTr.localPosition.z);
									}
								}
							}
						}
						else
						{
							agent.agentHitboxScript.heldItemRenderer.enabled = false;
							realArm1.enabled = true;
						}
					}
					else
					{
						// While a swing is shown, the main held item is hidden unless the last
						// swing was the special ability; a projectile weapon hides it too.
						if (invItem != agent.inventory.equippedSpecialAbility && invItem != null)
						{
							agent.agentHitboxScript.heldItemRenderer.enabled = false;
						}
						
						if (agent.inventory.equippedWeapon != null)
						{
							if (agent.inventory.equippedWeapon.itemType == "WeaponProjectile")
							{
								agent.agentHitboxScript.heldItemRenderer.enabled = false;
							}
						}
					}
				}
				
				// Second hand: with a thrown weapon equipped, it holds that item, placed higher
				// for TossItem (0.32) than for others (0.16), and the main held item is hidden.
				if (agent.inventory.equippedSpecialAbility != null)
				{
					if (agent.inventory.equippedWeapon != null && agent.inventory.equippedWeapon.itemType == "WeaponThrown")
					{
						Transform heldItem2Tr = agent.agentHitboxScript.heldItem2TR;
						heldItem2Tr.localPosition = new Vector3(0.12f, 0.08f, arm2Tr.localPosition.z + 0.00001f);
						
						if (agent.inventory.equippedWeapon.invItemName == "TossItem")
						{
							heldItem2Tr.localPosition = new Vector3(0, 0.32f, arm2Tr.localPosition.z + 0.00001f);
						}
						else
						{
							heldItem2Tr.localPosition = new Vector3(0f, 0.16f, arm2Tr.localPosition.z + 0.00001f);
						}
						
						heldItem2Tr.localScale = new Vector3(1, 1, 1);
						
						if (agent.agentSpriteTransform.localScale.x > 0.65f)
						{
							if (agent.agentSpriteTransform.localScale.x < 0.67f)
							{
								heldItem2Tr.localScale = new Vector3 (heldItem2Tr.localScale.x * diminutiveScale.x, heldItem2Tr.localScale.y * diminutiveScale.y, 1);
							}
						}
						
						agent.agentHitboxScript.heldItemRenderer.enabled = false;
					}
					else if (agent.inventory.equippedSpecialAbility.specialMeleeTexture)
					{
						// A special ability with its own melee texture shows in the second hand
						// when no attack animation plays, when the current swing is a one-handed
						// swing of another item, or during a throw, unless a projectile gun is
						// drawn. Otherwise the second hand's sprite and arm are hidden.
						if (agent.inventory.equippedSpecialAbility.itemType == "WeaponMelee")
						{
							if (attackAnimPlaying == false || (invItem != agent.inventory.equippedSpecialAbility && twoHandSwing == false) || throwing)
							{
								if (!(agent.inventory.equippedWeapon != null && agent.inventory.equippedWeapon.itemType == "WeaponProjectile" && agent.gun.visibleGun != null))
								{
									agent.agentHitboxScript.heldItem2Renderer.enabled = true;
									
									if (agent.inventory.equippedSpecialAbility.specialMeleeTexture)
									{
										if (agent.inventory.equippedWeapon == null || agent.inventory.equippedWeapon.itemType != "WeaponThrown")
										{
											agent.agentHitboxScript.heldItem2.SetSprite(meleeSprite.GetSpriteIdByName(agent.inventory.equippedSpecialAbility.invItemName + "Melee"));
											realArm2.enabled = false;
										}
									}
									else
									{
										agent.agentHitboxScript.heldItem2.SetSprite(meleeSprite.GetSpriteIdByName(agent.inventory.equippedSpecialAbility.invItemName));
										realArm2.enabled = true;
									}
									
									Transform heldItem2Tr = agent.agentHitboxScript.heldItem2TR;
									heldItem2Tr.eulerAngles = new Vector3(0, 0, 0);
									
									if (agent.inventory.equippedSpecialAbility.specialMeleeTexture)
									{
										// Special textures sit on the arm at 1.5 scale, as
										// ShowMelee draws them.
										heldItem2Tr.localPosition = new Vector3(0, 0, arm2Tr.localPosition.z + 0.00001f);
										heldItem2Tr.localScale = new Vector3(1.5f, 1.5f, 1);
									}
									else
									{
										heldItem2Tr.localPosition = new Vector3(0.12f, 0.08f, arm2Tr.localPosition.z + 0.00001f);
										heldItem2Tr.localPosition = new Vector3(0f, 0.16f, arm2Tr.localPosition.z + 0.00001f);
										heldItem2Tr.localScale = new Vector3(1, 1, 1);
									}
								}
								else
								{
									agent.agentHitboxScript.heldItem2Renderer.enabled = false;
									realArm2.enabled = false;
								}
							}
							else
							{
								agent.agentHitboxScript.heldItem2Renderer.enabled = false; //Personal addition to try to fix graphic glitches
								realArm2.enabled = false;
							}
						}
						else
						{
							agent.agentHitboxScript.heldItem2Renderer.enabled = false; //Personal addition to try to fix graphic glitches
							realArm2.enabled = false;
						}
					}
				}
			}
		}
	}
}
