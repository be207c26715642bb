using UnityEngine;

/// <summary>
/// A trap on the wall at the end of a floor switch's corridor: set off, it shoots a dart (a random
/// bad status effect) at the agent that set it off.
/// </summary>
public class DartTrap : ObjectReal
{
	protected override void Awake()
	{
		base.Awake();
		interactable = false;
		attachedToWall = true;
		noInterest = true;
		fireProof = true;
	}

	public override void Trap(Agent myAgent)
	{
		base.Trap(myAgent);
		// Set off by something other than an agent, it has no one to aim at.
		if (myAgent == null)
			return;
		Bullet dart = gc.spawnerMain.SpawnBullet(tr.position, "Dart", this);
		dart.movement.RotateToObjectOffset(myAgent.go);
		dart.movement.MoveForwardTransform(0.48f);
	}
}
