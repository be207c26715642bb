using System.Collections;
using UnityEngine;

// An item lying on the floor (or flying after a throw). It holds the InvItem it stands for; an agent
// picks it up by interacting with it. Its first child is the item image (tk2dSprite and
// ObjectSprite) and it has a child ItemHitbox trigger.
public class Item : PlayfieldObject
{
	public InvItem invItem;
	public int itemID;
	public ItemHitbox itemHitbox;
	public tk2dSprite itemImageReal;
	public Movement movement;
	public Animator animator;

	public Agent owner;
	public Agent thrower;
	public Agent throwerReal;
	public bool canHitOwner;
	public bool otherDamageMode;
	public bool cantPickUp;
	public bool justSpilled;
	public bool makeObjectsHaveColliders;
	public int dangerPenaltyAmount;
	public int prisonObject;
	public int startingOwner;
	public ObjectReal source;
	public PlayfieldObject itemObject;
	public Explosion containerExplosion;
	public string wallType;

	protected override void Awake()
	{
		base.Awake();
		playfieldObjectType = "Item";
		itemImageReal = spr;
		itemHitbox = GetComponentInChildren<ItemHitbox>();
		movement = GetComponent<Movement>();
		animator = GetComponent<Animator>();
		if (animator == null)
		{
			animator = gameObject.AddComponent<Animator>();
		}
		itemID = UID;
		gc.itemDic[itemID] = this;
		if (!gc.itemList.Contains(this))
		{
			gc.itemList.Add(this);
		}
	}

	// Walking up to an item and interacting picks it up, if there is room for it.
	public override void Interact(Agent agent)
	{
		if (cantPickUp || invItem == null || agent.dead)
		{
			return;
		}

		if (!agent.inventory.hasEmptySlotForItem(invItem))
		{
			agent.inventory.PlayerFullResponse(agent);
			return;
		}

		// Taking something that belongs to someone else's area counts as stealing.
		if (startingOwner != 0 && !(agent.ownerID == startingOwner && agent.startingChunk == startingChunk))
		{
			gc.OwnCheck(agent, go, "Normal", 0);
		}

		invItem.equipped = false;
		InvItem newItem = agent.inventory.AddItem(invItem);
		newItem.ownerID = invItem.ownerID;
		newItem.startingChunk = invItem.startingChunk;
		newItem.isTreasure = invItem.isTreasure;
		DestroyMe();
	}

	public void SetCantPickUp(bool cant)
	{
		cantPickUp = cant;
		interactable = !cant;
	}

	// A thrown item still in flight (on the thrown layer, at 4 or more: slower ones only touch,
	// see ItemHitbox) hits each agent it flies into once with its throw damage, not its thrower.
	void OnTriggerEnter2D(Collider2D other)
	{
		if (go.layer != 19 || rb.velocity.magnitude < 4f || !other.CompareTag("AgentSprite") || itemHitbox.objectList.Contains(other.gameObject))
		{
			return;
		}
		Agent hitAgent = other.GetComponent<ObjectSprite>().agent;
		if (hitAgent == null || hitAgent.dead || hitAgent.ghost || (hitAgent == thrower && !canHitOwner))
		{
			return;
		}
		itemHitbox.objectList.Add(other.gameObject);
		hitAgent.Damage(this);
		gc.audioHandler.Play(hitAgent, "ItemHitItem");
	}

	// Something touched the item: a banana peel trips the agent (who takes its touch damage on landing),
	// other traps hurt the agent straight away. Items and objects touching it are not affected.
	public void TouchMe(PlayfieldObject toucher)
	{
		if (!(toucher is Agent) || invItem == null || invItem.touchDamage <= 0 || cantPickUp)
		{
			return;
		}
		Agent agent = (Agent)toucher;
		if (invItem.invItemName == "BananaPeel")
		{
			agent.Trip(this);
		}
		else
		{
			agent.Damage(this);
			gc.audioHandler.Play(agent, "TrapHit");
		}
	}

	// Hits from explosions set off explosive items; a thrown single-use trap breaks on what it hits.
	public override void Damage(PlayfieldObject damagerObject)
	{
		if (invItem == null)
		{
			return;
		}
		if (damagerObject is Explosion && invItem.Categories.Contains("Explosive"))
		{
			Agent culprit = thrower != null ? thrower : owner;
			DestroyMe();
			gc.spawnerMain.SpawnExplosion(culprit != null ? (PlayfieldObject)culprit : this, tr.position, "Big");
		}
	}

	// Makes this item the one weapon flying: if it still is the inventory's stack, a single copy flies
	// instead, and its throw damage counts against whatever it hits.
	public void ThrowAsWeapon()
	{
		if (invItem.database != null && invItem.database.InvItemList.Contains(invItem))
		{
			InvItem single = new InvItem();
			single.invItemName = invItem.invItemName;
			single.invItemCount = 1;
			single.contents.AddRange(invItem.contents);
			single.SetupDetails(true);
			invItem = single;
		}
		// The last one thrown has already left the inventory with a count of 0.
		if (invItem.invItemCount < 1)
		{
			invItem.invItemCount = 1;
		}
		invItem.equipped = false;
		otherDamageMode = false;
		canHitOwner = false;
	}

	// The dropped boombox plays for a while, drawing agents with its noise, then can be picked up again.
	public IEnumerator BoomboxPlay()
	{
		for (int i = 0; i < 15; i++)
		{
			gc.spawnerMain.SpawnNoise(tr.position, 3f, this, "Attract", owner).distraction = true;
			yield return new WaitForSeconds(1f);
		}
		gc.audioHandler.Stop(this, "Boombox");
		if (stateIndicator != null)
		{
			stateIndicator.DestroyMe();
		}
		SetCantPickUp(false);
	}

	// A time bomb that runs down explodes.
	public override void countdownReachedZero()
	{
		if (invItem != null && invItem.invItemName == "TimeBomb")
		{
			DestroyMe();
			gc.spawnerMain.SpawnExplosion(owner != null ? (PlayfieldObject)owner : this, tr.position, "Big");
		}
	}

	public virtual void UseItem()
	{
		if (owner != null && invItem != null)
		{
			invItem.agent = owner;
			invItem.UseItem();
		}
	}

	public override void DestroyMe()
	{
		CancelInvoke();
		gc.itemModifyEnvironmentList.Remove(this);
		base.DestroyMe();
	}
}
