using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The agent's timed status effects and its traits. Effects tick down once a second of game time
/// (curTime) and end when they pass 0; an active effect also counts as the trait of the same name.
/// The agent's health changes and its death, knockout, ghost and box states go through here.
/// </summary>
public class StatusEffects : MonoBehaviour
{
	GameController gc;
	public Agent agent;

	public List<StatusEffect> StatusEffectList = new List<StatusEffect>();
	public List<Trait> TraitList = new List<Trait>();

	// Equal to the agent itself while no special aim object is set.
	public PlayfieldObject specialAttackAimObject;

	public float specialAbilityCooldown;
	public float tickTimer;
	public int defaultEffectTime = 30;

	Vector3 originalSpriteScale;
	bool savedSpriteScale;

	static readonly string[] badStatusEffects = { "Slow", "Weak", "Confused", "Poisoned", "Dizzy", "DecreaseAllStats", "BadVision" };
	static readonly string[] criminalAgentNames = { "Thief", "Gangbanger", "GangbangerB", "Mobster", "Crepe", "Blahd", "Cannibal", "Slaver", "Vampire", "Goon", "Zombie" };

	void Awake()
	{
		gc = GameController.gameController;
		agent = GetComponent<Agent>();
		specialAttackAimObject = agent;
	}

	void Start()
	{
		if (agent == null)
			agent = GetComponent<Agent>();
		if (specialAttackAimObject == null)
			specialAttackAimObject = agent;
	}

	void Update()
	{
		if (agent == null || Time.timeScale == 0f)
			return;
		if (specialAbilityCooldown > 0f)
			specialAbilityCooldown -= Time.deltaTime;
		tickTimer += Time.deltaTime;
		if (tickTimer < 1f)
			return;
		tickTimer -= 1f;
		bool changed = false;
		for (int i = StatusEffectList.Count - 1; i >= 0; i--)
		{
			if (i >= StatusEffectList.Count)
				continue;
			StatusEffect se = StatusEffectList[i];
			TickEffect(se);
			if (se.infiniteTime || !StatusEffectList.Contains(se))
				continue;
			se.prevTime = se.curTime;
			se.curTime--;
			changed = true;
			if (se.curTime < 0)
				RemoveStatusEffect(se.statusEffectName, true);
		}
		if (changed)
			RefreshDisplays();
	}

	// Once-a-second work done by running effects.
	void TickEffect(StatusEffect se)
	{
		if (agent.dead)
			return;
		switch (se.statusEffectName)
		{
		case "Poisoned":
		case "Acid":
			ChangeHealth(-2f, se.causingAgent);
			break;
		case "OnFire":
			ChangeHealth(-3f, se.causingAgent);
			break;
		case "RegenerateHealth":
			ChangeHealth(1f);
			break;
		case "RegenerateHealthWhenLow":
			if (agent.health < agent.healthMax * 0.4f)
				ChangeHealth(1f);
			break;
		}
	}

	//----- Status effects -----

	public void AddStatusEffect(string statusEffectName)
	{
		AddStatusEffect(statusEffectName, true);
	}

	/// <summary>
	/// timed false gives an effect without a clock that lasts until RemoveStatusEffect (effects
	/// granted by worn items). Adding an effect that is already running restarts its clock.
	/// </summary>
	public void AddStatusEffect(string statusEffectName, bool timed)
	{
		if (string.IsNullOrEmpty(statusEffectName) || agent == null)
			return;
		if (agent.dead || (agent.preventStatusEffects && timed))
			return;
		StatusEffect se = FindStatusEffect(statusEffectName);
		int time = FindEffectTime(statusEffectName);
		if (se != null)
		{
			if (!timed)
				se.infiniteTime = true;
			se.prevTime = se.curTime;
			se.curTime = Mathf.Max(se.curTime, time);
			se.startTime = se.curTime;
			RefreshDisplays();
			return;
		}
		se = new StatusEffect();
		se.statusEffectName = statusEffectName;
		se.curTime = time;
		se.prevTime = time;
		se.startTime = time;
		// Worn-item effects and a bribe (it lasts the floor) have no clock; a bribe ends with the
		// floor, worn-item effects are given again by the item.
		se.infiniteTime = !timed || statusEffectName == "AboveTheLaw";
		se.keepBetweenLevels = timed && statusEffectName != "AboveTheLaw";
		se.causingAgent = agent.lastHitByAgent;
		StatusEffectList.Add(se);
		StartEffect(statusEffectName);
		if (agent.isPlayer > 0)
		{
			foreach (StatusEffectDisplay display in FindDisplays(false))
				display.AddDisplayPiece(se, null);
			foreach (BuffDisplay buffDisplay in FindBuffDisplays())
				buffDisplay.AddStatusEffect();
			RefreshDisplays();
		}
		if (timed)
			CreateBuffText(statusEffectName);
	}

