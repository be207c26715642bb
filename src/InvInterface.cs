using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The inventory screen's logic, one for each player's MainGUI (mainGUI.invInterface). Slots holds
// the player's slots (0-19 main, 20-24 toolbar), then the on-screen toolbar copies (25-29), then the
// open container's slots. It also keeps what the player is dragging, throwing or aiming an item at.
public class InvInterface : MonoBehaviour
{
	public const int PlayerSlotCount = 25;
	public const int ToolbarCopyCount = 5;
	public const int ChestSlotCount = 5;

	public GameController gc;
	public MainGUI mainGUI;
	public Agent agent;
	public List<InvSlot> Slots = new List<InvSlot>();
	public InvSlot hoveredSlot;

	public InvDatabase chestDatabase;
	[System.NonSerialized] public InvItem draggedInvItem;
	public GameObject draggedItem;
	public InvSlot draggedSlot;
	[System.NonSerialized] public InvItem thrownItem;
	public bool justThrewItem;
	public bool justPressedAttackOnInterface;
	public bool justPressedInteract;

	public Text cursorTextString;
	public Image cursorTextBackgroundImage;
	public Image cursorTextBackgroundImage2;
	public Color backgroundColorGreen = new Color(0.2f, 0.8f, 0.2f, 0.8f);
	public Color backgroundColorRed = new Color(0.8f, 0.2f, 0.2f, 0.8f);
	public GameObject tooltip;
	public GameObject tooltipWorldSpace;

	void Awake()
	{
		gc = GameController.gameController;
		if (mainGUI == null)
		{
			mainGUI = GetComponentInParent<MainGUI>();
		}

		if (Slots.Count == 0)
		{
			for (int i = 0; i < PlayerSlotCount + ToolbarCopyCount + ChestSlotCount; i++)
			{
				GameObject slotGo = MainGUI.Child(gameObject, "InvSlot" + i);
				InvSlot slot = slotGo.AddComponent<InvSlot>();
				slotGo.AddComponent<Button>().onClick.AddListener(slot.PressedSlot);
				slot.itemAmountText = MainGUI.AddText(slotGo, "Amount", string.Empty);
				Slots.Add(slot);
			}
		}
		for (int i = 0; i < Slots.Count; i++)
		{
			Slots[i].invInterface = this;
			Slots[i].slotType = i < PlayerSlotCount + ToolbarCopyCount ? "Player" : "Chest";
			Slots[i].listNumber = i < PlayerSlotCount ? i : (i < PlayerSlotCount + ToolbarCopyCount ? i - ToolbarCopyCount : i - PlayerSlotCount - ToolbarCopyCount);
		}

		if (draggedItem == null)
		{
			draggedItem = MainGUI.Child(gameObject, "DraggedItem");
			draggedItem.AddComponent<Image>();
		}
		draggedItem.SetActive(false);

		if (cursorTextString == null)
		{
			GameObject cursorText = MainGUI.Child(gameObject, "CursorText");
			cursorTextBackgroundImage = cursorText.AddComponent<Image>();
			GameObject cursorText2 = MainGUI.Child(cursorText, "CursorTextString");
			cursorTextBackgroundImage2 = cursorText2.AddComponent<Image>();
			cursorTextString = MainGUI.AddText(cursorText2, "Text", string.Empty);
		}
		cursorTextString.text = string.Empty;

		if (tooltip == null)
		{
			tooltip = MakeTooltip("Tooltip");
		}
		if (tooltipWorldSpace == null)
		{
			tooltipWorldSpace = MakeTooltip("TooltipWorldSpace");
		}
	}

	GameObject MakeTooltip(string tooltipName)
	{
		GameObject tip = MainGUI.Child(gameObject, tooltipName);
		for (int i = 0; i < 3; i++)
		{
			MainGUI.AddText(tip, "Line" + i, string.Empty);
		}
		tip.SetActive(false);
		return tip;
	}

	void LateUpdate()
	{
		LinkAgent();
		// An item picked for throwing is thrown once.
		if (justThrewItem && thrownItem != null)
		{
			HideThrownItem();
		}
		ItemKeys();
		// With the keyboard an order's target follows the pointer; a click there can place a follower.
		// It runs after the frame's updates, as Gun.Update does it for a gamepad after its attack
		// check, so the click that gives the order is not also taken as an attack.
		if (agent != null && agent.controllerType == "Keyboard" && mainGUI.showingTarget && mainGUI.targetObject != null && agent.target != null)
		{
			TargetAnywhere(agent.target.tr.position, gc.playerControl.keyCheck("Attack", agent));
		}
		RefreshSlots();
		justPressedAttackOnInterface = false;
		justPressedInteract = false;
	}

