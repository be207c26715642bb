using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A player's screen GUI. No scene exists, so Awake builds it as child objects with the engine's UI
// components, named as the screens' own scripts look them up: the inventory (InvInterface), the
// scrolling menu, the stats screen, the quest sheet and notice, the faders, the pro tip, the big
// image, the pause menu and its feedback form, the use-on inventory (items to use on an object) and the character select.
// A screen that is closed is an inactive object; its texts and buttons show while it is open.
public class MainGUI : MonoBehaviour
{
	protected GameController gc;

	Agent myAgent;
	// The player this GUI belongs to: its inventory screen and its HUD (NonClickableGUI) follow it.
	public Agent agent
	{
		get { return myAgent; }
		set
		{
			myAgent = value;
			if (value == null)
			{
				return;
			}
			if (invInterface != null)
			{
				invInterface.agent = value;
				if (value.inventory != null)
				{
					value.inventory.invInterface = invInterface;
				}
			}
			if (nonClickableGUI != null)
			{
				nonClickableGUI.agent = value;
			}
		}
	}

	public NonClickableGUI nonClickableGUI;
	public InvInterface invInterface;
	public ScrollingMenu scrollingMenuScript;
	public StatsScreen statsScreenScript;
	public QuestSheet questSheetScript;
	public QuestNotification questNotification;
	public Fader fader;
	public Fader fader2;
	public ProTip proTip;
	public BigImageScript bigImageScript;
	public MenuGUI menuGUI;

	public GameObject useOnInventory;
	public Text useOnTitle;
	public GameObject useOnButtons;
	public PlayfieldObject useOnObject;
	public string useOnType;

	public GameObject characterSelect;
	public Text characterSelectText;

	// Open screens and modes.
	public bool openedInventory;
	public bool openedBigImage;
	public bool openedCharacterSheet;
	public bool openedScrollingMenu;
	public bool openedStatsScreen;
	public bool openedQuestSheet;
	public bool openedCharacterSelect;
	public bool showingInterface;
	public bool showingTarget;
	public bool overInterface;
	public bool preventClicks;

	// What the player aims with (InvInterface.ShowTarget): an item, or an order given to a follower.
	[System.NonSerialized] public InvItem targetItem;
	public PlayfieldObject targetObject;

	// The selected entry of a menu driven by a gamepad.
	public Selectable curSelected;
	public int curSelectedChild;

	// Interface pieces shown with ShowInterfaceAnim (e.g. "OperatingBar").
	public List<string> shownInterfaceAnims = new List<string>();
	public float interfaceAnimTime = 0.1f;

	protected virtual void Awake()
	{
		gc = GameController.gameController;
		gameObject.AddComponent<Canvas>();
		nonClickableGUI = this is MainGUI2 ? gc.nonClickableGUI2 : gc.nonClickableGUI;

		GameObject prefabs = Child(gameObject, "Prefabs");
		prefabs.SetActive(false);

		GameObject invGo = Child(gameObject, "InvInterface");
		invInterface = invGo.AddComponent<InvInterface>();
		invInterface.mainGUI = this;

		// The use-on inventory: the player's items that can be used on an object.
		useOnInventory = Child(gameObject, "UseOnInventory");
		useOnTitle = AddText(useOnInventory, "UseOnTitle", string.Empty);
		useOnButtons = Child(useOnInventory, "UseOnButtons");
		useOnInventory.SetActive(false);

		BuildScrollingMenu(prefabs);
		BuildStatsScreen();

		GameObject sheetGo = Child(gameObject, "QuestSheet");
		questSheetScript = sheetGo.AddComponent<QuestSheet>();
		questSheetScript.questText = AddText(sheetGo, "QuestText", string.Empty);
		AddButton(sheetGo, "Done", CloseQuestSheet);
		ChooseQuestButton chooseQuest = AddButton(sheetGo, "AcceptQuest", ChooseQuest).gameObject.AddComponent<ChooseQuestButton>();
		chooseQuest.questSheet = questSheetScript;
		questSheetScript.chooseQuestButton = chooseQuest;
		sheetGo.SetActive(false);

		GameObject noticeGo = Child(gameObject, "QuestNotification");
		AddText(noticeGo, "QuestNotificationText", string.Empty);
		questNotification = noticeGo.AddComponent<QuestNotification>();

		// The faders' states, whose clips call the Fader when they end: the fade out before a new floor,
		// the end of a cinematic, the white-out of a giant blast.
		fader = BuildFader("Fader", Clip("FadeOut", 0.02f, "FadedOut"), Clip("FadedOut", 0f, null), Clip("FadeIn", 0f, null), Clip("CinematicEnd", 0.5f, "SkipCinematic"));
		fader2 = BuildFader("Fader2", Clip("GiantExplosionFade", 1f, "Exploded"));

		GameObject proTipGo = Child(gameObject, "ProTip");
		GameObject proTipAnim = Child(proTipGo, "ProTipAnim");
		proTipAnim.AddComponent<Animator>();
		AddText(proTipAnim, "ProTipText", string.Empty);
		proTip = proTipGo.AddComponent<ProTip>();

		GameObject bigImageGo = Child(gameObject, "BigImage");
		bigImageGo.AddComponent<Image>();
		AddText(bigImageGo, "BigImageText", string.Empty);
		AddButton(bigImageGo, "Done", CloseBigImage);
		bigImageScript = bigImageGo.AddComponent<BigImageScript>();
		bigImageGo.SetActive(false);

		GameObject menuGo = Child(gameObject, "MenuGUI");
		menuGUI = menuGo.AddComponent<MenuGUI>();
		menuGUI.mainGUI = this;
		AddButton(menuGo, "Resume", menuGUI.CloseMenu);
		AddButton(menuGo, "Feedback", menuGUI.OpenFeedbackForm);
		BuildFeedbackForm(menuGo);
		menuGo.SetActive(false);

		characterSelect = Child(gameObject, "CharacterSelect");
		characterSelectText = AddText(characterSelect, "CharacterSelectTitle", string.Empty);
		AddButton(characterSelect, "StartGame", StartGameFromCharacterSelect);
		AddButton(characterSelect, "Done", HideCharacterSelect);
		characterSelect.SetActive(false);
	}

