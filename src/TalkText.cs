using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The line of dialogue shown over a talking agent. ShowText puts a line up for some seconds (the
/// agent then holds it in talkText); the text clears when the time is up; DestroyMe removes it.
/// </summary>
public class TalkText : MonoBehaviour
{
	public PlayfieldObject playfieldObject;
	public Text myText;
	public float timeLeft;
	public Vector3 offset = new Vector3(0f, 0.96f, 0f);

	void Awake()
	{
		if (myText == null)
		{
			myText = GetComponentInChildren<Text>();
		}
	}

	public void ShowText(PlayfieldObject speaker, string text, float seconds)
	{
		playfieldObject = speaker;
		speaker.talkText = this;
		if (myText == null)
		{
			myText = GetComponentInChildren<Text>();
		}
		if (myText == null)
		{
			myText = MainGUI.AddText(gameObject, "Text", string.Empty);
		}
		myText.text = text;
		timeLeft = seconds;
		gameObject.SetActive(true);
		FollowObject();
	}

	public void DestroyMe()
	{
		if (playfieldObject != null && playfieldObject.talkText == this)
		{
			playfieldObject.talkText = null;
		}
		Destroy(gameObject);
	}

	void FollowObject()
	{
		if (playfieldObject != null)
		{
			transform.position = playfieldObject.transform.position + offset;
		}
	}

	void Update()
	{
		// The speaker gone (its level cleared), its line goes with it.
		if (playfieldObject == null)
		{
			Destroy(gameObject);
			return;
		}
		if (timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f && myText != null)
			{
				myText.text = string.Empty;
			}
		}
	}

	void LateUpdate()
	{
		FollowObject();
	}
}
