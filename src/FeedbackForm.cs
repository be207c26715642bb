/*
 * Sends a player's feedback message as an HTTP GET request and reports the outcome. JustOpened
 * must run first, because it finds the name, email and status fields and the buttons that
 * submitForm and updateStatus use. SubmitFeedback starts the submitForm coroutine. The coroutine
 * disables both buttons, builds the request, waits for it and stores a SendResult, which
 * updateStatus turns into a status message while re-enabling buttons.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Security.Cryptography;
using System;

public class FeedbackForm : MonoBehaviour
{
    GameController gc;
    public GameObject mainMenu;

    private InputField feedbackName;
    private InputField feedbackEmail;
    public InputField feedbackText;
    public Button sendButton;
    public Button closeButton;
    private Text feedbackStatus;

    bool sent = false;
    SendResult uploadReturn;

    // Use this for initialization
    void Awake()
    {
        gc = GameController.gameController;    
    }

    void Start()
    {
    }

    public void JustOpened()
    {
        feedbackStatus = transform.FindChild("FeedbackStatus").GetComponent<Text>();
        feedbackName = transform.Find("FeedbackName").GetComponent<InputField>();
        feedbackEmail = transform.Find("FeedbackEmail").GetComponent<InputField>();
        feedbackText = transform.Find("FeedbackInput").GetComponent<InputField>();
        sendButton = transform.Find("FeedbackSendButton").GetComponent<Button>();
        closeButton = transform.Find("FeedbackCloseButton").GetComponent<Button>();

        sendButton.interactable = true;
        feedbackStatus.text = string.Empty;
    }

    public void SubmitFeedback()
    {
        StartCoroutine(submitForm());
    }

    /// <summary>
    /// True while a submission coroutine runs, from its start until the status has been shown.
    /// </summary>
    public bool isRunning = false;
    IEnumerator submitForm()
    {
        bool error = false;
        isRunning = true;
        sendButton.interactable = false;
        closeButton.interactable = false;
        // An empty message skips the request and goes straight to the FIELDS_EMPTY status.
        if (string.IsNullOrEmpty(feedbackText.text))
        {
            uploadReturn = SendResult.FIELDS_EMPTY;
            error = true;
        }

        if (!error)
        {
            string hash = MailUtils.getMD5(("user@user.com" + "Feedback" + "YOUR_SECRET_KEY"));

            string myName = "User";
            string myEmail = "user@user.com";

            string randLetters = string.Empty;
            for (int i = 0; i < 6; i++ )
            {
                int letNum = UnityEngine.Random.Range(0,26);
                char let = (char)('a' + letNum);
                randLetters += let;
            }

            string subj = "Feedback";
            
            // The message parameter packs the typed name, the typed email, the game version and
            // date, and the text on separate lines, URL-escaped. The email and name parameters
            // carry the fixed values set above.
            string url = "http://feedback.example/MailScript.php?message=" + WWW.EscapeURL(feedbackName.text + "\n"
                + feedbackEmail.text + "\n\n" + gc.version + " - " + gc.versionDate + "\n\n" + feedbackText.text) +
                "&subject=" + WWW.EscapeURL(subj) + "&email=" + myEmail +
                 "&name=" + myName + "&hash=" + hash;
            WWW www = new WWW(url);
            // Suspends until the request completes; a non-empty error string counts as a failure
            // and is reported as OTHER.
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
                uploadReturn = SendResult.OTHER;
            }
            else
            {
                uploadReturn = SendResult.SUCCESSFUL;
            }
        }
        updateStatus();
        isRunning = false;
    }

    /// <summary>
    /// Maps the stored result to a status text. On success the message is cleared and only the
    /// close button comes back, so Send stays off until JustOpened runs again. Every other result
    /// re-enables both buttons.
    /// </summary>
    void updateStatus()
    {
        switch (uploadReturn)
        {
            case SendResult.SUCCESSFUL:
                feedbackStatus.text = "Successfully sent";
                closeButton.interactable = true;
                feedbackText.text = string.Empty;
                break;
            case SendResult.INVALID_EMAIL:
                feedbackStatus.text = "Invalid E-Mail";
                sendButton.interactable = true;
                closeButton.interactable = true;
                break;
            case SendResult.CAPTCHA_NOT_MATCH:
                feedbackStatus.text = "Captcha does not match";
                sendButton.interactable = true;
                closeButton.interactable = true;
                break;
            case SendResult.FIELDS_EMPTY:
                feedbackStatus.text = "Message field must be filled in";
                closeButton.interactable = true;
                sendButton.interactable = true;
                break;
            default:
                feedbackStatus.text = "An error has occurred";
                sendButton.interactable = true;
                closeButton.interactable = true;
                break;
        }
    }

    const string allowedChars = "ABCDEFGHJKLMNOPQRSTUVWXYZ0123456789";
    const string secretKey = "YOUR_SECRET_KEY";
    const string mailScriptURL = "http://feedback.example/MailScript.php";
}        
