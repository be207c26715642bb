using System.Collections.Generic;
using UnityEngine;

// An agent's mind. Goals holds what it is doing, the first goal first: "Battle" or "Flee" against its
// opponent (an agent it hates, or the one its employer set it on), "DoJob" for a job given by an
// employer (Follow, GoHere, CauseRuckus, Attack), a noise it heard ("AnswerDoor", "Distracted",
// "Investigate"), else its defaultGoal ("RobotFollow" for the Killer robot). A computer-run agent (or
// a player out of control) acts on its goal: it walks toward or away from its opponent, fights it with
// the equipped weapon (police arrest a foe they have brought down), follows its employer, goes where
// it was sent or to what it heard. active is false while the agent is dead.
public class Brain : MonoBehaviour
{
	GameController gc;
	public Agent agent;
	public bool active = true;
	public List<Goal> Goals = new List<Goal>();
	public float thinkTime = 0.25f;
	public float thinkTimer;
	public float sightRange = 10f;
	public float meleeRange = 0.8f;
	bool moving;

	// The noise being answered: the goal it set, where it was, the door or window it came from, and
	// how long the agent keeps at it.
	string noiseGoal;
	Vector3 noisePos;
	PlayfieldObject noiseObject;
	float noiseTime;
	Vector2 staggerDir;

	// The way round the walls: the tile centres still to walk through, and the goal's tile it leads to (x -1: to
	// be worked out again).
	List<Vector3> path = new List<Vector3> ();
	int pathGoalX = -1, pathGoalY;

	void Awake ()
	{
		gc = GameController.gameController;
		agent = GetComponent<Agent> ();
		if (Goals.Count == 0)
			Goals.Add (new Goal ("Idle"));
	}

	void Update ()
	{
		if (agent == null)
			return;
		active = !agent.dead;
		if (!active) {
			Stop ();
			return;
		}
		if (agent.pathfindingAI != null && agent.pathfindingAI.rePath) {
			agent.pathfindingAI.rePath = false;
			thinkTimer = 0f;
			pathGoalX = -1;
		}
		if (noiseTime > 0f) {
			noiseTime -= Time.deltaTime;
			if (noiseTime <= 0f) {
				noiseGoal = null;
				agent.answeringDoor = false;
			}
		}
		thinkTimer -= Time.deltaTime;
		if (thinkTimer <= 0f) {
			thinkTimer = thinkTime;
			Think ();
		}
		if (agent.isPlayer == 0 || agent.outOfControl)
			Act ();
	}

	// Picks the goal from the agent's foes, its job and the noise it is answering.
	public void Think ()
	{
		if (agent == null || agent.dead)
			return;
		string goal;
		Agent foe = null;
		if ((agent.isPlayer == 0 || agent.outOfControl) && !agent.objectAgent)
			foe = FindOpponent ();
		if (foe != null) {
			agent.opponent = foe;
			bool canFlee = !agent.wontFlee && agent.employer == null && !agent.objectAgent;
			goal = (canFlee && agent.health < agent.healthMax * 0.25f) ? "Flee" : "Battle";
		} else {
			if (agent.isPlayer == 0)
				agent.opponent = null;
			goal = agent.job != string.Empty ? "DoJob" : agent.defaultGoal;
			if (noiseGoal != null)
				goal = noiseGoal;
			if (string.IsNullOrEmpty (goal))
				goal = "Idle";
		}
		// An answered door that stands open keeps its answerer only a moment longer.
		Door door = noiseObject as Door;
		if (door != null && door.open && noiseTime > 2f)
			noiseTime = 2f;
		if (agent.statusEffects.hasStatusEffect ("Dizzy"))
			staggerDir = Quaternion.Euler (0f, 0f, Random.Range (0f, 360f)) * Vector3.right;
		SetGoal (goal);
	}

