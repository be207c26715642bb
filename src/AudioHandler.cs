/*
 * Play records each sound as a SoundHelper in the shared gc.soundHelperList and points the
 * object's AudioSource at a cached clip. For a looping clip it reuses the live helper for the same
 * object and clip, so that loop is never doubled. Update walks the list every frame: it drops
 * helpers whose object is destroyed, lowers a fading helper's volume until it ends, and ends a
 * one-shot after soundLength seconds. Stop, Fade and StopAllSounds only mark or end helpers, and
 * End is the one place a helper leaves the list.
 */
using System.Collections.Generic;
using UnityEngine;

// Plays the game's sounds on the objects that make them. Nothing is heard here: each sound sets a
// placeholder clip on the object's AudioSource and is kept in gc.soundHelperList while it plays.
// Loops ("...Loop", "...Persist", "...Fire" of spewers and flamethrowers) play until stopped or faded.
public class AudioHandler : MonoBehaviour
{
	public GameController gc;
	public bool stopThreeDSounds;
	public float soundLength = 1f;
	public float fadeLength = 0.3f;
	Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	private void Awake()
	{
		gc = GameController.gameController;
	}

	AudioClip GetClip(string clipName)
	{
		AudioClip clip;
		// Clips are made on first request and kept by name, so each name maps to one AudioClip for
		// the run.
		if (!clips.TryGetValue(clipName, out clip))
		{
			clip = new AudioClip();
			clip.name = clipName;
			clips[clipName] = clip;
		}
		return clip;
	}

	static bool IsLoop(string clipName)
	{
		return clipName.EndsWith("Loop") || clipName.EndsWith("Persist") || clipName == "FlamethrowerFire" || clipName == "GhostGibberFire" || clipName == "FireSpewerFire" || clipName == "Operating" || clipName == "OperatingArrest";
	}

	SoundHelper Find(PlayfieldObject myObject, string clipName)
	{
		foreach (SoundHelper helper in gc.soundHelperList)
		{
			// A helper with fadeTime at or above zero is already dying away, so it is passed over:
			// IsPlaying reports false for it and Play starts a new helper.
			if (helper.playfieldObject == myObject && helper.clipName == clipName && helper.fadeTime < 0f)
				return helper;
		}
		return null;
	}

	public void Play(PlayfieldObject myObject, string clipName)
	{
		if (myObject == null || string.IsNullOrEmpty(clipName))
			return;
		// Once a level is over, only the players' own sounds still play.
		if (stopThreeDSounds && !(myObject is Agent && ((Agent)myObject).isPlayer > 0))
			return;
		bool looping = IsLoop(clipName);
		SoundHelper helper = looping ? Find(myObject, clipName) : null;
		if (helper == null)
		{
			helper = new SoundHelper();
			helper.clipName = clipName;
			helper.playfieldObject = myObject;
			helper.looping = looping;
			gc.soundHelperList.Add(helper);
		}
		helper.clipTicks = 0;
		helper.timeLeft = soundLength;
		helper.audioSource = myObject.audioSource;
		if (helper.audioSource != null)
		{
			helper.audioSource.clip = GetClip(clipName);
			helper.audioSource.volume = gc.SFXVolume;
			helper.audioSource.Play();
		}
	}

	public bool IsPlaying(PlayfieldObject myObject, string clipName)
	{
		return Find(myObject, clipName) != null;
	}

	public void Stop(PlayfieldObject myObject, string clipName)
	{
		// Walks backward because End removes entries from the list being walked.
		for (int i = gc.soundHelperList.Count - 1; i >= 0; i--)
		{
			SoundHelper helper = gc.soundHelperList[i];
			if (helper.playfieldObject == myObject && helper.clipName == clipName)
				End(helper);
		}
	}

	// The sound dies away over a moment instead of stopping at once.
	public void Fade(PlayfieldObject myObject, string clipName)
	{
		SoundHelper helper = Find(myObject, clipName);
		if (helper != null)
			helper.fadeTime = fadeLength;
	}

	public void StopAllSounds()
	{
		for (int i = gc.soundHelperList.Count - 1; i >= 0; i--)
			End(gc.soundHelperList[i]);
	}

	void End(SoundHelper helper)
	{
		gc.soundHelperList.Remove(helper);
		// A later Play on the same object may have swapped in another clip, so only a source still
		// holding this helper's clip is stopped.
		if (helper.audioSource != null && helper.audioSource.clip != null && helper.audioSource.clip.name == helper.clipName)
			helper.audioSource.Stop();
	}

	private void Update()
	{
		for (int i = gc.soundHelperList.Count - 1; i >= 0; i--)
		{
			SoundHelper helper = gc.soundHelperList[i];
			helper.clipTicks++;
			if (helper.playfieldObject == null)
			{
				End(helper);
				continue;
			}
			if (helper.fadeTime >= 0f)
			{
				helper.fadeTime -= Time.deltaTime;
				if (helper.audioSource != null)
					helper.audioSource.volume = Mathf.Max(0f, helper.fadeTime / fadeLength) * gc.SFXVolume;
				if (helper.fadeTime <= 0f)
					End(helper);
			}
			else if (!helper.looping)
			{
				// Loops skip this timer, so they run until stopped, faded or their object is gone.
				helper.timeLeft -= Time.deltaTime;
				if (helper.timeLeft <= 0f)
					End(helper);
			}
		}
	}
}
