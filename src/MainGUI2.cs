using UnityEngine;

// Player 2's screen GUI in co-op: the same screens as player 1's MainGUI (its own quest sheet, menus
// and inventory), with player 2's HUD (gc.nonClickableGUI2).
public class MainGUI2 : MainGUI
{
}
