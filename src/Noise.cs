using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sound in the world. While enabled it is registered in gc.noiseDic and
/// gc.noiseList under noiseID; when timeLeft runs out it leaves them and goes back to the pool.
/// On its first frame (once its maker has marked it a distraction or a rap) everyone within its
/// reach, three tiles for each unit of volume, hears it (Brain.HearNoise).
/// </summary>
public class Noise : MonoBehaviour
{
	GameController gc;
	public Transform tr;
	public int noiseID;
	public static int noiseCount;

	public PlayfieldObject playfieldObject;
	public string type = "Normal";
	public string type2;
	public float volume;
	public Agent causer;
	public float timeLeft = 0.2f;
	public bool distraction;
	public bool bulletMadeNoise;
	public bool registered;
	bool heard;
	const float reachPerVolume = 1.92f;

	void Awake()
	{
		gc = GameController.gameController;
		tr = transform;
		if (gameObject.tag == "Untagged" || string.IsNullOrEmpty(gameObject.tag))
			gameObject.tag = "Noise";
	}

	void OnEnable()
	{
		Register();
	}

	void OnDisable()
	{
		Unregister();
	}

	void OnDestroy()
	{
		Unregister();
	}

	void Register()
	{
		if (registered || gc == null)
			return;
		noiseID = noiseCount++;
		gc.noiseDic[noiseID] = this;
		gc.noiseList.Add(this);
		registered = true;
	}

	void Unregister()
	{
		if (!registered || gc == null)
			return;
		gc.noiseDic.Remove(noiseID);
		gc.noiseList.Remove(this);
		registered = false;
	}

	/// <summary>
	/// Gives a spawned noise its place, volume, source, type and the agent who caused it. Knocks and raps
	/// on doors and windows last until answered or 5 seconds, attractions 1 second, and other
	/// noises a moment.
	/// </summary>
	public void SetupNoise(Vector3 position, float noiseVolume, PlayfieldObject source, string noiseType, Agent causerAgent, bool fromBullet)
	{
		Register();
		tr.position = position;
		volume = noiseVolume;
		causer = causerAgent;
		heard = false;
		playfieldObject = source;
		type = string.IsNullOrEmpty(noiseType) ? "Normal" : noiseType;
		type2 = null;
		bulletMadeNoise = fromBullet;
		distraction = false;
		if (type == "DoorHelper" || type == "WindowHelper")
			timeLeft = 5f;
		else if (type == "Attract")
			timeLeft = 1f;
		else
			timeLeft = 0.2f;
	}

	void Update()
	{
		if (!heard)
		{
			heard = true;
			float reach = volume * reachPerVolume;
			foreach (Agent agent in new List<Agent>(gc.agentList))
			{
				if (agent != null && agent.brain != null && Vector2.Distance(agent.tr.position, tr.position) <= reach)
					agent.brain.HearNoise(this);
			}
		}
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f)
			DestroyMe();
	}

	public void DestroyMe()
	{
		Unregister();
		gameObject.Recycle();
	}
}
