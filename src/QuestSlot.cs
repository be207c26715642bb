using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the quest sheet showing an accepted quest (quest.questSlot points back at it). The
/// sheet's first three slots give the target arrows their colours (white, blue, magenta).
/// </summary>
public class QuestSlot : MonoBehaviour
{
	[System.NonSerialized] public Quest myQuest;
	public Text myText;

	void Awake()
	{
		if (myText == null)
		{
			myText = GetComponentInChildren<Text>();
		}
	}

	public void SetQuest(Quest quest)
	{
		myQuest = quest;
		if (quest != null)
		{
			quest.questSlot = this;
		}
		Refresh();
	}

	/// <summary>
	/// Shows the quest's text and status, or nothing for an empty slot.
	/// </summary>
	public void Refresh()
	{
		if (myText == null)
		{
			return;
		}
		if (myQuest == null)
		{
			myText.text = string.Empty;
		}
		else
		{
			string title = string.IsNullOrEmpty(myQuest.questText) ? myQuest.questType : myQuest.questText;
			myText.text = title + " (" + GameController.gameController.nameDB.GetNameOr("Quest" + myQuest.questStatus, "Interface", myQuest.questStatus) + ")";
		}
	}
}
