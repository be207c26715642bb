using UnityEngine;
using UnityEngine.UI;

// A short text shown over an object (damage, "Out of ammo", a used item ...) that rises and goes away.
public class StatusText : MonoBehaviour
{
	public GameController gc;
	public PlayfieldObject playfieldObject;
	public Text text;
	public Vector3 offset = new Vector3(0f, 0.48f, 0f);
	public float lifeTime = 1.5f;

	private void Awake()
	{
		gc = GameController.gameController;
		if (text == null)
			text = GetComponent<Text>();
	}

	public void Setup(PlayfieldObject myObject, string textType, string shownText)
	{
		playfieldObject = myObject;
		text.text = shownText;
		switch (textType)
		{
		case "PlayerHealthDown":
		case "NPCHealthDown":
		case "OutOfAmmo":
		case "OutOfArmor":
			text.color = Color.red;
			break;
		case "PlayerHealthUp":
		case "NPCHealthUp":
			text.color = Color.green;
			break;
		default:
			text.color = Color.white;
			break;
		}
		gc.statusTextList.Add(this);
	}

	private void Update()
	{
		// The text rises above its object while it lasts.
		offset.y += Time.deltaTime * 0.4f;
		if (playfieldObject != null)
			transform.position = playfieldObject.transform.position + offset;
		lifeTime -= Time.deltaTime;
		if (lifeTime <= 0f)
			DestroyMe();
	}

	public void DestroyMe()
	{
		gc.statusTextList.Remove(this);
		Destroy(gameObject);
	}
}
