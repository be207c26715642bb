using UnityEngine;
using UnityEngine.UI;

// One slot of the HUD's equipped-item row (BuffDisplay copies one for the body armour, the headgear
// or the special ability, and names it ArmorSlot, ArmorHeadSlot or SpecialAbilitySlot): it shows the
// item of that kind the player wears, with its name and what is left of it.
public class EquippedItemSlot : MonoBehaviour
{
	[System.NonSerialized] public InvItem item;
	public Image itemImage;
	public Text itemText;

	void Awake()
	{
		itemImage = GetComponent<Image>();
		itemText = GetComponentInChildren<Text>();
	}

	void LateUpdate()
	{
		NonClickableGUI hud = GetComponentInParent<NonClickableGUI>();
		InvDatabase inventory = hud != null && hud.agent != null ? hud.agent.inventory : null;
		InvItem worn = null;
		if (inventory != null)
		{
			if (name == "ArmorSlot")
			{
				worn = inventory.equippedArmor;
			}
			else if (name == "ArmorHeadSlot")
			{
				worn = inventory.equippedArmorHead;
			}
			else if (name == "SpecialAbilitySlot")
			{
				worn = inventory.equippedSpecialAbility;
			}
		}
		SetItem(worn);
	}

	public void SetItem(InvItem newItem)
	{
		item = newItem;
		if (itemImage != null)
		{
			itemImage.sprite = item != null ? item.itemIcon : null;
		}
		if (itemText != null)
		{
			itemText.text = item != null ? item.invItemRealName + (item.invItemCount > 1 ? " " + item.invItemCount : string.Empty) : string.Empty;
		}
	}
}
