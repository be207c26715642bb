/*
 * Companion object linked to a Window; its Start makes it non-interactive, unclickable and
 * passable by bullets and melee, after base setup.
 */
using UnityEngine;

public class WindowHelper : ObjectReal
{
    public Window window;


    protected override void Start()
    {
        base.Start();

        notRealObject = true;
        interactable = false;
        mouseable = false;
        bulletsCanPass = true;
        meleeCanPass = true;
        noInterest = true;
    }
}
