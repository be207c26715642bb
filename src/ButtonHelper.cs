using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// One row button of a scrolling menu (ScrollingMenu keeps 100 of them and hands them out): a click
// pushes it on its menu, pointing at it shows its details.
public class ButtonHelper : MonoBehaviour, IPointerEnterHandler
{
	public Agent agent;
	public MainGUI mainGUI;
	public WorldSpaceGUI worldSpaceGUI;
	public ScrollingMenu scrollingMenu;
	public Button button;
	public Text myText;
	public int scrollingButtonNum;
	public string scrollingButtonType;
	[System.NonSerialized] public Unlock scrollingButtonUnlock;
	public bool scrollingHighlighted;
	public bool scrollingHighlighted2;
	public Sprite solidObjectButton;
	public Sprite solidObjectButtonSelected;

	void Awake()
	{
		button = GetComponent<Button>();
		myText = GetComponentInChildren<Text>(true);
		solidObjectButton = Resources.Load<Sprite>("SolidObjectButton");
		solidObjectButtonSelected = Resources.Load<Sprite>("SolidObjectButtonSelected");
		// A copy made by Instantiate starts with no listeners; each button wires its own click.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(PushedButton);
	}

	public void PushedButton()
	{
		if (scrollingMenu != null && scrollingMenu.canPressButtons)
		{
			scrollingMenu.PushedButton(this);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (scrollingMenu != null && scrollingButtonUnlock != null)
		{
			scrollingMenu.ShowDetails(this);
		}
	}
}