	// A noise heard: the owner of a door knocked on or a window rapped on comes to answer it, a
	// distraction draws the idle to it, and an alarm or the noise of a fight brings guards and police
	// to see (those with a line for it speak). Fighters, hirelings, sleepers and the deaf pay no heed.
	public void HearNoise (Noise noise)
	{
		if (agent.dead || agent.isPlayer > 0 || agent.objectAgent || agent.sleeping || noise.causer == agent || agent.job != string.Empty
		    || agent.statusEffects.hasStatusEffect ("HearingBlocked") || (Goals.Count > 0 && (Goals [0].goalName == "Battle" || Goals [0].goalName == "Flee")))
			return;
		string goal;
		PlayfieldObject source = null;
		float time = 5f;
		if (noise.type == "DoorHelper" || noise.type2 == "RapOnWindow") {
			WindowHelper windowHelper = noise.playfieldObject as WindowHelper;
			ObjectReal place = windowHelper != null ? windowHelper.window : noise.playfieldObject.GetComponentInParent<Door> ();
			if (place == null || place.owner == 0 || place.owner != agent.ownerID || place.startingChunk != agent.startingChunk)
				return;
			goal = "AnswerDoor";
			source = place;
			time = 10f;
			agent.answeringDoor = true;
		} else if (noise.distraction) {
			if (Goals.Count > 0 && Goals [0].goalName != "Idle" && Goals [0].goalName != "Distracted")
				return;
			goal = "Distracted";
		} else {
			if (noiseTime <= 0f)
				agent.SayDialogue ("NoiseReact");
			noiseTime = time;
			if (!agent.enforcer && agent.agentName != "Guard")
				return;
			goal = "Investigate";
		}
		noiseGoal = goal;
		noisePos = noise.tr.position;
		noiseObject = source;
		noiseTime = time;
		SetGoal (goal);
	}

	public void SetGoal (string goalName)
	{
		if (Goals.Count == 0)
			Goals.Add (new Goal (goalName));
		else if (Goals [0].goalName != goalName)
			Goals [0] = new Goal (goalName);
		agent.mostRecentGoal = goalName;
	}

	// The opponent: the target of an attack job, else the nearest agent in sight that it hates (any
	// agent at all when enraged, and anyone haterated).
	Agent FindOpponent ()
	{
		if (agent.job == "Attack" && agent.assignedAgent != null && !agent.assignedAgent.dead && !agent.assignedAgent.ghost)
			return agent.assignedAgent;
		if (agent.relationships == null)
			return null;
		Agent best = null;
		float bestDistance = sightRange;
		for (int i = 0; i < gc.agentList.Count; i++) {
			Agent other = gc.agentList [i];
			if (other == null || other == agent || other.dead || other.ghost || other.invisible || other.objectAgent)
				continue;
			float distance = Vector2.Distance (agent.tr.position, other.tr.position);
			if (distance >= bestDistance)
				continue;
			if (agent.relationships.GetRel (other) != "Hateful" && !agent.enraged && !other.haterated)
				continue;
			if (agent.movement != null && !agent.movement.HasLOSObjectNormal (other))
				continue;
			best = other;
			bestDistance = distance;
		}
		return best;
	}

	// Carries out the first goal.
	void Act ()
	{
		if (agent.objectAgent || agent.frozen || agent.sleeping || agent.tripped || agent.knockedOut || agent.arrested || agent.tempDontMove
		    || agent.isOperating || agent.gettingArrestedByAgent != null || agent.statusEffects.hasStatusEffect ("Paralyzed")
		    || (agent.movement != null && agent.movement.knockBackTime > 0f)) {
			Stop ();
			return;
		}
		// A dizzy agent only staggers about.
		if (agent.statusEffects.hasStatusEffect ("Dizzy")) {
			MoveTo (agent.tr.position + (Vector3)staggerDir, 0f);
			return;
		}
		string goal = Goals.Count > 0 ? Goals [0].goalName : "Idle";
		if (goal == "Battle" && agent.opponent != null) {
			Battle (agent.opponent);
		} else if (goal == "Flee" && agent.opponent != null) {
			MoveTo (agent.tr.position + (agent.tr.position - agent.opponent.tr.position), 0f);
		} else if (goal == "DoJob") {
			if (agent.job == "Follow" && agent.following != null)
				MoveTo (agent.following.tr.position, 1.28f);
			else if (agent.job == "CauseRuckus" && agent.assignedPos != Vector3.zero)
				CauseRuckus ();
			else if ((agent.job == "GoHere" || agent.job == "Attack") && agent.assignedPos != Vector3.zero)
				MoveTo (agent.assignedPos, 0.32f);
			else
				Stop ();
		} else if (goal == "RobotFollow") {
			Agent target = NearestPlayer ();
			if (target != null)
				MoveTo (target.tr.position, meleeRange * 0.75f);
			else
				Stop ();
		} else if (goal == "AnswerDoor" || goal == "Distracted" || goal == "Investigate") {
			// A door is walked into until it opens; a window or a noise is gone up to.
			Door door = noiseObject as Door;
			if (door != null && door.open)
				Stop ();
			else
				MoveTo (noiseObject != null ? noiseObject.tr.position : noisePos, door != null ? 0f : 0.96f);
		} else {
			Stop ();
		}
	}

