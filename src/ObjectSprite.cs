using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The visual child ("ObjectSprite") of a PlayfieldObject: its renderer, its hitbox and how it is
/// drawn. Highlights and shaders are kept per player (slot 0 for player 1, slot 1 for player 2);
/// RefreshRenderer works out the look from them, from a running flash and from dangerous.
/// </summary>
public class ObjectSprite : MonoBehaviour
{
	public Transform tr;
	public GameObject go;
	public MeshRenderer meshRenderer;
	public BoxCollider2D objectHitbox;

	public Agent agent;
	public ObjectReal objectReal;
	public Item item;

	public List<string> curHighlight = new List<string> { "Off", "Off" };
	public List<string> curShader = new List<string> { "Off", "Off" };
	public List<bool> useWithItem = new List<bool> { false, false };
	public List<bool> useWithItemB = new List<bool> { false, false };

	public bool dangerous;
	public bool flashingRepeatedly;
	public float flashTime;
	public string flashType = "Normal";
	public float repeatFlashTimer;
	public bool repeatFlashOn;

	void Awake()
	{
		tr = transform;
		go = gameObject;
		meshRenderer = GetComponent<MeshRenderer>();
		objectHitbox = GetComponent<BoxCollider2D>();
		if (tr.parent != null)
		{
			agent = tr.parent.GetComponent<Agent>();
			objectReal = tr.parent.GetComponent<ObjectReal>();
			item = tr.parent.GetComponent<Item>();
		}
	}

	void Update()
	{
		// An object works (animates, watches, fires) only while a player's screen shows it.
		if (objectReal != null)
			objectReal.activeObject = OnScreen(GameController.gameController.playerAgent) || OnScreen(GameController.gameController.playerAgent2);
		bool changed = false;
		if (flashTime > 0f)
		{
			flashTime -= Time.deltaTime;
			if (flashTime <= 0f)
				changed = true;
		}
		if (flashingRepeatedly)
		{
			repeatFlashTimer -= Time.deltaTime;
			if (repeatFlashTimer <= 0f)
			{
				repeatFlashTimer = 0.2f;
				repeatFlashOn = !repeatFlashOn;
				changed = true;
			}
		}
		else if (repeatFlashOn)
		{
			repeatFlashOn = false;
			changed = true;
		}
		if (changed)
			RefreshRenderer();
	}

	bool OnScreen(Agent player)
	{
		if (player == null || player.agentCamera == null || player.agentCamera.originalCamera == null)
			return false;
		Vector3 pos = player.agentCamera.originalCamera.WorldToScreenPoint(tr.position);
		return pos.x >= 0f && pos.y >= 0f && pos.x <= Screen.width && pos.y <= Screen.height;
	}

	public void Flash()
	{
		Flash("Normal");
	}

	public void Flash(string type)
	{
		flashType = type;
		flashTime = 0.1f;
		RefreshRenderer();
	}

	/// <summary>
	/// Sets the highlight for both players; "Off" clears it.
	/// </summary>
	public void SetHighlight(string highlightType)
	{
		for (int i = 0; i < curHighlight.Count; i++)
			curHighlight[i] = highlightType;
		RefreshRenderer();
	}

	public void RefreshRenderer()
	{
		string look = "Normal";
		if (flashTime > 0f || repeatFlashOn)
			look = flashType == "GhostBlaster" ? "FlashGhostBlaster" : "Flash";
		else if (useWithItem[0] || useWithItem[1] || useWithItemB[0] || useWithItemB[1])
			look = "UseWithItem";
		else if (curHighlight[0] != "Off" || curHighlight[1] != "Off")
			look = "Highlight" + (curHighlight[0] != "Off" ? curHighlight[0] : curHighlight[1]);
		else if (dangerous)
			look = "Dangerous";
		curShader[0] = curHighlight[0] != "Off" || look.StartsWith("Flash") ? look : "Off";
		curShader[1] = curHighlight[1] != "Off" || look.StartsWith("Flash") ? look : "Off";
	}
}
