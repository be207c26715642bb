using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The GUI drawn in the world beside what the player deals with: the buttons of the object being
// interacted with (one engine Button each, labelled with the action's interface name; a click calls
// the object's PressedButton), the window of a container or shop being looked into (a button per
// item: a click takes or buys it), the name of an object worked from afar, the throw reticle and the
// weapon wheel. Awake builds it in code under a "Scaler" child, as Gun and InvDatabase look it up.
public class WorldSpaceGUI : MonoBehaviour
{
	GameController gc;

	public Transform scaler;
	public GameObject weaponSelection;
	public GameObject intObject;
	public bool openedObjectButtons;
	public bool openedUseOn;
	public bool openedChest;
	public bool openedNPCChest;
	public bool overInterface;
	public bool preventClicks;

	public GameObject objectButtons;
	public List<Button> objectButtonList = new List<Button>();
	public PlayfieldObject buttonsObject;

	public GameObject chest;
	public Text chestTitle;
	public GameObject chestButtons;
	public InvDatabase chestDatabase;
	public PlayfieldObject chestObject;
	public Agent chestAgent;

	public GameObject objectNameDisplay;
	public Text objectNameDisplayText;
	public float objectNameDisplayTime;

	void Awake()
	{
		gc = GameController.gameController;
		gameObject.AddComponent<Canvas>();
		scaler = MainGUI.Child(gameObject, "Scaler").transform;

		GameObject thrownItemTarget = MainGUI.Child(scaler.gameObject, "ThrownItemTarget");
		thrownItemTarget.AddComponent<Image>();
		thrownItemTarget.AddComponent<Movement>();
		thrownItemTarget.SetActive(false);

		// The weapon wheel: a box and nine images that InvDatabase fills with the player's weapons.
		// It wakes once the player's inventory has given its images their agent.
		weaponSelection = MainGUI.Child(scaler.gameObject, "WeaponSelection");
		weaponSelection.SetActive(false);
		weaponSelection.AddComponent<CanvasGroup>();
		MainGUI.Child(weaponSelection, "WeaponSelectBox").AddComponent<Image>();
		for (int i = 1; i <= 9; i++)
		{
			GameObject image = MainGUI.Child(weaponSelection, "WeaponSelectImage" + i);
			image.AddComponent<Image>();
			image.AddComponent<CanvasGroup>();
			MainGUI.Child(image, "Text").AddComponent<Text>();
			image.AddComponent<WeaponSelectImage>();
		}

		objectButtons = MainGUI.Child(scaler.gameObject, "ObjectButtons");
		objectButtons.SetActive(false);

		chest = MainGUI.Child(scaler.gameObject, "Chest");
		chestTitle = MainGUI.Child(chest, "ChestTitle").AddComponent<Text>();
		chestButtons = MainGUI.Child(chest, "ChestButtons");
		chest.SetActive(false);

		objectNameDisplay = MainGUI.Child(scaler.gameObject, "ObjectNameDisplay");
		objectNameDisplayText = MainGUI.Child(objectNameDisplay, "ObjectNameDisplayText").AddComponent<Text>();
		objectNameDisplay.SetActive(false);
	}

	// How the game shows a name of the interface table (the key itself when the table lacks it).
	public string InterfaceName(string key)
	{
		return gc.nameDB.GetNameOr(key, "Interface", key);
	}

	// ----- object buttons -----