	/// <summary>
	/// Ends the named effect. timed false removes the clockless copy given by a worn item.
	/// </summary>
	public void RemoveStatusEffect(string statusEffectName, bool timed)
	{
		StatusEffect se = null;
		for (int i = 0; i < StatusEffectList.Count; i++)
		{
			if (StatusEffectList[i].statusEffectName == statusEffectName)
			{
				se = StatusEffectList[i];
				if (se.infiniteTime == !timed)
					break;
			}
		}
		if (se == null)
			return;
		StatusEffectList.Remove(se);
		EndEffect(statusEffectName);
		if (agent.isPlayer > 0)
		{
			foreach (StatusEffectDisplay display in FindDisplays(false))
				display.RemoveDisplayPiece(se, null);
			foreach (BuffDisplay buffDisplay in FindBuffDisplays())
				buffDisplay.RemoveStatusEffect();
			RefreshDisplays();
		}
	}

	public void RemoveAllStatusEffects()
	{
		for (int i = StatusEffectList.Count - 1; i >= 0; i--)
		{
			if (i < StatusEffectList.Count && !StatusEffectList[i].infiniteTime)
				RemoveStatusEffect(StatusEffectList[i].statusEffectName, true);
		}
	}

	public bool hasStatusEffect(string statusEffectName)
	{
		return FindStatusEffect(statusEffectName) != null;
	}

	public StatusEffect FindStatusEffect(string statusEffectName)
	{
		for (int i = 0; i < StatusEffectList.Count; i++)
		{
			if (StatusEffectList[i].statusEffectName == statusEffectName)
				return StatusEffectList[i];
		}
		return null;
	}

	public void GiveRandomBadStatusEffect()
	{
		AddStatusEffect(badStatusEffects[Random.Range(0, badStatusEffects.Length)]);
	}

	public void RemoveInvisibleLimited()
	{
		if (hasStatusEffect("InvisibleLimited"))
			RemoveStatusEffect("InvisibleLimited", true);
	}

	int FindEffectTime(string statusEffectName)
	{
		int time = defaultEffectTime;
		switch (statusEffectName)
		{
		case "Tranquilized":
		case "Frozen":
		case "Dizzy":
		case "Paralyzed":
			time = 10;
			break;
		case "Shrunk":
		case "Giant":
		case "InvisibleLimited":
			time = 15;
			break;
		}
		if (hasTrait("StatusEffectsLonger"))
			time = (int)(time * 1.5f);
		if (hasTrait("StatusEffectsShorter"))
			time = (int)(time * 0.5f);
		return time;
	}

