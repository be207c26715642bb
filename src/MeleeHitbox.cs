using System.Collections.Generic;
using UnityEngine;

// The trigger on the melee swing (a child of the agent's Melee, with its BoxCollider2D). While a
// swing plays it hits every agent, object and item it overlaps once, with the Melee as the damager.
// The swing animation's clip is only drawn, so the hitbox also times the swing: a clip lasts one
// second at animation speed 1, after which the swing ends.
public class MeleeHitbox : MonoBehaviour
{
	public GameController gc;
	public Melee melee;
	public Transform tr;
	public BoxCollider2D boxCollider2D;
	public float boxColliderDefaultSizeX = 0.16f;
	public float boxColliderDefaultSizeY = 0.16f;
	public float boxColliderDefaultOffsetX;
	public float boxColliderDefaultOffsetY;
	public float swingTime;
	public List<GameObject> hitList = new List<GameObject>();

	void Awake()
	{
		gc = GameController.gameController;
		tr = transform;
		boxCollider2D = GetComponent<BoxCollider2D>();
	}

	// The Melee sits on the parent, which may get it after this component.
	void Start()
	{
		melee = GetComponentInParent<Melee>();
	}

	void Update()
	{
		if (boxCollider2D != null)
		{
			boxCollider2D.size = new Vector2(boxColliderDefaultSizeX, boxColliderDefaultSizeY);
			boxCollider2D.offset = new Vector2(boxColliderDefaultOffsetX, boxColliderDefaultOffsetY);
		}

		if (!melee.attackAnimPlaying)
		{
			swingTime = 0f;
			return;
		}

		float animSpeed = melee.meleeContainerAnim != null && melee.meleeContainerAnim.speed > 0f ? melee.meleeContainerAnim.speed : 1f;
		swingTime += Time.deltaTime * animSpeed;
		if (swingTime >= 1f)
		{
			EndSwing();
		}
	}

	// The swing is over: the hitbox stops hitting, the weapon is put away, and an attack asked for
	// during the swing starts now.
	public void EndSwing()
	{
		swingTime = 0f;
		hitList.Clear();
		if (melee.boxCollider2D != null)
		{
			melee.boxCollider2D.enabled = false;
		}
		melee.HideMelee();
		melee.attackAnimPlaying = false;
		melee.canAttackAgain = true;
		melee.canMove = true;
		melee.depletedDuringThisAttack = false;
		melee.successfullyBackstabbed = false;

		if (melee.didAttackAgain)
		{
			melee.didAttackAgain = false;
			melee.CheckAttack(melee.didAttackAgainSpecial);
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		Hit(other);
	}

	void OnTriggerStay2D(Collider2D other)
	{
		Hit(other);
	}

	void Hit(Collider2D other)
	{
		if (melee == null || !melee.attackAnimPlaying || melee.throwing || hitList.Contains(other.gameObject))
		{
			return;
		}
		Agent attacker = melee.agent;

		if (other.CompareTag("AgentSprite"))
		{
			Agent hitAgent = other.GetComponent<ObjectSprite>().agent;
			if (hitAgent == null || hitAgent == attacker || hitAgent.dead || hitAgent.ghost)
			{
				return;
			}
			hitList.Add(other.gameObject);
			hitAgent.Damage(melee);
			if (!hitAgent.justDied)
			{
				hitAgent.movement.KnockBack(melee.gameObject, 100f, melee);
			}
			gc.audioHandler.Play(hitAgent, "MeleeHitAgent");
			gc.spawnerMain.SpawnNoise(hitAgent.FindDamageNoisePos(hitAgent.tr.position), 1f, null, null, attacker);
			gc.spawnerMain.SpawnParticleEffect("BloodHit", hitAgent.tr.position, tr.eulerAngles.z);
			if (attacker.isPlayer > 0 || hitAgent.isPlayer > 0)
			{
				gc.ScreenShake(0.2f, 80f, Vector2.zero, attacker);
			}
		}
		else if (other.CompareTag("ObjectRealSprite"))
		{
			ObjectReal objectReal = other.GetComponent<ObjectSprite>().objectReal;
			if (objectReal == null || objectReal.meleeCanPass || objectReal.notRealObject)
			{
				return;
			}
			hitList.Add(other.gameObject);
			objectReal.Damage(melee);
			gc.audioHandler.Play(objectReal, "MeleeHitObject");
			gc.spawnerMain.SpawnNoise(objectReal.FindDamageNoisePos(objectReal.tr.position), objectReal.noiseHitVol, null, null, attacker);
			gc.OwnCheck(attacker, objectReal.gameObject, "Normal", 1);
		}
		else if (other.CompareTag("ItemImage"))
		{
			Item item = other.GetComponent<ObjectSprite>().item;
			if (item == null)
			{
				return;
			}
			hitList.Add(other.gameObject);
			item.movement.KnockBack(melee.gameObject, 100f, melee);
			item.thrower = attacker;
		}
	}
}
