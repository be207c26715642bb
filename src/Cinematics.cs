using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short scripted scenes told in lines of text. AboutMeSoldier plays the home-base soldier's story
/// one line at a time (cinematicText shows the current line, read from the Dialogue name table);
/// SkipCinematic ends the scene at once.
/// </summary>
public class Cinematics : MonoBehaviour
{
	GameController gc;
	public Text cinematicText;
	public float secondsPerLine = 3f;
	Coroutine running;

	// The Dialogue keys of the soldier's story, in order.
	public static readonly string[] soldierLines = { "Soldier_AboutMe_1", "Soldier_AboutMe_2", "Soldier_AboutMe_3", "Soldier_AboutMe_4" };

	void Awake()
	{
		gc = GameController.gameController;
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
			SetText(gc.nameDB.GetName(line, "Dialogue"));
			yield return new WaitForSeconds(secondsPerLine);
		}
		// The screen fades, and the fade's end skips what is left of the scene (Fader.SkipCinematic).
		gc.mainGUI.fader.GetComponent<Animator>().Play("CinematicEnd");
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