	// What an effect changes on the agent when it starts; EndEffect undoes it.
	void StartEffect(string statusEffectName)
	{
		switch (statusEffectName)
		{
		case "Invisible":
		case "InvisibleLimited":
			agent.invisible = true;
			break;
		case "Frozen":
			agent.frozen = true;
			if (agent.rb != null)
				agent.rb.velocity = Vector2.zero;
			break;
		case "Tranquilized":
			agent.sleeping = true;
			break;
		case "Shrunk":
			agent.shrunk = true;
			SetSpriteScale(0.33f);
			break;
		case "Giant":
			SetSpriteScale(3f);
			break;
		case "FullHealth":
			ChangeHealth(agent.healthMax);
			break;
		case "IncreaseStrength": agent.SetStrength(agent.strengthStatMod + 1); break;
		case "DecreaseStrength": agent.SetStrength(agent.strengthStatMod - 1); break;
		case "IncreaseEndurance": agent.SetEndurance(agent.enduranceStatMod + 1); break;
		case "DecreaseEndurance": agent.SetEndurance(agent.enduranceStatMod - 1); break;
		case "IncreaseAccuracy": agent.SetAccuracy(agent.accuracyStatMod + 1); break;
		case "DecreaseAccuracy": agent.SetAccuracy(agent.accuracyStatMod - 1); break;
		case "IncreaseSpeed":
		case "Fast":
			agent.SetSpeed(agent.speedStatMod + 1); break;
		case "DecreaseSpeed":
		case "Slow":
			agent.SetSpeed(agent.speedStatMod - 1); break;
		case "IncreaseAllStats": ChangeAllStats(1); break;
		case "DecreaseAllStats": ChangeAllStats(-1); break;
		case "Enraged":
			agent.enraged = true;
			break;
		}
		SetOutOfControl();
	}

	void EndEffect(string statusEffectName)
	{
		switch (statusEffectName)
		{
		case "Invisible":
		case "InvisibleLimited":
			if (!hasStatusEffect("Invisible") && !hasStatusEffect("InvisibleLimited"))
				agent.invisible = false;
			break;
		case "Frozen":
			agent.frozen = false;
			break;
		case "Tranquilized":
			agent.sleeping = false;
			break;
		case "Shrunk":
			agent.shrunk = false;
			RestoreSpriteScale();
			break;
		case "Giant":
			RestoreSpriteScale();
			break;
		case "IncreaseStrength": agent.SetStrength(agent.strengthStatMod - 1); break;
		case "DecreaseStrength": agent.SetStrength(agent.strengthStatMod + 1); break;
		case "IncreaseEndurance": agent.SetEndurance(agent.enduranceStatMod - 1); break;
		case "DecreaseEndurance": agent.SetEndurance(agent.enduranceStatMod + 1); break;
		case "IncreaseAccuracy": agent.SetAccuracy(agent.accuracyStatMod - 1); break;
		case "DecreaseAccuracy": agent.SetAccuracy(agent.accuracyStatMod + 1); break;
		case "IncreaseSpeed":
		case "Fast":
			agent.SetSpeed(agent.speedStatMod - 1); break;
		case "DecreaseSpeed":
		case "Slow":
			agent.SetSpeed(agent.speedStatMod + 1); break;
		case "IncreaseAllStats": ChangeAllStats(-1); break;
		case "DecreaseAllStats": ChangeAllStats(1); break;
		case "Enraged":
			agent.enraged = false;
			break;
		}
		SetOutOfControl();
	}

	// A player who is enraged, paralyzed or dizzy is out of control: its brain moves it (to attack,
	// not at all, or staggering) and its weapons no longer follow the player's aim.
	void SetOutOfControl()
	{
		agent.outOfControl = agent.isPlayer > 0 && (hasStatusEffect("Enraged") || hasStatusEffect("Paralyzed") || hasStatusEffect("Dizzy"));
	}

	void ChangeAllStats(int amount)
	{
		agent.SetStrength(agent.strengthStatMod + amount);
		agent.SetEndurance(agent.enduranceStatMod + amount);
		agent.SetAccuracy(agent.accuracyStatMod + amount);
		agent.SetSpeed(agent.speedStatMod + amount);
	}

	void SetSpriteScale(float scale)
	{
		if (agent.agentSpriteTransform == null)
			return;
		if (!savedSpriteScale)
		{
			originalSpriteScale = agent.agentSpriteTransform.localScale;
			savedSpriteScale = true;
		}
		agent.agentSpriteTransform.localScale = new Vector3(scale, scale, originalSpriteScale.z);
	}

