/*
 * Holds the serializable state of one quest: the agents who give and end it and the player, up to
 * three targets with their names, rewards, starting items, UI sprites and progress counters. It
 * has no methods, so other code reads and writes these fields directly.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Quest {

    public string questType;
    public string questFlavor;
    public string questText;
    /// <summary>
    /// A new quest starts with the status string "NotAccepted" until other code replaces it.
    /// </summary>
    public string questStatus = "NotAccepted";
    public Agent questGiver;
    public Agent questEnder;
    public Agent player;
    /// <summary>
    /// Starts as an empty list, so markers can be added without a null check.
    /// </summary>
    public List<QuestMarker> lineQuestMarkers = new List<QuestMarker>();
    public PlayfieldObject questTarget1;
    public PlayfieldObject questTarget2;
    public PlayfieldObject questTarget3;
    public InvItem targetItem;
    public string questTargetName1;
    public string questTargetName2;
    public string questTargetName3;
    public InvItem reward1;
    public InvItem reward2;
    public InvItem startingItem1;
    public InvItem startingItem2;
    public int chunkQuestGiver;
    public int chunkQuestEnder;
    public int chunkTarget;
    public int totalTargets;
    public string targetIDName;
    public bool tookRetrieveTarget;
    public bool wasAccepted;
    public string failureReason;
    public int triggerPoint;
    public int triggerPoint2;
    public int triggerPoint3;
    public QuestSlot questSlot;
    public int player1Tally;
    public int player2Tally;
    public int itemsDestroyed;
    public int itemsDestroyed2;
    public Chunk chosenChunk;
    public int ownerID;
    public bool discovered;
    public bool setTeleportOnce;

    public Sprite targetAgentSprite;
    public Sprite targetAgent2Sprite;
    public Sprite targetObjectSprite;
    public Sprite targetItemSprite;
    public Sprite startingItem1Sprite;
    public Sprite startingItem2Sprite;
    public Sprite reward1Sprite;
    public Sprite reward2Sprite;

    /// <summary>
    /// Neither array is allocated here, so both stay null until other code assigns them.
    /// </summary>
    public bool[] killedOnQuest;
    public bool[] angeredOnQuest;
    public bool boughtItem;

    public ChooseQuestButton chooseQuestButton;
    public ChooseQuestButton chooseQuestButton2;
}
