using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the special level scenario in gc.levelFeeling: setup in StartLevelFeelings, timed effects
/// once startFeeling is set.
/// </summary>
public class LevelFeelings : MonoBehaviour
{
	private GameController gc;
	
	public bool startFeeling;
	
	private void Awake()
	{
		gc = GameController.gameController;
		StartCoroutine(StartAfterNotification());
	}
	
	/// <summary>
	/// Waits each frame until startFeeling is set, then starts the clock or the repeating bombs
	/// (first after 2 s, then every 5 s).
	/// </summary>
	private IEnumerator StartAfterNotification()
	{
		while (!startFeeling)
		{
			yield return null;
		}
		if (gc.levelFeeling == "HarmAtIntervals")
		{
			gc.clock.countingDown = true;
		}
		else if (gc.levelFeeling == "DropBombs")
		{
			InvokeRepeating("DropBomb", 2f, 5f);
		}
		else if (gc.levelFeeling == "FindBombs")
		{
			gc.clock.countingDown = true;
		}
	}
	
	public void StartLevelFeelings()
	{
		// A scenario is rolled only on levels 3, 6, 9 and 12, and only when none is already set;
		// elsewhere any preset value is used as is.
		if (gc.sessionDataBig.curLevel == 3 || gc.sessionDataBig.curLevel == 6 || gc.sessionDataBig.curLevel == 9 || gc.sessionDataBig.curLevel == 12)
		{
			if (gc.levelFeeling == string.Empty || gc.levelFeeling == null)
			{
				bool flag = false;
				while (!flag)
				{
					gc.levelFeeling = gc.rnd.RandomSelect("LevelFeelings", "Scenarios");
					flag = true;
					// FindBombs is re-rolled on level 3, so level 3 never gets it.
					if (gc.sessionDataBig.curLevel == 3 && gc.levelFeeling == "FindBombs")
					{
						flag = false;
					}
				}
			}
		}
		if (gc.levelFeeling == "Lockdown")
		{
			RemoveOutdoorAgents();
			for (int i = 0; i < gc.agentList.Count; i++)
			{
				Agent agent = gc.agentList[i];
				// Owned agents become property-protective and more vigilant, and befriend neutral
				// or annoyed unowned agents who start indoors in their chunk.
				if (agent.ownerID > 0)
				{
					if (agent.modProtectsProperty == 0)
					{
						agent.modProtectsProperty = 2;
					}
					if (agent.modVigilant == 1)
					{
						agent.modVigilant = 2;
					}
					for (int j = 0; j < gc.agentList.Count; j++)
					{
						Agent agent2 = gc.agentList[j];
						string rel = agent.relationships.GetRel(agent2);
						if (agent.startingChunk == agent2.startingChunk && gc.tileInfo.IsIndoors(agent2.tr.position) && agent2.ownerID == 0 && (rel == "Neutral" || rel == "Annoyed"))
						{
							agent.relationships.SetRel(agent2, "Friendly");
						}
					}
				}
			}
			// Only outside doors lock, so agents stay inside while indoor doors still work.
			foreach (KeyValuePair<int, ObjectReal> keyValuePair in gc.objectRealDic)
			{
				ObjectReal value = keyValuePair.Value;
				if (value.objectName == "Door")
				{
					Door door = (Door)value;
					if (door.outsideDoor)
					{
						door.Lock();
					}
				}
			}
		}
		else if (gc.levelFeeling == "Riot")
		{
			for (int k = 0; k < 35; k++)
			{
				Vector2 vector = Vector2.zero;
				do
				{
					vector = gc.tileInfo.FindRandLocationGeneral();
				}
				while (vector == Vector2.zero || Vector2.Distance(vector, gc.playerAgent.tr.position) < 20f);
				string agentName = gc.rnd.RandomSelect("SlumsAgent", "Agents");
				Agent agent3 = gc.spawnerMain.SpawnAgent(vector, null, agentName);
				agent3.movement.RotateToAngleTransform(UnityEngine.Random.Range(0, 360));
				agent3.lowerItemChance = true;
				agent3.rioter = true;
			}
			// Delayed 0.1 s so the 35 spawned rioters are in agentList when relationships are set.
			Invoke("Riot", 0.1f);
		}
		else if (gc.levelFeeling == "Killer")
		{
			Vector2 vector2 = Vector2.zero;
			do
			{
				vector2 = gc.tileInfo.FindRandLocationGeneral();
			}
			while (vector2 == Vector2.zero || Vector2.Distance(vector2, gc.playerAgent.tr.position) < 40f);
			gc.spawnerMain.SpawnAgent(vector2, null, "Robot");
		}
		else if (gc.levelFeeling == "HarmAtIntervals")
		{
			RemoveOutdoorAgents();
		}
		else if (gc.levelFeeling == "DropBombs")
		{
		}
		else if (gc.levelFeeling == "FindBombs")
		{
			gc.quests.oneQuest = "FindBombs";
		}
	}
	
