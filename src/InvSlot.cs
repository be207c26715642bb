using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// One slot of the inventory screen. slotType is "Player" (the player's own slots, including the
// toolbar) or "Chest" (the open container's slots). The inventory screen refreshes item, image and
// count every frame from the inventories; clicking the slot uses, equips or takes its item. The
// inventory screen knows which slot the pointer is over (for its drop and throw keys).
public class InvSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public static bool autoSort;

	public InvInterface invInterface;
	public Transform tr;
	public string slotType = "Player";
	public int listNumber;
	[System.NonSerialized] public InvItem item;
	public Image itemImage;
	public Text itemAmountText;
	public Button button;

	void Awake()
	{
		tr = transform;
		if (itemImage == null)
		{
			itemImage = GetComponent<Image>();
		}
		if (itemImage == null)
		{
			itemImage = gameObject.AddComponent<Image>();
		}
		if (itemAmountText == null)
		{
			itemAmountText = GetComponentInChildren<Text>();
		}
		if (button == null)
		{
			button = GetComponent<Button>();
		}
		if (button != null)
		{
			button.onClick.AddListener(PressedSlot);
		}
	}

	// Shows the item (or nothing) in this slot.
	public void SetItem(InvItem newItem)
	{
		if (newItem != null && string.IsNullOrEmpty(newItem.invItemName))
		{
			newItem = null;
		}
		item = newItem;
		itemImage.sprite = item != null ? item.itemIcon : null;
		itemImage.enabled = item != null;
		if (itemAmountText != null)
		{
			itemAmountText.text = (item != null && (item.invItemCount > 1 || item.isWeapon || item.isArmor || item.isArmorHead) && item.invItemName != "Fist") ? item.invItemCount.ToString() : string.Empty;
		}
	}

	public void PressedSlot()
	{
		invInterface.PressedSlot(this);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		invInterface.hoveredSlot = this;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (invInterface.hoveredSlot == this)
		{
			invInterface.hoveredSlot = null;
		}
	}

	// Takes this container slot's item into the player's inventory. Returns false if there is no room.
	public bool MoveFromChestToInventory()
	{
		Agent agent = invInterface.agent;
		InvDatabase chest = invInterface.chestDatabase;
		if (item == null || chest == null)
		{
			return false;
		}

		if (!agent.inventory.hasEmptySlotForItem(item))
		{
			agent.inventory.PlayerFullResponse(agent);
			return false;
		}

		InvItem newItem = agent.inventory.AddItem(item);
		newItem.ownerID = item.ownerID;
		newItem.startingChunk = item.startingChunk;
		chest.DestroyItem(item, false);
		return true;
	}
}
