/*
 * Detects contacts on an item's hitbox child and hands them to the parent Item. Agents stepping
 * onto a slow or settled item make it call TouchMe. A moving item that meets another item or a
 * solid real object exchanges touches, damage, noise, thrower credit and knockback. objectList
 * records game objects already handled, so a contact already in it is skipped. SetRandomWreckage
 * picks a wreckage sprite, then destroys the item if any of five probe points lies over a hole.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemHitbox : MonoBehaviour
{
	/// <summary>
	/// Set in Awake from the parent transform, so this hitbox must be a direct child of an Item.
	/// </summary>
	public Item item;
	public List<GameObject> objectList = new List<GameObject>();
	
	private void Awake()
	{
		item = base.transform.parent.GetComponent<Item>();
	}
	
	private void OnTriggerStay2D(Collider2D other)
	{
		// Runs every physics step while overlapping. Only items slower than 4 units per second
		// affect agents, and the item's own owner is affected only once the speed drops to 1 or
		// less.
		if (item.CompareTag("Item") && other.CompareTag("AgentSprite") && item.rb.velocity.magnitude < 4f)
		{
			Agent agent = other.transform.parent.GetComponent<Agent>();
			if (item.owner != agent || item.rb.velocity.magnitude <= 1f)
			{
				// The 0.4 distance requires the agent to be near the hitbox centre, not merely
				// overlapping it. The agent is recorded before the trait check, so an agent with
				// DontTriggerFloorHazards is still not retried later.
				if (!agent.dead && !agent.ghost && Vector2.Distance(agent.tr.position, base.transform.position) < 0.4f && !objectList.Contains(other.gameObject))
				{
					objectList.Add(other.gameObject);
					if (!agent.statusEffects.hasTrait("DontTriggerFloorHazards"))
					{
						item.TouchMe(agent);
					}
				}
			}
		}
	}
	
	private void OnTriggerEnter2D(Collider2D other)
	{
		if (item.CompareTag("Item"))
		{
			if (other.CompareTag("ItemImage"))
			{
				// The other image is recorded even when this item is at rest, so it is not
				// reconsidered when this item later starts moving.
				if (objectList.Contains(other.gameObject) || item.invItem.itemType == "NonItem")
				{
					return;
				}
				objectList.Add(other.gameObject);
				if (item.rb.velocity.magnitude <= 0.001f)
				{
					return;
				}
				Item otherItem = other.transform.parent.GetComponent<Item>();
				if (otherItem.itemHitbox.objectList.Contains(other.gameObject))
				{
					return;
				}
				// Two items from the same non-null source never hit each other.
				if (item.source == otherItem.source && item.source != null && otherItem.source != null)
				{
					return;
				}
				if (!otherItem.CompareTag("Item"))
				{
					return;
				}
				item.TouchMe(otherItem);
				otherItem.TouchMe(item);
				// Damage, the hit sound and an audible noise happen only when at least one of the
				// two items is on layer 19; otherwise a noise with volume 0 is still spawned.
				if (item.go.layer == 19 || otherItem.go.layer == 19)
				{
					otherItem.Damage(item);
					item.Damage(otherItem);
					item.gc.audioHandler.Play(item, "ItemHitItem");
					item.gc.spawnerMain.SpawnNoise(otherItem.FindDamageNoisePos(base.transform.position), 1f, null, null, item.thrower);
					// Only the first matching branch applies: if this item has a thrower and is on
					// layer 19, that thrower is credited and the struck item takes it over;
					// otherwise the other item's thrower is credited and passed to this item.
					if (item.thrower != null && item.go.layer == 19)
					{
						item.gc.OwnCheck(item.thrower, otherItem.gameObject, "Normal", 1);
						otherItem.thrower = item.thrower;
					}
					else if (otherItem.thrower != null && otherItem.go.layer == 19)
					{
						otherItem.gc.OwnCheck(otherItem.thrower, item.gameObject, "Normal", 1);
						item.thrower = otherItem.thrower;
					}
				}
				else
				{
					item.gc.spawnerMain.SpawnNoise(otherItem.FindDamageNoisePos(base.transform.position), 0f, null, null, item.thrower);
				}
				// Both hitboxes record each other before knockback, so this pair is skipped on
				// later contacts. The layer-19 item pushes the other with force equal to its speed
				// / 4 * 100; a speed of 8 gives 200.
				if (otherItem.go.layer == 19)
				{
					item.itemHitbox.objectList.Add(otherItem.itemHitbox.gameObject);
					otherItem.itemHitbox.objectList.Add(item.itemHitbox.gameObject);
					item.movement.KnockBack(otherItem.gameObject, otherItem.rb.velocity.magnitude / 4f * 100f, otherItem);
				}
				else
				{
					otherItem.itemHitbox.objectList.Add(item.itemHitbox.gameObject);
					item.itemHitbox.objectList.Add(otherItem.itemHitbox.gameObject);
					otherItem.movement.KnockBack(item.gameObject, item.rb.velocity.magnitude / 4f * 100f, item);
				}
			}
			else
			{
				if (!other.CompareTag("ObjectRealSprite"))
				{
					return;
				}
				ObjectReal objectReal = other.transform.parent.GetComponent<ObjectReal>();
				// Only objects with a visible mesh, on layer 30, that are real and stop bullets
				// respond; a Window responds even though bullets pass it.
				if (!objectReal.spr.GetComponent<MeshRenderer>().enabled || objectReal.gameObject.layer != 30 || objectReal.notRealObject || (objectReal.bulletsCanPass && objectReal.objectName != "Window"))
				{
					return;
				}
				item.TouchMe(objectReal);
				if (item.go.layer == 19)
				{
					objectReal.Damage(item);
					item.gc.spawnerMain.SpawnNoise(objectReal.FindDamageNoisePos(base.transform.position), objectReal.noiseHitVol, null, null, item.thrower);
					// Destruction particles play when the object is destroying or was just
					// damaged. Screen shake and one freeze frame are added only when the thrower
					// is a player (isPlayer > 0).
					if (objectReal.destroying || objectReal.justDamaged)
					{
						item.gc.spawnerMain.SpawnParticleEffect("ObjectDestroyed", objectReal.tr.position, item.tr.eulerAngles.z);
						if (item.thrower != null && item.thrower.isPlayer > 0)
						{
							item.gc.ScreenShake(0.2f, 80f, Vector2.zero, item.thrower);
							item.gc.FreezeFrames(1);
						}
					}
					// The thrown item damages itself unless the object lets bullets through, which
					// here can only be a Window.
					if (!objectReal.bulletsCanPass)
					{
						item.Damage(null);
					}
					if (item.thrower != null && objectReal.destroying)
					{
						item.gc.OwnCheck(item.thrower, other.gameObject, "Normal", 1);
					}
				}
			}
		}
	}
	
	public void SetRandomWreckage()
	{
		// Range(0, 5) yields 0 to 4, so the suffix is 1 to 5; a wallType of X picks one of
		// XWreckage1 through XWreckage5.
		item.itemImageReal.SetSprite(item.itemImageReal.GetSpriteIdByName(item.wallType + "Wreckage" + (UnityEngine.Random.Range(0, 5) + 1)));
		// Checks the centre, then points 0.32 units right, left, up and down; the first one over a
		// hole destroys the item and ends the checks.
		if (item.gc.tileInfo.IsOverlapping(transform.position, "Hole"))
		{
			DestroyMe();
		}
		else if (item.gc.tileInfo.IsOverlapping(new Vector2(transform.position.x + 0.32f, transform.position.y), "Hole"))
		{
			DestroyMe();
		}
		else if (item.gc.tileInfo.IsOverlapping(new Vector2(transform.position.x - 0.32f, transform.position.y), "Hole"))
		{
			DestroyMe();
		}
		else if (item.gc.tileInfo.IsOverlapping(new Vector2(transform.position.x, transform.position.y + 0.32f), "Hole"))
		{
			DestroyMe();
		}
		else if (item.gc.tileInfo.IsOverlapping(new Vector2(transform.position.x, transform.position.y - 0.32f), "Hole"))
		{
			DestroyMe();
		}
	}
	
	public void DestroyMe()
	{
		// Delegates to the parent Item so the whole item is destroyed, not just this hitbox.
		item.DestroyMe();
	}
}
