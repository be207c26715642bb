using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small text shown over an object (its name or state), kept in gc.objectInfoList while it
/// exists and following its object. DestroyMe removes it; it leaves the list when it is gone, so
/// a caller may walk the list by index while destroying entries.
/// </summary>
public class ObjectInfo : MonoBehaviour
{
	GameController gc;

	public PlayfieldObject playfieldObject;
	public Text myText;
	public Vector3 offset = new Vector3(0f, 0.64f, 0f);

	void Awake()
	{
		gc = GameController.gameController;
		if (myText == null)
		{
			myText = GetComponentInChildren<Text>();
		}
		gc.objectInfoList.Add(this);
	}

	/// <summary>
	/// Shows text over myObject.
	/// </summary>
	public void ShowInfo(PlayfieldObject myObject, string text)
	{
		playfieldObject = myObject;
		if (myText == null)
		{
			myText = GetComponentInChildren<Text>();
		}
		if (myText == null)
		{
			myText = MainGUI.AddText(gameObject, "Text", string.Empty);
		}
		myText.text = text;
		gameObject.SetActive(true);
	}

	public void DestroyMe()
	{
		playfieldObject = null;
		Destroy(gameObject);
	}

	void LateUpdate()
	{
		if (playfieldObject != null)
		{
			transform.position = playfieldObject.transform.position + offset;
		}
	}

	void OnDestroy()
	{
		gc.objectInfoList.Remove(this);
	}
}
