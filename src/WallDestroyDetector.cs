/*
 * Lets a fast-moving agent break the walls and objects it is thrown or charges into, and stops it
 * at surfaces it cannot break. Each physics step FixedUpdate stores the agent's position from the
 * last two steps. Once the speed or a stored speed passes the break threshold, RaycastCollisions
 * casts back along those steps so that obstacles skipped between steps still reach collided. The
 * trigger callbacks also feed collided. It chooses between breaking and stopping from the speed,
 * breakSpeedModifier, the wall material and the object flags. Stopping calls DisableIfPossible and
 * starts RevertWallDestroyDetector, which clears the stored speeds two frames later.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Pathfinding;


public class WallDestroyDetector : MonoBehaviour
{
	public GameController gc;

	public Agent agent;

	public Rigidbody2D rb;

	/// <summary>
	/// Set true when the agent stops against something or after its fifth broken wall; nothing in
	/// this class clears it.
	/// </summary>
	public bool wallsStop;

	/// <summary>
	/// Counts only walls broken above the base speed threshold; reaching exactly 5 stops the agent.
	/// </summary>
	public int numWallsBroken;

	/// <summary>
	/// Subtracted from every speed threshold: 0 normally, 8 from SetBreakModifier. With 8, Normal
	/// walls break above 14 instead of 22.
	/// </summary>
	public int breakSpeedModifier;

	/// <summary>
	/// Agent position at the end of the last physics step, written by FixedUpdate after the
	/// raycasts.
	/// </summary>
	public Vector3 previousPosition;

	/// <summary>
	/// Position one step earlier, so the second ray covers two steps of travel.
	/// </summary>
	public Vector3 previousPreviousPosition;

	/// <summary>
	/// Speed samples taken from trigger wall contacts; -1 means no sample and is restored by Awake
	/// and RevertWallDestroyDetector.
	/// </summary>
	public float previousMagnitude;

	public float previousPreviousMagnitude;

	/// <summary>
	/// Shared by both rays; hits beyond its ten entries are dropped by RaycastNonAlloc.
	/// </summary>
	private RaycastHit2D[] hitsAlloc;

	public CircleCollider2D circleCollider;

	/// <summary>
	/// Frame of the latest trigger sample, so that several contacts in one frame keep the highest
	/// speed instead of shifting the history.
	/// </summary>
	public int curFrameCount;

	public LayerMask myLayerMask;

	private void Awake()
	{
		this.gc = GameController.gameController;
		// Requires this detector to sit on a child of the agent's object.
		this.agent = base.transform.parent.GetComponent<Agent>();
		this.rb = base.GetComponent<Rigidbody2D>();
		this.hitsAlloc = new RaycastHit2D[10];
		this.circleCollider = base.GetComponent<CircleCollider2D>();
		this.previousMagnitude = -1f;
		this.previousPreviousMagnitude = -1f;
	}

	/// <summary>
	/// Casts from the current position back to the previous position and, only if that ray finds no
	/// tagged wall or object, back to the one before. Each tagged hit goes to collided with
	/// isRaycast true, the only path that removes a wall at ordinary speed.
	/// </summary>
	public void RaycastCollisions()
	{
		bool hitFound = false;
		Vector2 normalized = this.previousPosition - this.agent.tr.position;
		// The ray is exactly as long as the step, so it only covers ground crossed since the last
		// step.
		int hitCount = Physics2D.RaycastNonAlloc(this.agent.tr.position, normalized.normalized, this.hitsAlloc, Vector2.Distance(this.previousPosition, this.agent.tr.position), this.myLayerMask);
		for (int i = 0; i < hitCount; i++)
		{
			RaycastHit2D raycastHit2D = this.hitsAlloc[i];
			if (raycastHit2D.collider.CompareTag("Wall") || raycastHit2D.collider.CompareTag("ObjectReal"))
			{
				this.collided(raycastHit2D.collider, true);
				hitFound = true;
			}
		}
		if (!hitFound)
		{
			// Reuses hitsAlloc, which is safe because the first ray's hits have already been
			// handled.
			Vector2 normalized2 = this.previousPreviousPosition - this.agent.tr.position;
			int olderHitCount = Physics2D.RaycastNonAlloc(this.agent.tr.position, normalized2.normalized, this.hitsAlloc, Vector2.Distance(this.previousPreviousPosition, this.agent.tr.position), this.myLayerMask);
			for (int j = 0; j < olderHitCount; j++)
			{
				RaycastHit2D raycastHit2D2 = this.hitsAlloc[j];
				if (raycastHit2D2.collider.CompareTag("Wall") || raycastHit2D2.collider.CompareTag("ObjectReal"))
				{
					this.collided(raycastHit2D2.collider, true);
					hitFound = true;
				}
			}
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		this.collided(other, false);
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		// Contact repeats every frame unless the sprite scale x is 3, in which case only walls
		// repeat.
		if (this.agent.agentSpriteTransform.localScale.x != 3f || other.CompareTag("Wall"))
		{
			this.collided(other, false);
		}
	}

	public void SetBreakModifier(float magnitude)
	{
		// Reset on each call so the bonus never lingers. It is 8 only above magnitude 9, when the
		// agent was knocked by an agent and its last hitter is a player with
		// MoreKnockingThroughWalls.
		this.breakSpeedModifier = 0;
		if (magnitude > 9f && this.agent != null && this.agent.knockedByObject != null && this.agent.lastHitByAgent != null && this.agent.knockedByObject.playfieldObjectType == "Agent" && this.agent.lastHitByAgent.isPlayer > 0 && this.agent.lastHitByAgent.statusEffects.hasTrait("MoreKnockingThroughWalls"))
		{
			this.breakSpeedModifier = 8;
		}
	}

	public void collided(Collider2D other, bool isRaycast)
	{
		// Nothing happens before loading completes or for ghost agents.
		if (!this.gc.loadComplete || this.agent.ghost)
		{
			return;
		}
		if (other.CompareTag("Wall"))
		{
			// On a raycast, speed takes previousPreviousMagnitude if it was recorded, then
			// previousMagnitude if that is larger: samples 20 and 25 give 25, samples 20 and 10
			// give 20. Trigger contacts keep the live velocity and record it.
			float speed = this.agent.rb.velocity.magnitude;
			if (isRaycast && this.previousPreviousMagnitude != -1f)
			{
				speed = this.previousPreviousMagnitude;
			}
			if (isRaycast && this.previousMagnitude != -1f && this.previousMagnitude > speed)
			{
				speed = this.previousMagnitude;
			}
			else if (!isRaycast)
			{
				// In the same frame the larger value is kept; in a new frame the history shifts
				// one place.
				if (Time.frameCount == this.curFrameCount)
				{
					if (speed > this.previousMagnitude)
					{
						this.previousMagnitude = speed;
					}
				}
				else
				{
					this.curFrameCount = Time.frameCount;
					this.previousPreviousMagnitude = this.previousMagnitude;
					this.previousMagnitude = speed;
				}
			}
			this.SetBreakModifier(speed);
			// Wall contact goes further only above the base threshold, at sprite scale 3, or while
			// charging.
			if (speed > 17 - this.breakSpeedModifier || this.agent.agentSpriteTransform.localScale.x == 3f || this.agent.chargingForward)
			{
				Vector3 position = other.transform.position;
				TileData tileData = this.gc.tileInfo.GetTileData(position);
				// Normal walls need speed above 22 minus the modifier and Wood above 17 minus it,
				// and neither applies when both this agent and its latest hitter are players.
				// Scale 3 breaks any material but Steel, and charging breaks any but Steel and
				// Border.
				if ((((tileData.wallMaterial == "Normal" && speed > 22 - this.breakSpeedModifier) || (tileData.wallMaterial == "Wood" && speed > 17 - this.breakSpeedModifier)) && (this.agent.isPlayer <= 0 || this.agent.justHitByAgent.isPlayer <= 0)) || (this.agent.agentSpriteTransform.localScale.x == 3f && tileData.wallMaterial != "Steel") || (this.agent.chargingForward && tileData.wallMaterial != "Steel" && tileData.wallMaterial != "Border"))
				{
					// A trigger contact at ordinary speed only passes the test; the wall is
					// removed on the raycast pass.
					if (isRaycast || this.agent.agentSpriteTransform.localScale.x == 3f || this.agent.chargingForward)
					{
						GameObject wall = other.gameObject;
						Door.freerAgent = this.agent.lastHitByAgent;
						this.gc.tileInfo.DestroyWallTileAtPosition(position.x, position.y, true);
						this.gc.audioHandler.Play(this.agent, "WallDestroy");
						// The collider object is moved off its layer and the pathfinding graph
						// under it is refreshed so paths can cross the gap.
						wall.layer = 1;
						other.GetComponent<GraphUpdateScene>().Apply();
						this.gc.spawnerMain.SpawnNoise(position, 1f, null, null, this.agent);
						if (this.agent.isPlayer > 0)
						{
							this.gc.stats.destruction[this.agent.isPlayer]++;
						}
						// Scale 3 or charging counts as the agent's own act with a lighter shake.
						// Otherwise it counts as a knocked body, with a stronger shake and
						// destruction credit to the player who knocked it.
						if (this.agent.agentSpriteTransform.localScale.x == 3f || this.agent.chargingForward)
						{
							this.gc.OwnCheck(this.agent, wall, "Normal", 0);
							this.gc.ScreenShake(0.25f, 80f, Vector2.zero, this.agent);
						}
						else
						{
							this.gc.OwnCheck(this.agent, wall, "AgentBody", 1);
							this.gc.ScreenShake(0.25f, 160f, Vector2.zero, this.agent);
							if (this.agent.knockedByObject != null && this.agent.knockedByObject.playfieldObjectType == "Agent" && this.agent.lastHitByAgent != null && this.agent.lastHitByAgent.isPlayer > 0)
							{
								this.gc.stats.destruction[this.agent.lastHitByAgent.isPlayer]++;
							}
						}
						// Walls broken by scale or charge below the threshold are not counted
						// toward the limit.
						if (speed > 17 - this.breakSpeedModifier)
						{
							this.numWallsBroken++;
						}
						// The equality fires once; any later breaks run the count past 5.
						if (this.numWallsBroken == 5)
						{
							this.wallsStop = true;
							this.agent.go.layer = 20;
							this.DisableIfPossible();
							base.StartCoroutine(this.RevertWallDestroyDetector());
						}
					}
				}
				else if (this.agent.agentSpriteTransform.localScale.x != 3f || tileData.wallMaterial == "Steel")
				{
					// Hitting a wall it cannot break stops the agent: it moves to layer 20,
					// DisableIfPossible is called, and the speed history clears two frames later.
					this.wallsStop = true;
					this.agent.go.layer = 20;
					this.DisableIfPossible();
					base.StartCoroutine(this.RevertWallDestroyDetector());
					if (this.agent.chargingForward)
					{
						// A charge that ends this way knocks the agent back with 30 times its
						// speed and trips it.
						this.agent.movement.StopChargingForward();
						this.agent.agentHelperTr.localPosition = new Vector3(0.32f, 0f, 0f);
						this.agent.movement.KnockBackCharge(this.agent.agentHelperTr.gameObject, speed * 30f, null);
						this.agent.Trip(null);
						this.gc.audioHandler.Play(this.agent, "ChargeIntoSolidWall");
						this.gc.spawnerMain.SpawnNoise(this.agent.tr.position, 1f, null, null, this.agent);
						this.gc.ScreenShake(0.25f, 120f, Vector2.zero, this.agent);
					}
				}
			}
		}
		else if (other.CompareTag("ObjectReal"))
		{
			float speed = this.agent.rb.velocity.magnitude;
			this.SetBreakModifier(speed);
			ObjectReal objectReal = other.GetComponent<ObjectReal>();
			// Hard doors, indestructible objects, and objects with damageThreshold above 30 that
			// don't accumulate damage (windows excepted) are unbreakable. Lasers are tripped on
			// contact and stay breakable.
			bool breakable = true;
			if (objectReal.objectName == "Door")
			{
				Door door = (Door)objectReal;
				if (door.doorType == "Hard")
				{
					breakable = false;
				}
			}
			else if (objectReal.objectName == "Laser")
			{
				Laser laser = (Laser)objectReal;
				laser.TripLaser(this.agent.myCollider2D);
			}
			else if (objectReal.cantBeDestroyed)
			{
				breakable = false;
			}
			else if (objectReal.damageThreshold > 30 && !objectReal.damageAccumulates && objectReal.objectName != "Window")
			{
				breakable = false;
			}
			// Floor objects count as breakable and get collided with unless the agent is already
			// on layer 20.
			if (objectReal.OnFloor && this.agent.go.layer != 20)
			{
				breakable = true;
				objectReal.ObjectCollide(this.agent, true);
			}
			// Objects use the live velocity only; the stored samples apply to walls alone.
			if (speed > 17 - this.breakSpeedModifier || this.agent.agentSpriteTransform.localScale.x == 3f || this.agent.chargingForward)
			{
				if (breakable && (isRaycast || this.agent.agentSpriteTransform.localScale.x == 3f || this.agent.chargingForward))
				{
					// Damage is credited to the agent itself at scale 3 or while charging,
					// otherwise to its last hitter, otherwise to itself.
					if (this.agent.agentSpriteTransform.localScale.x == 3f || this.agent.chargingForward)
					{
						objectReal.Damage(this.agent);
					}
					else if (this.agent.lastHitByAgent != null)
					{
						objectReal.Damage(this.agent.lastHitByAgent);
					}
					else
					{
						objectReal.Damage(this.agent);
					}
					if (objectReal.destroying || objectReal.justDamaged)
					{
						if (this.agent.agentSpriteTransform.localScale.x == 3f || this.agent.chargingForward)
						{
							this.gc.ScreenShake(0.25f, 80f, Vector2.zero, this.agent);
						}
						else
						{
							this.gc.ScreenShake(0.25f, 160f, Vector2.zero, this.agent);
						}
					}
					this.gc.spawnerMain.SpawnNoise(objectReal.FindDamageNoisePos(objectReal.tr.position), objectReal.noiseHitVol, null, null, this.agent);
					// The ownership check counts the hit as AgentBody above the current-speed
					// threshold and as Normal below it.
					if (this.agent.rigidBody2D.velocity.magnitude > 17 - this.breakSpeedModifier)
					{
						this.gc.OwnCheck(this.agent, other.gameObject, "AgentBody", 1);
						return;
					}
					this.gc.OwnCheck(this.agent, other.gameObject, "Normal", 0);
					return;
				}
			}
			// Reached when nothing was damaged. An unbreakable object stops the agent at any speed
			// unless its scale is 3, while a breakable one touched slowly or only by trigger has
			// no effect.
			if (this.agent.agentSpriteTransform.localScale.x != 3f && !breakable)
			{
				this.wallsStop = true;
				this.agent.go.layer = 20;
				this.DisableIfPossible();
				base.StartCoroutine(this.RevertWallDestroyDetector());
				if (this.agent.chargingForward)
				{
					this.agent.movement.StopChargingForward();
					this.agent.agentHelperTr.localPosition = new Vector3(0.32f, 0f, 0f);
					this.agent.movement.KnockBackCharge(this.agent.agentHelperTr.gameObject, speed * 30f, null);
					this.agent.Trip(null);
					this.gc.audioHandler.Play(this.agent, "ChargeIntoSolidWall");
					this.gc.spawnerMain.SpawnNoise(this.agent.tr.position, 1f, null, null, this.agent);
					this.gc.ScreenShake(0.25f, 120f, Vector2.zero, this.agent);
				}
			}
		}
		else if (other.CompareTag("Hole") && this.agent.chargingForward)
		{
			// Charging into a hole ends the charge but leaves wallsStop unset.
			this.agent.go.layer = 20;
			this.DisableIfPossible();
			base.StartCoroutine(this.RevertWallDestroyDetector());
			this.agent.movement.StopChargingForward();
		}
	}

	public void EnableIfPossible()
	{
		this.circleCollider.enabled = true;
	}

	public void DisableIfPossible()
	{
		// The collider stays on while charging or when the sprite scale x is above 1.
		if (this.agent.chargingForward)
		{
			return;
		}
		if (this.agent.agentSpriteTransform.localScale.x <= 1f)
		{
			this.circleCollider.enabled = false;
		}
	}

	public IEnumerator RevertWallDestroyDetector()
	{
		// Waits two frames, then clears only the speed history; the layer, collider and wallsStop
		// stay as they were set.
		yield return null;
		yield return null;
		this.previousMagnitude = -1f;
		this.previousPreviousMagnitude = -1f;
		yield break;
	}

	private void FixedUpdate()
	{
		if (this.agent.ghost)
		{
			return;
		}
		// Rays run when the current speed or either stored speed exceeds 17 minus the modifier.
		// With the modifier at 0, a velocity of 12 still casts if previousMagnitude is 19.
		if (this.agent.rb.velocity.magnitude > 17 - this.breakSpeedModifier || this.previousMagnitude > 17 - this.breakSpeedModifier || this.previousPreviousMagnitude > 17 - this.breakSpeedModifier)
		{
			this.RaycastCollisions();
		}
		// Updated after the raycast, so the rays reach one and two steps back.
		this.previousPreviousPosition = this.previousPosition;
		this.previousPosition = this.agent.tr.position;
	}
}