	void RestoreSpriteScale()
	{
		if (agent.agentSpriteTransform == null || !savedSpriteScale)
			return;
		if (hasStatusEffect("Giant"))
			SetSpriteScale(3f);
		else if (hasStatusEffect("Shrunk"))
			SetSpriteScale(0.33f);
		else
		{
			agent.agentSpriteTransform.localScale = originalSpriteScale;
			savedSpriteScale = false;
		}
	}

	//----- Traits -----

	public void AddTrait(string traitName)
	{
		if (string.IsNullOrEmpty(traitName) || FindTrait(traitName) != null)
			return;
		Trait trait = new Trait();
		trait.traitName = traitName;
		trait.addedInGame = true;
		TraitList.Add(trait);
		StartTrait(traitName);
		if (agent.isPlayer > 0)
		{
			foreach (StatusEffectDisplay display in FindDisplays(true))
				display.AddDisplayPiece(null, trait);
			RefreshDisplays();
		}
	}

	public void RemoveTrait(string traitName)
	{
		Trait trait = FindTrait(traitName);
		if (trait == null)
			return;
		TraitList.Remove(trait);
		if (agent.isPlayer > 0)
		{
			foreach (StatusEffectDisplay display in FindDisplays(true))
				display.RemoveDisplayPiece(null, trait);
			RefreshDisplays();
		}
	}

	void StartTrait(string traitName)
	{
		switch (traitName)
		{
		case "StrengthPlus1": agent.SetStrength(agent.strengthStatMod + 1); break;
		case "SuperchargeHealth":
			agent.healthMax += 20f;
			ChangeHealth(20f);
			break;
		}
	}

	public Trait FindTrait(string traitName)
	{
		for (int i = 0; i < TraitList.Count; i++)
		{
			if (TraitList[i].traitName == traitName)
				return TraitList[i];
		}
		return null;
	}

	/// <summary>
	/// A trait the agent has, or a running status effect of that name.
	/// </summary>
	public bool hasTrait(string traitName)
	{
		return FindTrait(traitName) != null || hasStatusEffect(traitName);
	}

	//----- Health -----

	public void ChangeHealth(float healthNum)
	{
		ChangeHealth(healthNum, null);
	}

	/// <summary>
	/// Adds healthNum (negative for damage) within 0 and healthMax. Reaching 0 kills the agent, or
	/// knocks it out when it was being knocked out (arrest). On a dead agent a change of 0 marks the
	/// corpse as burnt once a fire has been put on it.
	/// </summary>
	public void ChangeHealth(float healthNum, PlayfieldObject damagerObject)
	{
		if (agent == null)
			return;
		if (agent.dead)
		{
			if (healthNum == 0f && !agent.burnt)
				agent.burnt = true;
			return;
		}
		if (healthNum < 0f && (agent.ghost || hasStatusEffect("Invincible")))
			return;
		float before = agent.health;
		agent.health = Mathf.Clamp(agent.health + healthNum, 0f, agent.healthMax);
		float change = agent.health - before;
		if (change < 0f)
		{
			if (agent.isPlayer > 0 && gc != null && gc.stats != null)
				gc.stats.damageTaken[agent.isPlayer] += (int)(-change);
			if (agent.objectSprite != null)
				agent.objectSprite.Flash();
			if (hasStatusEffect("Tranquilized") && agent.health > 0f)
				RemoveStatusEffect("Tranquilized", true);
		}
		if (agent.health <= 0f && healthNum <= 0f)
			SetupDeath(damagerObject);
	}

