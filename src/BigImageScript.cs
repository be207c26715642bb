using UnityEngine;
using UnityEngine.UI;

// The big image window of a player's GUI (a sign's text, a newspaper): the image, its text, and the
// object it was opened from (otherObject; StopInteraction closes the window when it is set).
public class BigImageScript : MonoBehaviour
{
	GameController gc;

	public PlayfieldObject otherObject;
	public Image bigImage;
	public Text bigImageText;
	// Whether the window was opened from an object (it closes when that object is gone).
	public bool fromObject;

	void Awake()
	{
		gc = GameController.gameController;
		if (bigImage == null)
		{
			bigImage = GetComponent<Image>();
		}
		if (bigImageText == null)
		{
			bigImageText = GetComponentInChildren<Text>(true);
		}
	}

	// Shows the image and the text named textName (a table key; shown as it is when no entry has it).
	public void Show(string textName, string imageName, PlayfieldObject myObject)
	{
		otherObject = myObject;
		fromObject = myObject != null;
		bigImage.sprite = string.IsNullOrEmpty(imageName) ? null : Resources.Load<Sprite>(imageName);
		bigImageText.text = FindText(textName);
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		otherObject = null;
		fromObject = false;
		bigImageText.text = string.Empty;
		gameObject.SetActive(false);
	}

	string FindText(string textName)
	{
		if (string.IsNullOrEmpty(textName))
		{
			return string.Empty;
		}
		foreach (string type in new string[] { "Interface", "Object", "Item", "Description" })
		{
			string text = gc.nameDB.GetName(textName, type);
			if (!string.IsNullOrEmpty(text) && !text.StartsWith("E_"))
			{
				return text;
			}
		}
		return textName;
	}
}
