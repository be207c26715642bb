using UnityEngine;

// A sound being played: which clip, on which object, whether it loops, and how many frames it has played.
public class SoundHelper
{
	public string clipName;
	public int clipTicks;
	public float timeLeft;
	public bool looping;
	public PlayfieldObject playfieldObject;
	public AudioSource audioSource;
	public float fadeTime = -1f;
}
