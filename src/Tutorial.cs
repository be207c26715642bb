using UnityEngine;

/// <summary>
/// Hooks that the tutorial level's objects call when the player does (or runs out of) something
/// the tutorial teaches. Nothing in the game reads which lessons are done, so the hooks keep nothing.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public void InteractedDoor() { }
	public void OpenedDoor() { }
	public void BreakOwned() { }
	public void CombineItems() { }
	public void CycleWeapon() { }
	public void QuickHealth() { }
	public void TargetSomething() { }
	public void OutOfBullets() { }
	public void OutOfMelee() { }
	public void OutOfWallBypassers() { }
	public void ShootTarget(Agent target) { }
}
