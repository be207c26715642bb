using UnityEngine;

// The camera that draws a player's screen (ScreenCamera), held by the player's AgentCamera; screen
// points (the pointer) turn into playfield points through it.
public class ActualCamera : MonoBehaviour
{
	public Camera ScreenCamera;

	void Awake ()
	{
		if (ScreenCamera == null)
			ScreenCamera = GetComponent<Camera> ();
	}
}
