using UnityEngine;

// The agent's body on its first child: the body sprite, the arms, the items drawn in hand (heldItem for
// melee weapons, heldItem2 for other held things, heldItemWB for whole-body mode) and the skin colour.
// The body sprite is redrawn when the agent turns (prevDir is what it last drew; clearing it forces a
// redraw).
public class AgentHitbox : MonoBehaviour
{
	public Agent agent;
	public tk2dSprite bodySprite;
	public GameObject arm1;
	public GameObject arm2;
	public tk2dSprite heldItem;
	public tk2dSprite heldItem2;
	public tk2dSprite heldItemWB;
	public Renderer heldItemRenderer;
	public Renderer heldItem2Renderer;
	public Renderer heldItemWBRenderer;
	public Transform heldItemTR;
	public Transform heldItem2TR;
	public string prevDir = string.Empty;
	public Color skinColor = Color.white;
	public int wholeBodyMode;

	void Awake ()
	{
		agent = transform.parent != null ? transform.parent.GetComponent<Agent> () : null;
		bodySprite = GetComponent<tk2dSprite> ();
	}

	void LateUpdate ()
	{
		if (agent == null)
			return;
		string dir = agent.dead ? "Dead" : agent.playerDir;
		if (dir == prevDir)
			return;
		prevDir = dir;
		if (bodySprite != null)
			bodySprite.SetSprite (agent.agentName + dir);
		RefreshWholeBodyItem ();
	}

	// Has the body and the whole-body held item redrawn on the next frame.
	public void SetWBSprites ()
	{
		prevDir = string.Empty;
	}

	// The whole-body held item shows the equipped melee weapon, only in whole-body mode while a real
	// weapon (not the fist) is held.
	void RefreshWholeBodyItem ()
	{
		if (heldItemWB == null || agent == null || agent.inventory == null)
			return;
		InvItem weapon = agent.inventory.equippedWeapon;
		bool show = wholeBodyMode == 1 && !agent.dead && weapon != null && weapon.invItemName != "Fist" && weapon.itemType == "WeaponMelee";
		if (show)
			heldItemWB.SetSprite (weapon.invItemName);
		if (heldItemWBRenderer != null)
			heldItemWBRenderer.enabled = show;
	}
}
