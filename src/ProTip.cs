/*
 * Shows the loading-screen text between levels and rotates through gameplay tips. Awake picks the
 * tip list kept in session data: the short early list until it is used up (never in debug mode),
 * otherwise the full list. SetProTipLevelStart refills an empty list and shows any floor text
 * already stored in session data. SetProTipLevelEnd builds the heading for the next level, draws
 * and removes one tip, stores both strings in session data, saves unlock data and loads the
 * BetweenLevels scene. Because proTips refers to the session-data list, removals and refills carry
 * over between scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class ProTip : MonoBehaviour
{
    //private variables
    private GameController gc;
    private Transform tr;

    //public variables
    public Text myText;
    /// <summary>
    /// Seconds left before Update hides this object; it counts down only while positive.
    /// </summary>
    public float textTimer;

    public Animator animator;

    public bool messageOnScreen;

    /// <summary>
    /// After Awake this points at one of the session-data lists, not at a private copy.
    /// </summary>
    public List<string> proTips = new List<string>();
    public List<string> earlyProTips = new List<string>();

    void Awake ()
    {
        gc = GameController.gameController; 
        tr = GetComponent<Transform>();
        // Expects the first child to hold the Animator, and that child's first child to hold the
        // Text.
        animator = tr.GetChild(0).GetComponent<Animator>();
        myText = tr.GetChild(0).transform.GetChild(0).GetComponent<Text>();
        proTips = gc.sessionDataBig.proTips;

        // Early tips are used only until finishedEarlyProTips is set, and never in debug mode.
        bool early = gc.sessionDataBig.finishedEarlyProTips == false && gc.debugMode == false;
        if (early)
        {
            proTips = gc.sessionDataBig.earlyProTips;
        }
        else
        {
            proTips = gc.sessionDataBig.proTips;
        }
      
        // The chosen list can be null on first run. A new empty list takes its place in session
        // data so the tips added below persist.
        if (proTips == null)
        {
            proTips = new List<string>();
            if (early)
            {
                gc.sessionDataBig.earlyProTips = proTips;
            }
            else
            {
                gc.sessionDataBig.proTips = proTips;
            }
        }
                
        SetProTipLevelStart ();
    }  

    public void SetProTipLevelStart ()
    {              
        // Uses the same condition as the early choice in Awake, so an empty early list gets the
        // eight short tips.
        if (proTips.Count == 0 && gc.sessionDataBig.finishedEarlyProTips == false  && gc.debugMode == false)
        {
            proTips.Add ("If you do something shady in front of a property owner, they're probably not going to like it.");
            proTips.Add ("Assess the situation before you act, or you may end up kinda dead.");
            proTips.Add ("When you spot a locked door or safe, there's probably a key nearby.");        
            proTips.Add ("Have a suggestion or want yell profane things at me?  Use the feedback form on the main menu!");
            proTips.Add ("People generally won't attack you unless provoked in some way.");        
            proTips.Add ("Usable items are automatically placed in your toolbar slots.");                                                      
            proTips.Add ("You can avoid most enemy bullets by running circles around your opponent.");                                                                                                                                                
            proTips.Add("Remember your 'Quick Health' button!");            
        }

        // Reached with an empty list only on the full-tip path, since the early path has just
        // filled it; the full list gets all 39 tips, which are used up one per ordinary level
        // transition and then refilled here.
        if (proTips.Count == 0)
        {
            proTips.Add ("If you do something shady in front of a property owner, they're probably not going to like it.");
            proTips.Add ("Assess the situation before you act, or you may end up kinda dead.");
            proTips.Add ("When you spot a locked door or safe, there's probably a key nearby.");        
            proTips.Add ("Have a suggestion or want yell profane things at me?  Use the feedback form on the main menu!");
            proTips.Add ("People generally won't attack you unless provoked in some way.");        
            proTips.Add ("Usable items are automatically placed in your toolbar slots.");                    

            proTips.Add ("You can avoid most enemy bullets by running circles around your opponent.");                      

            proTips.Add ("Remember your 'Quick Health' button!");
            proTips.Add ("If you avoid your opponent long enough, they'll run out of ammunition.");            
            proTips.Add ("Use windows to your advantage often.");
            proTips.Add ("If you hire a gangster, be careful not to get near rival gangsters.");            
            proTips.Add ("Syringes can be \"tested\" on other people.");            
            proTips.Add ("Bouncers won't like it if you try to walk past without bribing them.");
            proTips.Add ("Sometimes, the best solution is to just blow it up.");

            proTips.Add ("Angry property owners won't follow you forever -- they'll leash back to their property.");
            proTips.Add ("Need someone neutralized?  Find ways of pitting people against each other!");
            proTips.Add ("Eat healthy foods.  Not in the game, in real life.  It has no effect in the game.");
            proTips.Add ("A door opening only makes a soft noise, so only characters that are very close can hear it.");

            proTips.Add ("If you hit your opponent really hard, they might go flying through a wall if it's weak enough!");
            proTips.Add ("You can knock down some walls if you're super strong.");

            proTips.Add ("If you're aligned with someone and you accidentally hit them, damage will be diminished.");
            proTips.Add ("Study the different characters' personalities and learn to take advantage of them!");

            proTips.Add ("Your melee weapons only lose durability when hitting other people, not objects.  So whack away!");
            proTips.Add ("If someone tells you to leave, you probably pissed them off good.  And you'd better leave.");
            proTips.Add ("You can hide behind some tall objects like shelves.");

            proTips.Add ("Your opponents may become more aggressive if you've equipped a projectile weapon.");
            proTips.Add ("Hitting multiple opponents with a melee weapon costs the same durability as hitting one.");
            proTips.Add ("Your opponents can't see around corners -- use this to your advantage.");
            proTips.Add ("If you knock someone out while they're lying in bed, no one will suspect anything.");
            proTips.Add ("If you pick up a melee weapon that you already own, its durability will be added to current durability.");

            proTips.Add ("Seen a bug lately?  Report it using the Feedback form on the main menu.");
            proTips.Add ("People won't follow you between levels if they consider the current level their home.");
            proTips.Add ("If people spot you near a body, they may not be thrilled with the results of your handiwork.");

            proTips.Add ("You can operate switches from a distance with bullets or thrown items.");
            proTips.Add ("Bullets can pass through lasers without detection.  Thrown items cannot...");
            proTips.Add ("If you're tasked with retrieving an item from someone, they may be willing to barter for it.");
            proTips.Add ("Security cameras have a blind spot near their base.");
            proTips.Add ("Door detonators can be triggered with thrown items or bullets.");
            proTips.Add ("The color of security lasers indicates how bad of an idea it is to cross them.");
        }

        // With no stored heading the panel stays hidden; otherwise the heading saved by
        // SetProTipLevelEnd is shown, with the tip line under a blank line.
        if (gc.sessionDataBig.generatingFloorText == string.Empty ||  gc.sessionDataBig.generatingFloorText == null)
        {
            gameObject.SetActive(false);        
        }
        else
        {
            gameObject.SetActive(true);        
            string generatingFloorText = gc.sessionDataBig.generatingFloorText + "\n\n" + gc.sessionDataBig.proTipText;
            myText.text = generatingFloorText;      
        }

    }

    //----------------------------------

    public void ClearProTip ()
    {
        gameObject.SetActive (false);
        // Only the tip text is cleared; generatingFloorText stays, so a later SetProTipLevelStart
        // shows the heading with an empty tip line.
        gc.sessionDataBig.proTipText = string.Empty;
    }

    //----------------------------------

    public IEnumerator SetProTipLevelEnd ()
    {              
        // Activated first, so the message is visible during the frame yielded below.
        gameObject.SetActive(true);
        string generatingFloorText= string.Empty;
        string proTipText= string.Empty;
                
        // Home base and tutorial levels show only a heading with no tip, and they leave the tip
        // list and unlock data untouched.
        if (gc.sessionDataBig.nextLevelType == "HomeBase")
        {
            
            // Demo mode takes precedence over any switchLevelMessage; the message only chooses
            // which localized heading is shown.
            if (gc.demoMode)
            {
                generatingFloorText = "Get Psyched!";                
            }
            else if (gc.loadLevel.switchLevelMessage == "CoopMode")
            {
                generatingFloorText = gc.nameDB.GetName("GeneratingHomeCoop", "Interface");                
            }
            else if (gc.loadLevel.switchLevelMessage == "NoCoop")
            {
                generatingFloorText = gc.nameDB.GetName("GeneratingHomeNoCoop", "Interface");                
            }
            else if (gc.loadLevel.switchLevelMessage == "SwitchedToKeyboard")
            {
                generatingFloorText = gc.nameDB.GetName("GeneratingHomeKeyboard", "Interface");                
            }
            else if (gc.loadLevel.switchLevelMessage == "SwitchedToGamepad")
            {
                generatingFloorText = gc.nameDB.GetName("GeneratingHomeGamepad", "Interface");                
            }
            else
            {
                generatingFloorText = gc.nameDB.GetName("GeneratingHome", "Interface");                
            }

            proTipText = string.Empty;
            
        }
        else if (gc.sessionDataBig.nextLevelType == "Tutorial")
        {
            
            generatingFloorText = gc.nameDB.GetName("GeneratingTutorial", "Interface");                        
            proTipText = string.Empty;
            
        }
        else
        {
            // Random.Range with int arguments excludes the upper bound, so a list of 8 tips yields
            // an index from 0 to 7.
            int numProTip = UnityEngine.Random.Range(0, proTips.Count);
                    
            // Runs before gc.floorNameNum is read into the heading below.
            gc.findFloorName();            
            generatingFloorText = gc.nameDB.GetName("GeneratingFloor", "Interface");                
            string protipNameText = gc.nameDB.GetName("Protip", "Interface");                
            generatingFloorText = generatingFloorText + " " + gc.floorNameNum;
            proTipText = protipNameText + ": " + proTips[numProTip];
            // The shown tip is removed, so tips do not repeat until the list empties and
            // SetProTipLevelStart refills it.
            proTips.Remove (proTips[numProTip]);              

            // Emptying the early list switches later Awake calls to the full list; demo and debug
            // runs never set the flag.
            if (proTips.Count == 0 && gc.sessionDataBig.finishedEarlyProTips == false && gc.demoMode == false && gc.debugMode == false)
            {
                gc.sessionDataBig.finishedEarlyProTips = true;
            }

            // Saved only on ordinary floors, after the tip has been removed and the flag updated.
            gc.unlocks.SaveUnlockData();
        }

        myText.text = generatingFloorText + "\n\n" + proTipText;
        // Stored in session data so that SetProTipLevelStart, which reads these fields, can show
        // the same text again after the scene loads.
        gc.sessionDataBig.generatingFloorText = generatingFloorText;
        gc.sessionDataBig.proTipText = proTipText;
        
        Resources.UnloadUnusedAssets();
        // Lets one frame pass with the new text before LoadScene replaces the scene.
        yield return null;        
        SceneManager.LoadScene ("BetweenLevels");        
    }

    //----------------------------------

    void Update ()
    {

        // A timer at zero or below leaves the object alone; e.g. a timer of 2.5 hides the object
        // after about 2.5 seconds, after which Update stops running because Unity does not update
        // inactive objects.
        if (textTimer > 0)
        {
            textTimer -= Time.deltaTime;

            if (textTimer <= 0)
            {
                gameObject.SetActive (false);
            }

        }

    }
}