	// The inventory's keys: the cycle keys step through the weapons; over one of the player's slots,
	// DropItem drops its item and ThrowItem picks it to be thrown where the player next attacks.
	void ItemKeys()
	{
		if (agent == null || agent.dead)
		{
			return;
		}
		if (gc.playerControl.keyCheck("CycleWeaponUp", agent))
		{
			agent.inventory.cycleWeapon("Up");
		}
		else if (gc.playerControl.keyCheck("CycleWeaponDown", agent))
		{
			agent.inventory.cycleWeapon("Down");
		}
		InvItem item = hoveredSlot != null && hoveredSlot.slotType == "Player" ? hoveredSlot.item : null;
		if (item == null || item.cantDrop)
		{
			return;
		}
		if (gc.playerControl.keyCheck("DropItem", agent))
		{
			agent.inventory.DropItem(item);
		}
		else if (gc.playerControl.keyCheck("ThrowItem", agent))
		{
			thrownItem = item;
			mainGUI.HideInventory();
			ShowCursorText(item.invItemRealName);
		}
	}

	// The player whose inventory this screen shows; that inventory's screen is this one.
	public void LinkAgent()
	{
		if (agent == null && mainGUI != null)
		{
			agent = mainGUI.agent;
		}
		if (agent != null && agent.inventory != null && agent.inventory.invInterface == null)
		{
			agent.inventory.invInterface = this;
		}
	}

	// Shows what the player's inventory and the open container hold.
	public void RefreshSlots()
	{
		InvDatabase inventory = agent != null ? agent.inventory : null;
		List<InvItem> playerList = null;
		if (inventory != null)
		{
			playerList = (InvSlot.autoSort && inventory.invInterface != null) ? inventory.sortedItemList : inventory.InvItemList;
		}

		foreach (InvSlot slot in Slots)
		{
			List<InvItem> list = slot.slotType == "Chest" ? (chestDatabase != null ? chestDatabase.InvItemList : null) : playerList;
			slot.SetItem(list != null && slot.listNumber < list.Count ? list[slot.listNumber] : null);
		}
	}

	// The container whose items the Chest slots show.
	public void OpenChest(InvDatabase myDatabase)
	{
		chestDatabase = myDatabase;
		RefreshSlots();
	}

	public void CloseChest()
	{
		chestDatabase = null;
		RefreshSlots();
	}

	// Clicking a slot: a container's item is taken; the player's weapons and armor are equipped (or
	// taken off); items that combine start a drag; anything else is used.
	public void PressedSlot(InvSlot slot)
	{
		LinkAgent();
		// The dead use nothing.
		if (agent != null && agent.dead)
		{
			return;
		}
		if (draggedItem.activeSelf)
		{
			DropOnSlot(slot);
			return;
		}
		InvItem item = slot.item;
		if (item == null || agent == null)
		{
			return;
		}

		if (slot.slotType == "Chest")
		{
			bool stealing = item.stealable && item.CanSteal(agent);
			if (slot.MoveFromChestToInventory() && stealing && !chestDatabase.GetComponent<ObjectReal>().allowedToSteal)
			{
				gc.stats.stoleItems[agent.isPlayer]++;
				gc.OwnCheck(agent, chestDatabase.gameObject, "Normal", 0);
			}
			return;
		}

		InvDatabase inventory = agent.inventory;
		if (item.isWeapon)
		{
			if (item.equipped)
			{
				inventory.EquipWeapon(inventory.fist);
			}
			else
			{
				inventory.EquipWeapon(item);
			}
		}
		else if (item.isArmor)
		{
			if (item.equipped)
			{
				inventory.UnequipArmor();
			}
			else
			{
				inventory.EquipArmor(item);
			}
		}
		else if (item.isArmorHead)
		{
			if (item.equipped)
			{
				inventory.UnequipArmorHead();
			}
			else
			{
				inventory.EquipArmorHead(item);
			}
		}
		else if (item.itemType == "Combine")
		{
			DragItem(slot);
		}
		else if (!item.Categories.Contains("NonUsableTool") && !item.Categories.Contains("Passive") && item.invItemName != "Money")
		{
			item.agent = agent;
			item.UseItem();
		}
		else
		{
			gc.audioHandler.Play(agent, "CantDo");
		}
	}

	// Picks up the slot's item to drag it onto another slot. The item stays in its slot meanwhile.
	public void DragItem(InvSlot slot)
	{
		if (slot.item == null)
		{
			return;
		}
		draggedInvItem = slot.item;
		draggedSlot = slot;
		draggedItem.GetComponent<Image>().sprite = draggedInvItem.itemIcon;
		draggedItem.SetActive(true);
	}

