// One goal of an agent's brain ("Battle", "Flee", "DoJob", "Guard", ...): Brain.Goals[0] is the one it follows.
public class Goal
{
	public string goalName;

	public Goal (string goalName)
	{
		this.goalName = goalName;
	}
}