	// One button for each of the object's actions, then "Done". A label is the action's interface
	// name, its extra text (a count, a chance) and its price; a click passes the action (and price)
	// to the object's PressedButton.
	public void ShowObjectButtons(GameObject go, List<string> buttons, List<string> buttonsExtra, List<int> buttonPrices)
	{
		HideObjectButtons();
		intObject = go;
		buttonsObject = go.GetComponent<PlayfieldObject>();
		objectButtons.transform.position = go.transform.position;
		for (int i = 0; i < buttons.Count; i++)
		{
			string buttonName = buttons[i];
			string label = InterfaceName(buttonName);
			if (buttonsExtra != null && i < buttonsExtra.Count && !string.IsNullOrEmpty(buttonsExtra[i]))
			{
				label += buttonsExtra[i];
			}
			bool hasPrice = buttonPrices != null && i < buttonPrices.Count;
			int price = hasPrice ? buttonPrices[i] : 0;
			// The price 6789 stands for one banana (PlayfieldObject.moneySuccess), not money.
			if (price == 6789)
			{
				label += " - 1 " + gc.nameDB.GetName("Banana", "Item");
			}
			else if (price > 0)
			{
				label += " - $" + price;
			}
			PlayfieldObject myObject = buttonsObject;
			objectButtonList.Add(Pointable(MainGUI.MakeButton(objectButtons, "ObjectButton" + i, label, delegate { PressedObjectButton(myObject, buttonName, hasPrice, price); }), buttonName));
		}
		PlayfieldObject doneObject = buttonsObject;
		objectButtonList.Add(Pointable(MainGUI.MakeButton(objectButtons, "ObjectButtonDone", InterfaceName("Done"), delegate { PressedDone(doneObject); }), "Done"));
		objectButtons.SetActive(true);
		openedObjectButtons = true;
	}

	// The pointer over a button tells the object which of its buttons it is on.
	Button Pointable(Button button, string buttonName)
	{
		ObjectButton objectButton = button.gameObject.AddComponent<ObjectButton>();
		objectButton.myObject = buttonsObject;
		objectButton.buttonName = buttonName;
		return button;
	}

	void PressedObjectButton(PlayfieldObject myObject, string buttonName, bool hasPrice, int price)
	{
		if (myObject == null)
		{
			HideObjectButtons();
			return;
		}
		// Objects override one PressedButton or the other: a priced list goes to the priced one.
		if (hasPrice)
		{
			myObject.PressedButton(buttonName, price);
		}
		else
		{
			myObject.PressedButton(buttonName);
		}
	}

	void PressedDone(PlayfieldObject myObject)
	{
		if (myObject != null && myObject.interactingAgent != null)
		{
			myObject.StopInteraction();
		}
		HideObjectButtons();
	}

	public void HideObjectButtons()
	{
		MainGUI.ClearChildren(objectButtons);
		objectButtonList.Clear();
		buttonsObject = null;
		objectButtons.SetActive(false);
		openedObjectButtons = false;
	}

	// ----- containers and shops -----

	// A container's window: a button for each item in it; a click takes the item (through the
	// inventory screen's container slot, which also counts stealing); Take Everything takes them all.
	public void ShowChest(GameObject go, InvDatabase myDatabase, Agent myAgent)
	{
		HideObjectButtons();
		intObject = go;
		OpenChestWindow(go, myDatabase, myAgent, false);
	}

	public void HideChest(Agent myAgent)
	{
		if (openedChest)
		{
			CloseChestWindow(myAgent);
		}
	}

	// A shop's window: a button for each item for sale with its price; a click buys it.
	public void ShowNPCChest(GameObject go, InvDatabase myDatabase, Agent myAgent)
	{
		intObject = go;
		OpenChestWindow(go, myDatabase, myAgent, true);
	}

	public void HideNPCChest(Agent myAgent)
	{
		if (openedNPCChest)
		{
			myAgent.usingVoucher = false;
			CloseChestWindow(myAgent);
		}
	}

	void OpenChestWindow(GameObject go, InvDatabase myDatabase, Agent myAgent, bool shop)
	{
		chestDatabase = myDatabase;
		chestObject = go.GetComponent<PlayfieldObject>();
		chestAgent = myAgent;
		openedChest = !shop;
		openedNPCChest = shop;
		chest.transform.position = go.transform.position;
		if (myAgent.mainGUI != null)
		{
			myAgent.mainGUI.invInterface.OpenChest(myDatabase);
			myAgent.mainGUI.ShowInventory();
		}
		chest.SetActive(true);
		RefreshChest();
	}

