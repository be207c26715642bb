using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button on the quest sheet that picks a quest; Quest.chooseQuestButton and chooseQuestButton2
/// point at the buttons that show that quest. On the giver's sheet it takes the offered job; on the
/// ender's sheet it hands in the completed one.
/// </summary>
public class ChooseQuestButton : MonoBehaviour
{
	GameController gc;

	public QuestSheet questSheet;
	public Text myText;
	[System.NonSerialized] public Quest myQuest;

	void Awake()
	{
		gc = GameController.gameController;
		myText = GetComponentInChildren<Text>();
	}

	/// <summary>
	/// Shows the button for a quest that can be taken or handed in here, hides it otherwise.
	/// </summary>
	public void SetQuest(Quest quest)
	{
		myQuest = quest;
		bool offered = quest != null && quest.questStatus == "NotAccepted";
		bool handIn = quest != null && quest.questStatus == "Completed";
		gameObject.SetActive(offered || handIn);
		if (offered || handIn)
		{
			myText.text = gc.nameDB.GetName(offered ? "AcceptQuest" : "HandInQuest", "Interface");
		}
	}

	public void ChooseQuest()
	{
		Agent player = questSheet.openedByPlayer;
		if (myQuest.questStatus == "NotAccepted")
		{
			gc.quests.AcceptQuest(myQuest, player);
		}
		else if (myQuest.questStatus == "Completed")
		{
			gc.quests.EndQuest(myQuest, player);
		}
		questSheet.OpenSheet(player);
	}
}