	// ----- building -----

	// The GUI builders, shared by the other screens (WorldSpaceGUI, NonClickableGUI, ...).
	public static GameObject Child(GameObject parent, string childName)
	{
		GameObject child = new GameObject(childName, typeof(RectTransform));
		child.transform.SetParent(parent.transform);
		child.transform.localPosition = Vector3.zero;
		return child;
	}

	public static Text AddText(GameObject parent, string childName, string text)
	{
		Text myText = Child(parent, childName).AddComponent<Text>();
		myText.text = text;
		return myText;
	}

	// A button labelled with the interface name of buttonName; a click calls onClick.
	protected Button AddButton(GameObject parent, string buttonName, UnityEngine.Events.UnityAction onClick)
	{
		return MakeButton(parent, buttonName, InterfaceName(buttonName), onClick);
	}

	// A button under parent showing label; a click calls onClick.
	public static Button MakeButton(GameObject parent, string buttonName, string label, UnityEngine.Events.UnityAction onClick)
	{
		GameObject buttonGo = Child(parent, buttonName);
		buttonGo.AddComponent<Image>();
		Button button = buttonGo.AddComponent<Button>();
		AddText(buttonGo, "Text", label);
		button.onClick.AddListener(onClick);
		return button;
	}

	public static void ClearChildren(GameObject parent)
	{
		List<GameObject> old = new List<GameObject>();
		foreach (Transform child in parent.transform)
		{
			old.Add(child.gameObject);
		}
		foreach (GameObject oldGo in old)
		{
			oldGo.SetActive(false);
			Destroy(oldGo);
		}
	}

	public string InterfaceName(string key)
	{
		return gc.nameDB.GetNameOr(key, "Interface", key);
	}

	void BuildScrollingMenu(GameObject prefabs)
	{
		// The row button that the menu copies a hundred times.
		GameObject rowButton = Child(prefabs, "ScrollingMenuButton");
		rowButton.AddComponent<Image>();
		rowButton.AddComponent<Button>();
		rowButton.AddComponent<CanvasGroup>();
		AddText(rowButton, "Text", string.Empty);
		rowButton.AddComponent<ButtonHelper>();

		GameObject menuGo = Child(gameObject, "ScrollingMenu");
		menuGo.SetActive(false);
		menuGo.AddComponent<CanvasGroup>();
		AddText(menuGo, "ScrollingMenuTitle", string.Empty);
		GameObject scrollView = Child(menuGo, "ScrollView");
		scrollView.AddComponent<ScrollRect>();
		Child(scrollView, "Content");
		Child(menuGo, "Scrollbar").AddComponent<Scrollbar>();
		GameObject details = Child(menuGo, "Details");
		AddText(details, "DetailsTitle", string.Empty);
		AddText(details, "DetailsText", string.Empty);
		Child(details, "DetailsImage").AddComponent<Image>();
		GameObject instructions = Child(menuGo, "InstructionText");
		AddText(instructions, "InstructionTextMain", string.Empty);
		for (int i = 1; i <= 3; i++)
		{
			AddText(instructions, "InstructionText" + i, string.Empty);
		}
		for (int i = 1; i <= 4; i++)
		{
			Child(instructions, "InstructionTextImage" + i).AddComponent<Image>();
		}
		AddButton(menuGo, "Done", CloseScrollingMenu);
		scrollingMenuScript = menuGo.AddComponent<ScrollingMenu>();
		scrollingMenuScript.scrollingMenuButtonGo = rowButton;
		// Wake it once so it makes its buttons, then keep it closed.
		menuGo.SetActive(true);
		menuGo.SetActive(false);
	}

