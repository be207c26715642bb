using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A character of the playfield: the player(s) and every NPC. SpawnerMain builds its GameObject with
// the helpers (inventory, status effects, relationships, movement, brain, melee, gun, hitbox...) on it
// and its children; Awake picks them up. Health and death go through statusEffects.ChangeHealth.
public class Agent : PlayfieldObject
{
	// Identity and role
	public int agentID;
	public string agentName = string.Empty;
	public string agentRealName;
	public int isPlayer;
	public string controllerType = "Keyboard";
	public string controllerTypeSpecific = string.Empty;
	public bool isDummy;
	public bool objectAgent;
	public bool inhuman;
	public bool enforcer;
	public int npcFromPreviousLevel;
	public int ownerID;
	public int prisoner;
	public int prisonEscape;
	public string job = string.Empty;
	public string jobBig = string.Empty;
	public string defaultGoal = string.Empty;
	public string mostRecentGoal = string.Empty;
	public string traversableType = string.Empty;
	public int moneyTier = 1;
	public bool lowerItemChance;
	public bool wontFlee;
	public bool rioter;
	public bool preventsMindControl;
	public bool preventStatusEffects;
	public bool canGoBetweenLevels;
	public int modLeashes;
	public int modProtectsProperty;
	public int modVigilant;
	public List<Quest> myQuests = new List<Quest>();

	// Helpers
	public InvDatabase inventory;
	public StatusEffects statusEffects;
	public Relationships relationships;
	public Movement movement;
	public Melee melee;
	public Gun gun;
	public AgentInteractions agentInteractions;
	public InteractionHelper interactionHelper;
	public AgentHitbox agentHitboxScript;
	public AgentCamera agentCamera;
	public AgentHealthBar agentHealthBar;
	public Brain brain;
	public Combat combat;
	public PathfindingAI pathfindingAI;
	public OperatingBar operatingBar;
	public Target target;
	public SkillPoints skillPoints;
	public Image targetImage;
	public GameObject agentSprite;
	public Transform agentSpriteTransform;
	public Transform agentHelperTr;
	public Collider2D agentCollider;
	public Collider2D myCollider2D;
	public Rigidbody2D rigidBody2D;

	// Health and death
	public float health = 100f;
	public float healthMax = 100f;
	public float healthBeforeKnockout;
	public bool settingNewHealth;
	public bool dead;
	public bool justDied;
	public bool fakeDead;
	public bool knockedOut;
	public bool ghost;
	public bool resurrect;
	public bool disappeared;
	public bool bodyVanished;
	public bool fellInHole;
	public bool hologram;
	public bool bloodyMessed;
	public bool critted;
	public int critChance;
	public string deathMethod = string.Empty;
	public string deathMethodItem = string.Empty;
	public string deathMethodObject = string.Empty;
	public string deathKiller = string.Empty;
	public Agent justHitByAgent;
	public Agent justHitByAgent2;
	public Agent lastHitByAgent;
	public Agent tranqer;
	public Vector3 hitByRocket;

	// Stats: each point of a stat mod changes the stat from its base
	public int speedStatMod;
	public int enduranceStatMod;
	public int accuracyStatMod;
	public int strengthStatMod;
	public float baseSpeed = 2.5f;
	public float speed = 2.5f;
	public float baseHealthMax = 100f;
	public float LOSCone = 180f;

	// State
	public bool agentActive = true;
	public bool walking;
	public bool alwaysRun;
	public bool tempRun;
	public bool tempDontMove;
	public bool frozen;
	public bool shrunk;
	public bool invisible;
	public bool sleeping;
	public bool cantSleep;
	public bool tripped;
	public bool chargingForward;
	public bool possessing;
	public bool underBox;
	public bool overHole;
	public bool outOfControl;
	public bool enraged;
	public bool haterated;
	public bool bouncy;
	public bool answeringDoor;
	public bool goBackToPosition;
	public bool runBackToPosition;
	public bool arrested;
	public bool finishedLevel;
	public bool addedEndLevelTrait;
	public bool gaveFreeSlave;
	public bool usingVoucher;
	public bool isOperating;
	public bool hasAttacked;
	public bool checkUseWithItemsAgain;
	public bool wasInteractingFar;
	public bool wasInteractingCounter;
	public int pathing;
	public float attackCooldown;
	public float weaponCooldown;
	public float justKnocked;
	public float blockedByDoorTime;
	public Door blockedByDoor;
	public string playerDir = "S";
	public int killsForEmployer;
	public PlayfieldObject hoistingObject;
	public InvItem interactingUsingItem;
	public Agent opponent;