	Agent NearestPlayer ()
	{
		Agent best = null;
		foreach (Agent player in new Agent[] { gc.playerAgent, gc.playerAgent2 }) {
			if (player != null && !player.dead && !player.ghost
			    && (best == null || Vector2.Distance (agent.tr.position, player.tr.position) < Vector2.Distance (agent.tr.position, best.tr.position)))
				best = player;
		}
		return best;
	}

	void Battle (Agent foe)
	{
		InvItem weapon = agent.inventory != null ? agent.inventory.equippedWeapon : null;
		float distance = Vector2.Distance (agent.tr.position, foe.tr.position);
		if (agent.movement != null)
			agent.movement.RotateToObject (foe.go);
		// Police arrest a foe they have brought down (they go right up to it, gun or not): it is held
		// while the bar fills.
		bool arrest = agent.enforcer && foe.health < foe.healthMax * 0.25f;
		if (weapon != null && weapon.itemType == "WeaponProjectile" && !arrest) {
			if (agent.combat != null && agent.combat.canSee && agent.combat.inGunRange) {
				Stop ();
				if (agent.gun != null)
					agent.gun.CheckAttack (false);
			} else {
				MoveTo (foe.tr.position, 0f);
			}
		} else if (distance > (arrest ? meleeRange * 0.75f : meleeRange)) {
			MoveTo (foe.tr.position, meleeRange * 0.75f);
		} else if (arrest) {
			Stop ();
			if (foe.gettingArrestedByAgent == null && agent.arrestingAgent == null) {
				foe.gettingArrestedByAgent = agent;
				agent.arrestingAgent = foe;
				foe.StartCoroutine (foe.Operating (agent, null, 2f, false, "Arresting"));
			}
		} else {
			Stop ();
			if (agent.melee != null && agent.weaponCooldown <= 0f)
				agent.melee.Attack (foe);
		}
	}

	// Make a Scene: goes to the spot it was sent to, shouts there to draw the people about (a
	// distraction, as a television's noise is), then follows its employer again.
	void CauseRuckus ()
	{
		MoveTo (agent.assignedPos, 0.32f);
		if (Vector2.Distance (agent.tr.position, agent.assignedPos) > 0.32f)
			return;
		agent.SayDialogue ("Ruckus");
		gc.spawnerMain.SpawnNoise (agent.tr.position, 3f, agent, "Attract", agent).distraction = true;
		agent.job = "Follow";
		agent.assignedPos = Vector3.zero;
	}

	// Walks toward pos until within stopDistance of it (0 walks on), round the walls that stand
	// between; a confused agent walks the other way.
	void MoveTo (Vector3 pos, float stopDistance)
	{
		Vector2 toPos = pos - agent.tr.position;
		bool confused = agent.statusEffects.hasStatusEffect ("Confused");
		if (confused)
			toPos = -toPos;
		HashSet<int> objects = null;
		bool walled = !confused && WallsBetween (pos, out objects);
		if (stopDistance > 0f && toPos.magnitude <= stopDistance && !walled) {
			Stop ();
			return;
		}
		if (walled)
			toPos = NextStep (pos, objects) - agent.tr.position;
		if (agent.rb == null || toPos.sqrMagnitude < 0.0001f)
			return;
		float runSpeed = agent.speed * ((agent.alwaysRun || agent.tempRun) ? 1.5f : 1f);
		agent.rb.velocity = toPos.normalized * runSpeed;
		agent.playerDir = agent.movement != null ? agent.movement.FindAngle8Dir (Mathf.Atan2 (toPos.y, toPos.x) * Mathf.Rad2Deg) : agent.playerDir;
		agent.walking = true;
		agent.pathing = 1;
		moving = true;
	}