	void BuildStatsScreen()
	{
		GameObject statsGo = Child(gameObject, "StatsScreen");
		statsGo.SetActive(false);
		foreach (string stat in new string[] { "StatKilled", "StatKnockedOut", "StatIndirectlyKilled", "StatInnocentsKilled", "StatAngered", "StatDamageTaken", "StatTimeTaken", "StatDestruction", "StatStoleItems", "StatFloorNum", "StatTotalDeaths", "StatDeathMethod", "StatDeathKiller" })
		{
			AddText(statsGo, stat, string.Empty);
		}
		AddText(statsGo, "InstructionText", InterfaceName("PressToContinue"));
		statsScreenScript = statsGo.AddComponent<StatsScreen>();
		AddButton(statsGo, "Continue", ContinueStatsScreen);
		// Wake it once (it finds its texts), then keep it closed.
		statsGo.SetActive(true);
		statsGo.SetActive(false);
	}

	// The feedback form, opened from the pause menu (mainMenu) in its place; its children are named as
	// FeedbackForm.JustOpened looks them up.
	void BuildFeedbackForm(GameObject menuGo)
	{
		GameObject formGo = Child(gameObject, "FeedbackForm");
		AddText(formGo, "FeedbackStatus", string.Empty);
		foreach (string field in new string[] { "FeedbackName", "FeedbackEmail", "FeedbackInput" })
		{
			GameObject fieldGo = Child(formGo, field);
			fieldGo.AddComponent<InputField>();
			AddText(fieldGo, "Label", InterfaceName(field));
		}
		FeedbackForm form = formGo.AddComponent<FeedbackForm>();
		form.mainMenu = menuGo;
		menuGUI.feedbackForm = form;
		AddButton(formGo, "FeedbackSendButton", form.SubmitFeedback);
		AddButton(formGo, "FeedbackCloseButton", menuGUI.CloseFeedbackForm);
		formGo.SetActive(false);
	}

	Fader BuildFader(string faderName, params AnimationClip[] clips)
	{
		GameObject faderGo = Child(gameObject, faderName);
		Image image = faderGo.AddComponent<Image>();
		image.color = new Color(0f, 0f, 0f, 0f);
		faderGo.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(clips);
		return faderGo.AddComponent<Fader>();
	}