	// Other agents
	public Agent employer;
	public Agent following;
	public Agent assignedAgent;
	public Vector3 assignedPos;
	public Agent formerSlaveOwner;
	public List<Agent> slaveOwners = new List<Agent>();
	public Agent arrestingAgent;
	public Agent gettingArrestedByAgent;

	// Quests
	[System.NonSerialized] public Quest killForQuest;
	[System.NonSerialized] public Quest questGiverQuest;
	[System.NonSerialized] public Quest questEnderQuest;
	[System.NonSerialized] public Quest rescueForQuest;

	// Interests
	public Interest interest;
	public List<Interest> interests = new List<Interest>();

	// A line said while an important one still shows does not replace it.
	public float talkTime = 3f;
	float importantTalkLeft;
	float shownHealth = -1f;

	// How long an agent waits at a door that will not open before it gives up.
	const float blockedByDoorGiveUp = 3f;

	protected override void Awake ()
	{
		base.Awake ();
		playfieldObjectType = "Agent";
		objectName = agentName;
		agentID = UID;
		agentInteractions = new AgentInteractions ();
		FindHelpers ();
		SetupAgentStats ();
		// Sellers get their shop stock while the level is being filled.
		if (agentName == "Shopkeeper" || agentName == "Bartender" || agentName == "DrugDealer")
			SetupSpecialInvDatabase ();
		// The dummy and backup agents are kept only in the lists that include backups.
		bool backup = name == "DummyAgent" || name == "BackupAgent1" || name == "BackupAgent2";
		if (!backup && !gc.agentList.Contains (this))
			gc.agentList.Add (this);
		if (!gc.agentListWithBackups.Contains (this))
			gc.agentListWithBackups.Add (this);
		if (!backup && !gc.agentDic.ContainsKey (agentID))
			gc.agentDic.Add (agentID, this);
		if (!gc.agentDicWithBackups.ContainsKey (agentID))
			gc.agentDicWithBackups.Add (agentID, this);
	}

	protected virtual void Start ()
	{
		objectName = agentName;
		if (string.IsNullOrEmpty (agentRealName)) {
			agentRealName = gc.nameDB.GetName (agentName, "Agent");
			if (string.IsNullOrEmpty (agentRealName) || agentRealName.StartsWith ("E_"))
				agentRealName = agentName;
		}
		if (isPlayer > 0) {
			controllerTypeSpecific = "Keyboard";
			// The aiming reticle is drawn on the target.
			if (target != null && targetImage == null) {
				targetImage = target.GetComponent<Image> ();
				if (targetImage == null)
					targetImage = target.gameObject.AddComponent<Image> ();
			}
			if (isPlayer == 1 && gc.playerAgent == null)
				gc.playerAgent = this;
			else if (isPlayer == 2 && gc.playerAgent2 == null)
				gc.playerAgent2 = this;
		}
		shownHealth = health;
		// The Killer robot shows on the map from the start.
		if (agentName == "Robot")
			MinimapDisplay ();
	}

