using UnityEngine;
using UnityEngine.UI;

// The HUD part of a player's screen that takes no clicks: the status effect list, the trait list,
// the equipped-item row (BuffDisplay) and the frames-a-second counter (shown when gc.showFPS). Its
// pieces read their player from agent when they start, so they sit in an inactive holder that wakes
// once the player is known (MainGUI hands it over, or it finds player 1 or 2 itself); a later player
// is handed to the status effect and trait lists.
public class NonClickableGUI : MonoBehaviour
{
	GameController gc;

	Agent myAgent;
	public Agent agent
	{
		get { return myAgent; }
		set
		{
			myAgent = value;
			if (value != null && displays != null && !displays.activeSelf)
			{
				displays.SetActive(true);
			}
			else if (value != null && displays != null)
			{
				// A new player (after a death): the lists follow it, and the last one's lines slide out.
				foreach (StatusEffectDisplay display in displays.GetComponentsInChildren<StatusEffectDisplay>())
				{
					display.agent = value;
					display.statusEffects = value.statusEffects;
					foreach (StatusEffectDisplayPiece piece in display.textPieces)
					{
						piece.isDone = true;
					}
				}
			}
		}
	}

	public GameObject displays;
	public BuffDisplay buffDisplay;

	void Awake()
	{
		gc = GameController.gameController;
		GameObject prefabs = MainGUI.Child(gameObject, "Prefabs");
		prefabs.SetActive(false);
		displays = MainGUI.Child(gameObject, "Displays");
		displays.SetActive(false);
		BuildStatusEffectDisplay("StatusEffectDisplay");
		BuildStatusEffectDisplay("TraitDisplay");

		// The slot BuffDisplay copies for each armour piece or special ability worn.
		GameObject slot = MainGUI.Child(prefabs, "EquippedItemSlot");
		slot.AddComponent<Image>();
		MainGUI.Child(slot, "Text").AddComponent<Text>();
		slot.AddComponent<EquippedItemSlot>();
		buffDisplay = MainGUI.Child(displays, "BuffDisplay").AddComponent<BuffDisplay>();
		buffDisplay.equippedItemSlotPrefab = slot;
		MainGUI.AddText(displays, "FPSCounter", string.Empty).gameObject.AddComponent<FPSCounter>();
		if (myAgent != null)
		{
			displays.SetActive(true);
		}
	}

	void BuildStatusEffectDisplay(string displayName)
	{
		GameObject displayGo = MainGUI.Child(displays, displayName);
		displayGo.AddComponent<CanvasGroup>();
		MainGUI.Child(displayGo, "StatusEffectText").AddComponent<Text>();
		MainGUI.Child(displayGo, "Mask");
		displayGo.AddComponent<StatusEffectDisplay>();
	}

	void Update()
	{
		if (myAgent == null)
		{
			Agent player = this == gc.nonClickableGUI2 ? (gc.coopMode ? gc.playerAgent2 : null) : gc.playerAgent;
			if (player != null)
			{
				agent = player;
			}
		}
	}
}
