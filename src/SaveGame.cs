using UnityEngine;

/// <summary>
/// The saved game in progress that the home base's "ContinueGame" button resumes. Save records the
/// level reached; Invalidate throws the save away (starting co-op does, since a co-op run cannot
/// continue a single-player save).
/// </summary>
public class SaveGame : MonoBehaviour
{
	GameController gc;

	public bool hasSave;
	public int savedLevel;

	void Awake()
	{
		gc = GameController.gameController;
	}

	/// <summary>
	/// Saves the run at the current level.
	/// </summary>
	public void Save()
	{
		hasSave = true;
		savedLevel = gc.sessionDataBig.curLevel;
	}

	public bool IsValid()
	{
		return hasSave && savedLevel > 0;
	}

	public void Invalidate()
	{
		hasSave = false;
		savedLevel = 0;
	}
}
