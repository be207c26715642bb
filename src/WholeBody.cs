/*
 * Handles an agent's fall and recovery. FallOnGround damages the agent, credited to damagerItem if
 * set (slip sound) and otherwise to itself (charge sound). GetUpFromGround clears the trip and
 * zeroes the player's button-block entry at index isPlayer − 1.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class WholeBody : MonoBehaviour
{
	public GameController gc;

	public Agent agent;

	public Item damagerItem;

	private void Awake()
	{
	}

	public void FallOnGround()
	{
		if (this.damagerItem == null)
		{
			this.agent.Damage(this.agent);
			this.gc.audioHandler.Play(this.agent, "ChargeLand");
			return;
		}
		this.agent.Damage(this.damagerItem);
		this.gc.audioHandler.Play(this.agent, "SlipLand");
	}

	public void GetUpFromGround()
	{
		this.agent.tripped = false;
		if (this.agent.isPlayer > 0)
		{
			this.gc.playerControl.cantPressGameplayButtonsP[this.agent.isPlayer - 1] = 0;
		}
	}
}