	// Drops the dragged item onto a slot: items that combine are combined, otherwise the two swap places.
	public void DropOnSlot(InvSlot slot)
	{
		if (!draggedItem.activeSelf || draggedInvItem == null)
		{
			return;
		}
		InvDatabase inventory = agent.inventory;

		if (slot.item != null && slot.item != draggedInvItem)
		{
			if (draggedInvItem.itemFunctions.CombineItems(draggedInvItem, agent, slot.item, slot.listNumber, "Combine"))
			{
				HideDraggedItem();
				return;
			}
			if (draggedInvItem.itemType == "Combine")
			{
				gc.audioHandler.Play(agent, "CantDo");
				PutDraggedItemBack();
				return;
			}
		}

		if (slot.slotType == "Player" && draggedSlot.slotType == "Player" && slot != draggedSlot)
		{
			List<InvItem> list = inventory.InvItemList;
			int from = list.IndexOf(draggedInvItem);
			int to = slot.listNumber;
			if (from != -1 && to < list.Count)
			{
				InvItem other = list[to];
				list[to] = draggedInvItem;
				list[from] = other;
				inventory.UpdateWeaponList();
			}
		}
		PutDraggedItemBack();
	}

	public void PutDraggedItemBack()
	{
		HideDraggedItem();
		RefreshSlots();
	}

	public void HideDraggedItem()
	{
		draggedItem.SetActive(false);
		draggedInvItem = null;
		draggedSlot = null;
	}

	// Aiming an item at something: the next target the player picks gets the item used on it.
	public void ShowTarget(InvItem item)
	{
		mainGUI.targetItem = item;
		mainGUI.targetObject = null;
		mainGUI.showingTarget = true;
		ShowCursorText(item.invItemRealName);
		if (mainGUI.openedInventory)
		{
			mainGUI.HideInventory();
		}
		if (gc.levelType == "Tutorial")
		{
			gc.tutorial.TargetSomething();
		}
	}

	// Aiming an order for a follower (attack, go here, stand guard...) at something.
	public void ShowTarget(Agent myAgent, string targetType)
	{
		mainGUI.targetObject = myAgent;
		mainGUI.targetItem = null;
		mainGUI.showingTarget = true;
		agent.target.targetType = targetType;
		ShowCursorText(gc.nameDB.GetName(targetType, "Interface"));
		agent.worldSpaceGUI.HideObjectButtons();
	}

	public void ShowOrHideTarget(InvItem item)
	{
		if (mainGUI.showingTarget && mainGUI.targetItem == item)
		{
			HideTarget();
		}
		else
		{
			ShowTarget(item);
		}
	}

	public void HideTarget()
	{
		mainGUI.showingTarget = false;
		mainGUI.targetItem = null;
		mainGUI.targetObject = null;
		if (agent != null && agent.target != null)
		{
			agent.target.targetType = string.Empty;
		}
		HideCursorText();
	}

	// Gamepad aiming: the cursor text follows the target, green when what is under it can be acted on.
	public void TargetAnywhere(Vector3 targetPos, bool attacked)
	{
		if (!mainGUI.showingTarget)
		{
			return;
		}
		cursorTextString.transform.position = targetPos;
		bool valid = false;
		PlayfieldObject targetObject = agent.target.playfieldObject;
		if (targetObject != null)
		{
			if (mainGUI.targetItem != null)
			{
				valid = mainGUI.targetItem.TargetObject(targetObject, "Test");
			}
			else if (mainGUI.targetObject != null)
			{
				valid = mainGUI.targetObject.TargetObject(targetObject, "Test");
			}
		}
		// A follower sent to a spot (GoHere, StandGuard, CauseRuckus) may go anywhere; the click gives
		// the order. One standing guard has the job GoHere, the job for which AgentInteractions
		// offers FollowMe.
		Agent follower = mainGUI.targetObject as Agent;
		string order = agent.target.targetType;
		if (follower != null && (order == "GoHere" || order == "StandGuard" || order == "CauseRuckus"))
		{
			valid = true;
			if (attacked)
			{
				follower.job = order == "StandGuard" ? "GoHere" : order;
				follower.assignedPos = targetPos;
				follower.StartCoroutine(follower.ChangeJobBig(string.Empty));
				follower.StopInteraction();
				HideTarget();
			}
		}
		cursorTextBackgroundImage2.color = valid ? backgroundColorGreen : backgroundColorRed;
	}

	public void HideThrownItem()
	{
		thrownItem = null;
		HideCursorText();
	}

	public void ShowCursorText(string text)
	{
		cursorTextString.text = text;
		cursorTextString.enabled = true;
		cursorTextBackgroundImage.enabled = true;
		cursorTextBackgroundImage2.enabled = true;
	}

	public void HideCursorText()
	{
		cursorTextString.text = string.Empty;
		cursorTextString.enabled = false;
		cursorTextBackgroundImage.enabled = false;
		cursorTextBackgroundImage2.enabled = false;
	}
}