	// An animation state's clip that, seconds in, calls the handler named (none if null).
	static AnimationClip Clip(string state, float seconds, string handler)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = state;
		if (handler != null)
			clip.AddEvent(new AnimationEvent { functionName = handler, time = seconds });
		return clip;
	}

	// ----- state -----

	void RefreshShowingInterface()
	{
		showingInterface = openedInventory || openedBigImage || openedCharacterSheet || openedScrollingMenu || openedStatsScreen || openedQuestSheet || openedCharacterSelect;
	}

	// Whether time may go back to its chosen speed (the weapon wheel slows it): not while the pause
	// menu holds it still.
	public bool CanSpeedUp()
	{
		return !menuGUI.onMenu;
	}

	// ----- inventory -----

	public void ShowInventory()
	{
		openedInventory = true;
		invInterface.gameObject.SetActive(true);
		invInterface.RefreshSlots();
		RefreshShowingInterface();
	}

	public void HideInventory()
	{
		openedInventory = false;
		if (invInterface.draggedItem != null && invInterface.draggedItem.activeSelf)
		{
			invInterface.PutDraggedItemBack();
		}
		if (agent != null && agent.worldSpaceGUI != null && agent.worldSpaceGUI.openedUseOn)
		{
			agent.worldSpaceGUI.openedUseOn = false;
		}
		ClearUseOn();
		RefreshShowingInterface();
	}

	// Opens the inventory to pick an item to use on an object (a key on a door, an item given to an
	// NPC...): each of the player's items is a button, clickable when the object takes that item.
	public void ShowUseOnInventory(GameObject go, Agent myAgent, string myUseOnType)
	{
		ClearUseOn();
		useOnObject = go.GetComponent<PlayfieldObject>();
		useOnType = myUseOnType;
		myAgent.worldSpaceGUI.openedUseOn = true;
		myAgent.worldSpaceGUI.intObject = go;
		ShowInventory();
		useOnTitle.text = InterfaceName(myUseOnType);
		InvDatabase inventory = myAgent.inventory;
		for (int i = 0; i < inventory.InvItemList.Count; i++)
		{
			InvItem item = inventory.InvItemList[i];
			if (item == null || string.IsNullOrEmpty(item.invItemName))
			{
				continue;
			}
			int slotNum = i;
			Button button = AddButton(useOnButtons, item.invItemName, delegate { UseItemOn(item, slotNum); });
			button.GetComponentInChildren<Text>(true).text = WorldSpaceGUI.ItemName(item);
			button.interactable = useOnObject != null && useOnObject.UseItemOnObject(item, slotNum, "Test", useOnType);
		}
		AddButton(useOnButtons, "Done", CancelUseOn);
		useOnInventory.SetActive(true);
	}

	void UseItemOn(InvItem item, int slotNum)
	{
		if (useOnObject == null || agent == null)
		{
			return;
		}
		PlayfieldObject myObject = useOnObject;
		string myUseOnType = useOnType;
		if (!myObject.UseItemOnObject(item, slotNum, "Combine", myUseOnType))
		{
			gc.audioHandler.Play(agent, "CantDo");
			return;
		}
		// Using it may have ended the interaction (which closes this); otherwise the list is redone.
		if (useOnInventory.activeSelf && useOnObject == myObject && myObject.interactingAgent != null)
		{
			ShowUseOnInventory(myObject.gameObject, myObject.interactingAgent, myUseOnType);
		}
	}

	void CancelUseOn()
	{
		PlayfieldObject myObject = useOnObject;
		if (myObject != null && myObject.interactingAgent != null)
		{
			myObject.StopInteraction();
		}
		else
		{
			HideInventory();
		}
	}

	void ClearUseOn()
	{
		useOnObject = null;
		useOnType = null;
		useOnTitle.text = string.Empty;
		ClearChildren(useOnButtons);
		useOnInventory.SetActive(false);
	}

	// ----- scrolling menu -----

	public void ShowScrollingMenu(string menuType, PlayfieldObject otherObject, Agent myAgent)
	{
		scrollingMenuScript.menuType = menuType;
		scrollingMenuScript.otherObject = otherObject;
		scrollingMenuScript.agent = myAgent;
		scrollingMenuScript.gameObject.SetActive(true);
		openedScrollingMenu = true;
		RefreshShowingInterface();
		scrollingMenuScript.OpenScrollingMenu();
	}

	public void HideScrollingMenu()
	{
		PlayfieldObject otherObject = scrollingMenuScript.otherObject;
		scrollingMenuScript.otherObject = null;
		scrollingMenuScript.CancelInvoke();
		scrollingMenuScript.gameObject.SetActive(false);
		openedScrollingMenu = false;
		curSelected = null;
		curSelectedChild = 0;
		RefreshShowingInterface();
		if (otherObject != null && otherObject.interactingAgent != null)
		{
			otherObject.StopInteraction();
		}
	}

	void CloseScrollingMenu()
	{
		if (!gc.finishedLevel)
		{
			HideScrollingMenu();
		}
	}

	public void ShowCharacterSelect()
	{
		openedCharacterSelect = true;
		characterSelectText.text = InterfaceName("CharacterSelect");
		characterSelect.SetActive(true);
		RefreshShowingInterface();
	}

	public void HideCharacterSelect()
	{
		openedCharacterSelect = false;
		characterSelect.SetActive(false);
		RefreshShowingInterface();
	}

	// Starting from the character select goes to the floor chosen in the floors menu.
	void StartGameFromCharacterSelect()
	{
		HideCharacterSelect();
		gc.loadLevel.NextLevel();
	}

	// ----- stats screen -----

	public void ShowStatsScreen(Agent myAgent)
	{
		statsScreenScript.agent = myAgent;
		statsScreenScript.dontChangeStats = false;
		statsScreenScript.timeToNextStep = 0f;
		statsScreenScript.firstTimeNormal = true;
		statsScreenScript.firstTimeDeath = true;
		statsScreenScript.gavePoints = false;
		statsScreenScript.gaveHighScore = false;
		statsScreenScript.instructionText.gameObject.SetActive(true);
		statsScreenScript.gameObject.SetActive(true);
		openedStatsScreen = true;
		RefreshShowingInterface();
	}

	public void HideStatsScreen()
	{
		statsScreenScript.gameObject.SetActive(false);
		openedStatsScreen = false;
		RefreshShowingInterface();
	}

	// Once the game is over the death screen's button starts a new run.
	void ContinueStatsScreen()
	{
		if (gc.mainGUI.questNotification.gameIsOver)
			gc.loadLevel.RestartGame(0);
		else
			statsScreenScript.Continue();
	}

	// ----- quest sheet -----

	public void ShowQuestSheet(Agent myAgent)
	{
		questSheetScript.gameObject.SetActive(true);
		questSheetScript.OpenSheet(myAgent);
		openedQuestSheet = true;
		RefreshShowingInterface();
	}

	public void HideQuestSheet()
	{
		questSheetScript.CloseSheet();
		questSheetScript.gameObject.SetActive(false);
		openedQuestSheet = false;
		RefreshShowingInterface();
	}

	void ChooseQuest()
	{
		questSheetScript.chooseQuestButton.ChooseQuest();
	}

	void CloseQuestSheet()
	{
		Agent otherAgent = questSheetScript.otherAgent;
		if (otherAgent != null && otherAgent.interactingAgent != null)
		{
			otherAgent.StopInteraction();
		}
		else
		{
			HideQuestSheet();
		}
	}

	// ----- big image -----

	public void ShowBigImage(string textName, string imageName, string special, PlayfieldObject otherObject)
	{
		bigImageScript.Show(textName, imageName, otherObject);
		openedBigImage = true;
		RefreshShowingInterface();
	}

	public void HideBigImage()
	{
		bigImageScript.Hide();
		openedBigImage = false;
		RefreshShowingInterface();
	}

	void CloseBigImage()
	{
		PlayfieldObject otherObject = bigImageScript.otherObject;
		if (otherObject != null && otherObject.interactingAgent != null)
		{
			otherObject.StopInteraction();
		}
		else
		{
			HideBigImage();
		}
	}

	// ----- interface animations -----

	// Fades a piece of the interface in (its CanvasGroup, if it has one) and marks it shown.
	public IEnumerator ShowInterfaceAnim(string animName)
	{
		if (!shownInterfaceAnims.Contains(animName))
		{
			shownInterfaceAnims.Add(animName);
		}
		CanvasGroup group = FindInterfaceGroup(animName);
		if (group == null)
		{
			yield break;
		}
		for (float t = 0f; t < interfaceAnimTime; t += Time.unscaledDeltaTime)
		{
			if (!shownInterfaceAnims.Contains(animName))
			{
				yield break;
			}
			group.alpha = t / interfaceAnimTime;
			yield return null;
		}
		group.alpha = 1f;
	}

	public IEnumerator HideInterfaceAnim(string animName)
	{
		shownInterfaceAnims.Remove(animName);
		CanvasGroup group = FindInterfaceGroup(animName);
		if (group == null)
		{
			yield break;
		}
		for (float t = interfaceAnimTime; t > 0f; t -= Time.unscaledDeltaTime)
		{
			if (shownInterfaceAnims.Contains(animName))
			{
				yield break;
			}
			group.alpha = t / interfaceAnimTime;
			yield return null;
		}
		group.alpha = 0f;
	}

	CanvasGroup FindInterfaceGroup(string animName)
	{
		GameObject piece = null;
		if (animName == "OperatingBar" && agent != null && agent.operatingBar != null)
		{
			piece = agent.operatingBar.gameObject;
		}
		else
		{
			Transform child = transform.FindChild(animName);
			if (child != null)
			{
				piece = child.gameObject;
			}
		}
		if (piece == null)
		{
			return null;
		}
		CanvasGroup group = piece.GetComponent<CanvasGroup>();
		if (group == null)
		{
			group = piece.AddComponent<CanvasGroup>();
		}
		return group;
	}

	// ----- each frame -----

	protected virtual void Update()
	{
		if (agent == null)
		{
			return;
		}
		// A closed object's windows close with it (a level change destroys objects without ending
		// their interactions).
		if (useOnInventory.activeSelf && useOnObject == null)
		{
			HideInventory();
		}
		if (openedBigImage && bigImageScript.fromObject && bigImageScript.otherObject == null)
		{
			HideBigImage();
		}
		// The pause key opens and closes the pause menu.
		if (gc.playerControl.pressButtonDown("Pause", agent))
		{
			if (menuGUI.onMenu)
			{
				menuGUI.CloseMenu();
			}
			else
			{
				menuGUI.OpenMenu();
			}
		}
	}
}
