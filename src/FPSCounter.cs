/*
 * Measures frames per second over quarter-second windows and shows the whole-number figure in a
 * Text component when the game's showFPS setting is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{

    GameController gc;
    float updateRate = 4f;  // 4 updates per sec.
    float frameCount = 0;
    float dt = 0;
    float fps = 0;
    Text myText;

    public int myFPS;

    // Use this for initialization
    void Start()
    {
        gc = GameController.gameController;
        myText = GetComponent<Text>();

        if(!gc.showFPS)
        {
            myText.text = string.Empty;
        }
    }

    // Update is called once per frame
    void Update()
    {
        frameCount++;
        dt += Time.deltaTime;

        if (dt > 1.0f / updateRate)
        {
            fps = frameCount / dt;
            frameCount = 0;
            // Subtracting one window keeps the overshoot: 16 frames in 0.26 s gives 61.5 fps,
            // shown as 61, with 0.01 s carried into the next window.
            dt -= 1.0f / updateRate;
        }

        myFPS = (int)fps;

        if(gc.showFPS)
        {
            myText.text = myFPS + "";
        }
    }
}
