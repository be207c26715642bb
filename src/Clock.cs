using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level clock for timed scenarios. LevelFeelings sets countingDown when the scenario starts.
/// In "HarmAtIntervals" each time the clock runs out the radiation blast hits and the clock starts
/// again; in "FindBombs" the bombs go off when it runs out, the quest fails and the clock stops
/// (finding them all in time stops it first). clockText (when present) shows the time left as m:ss.
/// </summary>
public class Clock : MonoBehaviour
{
	GameController gc;

	public bool countingDown;
	public float timeLeft = -1f;
	public float harmInterval = 30f;
	public float findBombsTime = 120f;
	public Text clockText;
	public LevelFeelings levelFeelings;

	void Awake()
	{
		gc = GameController.gameController;
		if (clockText == null)
		{
			clockText = MainGUI.AddText(gameObject, "ClockText", string.Empty);
		}
	}

	float StartTime()
	{
		return gc.levelFeeling == "FindBombs" ? findBombsTime : harmInterval;
	}

	void Update()
	{
		if (!countingDown)
		{
			return;
		}
		if (timeLeft < 0f)
		{
			timeLeft = StartTime();
		}
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f)
		{
			timeLeft = 0f;
			if (levelFeelings == null)
			{
				levelFeelings = Object.FindObjectOfType<LevelFeelings>();
			}
			if (gc.levelFeeling == "HarmAtIntervals")
			{
				if (levelFeelings != null)
				{
					levelFeelings.HarmAtInterval();
				}
				timeLeft = StartTime();
			}
			else
			{
				countingDown = false;
				if (gc.levelFeeling == "FindBombs" && levelFeelings != null)
				{
					levelFeelings.FindBombsExplode();
					// The bombs left inside went off: the job of finding them failed.
					gc.quests.ChangeQuest(gc.playerAgent.myQuests[0], "Failed");
				}
				timeLeft = -1f;
			}
		}
		if (clockText != null)
		{
			int seconds = Mathf.CeilToInt(Mathf.Max(timeLeft, 0f));
			clockText.text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
		}
	}
}