	/// <summary>
	/// Deletes non-player agents that are outdoors, and strips outdoor interests from the ones
	/// indoors.
	/// </summary>
	public void RemoveOutdoorAgents()
	{
		List<Agent> list = new List<Agent>();
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent agent = gc.agentList[i];
			if (agent.isPlayer == 0)
			{
				if (!gc.tileInfo.IsIndoors(agent.tr.position))
				{
					list.Add(agent);
				}
				else
				{
					bool flag = false;
					// An interest is removed and the foreach restarted, because changing the list
					// inside foreach would throw.
					while (!flag)
					{
						flag = true;
						foreach (Interest interest in agent.interests)
						{
							if (!gc.tileInfo.IsIndoors(interest.playfieldObject.tr.position))
							{
								agent.interests.Remove(interest);
								flag = false;
								break;
							}
						}
					}
				}
			}
		}
		// Same pattern: remove one agent, break out of the enumerator, repeat. An empty list still
		// enters the loop once; the foreach then just does nothing.
		do
		{
			foreach (Agent agent2 in list)
			{
				list.Remove(agent2);
				agent2.DestroyMe();
				break;
			}
		}
		while (list.Count > 0);
	}
	
	public void Riot()
	{
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent agent = gc.agentList[i];
			// Unowned outdoor non-cops hate every neutral, annoyed or friendly agent; slaves never
			// change, and hobos spare agents with GenericAgentsAligned.
			if (agent.ownerID == 0 && agent.isPlayer == 0 && !gc.tileInfo.IsIndoors(agent.tr.position) && agent.agentName != "Cop")
			{
				for (int j = 0; j < gc.agentList.Count; j++)
				{
					Agent agent2 = gc.agentList[j];
					string rel = agent.relationships.GetRel(agent2);
					if (agent2 != agent)
					{
						if (rel == "Neutral" || rel == "Annoyed" || rel == "Friendly")
						{
							if (agent.agentName != "Slave" && (!agent2.statusEffects.hasStatusEffect("GenericAgentsAligned") || agent.agentName != "Hobo"))
							{
								agent.relationships.SetRel(agent2, "Hateful");
								agent.relationships.SetRelHate(agent2, Relationships.hateLimit);
							}
						}
					}
				}
				agent.rioter = true;
			}
			// Applies to every outdoor agent, including players and cops.
			if (!gc.tileInfo.IsIndoors(agent.tr.position))
			{
				agent.alwaysRun = true;
			}
		}
	}
	
	public void SetupHarmAtInterval()
	{
		RenderSettings.ambientSkyColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
	}
	
	public void HarmAtInterval()
	{
		StartCoroutine(HarmAtIntervalEffect());
	}
	
	/// <summary>
	/// Radiation flash: alpha rises by 40 per physics step to 255 (7 steps), deals 20 damage to
	/// outdoor agents once at the peak, then falls by 6 per step to 0 (about 43 steps).
	/// </summary>
	public IEnumerator HarmAtIntervalEffect()
	{
		tk2dSprite floorCover = GameObject.Find("FloorCover").GetComponent<tk2dSprite>();
		float myAlpha = 0f;
		byte myAlpha2 = 0;
		byte myAlpha3 = 0;
		gc.audioHandler.Play(gc.playerAgent, "RadiationBlast");
		int part2 = 0;
		do
		{
			if (part2 == 0)
			{
				myAlpha += 40f;
				if (myAlpha >= 255f)
				{
					myAlpha = 255f;
					part2++;
					for (int i = 0; i < gc.agentList.Count; i++)
					{
						Agent myAgent = gc.agentList[i];
						if (!gc.tileInfo.IsIndoors(myAgent.tr.position) && !myAgent.finishedLevel && !myAgent.ghost && (!gc.mainGUI.questNotification.gameIsOver || !myAgent.disappeared || myAgent.objectAgent))
						{
							myAgent.deathMethod = "RadiationBlast";
							myAgent.deathKiller = "Nature";
							myAgent.statusEffects.ChangeHealth(-20f);
						}
					}
				}
			}
			else if (part2 == 1)
			{
				myAlpha -= 6f;
				if (myAlpha < 0f)
				{
					myAlpha = 0f;
				}
			}
			else
			{
				part2++;
			}
			// Floor cover peaks at 255 / 1.5 = 170 alpha; the ambient red and blue drop to 0 at
			// the peak, giving a green tint, and intensity peaks at 3.55.
			myAlpha2 = (byte)(myAlpha / 1.5f);
			myAlpha3 = (byte)myAlpha;
			floorCover.color = new Color32(9, byte.MaxValue, 33, myAlpha2);
			RenderSettings.ambientSkyColor = new Color32((byte)(byte.MaxValue - myAlpha3), byte.MaxValue, (byte)(byte.MaxValue - myAlpha3), byte.MaxValue);
			RenderSettings.ambientIntensity = 1f + myAlpha / 100f;
			yield return new WaitForFixedUpdate();
		}
		while (myAlpha != 0f);
	}
	
	/// <summary>
	/// In co-op the target is picked at random, but a dead (not fake-dead) or ghost player is
	/// swapped for the other.
	/// </summary>
	public void DropBomb()
	{
		Agent agent;
		if (!gc.coopMode)
		{
			agent = gc.playerAgent;
		}
		else
		{
			int num = gc.Choose(1, 2);
			if (num == 1)
			{
				agent = gc.playerAgent;
			}
			else
			{
				agent = gc.playerAgent2;
			}
			if (gc.playerAgent.dead && !gc.playerAgent.fakeDead || gc.playerAgent.ghost)
			{
				agent = gc.playerAgent2;
			}
			if (gc.playerAgent2.dead && !gc.playerAgent2.fakeDead || gc.playerAgent2.ghost)
			{
				agent = gc.playerAgent;
			}
		}
		bool flag = false;
		// No bomb falls once the player, and in co-op both players, have finished the level.
		if (gc.playerAgent.finishedLevel)
		{
			flag = true;
			if (gc.coopMode && !gc.playerAgent2.finishedLevel)
			{
				flag = false;
			}
		}
		if (!flag)
		{
			// The bomb lands 0.32 to 3.84 units from the chosen player.
			BombFalling bombFalling = gc.spawnerMain.SpawnBombFalling(gc.tileInfo.FindLocationNearLocation(agent.tr.position, agent, 0.32f, 3.84f, false, false), "Normal");
			StartCoroutine(bombFalling.DropBomb());
		}
	}
	
	/// <summary>
	/// Explodes each of the first quest's three targets that still holds a BigBomb, then plays the
	/// full-screen fade and stops 3D sounds.
	/// </summary>
	public void FindBombsExplode()
	{
		if (gc.playerAgent.myQuests[0].questTarget1 != null)
		{
			if (gc.playerAgent.myQuests[0].questTarget1.objectInvDatabase.HasItem("BigBomb"))
			{
				gc.spawnerMain.SpawnExplosion(gc.playerAgent.myQuests[0].questTarget1, gc.playerAgent.myQuests[0].questTarget1.tr.position, "Ridiculous");
			}
		}
		if (gc.playerAgent.myQuests[0].questTarget2 != null)
		{
			if (gc.playerAgent.myQuests[0].questTarget2.objectInvDatabase.HasItem("BigBomb"))
			{
				gc.spawnerMain.SpawnExplosion(gc.playerAgent.myQuests[0].questTarget2, gc.playerAgent.myQuests[0].questTarget2.tr.position, "Ridiculous");
			}
		}
		if (gc.playerAgent.myQuests[0].questTarget3 != null)
		{
			if (gc.playerAgent.myQuests[0].questTarget3.objectInvDatabase.HasItem("BigBomb"))
			{
				gc.spawnerMain.SpawnExplosion(gc.playerAgent.myQuests[0].questTarget3, gc.playerAgent.myQuests[0].questTarget3.tr.position, "Ridiculous");
			}
		}
		gc.mainGUI.fader2.GetComponent<Animator>().Play("GiantExplosionFade");
		gc.audioHandler.stopThreeDSounds = true;
	}
}
