using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// One of the buttons that WorldSpaceGUI shows for the object being interacted with: the pointer over
// it tells the object (EnteredButton), which may write the lines of the player's tooltip; the
// tooltip is shown while it has something to say, and goes with the buttons.
public class ObjectButton : MonoBehaviour, IPointerEnterHandler
{
	public PlayfieldObject myObject;
	public string buttonName;
	public InvInterface invInterface;

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (myObject == null || myObject.interactingAgent == null)
			return;
		invInterface = myObject.interactingAgent.mainGUI.invInterface;
		GameObject[] tooltips = { invInterface.tooltip, invInterface.tooltipWorldSpace };
		foreach (GameObject tooltip in tooltips)
			foreach (Text line in tooltip.GetComponentsInChildren<Text>(true))
				line.text = string.Empty;
		myObject.EnteredButton(buttonName);
		foreach (GameObject tooltip in tooltips)
		{
			bool said = false;
			foreach (Text line in tooltip.GetComponentsInChildren<Text>(true))
				said |= line.text != string.Empty;
			tooltip.SetActive(said);
		}
	}

	void OnDisable()
	{
		if (invInterface != null)
		{
			invInterface.tooltip.SetActive(false);
			invInterface.tooltipWorldSpace.SetActive(false);
		}
	}
}
