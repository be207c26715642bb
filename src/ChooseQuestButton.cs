using UnityEngine;

/// <summary>
/// A button on the quest sheet that picks a quest; Quest.chooseQuestButton and chooseQuestButton2
/// point at the buttons that show that quest.
/// </summary>
public class ChooseQuestButton : MonoBehaviour
{
}
