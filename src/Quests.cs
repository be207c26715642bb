using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's quests: mainQuestList holds them, SetQuestProgress moves a quest to a new status
/// (keeping the quest sheet's slots in step), QuestUpdateBig shows the big notice for it, and
/// CreateQuestMarker puts a marker (world sprite, two minimap icons and a label) over an object.
/// oneQuest, when set (LevelFeelings sets "FindBombs"), is the single quest type for this level.
/// </summary>
public class Quests : MonoBehaviour
{
	GameController gc;

	public List<Quest> mainQuestList = new List<Quest>();
	public string oneQuest = string.Empty;
	public QuestSheet questSheet;
	public float questUpdateShowTime = 3f;

	void Awake()
	{
		gc = GameController.gameController;
	}

	void Start()
	{
		FindQuestSheet();
	}

	/// <summary>
	/// Makes the level's quests once the level's content is placed: the one quest of the oneQuest type
	/// when the level's feeling set it, else on a normal floor the jobs that its people offer.
	/// FindBombs: three chests about the level each hide a BigBomb (the quest's targets, marked for
	/// the player); a bomb taken out is defused, and those left inside go off when the clock runs out.
	/// </summary>
	public IEnumerator SetupQuests()
	{
		if (oneQuest != "FindBombs")
		{
			if (oneQuest == string.Empty && gc.levelType == "Normal")
			{
				MakeJobs();
			}
			yield break;
		}
		Quest quest = new Quest();
		quest.questType = oneQuest;
		quest.questText = gc.nameDB.GetName("QuestFindBombs", "Interface");
		quest.player = gc.playerAgent;
		quest.totalTargets = 3;
		ObjectReal[] targets = new ObjectReal[quest.totalTargets];
		for (int i = 0; i < targets.Length; i++)
		{
			targets[i] = gc.spawnerMain.SpawnObjectReal(gc.tileInfo.FindRandLocationGeneral(), null, "Chest");
		}
		quest.questTarget1 = targets[0];
		quest.questTarget2 = targets[1];
		quest.questTarget3 = targets[2];
		// A chest's inventory is made in its Start; the bomb goes in before its random items.
		yield return null;
		foreach (ObjectReal target in targets)
		{
			target.objectInvDatabase.AddItem("BigBomb", 1);
			CreateQuestMarker(target, quest, "Target");
		}
		mainQuestList.Add(quest);
		gc.playerAgent.myQuests.Add(quest);
		SetQuestProgress(quest, "Accepted");
	}

	/// <summary>
	/// A job for each thing of the level that one is made from, each offered by one of the level's
	/// people who has no other part in a job: the switch to throw, the crate to smash and the
	/// wastebasket to plant a note in (they are there only for a job, and go without one), a slave (or
	/// else a prisoner) to free, someone to take out, and someone holding a package that another wants.
	/// Its giver ends it, but for the package, which its ender takes.
	/// </summary>
	void MakeJobs()
	{
		List<Agent> people = new List<Agent>();
		Agent rescued = null;
		foreach (Agent agent in gc.agentList)
		{
			if (agent.isPlayer > 0 || agent.dead || agent.objectAgent || agent.employer != null)
			{
				continue;
			}
			if (agent.prisoner > 0 || agent.agentName == "Slave")
			{
				if (rescued == null || rescued.agentName != "Slave")
				{
					rescued = agent;
				}
				continue;
			}
			people.Add(agent);
		}
		foreach (ObjectReal objectReal in gc.objectRealList)
		{
			string questType = objectReal is SwitchBasic ? "UseObject" : (objectReal is Crate ? "Destroy" : (objectReal is WasteBasket ? "PlantItem" : null));
			if (questType != null && people.Count > 0)
			{
				Quest quest = MakeJob(questType, people, objectReal, objectReal.objectRealRealName);
				objectReal.useForQuest = quest;
				if (questType == "Destroy")
				{
					objectReal.destroyForQuest = quest;
				}
				else if (questType == "PlantItem")
				{
					quest.startingItem1 = NewItem("Note", 1);
				}
			}
		}
		if (rescued != null && people.Count > 0)
		{
			rescued.rescueForQuest = MakeJob("Rescue", people, rescued, rescued.agentRealName);
		}
		if (people.Count > 1)
		{
			Agent target = people[people.Count - 1];
			people.Remove(target);
			target.killForQuest = MakeJob("Kill", people, target, target.agentRealName);
		}
		if (people.Count > 2)
		{
			Agent holder = people[people.Count - 1];
			people.Remove(holder);
			Quest quest = MakeJob("KillAndRetrieve", people, holder, holder.agentRealName);
			holder.killForQuest = quest;
			quest.questTargetName1 = "Package";
			quest.targetItem = holder.inventory.AddItem(quest.questTargetName1, 1);
			quest.questEnder.questEnderQuest = null;
			quest.questEnder = people[0];
			people.RemoveAt(0);
			quest.questEnder.questEnderQuest = quest;
		}
		foreach (Quest quest in mainQuestList)
		{
			CreateQuestMarker(quest.questEnder, quest, "Ender");
		}
	}

