/*
 * Holds no-argument hooks for the fader's screen transitions. FadedOut stops all audio, starts the
 * level-end tip, plays the FadedOut animation state and restores the main time scale to 1. The
 * other hooks skip a cinematic or make the player agent kill itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fader : MonoBehaviour
{
    GameController gc;
    public Image myImage;

    // Use this for initialization
    void Start()
    {
        gc = GameController.gameController;
        myImage = GetComponent<Image>();
    }

    public void FadedOut()
    {
        gc.audioHandler.StopAllSounds();
        StartCoroutine(gc.mainGUI.proTip.SetProTipLevelEnd());
        gc.mainGUI.fader.GetComponent<Animator>().Play("FadedOut");
        gc.mainTimeScale = 1f;
    }

    public void SkipCinematic()
    {
        gc.cinematics.SkipCinematic();
    }

    public void Exploded()
    {
        gc.playerAgent.Suicide();
    }
}
