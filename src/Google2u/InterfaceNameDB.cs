using System;
using System.Collections.Generic;

namespace Google2u
{
/// <summary>
/// Interface texts looked up by position: the enum value is used directly as an index into
/// Rows, so rows must be loaded in the same order as rowIds.
/// </summary>
public class InterfaceNameDB : Google2uComponentBase, IGoogle2uDB
{
    public enum rowIds
    {
        Canceled,
        GeneratingHomeCoop,
        GeneratingHomeNoCoop,
        GeneratingHomeKeyboard,
        GeneratingHomeGamepad,
        GeneratingHome,
        GeneratingTutorial,
        GeneratingFloor,
        Protip,
        YouDied,
        Challenges,
        Floors,
        ItemUnlocks,
        Loadouts,
        TraitUnlocks,
        TraitSelection,
        Achievements,
        ChallengesInstr,
        FloorsInstr,
        ItemsInstr,
        LoadoutsInstr,
        TraitUnlocksInstr,
        TraitsInstr,
        AchievementsInstr,
        ScrollingInstr4,
        ScrollingInstr5,
        Prerequisites,
        LevelUp,
        StatsKilled,
        StatsKnockedOut,
        StatsAngered,
        StatsInnocentsKilled,
        StatsDamageTaken,
        StatsTimeTaken,
        StatsDestruction,
        StatsTotalDeaths,
        StatsDeathMethod,
        StatsDeathKiller,
        StatsStoleItems,
        StatsInstr1,
        StatsInstr2,
        PressToContinue,
        CharacterSelect,
        Done,
        StartCoop,
        EndCoop,
        UnlockItems,
        UnlockTraits,
        StartTutorial,
        AboutMe,
        ContinueGame,
        EndTutorial,
        Quest,
        GiveMeKeyAndSafeCombination,
        GiveMeKey,
        GiveMeSafeCombination,
        BuyKeyAndSafeCombination,
        BuyKey,
        BuySafeCombination,
        GiveMeQuestItem,
        BribeQuestItem,
        BribeQuestMoney,
        Threaten,
        ReviveTakeHealth,
        Revive,
        Buy,
        UseVoucher,
        BribeBeer,
        BribeWhiskey,
        Bribe,
        SweetTalk,
        StandGuard,
        YouCanGo,
        BribeCops,
        Heal,
        HireAsProtection,
        JoinMe,
        FollowMe,
        AllAttack,
        Attack,
        GiveItem,
        AssistMe,
        CauseRuckus,
        IgnoreCrimesForLife,
        Identify,
        GoHere,
        YoureFree,
        RemoveHelmetSlaveHelmetRemover,
        RemoveHelmetWrench,
        RemoveHelmetSaw,
        GiveMeSlave,
        PurchaseSlave,
        OfferDrink,
        BuyItem,
        InsertItem,
        ReduceAmmoPrices,
        RefillGun,
        IncreaseVolume,
        Sleep,
        CloneRandomPerson,
        CloneItem,
        CloneSelf,
        ReadEmail,
        OpenDoors,
        ReleaseGas,
        OpenTrapDoors,
        OperateCrushers,
        TurnOffSecuritySystem,
        TurnOnSecuritySystem,
        UnlockSafe,
        AttemptDisarmDoorDetonator,
        Knock,
        UseKey,
        UseSkeletonKey,
        UseLockpick,
        UseCrowbar,
        PlaceDetonator,
        UseWrenchToDetonate,
        HackSafe,
        UseSafeCombination,
        UseSafeCrackingTool,
        UseSafeBuster,
        TurnCameraOff,
        TurnCameraOn,
        CamerasCaptureOwners,
        CamerasCaptureNonOwners,
        CamerasCaptureEveryone,
        AttemptTurnOffSecurityCam,
        IncreaseSlotMachineOdds,
        Play5,
        Play20,
        Play50,
        BlowUpTelevision,
        OpenTrapDoor,
        TurretAttackOwners,
        TurretAttackNonOwners,
        TurretAttackEveryone,
        RapOnWindow,
        UseWindowCutter,
        Resume,
        StartGame,
        Continue,
        Likeable,
        MoreFollowers,
        GoodTrader,
        KnockbackLess,
        MedicalProfessional,
        IdentifyScience,
        RegenerateHealthWhenLow,
        RemoveHelmet,
        Unlock,
        TransformItem,
        UseItem,
        Removing,
        Polluting,
        Hacking,
        PlacingDetonator,
        Unlocking,
        DisarmingDetonator,
        Tampering,
        TurningOffSecurityCam,
        Cutting,
        Arresting,
        Player1,
        Player2,
        FloorSlums,
        FloorIndustrial,
        FloorPark,
        FloorDowntown,
        FloorUptown,
        FloorMayorVillage,
        QuestFailed,
        DeathMethod_Arrested,
        DeathMethod_Crusher,
        DeathMethod_Damage,
        DeathMethod_Explosion,
        DeathMethod_FellInHole,
        DeathMethod_Fire,
        DeathMethod_RadiationBlast,
        DeathMethod_Suicide
    }

    public List<InterfaceNameDBRow> Rows = new List<InterfaceNameDBRow>();

    public override void AddRowGeneric(List<string> input)
    {
        // input[0] is the key and input[1] the English text.
        Rows.Add(new InterfaceNameDBRow(input[0], input[1]));
    }

    public override void Clear()
    {
        Rows.Clear();
    }

    public IGoogle2uRow GetGenRow(string in_RowString)
    {
        IGoogle2uRow retVal = null;
        try
        {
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
