using UnityEngine;
using UnityEngine.UI;

// A quest marker's icon on the minimap, with its label.
public class QuestMarkerSmall : MonoBehaviour
{
	public Text myText;

	void Awake()
	{
		if (myText == null)
		{
			myText = GetComponentInChildren<Text>();
		}
	}
}
