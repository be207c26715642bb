/*
 * Drives a side panel of sliding text rows for one agent, listing its timed status effects or, on
 * a panel named TraitDisplay, its traits. Start works out the panel's positions and row spacing
 * from the player number and panel name, then refreshes the text one frame later. AddDisplayPiece
 * spawns a row at its start X, and Update slides it to its resting X. RemoveDisplayPiece only
 * flags a row as done; Update then slides it back and DestroyDisplayPiece recycles it. Update also
 * moves the panel aside while the inventory is open and hides it behind other screens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// One text row on the panel. It holds either a status effect or a trait, as flagged by isTrait.
/// </summary>
[System.Serializable]
public class StatusEffectDisplayPiece
{

    public GameObject go;
    public StatusEffect statusEffect;
    public Trait trait;
	public Text myText;
    public Transform tr;
    /// <summary>
    /// Set by RemoveDisplayPiece; Update then moves the row back toward its start X and recycles
    /// it.
    /// </summary>
    public bool isDone;
    public bool isTrait;

}

public class StatusEffectDisplay : MonoBehaviour
{
    GameController gc;
	public Transform tr;
    public GameObject go;
	public CanvasGroup canvasGroup;
    public Text statusEffectText;
    public Text countText;
	public Agent agent;

	public StatusEffects statusEffects;

	public List<StatusEffectDisplayPiece> textPieces = new List<StatusEffectDisplayPiece>();

    /// <summary>
    /// The panel's resting position and the shifted position it uses while the inventory is open.
    /// </summary>
    public Vector3 originalPosition;
    public Vector3 modPosition;
    /// <summary>
    /// pieceXPosition is the row X where a piece spawns and leaves, and pieceXPosition2 is where it
    /// rests.
    /// </summary>
    public float pieceXPosition;
    public float pieceXPosition2;
    /// <summary>
    /// A row's Y is pieceYPosition plus (index + 1) times the negative of pieceYSeparation.
    /// </summary>
    public float pieceYPosition;
    public float pieceYSeparation;

	// Use this for initialization
	void Start()
    {
        gc = GameController.gameController;
        tr = transform;
        go = gameObject;
        canvasGroup = GetComponent<CanvasGroup>();
        statusEffectText = transform.GetChild(0).GetComponent<Text>();

        // Needs a NonClickableGUI parent whose agent carries a StatusEffects component.
        agent = transform.GetComponentInParent<NonClickableGUI>().agent;
		statusEffects = agent.GetComponent<StatusEffects>();

        //Positions
        if (agent.isPlayer == 1)
        {
            // Player 1 rows enter from -470 and rest at -25; player 2 rows use 515 and 70, and its
            // mask is shifted to x 60.
            pieceXPosition = -470;
            pieceXPosition2 = -25;
        }
        else
        {
            pieceXPosition = 515;
            pieceXPosition2 = 70;
            tr.FindChild("Mask").transform.localPosition = new Vector3(60, 0, 0);
        }
        // Trait rows start at -171 with separation -30, so they climb: -141, -111 and so on.
        // Status rows start at -101 with 40, so they descend: -141, -181 and so on.
        if (name == "TraitDisplay")
        {
            pieceYPosition = -171;
            pieceYSeparation = -30;
        }
        else
        {
            pieceYPosition = -101;
            pieceYSeparation = 40;
        }

        // For a non-keyboard controller the trait panel is raised by 66 before originalPosition is
        // captured, so the raised spot becomes its rest position.
        if (name == "TraitDisplay" && agent.controllerTypeSpecific != "Keyboard")
        {
            tr.localPosition = new Vector3(tr.localPosition.x, tr.localPosition.y + 66, tr.localPosition.z);
        }

        originalPosition = tr.localPosition;
        // Inventory offset: +380 for player 1 and -380 for player 2, moved down 150 for traits, 84
        // for player 1 traits on keyboard, and 60 for status effects.
        if (name == "TraitDisplay")
        {
            if (agent.isPlayer == 1)
            {
                if (agent.controllerTypeSpecific != "Keyboard")
                {
                    modPosition = new Vector3(originalPosition.x + 380, originalPosition.y - 150, originalPosition.z);
                }
                else
                {
                    modPosition = new Vector3(originalPosition.x + 380, originalPosition.y - 84, originalPosition.z);
                }
            }
            else
            {
                modPosition = new Vector3(originalPosition.x - 380, originalPosition.y - 150, originalPosition.z);
            }

        }
        else
        {
            if (agent.isPlayer == 1)
            {
                modPosition = new Vector3(originalPosition.x + 380, originalPosition.y - 60, originalPosition.z);
            }
            else
            {
                modPosition = new Vector3(originalPosition.x - 380, originalPosition.y - 60, originalPosition.z);
            }
        }

        if (agent.isPlayer == 2)
        {
            statusEffectText.alignment = TextAnchor.UpperRight;
        }

        StartCoroutine(Start2());


    }
	/// <summary>
	/// Defers the first text refresh to the frame after Start.
	/// </summary>
	IEnumerator Start2()
    {
        yield return null;
        RefreshStatusEffectText();
    }

    /// <summary>
    /// Spawns a row from the spawner prefab under the Mask child and places it at the start X.
    /// Count is read after Add, so the first row uses 1, which matches Update's i + 1 for index 0.
    /// </summary>
    public void AddDisplayPiece(StatusEffect myStatusEffect, Trait myTrait)
    {
        GameObject newPiece = gc.spawnerMain.statusEffectDisplayPiecePrefab.Spawn(tr.position, tr.rotation);
        StatusEffectDisplayPiece sedp = new StatusEffectDisplayPiece();
        sedp.go = newPiece;
        sedp.myText = newPiece.GetComponent<Text>();
        sedp.tr = newPiece.GetComponent<Transform>();
        sedp.tr.SetParent(tr.FindChild("Mask"));
        textPieces.Add(sedp);

        sedp.tr.localPosition = new Vector3(pieceXPosition, pieceYPosition + (textPieces.Count * -pieceYSeparation), 0);
        sedp.tr.localScale = new Vector3(0.5f, 0.5f, 1);

        // A non-null status effect makes a status row with font 80 and top alignment; otherwise
        // the row is a trait with font 60 and bottom alignment. Left or right alignment follows
        // the player's side.
        if (myStatusEffect != null)
        {
            sedp.isTrait = false;
            sedp.statusEffect = myStatusEffect;
            sedp.trait = null;
            sedp.myText.fontSize = 80;
            if (agent.isPlayer == 1)
            {
                sedp.myText.alignment = TextAnchor.UpperLeft;
            }
            else
            {
                sedp.myText.alignment = TextAnchor.UpperRight;
            }
        }
        else
        {
            sedp.isTrait = true;
            sedp.trait = myTrait;
            sedp.statusEffect = null;
            sedp.myText.fontSize = 60;
            if (agent.isPlayer == 1)
            {
                sedp.myText.alignment = TextAnchor.LowerLeft;
            }
            else
            {
                sedp.myText.alignment = TextAnchor.LowerRight;
            }
        }
    }
    /// <summary>
    /// Flags the first row matching the given effect or trait as done. A null argument never
    /// matches, and no row is removed here.
    /// </summary>
    public void RemoveDisplayPiece(StatusEffect myStatusEffect, Trait myTrait)
    {

        for (int i = 0; i < textPieces.Count; i++)
        {
            if (textPieces[i].statusEffect == myStatusEffect && myStatusEffect != null)
            {
                textPieces[i].isDone = true;
                break;
            }
            if (textPieces[i].trait == myTrait && myTrait != null)
            {
                textPieces[i].isDone = true;
                break;
            }

        }

    }
    /// <summary>
    /// Takes the row out of the list and returns its object through Recycle; later rows move down
    /// one index.
    /// </summary>
    public void DestroyDisplayPiece(StatusEffectDisplayPiece myPiece)
    {
        textPieces.Remove(myPiece);
        myPiece.go.Recycle();
    }

    /// <summary>
    /// Rebuilds every row's label; while the level type is HomeBase every label ends up empty.
    /// </summary>
    public void RefreshStatusEffectText()
    {
        for (int i = 0; i < textPieces.Count; i++)
        {
            string oldText = textPieces[i].myText.text;
            textPieces[i].myText.text = string.Empty;
            if (gc.levelType != "HomeBase")
            {
                if (!textPieces[i].isTrait)
                {
                    StatusEffect se = textPieces[i].statusEffect;
                    // A status label is rebuilt only if its time changed or it was never shown;
                    // otherwise the previous text is put back.
                    if (se.prevTime != se.curTime || !se.onDisplay)
                    {
                        string statusEffectName = gc.nameDB.GetName(se.statusEffectName, "StatusEffect");
                        textPieces[i].myText.text += "<color=magenta>" + statusEffectName;
                        // The number shown is curTime + 1. It is white from curTime 10 up and red
                        // below, so curTime 9 shows a red 10; an infinite effect shows its name
                        // only.
                        if (se.curTime >= 10)
                        {
                            textPieces[i].myText.text += " </color><color=white>";
                        }
                        else
                        {
                            textPieces[i].myText.text += " </color><color=red>";
                        }

                        if (se.infiniteTime)
                        {
                            textPieces[i].myText.text += "</color>";
                        }
                        else
                        {
                            textPieces[i].myText.text += (se.curTime + 1) + "</color>";
                        }
                        se.onDisplay = true;
                    }
                    else
                    {
                        textPieces[i].myText.text = oldText;
                    }
                }
                else
                {
                    Trait trait = textPieces[i].trait;
                    bool dontShow = false;
                    // A trait shows only if it was added in game and no status effect of the same
                    // name is active; a hidden trait keeps an empty label.
                    if (!trait.addedInGame)
                    {
                        dontShow = true;
                    }

                    if (statusEffects.hasStatusEffect(trait.traitName))
                    {
                        dontShow = true;
                    }

                    if (!dontShow)
                    {
                        string traitName = gc.nameDB.GetName(trait.traitName, "StatusEffect");
                        textPieces[i].myText.text += "<color=cyan>" + traitName + "</color>";
                    }
                }
            }
        }

    }
    /// <summary>
    /// Builds all labels into the single statusEffectText, one per line, instead of separate rows.
    /// A panel named StatusEffectDisplay lists status effects, and any other name lists traits.
    /// </summary>
    public void RefreshStatusEffectTextOld()
    {
        statusEffectText.text = string.Empty;
        if (gc.levelType != "HomeBase")
        {
            //Status Effect Display
            if (name == "StatusEffectDisplay")
            {
                foreach (StatusEffect se in statusEffects.StatusEffectList)
                {
                    // An effect whose time has not changed since it was shown is left out of this
                    // string.
                    if (se.prevTime != se.curTime || !se.onDisplay)
                    {
                        string statusEffectName = gc.nameDB.GetName(se.statusEffectName, "StatusEffect");
                        statusEffectText.text += "<color=magenta>" + statusEffectName;
                        if (se.curTime >= 10)
                        {
                            statusEffectText.text += " </color><color=white>";
                        }
                        else
                        {
                            statusEffectText.text += " </color><color=red>";
                        }

                        if (se.infiniteTime)
                        {
                            statusEffectText.text += "</color>" + "\n";
                        }
                        else
                        {
                            statusEffectText.text += (se.curTime + 1) + "</color>" + "\n";
                        }
                        se.onDisplay = true;
                    }
                }



            }
            //Trait Display
            else
            {
                foreach (Trait trait in statusEffects.TraitList)
                {
                    bool dontShow = false;
                    if (!trait.addedInGame)
                    {
                        dontShow = true;
                    }

                    if(statusEffects.hasStatusEffect(trait.traitName))
                    {
                        dontShow = true;
                    }

                    if (!dontShow)
                    {
                        string traitName = gc.nameDB.GetName(trait.traitName, "StatusEffect");
                        statusEffectText.text += "<color=cyan>" + traitName + "</color>" + "\n";
                    }
                }


            }
        }
    }
	
	// Update is called once per frame
	public void Update()
    {
        // Nothing moves or fades while timeScale is 0.
        if (Time.timeScale != 0)
        {

            //Moving to the side while the inventory is open
            if (agent.mainGUI.openedInventory)
            {
                if (name == "TraitDisplay")
                {
                    // The lerp factor 0.2 * deltaTime * 60 / timeScale stays near 0.2 per frame at
                    // 60 fps. At timeScale 0.5, deltaTime is 1/120, giving 0.2 * (1/120) * 60 * 2
                    // = 0.2, so slow motion does not slow the slide.
                    tr.localPosition = Vector3.Lerp(tr.localPosition, modPosition, 0.2f * Time.deltaTime * 60 * (1 / Time.timeScale));
                }
                else
                {
                    // The status panel moves aside only for a non-keyboard controller with more
                    // than one row; otherwise it stays put while the inventory is open.
                    if (agent.controllerType != "Keyboard" && textPieces.Count > 1)
                    {
                        tr.localPosition = Vector3.Lerp(tr.localPosition, modPosition, 0.2f * Time.deltaTime * 60 * (1 / Time.timeScale));
                    }
                }

            }
            else
            {
                tr.localPosition = Vector3.Lerp(tr.localPosition, originalPosition, 0.2f * Time.deltaTime * 60 * (1 / Time.timeScale));
            }


            // The panel is hidden through alpha while the character sheet or the big image is
            // open.
            if (agent.mainGUI.openedCharacterSheet || agent.mainGUI.openedBigImage)
            {
                canvasGroup.alpha = 0;
            }
            else
            {
                canvasGroup.alpha = 1;
            }

            for (int i = 0; i < textPieces.Count; i++)
            {
                // Active rows ease toward the resting X, and done rows ease toward the start X.
                if (!textPieces[i].isDone)
                {
                    textPieces[i].tr.localPosition = Vector3.Lerp(textPieces[i].tr.localPosition, new Vector3(pieceXPosition2, pieceYPosition + ((i + 1) * -pieceYSeparation), 0), 0.2f * Time.deltaTime * 60 * (1 / Time.timeScale));
                }
                else
                {
                    textPieces[i].tr.localPosition = Vector3.Lerp(textPieces[i].tr.localPosition, new Vector3(pieceXPosition, pieceYPosition + ((i + 1) * -pieceYSeparation), 0), 0.2f * Time.deltaTime * 60 * (1 / Time.timeScale));

                    // A done row is recycled once it is within 20 units of the start X: below -450
                    // for player 1 and above 495 for player 2.
                    if (agent.isPlayer == 1)
                    {
                        if (textPieces[i].tr.localPosition.x < pieceXPosition + 20)
                        {
                            DestroyDisplayPiece(textPieces[i]);
                            continue;
                        }
                    }
                    if (agent.isPlayer == 2)
                    {
                        if (textPieces[i].tr.localPosition.x > pieceXPosition - 20)
                        {
                            DestroyDisplayPiece(textPieces[i]);
                        }
                    }
                }
            }

            

        }

    }
}
