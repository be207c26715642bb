using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sound in the world that agents can hear. While enabled it is registered in gc.noiseDic and
/// gc.noiseList under noiseID; when timeLeft runs out it leaves them and goes back to the pool.
/// Agents within volume * hearingRange of it (not deafened) are listed in heardBy.
/// </summary>
public class Noise : MonoBehaviour
{
	GameController gc;
	public Transform tr;
	public int noiseID;
	public static int noiseCount;

	public PlayfieldObject playfieldObject;
	public Agent agent;
	public string type = "Normal";
	public string type2;
	public float volume = 1f;
	public float timeLeft = 0.2f;
	public bool distraction;
	public bool bulletMadeNoise;
	public bool registered;

	public const float hearingRange = 2.56f;
	public List<Agent> heardBy = new List<Agent>();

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
	/// Gives a spawned noise its place, loudness, source, type and causing agent. Knocks and raps
	/// on doors and windows last until answered or 5 seconds, attractions 1 second, and other
	/// noises a moment.
	/// </summary>
	public void SetupNoise(Vector3 position, float noiseVolume, PlayfieldObject source, string noiseType, Agent causerAgent, bool fromBullet)
	{
		Register();
		tr.position = position;
		volume = noiseVolume;
		playfieldObject = source;
		type = string.IsNullOrEmpty(noiseType) ? "Normal" : noiseType;
		type2 = null;
		agent = causerAgent;
		bulletMadeNoise = fromBullet;
		distraction = false;
		if (type == "DoorHelper" || type == "WindowHelper")
			timeLeft = 5f;
		else if (type == "Attract")
			timeLeft = 1f;
		else
			timeLeft = 0.2f;
		FindListeners();
	}

	public void FindListeners()
	{
		heardBy.Clear();
		if (gc == null || gc.agentList == null)
			return;
		for (int i = 0; i < gc.agentList.Count; i++)
		{
			Agent listener = gc.agentList[i];
			if (CanHear(listener))
				heardBy.Add(listener);
		}
	}

	public bool CanHear(Agent listener)
	{
		if (listener == null || listener == agent || listener.dead || listener.statusEffects == null)
			return false;
		if (listener.statusEffects.hasStatusEffect("HearingBlocked"))
			return false;
		float range = Mathf.Max(volume, 0.25f) * hearingRange;
		if (listener.statusEffects.hasTrait("BadHearing"))
			range *= 0.5f;
		return Vector2.Distance(listener.transform.position, tr.position) <= range;
	}

	void Update()
	{
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f)
			DestroyMe();
	}

	public void DestroyMe()
	{
		Unregister();
		heardBy.Clear();
		gameObject.Recycle();
	}
}
