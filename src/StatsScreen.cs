/*
 * Fills an end-of-level or death stats panel for one player agent, using per-player counters from
 * the game controller and totals carried in session data, and moves the game on when the player
 * confirms. Update calls ShowStats every frame until dontChangeStats is set, and it counts time in
 * timeToNextStep. ShowStats rewrites a line only when its counter changed since the last frame or
 * on the first pass in a mode. On a finished level it awards skill points once and resets the
 * timer. Continue waits half a second after that, hides the prompt and, in co-op once both prompts
 * are hidden, calls NextStep, which opens trait selection or loads the next level.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsScreen : MonoBehaviour
{

    GameController gc;
    Transform tr;

    /// <summary>
    /// Agent whose stats are shown; its isPlayer value is the index for every per-player stats
    /// array and session entry read below.
    /// </summary>
    public Agent agent;

    public Text killed;
    public Text knockedOut;
    public Text indirectlyKilled;
    public Text innocentsKilled;
    public Text angered;
    public Text damageTaken;
    public Text timeTaken;
    public Text destruction;
    public Text stoleItems;
    public Text floorNum;
    public Text totalDeaths;
    public Text deathMethod;
    public Text deathKiller;
    public Text instructionText;

    /// <summary>
    /// Set just before NextStep runs; from then on Update stops calling ShowStats, which freezes
    /// the panel.
    /// </summary>
    public bool dontChangeStats;

    /// <summary>
    /// Guards the skill point awards, so a finished level pays them only once for this screen
    /// instance.
    /// </summary>
    public bool gavePoints;
    /// <summary>
    /// Guards the death-screen log line and the EndGame analytics send, so they happen only once.
    /// </summary>
    public bool gaveHighScore;
    /// <summary>
    /// True until the first ShowStats pass in the normal mode. It forces every line to be written
    /// even when the counters equal the previous values, which start at zero.
    /// </summary>
    public bool firstTimeNormal;
    /// <summary>
    /// Kept apart from firstTimeNormal, so switching to the death screen rewrites every line once
    /// in the death format.
    /// </summary>
    public bool firstTimeDeath;

    /// <summary>
    /// Seconds counted by Update. It is reset to 0 when points are awarded, and Continue acts only
    /// once it reaches 0.5.
    /// </summary>
    public float timeToNextStep;

    /// <summary>
    /// Counter values from the previous ShowStats pass, compared each frame so a Text is rebuilt
    /// only when its number changed.
    /// </summary>
    public int previousKilled;
    public int previousKnockedOut;
    public int previousIndirectlyKilled;
    public int previousInnocentsKilled;
    public int previousAngered;
    public int previousDamageTaken;
    public float previousTimeTaken;
    public int previousDestruction;
    public int previousStoleItems;
    public int previousTotalDeaths;

    void Awake()
    {
        // Caches the shared controller; every stats, name and level call below goes through it.
        gc = GameController.gameController;
        tr = transform;

        // Each Text is found by child name under this panel, so these exact children must exist;
        // FindChild returns null for a missing one and the GetComponent call on it throws.
        killed = tr.FindChild("StatKilled").GetComponent<Text>();
        knockedOut = tr.FindChild("StatKnockedOut").GetComponent<Text>();
        innocentsKilled = tr.FindChild("StatInnocentsKilled").GetComponent<Text>();
        angered = tr.FindChild("StatAngered").GetComponent<Text>();
        damageTaken = tr.FindChild("StatDamageTaken").GetComponent<Text>();
        timeTaken = tr.FindChild("StatTimeTaken").GetComponent<Text>();
        destruction = tr.FindChild("StatDestruction").GetComponent<Text>();
        stoleItems = tr.FindChild("StatStoleItems").GetComponent<Text>();
        floorNum = tr.FindChild("StatFloorNum").GetComponent<Text>();
        totalDeaths = tr.FindChild("StatTotalDeaths").GetComponent<Text>();
        deathMethod = tr.FindChild("StatDeathMethod").GetComponent<Text>();
        deathKiller = tr.FindChild("StatDeathKiller").GetComponent<Text>();
        instructionText = tr.FindChild("InstructionText").GetComponent<Text>();

        firstTimeNormal = true;
        firstTimeDeath = true;

    }

    public void ShowStats()
    {


        // isPlayer is used directly as an array index, so player 1 reads slot 1 and player 2 reads
        // slot 2.
        int checkIsPlayer = agent.isPlayer;

        // Level time in seconds is split into zero-padded minutes and seconds: 125.7 gives
        // floor(2.095) = 2 and floor(5.7) = 5, shown as 02:05.
        string levelMin = (Mathf.Floor(gc.stats.timeTaken[checkIsPlayer] / 60)).ToString("00");
        string levelSec = (Mathf.Floor(gc.stats.timeTaken[checkIsPlayer] % 60)).ToString("00");

        // Whole-run time adds the level time to the time stored in session data; with 125.7 now
        // and 300 stored, 425.7 becomes 07:05.
        string gameMin = (Mathf.Floor((gc.stats.timeTaken[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].timeTaken) / 60)).ToString("00");
        string gameSec = (Mathf.Floor((gc.stats.timeTaken[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].timeTaken) % 60)).ToString("00");

        //If on the death screen
        if (gc.mainGUI.questNotification.deathSequenceBegan)
        {


            // On the death screen each line shows only the run total, which is the current level
            // counter plus the stored end stats; for example, 3 kills now and 10 before shows 13.
            if (previousKilled != gc.stats.killed[checkIsPlayer] || firstTimeDeath)
            {
                killed.text = "<color=white>" + gc.nameDB.GetName("StatsKilled", "Interface") + ": </color>" + (gc.stats.killed[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].killed);
            }
            if (previousKnockedOut != gc.stats.knockedOut[checkIsPlayer] || firstTimeDeath)
            {
                knockedOut.text = "<color=white>" + gc.nameDB.GetName("StatsKnockedOut", "Interface") + ": </color>" + (gc.stats.knockedOut[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].knockedOut);
            }
            if (previousAngered != gc.stats.angered[checkIsPlayer] || firstTimeDeath)
            {
                angered.text = "<color=white>" + gc.nameDB.GetName("StatsAngered", "Interface") + ": </color>" + (gc.stats.angered[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].angered);
            }
            if (previousInnocentsKilled != gc.stats.innocentsKilled[checkIsPlayer] || firstTimeDeath)
            {
                innocentsKilled.text = "<color=white>" + gc.nameDB.GetName("StatsInnocentsKilled", "Interface") + ": </color>" + (gc.stats.innocentsKilled[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].innocentsKilled);
            }
            if (previousDamageTaken != gc.stats.damageTaken[checkIsPlayer] || firstTimeDeath)
            {
                damageTaken.text = "<color=white>" + gc.nameDB.GetName("StatsDamageTaken", "Interface") + ": </color>" + (gc.stats.damageTaken[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].damageTaken);
            }
            // The time line uses the run-total minutes and seconds computed above.
            if (previousTimeTaken != gc.stats.timeTaken[checkIsPlayer] || firstTimeDeath)
            {
                timeTaken.text = "<color=white>" + gc.nameDB.GetName("StatsTimeTaken", "Interface") + ": </color>" + gameMin + ":" + gameSec;
            }
            if (previousDestruction != gc.stats.destruction[checkIsPlayer] || firstTimeDeath)
            {
                destruction.text = "<color=white>" + gc.nameDB.GetName("StatsDestruction", "Interface") + ": </color>" + (gc.stats.destruction[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].destruction);
            }


            // The floor name is written every frame, without a change check.
            floorNum.text = gc.floorName;
            if (previousTotalDeaths != gc.sessionDataBig.totalDeaths || firstTimeDeath)
            {
                totalDeaths.text = "<color=white>" + gc.nameDB.GetName("StatsTotalDeaths", "Interface") + ": </color>" + gc.sessionDataBig.totalDeaths;
            }

            // The death method is looked up under a DeathMethod_ key. If the text then contains
            // "E_", the item name is tried, and if it still contains it, the object name is used.
            deathMethod.text = "<color=white>" + gc.nameDB.GetName("StatsDeathMethod", "Interface") + ": </color>" + gc.nameDB.GetName("DeathMethod_" + agent.deathMethod, "Interface");
            if (deathMethod.text.Contains("E_"))
            {
                deathMethod.text = "<color=white>" + gc.nameDB.GetName("StatsDeathMethod", "Interface") + ": </color>" + gc.nameDB.GetName(agent.deathMethodItem, "Item");
            }
            if (deathMethod.text.Contains("E_"))
            {
                deathMethod.text = "<color=white>" + gc.nameDB.GetName("StatsDeathMethod", "Interface") + ": </color>" + gc.nameDB.GetName(agent.deathMethodObject, "Object");
            }

            // The killer line is blank for these killer values, including the empty string; any
            // other value is looked up as an agent name.
            if (agent.deathKiller == "Playerr" || agent.deathKiller == "Playerr2" || agent.deathKiller == "Nature" || agent.deathKiller == "Self" || agent.deathKiller == string.Empty)
            {
                deathKiller.text = string.Empty;
            }
            else
            {
                deathKiller.text = "<color=white>" + gc.nameDB.GetName("StatsDeathKiller", "Interface") + ": </color>" + gc.nameDB.GetName(agent.deathKiller, "Agent");
            }

            instructionText.text = string.Empty;

            // Runs on the first death-screen frame only: it logs the death cause and sends the
            // EndGame analytics event.
            if (!gaveHighScore)
            {
                gaveHighScore = true;

                Debug.Log("Player " + agent.isPlayer + " - deathMethod: " + agent.deathMethod + " - deathKiller: " + agent.deathKiller);
                gc.analyticsFunctions.SendData("EndGame");


            }
            firstTimeDeath = false;


        }
        else
        {
            
            // The normal screen shows each counter as level value / run total, for example 3 / 13
            // for 3 kills now and 10 stored.
            if (previousKilled != gc.stats.killed[checkIsPlayer] || firstTimeNormal)
            {
                killed.text = "<color=white>" + gc.nameDB.GetName("StatsKilled", "Interface") + ": </color>" + gc.stats.killed[checkIsPlayer] + " / " + (gc.stats.killed[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].killed);
            }
            if (previousKnockedOut != gc.stats.knockedOut[checkIsPlayer] || firstTimeNormal)
            {
                knockedOut.text = "<color=white>" + gc.nameDB.GetName("StatsKnockedOut", "Interface") + ": </color>" + gc.stats.knockedOut[checkIsPlayer] + " / " + (gc.stats.knockedOut[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].knockedOut);
            }
            if (previousAngered != gc.stats.angered[checkIsPlayer] || firstTimeNormal)
            {
                angered.text = "<color=white>" + gc.nameDB.GetName("StatsAngered", "Interface") + ": </color>" + gc.stats.angered[checkIsPlayer] + " / " + (gc.stats.angered[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].angered);
            }
            if (previousInnocentsKilled != gc.stats.innocentsKilled[checkIsPlayer] || firstTimeNormal)
            {
                innocentsKilled.text = "<color=white>" + gc.nameDB.GetName("StatsInnocentsKilled", "Interface") + ": </color>" + gc.stats.innocentsKilled[checkIsPlayer] + " / " + (gc.stats.innocentsKilled[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].innocentsKilled);
            }
            if (previousDamageTaken != gc.stats.damageTaken[checkIsPlayer] || firstTimeNormal)
            {
                damageTaken.text = "<color=white>" + gc.nameDB.GetName("StatsDamageTaken", "Interface") + ": </color>" + gc.stats.damageTaken[checkIsPlayer] + " / " + (gc.stats.damageTaken[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].damageTaken);
            }
            if (previousTimeTaken != gc.stats.timeTaken[checkIsPlayer] || firstTimeNormal)
            {
                // Shows both times, for example 02:05 / 07:05 for the level and the run.
                timeTaken.text = "<color=white>" + gc.nameDB.GetName("StatsTimeTaken", "Interface") + ": </color>" + levelMin + ":" + levelSec + " / " + gameMin + ":" + gameSec;
            }
            if (previousDestruction != gc.stats.destruction[checkIsPlayer] || firstTimeNormal)
            {
                destruction.text = "<color=white>" + gc.nameDB.GetName("StatsDestruction", "Interface") + ": </color>" + gc.stats.destruction[checkIsPlayer] + " / " + (gc.stats.destruction[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].destruction);
            }
            if (previousStoleItems != gc.stats.stoleItems[checkIsPlayer] || firstTimeNormal)
            {
                stoleItems.text = "<color=white>" + gc.nameDB.GetName("StatsStoleItems", "Interface") + ": </color>" + gc.stats.stoleItems[checkIsPlayer] + " / " + (gc.stats.stoleItems[checkIsPlayer] + gc.sessionData.endStats[checkIsPlayer].stoleItems);
            }


            floorNum.text = gc.floorName;
            if (previousTotalDeaths != gc.sessionDataBig.totalDeaths || firstTimeNormal)
            {
                totalDeaths.text = "<color=white>" + gc.nameDB.GetName("StatsTotalDeaths", "Interface") + ": </color>" + gc.sessionDataBig.totalDeaths;
            }

            // The death lines stay empty outside the death screen.
            deathMethod.text = string.Empty;
            deathKiller.text = string.Empty;

            // The prompt appears only after the level is finished; it names E for the keyboard
            // controller type and A for any other.
            if (gc.finishedLevel)
            {
                if(agent.controllerType == "Keyboard")
                {
                    instructionText.text = "<color=yellow>" + gc.nameDB.GetName("StatsInstr1", "Interface") + " E " + gc.nameDB.GetName("StatsInstr2", "Interface") + "</color>";
                }
                else
                {
                    instructionText.text = "<color=yellow>" + gc.nameDB.GetName("StatsInstr1", "Interface") + " A " + gc.nameDB.GetName("StatsInstr2", "Interface") + "</color>";
                }

            }

            // Points are awarded once, on the first frame a finished level is seen. timeToNextStep
            // restarts here, so Continue waits 0.5 seconds from this point.
            if (gc.finishedLevel && !gavePoints)
            {
                gavePoints = true;
                timeToNextStep = 0;

                // Only an agent whose health is not 0 earns awards. Each check below adds its
                // award on its own, so one level can earn several; with no guns and no melee used,
                // both NoGuns and OnlyFists are added.
                if (agent.health != 0)
                {
                    if (!gc.stats.gunsUsed[checkIsPlayer])
                    {
                        agent.skillPoints.AddPoints("NoGuns");
                    }
                    if (!gc.stats.meleeUsed[checkIsPlayer] && !gc.stats.gunsUsed[checkIsPlayer])
                    {
                        agent.skillPoints.AddPoints("OnlyFists");
                    }
                    // Destruction pays at 30 or more, and NoDestruction at exactly 0; StoleLots
                    // needs 15 or more stolen items.
                    if (gc.stats.destruction[checkIsPlayer] >= 30)
                    {
                        agent.skillPoints.AddPoints("Destruction");
                    }
                    if (gc.stats.destruction[checkIsPlayer] == 0)
                    {
                        agent.skillPoints.AddPoints("NoDestruction");
                    }
                    if (gc.stats.stoleItems[checkIsPlayer] >= 15)
                    {
                        agent.skillPoints.AddPoints("StoleLots");
                    }
                    if (gc.stats.angered[checkIsPlayer] == 0)
                    {
                        agent.skillPoints.AddPoints("NoAngerLevel");
                    }
                    // NoKillLevel needs both direct and indirect kills at 0, while Massacre and
                    // ManySleeping need 20 or more.
                    if (gc.stats.killed[checkIsPlayer] == 0 && gc.stats.indirectlyKilled[checkIsPlayer] == 0)
                    {
                        agent.skillPoints.AddPoints("NoKillLevel");
                    }
                    if (gc.stats.killed[checkIsPlayer] >= 20)
                    {
                        agent.skillPoints.AddPoints("Massacre");
                    }
                    if (gc.stats.knockedOut[checkIsPlayer] >= 20)
                    {
                        agent.skillPoints.AddPoints("ManySleeping");
                    }
                    if (gc.stats.damageTaken[checkIsPlayer] == 0)
                    {
                        agent.skillPoints.AddPoints("NoDamageTaken");
                    }
                    // TimeBonus goes to a level finished in under 120 seconds of timeTaken.
                    if (gc.stats.timeTaken[checkIsPlayer] < 120)
                    {
                        agent.skillPoints.AddPoints("TimeBonus");
                    }
                }
            }

            firstTimeNormal = false;

        }




        // Snapshots every counter after drawing, so the next frame's comparisons see only changes
        // made in between.
        previousKilled = gc.stats.killed[checkIsPlayer];
        previousKnockedOut = gc.stats.knockedOut[checkIsPlayer];
        previousIndirectlyKilled = gc.stats.indirectlyKilled[checkIsPlayer];
        previousInnocentsKilled = gc.stats.innocentsKilled[checkIsPlayer];
        previousAngered = gc.stats.angered[checkIsPlayer];
        previousDamageTaken = gc.stats.damageTaken[checkIsPlayer];
        previousTimeTaken = gc.stats.timeTaken[checkIsPlayer];
        previousDestruction = gc.stats.destruction[checkIsPlayer];
        previousStoleItems = gc.stats.stoleItems[checkIsPlayer];
        previousTotalDeaths = gc.sessionDataBig.totalDeaths;


    }

    /// <summary>
    /// Ignored until 0.5 seconds after points were awarded, and also while the prompt is hidden or
    /// the level is unfinished.
    /// </summary>
    public void Continue()
    {
        if(timeToNextStep >= 0.5f)
        {
            if (instructionText.gameObject.activeSelf)
            {
                if (gc.finishedLevel)
                {
                    // Hiding the prompt marks this player as ready; the co-op branches read the
                    // other player's prompt to see whether they are ready too.
                    instructionText.gameObject.SetActive(false);

                    if (!gc.coopMode)
                    {
                        dontChangeStats = true;
                        NextStep();
                    }
                    else
                    {
                        //If player 1 is active
                        if (agent.isPlayer == 1)
                        {
                            // Only the second player to confirm advances; the first one just hides
                            // their prompt and waits.
                            if (!gc.playerAgent2.mainGUI.statsScreenScript.instructionText.gameObject.activeSelf)
                            {
                                dontChangeStats = true;
                                NextStep();
                            }

                        }
                        else if (agent.isPlayer == 2)
                        {
                            if (!gc.playerAgent.mainGUI.statsScreenScript.instructionText.gameObject.activeSelf)
                            {
                                dontChangeStats = true;
                                NextStep();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A single player goes to trait selection when levels were gained, or straight to the next
    /// level otherwise.
    /// </summary>
    public void NextStep()
    {

        if (!gc.coopMode)
        {
            if (gc.playerAgent.skillPoints.levelsGained > 0)
            {
                gc.mainGUI.HideStatsScreen();
                gc.mainGUI.ShowScrollingMenu("Traits", null, gc.playerAgent);
            }
            else
            {
                gc.loadLevel.NextLevel();
            }
        }
        else if (gc.coopMode)
        {
            // In co-op both stats screens close first. Player 1's pending levels come before
            // player 2's, and the next level loads only when neither player has levels to spend.
            gc.mainGUI.HideStatsScreen();
            gc.playerAgent2.mainGUI.HideStatsScreen();

            if (gc.playerAgent.skillPoints.levelsGained > 0)
            {
                gc.mainGUI.HideStatsScreen();

                gc.mainGUI.ShowScrollingMenu("Traits", null, gc.playerAgent);

                //Choose to level up first
            }
            else if (gc.playerAgent2.skillPoints.levelsGained > 0)
            {
                gc.mainGUI.HideStatsScreen();

                gc.mainGUI.ShowScrollingMenu("Traits", null, gc.playerAgent2);
            }
            else
            {

                gc.loadLevel.NextLevel();

            }
        }

    }


    /// <summary>
    /// Stats redraw every frame until dontChangeStats is set, but the timer keeps counting either
    /// way.
    /// </summary>
    void Update()
    {

        if (!dontChangeStats)
        {
            ShowStats();
        }

        // Time.deltaTime is scaled, so the 0.5 second wait stretches when timeScale is below 1 and
        // stops at 0.
        timeToNextStep += Time.deltaTime;
    }
}
