/*
 * Decides what happens when a bullet's trigger collider touches a world object or an agent. Awake
 * takes its references from the parent Bullet. Before anything is applied, OnTriggerEnter2D asks
 * HasLOSBullet whether a wall lies between the bullet and the target. Hits on objects sort
 * windows, passable objects and solid objects into damage, effects, fire and bullet destruction.
 * Hits on agents apply either a status effect or damage, plus noise, screen shake, frame freeze
 * and sound, chosen by bulletType.
 */
using UnityEngine;
using Pathfinding;

public class BulletHitbox : MonoBehaviour {
	public GameController gc;
	public Bullet myBullet;
	public TileInfo tileInfo;
	/// <summary>
	/// Reusable result buffer for RaycastNonAlloc so the line-of-sight test does not allocate on
	/// every hit; only the first 20 hits of a cast are examined.
	/// </summary>
	RaycastHit2D[] hitsAlloc;
	public LayerMask myLayerMask;
	/// <summary>
	/// Requires a Bullet on the parent transform, and copies whatever gc and tileInfo that Bullet
	/// holds at the moment Awake runs.
	/// </summary>
	void Awake () {
		myBullet = transform.parent.GetComponent<Bullet> ();
		tileInfo = myBullet.tileInfo;
		gc = myBullet.gc;
		hitsAlloc = new RaycastHit2D[20];
	}

