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

	// The hankie, the handcuffs and the glove do their deed in place of a blow: the hankie knocks out
	// (as an arrest does in AgentInteractions.FinishedOperating), a player's handcuffs arrest (the
	// "Arresting" operation of PlayfieldObject.Operating), the glove takes what InvDatabase.StealItem
	// picks. False for any other weapon: it hits.
	bool UseTool(InvItem tool, Agent hitAgent, Agent attacker)
	{
		switch (tool != null ? tool.invItemName : null)
		{
			case "ChloroformHankie":
				hitAgent.knockedOut = true;
				hitAgent.healthBeforeKnockout = hitAgent.health;
				hitAgent.lastHitByAgent = attacker;
				hitAgent.statusEffects.ChangeHealth(-200f, melee);
				return true;
			case "Handcuffs":
				if (attacker.isPlayer == 0 || attacker.isOperating || hitAgent.gettingArrestedByAgent != null)
				{
					return false;
				}
				hitAgent.gettingArrestedByAgent = attacker;
				attacker.arrestingAgent = hitAgent;
				hitAgent.StartCoroutine(hitAgent.Operating(attacker, tool, 2f, false, "Arresting"));
				return true;
			case "StealingGlove":
				InvItem stolen = hitAgent.inventory.StealItem();
				if (stolen != null && attacker.inventory.hasEmptySlotForItem(stolen))
				{
					attacker.inventory.AddItem(stolen);
					hitAgent.inventory.DestroyItem(stolen);
					if (attacker.isPlayer > 0)
					{
						gc.stats.stoleItems[attacker.isPlayer]++;
					}
				}
				return true;
		}
		return false;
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
			if (UseTool(melee.invItem, hitAgent, attacker))
			{
				return;
			}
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
