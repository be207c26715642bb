/*
 * Plays the menu-move sound, attributed to the player agent, whenever the pointer enters this UI
 * element; leaving it does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FollowButtonHelper : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
{
    public GameController gc;

    // Use this for initialization
    void Awake()
    {
        gc = GameController.gameController;
    }

    public void OnPointerEnter(PointerEventData data)
    {
        gc.audioHandler.Play(gc.playerAgent, "MenuMove");
    }

    public void OnPointerExit(PointerEventData data)
    {
    }
}
