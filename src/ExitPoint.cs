using UnityEngine;

// The floor's way out. A player who reaches it ends the level: the level's stats screen opens, and
// its Continue goes on to the trait pick or the next floor. At the home base it opens the floors
// menu, where a new run starts.
public class ExitPoint : ObjectReal
{
	public override void Interact(Agent agent)
	{
		base.Interact(agent);
		StopInteraction();
		if (agent.isPlayer == 0)
			return;
		if (gc.levelType == "HomeBase")
		{
			agent.mainGUI.ShowScrollingMenu("Floors", null, agent);
			return;
		}
		if (gc.finishedLevel || !gc.loadComplete)
			return;
		gc.finishedLevel = true;
		foreach (Agent player in new Agent[] { gc.playerAgent, gc.playerAgent2 })
		{
			if (player != null)
			{
				player.finishedLevel = true;
				player.mainGUI.ShowStatsScreen(player);
			}
		}
	}
}
