/*
 * A sign that can be broken and picked up. Interacting shows a full-screen text chosen by the
 * current level and the shape of its starting chunk. Awake sets dontSpawn above level 2. On level
 * 2, Start begins RemoveAtStartOfLevel when the sign sits in a shape-11 chunk.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class Sign : ObjectReal {
    protected override void Awake()
    {
        base.Awake();
        damageThreshold = 15;
        if(gc.sessionDataBig.curLevel > 2)
        {
            dontSpawn = true;
        }
        pickUppable = true;
        customShadow = true;
    }

    protected override void Start()
    {
        base.Start();

        if (gc.sessionDataBig.curLevel == 2 && startingChunkReal.shape == 11)
        {
            StartCoroutine(RemoveAtStartOfLevel());
        }
    }

    public override void Interact(Agent agent)
    {
        base.Interact(agent);

        string textToShow = string.Empty;
        // Shape 10 shows the starting text on level 1 and the cop rules on level 2, and shape 11
        // shows the elevator text. In any other case textToShow stays empty, and ShowBigImage is
        // still called with it.
        if (startingChunkReal.shape == 10)
        {
            if (gc.sessionDataBig.curLevel == 1)
            {
                // Only a single-player run with the minimap set to AlwaysOn gets the second
                // follow-up line; co-op or any other minimap setting gets the third.
                if(gc.coopMode == false && gc.sessionDataBig.minimapSetting == "AlwaysOn")
                {
                    textToShow = gc.nameDB.GetName("Sign_StartGame", "Dialogue") + "\n\n" + gc.nameDB.GetName("Sign_StartGame2", "Dialogue");
                }
                else
                {
                    textToShow = gc.nameDB.GetName("Sign_StartGame", "Dialogue") + "\n\n" + gc.nameDB.GetName("Sign_StartGame3", "Dialogue");
                }
            }
            else if (gc.sessionDataBig.curLevel == 2)
            {
                // The lines are joined with single newlines, and the keys run 1 to 7 and then 9.
                textToShow = gc.nameDB.GetName("Sign_CopRules", "Dialogue") + "\n" + gc.nameDB.GetName("Sign_CopRules2", "Dialogue") + "\n" + gc.nameDB.GetName("Sign_CopRules3", "Dialogue") + "\n" +
                                gc.nameDB.GetName("Sign_CopRules4", "Dialogue") + "\n" + gc.nameDB.GetName("Sign_CopRules5", "Dialogue") + "\n" + gc.nameDB.GetName("Sign_CopRules6", "Dialogue") + "\n" + gc.nameDB.GetName("Sign_CopRules7", "Dialogue") + "\n" + gc.nameDB.GetName("Sign_CopRules9", "Dialogue");
            }
        }
        else if (startingChunkReal.shape == 11)
        {
            textToShow = gc.nameDB.GetName("Sign_FirstElevator", "Dialogue");
        }

        ShowBigImage(textToShow, string.Empty, string.Empty);
    }

    public override void DamagedObject(PlayfieldObject damagerObject, float damageAmount)
    {
        base.DamagedObject(damagerObject, damageAmount);
        if(damageAmount >= damageThreshold)
        {
            DestroyMe(damagerObject);
        }
    }

}