	// Picks up the helper components the agent's GameObject and its children carry.
	void FindHelpers ()
	{
		inventory = GetComponent<InvDatabase> ();
		agentInvDatabase = inventory;
		statusEffects = GetComponent<StatusEffects> ();
		relationships = GetComponent<Relationships> ();
		movement = GetComponent<Movement> ();
		brain = GetComponent<Brain> ();
		combat = GetComponent<Combat> ();
		pathfindingAI = GetComponent<PathfindingAI> ();
		skillPoints = GetComponent<SkillPoints> ();
		agentCollider = GetComponent<Collider2D> ();
		myCollider2D = agentCollider;
		rigidBody2D = rb;
		melee = GetComponentInChildren<Melee> (true);
		gun = GetComponentInChildren<Gun> (true);
		interactionHelper = GetComponentInChildren<InteractionHelper> (true);
		target = GetComponentInChildren<Target> (true);
		operatingBar = GetComponentInChildren<OperatingBar> (true);
		agentCamera = GetComponentInChildren<AgentCamera> (true);
		if (tr.childCount > 0) {
			agentSprite = tr.GetChild (0).gameObject;
			agentSpriteTransform = tr.GetChild (0);
			agentHitboxScript = agentSprite.GetComponent<AgentHitbox> ();
		}
		agentHelperTr = tr.FindChild ("AgentHelper");
		if (agentHelperTr == null) {
			agentHelperTr = new GameObject ("AgentHelper").transform;
			agentHelperTr.SetParent (tr);
			agentHelperTr.localPosition = Vector3.zero;
		}
	}

	// What each kind of agent starts with: health, its money tier, its standing goal and its nature.
	void SetupAgentStats ()
	{
		float startHealth = 100f;
		switch (agentName) {
		case "Gorilla":
			startHealth = 150f;
			inhuman = true;
			break;
		case "Robot":
			startHealth = 150f;
			inhuman = true;
			defaultGoal = "RobotFollow";
			break;
		case "Soldier":
		case "Guard":
		case "Bouncer":
			startHealth = 130f;
			break;
		case "Cop":
			startHealth = 110f;
			enforcer = true;
			break;
		case "Slave":
		case "Hobo":
			startHealth = 70f;
			moneyTier = 0;
			break;
		case "Shopkeeper":
		case "Bartender":
		case "DrugDealer":
		case "Celebrity":
			moneyTier = 2;
			break;
		}
		switch (agentName) {
		case "Shopkeeper":
		case "Bartender":
		case "Bouncer":
		case "Guard":
			if (defaultGoal == string.Empty)
				defaultGoal = "Guard";
			break;
		}
		if (defaultGoal == string.Empty)
			defaultGoal = "Idle";
		baseHealthMax = startHealth;
		healthMax = startHealth;
		health = startHealth;
	}

	void Update ()
	{
		if (attackCooldown > 0f)
			attackCooldown -= Time.deltaTime;
		if (justKnocked > 0f)
			justKnocked -= Time.deltaTime;
		if (importantTalkLeft > 0f)
			importantTalkLeft -= Time.deltaTime;
		if (blockedByDoor != null) {
			blockedByDoorTime += Time.deltaTime;
			if (blockedByDoorTime > blockedByDoorGiveUp) {
				blockedByDoor = null;
				blockedByDoorTime = 0f;
				if (pathfindingAI != null)
					pathfindingAI.rePath = true;
			}
		} else {
			blockedByDoorTime = 0f;
		}
		// The health bar shows each change of health, whatever caused it.
		if (health != shownHealth) {
			shownHealth = health;
			if (agentHealthBar != null)
				agentHealthBar.ChangeHealth ();
		}
	}

	//----- Interaction -----

	public override void Interact (Agent agent)
	{
		base.Interact (agent);
		agentInteractions.interactor = agent;
		if (interactingAgent == null)
			return;
		if (dead) {
			StopInteraction ();
			return;
		}
		if (buttons.Count > 0)
			ShowObjectButtons ();
		else
			StopInteraction ();
	}

	public override void DetermineButtons ()
	{
		base.DetermineButtons ();
		if (dead)
			return;
		agentInteractions.DetermineButtons (this, interactingAgent, buttons, buttonsExtra, buttonPrices);
	}

	public override void PressedButton (string buttonText, int buttonPrice)
	{
		base.PressedButton (buttonText, buttonPrice);
		agentInteractions.PressedButton (this, interactingAgent, buttonText, buttonPrice);
	}