	/// <summary>
	/// A job that the first of people gives (and ends), about target, for a reward in money.
	/// </summary>
	Quest MakeJob(string questType, List<Agent> people, PlayfieldObject target, string targetName)
	{
		Quest quest = new Quest();
		quest.questType = questType;
		quest.questText = gc.nameDB.GetName("Quest" + questType, "Interface") + " " + targetName;
		quest.player = gc.playerAgent;
		quest.questGiver = quest.questEnder = people[0];
		people.RemoveAt(0);
		quest.questGiver.questGiverQuest = quest.questGiver.questEnderQuest = quest;
		quest.questTarget1 = target;
		quest.totalTargets = 1;
		quest.reward1 = NewItem("Money", 50);
		CreateQuestMarker(quest.questGiver, quest, "Giver");
		CreateQuestMarker(target, quest, "Target");
		mainQuestList.Add(quest);
		return quest;
	}

	InvItem NewItem(string itemName, int count)
	{
		InvItem item = new InvItem();
		item.invItemName = itemName;
		item.SetupDetails(false);
		item.invItemCount = count;
		return item;
	}

	/// <summary>
	/// An accepted quest whose target is met is Completed (its ender then gives the reward) or, with
	/// no ender, Done. Finding the bombs in time stops the clock.
	/// </summary>
	void Update()
	{
		for (int i = 0; i < mainQuestList.Count; i++)
		{
			Quest quest = mainQuestList[i];
			if (quest.questStatus == "Accepted" && TargetMet(quest))
			{
				ChangeQuest(quest, quest.questEnder != null ? "Completed" : "Done");
				if (quest.questType == "FindBombs")
				{
					gc.clock.countingDown = false;
				}
			}
		}
	}

	bool TargetMet(Quest quest)
	{
		Agent target = quest.questTarget1 as Agent;
		switch (quest.questType)
		{
			case "Kill":
				return target == null || target.dead;
			case "KillAndRetrieve":
				return quest.player.inventory.HasItem(quest.questTargetName1);
			case "Rescue":
				// Taken once the person follows the player; rescued when brought near the ender.
				quest.tookRetrieveTarget = target != null && !target.dead && (target.following == quest.player || target.employer == quest.player);
				return quest.tookRetrieveTarget && Vector2.Distance(target.tr.position, quest.questEnder.tr.position) < gc.loadLevel.halfChunkSize;
			case "FindBombs":
				foreach (PlayfieldObject bombChest in new PlayfieldObject[] { quest.questTarget1, quest.questTarget2, quest.questTarget3 })
				{
					if (bombChest != null && bombChest.objectInvDatabase.HasItem("BigBomb"))
					{
						return false;
					}
				}
				return true;
			default:
				// UseObject, Destroy and PlantItem: the players' tally of uses or breaks of the object.
				return quest.player1Tally + quest.player2Tally >= quest.totalTargets;
		}
	}

	/// <summary>
	/// Sets the quest's status and shows its notice.
	/// </summary>
	public void ChangeQuest(Quest quest, string status)
	{
		SetQuestProgress(quest, status);
		StartCoroutine(QuestUpdateBig(quest, status));
	}

	/// <summary>
	/// The player takes the job that the quest's giver offers; a job to plant something gives the
	/// thing to plant.
	/// </summary>
	public void AcceptQuest(Quest quest, Agent player)
	{
		quest.player = player;
		player.myQuests.Add(quest);
		if (quest.startingItem1 != null)
		{
			player.inventory.AddItemOrDrop(quest.startingItem1);
		}
		SetQuestProgress(quest, "Accepted");
	}

	/// <summary>
	/// The ender of a completed quest takes what it asked for and pays the reward; the quest is Done.
	/// </summary>
	public void EndQuest(Quest quest, Agent player)
	{
		if (quest.questType == "KillAndRetrieve")
		{
			InvItem item = player.inventory.FindItem(quest.questTargetName1);
			if (item == null)
			{
				return;
			}
			player.inventory.DestroyItem(item);
		}
		player.inventory.AddItemOrDrop(quest.reward1);
		ChangeQuest(quest, "Done");
	}

	/// <summary>
	/// The quest sheet is player 1's GUI sheet; without a GUI a sheet of its own is made.
	/// </summary>
	public QuestSheet FindQuestSheet()
	{
		if (questSheet == null && gc.mainGUI != null)
		{
			questSheet = gc.mainGUI.questSheetScript;
		}
		if (questSheet == null)
		{
			GameObject sheetGo = new GameObject("QuestSheet");
			sheetGo.transform.SetParent(transform);
			questSheet = sheetGo.AddComponent<QuestSheet>();
		}
		return questSheet;
	}