	// A wall or a solid object on the line from the agent to pos, pos's own tile aside (a window or
	// a television gone up to); objects is left holding the solid objects' tiles, for the way round.
	bool WallsBetween (Vector3 pos, out HashSet<int> objects)
	{
		TileInfo tiles = gc.tileInfo;
		objects = null;
		if (tiles == null || tiles.tileArray == null)
			return false;
		objects = ObjectTiles ();
		int gx, gy, x, y;
		tiles.TileAt (pos, out gx, out gy);
		int steps = Mathf.CeilToInt (Vector2.Distance (agent.tr.position, pos) / (TileInfo.tileSize / 4f));
		for (int i = 1; i < steps; i++) {
			tiles.TileAt (Vector3.Lerp (agent.tr.position, pos, (float)i / steps), out x, out y);
			if ((x != gx || y != gy) && !Open (x, y, objects))
				return true;
		}
		return false;
	}

	// The tiles (x + y * width) of the solid objects that the pathing graph knows, doors aside: a
	// closed door is walked into, to be opened or knocked on.
	HashSet<int> ObjectTiles ()
	{
		HashSet<int> objects = new HashSet<int> ();
		int x, y;
		foreach (ObjectReal objectReal in gc.objectRealList) {
			if (objectReal == null || objectReal is Door || objectReal.objectCollider == null || !objectReal.objectCollider.enabled || objectReal.objectCollider.isTrigger)
				continue;
			gc.tileInfo.TileAt (objectReal.tr.position, out x, out y);
			objects.Add (x + y * gc.tileInfo.width);
		}
		return objects;
	}

	bool Open (int x, int y, HashSet<int> objects)
	{
		return gc.tileInfo.tileArray [x, y].wallMaterial == string.Empty && !objects.Contains (x + y * gc.tileInfo.width);
	}

	// The next tile centre on the way to pos, worked out again when pos moves to another tile, rePath
	// is set or the agent is pushed off the way; pos itself when there is no way.
	Vector3 NextStep (Vector3 pos, HashSet<int> objects)
	{
		int gx, gy;
		gc.tileInfo.TileAt (pos, out gx, out gy);
		if (gx != pathGoalX || gy != pathGoalY || (path.Count > 0 && Vector2.Distance (agent.tr.position, path [0]) > TileInfo.tileSize * 2f)) {
			pathGoalX = gx;
			pathGoalY = gy;
			FindPath (gx, gy, objects);
		}
		while (path.Count > 0 && Vector2.Distance (agent.tr.position, path [0]) < 0.16f)
			path.RemoveAt (0);
		return path.Count > 0 ? path [0] : pos;
	}

	// A plain search over the tile grid from the goal's tile back to the agent's, through open tiles
	// (the two tiles themselves open too), no step cutting a corner.
	void FindPath (int gx, int gy, HashSet<int> objects)
	{
		TileInfo tiles = gc.tileInfo;
		int sx, sy, w = tiles.width, start, goal = gx + gy * w;
		tiles.TileAt (agent.tr.position, out sx, out sy);
		start = sx + sy * w;
		path.Clear ();
		int[] toward = new int[w * tiles.height]; // 1 + the tile one step nearer the goal; 0 not reached
		Queue<int> open = new Queue<int> ();
		toward [goal] = goal + 1;
		open.Enqueue (goal);
		while (open.Count > 0 && toward [start] == 0) {
			int i = open.Dequeue (), x = i % w, y = i / w;
			for (int dx = -1; dx <= 1; dx++) {
				for (int dy = -1; dy <= 1; dy++) {
					int nx = x + dx, ny = y + dy, next = nx + ny * w;
					if (!tiles.InGrid (nx, ny) || toward [next] != 0 || !(Open (nx, ny, objects) || next == start)
					    || !(Open (nx, y, objects) || nx + y * w == start) || !(Open (x, ny, objects) || x + ny * w == start))
						continue;
					toward [next] = i + 1;
					open.Enqueue (next);
				}
			}
		}
		for (int i = start; toward [i] != 0 && i != goal;) {
			i = toward [i] - 1;
			path.Add (tiles.TilePosition (i % w, i / w));
		}
	}

	void Stop ()
	{
		if (!moving)
			return;
		moving = false;
		agent.walking = false;
		agent.pathing = 0;
		if (agent.rb != null)
			agent.rb.velocity = Vector2.zero;
	}
}
