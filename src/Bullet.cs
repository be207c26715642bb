/*
 * A pooled projectile whose behaviour is chosen by bulletType. OnEnable resets it and registers it
 * with the game controller. SetupBullet then sets its sprite, damage and speed. FixedUpdate moves
 * it and culls it once it is far from its owner and every camera. Trigger contact with walls
 * spawns a hit effect and ends it. Fire bullets shed their particles at 0.35 s and end at 0.4 s. A
 * GhostBlaster is a beam instead: each LateUpdate it snaps to its agent and raycasts through
 * FindStoppingPoint. It stretches to the nearest blocking hit and applies RayHit to that object
 * every 0.05 s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class Bullet : PlayfieldObject
{
	public Agent agent;

	public ObjectReal objectReal;

	public int bulletID;

	public int belongsToUID;

	public int damage;

	public int damageMod;

	public int speed;

	public float timeSinceLaunch;

	public float timeToDamage;

	public string cameFromWeapon;

	public InvItem gun;

	private bool exploding;

	private string substance;

	public GameObject particles;

	public Transform dirHelper;

	public Movement movement;

	public TileInfo tileInfo;

	private BoxCollider2D bulletHitbox;

	private tk2dSprite bulletSprite;

	private RaycastHit2D[] hitsAlloc;

	public LayerMask myLayerMask;

	public float stoppingPointDistance;

	public PlayfieldObject stoppingPointObject;

	public bool bulletFireStopped;

	protected override void Awake()
	{
		base.Awake();
		movement = GetComponent<Movement> ();
		// RaycastNonAlloc fills at most this many hits, so any further hits along the ray are
		// ignored.
		hitsAlloc = new RaycastHit2D[20];
		dirHelper = tr.FindChild ("DirHelper").transform;
	}

	private void OnEnable()
	{
		// Post-increment: this bullet takes the current count as its ID and the counter moves on.
		// Dictionary.Add throws if that key is already present.
		bulletID = gc.bulletCount++;
		gc.bulletDic.Add(this.bulletID, this);
		gc.bulletList.Add(this);
		this.agent = null;
		this.belongsToUID = 0;
		this.damage = 0;
		this.damageMod = 0;
		this.speed = 0;
		this.bulletType = string.Empty;
		this.exploding = false;
		this.timeSinceLaunch = 0f;
		this.bulletFireStopped = false;
		this.cameFromWeapon = string.Empty;
		this.gun = null;
		// Starting far above the 0.05 s tick makes a GhostBlaster damage on its very first frame.
		this.timeToDamage = 100f;
	}

	private void OnDisable()
	{
	}

	private void Start()
	{
		this.tileInfo = gc.GetComponent<TileInfo>();
		transform.parent = gc.bulletsNest.transform;
		bulletSprite = transform.GetChild(0).GetComponent<tk2dSprite>();
		if (this.gc.scaledDown) 
		{
			transform.localScale = new Vector3(0.66f, 0.66f, 1f);
		}
	}

	public Vector2 FindStoppingPoint()
	{
		Vector2 aimDir = Vector2.zero;
		// The aim direction follows the control mode. Keyboard aims at the mouse's world point and
		// a locked target aims at the target. Otherwise the bullet is rotated to the gamepad
		// angle, and the point 0.32 ahead on dirHelper gives the direction.
		if (this.agent.controllerType == "Keyboard") 
		{
			aimDir = this.agent.agentCamera.actualCamera.ScreenCamera.ScreenToWorldPoint (Input.mousePosition) - this.agent.tr.position;
		} else if (this.agent.target.AttackTowardTarget()) 
		{
			aimDir = this.agent.target.tr.position - this.agent.tr.position;
		} 
		else 
		{
			this.tr.rotation = Quaternion.Euler (0, 0, this.agent.gun.FindWeaponAngleGamepad () - 90);
			this.dirHelper.localPosition = new Vector3 (0, 0.32f, 0);
			aimDir = this.dirHelper.position - this.agent.tr.position;
		}

		float nearestDist = 13.44f;
		int numOfHits = Physics2D.RaycastNonAlloc(this.agent.tr.position, aimDir.normalized, this.hitsAlloc, nearestDist, this.myLayerMask);
		// nearestDist is reset because the stored distance serves as the running nearest-hit bound below.
		nearestDist = 13.44f;
		Vector2 result = Vector2.zero;
		this.stoppingPointObject = null;
		Window windowToSkip = null;
		// Keeps the nearest blocking hit. A wall sets the distance but clears stoppingPointObject,
		// so walls take no beam damage.
		for (int i = 0; i < numOfHits; i++) 
		{
			RaycastHit2D raycastHit2D = this.hitsAlloc[i];
			if (raycastHit2D.collider.CompareTag("Wall")) 
			{
				if (raycastHit2D.distance < nearestDist) 
				{
					nearestDist = raycastHit2D.distance;
					result = raycastHit2D.collider.transform.position;
					this.stoppingPointObject = null;
				}
			} 
			else if (raycastHit2D.collider.CompareTag("ObjectRealSprite")) 
			{
				bool stops = true;
				ObjectReal objectReal = raycastHit2D.collider.transform.parent.GetComponent<ObjectReal>();
				if (objectReal.bulletsCanPass) 
				{
					stops = false;
					// A window that bullets can pass still blocks a GhostBlaster. It blocks other
					// types only until hitWindowOnce is set.
					if (objectReal.objectName == "Window") 
					{
						if (this.bulletType == "GhostBlaster") 
						{
							stops = true;
						} 
						else 
						{
							Window window = (Window)objectReal;
							if (!window.hitWindowOnce) 
							{
								windowToSkip = window;
								stops = true;
							}
						}
					}
				}
				if (stops && raycastHit2D.distance < nearestDist) 
				{
					nearestDist = raycastHit2D.distance;
					result = raycastHit2D.collider.transform.position;
					this.stoppingPointObject = objectReal;
				}
			} 
			else if (raycastHit2D.collider.CompareTag("AgentSprite") && raycastHit2D.collider.gameObject != this.agent.agentSprite.gameObject) 
			{
				Agent agent = raycastHit2D.collider.transform.parent.GetComponent<Agent> ();
				if (!agent.bulletsCanPass || agent.ghost) 
				{
					if (raycastHit2D.distance < nearestDist) {
						nearestDist = raycastHit2D.distance;
						result = raycastHit2D.collider.transform.position;
						this.stoppingPointObject = raycastHit2D.collider.transform.parent.GetComponent<PlayfieldObject> ();
					}
				}
			}
		}
		// When the nearest blocker is the unhit window, it is marked and hit at once. Later rays
		// then pass through it.
		if (windowToSkip == this.stoppingPointObject && windowToSkip != null) 
		{
			windowToSkip.hitWindowOnce = true;
			this.RayHit(windowToSkip);
		}
		this.stoppingPointDistance = nearestDist;
		// The result is the blocking collider's transform position, not the hit point.
		// Vector2.zero means nothing blocked, and stoppingPointDistance is then the full 13.44.
		return result;
	}

	public void SetupBullet()
	{
		tk2dSprite sprite = this.tr.GetChild(0).GetComponent<tk2dSprite>();
		// Unlisted types keep the sprite unchanged and the zero damage and speed from OnEnable.
		// Fire and GhostBlaster use the clear sprite and rely on their particles to be seen.
		// GhostBlaster gets speed 0 because LateUpdate places it by hand.
		switch (this.bulletType)
		{
		case "Normal":
			sprite.SetSprite(sprite.GetSpriteIdByName("Bullet"));
			this.damage = 5;
			this.speed = 17;
			break;
		case "Shotgun":
			sprite.SetSprite(sprite.GetSpriteIdByName("Bullet"));
			this.damage = 5;
			this.speed = 17;
			break;
		case "Fire":
			sprite.SetSprite(sprite.GetSpriteIdByName("Clear"));
			this.damage = 2;
			this.speed = 10;
			break;
		case "GhostBlaster":
			sprite.SetSprite(sprite.GetSpriteIdByName("Clear"));
			this.damage = 2;
			this.speed = 0;
			break;
		case "Rocket":
			sprite.SetSprite(sprite.GetSpriteIdByName(this.bulletType));
			this.damage = 0;
			this.speed = 10;
			return;
		case "Tranquilizer":
			sprite.SetSprite(sprite.GetSpriteIdByName("TranquilizerDart"));
			this.damage = 0;
			this.speed = 17;
			return;
		case "Dart":
			sprite.SetSprite(sprite.GetSpriteIdByName("TranquilizerDart"));
			this.damage = 0;
			this.speed = 17;
			return;
		case "Shrink":
			sprite.SetSprite(sprite.GetSpriteIdByName("ShrinkerBullet"));
			this.damage = 0;
			this.speed = 10;
			return;
		case "FreezeRay":
			sprite.SetSprite(sprite.GetSpriteIdByName("ShrinkerBullet"));
			this.damage = 0;
			this.speed = 10;
			return;
		default:
			return;
		}
	}

	private void travelForward()
	{
		// GhostBlaster and unknown types are not listed, so FixedUpdate never moves them.
		switch (this.bulletType)
		{
		case "Normal":
			this.movement.MoveForwardAtSpeed(this.speed);
			return;
		case "Shotgun":
			this.movement.MoveForwardAtSpeed(this.speed);
			return;
		case "Fire":
			this.movement.MoveForwardAtSpeed(this.speed);
			return;
		case "Rocket":
			this.movement.MoveForwardAtSpeed(this.speed);
			return;
		case "Tranquilizer":
			this.movement.MoveForwardAtSpeed(this.speed);
			return;
		case "Dart":
			this.movement.MoveForwardAtSpeed(this.speed);
			return;
		case "Shrink":
			this.movement.MoveForwardAtSpeed(this.speed);
			return;
		case "FreezeRay":
			this.movement.MoveForwardAtSpeed(this.speed);
			return;
		default:
			return;
		}
	}

	public override void DestroyMe()
	{
		// A rocket spawns an explosion that shares its rotation and owner. The explosion's helper
		// is shifted 0.32 back along its own up axis.
		if (this.bulletType == "Rocket" && !this.exploding) 
		{
			Explosion explosion = gc.spawnerMain.SpawnExplosion (this, this.tr.position, "Normal");
			explosion.tr.eulerAngles = this.tr.eulerAngles;
			explosion.explosionHelperTr.transform.Translate (Vector3.up * -0.32f, Space.Self);
			explosion.agent = this.agent;
		}
		// The fire particles move to the effects nest so they can fade after the bullet is gone.
		// Their x scale is copied to all axes. bulletFireStopped keeps this and LateUpdate from
		// detaching them twice.
		if (this.particles != null && this.bulletType == "Fire" && !this.bulletFireStopped) 
		{
			this.bulletFireStopped = true;
			this.particles.GetComponent<ParticleSystem>().Stop();
			float particleScale = this.particles.transform.localScale.x;
			this.particles.transform.parent = this.gc.particleEffectsNest.transform;
			this.particles.transform.localScale = new Vector3 (particleScale, particleScale, particleScale);
		}
		// This undoes the y stretch that the GhostBlaster branch applies.
		this.tr.localScale = Vector3.one;
		base.DestroyMe();
	}

	/// <summary>
	/// After one second this hides the sprite child and calls the base DestroyMe. It skips the
	/// rocket explosion and fire-particle handling.
	/// </summary>
	public IEnumerator DestroyMeLate()
	{
		yield return new WaitForSeconds(1f);
		tk2dSprite bulletImage = this.tr.GetChild(0).GetComponent<tk2dSprite>();
		bulletImage.gameObject.SetActive(false);
		base.DestroyMe();
		yield break;
	}

	private void FixedUpdate()
	{
		this.travelForward();
		bool nearOwner = true;
		// A bullet without an agent keeps nearOwner true, so it is never culled here.
		if (this.agent != null && Vector2.Distance(this.agent.tr.position, this.tr.position) > 13f) 
		{
			nearOwner = false;
		}
		// A bullet is removed only when it is more than 13 from its owner and from the camera. In
		// split screen it must be that far from both cameras. base.DestroyMe is used, so culled
		// rockets do not explode.
		if (!this.gc.splitScreen) 
		{
			if (Vector2.Distance(this.gc.cameraContainer.transform.position, this.tr.position) > 13f && !nearOwner) 
			{
				base.DestroyMe();
			}
		} 
		else if (Vector2.Distance(this.gc.cameraContainerS1.transform.position, this.tr.position) > 13f && Vector2.Distance(this.gc.cameraContainerS2.transform.position, this.tr.position) > 13f && !nearOwner) 
		{
			base.DestroyMe();
		}
	}

	/// <summary>
	/// Enter and Stay both route here, so a bullet that is already touching a wall when checks
	/// begin still collides.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D other)
	{
		this.CollideWithWall(other);
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		this.CollideWithWall(other);
	}

	public void CollideWithWall(Collider2D other)
	{
		// GhostBlaster beams ignore wall triggers, because their length comes from the raycast
		// instead.
		if (other.CompareTag("Wall") && this.bulletType != "GhostBlaster") 
		{
			bool stops = true;
			// A wall piece whose name contains "Front" and that sits above the bullet does not
			// stop it.
			if (other.transform.position.y > this.tr.position.y && other.name.Contains("Front")) 
			{
				stops = false;
			}
			if (stops) 
			{
				GameObject hitEffect = null;
				if (this.bulletType == "Fire") 
				{
					this.gc.spawnerMain.SpawnFire(this, other.gameObject);
					TileData tileData = this.gc.tileInfo.GetTileData(other.transform.position);
					if (tileData.wallMaterial == "Wood") 
					{
						// Fire that reaches a wood wall also runs OwnCheck for the shooter on that
						// wall.
						this.gc.OwnCheck(this.agent, other.gameObject, "Normal", 0);
					}
				} else if (this.bulletType == "Normal" || this.bulletType == "Shotgun") 
				{
					hitEffect = this.gc.spawnerMain.SpawnParticleEffect("BulletHit", this.tr.position, this.tr.eulerAngles.z);
					this.gc.audioHandler.Play(this, "BulletHitWall");
				} else if (this.bulletType == "Tranquilizer") 
				{
					hitEffect = this.gc.spawnerMain.SpawnParticleEffect("BulletHitTranquilizer", this.tr.position, this.tr.eulerAngles.z);
					this.gc.audioHandler.Play(this, "BulletHitWall");
				} else if (this.bulletType == "Dart") 
				{
					hitEffect = this.gc.spawnerMain.SpawnParticleEffect("BulletHitTranquilizer", this.tr.position, this.tr.eulerAngles.z);
					this.gc.audioHandler.Play(this, "BulletHitWall");
				} else if (this.bulletType == "Shrink") 
				{
					hitEffect = this.gc.spawnerMain.SpawnParticleEffect("BulletHitShrinkRay", this.tr.position, this.tr.eulerAngles.z);
					this.gc.audioHandler.Play(this, "BulletHitWall");
				} else if (this.bulletType == "FreezeRay") 
				{
					hitEffect = this.gc.spawnerMain.SpawnParticleEffect("BulletHitFreezeRay", this.tr.position, this.tr.eulerAngles.z);
					this.gc.audioHandler.Play(this, "BulletHitWall");
				}
				if (hitEffect != null && this.agent != null) 
				{
					float shooterScale = this.agent.spr.transform.localScale.x;
					// The hit effect copies the shooter's sprite scale when it is not 1. Otherwise
					// it doubles for the BigBullets trait. Types with no case, such as Rocket,
					// spawn no effect but are still destroyed.
					if (shooterScale != 1) 
					{
						hitEffect.transform.localScale = new Vector3 (shooterScale, shooterScale, shooterScale);
					} 
					else if (this.agent.statusEffects.hasTrait ("BigBullets")) 
					{
						hitEffect.transform.localScale = new Vector3 (2, 2, 2);
					}
				}
				this.DestroyMe();
			}
		}
	}

	public void RayHit(PlayfieldObject myObject)
	{
		// GhostBlaster beams leave objects untouched. Other types damage the object and run
		// OwnCheck on it.
		if (myObject.playfieldObjectType == "ObjectReal") 
		{
			if (this.bulletType != "GhostBlaster") 
			{
				ObjectReal objectReal = (ObjectReal)myObject;
				objectReal.Damage (this);
				this.gc.OwnCheck (this.agent, objectReal.go, "Normal", 1);
			}
		} 
		else if (myObject.playfieldObjectType == "Agent") 
		{
			Agent agent = (Agent)myObject;
			// Only ghost agents take damage. Others are knocked back with force 15 and gain hate
			// at the limit toward the shooter.
			if (agent.ghost) 
			{
				agent.Damage (this);
			} 
			else 
			{
				agent.movement.KnockBackBullet (this.go, 15f, false, this);
				agent.relationships.AddRelHate (this.agent, Relationships.hateLimit);
			}
		}
	}

	protected override void LateUpdate()
	{
		// The whole update is skipped while time is paused. The sprite's z follows y for depth
		// sorting: y = 2.28 gives z = -2 + 1 × 0.001 = -1.999.
		if (Time.timeScale != 0) 
		{
			Vector3 position = this.tr.position;
			position.z = -2f + (position.y - 1.28f) * 100 / 100000;
			this.bulletSprite.transform.position = position;
			this.timeSinceLaunch += Time.deltaTime;
			if (this.bulletType == "Fire") 
			{
				// The particles stop at 0.35 s. Because of the else-if, destruction at 0.4 s comes
				// on a later frame.
				if (this.timeSinceLaunch >= 0.35f && !this.bulletFireStopped) 
				{
					this.bulletFireStopped = true;
					this.particles.GetComponent<ParticleSystem>().Stop();
					float particleScale = this.particles.transform.localScale.x;
					this.particles.transform.parent = this.gc.particleEffectsNest.transform;
					this.particles.transform.localScale = new Vector3 (particleScale, particleScale, particleScale);
				} else if (this.timeSinceLaunch >= 0.4f) 
				{
					this.DestroyMe ();
				}
			} else if (this.bulletType == "GhostBlaster") 
			{
				this.tr.position = this.agent.tr.position;
				if (this.agent.controllerType == "Keyboard") 
				{
					this.movement.RotateToMouse (this.agent.agentCamera.actualCamera);
				} else if (this.agent.target.AttackTowardTarget()) 
				{
					this.tr.rotation = Quaternion.Euler (0, 0, this.agent.target.transform.eulerAngles.z);
				} 
				else 
				{
					this.tr.rotation = Quaternion.Euler (0, 0, this.agent.gun.FindWeaponAngleGamepad () - 90);
				}
				Vector2 stoppingPoint = this.FindStoppingPoint();
				// Moving half the distance and scaling y to half centres the sprite between the
				// agent and the blocker. For example, a distance of 4 gives an offset of 2, a y
				// scale of 2, emission 600 and shape length 3.68.
				if (stoppingPoint != Vector2.zero) 
				{
					this.movement.MoveForwardTransform(this.stoppingPointDistance / 2);
					this.tr.localScale = new Vector3(this.tr.localScale.x, this.stoppingPointDistance / 2, this.tr.localScale.z);
					this.particles.GetComponent<ParticleSystem>().emissionRate = this.stoppingPointDistance * 150f;
					var sh = particles.GetComponent<ParticleSystem> ().shape;
					sh.length = this.stoppingPointDistance - 0.32f;
				}
				else 
				{
					if (this.agent.controllerType == "Keyboard") 
					{
						this.movement.RotateToMouse (this.agent.agentCamera.actualCamera);
					} else if (this.agent.target.AttackTowardTarget()) 
					{
						this.tr.rotation = Quaternion.Euler (0, 0, this.agent.target.transform.eulerAngles.z);
					} 
					else 
					{
						this.tr.rotation = Quaternion.Euler (0, 0, this.agent.gun.FindWeaponAngleGamepad () - 90);
					}
					// These full-range values match the formula at 13.44: half is 6.72, emission
					// is about 13.44 × 150, and length is 13.44 - 0.32.
					this.movement.MoveForwardTransform(6.72f);
					this.tr.localScale = new Vector3(this.tr.localScale.x, 6.72f, this.tr.localScale.z);
					this.particles.GetComponent<ParticleSystem>().emissionRate = 2015.9999f;
					var sh = particles.GetComponent<ParticleSystem> ().shape;
					sh.length = 13.12f;
				}
				this.particles.transform.position = this.agent.tr.position;
				this.particles.transform.Translate(Vector3.forward * 0.32f, Space.Self);
				bool doDamage = false;
				this.timeToDamage += Time.deltaTime;
				// Damage ticks each time 0.05 s has built up, then the timer restarts from zero.
				if (this.timeToDamage >= 0.05f)
				{
					doDamage = true;
					this.timeToDamage = 0f;
				}
				if (this.stoppingPointObject != null && doDamage) 
				{
					this.RayHit(this.stoppingPointObject);
				}
				// Each beam object lasts about 0.1 s of unpaused time before it destroys itself.
				if (this.timeSinceLaunch >= 0.1f) 
				{
					this.bulletFireStopped = true;
					this.DestroyMe();
				}
			}
		}
	}
}
