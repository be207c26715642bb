using System.Collections.Generic;
using Rewired;
using UnityEngine;

// Reads each player's input (rewiredPlayer[isPlayer - 1]) by action name: "Attack", "Interact",
// "SpecialAbility", "Cancel", "UICancel", ... keyCheck is a press this frame, keyCheckHeld a held
// button, and gameplay presses are refused while the player is locked (cantPressButtons, or
// cantPressGameplayButtonsP[player] while tripped). Also keeps how long interact is held, whether
// attack was just released, and the controller rumble (only felt: its values are kept).
public class PlayerControl : MonoBehaviour
{
	public const int maxPlayers = 2;

	public List<Player> rewiredPlayer = new List<Player>();
	public List<bool> releasedAttack = new List<bool>();
	public List<float> pressedInteractTime = new List<float>();
	public List<int> cantPressGameplayButtonsP = new List<int>();
	public List<float> vibrationStrength = new List<float>();
	public List<float> vibrationTime = new List<float>();
	public bool cantPressButtons;

	public Sprite buttonA;
	public Sprite buttonLB;
	public Sprite buttonRB;

	// UI actions still work while gameplay buttons are locked.
	static readonly List<string> uiButtons = new List<string> { "UICancel", "UISubmit", "UIPageDown", "UIPageUp", "Pause" };

	void Awake()
	{
		for (int i = 0; i < maxPlayers; i++)
		{
			rewiredPlayer.Add(ReInput.players.GetPlayer(i));
			releasedAttack.Add(false);
			pressedInteractTime.Add(0f);
			cantPressGameplayButtonsP.Add(0);
			vibrationStrength.Add(0f);
			vibrationTime.Add(0f);
		}
		buttonA = Resources.Load<Sprite>("ButtonA");
		buttonLB = Resources.Load<Sprite>("ButtonLB");
		buttonRB = Resources.Load<Sprite>("ButtonRB");
	}

	void Update()
	{
		for (int i = 0; i < maxPlayers; i++)
		{
			releasedAttack[i] = rewiredPlayer[i].GetButtonUp("Attack") || (i == 0 && Input.GetMouseButtonUp(0));
			if (rewiredPlayer[i].GetButton("Interact"))
			{
				pressedInteractTime[i] += Time.unscaledDeltaTime;
			}
			else
			{
				pressedInteractTime[i] = 0f;
			}
			if (vibrationTime[i] > 0f)
			{
				vibrationTime[i] -= Time.unscaledDeltaTime;
				if (vibrationTime[i] <= 0f)
				{
					vibrationTime[i] = 0f;
					vibrationStrength[i] = 0f;
				}
			}
		}
	}

	Player PlayerFor(Agent agent)
	{
		if (agent == null || agent.isPlayer < 1 || agent.isPlayer > rewiredPlayer.Count)
		{
			return null;
		}
		return rewiredPlayer[agent.isPlayer - 1];
	}

	bool Locked(string buttonName, Agent agent)
	{
		if (uiButtons.Contains(buttonName))
		{
			return false;
		}
		return cantPressButtons || cantPressGameplayButtonsP[agent.isPlayer - 1] != 0;
	}

	// The button went down this frame (the left mouse button counts as Attack for the keyboard player).
	public bool keyCheck(string buttonName, Agent agent)
	{
		Player player = PlayerFor(agent);
		if (player == null || Locked(buttonName, agent))
		{
			return false;
		}
		if (buttonName == "Attack" && agent.controllerType == "Keyboard" && Input.GetMouseButtonDown(0))
		{
			return true;
		}
		return player.GetButtonDown(buttonName);
	}

	public bool keyCheckHeld(string buttonName, Agent agent)
	{
		Player player = PlayerFor(agent);
		if (player == null || Locked(buttonName, agent))
		{
			return false;
		}
		if (buttonName == "Attack" && agent.controllerType == "Keyboard" && Input.GetMouseButton(0))
		{
			return true;
		}
		return player.GetButton(buttonName);
	}

	// A menu press: like keyCheck, but only the button itself counts.
	public bool pressButtonDown(string buttonName, Agent agent)
	{
		Player player = PlayerFor(agent);
		if (player == null || Locked(buttonName, agent))
		{
			return false;
		}
		return player.GetButtonDown(buttonName);
	}

	// Rumbles player playerNum's controller (strength 0..1) for duration seconds; a stronger rumble
	// replaces a weaker one.
	public void Vibrate(int playerNum, float strength, float duration)
	{
		if (playerNum < 1 || playerNum > maxPlayers)
		{
			return;
		}
		int i = playerNum - 1;
		if (strength >= vibrationStrength[i] || vibrationTime[i] <= 0f)
		{
			vibrationStrength[i] = strength;
			vibrationTime[i] = duration;
		}
	}
}
