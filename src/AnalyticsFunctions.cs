using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game analytics. The analytics service is an outside service and is not rebuilt here: SendData
/// only keeps a plain local record (sentData) of each event that would be sent, with the run's
/// numbers at that moment.
/// </summary>
public class AnalyticsFunctions : MonoBehaviour
{
	GameController gc;

	public List<string> sentData = new List<string>();

	void Awake()
	{
		gc = GameController.gameController;
	}

	public void SendData(string eventName)
	{
		string record = eventName + " level=" + gc.sessionDataBig.curLevel + " levelType=" + gc.levelType + " deaths=" + gc.sessionDataBig.totalDeaths;
		Agent player = gc.playerAgent;
		if (player != null)
		{
			int p = player.isPlayer;
			record += " agent=" + player.agentName + " deathMethod=" + player.deathMethod + " deathKiller=" + player.deathKiller;
			if (gc.stats != null && p < gc.stats.killed.Count)
			{
				record += " killed=" + gc.stats.killed[p] + " destruction=" + gc.stats.destruction[p] + " time=" + Mathf.Floor(gc.stats.timeTaken[p]);
			}
		}
		sentData.Add(record);
		Debug.Log("Analytics (local record): " + record);
	}
}
