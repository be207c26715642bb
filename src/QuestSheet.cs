using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The quest sheet: the accepted quests in its slots (questSlot), and, while it is open, the
/// player who opened it (openedByPlayer), the agent whose quest it shows (otherAgent) and that
/// quest (myQuest). Quests keeps the slots filled as quests are accepted and end.
/// </summary>
public class QuestSheet : MonoBehaviour
{
	public Agent openedByPlayer;
	public Agent otherAgent;
	[System.NonSerialized] public Quest myQuest;
	public List<QuestSlot> questSlot = new List<QuestSlot>();
	public Text questText;
	public ChooseQuestButton chooseQuestButton;

	void Awake()
	{
		if (questSlot.Count == 0)
		{
			questSlot.AddRange(GetComponentsInChildren<QuestSlot>());
		}
		// The marker colours need three slots.
		while (questSlot.Count < 3)
		{
			GameObject slotGo = MainGUI.Child(gameObject, "QuestSlot" + questSlot.Count);
			MainGUI.AddText(slotGo, "QuestSlotText", string.Empty);
			questSlot.Add(slotGo.AddComponent<QuestSlot>());
		}
	}

	/// <summary>
	/// Opens the sheet for a player. With otherAgent set, the sheet shows the completed quest that
	/// agent ends (what it takes and pays), or else the quest that agent gives (what it pays).
	/// </summary>
	public void OpenSheet(Agent player)
	{
		openedByPlayer = player;
		myQuest = null;
		if (otherAgent != null)
		{
			Quest ends = otherAgent.questEnderQuest;
			myQuest = ends != null && (ends.questStatus == "Completed" || otherAgent.questGiverQuest == null) ? ends : otherAgent.questGiverQuest;
		}
		if (questText != null)
		{
			questText.text = myQuest == null ? string.Empty : (string.IsNullOrEmpty(myQuest.questText) ? myQuest.questType : myQuest.questText);
			if (myQuest != null && myQuest.questEnder != null && myQuest.questEnder != otherAgent)
			{
				questText.text += Line("QuestEnder", myQuest.questEnder.agentRealName);
			}
			if (myQuest != null && myQuest.questStatus == "Completed" && myQuest.targetItem != null)
			{
				questText.text += Line("QuestTakes", myQuest.targetItem.invItemRealName);
			}
			if (myQuest != null && myQuest.reward1 != null)
			{
				questText.text += Line("QuestReward", "$" + myQuest.reward1.invItemCount);
			}
		}
		if (chooseQuestButton != null)
		{
			chooseQuestButton.SetQuest(myQuest);
			if (myQuest != null)
			{
				if (player.isPlayer == 2)
				{
					myQuest.chooseQuestButton2 = chooseQuestButton;
				}
				else
				{
					myQuest.chooseQuestButton = chooseQuestButton;
				}
			}
		}
		RefreshSlots();
	}

	string Line(string key, string text)
	{
		return "\n" + GameController.gameController.nameDB.GetName(key, "Interface") + " " + text;
	}

	public void CloseSheet()
	{
		otherAgent = null;
		myQuest = null;
		if (questText != null)
		{
			questText.text = string.Empty;
		}
	}

	/// <summary>
	/// Puts an accepted quest in the first free slot (no-op if it already has one or all are full).
	/// </summary>
	public void AddQuest(Quest quest)
	{
		foreach (QuestSlot slot in questSlot)
		{
			if (slot.myQuest == quest)
			{
				slot.Refresh();
				return;
			}
		}
		foreach (QuestSlot slot in questSlot)
		{
			if (slot.myQuest == null)
			{
				slot.SetQuest(quest);
				return;
			}
		}
	}

	public void RemoveQuest(Quest quest)
	{
		foreach (QuestSlot slot in questSlot)
		{
			if (slot.myQuest == quest)
			{
				slot.SetQuest(null);
			}
		}
		quest.questSlot = null;
	}

	public void RefreshSlots()
	{
		foreach (QuestSlot slot in questSlot)
		{
			slot.Refresh();
		}
	}
}