	/// <summary>
	/// Returns true when the target is nearer to the cast origin than the nearest wall the ray
	/// meets. Example: if the nearest Wall collider's transform lies 2.0 units away and the target
	/// lies 3.5 units away, the result is false.
	/// </summary>
	public bool HasLOSBullet(PlayfieldObject playfieldObject){
		// The cast starts from dirHelper moved to local y -0.16, and the helper is set to -0.32
		// again after the cast.
		myBullet.dirHelper.localPosition = new Vector3 (0f, -0.16f, 0f);

		Vector3 fromVector = myBullet.dirHelper.transform.position;

		Vector2 dir = playfieldObject.transform.position - fromVector;
		// The ray is limited to 13.44 units and to myLayerMask, so walls beyond that range or on
		// other layers never block.
		int numHits = Physics2D.RaycastNonAlloc (fromVector, dir.normalized, hitsAlloc, 13.44f, myLayerMask);

		// With no Wall hit, this sentinel stays 1000000, so any target closer than that counts as
		// visible.
		float lowestDistance = 1000000;
		for( int i = 0 ; i < numHits ; i++ ) {
			RaycastHit2D hit = hitsAlloc[i];
			if (hit.collider.CompareTag ("Wall")) {
				// Distance is measured to the wall collider's transform position, not to the ray's
				// hit point.
				if (Vector2.Distance (fromVector, hit.collider.transform.position) < lowestDistance) {
					lowestDistance = Vector2.Distance (fromVector, hit.collider.transform.position);
				}
			}
		}
		myBullet.dirHelper.localPosition = new Vector3 (0f, -0.32f, 0f);
		if (Vector2.Distance (playfieldObject.tr.position, fromVector) < lowestDistance) {
			return true;
		}

		return false;
	}
	void OnTriggerEnter2D (Collider2D other) {
		// GhostBlaster bullets skip every trigger reaction here.
		if (myBullet.bulletType != "GhostBlaster") {
			if (other.CompareTag ("ObjectRealSprite")) {
				ObjectReal hitObjReal = other.GetComponent<ObjectSprite> ().objectReal;
				// The object must be visible, have a clear line from the bullet, and must not be
				// the object the bullet belongs to.
				if (HasLOSBullet(hitObjReal) && hitObjReal.spr.GetComponent<MeshRenderer> ().enabled && hitObjReal != myBullet.objectReal) {
					bool hitSpotted = false;
					if (hitObjReal.objectName == "Window") {
						Window thisWindow = (Window)hitObjReal;
						// Only the first bullet to reach a window passes this check. Tranquilizer,
						// Dart, Shrink and FreezeRay bullets stop there with their own effect. Any
						// other type sets hitSpotted and marks the window, so later bullets fall
						// through to the passable-object rules.
						if (!thisWindow.hitWindowOnce) {
							if (myBullet.bulletType == "Tranquilizer") {
								gc.spawnerMain.SpawnParticleEffect ("BulletHitTranquilizer", myBullet.tr.position, myBullet.tr.eulerAngles.z);
								myBullet.DestroyMe ();
							} else if (myBullet.bulletType == "Dart") {
								gc.spawnerMain.SpawnParticleEffect ("BulletHitTranquilizer", myBullet.tr.position, myBullet.tr.eulerAngles.z);
								myBullet.DestroyMe ();
							} else if (myBullet.bulletType == "Shrink") {
								gc.spawnerMain.SpawnParticleEffect ("BulletHitShrinkRay", myBullet.tr.position, myBullet.tr.eulerAngles.z);
								myBullet.DestroyMe ();
							} else if (myBullet.bulletType == "FreezeRay") {
								gc.spawnerMain.SpawnParticleEffect ("BulletHitFreezeRay", myBullet.tr.position, myBullet.tr.eulerAngles.z);
								myBullet.DestroyMe ();
							} else {
								hitSpotted = true;
								thisWindow.hitWindowOnce = true;
							}
						}
					}
					// For solid objects, hitWall and breakWindow both stay true. For a passable
					// object, hitWall is true only on the first window hit, and breakWindow only
					// for Fire. Example: a Normal bullet through an already-hit window leaves both
					// false, so it deals no damage and keeps flying.
					bool hitWall = true;
					bool breakWindow = true;
					if (hitObjReal.bulletsCanPass && !hitSpotted) {
						hitWall = false;
					}
					if (hitObjReal.bulletsCanPass && myBullet.bulletType != "Fire") {
						breakWindow = false;
					}
					// Objects flagged notRealObject or lying OnFloor take no impact, though the
					// solid-object stop below still applies to them.
					if (!hitObjReal.notRealObject && !hitObjReal.OnFloor) {
						if (hitWall || breakWindow) {
							// The four status-type bullets only show an effect and play the wall
							// sound, and never call Damage on objects.
							if (myBullet.bulletType == "Tranquilizer") {
								gc.spawnerMain.SpawnParticleEffect ("BulletHitTranquilizer", myBullet.tr.position, myBullet.tr.eulerAngles.z);
								gc.audioHandler.Play (hitObjReal, "BulletHitWall");
							} else if (myBullet.bulletType == "Dart") {
								gc.spawnerMain.SpawnParticleEffect ("BulletHitTranquilizer", myBullet.tr.position, myBullet.tr.eulerAngles.z);
								gc.audioHandler.Play (hitObjReal, "BulletHitWall");
							} else if (myBullet.bulletType == "Shrink") {
								gc.spawnerMain.SpawnParticleEffect ("BulletHitShrinkRay", myBullet.tr.position, myBullet.tr.eulerAngles.z);
								gc.audioHandler.Play (hitObjReal, "BulletHitWall");
							} else if (myBullet.bulletType == "FreezeRay") {
								gc.spawnerMain.SpawnParticleEffect ("BulletHitFreezeRay", myBullet.tr.position, myBullet.tr.eulerAngles.z);
								gc.audioHandler.Play (hitObjReal, "BulletHitWall");
							} else {
								hitObjReal.Damage (myBullet);
								// Bullets with no gun make no noise here, nor do those fired from
								// a TranquilizerGun.
								if (myBullet.gun != null) {
									if (myBullet.gun.invItemName != "TranquilizerGun") {
										Noise getNoise = gc.spawnerMain.SpawnNoise (hitObjReal.FindDamageNoisePos (hitObjReal.tr.position), hitObjReal.noiseHitVol, null, null, myBullet.agent, true);
										getNoise.bulletMadeNoise = true;
									}
								}

								if (myBullet.agent != null) {
									// The last OwnCheck argument is 0 for Fire and 1 for every
									// other damaging type.
									if (myBullet.bulletType == "Fire") {
										gc.OwnCheck (myBullet.agent, other.gameObject, "Normal", 0);
									} else {
										gc.OwnCheck (myBullet.agent, other.gameObject, "Normal", 1);
									}
								}
								// Particles appear on any destroying or justDamaged object; a
								// player shooter also gets screen shake, and a frame freeze only
								// when the object is destroying.
								if (hitObjReal.destroying || hitObjReal.justDamaged) {
									gc.spawnerMain.SpawnParticleEffect ("ObjectDestroyed", myBullet.tr.position, myBullet.tr.eulerAngles.z);
									if (myBullet.agent != null) {
										if (myBullet.agent.isPlayer > 0) {
											gc.ScreenShake (0.2f, 80, Vector2.zero, myBullet.agent);
											if (hitObjReal.destroying) {
												gc.FreezeFrames (1);
											}
										}
									}
								}
								if (hitObjReal.destroying) {
									if (myBullet.bulletType == "Fire") {
										if (hitObjReal.fireProof == false) {
											hitObjReal.burnt = true;
										}
									}
								}
								if (myBullet.bulletType == "Fire") {
									gc.audioHandler.Play (hitObjReal, "FireHitShort");
								} else {
									// The indestructible sound plays while damage is still below
									// the threshold and does not build up between hits.
									if (hitObjReal.damagedAmount < hitObjReal.damageThreshold && !hitObjReal.damageAccumulates) {
										gc.audioHandler.Play (hitObjReal, "BulletHitIndestructibleObject");
									} else {
										gc.audioHandler.Play (hitObjReal, "BulletHitObject");
									}
								}
							}
						}
					}

					// A solid object always ends the bullet, after fire for Fire bullets and a
					// spark effect for Normal and Shotgun.
					if (!hitObjReal.bulletsCanPass) {
						if (myBullet.bulletType == "Fire") {
							if (hitObjReal.fireProof == false) {
								gc.spawnerMain.SpawnFire (myBullet, hitObjReal.gameObject);
							}
						}
						if (myBullet.bulletType == "Normal" || myBullet.bulletType == "Shotgun") {
							gc.spawnerMain.SpawnParticleEffect ("BulletHit", myBullet.tr.position, myBullet.tr.eulerAngles.z);
						}
						myBullet.DestroyMe ();
					}
					// For a passable object, only Fire bullets reach this block and can set it
					// alight.
					if (breakWindow) {
						if (myBullet.bulletType == "Fire") {
							if (hitObjReal.fireProof == false) {
								gc.spawnerMain.SpawnFire (myBullet, hitObjReal.gameObject);
							}
						}
					}
				}
			} else if (other.CompareTag ("AgentSprite")) {
				Agent hitAgent = other.GetComponent<ObjectSprite> ().agent;
				// Agents that bullets can pass through are hit only by Fire; ghosts are ignored.
				if (HasLOSBullet (hitAgent)) {
					if (!hitAgent.bulletsCanPass || myBullet.bulletType == "Fire") {
						if (hitAgent.ghost == false) {
							bool doDamage = true;
							// Damage is cancelled when either side counts the other as Aligned and
							// carries the DontHitAligned trait. Without a shooting agent, this
							// check is skipped.
							if (myBullet.agent != null) {
								if (myBullet.agent.relationships.GetRel (hitAgent) == "Aligned" && myBullet.agent.statusEffects.hasTrait ("DontHitAligned")) {
									doDamage = false;
								} else if (hitAgent.relationships.GetRel (myBullet.agent) == "Aligned" && hitAgent.statusEffects.hasTrait ("DontHitAligned")) {
									doDamage = false;
								}
							}
							if (hitAgent != myBullet.agent && doDamage) {
								if (myBullet.bulletType == "Rocket") {
									// Records the rocket's rotation on the agent it hit.
									hitAgent.hitByRocket = new Vector3 (myBullet.tr.eulerAngles.x, myBullet.tr.eulerAngles.y, myBullet.tr.eulerAngles.z);
								}

								// A Fire bullet on a dead agent burns the corpse and triggers
								// ChangeHealth(0). This is skipped for corpses already burnt,
								// disappeared or set to resurrect, and for players in coop mode.
								if (myBullet.bulletType == "Fire" && hitAgent.dead) {
									if (!hitAgent.burnt && !hitAgent.disappeared) {
										if (hitAgent.isPlayer <= 0 || !gc.coopMode) {
											if (!hitAgent.resurrect) {
												gc.spawnerMain.SpawnFire (hitAgent, hitAgent.go);
												hitAgent.statusEffects.ChangeHealth (0);
											}
										}
									}
								} else if (myBullet.bulletType == "Tranquilizer") {
									hitAgent.statusEffects.AddStatusEffect ("Tranquilized");
									hitAgent.tranqer = myBullet.agent;
									// Hate toward the shooter is added only when the hit agent can
									// see the shooter.
									if (hitAgent.movement.HasLOSObjectNormal (myBullet.agent)) {
										hitAgent.relationships.AddRelHate (myBullet.agent, Relationships.hateLimit);
									}
									if (myBullet.agent.relationships.HurtFriendCheck (hitAgent)) {
										// The noise takes the bullet's rotation, then shifts 0.32
										// units along its own negative up axis.
										Noise getNoise = gc.spawnerMain.SpawnNoise (hitAgent.FindDamageNoisePos (transform.position), 0, null, "BulletHitAgent", myBullet.agent, true);
										getNoise.transform.eulerAngles = myBullet.tr.eulerAngles;
										getNoise.transform.Translate (Vector3.up * -0.32f, Space.Self);
									}
									gc.tileInfo.DirtyWalls ();
									gc.ScreenShake (0.2f, 80, Vector2.zero, hitAgent);
									if (hitAgent.isPlayer > 0 || myBullet.agent.isPlayer > 0) {
										gc.FreezeFrames (1);
									}
									gc.audioHandler.Play (hitAgent, "TranquilizerHitAgent");
									gc.playerControl.Vibrate (hitAgent.isPlayer, 0.15f, 0.1f);
								} else if (myBullet.bulletType == "Dart") {
									// Unlike the Tranquilizer branch, every step that reads the
									// shooter sits inside a null check on myBullet.agent.
									hitAgent.statusEffects.GiveRandomBadStatusEffect ();
									if (myBullet.agent != null) {
										hitAgent.tranqer = myBullet.agent;
										if (hitAgent.movement.HasLOSObjectNormal (myBullet.agent)) {
											hitAgent.relationships.AddRelHate (myBullet.agent, Relationships.hateLimit);
										}
										if (myBullet.agent.relationships.HurtFriendCheck (hitAgent)) {
											Noise getNoise = gc.spawnerMain.SpawnNoise (hitAgent.FindDamageNoisePos (transform.position), 0, null, "BulletHitAgent", myBullet.agent, true);
											getNoise.transform.eulerAngles = myBullet.tr.eulerAngles;
											getNoise.transform.Translate (Vector3.up * -0.32f, Space.Self);
										}
									}
									gc.tileInfo.DirtyWalls ();
									gc.ScreenShake (0.2f, 80, Vector2.zero, hitAgent);
									// The frame freezes when either the victim or a non-null
									// shooter is a player.
									if (hitAgent.isPlayer > 0) {
										gc.FreezeFrames (1);
									} else {
										if (myBullet.agent != null) {
											if (myBullet.agent.isPlayer > 0) {
												gc.FreezeFrames (1);
											}
										}
									}
									gc.audioHandler.Play (hitAgent, "TranquilizerHitAgent");
									gc.playerControl.Vibrate (hitAgent.isPlayer, 0.15f, 0.1f);
								} else if (myBullet.bulletType == "Shrink") {
									hitAgent.statusEffects.AddStatusEffect ("Shrunk");
									hitAgent.relationships.AddRelHate (myBullet.agent, Relationships.hateLimit);
									gc.tileInfo.DirtyWalls ();
									Noise getNoise = gc.spawnerMain.SpawnNoise (hitAgent.FindDamageNoisePos (transform.position), 0, null, "BulletHitAgent", myBullet.agent, true);
									getNoise.transform.eulerAngles = myBullet.tr.eulerAngles;
									getNoise.transform.Translate (Vector3.up * -0.32f, Space.Self);
									gc.ScreenShake (0.2f, 80, Vector2.zero, hitAgent);
									if (hitAgent.isPlayer > 0 || myBullet.agent.isPlayer > 0) {
										gc.FreezeFrames (1);
									}
									gc.audioHandler.Play (hitAgent, "BulletHitAgent");
									gc.playerControl.Vibrate (hitAgent.isPlayer, 0.15f, 0.1f);
								} else if (myBullet.bulletType == "FreezeRay") {
									hitAgent.statusEffects.AddStatusEffect ("Frozen");
									hitAgent.relationships.AddRelHate (myBullet.agent, Relationships.hateLimit);
									gc.tileInfo.DirtyWalls ();
									Noise getNoise = gc.spawnerMain.SpawnNoise (hitAgent.FindDamageNoisePos (transform.position), 0, null, "BulletHitAgent", myBullet.agent, true);
									getNoise.transform.eulerAngles = myBullet.tr.eulerAngles;
									getNoise.transform.Translate (Vector3.up * -0.32f, Space.Self);
									gc.ScreenShake (0.2f, 80, Vector2.zero, hitAgent);
									if (hitAgent.isPlayer > 0 || myBullet.agent.isPlayer > 0) {
										gc.FreezeFrames (1);
									}
									// Agents flagged preventStatusEffects get the plain hit sound
									// instead of the freeze sound.
									if (hitAgent.preventStatusEffects) {
										gc.audioHandler.Play (hitAgent, "BulletHitAgent");
									} else {
										gc.audioHandler.Play (hitAgent, "Freeze");
									}
									gc.playerControl.Vibrate (hitAgent.isPlayer, 0.15f, 0.1f);
								} else if (myBullet.bulletType == "Normal" || myBullet.bulletType == "Shotgun" || myBullet.bulletType == "Fire") {
									hitAgent.Damage (myBullet);
									// Knockback happens only if the agent survived and
									// tickEndDamage is 0.
									if (!hitAgent.justDied) {
										if (hitAgent.tickEndDamage == 0) {
											hitAgent.movement.KnockBackBullet (myBullet.go, 30, false, myBullet);
										}
									}

									Noise getNoise = gc.spawnerMain.SpawnNoise (hitAgent.FindDamageNoisePos (transform.position), 0, null, "BulletHitAgent", myBullet.agent, true);
									getNoise.transform.eulerAngles = myBullet.tr.eulerAngles;
									getNoise.transform.Translate (Vector3.up * -0.32f, Space.Self);

									// A player victim, or a player shooter, gets the heavier 0.25
									// shake and a freeze when this hit kills with tickEndDamage 0.
									if (hitAgent.justDied) {
										if (hitAgent.tickEndDamage == 0) {
											bool playerStuff = false;
											if (hitAgent.isPlayer > 0) {
												playerStuff = true;
											} else if (myBullet.agent != null) {
												if (myBullet.agent.isPlayer > 0) {
													playerStuff = true;
												}
											}
											if (playerStuff) {
												gc.ScreenShake (0.25f, 160, Vector2.zero, myBullet.agent);
												gc.FreezeFrames (1);
											}
										}
									}

									{
										bool playerStuff = false;
										if (myBullet.agent != null) {
											if (myBullet.agent.isPlayer > 0) {
												playerStuff = true;
											}
										}
										// deathShake stops a killing hit from also receiving the
										// lighter hit shake below.
										bool deathShake = false;
										if (hitAgent.justDied) {
											if (hitAgent.isPlayer > 0 || playerStuff ) {
												if (hitAgent.tickEndDamage == 0) {
													gc.ScreenShake (0.25f, 160, Vector2.zero, myBullet.agent);
													gc.FreezeFrames (1);
													deathShake = true;
												}
											}
										}
										if (!deathShake) {
											// A player victim gets a 0.2 shake and a one-frame
											// freeze. Otherwise a player shooter gets a 0.1 shake
											// and FreezeFrames(0). Fire bullets skip both freezes.
											if (hitAgent.isPlayer > 0 && hitAgent.tickEndDamage == 0) {
												gc.ScreenShake (0.2f, 80, Vector2.zero, hitAgent);
												if (myBullet.bulletType != "Fire") {
													gc.FreezeFrames (1);
												}
											} else if (myBullet.agent != null) {
												if (myBullet.agent.isPlayer > 0 && hitAgent.tickEndDamage == 0) {
													gc.ScreenShake (0.1f, 80, Vector2.zero, hitAgent);
													if (myBullet.bulletType != "Fire") {
														gc.FreezeFrames (0);
													}
												}
											}
										}
									}

									if (myBullet.bulletType == "Fire") {
										gc.audioHandler.Play (hitAgent, "FireHitShort");
									} else {
										gc.audioHandler.Play (hitAgent, "BulletHitAgent");
									}
									// In tutorial levels the hit is reported so the tutorial can
									// track shot targets.
									if (gc.levelType == "Tutorial") {
										gc.tutorial.ShootTarget (hitAgent);
									}
								}
								// Blood appears for Normal and Shotgun bullets in any branch, but
								// only when tickEndDamage is 0.
								if (myBullet.bulletType == "Normal" || myBullet.bulletType == "Shotgun") {
									if (hitAgent.tickEndDamage == 0) {
										gc.spawnerMain.SpawnParticleEffect ("BloodHit", hitAgent.tr.position, myBullet.tr.eulerAngles.z);
									}
								}
								// Fire bullets are not destroyed by agents, so one flame can pass
								// through and hit several agents.
								if (myBullet.bulletType != "Fire") {
									myBullet.DestroyMe ();
								}
							}
						}
					}
				}
			}
		}
	}
}
