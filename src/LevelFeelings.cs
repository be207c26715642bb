/*
 * Chooses and runs the level-wide scenario held in gc.levelFeeling. StartLevelFeelings picks a
 * scenario on levels 3, 6, 9 and 12 when none is set. It also applies the immediate setup, such as
 * locking outside doors, spawning rioters or a Robot, or removing outdoor agents. A coroutine
 * started in Awake waits for startFeeling, then starts the clock countdown or repeating bomb
 * drops. Riot, HarmAtInterval and FindBombsExplode are later entry points, and the radiation blast
 * animates lighting while hurting agents outdoors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelFeelings : MonoBehaviour
{
	private GameController gc;
	
	public bool startFeeling;
	
	private void Awake()
	{
		gc = GameController.gameController;
		// The coroutine starts at once but only polls each frame until another caller sets
		// startFeeling to true.
		StartCoroutine(StartAfterNotification());
	}
	
	private IEnumerator StartAfterNotification()
	{
		while (!startFeeling)
		{
			yield return null;
		}
		// This runs once per coroutine. For DropBombs, DropBomb first fires 2 seconds later and
		// then repeats every 5 seconds.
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
		// A scenario already set is kept. Only an empty or null value is filled randomly, and on
		// level 3 the draw is repeated while it yields FindBombs.
		if (gc.sessionDataBig.curLevel == 3 || gc.sessionDataBig.curLevel == 6 || gc.sessionDataBig.curLevel == 9 || gc.sessionDataBig.curLevel == 12)
		{
			if (gc.levelFeeling == string.Empty || gc.levelFeeling == null)
			{
				bool chosen = false;
				while (!chosen)
				{
					gc.levelFeeling = gc.rnd.RandomSelect("LevelFeelings", "Scenarios");
					chosen = true;
					if (gc.sessionDataBig.curLevel == 3 && gc.levelFeeling == "FindBombs")
					{
						chosen = false;
					}
				}
			}
		}
		// The setup below runs for whatever levelFeeling holds, including a value set before this
		// call on any level.
		if (gc.levelFeeling == "Lockdown")
		{
			RemoveOutdoorAgents();
			for (int i = 0; i < gc.agentList.Count; i++)
			{
				Agent agent = gc.agentList[i];
				// Owned agents become property-protecting (0 becomes 2) and more vigilant (1
				// becomes 2). They also turn Friendly toward unowned indoor agents from their
				// starting chunk that they saw as Neutral or Annoyed.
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
			foreach (KeyValuePair<int, ObjectReal> entry in gc.objectRealDic)
			{
				ObjectReal objectReal = entry.Value;
				// Objects named Door are cast to Door, and only those flagged outsideDoor get
				// locked.
				if (objectReal.objectName == "Door")
				{
					Door door = (Door)objectReal;
					if (door.outsideDoor)
					{
						door.Lock();
					}
				}
			}
		}
		else if (gc.levelFeeling == "Riot")
		{
			// Spawns 35 rioters. Each spot is drawn again while it is the zero vector or lies
			// within 20 units of player one.
			for (int k = 0; k < 35; k++)
			{
				Vector2 spot = Vector2.zero;
				do
				{
					spot = gc.tileInfo.FindRandLocationGeneral();
				}
				while (spot == Vector2.zero || Vector2.Distance(spot, gc.playerAgent.tr.position) < 20f);
				string agentName = gc.rnd.RandomSelect("SlumsAgent", "Agents");
				Agent agent = gc.spawnerMain.SpawnAgent(spot, null, agentName);
				agent.movement.RotateToAngleTransform(UnityEngine.Random.Range(0, 360));
				agent.lowerItemChance = true;
				agent.rioter = true;
			}
			// Riot runs once, 0.1 seconds later, over every agent in agentList, including those
			// just spawned.
			Invoke("Riot", 0.1f);
		}
		else if (gc.levelFeeling == "Killer")
		{
			// Killer places a single Robot, drawn again until it is non-zero and at least 40 units
			// from player one.
			Vector2 spot = Vector2.zero;
			do
			{
				spot = gc.tileInfo.FindRandLocationGeneral();
			}
			while (spot == Vector2.zero || Vector2.Distance(spot, gc.playerAgent.tr.position) < 40f);
			gc.spawnerMain.SpawnAgent(spot, null, "Robot");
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
	
	public void RemoveOutdoorAgents()
	{
		// Non-player agents outdoors are collected for removal; those indoors instead lose every
		// interest whose object lies outdoors.
		List<Agent> outdoorAgents = new List<Agent>();
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent agent = gc.agentList[i];
			if (agent.isPlayer == 0)
			{
				if (!gc.tileInfo.IsIndoors(agent.tr.position))
				{
					outdoorAgents.Add(agent);
				}
				else
				{
					bool done = false;
					// The foreach restarts after each removal, so enumeration never continues over
					// a collection that has just changed.
					while (!done)
					{
						done = true;
						foreach (Interest interest in agent.interests)
						{
							if (!gc.tileInfo.IsIndoors(interest.playfieldObject.tr.position))
							{
								agent.interests.Remove(interest);
								done = false;
								break;
							}
						}
					}
				}
			}
		}
		// Destruction waits until the scan of gc.agentList is done. Each pass removes and destroys
		// the first remaining agent until the list is empty; an empty list passes once and exits.
		do
		{
			foreach (Agent agent2 in outdoorAgents)
			{
				outdoorAgents.Remove(agent2);
				agent2.DestroyMe();
				break;
			}
		}
		while (outdoorAgents.Count > 0);
	}
	
	public void Riot()
	{
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent agent = gc.agentList[i];
			// Only unowned, non-player, outdoor agents that are not Cops riot. Each becomes
			// Hateful at Relationships.hateLimit toward every other agent it rated Neutral,
			// Annoyed or Friendly. Slaves change no relations, and Hobos skip targets with
			// GenericAgentsAligned.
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
			// Every outdoor agent, rioter or not and including players, is set to always run.
			if (!gc.tileInfo.IsIndoors(agent.tr.position))
			{
				agent.alwaysRun = true;
			}
		}
	}
	
	public void SetupHarmAtInterval()
	{
		// Opaque white ambient sky is the baseline that HarmAtIntervalEffect tints away from and
		// returns to.
		RenderSettings.ambientSkyColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
	}
	
	public void HarmAtInterval()
	{
		StartCoroutine(HarmAtIntervalEffect());
	}
	
	/// <summary>
	/// Steps once per fixed update. Phase 0 adds 40 per step: 0, 40, …, 240, then 280 clamps to 255
	/// on the seventh step, when the blast hits. Phase 1 subtracts 6: 255 reaches 3 after 42 steps,
	/// the next step clamps to 0, and the loop ends.
	/// </summary>
	public IEnumerator HarmAtIntervalEffect()
	{
		tk2dSprite floorCover = GameObject.Find("FloorCover").GetComponent<tk2dSprite>();
		float myAlpha = 0f;
		byte coverAlpha = 0;
		byte skyFade = 0;
		gc.audioHandler.Play(gc.playerAgent, "RadiationBlast");
		int phase = 0;
		do
		{
			if (phase == 0)
			{
				myAlpha += 40f;
				if (myAlpha >= 255f)
				{
					myAlpha = 255f;
					phase++;
					for (int i = 0; i < gc.agentList.Count; i++)
					{
						Agent myAgent = gc.agentList[i];
						// Hits agents outdoors that have not finished the level and are not
						// ghosts. Once the game is over, disappeared agents are spared unless they
						// are object agents. Each hit agent loses 20 health with the cause
						// recorded.
						if (!gc.tileInfo.IsIndoors(myAgent.tr.position) && !myAgent.finishedLevel && !myAgent.ghost && (!gc.mainGUI.questNotification.gameIsOver || !myAgent.disappeared || myAgent.objectAgent))
						{
							myAgent.deathMethod = "RadiationBlast";
							myAgent.deathKiller = "Nature";
							myAgent.statusEffects.ChangeHealth(-20f);
						}
					}
				}
			}
			else if (phase == 1)
			{
				myAlpha -= 6f;
				if (myAlpha < 0f)
				{
					myAlpha = 0f;
				}
			}
			else
			{
				phase++;
			}
			// Floor-cover alpha is two thirds of myAlpha (255 gives 170). Red and blue drop by
			// myAlpha, so the sky is pure green at the peak, and ambient intensity rises to 1 +
			// 255/100 = 3.55.
			coverAlpha = (byte)(myAlpha / 1.5f);
			skyFade = (byte)myAlpha;
			floorCover.color = new Color32(9, byte.MaxValue, 33, coverAlpha);
			RenderSettings.ambientSkyColor = new Color32((byte)(byte.MaxValue - skyFade), byte.MaxValue, (byte)(byte.MaxValue - skyFade), byte.MaxValue);
			RenderSettings.ambientIntensity = 1f + myAlpha / 100f;
			yield return new WaitForFixedUpdate();
		}
		while (myAlpha != 0f);
	}
	
	public void DropBomb()
	{
		Agent agent;
		// In co-op a random player is picked, then a dead (not fake-dead) or ghost player is
		// swapped for the other. If both players are out, the second check wins and player one is
		// used.
		if (!gc.coopMode)
		{
			agent = gc.playerAgent;
		}
		else
		{
			int pick = gc.Choose(1, 2);
			if (pick == 1)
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
		// No bomb is dropped once player one has finished the level and, in co-op, player two has
		// as well.
		bool allFinished = false;
		if (gc.playerAgent.finishedLevel)
		{
			allFinished = true;
			if (gc.coopMode && !gc.playerAgent2.finishedLevel)
			{
				allFinished = false;
			}
		}
		if (!allFinished)
		{
			BombFalling bombFalling = gc.spawnerMain.SpawnBombFalling(gc.tileInfo.FindLocationNearLocation(agent.tr.position, agent, 0.32f, 3.84f, false, false), "Normal");
			StartCoroutine(bombFalling.DropBomb());
		}
	}
	
	/// <summary>
	/// Uses only player one's first quest. Each of its three targets that is non-null and still
	/// holds a BigBomb explodes, then the screen fade plays and 3D sounds are stopped.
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
