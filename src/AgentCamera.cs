using UnityEngine;

// The camera that shows a player agent: on the agent's "AgentCamera" child, it holds the screen camera
// (actualCamera, made for a player at its start) a little behind the playfield. fastLerpTime asks for
// a snap to the agent after a jump (a teleport) instead of catching up smoothly.
public class AgentCamera : MonoBehaviour
{
	public Agent agent;
	public ActualCamera actualCamera;
	public Camera originalCamera;
	public int fastLerpTime;
	public float lerpSpeed = 0.25f;
	public float cameraZ = -10f;

	void Awake ()
	{
		agent = GetComponentInParent<Agent> ();
	}

	void Start ()
	{
		if (actualCamera == null)
			actualCamera = GetComponentInChildren<ActualCamera> (true);
		if (actualCamera == null && agent != null && agent.isPlayer > 0) {
			GameObject cameraGo = new GameObject ("ActualCamera");
			cameraGo.transform.SetParent (transform);
			cameraGo.transform.localPosition = new Vector3 (0f, 0f, cameraZ);
			cameraGo.AddComponent<Camera> ();
			actualCamera = cameraGo.AddComponent<ActualCamera> ();
		}
		if (actualCamera != null && originalCamera == null)
			originalCamera = actualCamera.ScreenCamera;
	}

	// The camera catches up with the agent's move each frame, or snaps to it when asked.
	void LateUpdate ()
	{
		if (actualCamera == null || agent == null)
			return;
		Transform camTr = actualCamera.transform;
		Vector3 wanted = new Vector3 (agent.tr.position.x, agent.tr.position.y, agent.tr.position.z + cameraZ);
		if (fastLerpTime > 0) {
			fastLerpTime--;
			camTr.position = wanted;
		} else {
			camTr.position = Vector3.Lerp (camTr.position, wanted, lerpSpeed);
		}
	}
}
