using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short scripted scenes told in lines of text. AboutMeSoldier plays the home-base soldier's story
/// one line at a time (cinematicText shows the current line); SkipCinematic ends the scene at once.
/// </summary>
public class Cinematics : MonoBehaviour
{
	public Text cinematicText;
	public float secondsPerLine = 3f;
	Coroutine running;

	public static readonly string[] soldierLines =
	{
		"Me? I've been guarding this place since before the city went bad.",
		"Every floor above us is run by someone who wants you gone.",
		"Go up, get what you came for, and come back in one piece.",
		"And if you don't come back, well. Somebody else will."
	};

	void Awake()
	{
		if (cinematicText == null)
		{
			cinematicText = MainGUI.AddText(gameObject, "CinematicText", string.Empty);
		}
	}

	public void AboutMeSoldier()
	{
		PlayCinematic(soldierLines);
	}

	void PlayCinematic(string[] lines)
	{
		if (running != null)
		{
			StopCoroutine(running);
		}
		running = StartCoroutine(ShowLines(lines));
	}

	IEnumerator ShowLines(string[] lines)
	{
		foreach (string line in lines)
		{
			SetText(line);
			yield return new WaitForSeconds(secondsPerLine);
		}
		// The screen fades, and the fade's end skips what is left of the scene (Fader.SkipCinematic).
		GameController.gameController.mainGUI.fader.GetComponent<Animator>().Play("CinematicEnd");
	}

	public void SkipCinematic()
	{
		if (running != null)
		{
			StopCoroutine(running);
		}
		EndCinematic();
	}

	void EndCinematic()
	{
		running = null;
		SetText(string.Empty);
	}

	void SetText(string line)
	{
		if (cinematicText != null)
		{
			cinematicText.text = line;
		}
	}
}
