using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The big notice across the screen: quest updates ("Quest Failed", ...) shown for a few seconds,
/// and the death sequence. deathSequenceBegan is set when the player's death sequence starts (the
/// stats screen then shows the death version); gameIsOver once no player is left alive.
/// </summary>
public class QuestNotification : MonoBehaviour
{
	GameController gc;

	public bool deathSequenceBegan;
	public bool gameIsOver;
	public Text notificationText;
	public float showTime = 3f;
	public float timeLeft;

	void Awake()
	{
		gc = GameController.gameController;
		if (notificationText == null)
		{
			notificationText = GetComponentInChildren<Text>();
		}
		if (notificationText == null)
		{
			notificationText = MainGUI.AddText(gameObject, "QuestNotificationText", string.Empty);
		}
	}

	/// <summary>
	/// Shows text for showTime seconds (a newer notice replaces it).
	/// </summary>
	public void ShowNotification(string text)
	{
		timeLeft = showTime;
		if (notificationText != null)
		{
			notificationText.text = text;
		}
	}

	/// <summary>
	/// Starts the death sequence for a dead player and counts the death in totalDeaths. The game is
	/// over when no player is left: at once in single player, in co-op when the other player is dead
	/// too.
	/// </summary>
	public void StartDeathSequence(Agent deadPlayer)
	{
		if (!deathSequenceBegan)
		{
			gc.sessionDataBig.totalDeaths++;
		}
		deathSequenceBegan = true;
		Agent other = deadPlayer == gc.playerAgent ? gc.playerAgent2 : gc.playerAgent;
		if (!gc.coopMode || other == null || other.dead || other.ghost)
		{
			gameIsOver = true;
			// A run that ended in death cannot be continued from the home base.
			gc.saveGame.Invalidate();
			timeLeft = 0f;
			if (notificationText != null)
			{
				notificationText.text = gc.nameDB.GetNameOr("YouDied", "Interface", "You Died");
			}
			foreach (Agent player in new Agent[] { gc.playerAgent, gc.playerAgent2 })
			{
				if (player != null)
				{
					player.mainGUI.ShowStatsScreen(player);
				}
			}
		}
	}

	/// <summary>
	/// A new run begins: no death sequence, no game over, no notice.
	/// </summary>
	public void EndDeathSequence()
	{
		deathSequenceBegan = false;
		gameIsOver = false;
		ShowNotification(string.Empty);
	}

	void Update()
	{
		if (timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f && notificationText != null && !gameIsOver)
			{
				notificationText.text = string.Empty;
			}
		}
	}
}
