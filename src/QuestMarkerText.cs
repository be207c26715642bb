using UnityEngine;
using UnityEngine.UI;

// The label over a quest marker (its text and the group that fades it).
public class QuestMarkerText : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public Text myText;

	void Awake()
	{
		if (canvasGroup == null)
		{
			canvasGroup = GetComponent<CanvasGroup>();
		}
		if (myText == null)
		{
			myText = GetComponentInChildren<Text>();
		}
	}
}