	public override bool UseItemOnObject (InvItem item, int slotNum, string combineType, string useOnType)
	{
		return agentInteractions.UseItemOnObject (this, interactingAgent, item, slotNum, combineType, useOnType);
	}

	public override void FinishedOperating ()
	{
		agentInteractions.FinishedOperating (this);
	}

	// How long operating something takes this agent: tech experts work electronics twice as fast.
	public float FindOperatingTime (PlayfieldObject operatingOnObject, float timeToUnlock)
	{
		float time = timeToUnlock;
		ObjectReal objectReal = operatingOnObject as ObjectReal;
		if (objectReal != null && objectReal.electronic && statusEffects.hasTrait ("TechExpert"))
			time *= 0.5f;
		return Mathf.Max (time, 0.1f);
	}

	//----- Damage and death -----

	// Health goes down by what the damager carries (FindDamage works it out); at 0 the agent dies.
	// A shotgun pellet's damage is summed and taken at the end of the frame instead.
	public override void Damage (PlayfieldObject damagerObject)
	{
		if (damagerObject == null)
			return;
		int damage = FindDamage (damagerObject);
		if (damage == 9999)
			return;
		bool wasDead = dead;
		statusEffects.ChangeHealth (-damage, damagerObject);
		if (damage > 0 && !wasDead)
			gc.spawnerMain.SpawnStatusText (this, isPlayer > 0 ? "PlayerHealthDown" : "NPCHealthDown", "-" + damage);
		critted = false;
	}

	public void Suicide ()
	{
		if (dead)
			return;
		deathMethod = "Suicide";
		deathKiller = "Self";
		statusEffects.ChangeHealth (-(health + 1f), this);
		if (!dead)
			statusEffects.SetupDeath (this);
	}

	// Trips over something (the tripper, null for a wall): the agent falls, takes the landing
	// damage and gets up again.
	public void Trip (PlayfieldObject tripper)
	{
		if (tripped || dead)
			return;
		tripped = true;
		StartCoroutine (Tripping (tripper as Item));
	}

	IEnumerator Tripping (Item damagerItem)
	{
		WholeBody wholeBody = GetComponentInChildren<WholeBody> ();
		if (wholeBody == null)
			wholeBody = agentSprite.AddComponent<WholeBody> ();
		wholeBody.gc = gc;
		wholeBody.agent = this;
		wholeBody.damagerItem = damagerItem;
		if (isPlayer > 0 && gc.playerControl.cantPressGameplayButtonsP.Count >= isPlayer)
			gc.playerControl.cantPressGameplayButtonsP [isPlayer - 1] = 1;
		yield return new WaitForSeconds (0.5f);
		if (!dead)
			wholeBody.FallOnGround ();
		yield return new WaitForSeconds (1f);
		wholeBody.GetUpFromGround ();
	}

	//----- Speech -----

	public void SayDialogue (string dialogueType)
	{
		SayDialogue (dialogueType, false);
	}

	// Says the agent's own line of that type (Bouncer_CanPass, Cop_Interact_1..5), or else the
	// line everyone shares (NA_CanPass); nothing is said when neither exists.
	public void SayDialogue (string dialogueType, bool important)
	{
		string key = FindDialogueKey (agentName + "_" + dialogueType);
		if (key == null)
			key = FindDialogueKey ("NA_" + dialogueType);
		if (key == null)
			return;
		Say (gc.nameDB.GetName (key, "Dialogue"), important);
	}

	// The key itself when the table has it, else one of its numbered variants (_1, _2, ...).
	static string FindDialogueKey (string key)
	{
		if (System.Enum.IsDefined (typeof (Google2u.DialogueNameDB.rowIds), key))
			return key;
		int count = 0;
		while (System.Enum.IsDefined (typeof (Google2u.DialogueNameDB.rowIds), key + "_" + (count + 1)))
			count++;
		if (count == 0)
			return null;
		return key + "_" + Random.Range (1, count + 1);
	}