	void CloseChestWindow(Agent myAgent)
	{
		if (myAgent != null && myAgent.mainGUI != null)
		{
			myAgent.mainGUI.invInterface.CloseChest();
			myAgent.mainGUI.HideInventory();
		}
		MainGUI.ClearChildren(chestButtons);
		chestTitle.text = string.Empty;
		chest.SetActive(false);
		openedChest = false;
		openedNPCChest = false;
		chestDatabase = null;
		chestObject = null;
		chestAgent = null;
	}

	// Redoes the window's buttons from what the container now holds.
	public void RefreshChest()
	{
		MainGUI.ClearChildren(chestButtons);
		if (chestDatabase == null)
		{
			return;
		}
		chestTitle.text = ChestName();
		List<InvItem> items = new List<InvItem>();
		foreach (InvItem item in chestDatabase.InvItemList)
		{
			if (item == null || string.IsNullOrEmpty(item.invItemName))
			{
				continue;
			}
			// A shop does not sell its money, its quest items or what has no value.
			if (openedNPCChest && (item.invItemName == "Money" || item.questItem || item.itemValue == 0))
			{
				continue;
			}
			items.Add(item);
		}
		for (int i = 0; i < items.Count; i++)
		{
			InvItem item = items[i];
			string label = ItemName(item);
			Button button = MainGUI.MakeButton(chestButtons, "ChestItem" + i, label, delegate { PressedChestItem(item); });
			string detail = item.invItemCount > 1 || item.isWeapon ? item.invItemCount.ToString() : string.Empty;
			if (openedNPCChest)
			{
				detail += (detail.Length > 0 ? " " : string.Empty) + "$" + ItemPrice(item);
			}
			MainGUI.Child(button.gameObject, "Detail").AddComponent<Text>().text = detail;
		}
		if (!openedNPCChest && items.Count > 0)
		{
			MainGUI.MakeButton(chestButtons, "ChestTakeAll", InterfaceName("TakeAll"), PressedChestTakeAll);
		}
		MainGUI.MakeButton(chestButtons, "ChestDone", InterfaceName("Done"), PressedChestDone);
	}

	// The name an item is shown by (its table name, else its own name).
	public static string ItemName(InvItem item)
	{
		return string.IsNullOrEmpty(item.invItemRealName) || item.invItemRealName.StartsWith("E_") ? item.invItemName : item.invItemRealName;
	}

	string ChestName()
	{
		ObjectReal objectReal = chestObject as ObjectReal;
		if (objectReal != null)
		{
			return string.IsNullOrEmpty(objectReal.objectRealRealName) || objectReal.objectRealRealName.StartsWith("E_") ? objectReal.objectName : objectReal.objectRealRealName;
		}
		Agent owner = chestObject as Agent;
		if (owner != null && !string.IsNullOrEmpty(owner.agentRealName))
		{
			return owner.agentRealName;
		}
		return chestObject != null ? chestObject.name : string.Empty;
	}

	// What the shop asks for an item: its value (for a stack, each one's), after the trader's terms.
	public int ItemPrice(InvItem item)
	{
		int value = item.itemValue;
		if (item.stackable && !item.isWeapon && item.invItemCount > 1)
		{
			value *= item.invItemCount;
		}
		return chestObject != null ? chestObject.determineMoneyCost(item, value, "AgentItemSale") : value;
	}

	void PressedChestItem(InvItem item)
	{
		if (chestAgent == null || chestDatabase == null || !chestDatabase.InvItemList.Contains(item))
		{
			return;
		}
		Agent myAgent = chestAgent;
		if (openedNPCChest)
		{
			BuyItem(item, myAgent);
		}
		else
		{
			InvInterface invInterface = myAgent.mainGUI.invInterface;
			InvSlot slot = null;
			foreach (InvSlot mySlot in invInterface.Slots)
			{
				if (mySlot.slotType == "Chest")
				{
					slot = mySlot;
					break;
				}
			}
			slot.SetItem(item);
			slot.PressedSlot();
			invInterface.RefreshSlots();
		}
		if (chest.activeSelf)
		{
			RefreshChest();
		}
	}

