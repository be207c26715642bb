using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Viewer voting on the trait choice. NewVote opens a vote over the shown buttons, and TallyVote
/// closes the vote and gives the winning button's index, or -1 when nobody voted.
/// voteCount[i] is the vote count of button i, shown on the button (votes arrive from the stream's
/// chat, which is an outside service).
/// </summary>
public class TwitchFunctions : MonoBehaviour
{
	/// <summary>
	/// Seconds a vote stays open.
	/// </summary>
	public int twitchCountdownLimit = 30;
	public List<int> voteCount = new List<int> { 0, 0, 0, 0 };
	public int numOptions;

	/// <summary>
	/// Opens a vote over numButtons options with every count back at zero. The list never gets
	/// shorter than the menu's four trait buttons, since the menu reads the counts while it builds
	/// them.
	/// </summary>
	public void NewVote(float numButtons)
	{
		numOptions = (int)numButtons;
		voteCount.Clear();
		for (int i = 0; i < Mathf.Max(numOptions, 4); i++)
		{
			voteCount.Add(0);
		}
	}

	/// <summary>
	/// Closes the vote. Returns the index with the most votes (the first on a tie), or -1 if there
	/// were no votes.
	/// </summary>
	public int TallyVote()
	{
		int best = -1;
		int bestCount = 0;
		for (int i = 0; i < numOptions && i < voteCount.Count; i++)
		{
			if (voteCount[i] > bestCount)
			{
				best = i;
				bestCount = voteCount[i];
			}
		}
		return best;
	}
}
