using UnityEngine;
using UnityEngine.UI;

// The bar over an agent that shrinks while it operates something (Operating shows go, scales dTr and
// names the task in myText); it hides itself when the agent stops operating.
public class OperatingBar : MonoBehaviour
{
	public Agent agent;
	public GameObject go;
	public Transform dTr;
	public Text myText;
	public Vector3 offset = new Vector3 (0f, 0.8f, 0f);

	void Awake ()
	{
		go = gameObject;
		agent = GetComponentInParent<Agent> ();
		if (dTr == null) {
			Transform bar = transform.FindChild ("Bar");
			if (bar == null) {
				bar = new GameObject ("Bar").transform;
				bar.SetParent (transform);
				bar.localPosition = Vector3.zero;
			}
			dTr = bar;
		}
		if (myText == null) {
			myText = GetComponentInChildren<Text> (true);
			if (myText == null) {
				GameObject textGo = new GameObject ("OperatingText");
				textGo.transform.SetParent (transform);
				textGo.transform.localPosition = Vector3.zero;
				myText = textGo.AddComponent<Text> ();
			}
		}
		go.SetActive (false);
	}

	void LateUpdate ()
	{
		if (agent == null)
			return;
		if (!agent.isOperating) {
			dTr.localScale = Vector3.one;
			go.SetActive (false);
			return;
		}
		transform.position = agent.transform.position + offset;
	}
}
