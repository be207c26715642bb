/*
 * Serializable records for a timed status effect, with its countdown and display flags, and for a
 * trait, with its name and flags.
 */
using UnityEngine;


[System.Serializable]
public class StatusEffect
{


    public string statusEffectName;
    public int curTime;
    public int prevTime;
    public bool onDisplay;
    public int startTime;
    public bool infiniteTime;
    public bool keepBetweenLevels = true;
    public Agent causingAgent;
    

}

[System.Serializable]
public class Trait
{

    public string traitName;
    public bool requiresUpdates;
    public bool addedInGame;

}
