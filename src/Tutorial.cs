using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hooks that the tutorial level's objects call when the player does (or runs out of) something
/// the tutorial teaches. Each hook records its step in stepsDone (once), so the tutorial knows
/// which lessons are done.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public List<string> stepsDone = new List<string>();
	public List<Agent> targetsShot = new List<Agent>();

	void StepDone(string step)
	{
		if (!stepsDone.Contains(step))
		{
			stepsDone.Add(step);
		}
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