	/// <summary>
	/// Health reached 0: the agent dies (or stays knocked out when it was being knocked out), its
	/// brain stops, the player who brought it down is credited, it loses its running effects, and
	/// it comes back later when it has Resurrection or an ExtraLife.
	/// </summary>
	public void SetupDeath(PlayfieldObject damagerObject)
	{
		if (agent.dead)
			return;
		agent.health = 0f;
		agent.dead = true;
		agent.justDied = true;
		StartCoroutine(ClearJustDied());
		Agent killer = agent.lastHitByAgent;
		if (string.IsNullOrEmpty(agent.deathMethod))
			agent.deathMethod = "Damage";
		if (string.IsNullOrEmpty(agent.deathKiller))
			agent.deathKiller = killer != null ? killer.agentName : "Nature";
		// A player killer is named by the player's object name (Playerr, Playerr2), as the stats screen reads it.
		if (killer != null && killer.isPlayer > 0 && agent.deathKiller == killer.agentName)
			agent.deathKiller = killer.go.name;
		if (agent.brain != null)
			agent.brain.active = false;
		if (killer != null && killer != agent && killer.isPlayer > 0 && gc != null && gc.stats != null)
		{
			if (agent.knockedOut)
				gc.stats.knockedOut[killer.isPlayer]++;
			else
				gc.stats.killed[killer.isPlayer]++;
		}
		// Read before the effects are cleared: the shampoo's Resurrection is one of them.
		bool comesBack = !agent.knockedOut && (hasTrait("Resurrection") || hasTrait("ExtraLife"));
		RemoveAllStatusEffects();
		agent.invisible = false;
		agent.sleeping = false;
		if (agent.rb != null)
			agent.rb.velocity = Vector2.zero;
		if (comesBack)
		{
			agent.resurrect = true;
			StartCoroutine(ResurrectLater());
		}
		else if (agent.isPlayer > 0)
		{
			gc.mainGUI.questNotification.StartDeathSequence(agent);
			// In co-op, while the other player lives, the dead one goes on as a ghost (through walls,
			// unhurt, unable to act) until the other revives it.
			if (!agent.knockedOut && !gc.mainGUI.questNotification.gameIsOver)
			{
				agent.ghost = true;
				agent.dead = false;
				SetCollidersEnabled(false);
			}
		}
	}

	IEnumerator ClearJustDied()
	{
		yield return null;
		agent.justDied = false;
	}

	IEnumerator ResurrectLater()
	{
		yield return new WaitForSeconds(2f);
		if (!agent.dead || agent.disappeared)
			yield break;
		if (FindTrait("ExtraLife") != null)
			RemoveTrait("ExtraLife");
		Resurrect();
		ChangeHealth(agent.healthMax / 2f);
	}

	/// <summary>
	/// Brings a dead or knocked-out agent back; callers then set its health with ChangeHealth.
	/// </summary>
	public void Resurrect()
	{
		agent.dead = false;
		agent.justDied = false;
		agent.knockedOut = false;
		agent.arrested = false;
		agent.resurrect = false;
		agent.fakeDead = false;
		if (agent.brain != null && agent.isPlayer == 0)
			agent.brain.active = true;
		// The gun, which also starts melee attacks, turned itself off at death.
		if (agent.gun != null)
			agent.gun.enabled = true;
		SetCollidersEnabled(true);
		SetVisible(true);
	}

	public void ReturnFromGhost()
	{
		agent.ghost = false;
		agent.dead = false;
		agent.justDied = false;
		agent.disappeared = false;
		SetCollidersEnabled(true);
		SetVisible(true);
	}

	// Back in the world after a Disappear that was no death (a warp to the next floor).
	public void Reappear()
	{
		agent.disappeared = false;
		agent.invisible = false;
		SetCollidersEnabled(true);
		SetVisible(true);
	}

	/// <summary>
	/// The body leaves the world: hidden, without colliders and stopped, but the agent object
	/// stays for the code that still refers to it.
	/// </summary>
	public void Disappear()
	{
		agent.disappeared = true;
		agent.invisible = true;
		RemoveAllStatusEffects();
		if (agent.rb != null)
			agent.rb.velocity = Vector2.zero;
		SetCollidersEnabled(false);
		SetVisible(false);
	}

	void SetCollidersEnabled(bool on)
	{
		foreach (Collider2D col in agent.GetComponents<Collider2D>())
			col.enabled = on;
	}

	void SetVisible(bool on)
	{
		if (agent.objectSprite != null && agent.objectSprite.meshRenderer != null)
			agent.objectSprite.meshRenderer.enabled = on;
	}

