/*
 * Holds status-effect names as one-column rows of English text, collected by StatusEffectNameDB in
 * a list that AddRowGeneric fills one row at a time and Clear empties. Lookups turn a rowIds
 * value, or a name parsed into one with Enum.Parse, into an integer and use it directly as the
 * list position. Rows must therefore be added in the same order as the enum members for each name
 * to reach its own row. Failed lookups are logged through Unity's Debug.LogError and return null
 * instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace Google2u
{
/// <summary>
/// Serializable lets Unity store the public _English field; the constructor ignores its STRING_ID
/// argument and keeps only the trimmed English text, so a null English value throws there.
/// </summary>
[System.Serializable]
public class StatusEffectNameDBRow : IGoogle2uRow
{
    //column name and type
    public string _English;

    //constructor
    public StatusEffectNameDBRow(string __STRING_ID, string __English)
    {
        //argument 1: _STRING_ID is STRING_ID
        //argument 2: _English is English
                _English = __English.Trim();
    }

    //Length - number of non-key columns (so, the columns which directly correspond to the members of this class)
    public int Length
    {
        // One, because _English is the only non-key column and 0 is the only index
        // GetStringDataByIndex answers.
        get { return 1; }
    }

    //index operator - returns non-key column, by index
    public string this[int i]
    {
        get
        {
            return GetStringDataByIndex (i);
        }
    }
    //getter for non-key string columns by index
    public string GetStringDataByIndex(int index)
    {
        // Any index other than 0, negative ones included, falls through the switch and returns
        // this empty string rather than throwing.
        string retVal = string.Empty;
        switch (index)
        {
            case 0:
                retVal = _English.ToString();
                break;
        }
        return retVal;
    }

    //getter for non-key columns by name
    public string GetStringData(string colID)
    {
        string retVal = string.Empty;
        // The match is exact and case-sensitive and includes the leading underscore: "_English"
        // returns the text, while "English" returns an empty string.
        switch (colID)
        {
            case "_English":
                retVal = _English.ToString();
                break;
        }
        return retVal;
    }

    //debug string - prints name and values of all columns
    public override string ToString()
    {
        string str = string.Empty;
        // A row built from "  Stun " gives "{_English : Stun} ", trimmed by the constructor and
        // ending in a space.
        str += "{_English : " + _English.ToString() + "} ";
        return str;
    }
}

/// <summary>
/// Every lookup below treats a rowIds value as a position in Rows, so the list order is the only
/// link between a row and its name.
/// </summary>
public class StatusEffectNameDB : Google2uComponentBase, IGoogle2uDB
{
    /// <summary>
    /// Same names in the same order as rowIds, so rowNames[i] names enum value i and the row
    /// expected at Rows[i].
    /// </summary>
    public string[] rowNames = new string[] { "AboveTheLaw", "Accurate", "Acid", "AlwaysCrit", "Attractive", "BadHearing", "BadVision", "Backstabber", "BananaLover", "BigBullets", "BigMelee", "BloodyMess", "BulletForceField", "CanSpeakAllLanguages", "CantSpeakEnglish", "CantUseGuns", "CantUseWeapons", "DontTriggerFloorHazards", "Drunk", "ElectroTouch", "Enraged", "Enraged_B", "Fast", "FastLunge", "FastMelee", "GoodThrower", "GoodTrader", "BadTrader", "GunKnockback", "HearingBlocked", "IdentifyScience", "IncreasedCritChance", "IncreaseAllStats", "DecreaseAllStats", "IgnoreLasers", "IncreaseStrength", "IncreaseEndurance", "IncreaseAccuracy", "IncreaseSpeed", "DecreaseStrength", "DecreaseEndurance", "DecreaseAccuracy", "DecreaseSpeed", "Giant", "HatesGorilla", "HatesScientist", "HatesRivalGang", "Invincible", "Invisible", "InvisibleLimited", "InvisibleToCameras", "InvisibleToHumans", "KillerThrower", "KnockbackLess", "KnockbackMore", "LessDamageAligned", "Likeable", "Unlikeable", "LowCostJobs", "HighCostJobs", "NoCostJobs", "MedicalProfessional", "MoreFollowers", "NoFollowers", "NiceSmelling", "Nicotine", "NoEffect", "NumbToPain", "OnFire", "Paralyzed", "Pickpocket", "Poisoned", "RegenerateHealth", "RegenerateHealthWhenLow", "ResistDamageSmall", "ResistDamageMedium", "ResistDamageLarge", "ResistBullets", "ResistBulletsSmall", "ResistFire", "ResistGas", "Resurrection", "ScienceExpert", "Shrunk", "Frozen", "SleepKiller", "Slow", "StatusEffectsLonger", "StatusEffectsShorter", "Strength", "StrengthPlus1", "Weak", "StrongLunge", "SuperchargeHealth", "TechExpert", "NoTechSkill", "TheLaw", "TouchDamage", "Tranquilized", "Loud", "Confused", "MoreKnockingThroughWalls", "StrongFists", "StartWithFollowers", "NoOwnCheckOnBreak", "GenericAgentsAligned", "LongLunge", "HardToShoot", "DontHitAligned", "BloodRestoresHealth", "ServeDrinks", "ArtOfTheDeal", "Recharged", "Dizzy", "FullHealth", "Diminutive", "Naked", "ExtraLife", "Backstab", "Ghost" };

    /// <summary>
    /// Members take implicit values from 0 upward: AboveTheLaw is 0, Acid is 2, and Ghost is the
    /// last index.
    /// </summary>
    public enum rowIds
    {
        AboveTheLaw,
        Accurate,
        Acid,
        AlwaysCrit,
        Attractive,
        BadHearing,
        BadVision,
        Backstabber,
        BananaLover,
        BigBullets,
        BigMelee,
        BloodyMess,
        BulletForceField,
        CanSpeakAllLanguages,
        CantSpeakEnglish,
        CantUseGuns,
        CantUseWeapons,
        DontTriggerFloorHazards,
        Drunk,
        ElectroTouch,
        Enraged,
        Enraged_B,
        Fast,
        FastLunge,
        FastMelee,
        GoodThrower,
        GoodTrader,
        BadTrader,
        GunKnockback,
        HearingBlocked,
        IdentifyScience,
        IncreasedCritChance,
        IncreaseAllStats,
        DecreaseAllStats,
        IgnoreLasers,
        IncreaseStrength,
        IncreaseEndurance,
        IncreaseAccuracy,
        IncreaseSpeed,
        DecreaseStrength,
        DecreaseEndurance,
        DecreaseAccuracy,
        DecreaseSpeed,
        Giant,
        HatesGorilla,
        HatesScientist,
        HatesRivalGang,
        Invincible,
        Invisible,
        InvisibleLimited,
        InvisibleToCameras,
        InvisibleToHumans,
        KillerThrower,
        KnockbackLess,
        KnockbackMore,
        LessDamageAligned,
        Likeable,
        Unlikeable,
        LowCostJobs,
        HighCostJobs,
        NoCostJobs,
        MedicalProfessional,
        MoreFollowers,
        NoFollowers,
        NiceSmelling,
        Nicotine,
        NoEffect,
        NumbToPain,
        OnFire,
        Paralyzed,
        Pickpocket,
        Poisoned,
        RegenerateHealth,
        RegenerateHealthWhenLow,
        ResistDamageSmall,
        ResistDamageMedium,
        ResistDamageLarge,
        ResistBullets,
        ResistBulletsSmall,
        ResistFire,
        ResistGas,
        Resurrection,
        ScienceExpert,
        Shrunk,
        Frozen,
        SleepKiller,
        Slow,
        StatusEffectsLonger,
        StatusEffectsShorter,
        Strength,
        StrengthPlus1,
        Weak,
        StrongLunge,
        SuperchargeHealth,
        TechExpert,
        NoTechSkill,
        TheLaw,
        TouchDamage,
        Tranquilized,
        Loud,
        Confused,
        MoreKnockingThroughWalls,
        StrongFists,
        StartWithFollowers,
        NoOwnCheckOnBreak,
        GenericAgentsAligned,
        LongLunge,
        HardToShoot,
        DontHitAligned,
        BloodRestoresHealth,
        ServeDrinks,
        ArtOfTheDeal,
        Recharged,
        Dizzy,
        FullHealth,
        Diminutive,
        Naked,
        ExtraLife,
        Backstab,
        Ghost
    }

        public List<StatusEffectNameDBRow> Rows = new List<StatusEffectNameDBRow>();

    public override void AddRowGeneric(List<string>input)
    {
        // input[0] is the row key and input[1] the English text; the key is dropped here, and a
        // list with fewer than two entries throws.
        Rows.Add(new StatusEffectNameDBRow(input[0], input[1]));
    }

	/// <summary>
	/// Lets a reload start again at index 0; without it, new rows land after the old ones and every
	/// lookup keeps returning the old rows.
	/// </summary>
	public override void Clear () {
		Rows.Clear ();
	}
    public IGoogle2uRow GetGenRow(string in_RowString)
    {
        IGoogle2uRow retVal = null;
        try
        {
            // Enum.Parse is case-sensitive here, so "acid" fails while "Acid" gives 2 and returns
            // Rows[2]; a numeric string such as "2" also parses.
            retVal = Rows[(int)System.Enum.Parse(typeof(rowIds), in_RowString)];
        }
        catch (ArgumentException)
        {
          // This handler also receives ArgumentNullException for a null name and
          // ArgumentOutOfRangeException when the name parses but Rows is too short, since both
          // derive from ArgumentException; all are logged with this message.
          UnityEngine.Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
        }
        // Null when the lookup failed, so callers must check before reading the row.
        return retVal;
    }
    public IGoogle2uRow GetGenRow(rowIds in_RowID)
    {
        IGoogle2uRow retVal = null;
        try
        {
            // List indexing throws ArgumentOutOfRangeException for a missing row, which is logged
            // here and null returned.
            retVal =Rows[(int)in_RowID];
        }
        catch (ArgumentOutOfRangeException e)
        {
            UnityEngine.Debug.LogError(in_RowID + " not found: " + e.Message);
        }
        return retVal;
    }
    /// <summary>
    /// Typed counterpart of GetGenRow(rowIds): the same index rule, but the result is a
    /// StatusEffectNameDBRow, so _English can be read without a cast.
    /// </summary>
    public StatusEffectNameDBRow GetRow(rowIds in_RowID)
    {
        StatusEffectNameDBRow retVal = null;
        try
        {
            // Same as GetGenRow: an index past the loaded rows, or a cast value outside the enum,
            // throws ArgumentOutOfRangeException, which this catch logs.
            retVal = Rows[(int)in_RowID];
        }
        catch (ArgumentOutOfRangeException e)
        {
            UnityEngine.Debug.LogError(in_RowID + " not found: " + e.Message);
        }
        return retVal;
    }
    public StatusEffectNameDBRow GetRow(string in_RowString)
    {
        StatusEffectNameDBRow retVal = null;
        try
        {
            // Same parse-then-index path as GetGenRow(string); "Ghost" parses to the last enum
            // value and so needs every row up to that position to have been added.
            retVal = Rows[(int)System.Enum.Parse(typeof(rowIds), in_RowString)];
        }
        catch (ArgumentException)
        {
          UnityEngine.Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
        }
        return retVal;
    }
}
}
