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
	/// Makes the level's quest of the oneQuest type once the level's content is placed. FindBombs:
	/// three chests about the level each hide a BigBomb (the quest's targets, marked for the player);
	/// a bomb taken out is defused, and those left inside go off when the clock runs out.
	/// </summary>
	public IEnumerator SetupQuests()
	{
		if (oneQuest != "FindBombs")
		{
			yield break;
		}
		Quest quest = new Quest();
		quest.questType = oneQuest;
		quest.player = gc.playerAgent;
		quest.totalTargets = 3;
		ObjectReal[] targets = new ObjectReal[quest.totalTargets];
		for (int i = 0; i < targets.Length; i++)
		{
			targets[i] = gc.spawnerMain.SpawnObjectReal((Vector3)gc.tileInfo.FindRandLocationGeneral(), null, "Chest");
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
