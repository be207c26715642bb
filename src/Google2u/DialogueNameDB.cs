/*
 * Stores dialogue rows in a list and looks them up by a fixed set of named ids. Rows are appended
 * one at a time through AddRowGeneric, and each row's position in the list is the value a rowIds
 * member indexes, so the n-th row added is the one returned for the id whose value is n. Lookups
 * take either an enum value or its name as a string; the string form is parsed into rowIds first
 * and then follows the same index path. Every lookup logs through Unity's Debug.LogError and
 * returns null, rather than throwing, when an id cannot be resolved to a row.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Google2u
{
/// <summary>
/// GetGenRow returns rows typed as the interface IGoogle2uRow, while GetRow returns the concrete
/// DialogueNameDBRow. Both index the same Rows list. The base class declares the AddRowGeneric and
/// Clear members overridden here.
/// </summary>
public class DialogueNameDB : Google2uComponentBase, IGoogle2uDB
{
	
    
	/// <summary>
	/// Holds the same 267 names as rowIds in the same order, so rowNames[i] spells the member whose
	/// value is i; for example rowNames[2] is "Bouncer_Interact_1", matching
	/// rowIds.Bouncer_Interact_1 = 2. Adding or reordering an entry here without the same change in
	/// rowIds breaks that pairing.
	/// </summary>
	public string[] rowNames = new string[]{"Athlete_Interact_1","Athlete_CantUseTech","Bouncer_Interact_1","Bouncer_Interact_2","Bouncer_Interact_3","Bouncer_Interact_4","Bouncer_Interact_5","Bartender_Interact_1","Bartender_Interact_2","Bartender_Interact_3","Bartender_Interact_4","Bartender_Interact_5","Bartender_Bought","Bouncer_CanPass","Bouncer_CanPassGroup","Bouncer_CanPassProtector","Bouncer_CanPassGroupProtector","Bouncer_DontNeedMoney","Comedian_Joke_1","Comedian_Joke_2","Comedian_Joke_3","Comedian_Joke_4","Comedian_Joke_5","Cop_IgnoreCrimesFloor","Cop_IgnoreCrimesGroupFloor","Cop_DontNeedMoney","Cop_Strike1","Cop_Strike2","Cop_Interact_1","Cop_Interact_2","Cop_Interact_3","Cop_Interact_4","Cop_Interact_5","Cop_InteractB_1","Doctor_Interact_1","Doctor_Interact_2","Doctor_Interact_3","Doctor_Interact_4","Doctor_Interact_5","Doctor_CantHeal","Doctor_CantHealVampire","Doctor_Healed","Doctor_CantUseWeapons","DrugDealer_Bought","Gorilla_Interact_1","Gorilla_InteractB_1","Gorilla_CantSpeakEnglish","Gorilla_CantUseGuns","Gorilla_LetGo","Gorilla_LetGoLowHealth","Gorilla_WontAttack","Gorilla_WontJoinA","Gorilla_WontJoinB","Gorilla_WontJoinC","Gorilla_WontJoinD","Gorilla_Rescue","Gorilla_Joined","Gangbanger_Interact_1","Gangbanger_Interact_2","Gangbanger_Interact_3","Gangbanger_Interact_4","Gangbanger_Interact_5","Gangbanger_Joined","Gangbanger_LetGo","Gangbanger_LetGoLowHealth","Gangbanger_WontAttack","Gangbanger_WontJoinA","Gangbanger_WontJoinB","Gangbanger_WontJoinC","Gangbanger_WontJoinD","Gangbanger_CantCome","Gangbanger_Rescue","GangbangerB_Interact_1","GangbangerB_Interact_2","GangbangerB_Interact_3","GangbangerB_Interact_4","GangbangerB_Interact_5","GangbangerB_Joined","GangbangerB_LetGo","GangbangerB_LetGoLowHealth","GangbangerB_WontAttack","GangbangerB_WontJoinA","GangbangerB_WontJoinB","GangbangerB_WontJoinC","GangbangerB_WontJoinD","GangbangerB_CantCome","GangbangerB_Rescue","Ghost_Interact_1","Guard_Interact_1","Guard_FleeBattle_1","Guard_FleeBattle_2","Guard_FleeBattle_3","Guard_FleeBattle_4","Guard_FleeBattle_5","Guard_NoiseReact_1","Guard_NoiseReact_2","Guard_NoiseReact_3","Guard_NoiseReact_4","Hacker_Interact_1","Hobo_FleeBattle_1","Hobo_FleeBattle_2","Hobo_FleeBattle_3","Hobo_FleeBattle_4","Hobo_FleeBattle_5","Hobo_FleeDanger_1","Hobo_FleeDanger_2","Hobo_FleeDanger_3","Hobo_FleeDanger_4","Hobo_FleeDanger_5","Hobo_Interact_1","Hobo_Interact_2","Hobo_Interact_3","Hobo_Interact_4","Hobo_Interact_5","Hobo_NoiseReact_1","Hobo_NoiseReact_2","Hobo_NoiseReact_3","Hobo_NoiseReact_4","Hobo_NoiseReact_5","Hobo_StartBattle_1","Hobo_StartBattle_2","Hobo_StartBattle_3","Hobo_StartBattle_4","Hobo_StartBattle_5","Hobo_Donated_1","Hobo_Donated_2","Hobo_Donated_3","Hobo_Joined","Hobo_LetGo","Hobo_Ruckus_1","Hobo_WontJoinA","Hobo_WontJoinB","Hobo_CantCome","Hobo_WontJoinD","OfficeDrone_Interact_1","OfficeDrone_Interact_2","OfficeDrone_Interact_3","OfficeDrone_Interact_4","OfficeDrone_Interact_5","Scientist_Interact_1","Scientist_Interact_2","Scientist_Interact_3","Scientist_Interact_4","Scientist_Interact_5","Scientist_Bought","ShapeShifter_Interact_1","ShapeShifter_TooImportantToPossess","ShapeShifter_CantUseDepossessor","Shopkeeper_Interact_1","Shopkeeper_Bought","Slave_Interact_1","Slave_InteractB_1","Slave_InteractC_1","Slave_LetGo","Slavemaster_OutOfSlaves","Slavemaster_Joined","Slavemaster_WontJoinA","Slavemaster_WontJoinB","Slavemaster_GaveSlaveAlready","Soldier_LetGo","Soldier_LetGoLowHealth","Soldier_WontAttack","Thief_Interact_1","Vampire_Interact_1","Vampire_OnlyBloodGivesHealth","Vampire_OnlyBloodGivesHealth2","Vampire_FullOfBlood","Worker_Interact_1","Wrestler_Interact_1","Wrestler_CantUseTech","NA_AlreadyIdentified","NA_AmmoDispenserEquip","NA_AmmoDispenserFilled","NA_AmmoDispenserFull","NA_AnnoyedGetOut","NA_AnnoyedWontTalk","NA_Strike1","NA_Strike2","NA_Strike2Owner","NA_AugmentationBoothNoCanister","NA_AugmentationBoothSuccess","NA_BedWontSleep","NA_Bought","NA_BribeQuestItem","NA_CantGoInvisible","NA_CantOpenSafe","NA_CantOpenDoor","NA_CantOperateGenerator","NA_CanPass","NA_CanPassGroup","NA_CanPassProtector","NA_CanPassGroupProtector","NA_CantReviveWeak","NA_CantReviveNoRoom","NA_CantPlant","NA_CigaretteNeedLighter","NA_CigaretteSmoked","NA_CloneMachineAgent","NA_CloneMachineItem","NA_PawnShopMachineItem","NA_ComputerCheckEmail","NA_ElevatorWontGoDown","NA_ElevatorWontGoUp","NA_FollowMeResponse","NA_InventoryFull","NA_Laugh_1","NA_Laugh_2","NA_Laugh_3","NA_Laugh_4","NA_LetGo","NA_JokeFail_1","NA_JokeFail_2","NA_JokeFail_3","NA_JokeFail_4","NA_JokeFailOwner_1","NA_JokeFailOwner_2","NA_JokeFailOwner_3","NA_JokeFailOwner_4","NA_NeedBananas","NA_NeedCash","NA_ObjectBroken","NA_PrisonEscape","NA_QuestionMarks","NA_RescueStart","NA_RescueToAgent","NA_SlotMachineLost","NA_SlotMachineWon","NA_ToiletWontGo","NA_WhereToStand","NA_ThreatenedScared","NA_ThreatenedAngry","NA_WontAttack","NA_GivingQuestItem","NA_ShopkeeperDeal","NA_CantTeleportIndoors","NA_CantTeleportHatefulClose","NA_CantTeleportToSelf","NA_CantTeleportTooCloseObject","NA_CantTeleportNoDiscoveries","NA_CantTeleportDangerousLevel","NA_CantTeleportRescuing","NA_CantUseAirConditioner","NA_CantUseAmmoDispenser","Backup1","Backup2","Backup3","Backup4","Backup5","Backup6","Sign_StartGame","Sign_StartGame2","Sign_StartGame3","Sign_FirstElevator","Sign_CopRules","Sign_CopRules2","Sign_CopRules3","Sign_CopRules4","Sign_CopRules5","Sign_CopRules6","Sign_CopRules7","Sign_CopRules8","Sign_CopRules9","dfdfgfgfd","Soldier_AboutMe_1","Soldier_AboutMe_2","Soldier_AboutMe_3","Soldier_AboutMe_4"}; 
/// <summary>
/// Members carry no explicit values, so they number from 0 upward in declaration order. Those
/// numbers are used directly as list indexes into Rows, so inserting a member in the middle shifts
/// every later id onto a different row.
/// </summary>
public enum rowIds
{ 
		Athlete_Interact_1, // 0
		Athlete_CantUseTech, // 1
		Bouncer_Interact_1, // 2
		Bouncer_Interact_2, // 3
		Bouncer_Interact_3, // 4
		Bouncer_Interact_4, // 5
		Bouncer_Interact_5, // 6
		Bartender_Interact_1, // 7
		Bartender_Interact_2, // 8
		Bartender_Interact_3, // 9
		Bartender_Interact_4, // 10
		Bartender_Interact_5, // 11
		Bartender_Bought, // 12
		Bouncer_CanPass, // 13
		Bouncer_CanPassGroup, // 14
		Bouncer_CanPassProtector, // 15
		Bouncer_CanPassGroupProtector, // 16
		Bouncer_DontNeedMoney, // 17
		Comedian_Joke_1, // 18
		Comedian_Joke_2, // 19
		Comedian_Joke_3, // 20
		Comedian_Joke_4, // 21
		Comedian_Joke_5, // 22
		Cop_IgnoreCrimesFloor, // 23
		Cop_IgnoreCrimesGroupFloor, // 24
		Cop_DontNeedMoney, // 25
		Cop_Strike1, // 26
		Cop_Strike2, // 27
		Cop_Interact_1, // 28
		Cop_Interact_2, // 29
		Cop_Interact_3, // 30
		Cop_Interact_4, // 31
		Cop_Interact_5, // 32
		Cop_InteractB_1, // 33
		Doctor_Interact_1, // 34
		Doctor_Interact_2, // 35
		Doctor_Interact_3, // 36
		Doctor_Interact_4, // 37
		Doctor_Interact_5, // 38
		Doctor_CantHeal, // 39
		Doctor_CantHealVampire, // 40
		Doctor_Healed, // 41
		Doctor_CantUseWeapons, // 42
		DrugDealer_Bought, // 43
		Gorilla_Interact_1, // 44
		Gorilla_InteractB_1, // 45
		Gorilla_CantSpeakEnglish, // 46
		Gorilla_CantUseGuns, // 47
		Gorilla_LetGo, // 48
		Gorilla_LetGoLowHealth, // 49
		Gorilla_WontAttack, // 50
		Gorilla_WontJoinA, // 51
		Gorilla_WontJoinB, // 52
		Gorilla_WontJoinC, // 53
		Gorilla_WontJoinD, // 54
		Gorilla_Rescue, // 55
		Gorilla_Joined, // 56
		Gangbanger_Interact_1, // 57
		Gangbanger_Interact_2, // 58
		Gangbanger_Interact_3, // 59
		Gangbanger_Interact_4, // 60
		Gangbanger_Interact_5, // 61
		Gangbanger_Joined, // 62
		Gangbanger_LetGo, // 63
		Gangbanger_LetGoLowHealth, // 64
		Gangbanger_WontAttack, // 65
		Gangbanger_WontJoinA, // 66
		Gangbanger_WontJoinB, // 67
		Gangbanger_WontJoinC, // 68
		Gangbanger_WontJoinD, // 69
		Gangbanger_CantCome, // 70
		Gangbanger_Rescue, // 71
		GangbangerB_Interact_1, // 72
		GangbangerB_Interact_2, // 73
		GangbangerB_Interact_3, // 74
		GangbangerB_Interact_4, // 75
		GangbangerB_Interact_5, // 76
		GangbangerB_Joined, // 77
		GangbangerB_LetGo, // 78
		GangbangerB_LetGoLowHealth, // 79
		GangbangerB_WontAttack, // 80
		GangbangerB_WontJoinA, // 81
		GangbangerB_WontJoinB, // 82
		GangbangerB_WontJoinC, // 83
		GangbangerB_WontJoinD, // 84
		GangbangerB_CantCome, // 85
		GangbangerB_Rescue, // 86
		Ghost_Interact_1, // 87
		Guard_Interact_1, // 88
		Guard_FleeBattle_1, // 89
		Guard_FleeBattle_2, // 90
		Guard_FleeBattle_3, // 91
		Guard_FleeBattle_4, // 92
		Guard_FleeBattle_5, // 93
		Guard_NoiseReact_1, // 94
		Guard_NoiseReact_2, // 95
		Guard_NoiseReact_3, // 96
		Guard_NoiseReact_4, // 97
		Hacker_Interact_1, // 98
		Hobo_FleeBattle_1, // 99
		Hobo_FleeBattle_2, // 100
		Hobo_FleeBattle_3, // 101
		Hobo_FleeBattle_4, // 102
		Hobo_FleeBattle_5, // 103
		Hobo_FleeDanger_1, // 104
		Hobo_FleeDanger_2, // 105
		Hobo_FleeDanger_3, // 106
		Hobo_FleeDanger_4, // 107
		Hobo_FleeDanger_5, // 108
		Hobo_Interact_1, // 109
		Hobo_Interact_2, // 110
		Hobo_Interact_3, // 111
		Hobo_Interact_4, // 112
		Hobo_Interact_5, // 113
		Hobo_NoiseReact_1, // 114
		Hobo_NoiseReact_2, // 115
		Hobo_NoiseReact_3, // 116
		Hobo_NoiseReact_4, // 117
		Hobo_NoiseReact_5, // 118
		Hobo_StartBattle_1, // 119
		Hobo_StartBattle_2, // 120
		Hobo_StartBattle_3, // 121
		Hobo_StartBattle_4, // 122
		Hobo_StartBattle_5, // 123
		Hobo_Donated_1, // 124
		Hobo_Donated_2, // 125
		Hobo_Donated_3, // 126
		Hobo_Joined, // 127
		Hobo_LetGo, // 128
		Hobo_Ruckus_1, // 129
		Hobo_WontJoinA, // 130
		Hobo_WontJoinB, // 131
		Hobo_CantCome, // 132
		Hobo_WontJoinD, // 133
		OfficeDrone_Interact_1, // 134
		OfficeDrone_Interact_2, // 135
		OfficeDrone_Interact_3, // 136
		OfficeDrone_Interact_4, // 137
		OfficeDrone_Interact_5, // 138
		Scientist_Interact_1, // 139
		Scientist_Interact_2, // 140
		Scientist_Interact_3, // 141
		Scientist_Interact_4, // 142
		Scientist_Interact_5, // 143
		Scientist_Bought, // 144
		ShapeShifter_Interact_1, // 145
		ShapeShifter_TooImportantToPossess, // 146
		ShapeShifter_CantUseDepossessor, // 147
		Shopkeeper_Interact_1, // 148
		Shopkeeper_Bought, // 149
		Slave_Interact_1, // 150
		Slave_InteractB_1, // 151
		Slave_InteractC_1, // 152
		Slave_LetGo, // 153
		Slavemaster_OutOfSlaves, // 154
		Slavemaster_Joined, // 155
		Slavemaster_WontJoinA, // 156
		Slavemaster_WontJoinB, // 157
		Slavemaster_GaveSlaveAlready, // 158
		Soldier_LetGo, // 159
		Soldier_LetGoLowHealth, // 160
		Soldier_WontAttack, // 161
		Thief_Interact_1, // 162
		Vampire_Interact_1, // 163
		Vampire_OnlyBloodGivesHealth, // 164
		Vampire_OnlyBloodGivesHealth2, // 165
		Vampire_FullOfBlood, // 166
		Worker_Interact_1, // 167
		Wrestler_Interact_1, // 168
		Wrestler_CantUseTech, // 169
		NA_AlreadyIdentified, // 170
		NA_AmmoDispenserEquip, // 171
		NA_AmmoDispenserFilled, // 172
		NA_AmmoDispenserFull, // 173
		NA_AnnoyedGetOut, // 174
		NA_AnnoyedWontTalk, // 175
		NA_Strike1, // 176
		NA_Strike2, // 177
		NA_Strike2Owner, // 178
		NA_AugmentationBoothNoCanister, // 179
		NA_AugmentationBoothSuccess, // 180
		NA_BedWontSleep, // 181
		NA_Bought, // 182
		NA_BribeQuestItem, // 183
		NA_CantGoInvisible, // 184
		NA_CantOpenSafe, // 185
		NA_CantOpenDoor, // 186
		NA_CantOperateGenerator, // 187
		NA_CanPass, // 188
		NA_CanPassGroup, // 189
		NA_CanPassProtector, // 190
		NA_CanPassGroupProtector, // 191
		NA_CantReviveWeak, // 192
		NA_CantReviveNoRoom, // 193
		NA_CantPlant, // 194
		NA_CigaretteNeedLighter, // 195
		NA_CigaretteSmoked, // 196
		NA_CloneMachineAgent, // 197
		NA_CloneMachineItem, // 198
		NA_PawnShopMachineItem, // 199
		NA_ComputerCheckEmail, // 200
		NA_ElevatorWontGoDown, // 201
		NA_ElevatorWontGoUp, // 202
		NA_FollowMeResponse, // 203
		NA_InventoryFull, // 204
		NA_Laugh_1, // 205
		NA_Laugh_2, // 206
		NA_Laugh_3, // 207
		NA_Laugh_4, // 208
		NA_LetGo, // 209
		NA_JokeFail_1, // 210
		NA_JokeFail_2, // 211
		NA_JokeFail_3, // 212
		NA_JokeFail_4, // 213
		NA_JokeFailOwner_1, // 214
		NA_JokeFailOwner_2, // 215
		NA_JokeFailOwner_3, // 216
		NA_JokeFailOwner_4, // 217
		NA_NeedBananas, // 218
		NA_NeedCash, // 219
		NA_ObjectBroken, // 220
		NA_PrisonEscape, // 221
		NA_QuestionMarks, // 222
		NA_RescueStart, // 223
		NA_RescueToAgent, // 224
		NA_SlotMachineLost, // 225
		NA_SlotMachineWon, // 226
		NA_ToiletWontGo, // 227
		NA_WhereToStand, // 228
		NA_ThreatenedScared, // 229
		NA_ThreatenedAngry, // 230
		NA_WontAttack, // 231
		NA_GivingQuestItem, // 232
		NA_ShopkeeperDeal, // 233
		NA_CantTeleportIndoors, // 234
		NA_CantTeleportHatefulClose, // 235
		NA_CantTeleportToSelf, // 236
		NA_CantTeleportTooCloseObject, // 237
		NA_CantTeleportNoDiscoveries, // 238
		NA_CantTeleportDangerousLevel, // 239
		NA_CantTeleportRescuing, // 240
		NA_CantUseAirConditioner, // 241
		NA_CantUseAmmoDispenser, // 242
		Backup1, // 243
		Backup2, // 244
		Backup3, // 245
		Backup4, // 246
		Backup5, // 247
		Backup6, // 248
		Sign_StartGame, // 249
		Sign_StartGame2, // 250
		Sign_StartGame3, // 251
		Sign_FirstElevator, // 252
		Sign_CopRules, // 253
		Sign_CopRules2, // 254
		Sign_CopRules3, // 255
		Sign_CopRules4, // 256
		Sign_CopRules5, // 257
		Sign_CopRules6, // 258
		Sign_CopRules7, // 259
		Sign_CopRules8, // 260
		Sign_CopRules9, // 261
		dfdfgfgfd, // 262
		Soldier_AboutMe_1, // 263
		Soldier_AboutMe_2, // 264
		Soldier_AboutMe_3, // 265
		Soldier_AboutMe_4 // 266
} 
;
 
	
	/// <summary>
	/// Backing store for all lookups: its order, not any key stored in a row, decides which row an
	/// id returns. It starts empty, so every lookup fails and returns null until rows are added.
	/// </summary>
	public List<DialogueNameDBRow> Rows = new List<DialogueNameDBRow>(); 

	/// <summary>
	/// Does nothing beyond the field initializers, which have already built rowNames and an empty
	/// Rows list.
	/// </summary>
	public DialogueNameDB() {


	}
	
	/// <summary>
	/// Appends one row built from the first two entries of input; extra entries are ignored, and an
	/// input with fewer than two entries makes the List indexer throw ArgumentOutOfRangeException,
	/// which is not caught here. Each call lands at index Rows.Count, so adding rows in rowIds
	/// order is what makes index n match id n.
	/// </summary>
	public override void AddRowGeneric(List<string> input)
	{ 
		Rows.Add (new DialogueNameDBRow(input[0], input[1]));
	}
	
	/// <summary>
	/// Empties Rows without touching rowNames. Lookups made after this log an error and return null
	/// until AddRowGeneric refills the list.
	/// </summary>
	public  override  void Clear()
	{
		Rows.Clear();
	}
	
	/// <summary>
	/// Resolves a row from the text of an id and returns it typed as IGoogle2uRow, or logs and
	/// returns null when the text cannot be used.
	/// </summary>
	public IGoogle2uRow GetGenRow(string in_RowString)
	{
		
		IGoogle2uRow row = null;
		
		try
		{
			// This Enum.Parse overload is case-sensitive and also accepts a numeric string, so "2"
			// reaches Rows[2] just as "Bouncer_Interact_1" does, while "bouncer_interact_1" fails
			// to parse. A null string raises ArgumentNullException and an index past the end of
			// Rows raises ArgumentOutOfRangeException; both derive from ArgumentException, so the
			// single catch below handles every one of these cases and logs the same not-a-member
			// message for each.
			row = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
		}
		catch (System.ArgumentException)
		{
			Debug.LogError(in_RowString+" is not a member of the rowIds enumeration.");
		}
		// row is still null whenever the lookup threw, so callers must check for null before using
		// it.
		return row;
	}

		/// <summary>
		/// Typed counterpart that skips parsing and casts the enum value straight to an index. A
		/// value past Rows.Count - 1, such as any id while Rows is empty or a cast integer like
		/// (rowIds)300, throws ArgumentOutOfRangeException. That exception's message is logged and
		/// null is returned.
		/// </summary>
		public IGoogle2uRow GetGenRow(rowIds in_RowID) {

			IGoogle2uRow row = null;

			try {
				row = Rows[(int)in_RowID];
			} catch (System.ArgumentOutOfRangeException exception) {
				Debug.LogError (in_RowID + " not found: " + exception.Message);
			}
			return row;
		}

		/// <summary>
		/// Same index path as GetGenRow(rowIds), but returns the concrete DialogueNameDBRow so
		/// callers can read it without casting; failure handling is identical.
		/// </summary>
		public DialogueNameDBRow GetRow(rowIds in_RowID) {

			DialogueNameDBRow row = null;

			try {
				row = Rows[(int)in_RowID];
			} catch (System.ArgumentOutOfRangeException exception) {
				Debug.LogError (in_RowID + " not found: " + exception.Message);
			}
			return row;
		}

		/// <summary>
		/// String form of GetRow. It parses the same way as GetGenRow(string), including accepting
		/// numeric strings and handling all failures through one ArgumentException catch, and
		/// returns the concrete row type or null.
		/// </summary>
		public DialogueNameDBRow GetRow(string in_RowString)
	 {

		DialogueNameDBRow row = null;

		try
		{
			row = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
		}
		catch (System.ArgumentException)
		{
			Debug.LogError(in_RowString+" is not a member of the rowIds enumeration.");
		}
		return row;
	}

}
}
