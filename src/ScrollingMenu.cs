/*
 * Builds and runs a reusable scrolling list menu for one agent, filled according to menuType with
 * challenges, floors, item or trait unlocks, loadouts, achievements, or a small random pick of
 * traits. Awake finds the child UI pieces and creates a pool of 100 inactive buttons under the
 * content object. OpenScrollingMenu must run after menuType and agent are set: it resets shared
 * state, sizes the content, then activates and configures the first numButtons pooled buttons from
 * gc.sessionDataBig. PushedButton and ShowDetails take a ButtonHelper and change session data or
 * the details panel. Update handles scrolling, paging, closing, and the twitch vote countdown that
 * ends by pushing a button itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ScrollingMenu : MonoBehaviour
{
    public GameController gc;
    public GameObject go;
    public Transform tr;
    public Agent agent;
    /// <summary>
    /// Selects what OpenScrollingMenu, SetInstructionText and PushedButton do; it is matched
    /// against "Challenges", "Floors", "Items", "Loadouts", "TraitUnlocks", "Traits" and
    /// "Achievements", and any other value gives 24 rows with no text.
    /// </summary>
    public string menuType;
    public PlayfieldObject otherObject;
    /// <summary>
    /// Reset to 0 on each open and increased by Time.deltaTime every frame in Update, even while
    /// input is blocked.
    /// </summary>
    public float timeOnMenu;
    /// <summary>
    /// Gates all input handling in Update; PushedButton sets it false once a trait is picked, and
    /// OpenScrollingMenu sets it back to true.
    /// </summary>
    public bool canPressButtons;

    public Text titleText;
    public ScrollRect scrollView;
    public GameObject content;
    public Scrollbar scrollBar;

    public GameObject details;
    public Text detailsTitle;
    public Text detailsText;
    public Image detailsImage;

    public Transform instructionText;
    public Text instructionTextMain;
    public Text instructionText1;
    public Text instructionText2;
    public Text instructionText3;
    public Image instructionTextImage1;
    public Image instructionTextImage2;
    public Image instructionTextImage3;
    public Image instructionTextImage4;

    public GameObject scrollingMenuButtonGo;
    public ButtonHelper scrollingMenuButton;
    /// <summary>
    /// Active rows in display order; a button's scrollingButtonNum equals its index here, which
    /// lets PushedButton, Update and the twitch vote index this list directly.
    /// </summary>
    public List<ButtonHelper> buttons = new List<ButtonHelper>();
    /// <summary>
    /// Pool of 100 buttons made once in Awake; OpenScrollingMenu takes buttonCache[i] for each row,
    /// so numButtons must not exceed the pool size.
    /// </summary>
    public List<GameObject> buttonCache = new List<GameObject>();

    /// <summary>
    /// Height of one row in content units (46), used for row positions, the content height and the
    /// scroll step sizes.
    /// </summary>
    public float yOffset;
    /// <summary>
    /// Kept as a float because it feeds float layout and scroll arithmetic; the Traits case lowers
    /// it when no acceptable trait can be drawn for a row.
    /// </summary>
    public float numButtons;
    public float numButtonsOnScreen;
    /// <summary>
    /// Content height, numButtons * yOffset; for example 30 rows give 30 * 46 = 1380.
    /// </summary>
    public float totalSize;

    /// <summary>
    /// Traits drawn for the Traits menu, added in row order so smallTraitList[i] belongs to row i;
    /// it also stops the same trait from being drawn twice in one open.
    /// </summary>
    public List<Unlock> smallTraitList = new List<Unlock>();

    public ButtonHelper curSelectedButton;
    /// <summary>
    /// Set by ShowDetails; gamepad paging in Update moves ten rows from this index.
    /// </summary>
    public int curSelectedButtonNum;

    /// <summary>
    /// Counts up from 0 on each open, so in twitch mode rows are labelled #1, #2 and so on.
    /// </summary>
    public int twitchButtonNum;
    public bool twitchCountdownOn;
    public float twitchCountdown;
    /// <summary>
    /// Seconds the twitch vote runs before Update tallies it, copied from gc.twitchFunctions on
    /// each open.
    /// </summary>
    public int twitchCountdownLimit;

    /// <summary>
    /// Set by SetupItemUnlocks or SetupTraitUnlocks when an unlock first becomes available, so
    /// OpenScrollingMenu saves unlock data once after building every row.
    /// </summary>
    bool needSave;

    void Awake()
    {
        gc = GameController.gameController;
        tr = transform;
        // Children are found by exact name; if any is missing, the GetComponent call throws and
        // the menu is left half wired.
        titleText = tr.FindChild("ScrollingMenuTitle").GetComponent<Text>();
        scrollView = tr.FindChild("ScrollView").GetComponent<ScrollRect>();
        content = scrollView.transform.FindChild("Content").gameObject;
        scrollBar = tr.FindChild("Scrollbar").GetComponent<Scrollbar>();
        details = tr.FindChild("Details").gameObject;
        detailsTitle = details.transform.FindChild("DetailsTitle").GetComponent<Text>();
        detailsText = details.transform.FindChild("DetailsText").GetComponent<Text>();
        detailsImage = details.transform.FindChild("DetailsImage").GetComponent<Image>();

        instructionText = tr.FindChild("InstructionText").transform;
        instructionTextMain = instructionText.FindChild("InstructionTextMain").GetComponent<Text>();
        instructionText1 = instructionText.FindChild("InstructionText1").GetComponent<Text>();
        instructionText2 = instructionText.FindChild("InstructionText2").GetComponent<Text>();
        instructionText3 = instructionText.FindChild("InstructionText3").GetComponent<Text>();
        instructionTextImage1 = instructionText.FindChild("InstructionTextImage1").GetComponent<Image>();
        instructionTextImage2 = instructionText.FindChild("InstructionTextImage2").GetComponent<Image>();
        instructionTextImage3 = instructionText.FindChild("InstructionTextImage3").GetComponent<Image>();
        instructionTextImage4 = instructionText.FindChild("InstructionTextImage4").GetComponent<Image>();

        // 46 units per row and 12 rows in view; both drive the scrollbar visibility test and every
        // scroll formula below.
        yOffset = 46f;
        numButtonsOnScreen = 12f;
        canPressButtons = true;

        //Instantiate buttons that will be used for this scrollingMenu
        for (int i = 0; i < 100; i++)
        {
            // Each pooled button is parented under the scroll content and left inactive;
            // OpenScrollingMenu reuses these instead of instantiating on every open.
            GameObject button = (GameObject)Instantiate(scrollingMenuButtonGo, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
            buttonCache.Add(button);
            button.transform.SetParent(content.transform);
            button.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the whole menu for the current menuType and agent; it is also re-invoked after 0.1
    /// s by PushedButton when a player still has trait picks left.
    /// </summary>
    public void OpenScrollingMenu()
    {
        titleText.color = Color.white;

        switch (menuType)
        {
            case "Challenges":
                titleText.text = gc.nameDB.GetName("Challenges", "Interface");
                numButtons = Unlock.challengeCount;
                break;
            case "Floors":
                titleText.text = gc.nameDB.GetName("Floors", "Interface");
                numButtons = Unlock.floorCount;
                break;
            case "Items":
                titleText.text = gc.nameDB.GetName("ItemUnlocks", "Interface");
                numButtons = Unlock.itemCount;
                break;
            case "Loadouts":
                // In co-op the title is wrapped in rich-text color, cyan for player 1 and lime
                // otherwise, followed by the localized "Player" plus isPlayer name in parentheses.
                if (gc.coopMode)
                {
                    if (agent.isPlayer == 1)
                        titleText.text = "<color=cyan>";
                    else
                        titleText.text = "<color=lime>";

                    titleText.text += gc.nameDB.GetName("Loadouts", "Interface") + " (" + gc.nameDB.GetName("Player" + agent.isPlayer, "Interface") + ")</color>";
                }
                else
                    titleText.text = gc.nameDB.GetName("Loadouts", "Interface");
                numButtons = Unlock.loadoutCount;
                break;
            case "TraitUnlocks":
                titleText.text = gc.nameDB.GetName("TraitUnlocks", "Interface");
                numButtons = Unlock.traitCount;
                break;
            case "Traits":
                if (gc.coopMode)
                {
                    if (agent.isPlayer == 1)
                        titleText.text = "<color=cyan>";
                    else
                        titleText.text = "<color=lime>";

                    titleText.text += gc.nameDB.GetName("TraitSelection", "Interface") + " (" + gc.nameDB.GetName("Player" + agent.isPlayer, "Interface") + ")</color>";
                }
                else
                    titleText.text = gc.nameDB.GetName("TraitSelection", "Interface");
                // The Traits menu offers four random traits; fewer rows remain if the draws below
                // fail.
                numButtons = 4;
                break;
            case "Achievements":
                titleText.text = gc.nameDB.GetName("Achievements", "Interface");
                numButtons = Unlock.achievementCount;
                break;
            default:
                numButtons = 24;
                break;
        }                     

        //If we have less buttons than we can show on the screen, don't show the scrollBar
        if (numButtons <= numButtonsOnScreen)
            scrollBar.gameObject.SetActive(false);
        else
            scrollBar.gameObject.SetActive(true);

        // Hides the previous open's rows and resets their highlight flags and highlighted sprite,
        // since the same pooled buttons are reused for the new list.
        foreach (ButtonHelper button in buttons)
        {
            if (button != null)
            {
                button.gameObject.SetActive(false);
            }
            button.scrollingHighlighted = false;
            button.scrollingHighlighted2 = false;
            SpriteState st = new UnityEngine.UI.SpriteState();
            st.highlightedSprite = button.solidObjectButton;
            button.button.spriteState = st;
            button.button.interactable = true;
        }
        buttons.Clear();
        // Clears the details panel so nothing from the previous menu shows until ShowDetails runs.
        detailsTitle.text = string.Empty;
        detailsText.text = string.Empty;
        detailsImage.gameObject.SetActive(false);

        SetInstructionText();
        twitchCountdownLimit = gc.twitchFunctions.twitchCountdownLimit;
        twitchButtonNum = 0;
        timeOnMenu = 0;
        canPressButtons = true;

        // A keyboard agent lets the canvas group receive pointer raycasts; a gamepad agent's menu
        // ignores them.
        if (agent.controllerType == "Keyboard")
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        else
            GetComponent<CanvasGroup>().blocksRaycasts = false;

        needSave = false;

        smallTraitList.Clear();

        //Generate the Buttons
        float curPosition = -(yOffset / 2);
        // Rows are centred half a row below the top: with 46-unit rows the first sits at -23 and
        // the next at -69, and 30 rows make the content 1380 tall.
        totalSize = numButtons * yOffset;

        //Set it so it can scroll by determining its height
        RectTransform r = content.GetComponent<RectTransform>();
        // Giving the content its full height, while keeping its width, is what lets the ScrollRect
        // scroll past the visible rows.
        r.sizeDelta = new Vector2(r.rect.width, totalSize);

        // Marks the first Traits row, which draws a trait whose agents list includes this agent's
        // name; every later row draws a trait whose list does not.
        bool traitListStarted = false;

        // The coroutine waits one frame before raising alpha, so it sees the rows added by the
        // loop below even though it starts first.
        StartCoroutine(MakeButtonsVisible());

        //Assign Buttons
        for (int i = 0; i < numButtons; i++)
        {
            // Rows take pooled buttons by index, so row i is always buttonCache[i].
            GameObject button = buttonCache[i];
            button.SetActive(true);

            ButtonHelper buttonHelper = button.GetComponent<ButtonHelper>();
            buttonHelper.transform.localScale = new Vector3(1, 1, 1);
            buttonHelper.transform.localPosition = new Vector3(0, curPosition, 0);
            buttonHelper.mainGUI = agent.mainGUI;
            buttonHelper.worldSpaceGUI = agent.worldSpaceGUI;
            buttonHelper.scrollingMenu = this;
            // Ties the button to its index in buttons, which paging, details scrolling and the
            // twitch vote rely on.
            buttonHelper.scrollingButtonNum = i;
            buttonHelper.agent = agent;

            // Rows start invisible and MakeButtonsVisible shows them one frame later.
            button.GetComponent<CanvasGroup>().alpha = 0;

            buttons.Add(buttonHelper);
            
            curPosition -= yOffset;

            switch (menuType)
            {
                case "Challenges":
                    // Locked challenges stay visible but cannot be pressed; ones already in
                    // gc.challenges get the selected sprite so the current choice shows.
                    buttonHelper.scrollingButtonType = gc.sessionDataBig.challengeUnlocks[i].unlockName;
                    buttonHelper.myText.text = gc.sessionDataBig.challengeUnlocks[i].unlockRealName;
                    buttonHelper.scrollingButtonUnlock = gc.sessionDataBig.challengeUnlocks[i];

                    if (!gc.sessionDataBig.challengeUnlocks[i].unlocked)
                        buttonHelper.button.interactable = false;
                    
                    if (gc.challenges.Contains(buttonHelper.scrollingButtonType))
                    {
                        buttonHelper.scrollingHighlighted = true;
                        SpriteState st = new UnityEngine.UI.SpriteState();
                        st.highlightedSprite = buttonHelper.solidObjectButtonSelected;
                        buttonHelper.button.spriteState = st;
                    }
                    break;
                case "Floors":
                    // Floors and achievements only copy the unlock's names and disable rows that
                    // are still locked.
                    buttonHelper.scrollingButtonType = gc.sessionDataBig.floorUnlocks[i].unlockName;
                    buttonHelper.myText.text = gc.sessionDataBig.floorUnlocks[i].unlockRealName;
                    buttonHelper.scrollingButtonUnlock = gc.sessionDataBig.floorUnlocks[i];
                    if (!gc.sessionDataBig.floorUnlocks[i].unlocked)
                        buttonHelper.button.interactable = false;
                    break;
                case "Achievements":
                    buttonHelper.scrollingButtonType = gc.sessionDataBig.achievementUnlocks[i].unlockName;
                    buttonHelper.myText.text = gc.sessionDataBig.achievementUnlocks[i].unlockRealName;
                    buttonHelper.scrollingButtonUnlock = gc.sessionDataBig.achievementUnlocks[i];
                    if (!gc.sessionDataBig.achievementUnlocks[i].unlocked)
                        buttonHelper.button.interactable = false;
                    break;
                case "Items":
                    // Item and trait unlock rows also check prerequisites and show cost; the
                    // helper methods below do this so PushedButton can refresh rows the same way
                    // after a purchase.
                    SetupItemUnlocks(buttonHelper, gc.sessionDataBig.itemUnlocks[i]);
                    break;
                case "Loadouts":
                    buttonHelper.scrollingButtonType = gc.sessionDataBig.loadoutUnlocks[i].unlockName;
                    buttonHelper.myText.text = gc.sessionDataBig.loadoutUnlocks[i].unlockRealName;
                    buttonHelper.scrollingButtonUnlock = gc.sessionDataBig.loadoutUnlocks[i];

                    if (!gc.sessionDataBig.loadoutUnlocks[i].unlocked)
                        buttonHelper.button.interactable = false;

                    // A loadout is highlighted if it is in the loadout list of this agent's
                    // player, loadouts1 for player 1 and loadouts2 for player 2.
                    if ((agent.isPlayer == 1 && gc.sessionDataBig.loadouts1.Contains(buttonHelper.scrollingButtonType)) ||
                        (agent.isPlayer == 2 && gc.sessionDataBig.loadouts2.Contains(buttonHelper.scrollingButtonType)))
                    {
                        buttonHelper.scrollingHighlighted = true;
                        SpriteState st2 = new UnityEngine.UI.SpriteState();
                        st2.highlightedSprite = buttonHelper.solidObjectButtonSelected;
                        buttonHelper.button.spriteState = st2;
                    }
                    break;
                case "TraitUnlocks":
                    SetupTraitUnlocks(buttonHelper, gc.sessionDataBig.traitUnlocks[i]);
                    break;
                case "Traits":

                    // Each Traits row retries random draws up to 500 times; a draw is accepted
                    // only if it is not already offered, the agent lacks it, it is unlocked, and
                    // it passes the agents-list test chosen by traitListStarted.
                    Unlock possibleTrait = null;
                    int iLimit = 0;

                    if (!traitListStarted)
                    {
                        traitListStarted = true;
                       
                        do
                        {
                            possibleTrait = gc.sessionDataBig.traitUnlocks[Random.Range(0, gc.sessionDataBig.traitUnlocks.Count)];
                            if (!smallTraitList.Contains(possibleTrait) &&
                                !agent.statusEffects.hasTrait(possibleTrait.unlockName) &&
                                possibleTrait.unlocked &&
                                possibleTrait.agents.Contains(agent.agentName))
                            {
                                // Leaving the loop through break keeps iLimit below 500, which the
                                // check after the loops reads as success.
                                break;
                            }
                            iLimit++;
                        } while (iLimit < 500);
                    }
                    else
                    {
                        do
                        {
                            possibleTrait = gc.sessionDataBig.traitUnlocks[Random.Range(0, gc.sessionDataBig.traitUnlocks.Count)];
                            if (!smallTraitList.Contains(possibleTrait) &&
                                !agent.statusEffects.hasTrait(possibleTrait.unlockName) &&
                                possibleTrait.unlocked &&
                                !possibleTrait.agents.Contains(agent.agentName))
                            {
                                break;
                            }
                            iLimit++;
                        } while (iLimit < 500); 
                    }
                    

                    // After 500 failed draws the row is undone: numButtons and i drop by one and
                    // the position steps back, so the same slot is retried with one fewer row.
                    // With 4 rows failing at slot 2, the menu drops to 3 rows and retries slot 2;
                    // a second failure drops it to 2 rows and the loop ends.
                    if (iLimit == 500)
                    {
                        numButtons--;
                        i--;
                        buttons.Remove(buttonHelper);
                        button.SetActive(false);
                        curPosition += yOffset;
                    }
                    else
                    {
                        smallTraitList.Add(possibleTrait);
                        // smallTraitList gains one entry per accepted row, so its length is now i
                        // + 1 and index i is the trait just added.
                        buttonHelper.scrollingButtonType = smallTraitList[i].unlockName;
                        buttonHelper.myText.text = smallTraitList[i].unlockRealName;


                        if (gc.twitchMode)
                        {
                            twitchButtonNum++;
                            // Twitch mode appends the row's vote number and the current vote count
                            // for that index, for example " #1 (3)".
                            buttonHelper.myText.text += " #" + twitchButtonNum + " (" + gc.twitchFunctions.voteCount[i] + ")";
                        }
                        buttonHelper.scrollingButtonUnlock = smallTraitList[i];
                    }
                    break;
                default:
                    break;
            }
        }

        // Starts the vote only after the loop, so it uses the final row count after any dropped
        // trait rows.
        if (menuType == "Traits" && gc.twitchMode)
        {
            twitchCountdownOn = true;
            twitchCountdown = 0;
            gc.twitchFunctions.NewVote(numButtons);
        }

        // One save covers every unlock that became available while the rows were built.
        if (needSave)
            gc.unlocks.SaveUnlockData();

        if (agent.controllerType == "Gamepad")
        {
            // Gamepad selection starts on the first row, so at least one row must exist here.
            agent.mainGUI.curSelected = buttons[0].GetComponent<Selectable>();
            agent.mainGUI.curSelectedChild = 0;
        }

        // Value 1 is the end ShowDetails uses for the first rows, so the list always opens at its
        // start.
        scrollBar.value = 1;
    }

    /// <summary>
    /// Runs one frame after OpenScrollingMenu starts it and sets every current row's alpha from 0
    /// to 1.
    /// </summary>
    public IEnumerator MakeButtonsVisible()
    {
        yield return null;

        foreach (ButtonHelper button in buttons)
        {
            button.GetComponent<CanvasGroup>().alpha = 1;
        }
    }

    /// <summary>
    /// Prerequisites are checked only while the unlock is not yet nowAvailable; once all pass (an
    /// empty list passes), nowAvailable is set for good and needSave flagged. The row then shows
    /// "?????" and is disabled if a prerequisite is missing, shows name and cost with the selected
    /// sprite if still locked, for example "Name - $5", or plain name if unlocked.
    /// </summary>
    public void SetupItemUnlocks(ButtonHelper myButtonHelper, Unlock myUnlock)
    {
        myButtonHelper.scrollingButtonType = myUnlock.unlockName;

        bool prereqsPassed = true;

        if (!myUnlock.nowAvailable)
        {
            foreach (string preq in myUnlock.prerequisites)
            {
                // Every prerequisite is checked, with no early exit, and a single missing one
                // fails the whole unlock.
                if (!gc.unlocks.IsUnlocked(preq, "Item"))
                {
                    prereqsPassed = false;
                }
            }

            if (prereqsPassed)
            {
                myUnlock.nowAvailable = true;
                needSave = true;
            }
        }

        // If nowAvailable was already true, prereqsPassed stays true, so the row skips the "?????"
        // state without rechecking.
        if (!prereqsPassed)
        {
            // The disabled state is what ShowDetails reads to decide whether to list prerequisites
            // instead of the description.
            myButtonHelper.myText.text = "?????";
            myButtonHelper.button.interactable = false;
        }
        else
        {
            if (!myUnlock.unlocked)
            {
                myButtonHelper.myText.text = myUnlock.unlockRealName + " - $" + myUnlock.cost;
                myButtonHelper.scrollingHighlighted2 = true;
                SpriteState st2 = new UnityEngine.UI.SpriteState();
                st2.highlightedSprite = myButtonHelper.solidObjectButtonSelected;
                myButtonHelper.button.spriteState = st2;
                myButtonHelper.button.interactable = true;
            }
            else
            {
                myButtonHelper.myText.text = myUnlock.unlockRealName;
                myButtonHelper.scrollingHighlighted2 = false;
                SpriteState st = new UnityEngine.UI.SpriteState();
                st.highlightedSprite = myButtonHelper.solidObjectButton;
                myButtonHelper.button.spriteState = st;
                myButtonHelper.button.interactable = true;
            }
        }

        myButtonHelper.scrollingButtonUnlock = myUnlock;
    }

    /// <summary>
    /// Same three-state row setup as SetupItemUnlocks, but prerequisites are checked against the
    /// "Trait" unlock category.
    /// </summary>
    public void SetupTraitUnlocks(ButtonHelper myButtonHelper, Unlock myUnlock)
    {
        myButtonHelper.scrollingButtonType = myUnlock.unlockName;

        bool prereqsPassed = true;

        if (!myUnlock.nowAvailable)
        {
            foreach (string preq in myUnlock.prerequisites)
            {
                if (!gc.unlocks.IsUnlocked(preq, "Trait"))
                {
                    prereqsPassed = false;
                }
            }

            if (prereqsPassed)
            {
                myUnlock.nowAvailable = true;
                needSave = true;
            }
        }

        if (!prereqsPassed)
        {
            myButtonHelper.myText.text = "?????";
            myButtonHelper.button.interactable = false;
        }
        else
        {
            if (!myUnlock.unlocked)
            {
                myButtonHelper.myText.text = myUnlock.unlockRealName + " - $" + myUnlock.cost;
                myButtonHelper.scrollingHighlighted2 = true;
                SpriteState st2 = new UnityEngine.UI.SpriteState();
                st2.highlightedSprite = myButtonHelper.solidObjectButtonSelected;
                myButtonHelper.button.spriteState = st2;
                myButtonHelper.button.interactable = true;
            }
            else
            {
                myButtonHelper.myText.text = myUnlock.unlockRealName;
                myButtonHelper.scrollingHighlighted2 = false;
                SpriteState st = new UnityEngine.UI.SpriteState();
                st.highlightedSprite = myButtonHelper.solidObjectButton;
                myButtonHelper.button.spriteState = st;
                myButtonHelper.button.interactable = true;
            }
        }

        myButtonHelper.scrollingButtonUnlock = myUnlock;
    }

    public void CloseScrollingMenu()
    {
    }

    /// <summary>
    /// The default case leaves instructionTextMain as it was from the previous open.
    /// </summary>
    public void SetInstructionText()
    {
        //Set the Instructions
        switch (menuType)
        {
            case "Challenges":
                instructionTextMain.text = gc.nameDB.GetName("ChallengesInstr", "Interface");
                break;
            case "Floors":
                instructionTextMain.text = gc.nameDB.GetName("FloorsInstr", "Interface");
                break;
            case "Items":
                instructionTextMain.text = gc.nameDB.GetName("ItemsInstr", "Interface");
                break;
            case "Loadouts":
                instructionTextMain.text = gc.nameDB.GetName("LoadoutsInstr", "Interface");
                break;
            case "TraitUnlocks":
                instructionTextMain.text = gc.nameDB.GetName("TraitUnlocksInstr", "Interface");
                break;
            case "Traits":
                instructionTextMain.text = gc.nameDB.GetName("TraitsInstr", "Interface");
                break;
            case "Achievements":
                instructionTextMain.text = gc.nameDB.GetName("AchievementsInstr", "Interface");
                break;
            default:
                break;
        }

        // Images 2 to 4 get the A, RB and LB button sprites, set through the agent's main GUI
        // scrolling menu script.
        agent.mainGUI.scrollingMenuScript.instructionTextImage2.sprite = gc.playerControl.buttonA;
        agent.mainGUI.scrollingMenuScript.instructionTextImage3.sprite = gc.playerControl.buttonRB;
        agent.mainGUI.scrollingMenuScript.instructionTextImage4.sprite = gc.playerControl.buttonLB;

        // This test uses controllerTypeSpecific, while the raycast and input code elsewhere in
        // this class uses controllerType.
        if (agent.controllerTypeSpecific == "Keyboard")
        {
            instructionText1.text = string.Empty;
            instructionText2.text = string.Empty;
            instructionText3.text = string.Empty;
            instructionTextImage1.gameObject.SetActive(false);
            instructionTextImage2.gameObject.SetActive(false);
            instructionTextImage3.gameObject.SetActive(false);
            instructionTextImage4.gameObject.SetActive(false);
        }
        else
        {
            // For controllers, two instruction lines get localized text and all three lines are
            // moved to x = 0 while keeping their y and z.
            instructionText1.text = string.Empty;
            instructionText2.text = gc.nameDB.GetName("ScrollingInstr4", "Interface");
            instructionText3.text = gc.nameDB.GetName("ScrollingInstr5", "Interface");

            Vector3 original1 = instructionText1.rectTransform.localPosition;
            Vector3 original2 = instructionText2.rectTransform.localPosition;
            Vector3 original3 = instructionText3.rectTransform.localPosition;

            instructionText1.rectTransform.localPosition = new Vector3(0, original1.y, original1.z);
            instructionText2.rectTransform.localPosition = new Vector3(0, original2.y, original2.z);
            instructionText3.rectTransform.localPosition = new Vector3(0, original3.y, original3.z);

            instructionTextImage1.gameObject.SetActive(false);
            instructionTextImage2.gameObject.SetActive(true);
            instructionTextImage3.gameObject.SetActive(true);
            instructionTextImage4.gameObject.SetActive(true);
        }

        // Applied after either branch, so Traits and Floors menus never show the third line or
        // images 3 and 4.
        if (menuType == "Traits" || menuType == "Floors")
        {
            instructionTextImage3.gameObject.SetActive(false);
            instructionTextImage4.gameObject.SetActive(false);
            instructionText3.text = string.Empty;
        }
    }

    /// <summary>
    /// Applies a row press according to menuType; Update also calls it when a twitch vote ends.
    /// </summary>
    public void PushedButton(ButtonHelper myButton)
    {
        // Challenges toggle: each press flips the row's highlight and adds or removes its name in
        // gc.challenges.
        if (menuType == "Challenges")
        {
            if (!myButton.scrollingHighlighted)
            {
                myButton.scrollingHighlighted = true;
                SpriteState st = new UnityEngine.UI.SpriteState();
                st.highlightedSprite = myButton.solidObjectButtonSelected;
                myButton.button.spriteState = st;
                gc.challenges.Add(myButton.scrollingButtonType);
            }
            else
            {
                myButton.scrollingHighlighted = false;
                SpriteState st = new UnityEngine.UI.SpriteState();
                st.highlightedSprite = myButton.solidObjectButton;
                myButton.button.spriteState = st;
                gc.challenges.Remove(myButton.scrollingButtonType);
            }

            // Runs after every toggle, storing gc.challenges into the session data.
            gc.sessionDataBig.challenges = gc.challenges;
        }
        else if (menuType == "Floors")
        {
            // Choosing a floor closes this menu, opens character select, and sets the start level;
            // each floor is two levels apart, Floor1 to 0 through Floor5 to 8, and other names
            // leave curLevel unchanged.
            agent.mainGUI.HideScrollingMenu();
            gc.mainGUI.ShowCharacterSelect();

            switch (myButton.scrollingButtonType)
            {
                case "Floor1":
                    gc.sessionDataBig.curLevel = 0;
                    break;
                case "Floor2":
                    gc.sessionDataBig.curLevel = 2;
                    break;
                case "Floor3":
                    gc.sessionDataBig.curLevel = 4;
                    break;
                case "Floor4":
                    gc.sessionDataBig.curLevel = 6;
                    break;
                case "Floor5":
                    gc.sessionDataBig.curLevel = 8;
                    break;
                default:
                    break;
            }
        }
        
        else if (menuType == "Traits")
        {
            // Manual presses do nothing while a twitch vote is running; Update clears
            // twitchCountdownOn before its own call so the voted row still goes through.
            if (!twitchCountdownOn)
            {
                myButton.scrollingHighlighted = true;
                SpriteState st = new UnityEngine.UI.SpriteState();
                st.highlightedSprite = myButton.solidObjectButtonSelected;
                myButton.button.spriteState = st;

                // Player 1 gains the trait and loses one pending level. At zero, single play loads
                // the next level, and co-op opens the Traits menu for player 2 if they still have
                // levels; otherwise rows are hidden and the menu is rebuilt after 0.1 s for
                // another pick.
                if (agent == gc.playerAgent)
                {
                    gc.playerAgent.statusEffects.AddTrait(myButton.scrollingButtonType);
                    gc.playerAgent.addedEndLevelTrait = true;
                    gc.playerAgent.skillPoints.levelsGained -= 1;
                    gc.audioHandler.Play(agent, "AddTrait");
                    canPressButtons = false;

                    if (gc.playerAgent.skillPoints.levelsGained == 0)
                    {
                        if (!gc.coopMode)
                        {
                            gc.loadLevel.NextLevel();
                        }
                        else
                        {
                            if (gc.playerAgent2.skillPoints.levelsGained > 0)
                            {
                                gc.mainGUI.HideScrollingMenu();
                                gc.mainGUI.ShowScrollingMenu("Traits", null, gc.playerAgent2);
                            }
                            else
                                gc.loadLevel.NextLevel();
                        }

                    }
                    else
                    {
                        //Close old buttons
                        foreach (ButtonHelper button in buttons)
                        {
                            button.gameObject.SetActive(false);
                        }

                        Invoke("OpenScrollingMenu", 0.1f);
                    }
                }
                else
                {
                    // Any agent other than gc.playerAgent is handled as player 2, whose last pick
                    // always loads the next level.
                    gc.playerAgent2.statusEffects.AddTrait(myButton.scrollingButtonType);
                    gc.playerAgent2.addedEndLevelTrait = true;
                    gc.playerAgent2.skillPoints.levelsGained -= 1;
                    gc.audioHandler.Play(agent, "AddTrait");
                    canPressButtons = false;

                    if (gc.playerAgent2.skillPoints.levelsGained == 0)
                    {
                        gc.loadLevel.NextLevel();
                            
                    }
                    else
                    {
                        //Close old buttons
                        foreach (ButtonHelper button in buttons)
                        {
                            button.gameObject.SetActive(false);
                        }

                        Invoke("OpenScrollingMenu", 0.1f);
                    }
                }
            }
        }
        else if (menuType == "Items")
        {
            // Buys the pressed item if it is still locked and affordable from this player's
            // diamonds[agent.isPlayer]; for example 10 diamonds and cost 4 leave 6.
            foreach (Unlock unlock in gc.sessionDataBig.itemUnlocks)
            {
                if (unlock.unlockName == myButton.scrollingButtonType &&
                    !unlock.unlocked &&
                    unlock.cost <= gc.sessionDataBig.diamonds[agent.isPlayer])
                {
                    gc.sessionDataBig.diamonds[agent.isPlayer] -= unlock.cost;
                    gc.unlocks.DoUnlock(myButton.scrollingButtonType, "Item");

                    //Update buttons
                    for (int i = 0; i < numButtons; i++)
                    {
                        // Every row is refreshed because one unlock can make other items'
                        // prerequisites pass; row i is matched to itemUnlocks[i], the same order
                        // OpenScrollingMenu used.
                        SetupItemUnlocks(buttons[i], gc.sessionDataBig.itemUnlocks[i]);
                    }
                }
            }
        }
        else if (menuType == "Loadouts")
        {
            // Only one loadout per player: selecting clears every row's highlight and replaces the
            // list with this one name, while pressing the highlighted row deselects it and leaves
            // the list without it.
            if (!myButton.scrollingHighlighted)
            {
                foreach (ButtonHelper button in buttons)
                {
                    button.scrollingHighlighted = false;

                    SpriteState st = new UnityEngine.UI.SpriteState();
                    st.highlightedSprite = button.solidObjectButton;
                    button.button.spriteState = st;
                }

                myButton.scrollingHighlighted = true;
                SpriteState st2 = new UnityEngine.UI.SpriteState();
                st2.highlightedSprite = myButton.solidObjectButtonSelected;
                myButton.button.spriteState = st2;

                if (agent.isPlayer == 1)
                {
                    gc.sessionDataBig.loadouts1.Clear();
                    gc.sessionDataBig.loadouts1.Add(myButton.scrollingButtonType);
                }
                else if (agent.isPlayer == 2)
                {
                    gc.sessionDataBig.loadouts2.Clear();
                    gc.sessionDataBig.loadouts2.Add(myButton.scrollingButtonType);
                }
            }
            else
            {
                myButton.scrollingHighlighted = false;
                SpriteState st2 = new UnityEngine.UI.SpriteState();
                st2.highlightedSprite = myButton.solidObjectButton;
                myButton.button.spriteState = st2;

                if (agent.isPlayer == 1)
                {
                    gc.sessionDataBig.loadouts1.Remove(myButton.scrollingButtonType);
                }
                else if (agent.isPlayer == 2)
                {
                    gc.sessionDataBig.loadouts2.Remove(myButton.scrollingButtonType);
                }
            }
        }
        else if (menuType == "TraitUnlocks")
        {
            // Same purchase and refresh as Items, using traitUnlocks and the "Trait" category.
            foreach (Unlock unlock in gc.sessionDataBig.traitUnlocks)
            {
                if (unlock.unlockName == myButton.scrollingButtonType &&
                    !unlock.unlocked &&
                    unlock.cost <= gc.sessionDataBig.diamonds[agent.isPlayer])
                {
                    gc.sessionDataBig.diamonds[agent.isPlayer] -= unlock.cost;
                    gc.unlocks.DoUnlock(myButton.scrollingButtonType, "Trait");

                    //Update buttons
                    for (int i = 0; i < numButtons; i++)
                    {
                        SetupTraitUnlocks(buttons[i], gc.sessionDataBig.traitUnlocks[i]);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Fills the details panel for a row, records it as selected, and with a gamepad scrolls so the
    /// row stays in view.
    /// </summary>
    public void ShowDetails(ButtonHelper myButton)
    {
        detailsTitle.text = myButton.scrollingButtonUnlock.unlockRealName;

        detailsText.text = myButton.scrollingButtonUnlock.unlockDescription;

        if (myButton.scrollingButtonUnlock.unlockType == "Item" ||
            myButton.scrollingButtonUnlock.unlockType == "Loadout")
        {
            detailsImage.gameObject.SetActive(true);
            // Only Item and Loadout unlocks show a picture, loaded from Resources by the unlock's
            // name.
            detailsImage.sprite = Resources.Load<Sprite>(myButton.scrollingButtonUnlock.unlockName);
        }
        else
        {
            detailsImage.gameObject.SetActive(false);
        }

        //Check prerequisites
        if (myButton.scrollingButtonUnlock.unlockType == "Item" ||
            myButton.scrollingButtonUnlock.unlockType == "Trait")
        {
            // A disabled Item or Trait row is one still hidden by its prerequisites, so its name,
            // picture and description are replaced by a prerequisite list.
            if (!myButton.button.interactable)
            {
                detailsTitle.text = "?????";
                detailsImage.gameObject.SetActive(false);

                detailsText.text = gc.nameDB.GetName("Prerequisites", "Interface") + ": \n";

                foreach (string prereq in myButton.scrollingButtonUnlock.prerequisites)
                {
                    bool hideForNow = false;

                    // A prerequisite not unlocked as an Item goes to this branch, where only Item
                    // rows add text: the item's name, or "?????" with no line break if that
                    // prerequisite is itself not yet available.
                    if (!gc.unlocks.IsUnlocked(prereq, "Item"))
                    {
                        if (myButton.scrollingButtonUnlock.unlockType == "Item")
                        {
                            foreach (Unlock unlock in gc.sessionDataBig.itemUnlocks)
                            {
                                if (unlock.unlockName == prereq && !unlock.nowAvailable)
                                    hideForNow = true;
                            }
                        }

                        if (hideForNow)
                            detailsText.text += "?????";
                        else
                        {
                            if (myButton.scrollingButtonUnlock.unlockType == "Item")
                                detailsText.text += gc.nameDB.GetName(prereq, "Item") + "\n";
                        }
                            
                    }
                    else if (!gc.unlocks.IsUnlocked(prereq, "Trait"))
                    {
                        if (myButton.scrollingButtonUnlock.unlockType == "Trait")
                        {
                            foreach (Unlock unlock in gc.sessionDataBig.traitUnlocks)
                            {
                                if (unlock.unlockName == prereq && !unlock.nowAvailable)
                                    hideForNow = true;
                            }
                        }

                        if (hideForNow)
                            detailsText.text += "?????";
                        else
                        {
                            if (myButton.scrollingButtonUnlock.unlockType == "Trait")
                                detailsText.text += gc.nameDB.GetName(prereq, "StatusEffect") + "\n";
                        }
                            
                    }
                }
            }
            
        }
        
        // Recorded so gamepad paging in Update moves from this row.
        curSelectedButtonNum = myButton.scrollingButtonNum;
        curSelectedButton = myButton;

        if (agent.controllerType == "Gamepad")
        {
            // Each row past the first five moves the bar by 1 / (numButtons - 12); with 30 rows,
            // row 15 gives 1 - 10/18 ≈ 0.44 and row 23 gives 0. With 12 or fewer rows the divisor
            // is zero.
            scrollBar.value = 1.0f - (yOffset / (((numButtons - numButtonsOnScreen) * yOffset))) * (myButton.scrollingButtonNum - ((numButtonsOnScreen / 2.0f) - 1));
        }
    }


    /// <summary>
    /// Input is read only while an agent is set and canPressButtons is true; time and the twitch
    /// countdown advance regardless.
    /// </summary>
    void Update()
    {
        if (agent != null && canPressButtons)
        {
            if (agent == gc.playerAgent)
            {
                if (agent.controllerType == "Keyboard")
                {
                    //Scrollwheel up
                    if (Input.GetAxis("Mouse ScrollWheel") < 0f)
                    {
                        // Each wheel notch moves by two rows' share of the scroll range, 2 /
                        // (numButtons - 12); with 30 rows that is 2/18 ≈ 0.11.
                        scrollBar.value = scrollBar.value - (yOffset / (((numButtons - numButtonsOnScreen) * yOffset)) * 2);
                    }
                    //Scrollwheel down
                    else if (Input.GetAxis("Mouse ScrollWheel") > 0f)
                    {
                        scrollBar.value = scrollBar.value + (yOffset / (((numButtons - numButtonsOnScreen) * yOffset)) * 2);
                    }

                    // Keyboard players can close the menu with the special ability key as well as
                    // cancel, but neither closes it while gc.finishedLevel is set.
                    if (gc.playerControl.pressButtonDown("SpecialAbilityK", agent) && !gc.finishedLevel)
                    {
                        gc.playerAgent.mainGUI.HideScrollingMenu();
                    }
                }

                if (gc.playerControl.pressButtonDown("UICancel", agent) && !gc.finishedLevel)
                {
                    gc.playerAgent.mainGUI.HideScrollingMenu();
                }

                if (agent.controllerType == "Gamepad")
                {
                    if (gc.playerControl.pressButtonDown("UIPageDown", agent))
                    {
                        // Paging jumps ten rows from the last row shown in details, clamped to the
                        // list; with 30 rows, paging down from row 25 lands on row 29.
                        int tempSelectedNum = Mathf.Clamp(curSelectedButtonNum + 10, 0, (int)numButtons - 1);
                        agent.mainGUI.curSelected = buttons[tempSelectedNum].GetComponent<Selectable>();
                        agent.mainGUI.curSelectedChild = tempSelectedNum;
                    }
                    else if (gc.playerControl.pressButtonDown("UIPageUp", agent))
                    {
                        int tempSelectedNum = Mathf.Clamp(curSelectedButtonNum - 10, 0, (int)numButtons - 1);
                        agent.mainGUI.curSelected = buttons[tempSelectedNum].GetComponent<Selectable>();
                        agent.mainGUI.curSelectedChild = tempSelectedNum;
                    }
                }
            }
            else if (agent == gc.playerAgent2)
            {
                // Player 2 gets cancel and gamepad paging only, with no mouse wheel or
                // special-ability close.
                if (gc.playerControl.pressButtonDown("UICancel", agent) && !gc.finishedLevel)
                {
                    gc.playerAgent2.mainGUI.HideScrollingMenu();
                }

                if (agent.controllerType == "Gamepad")
                {
                    if (gc.playerControl.pressButtonDown("UIPageDown", agent))
                    {
                        int tempSelectedNum = Mathf.Clamp(curSelectedButtonNum + 10, 0, (int)numButtons - 1);
                        agent.mainGUI.curSelected = buttons[tempSelectedNum].GetComponent<Selectable>();
                        agent.mainGUI.curSelectedChild = tempSelectedNum;
                    }
                    else if (gc.playerControl.pressButtonDown("UIPageUp", agent))
                    {
                        int tempSelectedNum = Mathf.Clamp(curSelectedButtonNum - 10, 0, (int)numButtons - 1);
                        agent.mainGUI.curSelected = buttons[tempSelectedNum].GetComponent<Selectable>();
                        agent.mainGUI.curSelectedChild = tempSelectedNum;
                    }
                }
            }
        }

        timeOnMenu += Time.deltaTime;

        if (twitchCountdownOn)
        {
            twitchCountdown += Time.deltaTime;

            // When the limit is reached the countdown stops before the press, so PushedButton's
            // Traits branch accepts it; a tally of -1 picks a random row, otherwise the tallied
            // index is pressed.
            if (twitchCountdown >= twitchCountdownLimit)
            {
                twitchCountdownOn = false;
                int index = 0;

                int tallyResult = gc.twitchFunctions.TallyVote();
                if (tallyResult == -1)
                    index = Random.Range(0, buttons.Count);
                else
                    index = tallyResult;

                PushedButton(buttons[index]);
            }
        }
    }
}