	// Everything the container holds goes into the inventory, as far as there is room.
	void PressedChestTakeAll()
	{
		if (chestAgent == null || chestDatabase == null)
		{
			return;
		}
		chestAgent.mainGUI.invInterface.RefreshSlots();
		chestAgent.inventory.TakeAll();
		if (chest.activeSelf)
		{
			RefreshChest();
		}
	}

	void BuyItem(InvItem item, Agent myAgent)
	{
		if (!myAgent.inventory.hasEmptySlotForItem(item))
		{
			myAgent.inventory.PlayerFullResponse(myAgent);
			return;
		}
		Agent seller = chestObject as Agent;
		int price = ItemPrice(item);
		if (seller != null && !seller.moneySuccess(price))
		{
			return;
		}
		InvItem newItem = myAgent.inventory.AddItem(item);
		if (newItem != null)
		{
			newItem.ownerID = 0;
		}
		chestDatabase.DestroyItem(item, false);
		if (seller != null)
		{
			seller.SayDialogue("Bought");
		}
		// A voucher pays for one item only, and is used up.
		if (myAgent.usingVoucher)
		{
			myAgent.usingVoucher = false;
			myAgent.inventory.SubtractFromItemCount(myAgent.inventory.FindItem("FreeItemVoucher"), 1);
			if (seller != null && seller.interactingAgent != null)
			{
				seller.StopInteraction();
			}
		}
	}

	void PressedChestDone()
	{
		PlayfieldObject myObject = chestObject;
		Agent myAgent = chestAgent;
		if (myObject != null && myObject.interactingAgent != null)
		{
			myObject.StopInteraction();
		}
		HideChest(myAgent);
		HideNPCChest(myAgent);
	}

	// ----- use on -----

	public void HideUseOn(Agent myAgent)
	{
		if (openedUseOn && myAgent != null && myAgent.mainGUI != null)
		{
			myAgent.mainGUI.HideInventory();
		}
		openedUseOn = false;
	}

	// ----- object name -----

	public void ShowObjectNameDisplay()
	{
		if (intObject != null)
		{
			objectNameDisplay.transform.position = intObject.transform.position;
		}
		objectNameDisplay.SetActive(true);
		objectNameDisplayTime = 2f;
	}

	public void HideObjectNameDisplay()
	{
		objectNameDisplayText.text = string.Empty;
		objectNameDisplay.SetActive(false);
	}

	void Update()
	{
		if (!weaponSelection.activeSelf)
		{
			WeaponSelectImage image = weaponSelection.GetComponentInChildren<WeaponSelectImage>(true);
			if (image != null && image.agent != null)
			{
				weaponSelection.SetActive(true);
			}
		}
		// The name of an object worked from afar goes when that ends (StopInteraction); one shown for a
		// single switch from afar (a remote control) goes after a moment.
		if (objectNameDisplay.activeSelf)
		{
			objectNameDisplayTime -= Time.deltaTime;
			Agent agent = gc.playerAgent != null && gc.playerAgent.worldSpaceGUI == this ? gc.playerAgent : gc.playerAgent2;
			if (objectNameDisplayTime <= 0f && (agent == null || !agent.interactionHelper.interactingFar))
			{
				HideObjectNameDisplay();
			}
		}
		// Windows of an object that is gone (a level change destroys objects without ending their
		// interactions) close.
		if (openedObjectButtons && buttonsObject == null)
		{
			HideObjectButtons();
		}
		if ((openedChest || openedNPCChest) && (chestObject == null || chestDatabase == null))
		{
			CloseChestWindow(chestAgent);
		}
	}
}
