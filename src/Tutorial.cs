using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hooks that the tutorial level's objects call when the player does (or runs out of) something
/// the tutorial teaches. Each hook records its step in stepsDone (once) and counts it in
/// stepCounts, so the tutorial knows which lessons are done.
/// </summary>
public class Tutorial : MonoBehaviour
{
	GameController gc;

	public List<string> stepsDone = new List<string>();
	public Dictionary<string, int> stepCounts = new Dictionary<string, int>();
	public string lastStep = string.Empty;
	public List<Agent> targetsShot = new List<Agent>();

	void Awake()
	{
		gc = GameController.gameController;
	}

	void StepDone(string step)
	{
		if (!stepsDone.Contains(step))
		{
			stepsDone.Add(step);
		}
		int count;
		stepCounts.TryGetValue(step, out count);
		stepCounts[step] = count + 1;
		lastStep = step;
	}

	public bool IsStepDone(string step)
	{
		return stepsDone.Contains(step);
	}

	public void InteractedDoor() { StepDone("InteractedDoor"); }
	public void OpenedDoor() { StepDone("OpenedDoor"); }
	public void BreakOwned() { StepDone("BreakOwned"); }
	public void CombineItems() { StepDone("CombineItems"); }
	public void CycleWeapon() { StepDone("CycleWeapon"); }
	public void QuickHealth() { StepDone("QuickHealth"); }
	public void TargetSomething() { StepDone("TargetSomething"); }
	public void OutOfBullets() { StepDone("OutOfBullets"); }
	public void OutOfMelee() { StepDone("OutOfMelee"); }
	public void OutOfWallBypassers() { StepDone("OutOfWallBypassers"); }

	/// <summary>
	/// A bullet hit the agent (a practice target); each target counts once.
	/// </summary>
	public void ShootTarget(Agent target)
	{
		if (!targetsShot.Contains(target))
		{
			targetsShot.Add(target);
		}
		StepDone("ShootTarget");
	}
}
