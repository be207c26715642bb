/*
 * A wall arcade machine that only does something when hacked remotely. Direct Interact ends at
 * once. InteractFar runs a two-second hack and then shows the IncreaseVolume button. Pressing it
 * starts the HighVolume coroutine, which sends four attracting, distracting noises one second
 * apart from the front of the cabinet and then clears the state indicator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArcadeGame : ObjectReal
{
	/// <summary>
	/// True while HighVolume runs; it hides the IncreaseVolume button so the burst can't be
	/// stacked.
	/// </summary>
	private bool isHighVolume;

	protected override void Awake()
	{
		base.Awake();
		shiftTowardWalls = true;
		faceAwayFromWalls = true;
		fourDirection = true;
		damageThreshold = 30;
		interactable = false;
		hackable = true;
		pickUppable = true;
		customShadow = true;
	}

	public override void InteractFar(Agent agent)
	{
		base.InteractFar(agent);
		if (!isBroken())
		{
			StartCoroutine(Operating(interactingAgent, interactingAgent.interactingUsingItem, 2f, false, "Hacking"));
		}
	}

	public override void FinishedOperating()
	{
		if (interactingAgent.interactionHelper.interactingFar)
		{
			ShowObjectButtons();
		}
	}

	public override void DetermineButtons()
	{
		base.DetermineButtons();
		if (!isHighVolume)
		{
			buttons.Add("IncreaseVolume");
		}
	}

	public override void PressedButton(string buttonText)
	{
		base.PressedButton(buttonText);
		switch (buttonText)
		{
			case "IncreaseVolume":
				StartCoroutine(HighVolume());
				gc.spawnerMain.SpawnStateIndicator(this, "HighVolumeRepeating");
				StopInteraction();
				break;
			default:
				StopInteraction();
				break;
		}
	}

	private IEnumerator HighVolume()
	{
		isHighVolume = true;
		var noiseVolume = 3f;
		// Four passes, one per second, give about four seconds of noise.
		for (int i = 0; i < 4; i++)
		{
			// A broken or destroyed machine skips the noise but still waits, so the flag is reset
			// at the usual time.
			if (functional && !destroyed)
			{
				var offsetX = 0f;
				var offsetY = 0f;
				// Moves the noise 0.32 units toward the facing side; an unknown direction leaves
				// it centred.
				switch (direction)
				{
					case "N":
						offsetY = 0.32f;
						break;
					case "S":
						offsetY = -0.32f;
						break;
					case "E":
						offsetX = 0.32f;
						break;
					case "W":
						offsetX = -0.32f;
						break;
				}
				var myNoise = gc.spawnerMain.SpawnNoise(new Vector3(tr.position.x + offsetX, tr.position.y + offsetY, tr.position.z), noiseVolume, this, "Attract");
				myNoise.distraction = true;
			}
			yield return new WaitForSeconds(1f);
		}
		if (stateIndicator != null)
		{
			stateIndicator.StateIndicatorOff();
		}
		isHighVolume = false;
	}

	public override void Interact(Agent agent)
	{
		base.Interact(agent);
		StopInteraction();
	}

	public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
	{
		base.DamagedObject(damagerObject, damageAmount);
		if (damageAmount >= damageThreshold)
		{
			DestroyMe(damagerObject);
		}
	}
}