	public void Say (string text)
	{
		Say (text, false);
	}

	// Shows the text over the agent for a few seconds.
	public void Say (string text, bool important)
	{
		if (string.IsNullOrEmpty (text) || dead)
			return;
		if (!important && importantTalkLeft > 0f)
			return;
		if (talkText == null) {
			GameObject talkGo = new GameObject ("TalkText");
			talkGo.AddComponent<Text> ();
			talkGo.AddComponent<TalkText> ();
			talkText = talkGo.GetComponent<TalkText> ();
		}
		float seconds = important ? talkTime * 1.5f : talkTime;
		talkText.ShowText (this, text, seconds);
		importantTalkLeft = important ? seconds : 0f;
	}

	//----- Followers and jobs -----

	public int FindNumFollowing (Agent leader)
	{
		int num = 0;
		for (int i = 0; i < gc.agentList.Count; i++) {
			Agent other = gc.agentList [i];
			if (other != leader && other.employer == leader && !other.dead && !other.ghost)
				num++;
		}
		return num;
	}

	// Followers who would fight: not slaves, not objects, not knocked out.
	public int FindNumFollowingCanAttack (Agent leader)
	{
		int num = 0;
		for (int i = 0; i < gc.agentList.Count; i++) {
			Agent other = gc.agentList [i];
			if (other != leader && other.employer == leader && !other.dead && !other.ghost && !other.knockedOut
			    && !other.objectAgent && other.agentName != "Slave")
				num++;
		}
		return num;
	}

	// Takes up the job set in job: the big job is named and the brain picks its goal at once.
	public IEnumerator ChangeJobBig (string newJobBig)
	{
		jobBig = newJobBig;
		yield return null;
		if (brain != null)
			brain.Think ();
	}

	// Which tiles the agent may walk (an employer's follower walks where its employer may); the
	// path is made again.
	public void SetTraversable (string newTraversableType)
	{
		traversableType = newTraversableType;
		if (traversableType == string.Empty && employer != null)
			traversableType = employer.traversableType;
		if (pathfindingAI != null)
			pathfindingAI.rePath = true;
	}

	//----- Stats -----

	public void SetSpeed (int amount)
	{
		speedStatMod = amount;
		speed = Mathf.Max (baseSpeed * (1f + 0.15f * speedStatMod), baseSpeed * 0.25f);
	}

	// Each endurance point adds 20 health to the maximum; health keeps its share of it.
	public void SetEndurance (int amount)
	{
		float share = healthMax > 0f ? health / healthMax : 1f;
		enduranceStatMod = amount;
		healthMax = Mathf.Max (baseHealthMax + 20f * enduranceStatMod, 10f);
		if (!dead)
			health = Mathf.Clamp (Mathf.Round (healthMax * share), 1f, healthMax);
	}

	public void SetAccuracy (int amount)
	{
		accuracyStatMod = amount;
	}

	public void SetStrength (int amount)
	{
		strengthStatMod = amount;
	}

	//----- Moving -----

	public void Teleport (Vector3 pos)
	{
		Teleport (pos, true, false);
	}

	// Puts the agent at pos, stopped; followers come along unless it is only a short hop.
	public void Teleport (Vector3 pos, bool bringFollowers, bool shortHop)
	{
		Vector3 oldPos = tr.position;
		tr.position = new Vector3 (pos.x, pos.y, tr.position.z);
		if (rb != null)
			rb.velocity = Vector2.zero;
		if (!shortHop && interactingAgent != null)
			StopInteraction ();
		if (pathfindingAI != null)
			pathfindingAI.rePath = true;
		if (bringFollowers && !shortHop) {
			for (int i = 0; i < gc.agentList.Count; i++) {
				Agent follower = gc.agentList [i];
				if (follower != this && follower.employer == this && follower.job == "Follow" && !follower.dead
				    && Vector2.Distance (follower.tr.position, oldPos) < 13.44f)
					follower.Teleport (tr.position + (follower.tr.position - oldPos).normalized * 0.64f, false, true);
			}
		}
	}
}