	//----- Box, possession and special abilities -----

	public void EnterBox()
	{
		agent.underBox = true;
		if (agent.rb != null)
			agent.rb.velocity = Vector2.zero;
	}

	/// <summary>
	/// Leaves the cardboard box; boxDestroyed also takes the box out of the inventory.
	/// </summary>
	public void ExitBox(bool boxDestroyed)
	{
		if (!agent.underBox)
			return;
		agent.underBox = false;
		if (boxDestroyed && agent.inventory != null)
		{
			InvItem box = agent.inventory.FindItem("CardboardBox");
			if (box != null)
				agent.inventory.DestroyItem(box);
		}
	}

	/// <summary>
	/// The equipped special ability when it can be used now, else null.
	/// </summary>
	public InvItem CanSpecialAttack(bool checkCooldown)
	{
		if (agent.dead || agent.ghost || agent.inventory == null)
			return null;
		InvItem ability = agent.inventory.equippedSpecialAbility;
		if (ability == null)
			return null;
		if (checkCooldown && specialAbilityCooldown > 0f)
			return null;
		return ability;
	}

	/// <summary>
	/// Uses a special ability that is not a weapon: its status effect is given and the ability
	/// recharges for 10 seconds.
	/// </summary>
	public void PressedSpecialAbility()
	{
		InvItem ability = CanSpecialAttack(true);
		if (ability == null)
			return;
		if (!string.IsNullOrEmpty(ability.statusEffect))
			AddStatusEffect(ability.statusEffect);
		specialAbilityCooldown = 10f;
	}

	/// <summary>
	/// Ends a possession; a used-up depossessing item is taken away unless keepItem.
	/// </summary>
	public void Depossess(InvItem item, bool keepItem)
	{
		if (!agent.possessing)
			return;
		agent.possessing = false;
		specialAttackAimObject = agent;
		if (item != null && !keepItem && item.database != null && item.invItemName != "Depossessor")
			item.database.SubtractFromItemCount(item, 1);
	}

	//----- Judgements -----

	/// <summary>
	/// Whether this agent counts as an innocent to lawAgent: not a criminal by trade and not
	/// hostile to it.
	/// </summary>
	public bool IsInnocent(Agent lawAgent)
	{
		if (agent.dead || agent.prisoner > 0)
			return false;
		for (int i = 0; i < criminalAgentNames.Length; i++)
		{
			if (agent.agentName == criminalAgentNames[i])
				return false;
		}
		if (lawAgent != null && agent.relationships != null && agent.relationships.GetRel(lawAgent) == "Hateful")
			return false;
		return true;
	}

	//----- Display -----

	public void CreateBuffText(string buffName)
	{
		if (gc == null || gc.spawnerMain == null || gc.nameDB == null)
			return;
		gc.spawnerMain.SpawnStatusText(agent, "Buff", gc.nameDB.GetName(buffName, "StatusEffect"));
	}

	List<StatusEffectDisplay> FindDisplays(bool traits)
	{
		List<StatusEffectDisplay> displays = new List<StatusEffectDisplay>();
		foreach (StatusEffectDisplay display in FindObjectsOfType<StatusEffectDisplay>())
		{
			if (display.agent == agent && (display.name == "TraitDisplay") == traits)
				displays.Add(display);
		}
		return displays;
	}

	List<BuffDisplay> FindBuffDisplays()
	{
		List<BuffDisplay> displays = new List<BuffDisplay>();
		foreach (BuffDisplay display in FindObjectsOfType<BuffDisplay>())
		{
			if (display.agent == agent)
				displays.Add(display);
		}
		return displays;
	}

	public void RefreshDisplays()
	{
		if (agent == null || agent.isPlayer == 0)
			return;
		foreach (StatusEffectDisplay display in FindObjectsOfType<StatusEffectDisplay>())
		{
			if (display.agent == agent && display.statusEffects != null)
				display.RefreshStatusEffectText();
		}
	}
}