	/// <summary>
	/// Sets the quest's status ("NotAccepted", "Accepted", "Completed", "Done", "Failed"). An
	/// accepted quest takes a quest sheet slot; a done or failed one gives it up.
	/// </summary>
	public void SetQuestProgress(Quest quest, string status)
	{
		// A finished quest keeps its end.
		if (quest.questStatus == "Done")
		{
			return;
		}
		quest.questStatus = status;
		QuestSheet sheet = FindQuestSheet();
		if (status == "Accepted")
		{
			quest.wasAccepted = true;
			sheet.AddQuest(quest);
		}
		else if (status == "Done" || status == "Failed")
		{
			sheet.RemoveQuest(quest);
		}
		else
		{
			sheet.RefreshSlots();
		}
	}

	/// <summary>
	/// Shows the big notice for a quest update on each player's GUI, e.g. "Quest Failed: ...".
	/// Waits one frame first so the status set beside it is in place.
	/// </summary>
	public IEnumerator QuestUpdateBig(Quest quest, string status)
	{
		yield return null;
		string statusText = gc.nameDB.GetNameOr("Quest" + status, "Interface", "Quest " + status);
		string title = string.IsNullOrEmpty(quest.questText) ? quest.questType : quest.questText;
		string text = string.IsNullOrEmpty(title) ? statusText : statusText + ": " + title;
		if (gc.mainGUI != null && gc.mainGUI.questNotification != null)
		{
			gc.mainGUI.questNotification.ShowNotification(text);
		}
		if (gc.coopMode && gc.playerAgent2 != null && gc.playerAgent2.mainGUI != null && gc.playerAgent2.mainGUI != gc.mainGUI && gc.playerAgent2.mainGUI.questNotification != null)
		{
			gc.playerAgent2.mainGUI.questNotification.ShowNotification(text);
		}
		yield return new WaitForSeconds(questUpdateShowTime);
	}

	/// <summary>
	/// Puts a marker over myObject. markerType is "NonQuestObject" or "NonQuestAgent" (minimap
	/// markers for objects and agents of note, quest null), "Giver", "Ender" or "Target" for a
	/// quest's markers, or a home base marker type. An object gets one non-quest marker at most.
	/// </summary>
	public QuestMarker CreateQuestMarker(PlayfieldObject myObject, Quest quest, string markerType)
	{
		bool nonQuest = markerType == "NonQuestObject" || markerType == "NonQuestAgent";
		if (nonQuest && myObject.nonQuestObjectMarker != null)
		{
			return myObject.nonQuestObjectMarker;
		}

		GameObject markerGo = new GameObject("QuestMarker");
		markerGo.transform.SetParent(myObject.transform);
		markerGo.transform.position = myObject.transform.position;
		GameObject spriteGo = new GameObject("QuestMarkerSprite");
		spriteGo.transform.SetParent(markerGo.transform);
		spriteGo.AddComponent<tk2dSprite>();

		QuestMarker marker = markerGo.AddComponent<QuestMarker>();
		marker.quest = quest;
		marker.nonQuestObject = markerType == "NonQuestObject";
		marker.nonQuestAgent = markerType == "NonQuestAgent";
		marker.giver = markerType == "Giver";
		marker.ender = markerType == "Ender";
		marker.target = markerType == "Target";
		bool homeBase = !nonQuest && !marker.giver && !marker.ender && !marker.target;
		marker.homeBaseMarkerType = homeBase ? markerType : string.Empty;

		// Minimap parts: two icons (the small map and the big map) with their labels, and the
		// label over the marker.
		marker.smallImage = MakeMinimapIcon(markerGo.transform, "MinimapIcon", out marker.questMarkerSmall);
		marker.smallImage2 = MakeMinimapIcon(markerGo.transform, "MinimapIcon2", out marker.questMarkerSmall2);

		GameObject labelGo = new GameObject("QuestMarkerText");
		labelGo.transform.SetParent(markerGo.transform);
		CanvasGroup canvasGroup = labelGo.AddComponent<CanvasGroup>();
		Text label = MainGUI.AddText(labelGo, "QuestMarkerLabel", string.Empty);
		QuestMarkerText markerText = labelGo.AddComponent<QuestMarkerText>();
		markerText.canvasGroup = canvasGroup;
		markerText.myText = label;
		marker.questMarkerText = markerText;

		if (nonQuest)
		{
			myObject.nonQuestObjectMarker = marker;
		}
		else if (homeBase)
		{
			myObject.homeBaseMarker = marker;
		}
		else
		{
			myObject.questObjectMarker = marker;
			quest.lineQuestMarkers.Add(marker);
		}
		return marker;
	}

	Image MakeMinimapIcon(Transform parent, string iconName, out QuestMarkerSmall small)
	{
		GameObject iconGo = new GameObject(iconName);
		iconGo.transform.SetParent(parent);
		Image image = iconGo.AddComponent<Image>();
		Text iconText = MainGUI.AddText(iconGo, iconName + "Text", string.Empty);
		small = iconGo.AddComponent<QuestMarkerSmall>();
		small.myText = iconText;
		return image;
	}
}
