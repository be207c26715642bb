/*
 * Holds the shared state and behaviour of objects on the playfield, such as agents, real objects,
 * items and bullets; the playfieldObjectType string and the Unity tag pick the subclass path at
 * run time. Awake registers each object in the GameController under a fresh UID and caches its
 * components. Interact or InteractFar sets interactingAgent, which the Show/Hide GUI helpers, the
 * pricing and payment methods and Operating then rely on until StopInteraction clears it.
 * FindDamage turns a hitting object into an integer damage value and, unless testOnly is set,
 * records death causes, armor wear and relationship changes; it can defer shotgun pellets into
 * tickEndDamage so LateUpdate applies them once. DestroyMe unregisters the object from the
 * controller's lists and dictionaries, then recycles it, destroys it or, for ObjectReal, leaves a
 * broken husk through DestroyObjectExtras.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

/// <summary>
/// Subclasses override the virtual hooks (Damage, DetermineButtons, PressedButton, UseItemOnObject,
/// FinishedOperating, countdownReachedZero, DestroyMe) and inherit the damage, pricing, interaction
/// and teardown logic below.
/// </summary>
public class PlayfieldObject : MonoBehaviour
{

	/// <summary>
	/// Unique per object, taken from gc.playfieldObjectCount in Awake; it is the key in
	/// gc.playfieldObjectDic and in other agents' relationship RelDic, and DestroyMe removes it
	/// from both.
	/// </summary>
	public int UID;
	public int startingChunk;
	public int curChunk;
	public Chunk startingChunkReal;
	public int startingSector;
	public string chunkFunctionType;
	public Vector2 startingPosition;
	public string scenarioChoice;
	/// <summary>
	/// Chest contents shown by ShowChest; HideChest checks it for emptiness when chestReal is set.
	/// </summary>
	public InvDatabase playerInvDatabase;
	public InvDatabase objectInvDatabase;
	public InvDatabase agentInvDatabase;
	/// <summary>
	/// Created as a child object by SetupSpecialInvDatabase and shown by the parameterless
	/// ShowNPCChest.
	/// </summary>
	public InvDatabase specialInvDatabase;
	public GameObject specialInvDatabasePrefab;
	public MainGUI mainGUI;
	public WorldSpaceGUI worldSpaceGUI;
	/// <summary>
	/// A new instance is made in Awake; TargetObject passes this object and interactingAgent to it.
	/// </summary>
	public PlayfieldObjectInteractions playfieldObjectInteractions;
	public GraphUpdateScene graphUpdateScene;
	public Shader defaultShader;
	public Color defaultColor;
	public GameController gc;
	public Transform tr;
	public Rigidbody2D rb;
	public GameObject go;
	public tk2dSprite spr;
	public ObjectSprite objectSprite;
	public Danger danger;
	public AudioSource audioSource;
	public GameObject soundHelper;
	/// <summary>
	/// A fire attached to this object; DestroyObjectExtras zeroes its time and destroys it unless
	/// it is already being destroyed.
	/// </summary>
	public Fire fire;
	/// <summary>
	/// When set, or when burnt is already true, DestroyObjectExtras tints the sprite with
	/// gc.burntColor unless the ObjectReal is fireProof.
	/// </summary>
	public Fire destroyedByFire;
	public LightReal lightReal;
	public LightReal lightRealSpecial;
	public LightTemp lightTemp;
	public QuestMarker questObjectMarker;
	public QuestMarker nonQuestObjectMarker;
	public QuestMarker homeBaseMarker;
	public Agent counterAgent;
	public PlayfieldObject knockedByObject;
	public Agent commander;
	public string objectName;
	public string description;
	/// <summary>
	/// Compared with "Agent", "ObjectReal" and "Item" before casting this to that subclass, so it
	/// must match the real subclass or the cast throws InvalidCastException.
	/// </summary>
	public string playfieldObjectType;
	/// <summary>
	/// buttons, buttonsExtra and buttonPrices travel together to WorldSpaceGUI.ShowObjectButtons;
	/// DetermineButtons clears all three before subclasses refill them.
	/// </summary>
	public List<string> buttons = new List<string>();
	public List<string> buttonsExtra = new List<string>();
	public List<int> buttonPrices = new List<int>();
	/// <summary>
	/// The agent currently using this object, set by Interact and InteractFar and cleared by
	/// StopInteraction; the Show methods, PressedButton, pricing and moneySuccess dereference it,
	/// so they need an interaction in progress.
	/// </summary>
	public Agent interactingAgent;
	public bool interactable = true;
	public bool mouseable = true;
	public TalkText talkText;
	/// <summary>
	/// Replaced in Awake by a fresh two-slot array.
	/// </summary>
	public ObjectInfo[] objectInfo;
	public StateIndicator stateIndicator;
	public bool tempNoInteractions;
	public bool tempNoMeleeHits;
	public bool notRealObject;
	public bool bulletsCanPass;
	public bool meleeCanPass;
	public bool blocksView;
	public string hazardType;
	public int hazardDamage;
	public string bulletType;
	public float observeDistance;
	public bool important;
	public bool chestReal;
	public float aimAtAngle;
	public float aimAtDistance;
	public bool spawnChanceSpecial;
	public bool dontSpawn;
	public bool burnt;
	public bool hackable;
	public int hasStatusText;
	public bool nonLethal;
	public bool buttonsHaveTooltips;
	public float timer = -1f;
	public int extraVar;
	public List<string> potentialQuestTypes = new List<string>();
	public int questTrigger;

	public GameObject audioObject;

	/// <summary>
	/// FindDamage stores the final damage here on the victim (agent or ObjectReal) when it is not a
	/// test.
	/// </summary>
	public int damagedAmount;
	/// <summary>
	/// Shotgun damage collected over one frame by FindDamage; LateUpdate applies the sum, then
	/// resets it to 0 and clears tickEndObject.
	/// </summary>
	public int tickEndDamage;
	public PlayfieldObject tickEndObject;
	/// <summary>
	/// Set only when the deferred hit came from a Bullet; the agent branch of LateUpdate reads its
	/// owner and rotation.
	/// </summary>
	public Bullet tickEndBullet;
	public Quaternion tickEndRotation;
	/// <summary>
	/// operatingAgent, operatingItem and operatingBarType are filled when Operating starts; the bar
	/// type picks the success sound and the arrest cleanup.
	/// </summary>
	public Agent operatingAgent;
	public InvItem operatingItem;
	public string operatingBarType;

	/// <summary>
	/// Gates screen shake and blood particles in LateUpdate; StopTickEndShakes turns it off for
	/// three frames after each applied batch so back-to-back batches don't shake again.
	/// </summary>
	bool tickEndShakes = true;

	/// <summary>
	/// Counts down once per TimeCountdown call; -1 means stopped, and DestroyMe sets -1 for
	/// ObjectReal, Agent and Item so the next call cancels the repeat.
	/// </summary>
	public int timeCountdownClock;

	protected virtual void Awake ()
	{
		// The static GameController must already exist when any PlayfieldObject wakes, since every
		// later step reads it.
		gc = GameController.gameController;
		if (mainGUI == null) {
			mainGUI = gc.mainGUI;
		}
		if (worldSpaceGUI == null) {
			worldSpaceGUI = gc.worldSpaceGUI;
		}
		// Post-increment: the object takes the counter's current value and the counter moves on,
		// so each object gets a different UID.
		UID = gc.playfieldObjectCount++;
		// Objects named DummyAgent, BackupAgent1 or BackupAgent2 still use up a UID but stay out
		// of the dictionary; Dictionary.Add would throw if a UID were ever added twice.
		if (name != "DummyAgent" && name != "BackupAgent1" && name != "BackupAgent2")
			gc.playfieldObjectDic.Add (UID, this);
		go = gameObject;
		tr = transform;
		rb = GetComponent<Rigidbody2D> ();
		objectInfo = new ObjectInfo[2];
		audioSource = GetComponent<AudioSource> ();
		// Names containing "Wreckage" get no AudioSource added, so audioSource can stay null and
		// the settings below are skipped.
		if (audioSource == null && !name.Contains ("Wreckage")) {
			audioSource = gameObject.AddComponent<AudioSource> ();
		}
		if (audioSource != null) {
			// Full 3D sound with linear falloff to silence at 25 units, no Doppler shift and no
			// play on wake.
			audioSource.spatialBlend = 1f;
			audioSource.rolloffMode = AudioRolloffMode.Linear;
			audioSource.playOnAwake = false;
			audioSource.dopplerLevel = 0f;
			audioSource.maxDistance = 25f;
		}
		playfieldObjectInteractions = new PlayfieldObjectInteractions ();
		defaultColor = Color.white;
		// The empty catch covers objects with no children, where GetChild(0) throws; spr and
		// objectSprite then stay null.
		try {			
			spr = tr.GetChild (0).GetComponent<tk2dSprite> ();
			objectSprite = tr.GetChild (0).GetComponent<ObjectSprite> ();
		} catch {
		}
		try {
			// For ObjectReal-tagged objects a sprite on the grandchild replaces the one found on
			// the first child; a missing grandchild throws and is ignored.
			if (CompareTag ("ObjectReal") && base.transform.GetChild (0).transform.GetChild (0).GetComponent<tk2dSprite> () != null) {
				spr = base.transform.GetChild (0).transform.GetChild (0).GetComponent<tk2dSprite> ();
			}
		} catch {
		}
		try {
			graphUpdateScene = GetComponent<GraphUpdateScene> ();
		} catch {
		}
	}

	//Click on an object for the first time which makes the player walk to it
	public virtual void Interact (Agent agent)
	{
		// Buttons are built for this agent right away; the helper collider grows to 1.3 and
		// StopInteraction shrinks it back to 0.98.
		interactingAgent = agent;
		DetermineButtons ();
		gc.playerAgent.checkUseWithItemsAgain = true;
		agent.interactionHelper.boxCollider2D.size = new Vector2 (1.3f, 1.3f);
	}

	public virtual void InteractFar (Agent agent)
	{
		interactingAgent = agent;
		// interactingFar changes how Operating checks range (screen bounds instead of trigger
		// contact) and how StopInteraction restores the agent.
		agent.interactionHelper.interactingFar = true;
		DetermineButtons ();
		gc.playerAgent.checkUseWithItemsAgain = true;
		// Requires objectSprite to be set; its GameObject becomes the helper's interaction object.
		agent.interactionHelper.interactionObject = objectSprite.go;
		agent.worldSpaceGUI.ShowObjectNameDisplay ();

		// Only ObjectReal and Agent get a display name from their subclass component; other types
		// leave the text as it was.
		if (playfieldObjectType == "ObjectReal") {
			agent.worldSpaceGUI.objectNameDisplayText.text = GetComponent<ObjectReal> ().objectRealRealName;
		} else if (playfieldObjectType == "Agent") {
			agent.worldSpaceGUI.objectNameDisplayText.text = GetComponent<Agent> ().agentRealName;
		}
	}

	/// <summary>
	/// Empty in the base class; subclasses supply the actual damage reaction.
	/// </summary>
	public virtual void Damage (PlayfieldObject damagerObject)
	{ 


	}	
		
	/// <summary>
	/// Applies side effects: same as the full overload with generic and testOnly both false.
	/// </summary>
	public int FindDamage (PlayfieldObject damagerObject)
	{
		return FindDamage (damagerObject, false, false);
	}

	/// <summary>
	/// Returns an estimate while skipping the writes guarded by testOnly (death cause, armor and
	/// melee wear, crit roll, hate, deferral).
	/// </summary>
	public int FindDamageTestOnly (PlayfieldObject damagerObject)
	{
		return FindDamage (damagerObject, false, true);
	}

	public int FindDamage (PlayfieldObject damagerObject, bool generic)
	{
		return FindDamage (damagerObject, generic, false);
	}

	/// <summary>
	/// generic true leaves both agent and objectReal null, so victim-specific modifiers, death
	/// records and relationship effects are all skipped.
	/// </summary>
	public int FindDamage (PlayfieldObject damagerObject, bool generic, bool testOnly)
	{
		Agent agent = null;
		ObjectReal objectReal = null;
		// Casts rely on playfieldObjectType matching the subclass.
		if ((playfieldObjectType == "Agent") && generic == false) {
			agent = (Agent)this;
		} else if ((playfieldObjectType == "ObjectReal") && generic == false) {
			objectReal = (ObjectReal)this;
		}
			
		Agent damagerAgent = null;
		float damage = 0f;
		string damageType = string.Empty;
		bool giveCut = false;
		Item weaponItem = null;

		// Touch damage picks the first match: Giant 30, ElectroTouch 15, charging 10 against
		// agents and 30 against anything else, a tripped agent hurting itself 5, otherwise 30.
		if (damagerObject.CompareTag ("Agent")) {
			damagerAgent = damagerObject.GetComponent<Agent> ();
			if (damagerAgent.statusEffects.hasStatusEffect ("Giant")) {
				damage = 30f;
			} else if (damagerAgent.statusEffects.hasStatusEffect ("ElectroTouch")) {
				damage = 15f;
			} else if (damagerAgent.chargingForward) {
				if (agent != null) {
					damage = 10f;
				} else {
					damage = 30f;
				}
			} else if (damagerAgent == agent && agent.tripped) {
				damage = 5f;
			} else {
				damage = 30f;
			}
			// A shrunk victim touched by an attacker who isn't shrunk takes 200, overriding every
			// value above.
			if (agent != null && (agent.shrunk && !damagerAgent.shrunk)) {
				damage = 200f;
			}
			damageType = "TouchDamage";
		} else if (damagerObject.CompareTag ("Bullet")) {
			Bullet damagerBullet = damagerObject.GetComponent<Bullet> ();
			damagerAgent = damagerBullet.agent;
			damage = damagerBullet.damage;
			damageType = "Bullet";
			// A shotgun pellet is marked for deferral unless another non-shotgun hit is already
			// pending in tickEndObject this frame.
			if (damagerBullet.bulletType == "Shotgun") {
				if (tickEndObject == null || tickEndObject.bulletType == "Shotgun") {
					giveCut = true;
				}
			}
			if (agent != null) {
				if (damagerAgent != null) {
					// When the shooter's sprite x-scale lies strictly between 0.65 and 0.67 the
					// damage is left as is; otherwise it is multiplied by that scale, e.g. 20 at
					// scale 0.5 becomes 10.
					if (damagerAgent.agentSpriteTransform.localScale.x > 0.65f && damagerAgent.agentSpriteTransform.localScale.x < 0.67f) {
					} else {
						damage *= damagerAgent.agentSpriteTransform.localScale.x;
					}
					// Death cause is written only while the victim is alive and this is not a
					// test; with no owning agent the killer is recorded as "Nature".
					if (agent.dead == false && testOnly == false) {
						agent.deathMethodItem = damagerBullet.cameFromWeapon;
						agent.deathMethod = damagerBullet.cameFromWeapon;
						agent.deathKiller = damagerAgent.agentName;
					}
				} else if (agent.dead == false && testOnly == false) {
					agent.deathMethodItem = damagerBullet.cameFromWeapon;
					agent.deathMethod = damagerBullet.cameFromWeapon;
					agent.deathKiller = "Nature";
				}
			}
		} else if (damagerObject.CompareTag ("Melee")) {
			Melee damagerMelee = damagerObject.GetComponent<Melee> ();
			damagerAgent = damagerMelee.agent;
			damage = damagerMelee.invItem.meleeDamage;
			// Strength stat raises melee damage by a third per point, e.g. meleeDamage 12 with
			// strengthStatMod 1 gives 12 × 1.333 = 16.
			damage *= 1f + (damagerAgent.strengthStatMod / 3f);
			if (damagerAgent.agentSpriteTransform.localScale.x > 0.65f && damagerAgent.agentSpriteTransform.localScale.x < 0.67f) {
			} else {
				damage *= damagerAgent.agentSpriteTransform.localScale.x;
			}
			damageType = "Melee";
			if (damagerAgent != null && agent != null) {
				if (agent.dead == false && testOnly == false) {
					agent.deathMethodItem = damagerMelee.invItem.invItemName;
					agent.deathMethod = damagerMelee.invItem.invItemName;
					agent.deathKiller = damagerAgent.agentName;
				}
			} else if (agent != null && agent.dead == false && testOnly == false) {
				agent.deathMethodItem = damagerMelee.invItem.invItemName;
				agent.deathMethod = damagerMelee.invItem.invItemName;
				agent.deathKiller = "Nature";
			}
		} else if (damagerObject.CompareTag ("Explosion")) {
			Explosion damagerExplosion = damagerObject.GetComponent<Explosion> ();
			damagerAgent = damagerExplosion.agent;
			damage = damagerExplosion.damage;
			damageType = "Explosion";
			if (damagerAgent != null && agent != null) {
				if (agent.dead == false && testOnly == false) {
					agent.deathMethod = "Explosion";
					agent.deathKiller = damagerAgent.agentName;
				}
			} else if (agent != null && agent.dead == false && testOnly == false) {
				agent.deathMethod = "Explosion";
				agent.deathKiller = "Nature";
			}
		} else if (damagerObject.CompareTag ("Fire")) {
			Fire damagerFire = damagerObject.GetComponent<Fire> ();
			damagerAgent = damagerFire.agent;
			damage = damagerFire.damage;
			damageType = "Fire";
			if (agent != null) {
				if (damagerAgent != null) {
					if (agent.dead == false && testOnly == false) {
						agent.deathMethod = "Fire";
						agent.deathKiller = damagerAgent.agentName;
					}
				} else if (agent.dead == false && testOnly == false) {
					agent.deathMethod = "Fire";
					agent.deathKiller = "Nature";
				}
			}
		} else if (damagerObject.CompareTag ("ObjectReal")) {
			ObjectReal damagerObjectReal = damagerObject.GetComponent<ObjectReal> ();
			// Only the touched object's hazardDamage is used and no damager agent is found here,
			// so a victim agent records the object's name with "Nature" as killer, and a victim
			// ObjectReal takes a flat 30.
			damage = damagerObjectReal.hazardDamage;
			damageType = "Hazard";
			if (damagerAgent != null && agent != null) {
				if (agent.dead == false && testOnly == false) {
					agent.deathMethodObject = damagerObjectReal.objectName;
					agent.deathMethod = damagerObjectReal.objectName;
					agent.deathKiller = damagerAgent.agentName;
				}
			} else if (agent != null) {
				if (agent.dead == false && testOnly == false) {
					agent.deathMethodObject = damagerObjectReal.objectName;
					agent.deathMethod = damagerObjectReal.objectName;
					agent.deathKiller = "Nature";
				}
			} else if (objectReal != null) {
				damage = 30f;
			}
		} else if (damagerObject.CompareTag ("Item")) {
			weaponItem = damagerObject.GetComponent<Item> ();
			//item damage
			if (weaponItem.invItem.otherDamage > 0 && weaponItem.otherDamageMode) {
				damagerAgent = weaponItem.owner;
				damage = weaponItem.invItem.otherDamage;
				//touch damage
			} else if (weaponItem.invItem.touchDamage > 0 && playfieldObjectType == "Agent") {
				damagerAgent = weaponItem.owner;
				damage = weaponItem.invItem.touchDamage;
				//throw damage
			} else {
				// The thrower gets the credit for a throw only when throwDamage is non-zero.
				if (weaponItem.thrower != null && weaponItem.invItem.throwDamage != 0) {
					damagerAgent = weaponItem.thrower;
				}
				damage = weaponItem.invItem.throwDamage;
				damageType = "Throw";
			}
			// A KillerThrower thrower is credited even when no mode above found an owner, and the
			// hit counts as a throw.
			if (damagerAgent == null && weaponItem.thrower != null && weaponItem.thrower.statusEffects.hasTrait ("KillerThrower")) {
				damagerAgent = weaponItem.thrower;
				damageType = "Throw";
			}
			if (damagerAgent != null && agent != null) {
				if (agent.dead == false && testOnly == false) {
					agent.deathMethodItem = weaponItem.invItem.invItemName;
					agent.deathMethod = weaponItem.invItem.invItemName;
					agent.deathKiller = damagerAgent.agentName;
				}
			} else if (agent != null) {
				if (agent.dead == false && testOnly == false) {
					agent.deathMethodItem = weaponItem.invItem.invItemName;
					agent.deathMethod = weaponItem.invItem.invItemName;
					agent.deathKiller = "Nature";
				}
			}
		}
			
		// Attacker melee modifiers multiply in order, e.g. 10 with Strength is 15, and a special
		// lunge doubles it to 30.
		if (damageType == "Melee") {
			if (damagerAgent.statusEffects.hasTrait ("Strength")) {
				damage *= 1.5f;
			}	
			if (damagerAgent.statusEffects.hasTrait ("Weak")) {
				damage *= 0.5f;
			}	
			if (damagerAgent.melee.specialLunge) {
				damage *= 2f;
			}	

			// With bare fists, ElectroTouch doubles damage and clamps it to 15..25 (5 becomes 15,
			// 20 becomes 25), then StrongFists multiplies by 1.4.
			if (damagerAgent.inventory.equippedWeapon.invItemName == "Fist") {
				if (damagerAgent.statusEffects.hasStatusEffect ("ElectroTouch")) {
					damage = Mathf.Clamp (damage * 2f, 15f, 25f);
				}	
				if (damagerAgent.statusEffects.hasTrait ("StrongFists")) {
					damage *= 1.4f;
				}	
			}

			// Attacker armor that wears on melee attacks loses half the damage dealt, but only
			// when the target is an agent.
			if (damagerAgent.inventory.equippedArmor != null && !testOnly) {
				InvItem curArmor = damagerAgent.inventory.equippedArmor;
				if (curArmor.armorDepletionType == "MeleeAttack") {
					if (agent != null) {
						damagerAgent.inventory.DepleteArmor ("Normal", (int)(damage / 2f));
					}
				}
			}
			if (damagerAgent.inventory.equippedArmorHead != null && !testOnly) {
				InvItem curArmor = damagerAgent.inventory.equippedArmorHead;
				if (curArmor.armorDepletionType == "MeleeAttack") {
					if (agent != null) {
						damagerAgent.inventory.DepleteArmor ("Head", (int)(damage / 2f));
					}
				}
			}
			if (agent != null) {
				bool backstabbed = false;
				// Weapon wear uses damage with the sprite scale divided out, truncated and clamped
				// to 0..15, and only while the victim is alive.
				float unscaledDamage = damage / damagerAgent.agentSpriteTransform.localScale.x;
				if (agent.dead == false && !testOnly) {
					damagerAgent.inventory.DepleteMelee (Mathf.Clamp ((int)unscaledDamage, 0, 15));
				}
				// SleepKiller on a sleeping victim sets 200; the damage != 200 check below then
				// keeps a backstab from multiplying that value.
				if (damagerAgent.statusEffects.hasTrait ("SleepKiller") && agent.sleeping) {
					damage = 200f;
				}
				if (damagerAgent.statusEffects.hasTrait ("Backstabber")) {
					// A backstab needs the victim unable to see the attacker behind it, or asleep;
					// it multiplies by 10 while the attacker has InvisibleLimited (and counts as
					// ownership of the victim) or by 2 otherwise.
					if (agent.movement.HasLOSObjectBehind (damagerAgent) == false || agent.sleeping) {
						if (damage != 200f) {
							agent.statusEffects.CreateBuffText ("Backstab");
							if (damagerAgent.statusEffects.hasStatusEffect ("InvisibleLimited")) {
								damage *= 10f;
								damagerAgent.melee.successfullyBackstabbed = true;
								gc.OwnCheck (damagerAgent, agent.go, "Normal");
							} else {
								damage *= 2f;
							}
							backstabbed = true;
						}
					}
				}
				// Any melee hit that is not a backstab ends the attacker's InvisibleLimited
				// effect.
				if (!backstabbed && damagerAgent.statusEffects.hasStatusEffect ("InvisibleLimited")) {
					damagerAgent.statusEffects.RemoveInvisibleLimited ();
				}
			}
		} else if (damageType == "Bullet") {
			if (agent != null) {
				// Both resistances stack when present: 30 / 1.5 / 1.2 ≈ 16.7.
				if (agent.statusEffects.hasTrait ("ResistBullets")) {
					damage /= 1.5f;
				}	
				if (agent.statusEffects.hasTrait ("ResistBulletsSmall")) {
					damage /= 1.2f;
				}
			}
		} else if (damageType == "Fire") {
			if (agent != null && agent.statusEffects.hasTrait ("ResistFire")) {
				damage /= 1.5f;
			}	
		} else if (damageType == "Throw") {
			// GoodThrower doubles throw damage; KillerThrower, when the real thrower is the
			// recorded thrower, sets 200 against anyone else and 20 when the thrower hits
			// themself.
			if (damagerAgent != null) {
				if (damagerAgent.statusEffects.hasTrait ("GoodThrower")) {
					damage *= 2f;
				}		
				if (damagerAgent.statusEffects.hasTrait ("KillerThrower") && weaponItem.throwerReal == weaponItem.thrower) {
					if (agent != weaponItem.thrower) {
						damage = 200f;
					} else {
						damage = 20f;
					}
				}		
			}
		}

		// The remaining attacker-on-agent effects run only for real hits.
		if (damagerAgent != null && agent != null && testOnly == false) {
			if (damagerAgent.statusEffects.hasTrait ("BloodyMess")) {
				agent.bloodyMessed = true;
			}	
			//hit while invisible
			if (damagerAgent.invisible) {
				// An invisible attacker spooks the victim; unless the victim is aligned with the
				// attacker, the attacker's employees who aren't aligned with the victim hate it at
				// the limit, and an employee aligned with the victim but only LightAligned with
				// the attacker turns on the attacker and is let go.
				gc.spawnerMain.SpawnDanger (damagerAgent, "Targeted", "Spooked", agent);
				if (damagerAgent.relationships.GetRel (agent) != "Aligned" && damagerAgent.relationships.GetRel (agent) != "LightAligned") {
					Agent otherAgent = null;
					for (int i = 0; i < gc.agentList.Count; i++) {
						otherAgent = gc.agentList [i];
						if (otherAgent.employer == damagerAgent) {
							if (otherAgent.relationships.GetRel (agent) != "Aligned" && otherAgent.relationships.GetRel (agent) != "LightAligned") {
								otherAgent.relationships.SetRelHate (agent, Relationships.hateLimit);
							} else {
								if (otherAgent.relationships.GetRel (agent) == "Aligned" && otherAgent.relationships.GetRel (damagerAgent) == "LightAligned") {
									otherAgent.relationships.SetRelHate (damagerAgent, Relationships.hateLimit);
									damagerAgent.agentInteractions.LetGo (otherAgent, damagerAgent);
								}
							}
						}
					}
				}
			}
		}

		// Victim modifiers stack multiplicatively in this order, e.g. 30 with ResistDamageMedium and
		// Frozen is 30 / 1.5 * 2 = 40.
		if (agent != null) {
			if (agent.statusEffects.hasTrait ("NumbToPain")) {
				damage /= 3f;
			}	
			if (agent.statusEffects.hasTrait ("ResistDamageSmall")) {
				damage /= 1.25f;
			}	
			if (agent.statusEffects.hasTrait ("ResistDamageMedium")) {
				damage /= 1.5f;
			}	
			if (agent.statusEffects.hasTrait ("ResistDamageLarge")) {
				damage /= 2f;
			}		
			if (agent.statusEffects.hasTrait ("Giant")) {
				damage /= 3f;
			}	
			if (agent.statusEffects.hasTrait ("Shrunk")) {
				damage *= 3f;
			}	
			if (agent.statusEffects.hasTrait ("Diminutive")) {
				damage *= 1.5f;
			}	
			if (agent.frozen) {
				damage *= 2f;
			}
			if (damagerAgent != null && !testOnly) {
				// Clovers and the trait add on top of the base chance, e.g. base 4 with a
				// FourLeafClover and IncreasedCritChance gives 10.
				int critChance = damagerAgent.critChance;
				if (damagerAgent.inventory.HasItem ("FourLeafClover")) {
					critChance += 3;
				}	
				if (damagerAgent.inventory.HasItem ("FiveLeafClover")) {
					critChance += 5;
				}	
				if (damagerAgent.inventory.HasItem ("SixLeafClover")) {
					critChance += 7;
				}		
				if (damagerAgent.statusEffects.hasTrait ("IncreasedCritChance")) {
					critChance += 3;
				}		

				// Range(0,100) yields 0..99, so critChance N gives exactly N percent; the
				// attacker's clover items raise the chance.
				if (Random.Range (0, 100) <= critChance - 1) {
					damage *= 2f;
					agent.critted = true;
				}
			}
			// Victim armor wears by twice the damage, truncated: "Everything" armor on any hit,
			// "Bullet" or "Fire" armor only on that damage type.
			if (agent.inventory.equippedArmor != null && !testOnly) {
				InvItem curArmor = agent.inventory.equippedArmor;
				if (curArmor.armorDepletionType == "Everything") {
					agent.inventory.DepleteArmor ("Normal", (int)(damage * 2f));
				} else if (curArmor.armorDepletionType == "Bullet" && damageType == "Bullet") {
					agent.inventory.DepleteArmor ("Normal", (int)(damage * 2f));
				} else if (curArmor.armorDepletionType == "Fire" && damageType == "Fire") {
					agent.inventory.DepleteArmor ("Normal", (int)(damage * 2f));
				}
			}
			if (agent.inventory.equippedArmorHead != null && !testOnly) {
				InvItem curArmor = agent.inventory.equippedArmorHead;
				if (curArmor.armorDepletionType == "Everything") {
					agent.inventory.DepleteArmor ("Head", (int)(damage * 2f));
				} else if (curArmor.armorDepletionType == "Bullet" && damageType == "Bullet") {
					agent.inventory.DepleteArmor ("Head", (int)(damage * 2f));
				} else if (curArmor.armorDepletionType == "Fire" && damageType == "Fire") {
					agent.inventory.DepleteArmor ("Head", (int)(damage * 2f));
				}
			}
			if (!testOnly) {
				// Every real hit on an agent sets its attack cooldown to 2.
				agent.attackCooldown = 2f;
			}
		}

		// Capped at 200, then truncated and clamped to 1..1000, so any hit deals at least 1, e.g.
		// 0.4 becomes 1.
		if (damage > 200f) {
			damage = 200f;
		}	
		int finalDamage = Mathf.Clamp ((int)damage, 1, 1000);

		// The one exception to the minimum of 1: a thrown item with exactly zero damage returns 0.
		if (damagerObject.CompareTag ("Item") && damageType == "Throw" && damage == 0f) {
			finalDamage = 0;
		}	

		if (damagerAgent != null && agent != null && !testOnly) {
			// Hate is added only when the attacker is visible and the hit won't kill, by the
			// damage clamped to 5..200.
			if (damagerAgent.invisible == false && finalDamage < agent.health) {
				bool pushChange = false;
				string curRel = agent.relationships.GetRel (damagerAgent);
				// Bystanders are alerted only when the victim was not already Hateful or Aligned
				// toward the attacker.
				if (curRel != "Hateful" && curRel != "Aligned") {
					pushChange = true;
				}
				
				agent.relationships.AddRelHate (damagerAgent, Mathf.Clamp (finalDamage, 5, 200));
				if (pushChange) {
					Agent otherAgent;
					for (int i = 0; i < gc.agentList.Count; i++) {
						otherAgent = gc.agentList [i];
						// Alive, non-ghost agents that are AI-active or players, within 13.44
						// units, sharing the victim's prisoner value and counted Aligned or
						// LightAligned by the victim run an alignment check against it.
						if (otherAgent.brain.active || otherAgent.isPlayer > 0) {
							if (agent != otherAgent && otherAgent.dead == false && otherAgent.ghost == false && agent.prisoner == otherAgent.prisoner) {
								if (Vector2.Distance (agent.tr.position, otherAgent.tr.position) < 13.44f) {
									string tempRel = agent.relationships.GetRel (otherAgent);
									if (tempRel == "Aligned" || tempRel == "LightAligned") {
										otherAgent.relationships.AlignmentCheck (agent);
									}	
								}
							}
						}
					}
				}
			}
			// Hit-tracking fields are set on every real hit between two agents, fatal or not.
			agent.justHitByAgent = damagerAgent;
			agent.justHitByAgent2 = damagerAgent;
			agent.lastHitByAgent = damagerAgent;
			// Enforcers are alerted both ways when neither party is inhuman, with radius 10.8 for
			// explosions and 7.4 for everything else.
			if (damagerAgent.inhuman == false && agent.inhuman == false) {
				if (damagerObject.CompareTag ("Explosion")) {
					gc.EnforcerAlertAttack (damagerAgent, agent, 10.8f);
					gc.EnforcerAlertAttack (agent, damagerAgent, 10.8f);
				} else {
					gc.EnforcerAlertAttack (damagerAgent, agent, 7.4f);
					gc.EnforcerAlertAttack (agent, damagerAgent, 7.4f);
				}
			}

			agent.damagedAmount = finalDamage;
			if (agent.agentName == "Slave") {
				StartCoroutine (agent.agentInteractions.OwnCheckSlaveOwners (agent, damagerAgent));
			}
			// hasAttacked is only set when the victim is a non-player agent with no employer.
			if (agent.isPlayer == 0 && agent.employer == null) {
				damagerAgent.hasAttacked = true;
			}
		}

		if (damagerAgent != null && objectReal != null) {
			if (!testOnly) {
				objectReal.lastHitByAgent = damagerAgent;
				objectReal.damagedAmount = finalDamage;
				// Hitting a quest object runs an ownership check for the attacker.
				if (objectReal.useForQuest != null || objectReal.destroyForQuest != null) {
					gc.OwnCheck (damagerAgent, objectReal.gameObject, "Normal");
				}
			}
			// An attacker whose sprite x-scale exceeds 1 deals exactly 99 to an ObjectReal; this
			// applies in test mode too.
			if (damagerAgent.agentSpriteTransform.localScale.x > 1f) {
				finalDamage = 99;
			}	
		}


		// Shotgun pellets hitting a non-ObjectReal are not applied here: their damage is summed
		// into tickEndDamage and applied once in LateUpdate, and the sentinel 9999 tells the
		// caller this hit was deferred. A test-only estimate is returned as it is.
		if (giveCut && objectReal == null && !testOnly) {
			tickEndDamage += finalDamage;
			// Only the latest pellet's object and rotation are kept; the damage is what adds up.
			tickEndObject = damagerObject;
			tickEndRotation = damagerObject.tr.rotation;
			if (tickEndObject.CompareTag ("Bullet")) {
				tickEndBullet = (Bullet)tickEndObject;
			}
			return 9999;
		}
		return finalDamage;
	}

	//Determine the buttons that this object uses when interacted with
	public virtual void DetermineButtons ()
	{ 
		// Subclasses call this first and then add their own entries, keeping the three lists the
		// same length.
		buttons.Clear ();
		buttonsExtra.Clear ();
		buttonPrices.Clear ();
	}

	/*Click a button for an object
   * Button: Attack
   */
	public virtual void PressedButton (string buttonText)
	{
		// A button pressed without a price goes through the priced overload with price 0.
		PressedButton (buttonText, 0);
	}

	//Click a button for an object with extra data
	public virtual void PressedButton (string buttonText, int buttonPrice)
	{
		// justPressedInteract is set for non-keyboard controllers, and for keyboard users only
		// when the Interact key check passes for this agent.
		if (interactingAgent.controllerType != "Keyboard" || (interactingAgent.controllerType == "Keyboard"	
			    && interactingAgent.gc.playerControl.keyCheck ("Interact", interactingAgent))) {
			interactingAgent.mainGUI.invInterface.justPressedInteract = true;
		}
	}

	//Highlight one of the buttons for an object
	//Button: Attack
	public virtual void EnteredButton (string buttonText)
	{
	}

	/*Use an item on an object
   * Item: Battery
   * Object: Protogen, Switch, Shield Generator1, Generator1, Auto Sentry
   *           Teleporter, Excavator, Grave
   */
	public virtual bool UseItemOnObject (InvItem item, int slotNum, string combineType, string useOnType)
	{
		// Returning false tells the caller the item was not used; subclasses that accept items
		// override it.
		return false;
	}

	public virtual bool playerHasUsableItem (InvItem myItem)
	{
		return false;
	}

	public void ShowChest ()
	{
		// Needs interactingAgent and objectInvDatabase set.
		interactingAgent.worldSpaceGUI.ShowChest (go, objectInvDatabase, interactingAgent);
	}

	public void HideChest ()
	{
		if (interactingAgent != null) {
			interactingAgent.worldSpaceGUI.HideChest (interactingAgent);
			if (objectInvDatabase != null) {
				// An emptied real chest becomes unlit and non-interactable, its light is turned
				// off and lighting recomputed, and its non-quest marker is destroyed; this expects
				// an ObjectReal component.
				if (chestReal && objectInvDatabase.isEmpty ()) {
					GetComponent<ObjectReal> ().noLight = true;
					GetComponent<ObjectReal> ().interactable = false;
					if (lightReal != null) {
						lightReal.gameObject.SetActive (false);
						gc.spawnerMain.SetLighting (this);
					}
					if (nonQuestObjectMarker != null) {
						Destroy (nonQuestObjectMarker);
					}
				}
			}
		}
	}

	public void ShowNPCChest ()
	{
		ShowNPCChest (specialInvDatabase);
	}

	public void ShowNPCChest (InvDatabase myDatabase)
	{
		// The object buttons are hidden so the chest view replaces them.
		interactingAgent.worldSpaceGUI.ShowNPCChest (go, myDatabase, interactingAgent);	
		HideObjectButtons ();
	}

	public void HideNPCChest ()
	{
		if (interactingAgent != null) {
			interactingAgent.worldSpaceGUI.HideNPCChest (interactingAgent);
		}
	}

	public void ShowUseOn (string useOnType)
	{
		interactingAgent.mainGUI.ShowUseOnInventory (go, interactingAgent, useOnType);
		HideObjectButtons ();
	}

	public void HideUseOn ()
	{
		if (interactingAgent != null) {
			// The inventory is closed only if the use-on view is the one open, so an inventory
			// opened another way stays up.
			if (interactingAgent.worldSpaceGUI.openedUseOn) {
				interactingAgent.mainGUI.HideInventory ();
			}
		}
	}

	public void ShowObjectButtons ()
	{
		interactingAgent.worldSpaceGUI.ShowObjectButtons (go, buttons, buttonsExtra, buttonPrices);
	}

	public void HideObjectButtons ()
	{
		if (interactingAgent != null) {
			interactingAgent.worldSpaceGUI.HideObjectButtons ();
		}
	}

	public void ShowBigImage (string textName, string imageName, string special)
	{
		interactingAgent.mainGUI.ShowBigImage (textName, imageName, special, this);
		// The GUI remembers which object opened the image.
		interactingAgent.worldSpaceGUI.intObject = go;
	}

	public void HideBigImage ()
	{
		if (interactingAgent != null) {
			interactingAgent.mainGUI.HideBigImage ();
		}
	}

	public void ShowScrollingMenu (string type)
	{
		interactingAgent.mainGUI.ShowScrollingMenu (type, this, interactingAgent);
		interactingAgent.worldSpaceGUI.HideObjectButtons ();
	}

	public void HideScrollingMenu ()
	{
		if (interactingAgent != null) {
			interactingAgent.mainGUI.HideScrollingMenu ();
		}
	}

	public bool TargetObject (PlayfieldObject otherObject, string combineType)
	{
		return playfieldObjectInteractions.TargetObject (this, interactingAgent, otherObject, combineType);
	}

	public void SetupSpecialInvDatabase ()
	{
		bool createSpecialInvDatabase = true;
		// Agents that are players, NPCs carried from an earlier level, or that appear after
		// loading is complete get no new database; all other objects always get one.
		if (CompareTag ("Agent")) {
			if (GetComponent<Agent> ().isPlayer > 0 ||
			    GetComponent<Agent> ().npcFromPreviousLevel > 0 ||
			    gc.loadComplete) {
				createSpecialInvDatabase = false;
			}
		}
		if (createSpecialInvDatabase) {
			// The new database is parented to this object at its position, so it moves with it.
			GameObject curInvDatabase = ((GameObject)Instantiate (gc.spawnerMain.specialInvDatabasePrefab));
			curInvDatabase.transform.parent = tr;
			curInvDatabase.transform.position = tr.position;
			specialInvDatabase = curInvDatabase.GetComponent<InvDatabase> ();
		}
	}

	public Vector3 FindDamageNoisePos (Vector3 originalPos)
	{
		Vector3 damageNoisePos = originalPos;
		// Prison windows, doors and bars move the noise 0.16 units along their facing, e.g. an "S"
		// door at (2, 3) gives (2, 3.16); other prison objects, prisoner agents and prison items
		// return the fixed point (5000, 5000, 5000), and anything else keeps originalPos.
		if (playfieldObjectType == "ObjectReal") {
			ObjectReal objectReal = (ObjectReal)this;
			if (objectReal.prisonObject != 0) {
				if (objectReal.objectName == "Window" || objectReal.objectName == "Door" || objectReal.objectName == "Bars") {
					if (objectReal.direction == "S") {
						damageNoisePos = new Vector3 (objectReal.tr.position.x, objectReal.tr.position.y + 0.16f, objectReal.tr.position.z);
					} else if (objectReal.direction == "N") {
						damageNoisePos = new Vector3 (objectReal.tr.position.x, objectReal.tr.position.y - 0.16f, objectReal.tr.position.z);
					} else if (objectReal.direction == "E") {
						damageNoisePos = new Vector3 (objectReal.tr.position.x - 0.16f, objectReal.tr.position.y, objectReal.tr.position.z);
					} else if (objectReal.direction == "W") {
						damageNoisePos = new Vector3 (objectReal.tr.position.x + 0.16f, objectReal.tr.position.y, objectReal.tr.position.z);
					}
				} else {
					damageNoisePos = new Vector3 (5000, 5000, 5000);
				}
			}
		} else if (playfieldObjectType == "Agent") {
			Agent agent = (Agent)this;
			if (agent.prisoner > 0) {
				damageNoisePos = new Vector3 (5000, 5000, 5000);
			}
		} else if (playfieldObjectType == "Item") {
			Item item = (Item)this;
			if (item.prisonObject > 0) {
				damageNoisePos = new Vector3 (5000, 5000, 5000);
			}
		}
		return damageNoisePos;
	}

	/// <summary>
	/// Empty hook for subclasses that react to what destroyed them.
	/// </summary>
	public virtual void DestroyMe (PlayfieldObject damagerObject)
	{
	}

	public virtual void DestroyMe ()
	{
		// Noises and bullets skip the danger, trigger, interest and relationship cleanup and go
		// straight to unregistering.
		if (!CompareTag ("Noise") && !CompareTag ("Bullet")) {
			if (!CompareTag ("Bullet")) {
				// Non-prison dangers have their path penalty zeroed and reapplied and tile
				// penalties refreshed at their position before the danger is destroyed.
				if (danger != null && danger.dangerType != "Prison") {
					danger.GetComponent<GraphUpdateScene> ().penaltyDelta = 0;
					danger.GetComponent<GraphUpdateScene> ().Apply ();
					gc.tileInfo.RefreshPenalties (danger.tr.position);
					danger.DestroyMe (false);
				}
			}
			Agent tempAgent = null;
			for (int i = 0; i < gc.agentList.Count; i++) {
				tempAgent = gc.agentList [i];
				// This object and its direct children are taken out of every agent's interaction
				// trigger list.
				if (tempAgent.interactionHelper != null && tempAgent.interactionHelper.TriggerList.Contains (base.gameObject)) {
					tempAgent.interactionHelper.TriggerList.Remove (base.gameObject);
				}
				foreach (Transform child in tr) {
					if (tempAgent.interactionHelper != null && (tempAgent.interactionHelper.TriggerList.Contains (child.gameObject))) {
						tempAgent.interactionHelper.TriggerList.Remove (child.gameObject);
					}
				}
				if (CompareTag ("ObjectReal") && tempAgent.interests != null) {
					// Only the first matching interest is removed; the break leaves the foreach
					// right after Remove, since continuing would throw for a modified list.
					foreach (Interest interest in tempAgent.interests) {
						if (interest.playfieldObject == this) {
							tempAgent.interests.Remove (interest);
							if (tempAgent.interest == interest) {
								tempAgent.interest = null;
							}
							break;
						}
					}
				}

				if (CompareTag ("Agent")) {
					Agent deadAgent = (Agent)this;
					// The dead agent's relationship entry is removed from both RelList and the
					// UID-keyed RelDic, again breaking right after Remove.
					foreach (Relationship rel in tempAgent.relationships.RelList) {
						if (rel.agent == deadAgent) {
							tempAgent.relationships.RelList.Remove (rel);
							tempAgent.relationships.RelDic.Remove (UID);
							break;
						}
					}
				}
			}
		}

		gc.playfieldObjectDic.Remove (UID);

		if (CompareTag ("ObjectReal")) {
			gc.objectRealDic.Remove (GetComponent<ObjectReal> ().objectRealID);
			gc.objectRealList.Remove ((ObjectReal)this);
		} else if (CompareTag ("Agent")) {
			Agent tempAgent = (Agent)this;
			// Agents also drop their melee's UID entry and every agent registry, then their
			// markers, talk text, state indicator, health bar, status texts and object info.
			gc.playfieldObjectDic.Remove (tempAgent.melee.UID);
			gc.agentDic.Remove (tempAgent.agentID);
			gc.agentDicWithBackups.Remove (tempAgent.agentID);
			gc.agentList.Remove (tempAgent);
			gc.agentListWithBackups.Remove (tempAgent);
			if (tempAgent.questObjectMarker != null) {
				Destroy (tempAgent.questObjectMarker);
			}
			if (tempAgent.nonQuestObjectMarker != null) {
				Destroy (tempAgent.nonQuestObjectMarker);
			}
			if (tempAgent.talkText != null) {
				tempAgent.talkText.DestroyMe ();
			}
			if (tempAgent.stateIndicator != null) {
				tempAgent.stateIndicator.DestroyMe ();
			}
			if (tempAgent.agentHealthBar != null) {
				Destroy (tempAgent.agentHealthBar.gameObject);
			}
			for (int i = 0; i < gc.statusTextList.Count; i++) {
				if (gc.statusTextList [i].playfieldObject == this) {
					gc.statusTextList [i].DestroyMe ();
				}
			}
			for (int i = 0; i < gc.objectInfoList.Count; i++) {
				if (gc.objectInfoList [i].playfieldObject == this) {
					gc.objectInfoList [i].DestroyMe ();
				}
			}

		} else if (CompareTag ("Item") || CompareTag ("Wreckage")) {
			gc.itemDic.Remove (GetComponent<Item> ().itemID);
			gc.itemList.Remove ((Item)this);
		} else if (CompareTag ("Bullet")) {
			gc.bulletDic.Remove (GetComponent<Bullet> ().bulletID);
			gc.bulletList.Remove ((Bullet)this);
		} else if (CompareTag ("Noise")) {
			gc.noiseDic.Remove (GetComponent<Noise> ().noiseID);
			gc.noiseList.Remove (GetComponent<Noise> ());
		}
		// The chest lookup is wrapped so any exception from it is ignored.
		if (CompareTag ("Agent") || CompareTag ("ObjectReal")) {
			try {
				GetComponent<InvDatabase> ();
				gc.chestDic.Remove (GetComponent<ObjectReal> ().chestID);
			} catch {

			}
		}

		//we are killing an object that the player has stuff selected on	
		if (mainGUI.invInterface.cursorTextString.text == objectName) {
			mainGUI.invInterface.cursorTextString.text = string.Empty;
			mainGUI.invInterface.HideCursorText ();
		} else if (CompareTag ("ObjectReal")) {
			if (mainGUI.invInterface.cursorTextString.text.Contains (GetComponent<ObjectReal> ().objectRealRealName)) {
				mainGUI.invInterface.cursorTextString.text = string.Empty;
				mainGUI.invInterface.HideCursorText ();
			}	
			timeCountdownClock = -1;
		} else if (CompareTag ("Agent")) {
			if (mainGUI.invInterface.cursorTextString.text.Contains (GetComponent<Agent> ().agentRealName)) {
				mainGUI.invInterface.cursorTextString.text = string.Empty;
				mainGUI.invInterface.HideCursorText ();
			}	
			timeCountdownClock = -1;
		} else if (CompareTag ("Item")) {
			if (mainGUI.invInterface.cursorTextString.text.Contains (GetComponent<Item> ().invItem.invItemRealName)) {
				mainGUI.invInterface.cursorTextString.text = string.Empty;
				mainGUI.invInterface.HideCursorText ();
			}	
			timeCountdownClock = -1;
		}

		if (CompareTag ("Noise")) {
			// Noises go back to the pool straight away.
			gameObject.Recycle ();
		} else if (CompareTag ("Item") || CompareTag ("Wreckage") || CompareTag ("Bullet") || CompareTag ("Explosion") || CompareTag ("Fire") || CompareTag ("Gas")) {
			// Pooled types first return their temporary lights and particle effect child to the
			// pool; a missing child throws and is ignored.
			try {
				tr.FindChild ("LightTemp(Clone)").gameObject.Recycle ();
			} catch {

			}	
			try {
				tr.FindChild ("LightTemp2(Clone)").gameObject.Recycle ();
			} catch {

			}	
			try {
				tr.GetComponentInChildren<ParticleEffect> ().gameObject.Recycle ();
			} catch {

			}
			if (CompareTag ("Item")) {
				// Items reset highlight, flashing, danger and use-with state before pooling, so a
				// reused item starts clean.
				objectSprite.SetHighlight ("Off");
				objectSprite.flashingRepeatedly = false;
				objectSprite.dangerous = false;
				objectSprite.useWithItem [0] = false;
				objectSprite.useWithItemB [0] = false;
				objectSprite.useWithItem [1] = false;
				objectSprite.useWithItemB [1] = false;
				objectSprite.curShader [0] = "Off";
				objectSprite.curHighlight [0] = "Off";
				objectSprite.curShader [1] = "Off";
				objectSprite.curHighlight [1] = "Off";
				objectSprite.RefreshRenderer ();
			}
			gameObject.Recycle ();
		} else if (CompareTag ("ObjectReal")) {
			// Real objects are not removed; DestroyObjectExtras turns them into a broken, inert
			// husk.
			DestroyObjectExtras ();
		} else if (CompareTag ("Agent")) {
			Agent deadAgent = GetComponent<Agent> ();
			// Main quests whose first target names a quest item the dead agent carried are marked
			// Failed.
			foreach (InvItem curItem in deadAgent.inventory.InvItemList) {
				if (curItem.questItem) {
					foreach (Quest curQuest in gc.quests.mainQuestList) {
						if (curItem.invItemName == curQuest.questTargetName1) {
							gc.quests.SetQuestProgress (curQuest, "Failed");
							gc.quests.StartCoroutine (gc.quests.QuestUpdateBig (curQuest, "Failed"));
						}	
					}	
				}
			}
			Destroy (deadAgent.agentHealthBar);
			Destroy (go);
		} else {
			Destroy (go);
		}
	}
		
	void OnDestroy ()
	{
		// Also runs when Unity destroys the GameObject by other means; removing a key or item that
		// is already gone does nothing.
		if (CompareTag ("ObjectReal")) {
			gc.objectRealDic.Remove (GetComponent<ObjectReal> ().objectRealID);
			gc.objectRealList.Remove (GetComponent<ObjectReal> ());
		}
	}
		
	IEnumerator Destroying ()
	{
		// Waits sixty times the current frame time, e.g. one second at 60 frames per second.
		yield return new WaitForSeconds (Time.deltaTime * 60f);
		if (CompareTag ("Bullet") || CompareTag ("Explosion") || CompareTag ("Fire") || CompareTag ("Gas") || CompareTag ("Noise")) {
			gameObject.Recycle ();
		} else {
			Destroy (go);
		}
	}

	public void DestroyObjectExtras ()
	{
		ObjectReal thisObject = GetComponent<ObjectReal> ();
		// A sprite named objectName + "Broken" is used when its id is non-zero, the object isn't a
		// Window and noBrokenSprite is off; otherwise the sprite is cleared.
		if (spr.GetSpriteIdByName (objectName + "Broken") != 0 && objectName != "Window" && !thisObject.noBrokenSprite) {
			spr.SetSprite (objectName + "Broken");
		} else {
			spr.SetSprite ("Clear");
		}	
		// All lights are switched off before SetLighting runs so the recomputed lighting leaves
		// this object out.
		thisObject.noLight = true;
		if (lightReal != null) {
			lightReal.gameObject.SetActive (false);
		}
		if (lightTemp != null) {
			lightTemp.gameObject.SetActive (false);
		}
		if (lightRealSpecial != null) {
			lightRealSpecial.gameObject.SetActive (false);
		}
		gc.spawnerMain.SetLighting (this);
		thisObject.objectSprite.SetHighlight ("Off");
		objectSprite.flashingRepeatedly = false;
		gc.tileInfo.DirtyWalls ();
		objectSprite.dangerous = false;
		objectSprite.useWithItem [0] = false;
		objectSprite.useWithItemB [0] = false;
		objectSprite.useWithItem [1] = false;
		objectSprite.useWithItemB [1] = false;
		objectSprite.curShader [0] = "Off";
		objectSprite.curHighlight [0] = "Off";
		objectSprite.curShader [1] = "Off";
		objectSprite.curHighlight [1] = "Off";
		objectSprite.RefreshRenderer ();
		// The husk leaves the registries and loses its colliders and hitbox so nothing can hit or
		// path around it.
		gc.objectRealDic.Remove (thisObject.objectRealID);
		gc.objectRealList.Remove (thisObject);
		if (thisObject.objectCollider != null) {
			thisObject.objectCollider.enabled = false;
		}
		if (thisObject.tr.FindChild ("MovingObjectItemCollider") != null) {
			thisObject.tr.FindChild ("MovingObjectItemCollider").gameObject.SetActive (false);
		}
		thisObject.objectHitbox.enabled = false;

		// Same danger cleanup as DestroyMe: zero the path penalty, apply it, refresh tiles and
		// destroy the danger.
		if (thisObject.dangerHelper != null) {
			if (thisObject.dangerHelper.danger != null) {
				thisObject.dangerHelper.danger.GetComponent<GraphUpdateScene> ().penaltyDelta = 0;
				thisObject.dangerHelper.danger.GetComponent<GraphUpdateScene> ().Apply ();
				gc.tileInfo.RefreshPenalties (thisObject.dangerHelper.danger.tr.position);
				thisObject.dangerHelper.danger.DestroyMe (false);
			}
		}

		if (destroyedByFire != null || burnt) {
			if (thisObject.fireProof == false) {
				spr.color = gc.burntColor;
				burnt = true;
			}
		}
		if (stateIndicator != null) {
			stateIndicator.StateIndicatorOff ();
		}
		thisObject.RemoveObjectAgent ();
		if (questObjectMarker != null) {
			Destroy (questObjectMarker);
		}
		if (nonQuestObjectMarker != null) {
			Destroy (nonQuestObjectMarker);
		}
		if (homeBaseMarker != null) {
			Destroy (homeBaseMarker);
		}
		if (thisObject.animator != null) {
			thisObject.animator.Play ("NoAnim", -1, 0f);
		}
		if (fire != null) {
			if (!fire.destroying) {
				fire.timeLeft = 0;
				fire.DestroyMe ();
			}
		}
		if (thisObject.objectShadow != null) {
			Destroy (thisObject.objectShadow);
		}	
		if (thisObject.objectShadowCustom != null) {
			Destroy (thisObject.objectShadowCustom);
		}	
		// Marks the object destroyed and static.
		thisObject.destroyed = true;
		go.isStatic = true;
	}
		
	public float moneyCostDurabilityAmmo (InvItem myItem, int moneyAmt, float moneyAmtFloat)
	{
		// AmmoDispenser prices are not adjusted; other objects scale projectile weapons by
		// remaining ammo and melee weapons by durability out of 100, with a floor at 40% of the
		// base price, then add 40 per content item.
		if (objectName != "AmmoDispenser") {
			if (myItem.itemType == "WeaponProjectile") {
				// E.g. base 100 with 5 of 20 ammo gives 25, raised to the floor of 40, plus 40 for
				// one content item makes 80.
				moneyAmtFloat *= (float)myItem.invItemCount / (float)myItem.maxAmmo;
				if (moneyAmtFloat <= moneyAmt * .4f) {
					moneyAmtFloat = moneyAmt * .4f;
				}
				moneyAmtFloat += (myItem.contents.Count * 40);
			} else if (myItem.itemType == "WeaponMelee") {
				moneyAmtFloat *= myItem.invItemCount / 100f;
				if (moneyAmtFloat <= moneyAmt * .4f) {
					moneyAmtFloat = moneyAmt * .4f;
				}
				moneyAmtFloat += (myItem.contents.Count * 40);
			}
		}
		return moneyAmtFloat;
	}
		
	public int determineMoneyCost (int moneyAmt)
	{
		// An empty transaction type applies only the relationship discount for agents.
		return determineMoneyCost (moneyAmt, string.Empty);
	}
		
	public int determineMoneyCost (InvItem myItem, int moneyAmt, string transactionType)
	{
		float moneyAmtFloat = moneyAmt;
		// Durability and ammo are applied first and the result is truncated before trader and
		// relationship modifiers.
		moneyAmtFloat = moneyCostDurabilityAmmo (myItem, moneyAmt, moneyAmtFloat);
		return determineMoneyCost ((int)moneyAmtFloat, transactionType);
	}
		
	public int determineMoneyCost (int moneyAmt, string transactionType)
	{
		float moneyAmtFloat = moneyAmt;
		// Only agents adjust prices; other objects return the amount truncated.
		if (playfieldObjectType == "Agent") {
			if (transactionType == "AgentItemSale") {
				// A voucher makes an item sale free; otherwise GoodTrader pays 75% and BadTrader
				// 125%, and LowCostJobs makes jobs 75%.
				if (interactingAgent.usingVoucher) {
					moneyAmtFloat = 0;
				} else if (interactingAgent.statusEffects.hasTrait ("GoodTrader")) {
					moneyAmtFloat = moneyAmtFloat * .75f;
				} else if (interactingAgent.statusEffects.hasTrait ("BadTrader")) {
					moneyAmtFloat = moneyAmtFloat * 1.25f;
				}
			} else if (transactionType == "Job") {
				if (interactingAgent.statusEffects.hasTrait ("LowCostJobs")) {
					moneyAmtFloat = moneyAmtFloat * .75f;
				}	
			}

			Agent selectedAgent = (Agent)this;
			// The seller's relationship toward the buyer then stacks, e.g. 100 for a GoodTrader
			// with an Aligned seller is 100 × 0.75 × 0.7 = 52.5, returned as 52.
			string curRel = selectedAgent.relationships.GetRel (interactingAgent);
			if (curRel == "Friendly") {
				moneyAmtFloat *= .9f;
			} else if (curRel == "LightAligned") {
				moneyAmtFloat *= .8f;
			} else if (curRel == "Aligned") {
				moneyAmtFloat *= .7f;
			}
		}

		moneyAmt = (int)moneyAmtFloat;
		return moneyAmt;
	}
		
	public int determineMoneyCostSelling (InvItem myItem, int moneyAmt)
	{
		return determineMoneyCostSelling (myItem, moneyAmt, string.Empty);
	}
		
	public int determineMoneyCostSelling (InvItem myItem, int moneyAmt, string transactionType)
	{
		float moneyAmtFloat = moneyAmt;
		moneyAmtFloat = moneyCostDurabilityAmmo (myItem, moneyAmt, moneyAmtFloat);
		// A PortableSellOMatic pays half; otherwise an agent buyer pays GoodTrader sellers 125%
		// and BadTrader sellers 75%; other objects pay the adjusted value.
		if (transactionType == "PortableSellOMatic") {
			moneyAmtFloat /= 2f;
		} else if (playfieldObjectType == "Agent") {
			if (interactingAgent.statusEffects.hasTrait ("GoodTrader")) {
				moneyAmtFloat = moneyAmtFloat * 1.25f;
			} else if (interactingAgent.statusEffects.hasTrait ("BadTrader")) {
				moneyAmtFloat = moneyAmtFloat * .75f;
			}
		}
		moneyAmt = (int)moneyAmtFloat;
		return moneyAmt;
	}

	public IEnumerator Operating (Agent myAgent, InvItem item, float timeToUnlock, bool makeNoise, string barType)
	{
		bool stoppedOperating = false;
		// The agent can change the base time for this object; the result is both the countdown and
		// the denominator of the bar.
		float originalTimeToUnlock = myAgent.FindOperatingTime (this, timeToUnlock);
		timeToUnlock = originalTimeToUnlock;
		// Starting at 0 makes the first tick emit noise and run the ownership check at once, then
		// every 0.1 seconds.
		float timeToOwnCheck = 0f;
		operatingItem = item;
		operatingAgent = myAgent;
		operatingBarType = barType;
		myAgent.worldSpaceGUI.intObject = go;
		if (barType == "Arresting") {
			gc.audioHandler.Play (myAgent, "OperatingArrest");
		} else {
			gc.audioHandler.Play (myAgent, "Operating");
		}
		myAgent.isOperating = true;
		myAgent.operatingBar.go.SetActive (true);
		myAgent.mainGUI.StartCoroutine (myAgent.mainGUI.ShowInterfaceAnim ("OperatingBar"));

		myAgent.operatingBar.myText.text = gc.nameDB.GetName (barType, "Interface");
		myAgent.mainGUI.HideInventory ();
		myAgent.worldSpaceGUI.HideUseOn (myAgent);
		myAgent.worldSpaceGUI.HideObjectButtons ();
		gc.tileInfo.DirtyWalls ();
		int firstTicks = 0;
		do {
			yield return new WaitForFixedUpdate ();
			// A near interaction is cancelled when the agent's trigger no longer touches the
			// object's sprite.
			if (myAgent.interactionHelper.TriggerList.Contains (objectSprite.go) == false &&
			    myAgent.interactionHelper.interactingFar == false) {
				stoppedOperating = true;
			}	
			if (myAgent.interactionHelper.interactingFar) {
				// A far interaction is cancelled once the agent leaves its screen; in split screen
				// player 1 must stay in the left half and player 2 in the right half.
				Vector3 agentScreenPos = myAgent.agentCamera.originalCamera.WorldToScreenPoint (myAgent.tr.position);
				if (!gc.splitScreen) {
					if (agentScreenPos.x < 0 ||
					    agentScreenPos.y < 0 ||
					    agentScreenPos.x > Screen.width ||
					    agentScreenPos.y > Screen.height) {
						stoppedOperating = true;
					}
				} else {
					if (myAgent.isPlayer == 1) {
						if (agentScreenPos.x < 0 ||
						    agentScreenPos.y < 0 ||
						    agentScreenPos.x > Screen.width / 2 ||
						    agentScreenPos.y > Screen.height) {
							stoppedOperating = true;
						}
					} else if (myAgent.isPlayer == 2) {
						if (agentScreenPos.x < Screen.width / 2 ||
						    agentScreenPos.y < 0 ||
						    agentScreenPos.x > Screen.width ||
						    agentScreenPos.y > Screen.height) {
							stoppedOperating = true;
						}
					}
				}
			}
			// A hidden sprite cancels the action for non-agents.
			if (objectSprite.meshRenderer.enabled == false && playfieldObjectType != "Agent") {
				stoppedOperating = true;
			}	
			timeToUnlock -= Time.deltaTime;
			timeToOwnCheck -= Time.deltaTime;
			if (timeToOwnCheck <= 0f) {
				// Noise is made only for agents who aren't prisoners; a Slave target checks its
				// owners, anything else gets a normal ownership check.
				if (makeNoise && myAgent.prisoner == 0) {
					gc.spawnerMain.SpawnNoise (tr.position, 0.5f, null, null, myAgent);
				}	
				if (objectName == "Slave") {
					Agent slaveAgent = (Agent)this;
					StartCoroutine (slaveAgent.agentInteractions.OwnCheckSlaveOwners (slaveAgent, slaveAgent.operatingAgent));
				} else {
					gc.OwnCheck (myAgent, go, "Normal");
				}
				timeToOwnCheck = 0.1f;
			}
			// The bar shows the remaining fraction, e.g. 1.5 of 3 seconds left gives 0.5.
			float operatingBarLength = timeToUnlock / originalTimeToUnlock;
			myAgent.operatingBar.dTr.localScale = new Vector3 (operatingBarLength, myAgent.operatingBar.dTr.localScale.y, myAgent.operatingBar.dTr.localScale.z);
			// Cancel, special ability and attack keys are ignored for the first six ticks so the
			// key that started the action doesn't stop it.
			if (firstTicks > 5) {
				if (gc.playerControl.keyCheck ("Cancel", myAgent) ||
				    gc.playerControl.keyCheck ("SpecialAbility", myAgent) ||
				    gc.playerControl.keyCheck ("Attack", myAgent)) {
					stoppedOperating = true;
				}
			}
			// Opening any interface or dragging an item also cancels.
			if (myAgent.mainGUI.showingInterface || myAgent.mainGUI.invInterface.draggedItem.activeSelf) {
				stoppedOperating = true;
			}	
			firstTicks += 1;
		} while(stoppedOperating == false && timeToUnlock > 0f);
		// Only a run that reached zero time without cancelling counts as a use and calls
		// FinishedOperating.
		if (stoppedOperating == false) {
			if (operatingBarType == "Hacking") {
				gc.audioHandler.Play (myAgent, "OperatingElectronicsSuccess");
			}	
			gc.sessionData.endStats [myAgent.isPlayer].itemsUsed += 1;
			FinishedOperating ();
		} else {
			StopInteraction ();
			gc.spawnerMain.SpawnStatusText (myAgent, "PlayerHealthDown", gc.nameDB.GetName ("Canceled", "Interface"));
			// A cancelled arrest gives the target's arrester back as the last hitter and clears
			// the arrest links both ways; this expects gettingArrestedByAgent to be set.
			if (operatingBarType == "Arresting") {
				Agent thisAgent = (Agent)this;
				thisAgent.justHitByAgent = thisAgent.gettingArrestedByAgent;
				thisAgent.gettingArrestedByAgent.arrestingAgent = null;
				thisAgent.gettingArrestedByAgent = null;
			}
		}
		// Both operating sounds are stopped whichever one was playing.
		gc.audioHandler.Stop (myAgent, "Operating");
		gc.audioHandler.Stop (myAgent, "OperatingArrest");
		myAgent.isOperating = false;
		myAgent.mainGUI.StartCoroutine (myAgent.mainGUI.HideInterfaceAnim ("OperatingBar"));
	}

	public virtual void FinishedOperating ()
	{

	}

	public void TimeCountdown ()
	{
		// Meant to run on a repeat timer: each call shows the current value (except 0) and counts
		// down, e.g. starting at 3 it shows 3, 2, 1, and the fourth call reaches -1, cancels the
		// repeat and calls countdownReachedZero.
		string timeString = timeCountdownClock + string.Empty;
		if (timeCountdownClock == -1) {
			CancelInvoke ();
		} else {
			if (timeCountdownClock != 0) {
				gc.spawnerMain.SpawnStatusText (this, "NPCHealthDown", timeString);
			}	
			timeCountdownClock--;
			if (timeCountdownClock == -1) {
				CancelInvoke ();
				countdownReachedZero ();
			}
		}
	}

	public virtual void countdownReachedZero ()
	{

	}

	public bool moneySuccess (int moneyAmt)
	{
		// The amount 6789 is paid with one Banana instead of money; it succeeds only if a Banana
		// stack with at least one item is held, and returns without the sound, cash charge or
		// stats.
		if (moneyAmt == 6789) {
			if (interactingAgent.inventory.HasItem ("Banana")) {
				InvItem bananaItem = null;
				for (int bananaItemNum = 0; bananaItemNum < interactingAgent.inventory.InvItemList.Count; bananaItemNum++) {
					if (interactingAgent.inventory.InvItemList [bananaItemNum].invItemName == "Banana") {
						bananaItem = interactingAgent.inventory.InvItemList [bananaItemNum];
						break;
					}
				}	
				if (bananaItem.invItemCount < 1) {
					interactingAgent.SayDialogue ("NeedBananas");
					return false;
				} else {
					interactingAgent.inventory.SubtractFromItemCount (bananaItem, 1);
					return true;
				}
			} else {
				interactingAgent.SayDialogue ("NeedBananas");
				return false;
			}
		} else {
			// Otherwise the agent must hold at least moneyAmt; the purchase sound plays at the
			// main GUI's agent, money is subtracted and, for players, added to spending stats.
			if (interactingAgent.inventory.money.invItemCount < moneyAmt) {
				interactingAgent.SayDialogue ("NeedCash");
				return false;
			}
		} 
		gc.audioHandler.Play (mainGUI.agent, "BuyItem");
		interactingAgent.inventory.SubtractFromItemCount (interactingAgent.inventory.money, moneyAmt);
		if (interactingAgent.isPlayer > 0) {
			gc.sessionData.endStats [interactingAgent.isPlayer].moneySpent += moneyAmt;
		}
		return true;
	}

	public void MinimapDisplay ()
	{
		// Only real objects and agents get a marker, each with its own marker type.
		if (playfieldObjectType == "ObjectReal") {
			gc.quests.CreateQuestMarker (this, null, "NonQuestObject");
		} else if (playfieldObjectType == "Agent") {
			gc.quests.CreateQuestMarker (this, null, "NonQuestAgent");
		}
	}

	public void StopInteraction ()
	{
		// Every GUI this object could have opened is closed, including the second player's quest
		// sheet in co-op.
		HideChest ();
		HideNPCChest ();
		HideUseOn ();
		HideObjectButtons ();
		if (gc.mainGUI.bigImageScript.otherObject != null) {
			gc.mainGUI.bigImageScript.otherObject = null;
			HideBigImage ();	
		}	
		if (gc.mainGUI.questSheetScript.otherAgent != null) {
			gc.mainGUI.questSheetScript.otherAgent = null;
			gc.mainGUI.HideQuestSheet ();
		}	
		if (gc.coopMode && gc.mainGUI2.questSheetScript.otherAgent != null) {
			gc.mainGUI2.questSheetScript.otherAgent = null;
			gc.mainGUI2.HideQuestSheet ();
		}
		if (interactingAgent != null) {
			// pressedInteractTime is indexed by isPlayer - 1, so the interacting agent must be a
			// player (isPlayer 1 or more).
			gc.playerControl.pressedInteractTime [interactingAgent.isPlayer - 1] = 0f;
			interactingAgent.interactionHelper.interactionObject = null;
			interactingAgent.interactionHelper.interactionAgent = null;
			interactingAgent.interactionHelper.interactionObjectReal = null;
			interactingAgent.interactionHelper.interactionItem = null;
			interactingAgent.interactingUsingItem = null;
			interactingAgent.worldSpaceGUI.HideObjectNameDisplay ();
			interactingAgent.interactionHelper.boxCollider2D.size = new Vector2 (.98f, .98f);
			// Far interactions leave wasInteractingFar set, plus wasInteractingCounter for
			// counters; near ones turn the agent to face the object through its melee container
			// and update its eight-way direction.
			if (interactingAgent.interactionHelper.interactingFar == true) {
				if (interactingAgent.interactionHelper.interactingCounter == false) {
					interactingAgent.wasInteractingFar = true;
				} else {
					interactingAgent.wasInteractingFar = true;
					interactingAgent.wasInteractingCounter = true;
				}
			} else {
				interactingAgent.melee.meleeContainerMovement.RotateToObject (go);
				float meleeZ = interactingAgent.melee.tr.eulerAngles.z;
				interactingAgent.tr.eulerAngles = new Vector3 (interactingAgent.tr.eulerAngles.x, interactingAgent.tr.eulerAngles.y, meleeZ);
				interactingAgent.playerDir = interactingAgent.movement.FindAngle8Dir (meleeZ);
			}
			interactingAgent.interactionHelper.interactingFar = false;
			interactingAgent.interactionHelper.interactingCounter = false;
			// Clearing interactingAgent ends the interaction; later Show calls need a new Interact
			// first.
			interactingAgent = null;
		}	
		gc.playerAgent.checkUseWithItemsAgain = true;
		objectSprite.RefreshRenderer ();
	}

	IEnumerator StopInteraction2 ()
	{
		yield return new WaitForSeconds (0.1f);
		// Only valid on agents, since this is cast to Agent.
		Agent thisAgent = (Agent)this;
		thisAgent.playerDir = "X";
		thisAgent.objectSprite.RefreshRenderer ();
		Debug.Log ("HERE");
	}

	IEnumerator StopTickEndShakes ()
	{
		// Turns shakes off for three frames after each applied batch of pellet damage.
		tickEndShakes = false;
		yield return null;
		yield return null;
		yield return null;
		tickEndShakes = true;
	}
		
	protected virtual void LateUpdate ()
	{
		// Applies pellet damage collected by FindDamage once per frame, after all hits in that
		// frame are in.
		if (tickEndDamage > 0) {
			if (playfieldObjectType == "Agent") { 
				Agent damagedAgent = (Agent)this;
				damagedAgent.statusEffects.ChangeHealth (-tickEndDamage, tickEndObject);
				if (damagedAgent.justDied == false) {
					Agent shootingAgent = null;
					// The shake follows the shooter when it is a player, otherwise the victim when
					// it is a player; this expects tickEndBullet set from the deferred bullet.
					if (tickEndBullet.agent.isPlayer > 0) {
						shootingAgent = tickEndBullet.agent;
					} else if (damagedAgent.isPlayer > 0) {
						shootingAgent = damagedAgent;
					}
					if (damagedAgent != null && tickEndShakes) {
						// A surviving victim gets a strong shake and one freeze frame for totals
						// of 10 or more or when it is a player, and a light shake otherwise;
						// knockback is ten times the total, e.g. 12 gives 120.
						if (tickEndDamage >= 10) {
							gc.ScreenShake (0.2f, 80f, Vector2.zero, shootingAgent);
							gc.FreezeFrames (1);
						} else {
							if (damagedAgent.isPlayer > 0) {
								gc.ScreenShake (0.2f, 80f, Vector2.zero, shootingAgent);
								gc.FreezeFrames (1);
							} else {
								gc.ScreenShake (0.1f, 80f, Vector2.zero, shootingAgent);
								gc.FreezeFrames (0);
							}
						}
					}
					damagedAgent.movement.KnockBackBullet (tickEndRotation, damagedAgent.tickEndDamage * 10f, false, tickEndBullet);
				} else if (damagedAgent.isPlayer > 0 || tickEndBullet.agent.isPlayer > 0) {
					gc.ScreenShake (0.25f, 160f, Vector2.zero, tickEndBullet.agent);
					gc.FreezeFrames (2);
					damagedAgent.rb.velocity = Vector2.zero;
					damagedAgent.rb.angularVelocity = 0f;
					damagedAgent.movement.KnockBackBullet (tickEndRotation, damagedAgent.tickEndDamage * 20f, false, tickEndBullet);
				}
				if (tickEndShakes) {
					// Blood size follows the total: under 10 small, under 15 medium, otherwise
					// large.
					if (damagedAgent.tickEndDamage < 10) {
						gc.spawnerMain.SpawnParticleEffect ("BloodHit", damagedAgent.tr.position, tickEndBullet.tr.eulerAngles.z);
					} else if (damagedAgent.tickEndDamage < 15) {
						gc.spawnerMain.SpawnParticleEffect ("BloodHitMed", damagedAgent.tr.position, tickEndBullet.tr.eulerAngles.z);
					} else {
						gc.spawnerMain.SpawnParticleEffect ("BloodHitLarge", damagedAgent.tr.position, tickEndBullet.tr.eulerAngles.z);
					}
				}
				StartCoroutine (StopTickEndShakes ());
				tickEndDamage = 0;
				tickEndObject = null;
			} else if (playfieldObjectType == "ObjectReal") {
				ObjectReal damagedObjectReal = (ObjectReal)this;
				// Objects that accumulate damage keep a running total and receive that total on
				// each batch, e.g. 8 then 5 gives DamagedObject 8 and then 13.
				if (damagedObjectReal.damageAccumulates == false) {
					damagedObjectReal.DamagedObject (tickEndObject, tickEndDamage);
				} else {
					objectSprite.Flash ();
					damagedObjectReal.damageTotal += tickEndDamage;
					damagedObjectReal.DamagedObject (tickEndObject, damagedObjectReal.damageTotal);
				}
				if (tickEndObject.CompareTag ("Bullet")) {
					gc.OwnCheck (tickEndObject.GetComponent<Bullet> ().agent, damagedObjectReal.gameObject, "Normal", 1);
				}
				tickEndDamage = 0;
				tickEndObject = null;
			}
		}
	}
}
