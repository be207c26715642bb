using UnityEngine;

// The pause menu of a player's GUI (mainGUI.menuGUI): while it is open (onMenu) the game is paused
// and attacks are blocked; closing it gives time back its chosen speed. Its Feedback button shows the
// feedback form in its place, and the form's Back button shows the menu again.
public class MenuGUI : MonoBehaviour
{
	GameController gc;

	public MainGUI mainGUI;
	public bool onMenu;
	public FeedbackForm feedbackForm;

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
		gc.mainTimeScale = 0f;
	}

	public void CloseMenu()
	{
		onMenu = false;
		gameObject.SetActive(false);
		feedbackForm.gameObject.SetActive(false);
		gc.mainTimeScale = gc.selectedTimeScale;
	}

	public void OpenFeedbackForm()
	{
		gameObject.SetActive(false);
		feedbackForm.gameObject.SetActive(true);
		feedbackForm.JustOpened();
	}

	public void CloseFeedbackForm()
	{
		feedbackForm.gameObject.SetActive(false);
		gameObject.SetActive(true);
	}
}
