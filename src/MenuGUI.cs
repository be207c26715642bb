using UnityEngine;

// The pause menu of a player's GUI (mainGUI.menuGUI): while it is open (onMenu) attacks are blocked.
public class MenuGUI : MonoBehaviour
{
	GameController gc;

	public MainGUI mainGUI;
	public bool onMenu;

	void Awake()
	{
		gc = GameController.gameController;
		if (mainGUI == null)
		{
			mainGUI = GetComponentInParent<MainGUI>();
		}
	}

	public void OpenMenu()
	{
		onMenu = true;
		gameObject.SetActive(true);
	}

	public void CloseMenu()
	{
		onMenu = false;
		gameObject.SetActive(false);
	}
}
