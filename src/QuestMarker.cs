/*
 * Draws a quest marker over its parent object and mirrors it on two small images and an optional
 * text label. Start caches sprite ids and loaded sprites; CheckIfSeen then polls until a player
 * comes within range, which marks the quest discovered. Every LateUpdate the marker is pinned
 * above its parent. For ordinary quest markers, QuestUpdate then picks sprite and alpha from the
 * quest's status, its type and the marker's role (giver, ender, target), and destroys the marker
 * once it no longer applies. Markers for non-quest objects or agents, and home-base markers, skip
 * QuestUpdate and are shown only through Start and CheckIfSeen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestMarker : MonoBehaviour {

	public GameController gc;
	public Transform tr;
	public GameObject go;
	
	public Quest quest;	
	
	/// <summary>
	/// Set once a player comes within range; it ends the polling loop in CheckIfSeen and is
	/// required before a giver marker shows in QuestUpdate.
	/// </summary>
	public bool playerSeen;
	public bool giver;
	public bool ender;
	/// <summary>
	/// giver, ender and target decide which QuestUpdate branch can match; Start does not set them.
	/// </summary>
	public bool target;
	public bool nonQuestObject;
	public bool nonQuestAgent;		
	public string homeBaseMarkerType;
	
	public QuestMarkerSmall questMarkerSmall;
	public QuestMarkerSmall questMarkerSmall2;
	
	public QuestMarkerText questMarkerText;
	
	public tk2dSprite mySprite;
	public Image smallImage;
	public Image smallImage2;
	
	public PlayfieldObject myObject;
	
	public int missionMarker;
	public int missionComplete;
	/// <summary>
	/// Sprite ids in the tk2d collection, looked up by name in Start; the Sprite fields below are
	/// the matching images for the small UI markers.
	/// </summary>
	public int targetSprite;
	public int targetSpriteYellow;
	public int targetSpriteBlue;
	public int targetSpriteMagenta;
	
	public Sprite missionMarkerSmall;
	public Sprite missionCompleteSmall;
	public Sprite targetSmall;
	public Sprite targetSmallYellow;
	public Sprite targetSmallBlue;
	public Sprite targetSmallMagenta;
	public Sprite nonQuestSprite;	
	public Sprite nonQuestAgentSprite;
	
	/// <summary>
	/// Alphas of 255, 128 and 96 out of 255 give full, about half and about 38% opacity; invis is
	/// fully transparent.
	/// </summary>
	public Color vis;
	public Color invis;
	public Color transparent;
	public Color transparentMore;
			
	// Use this for initialization
	void Start () 
	{
	
		gc = GameController.gameController;	
		tr = transform;
		go = gameObject;
		
		mySprite = tr.GetChild(0).GetComponent<tk2dSprite>();
		
		missionMarker = mySprite.GetSpriteIdByName("MissionMarker");
		missionComplete = mySprite.GetSpriteIdByName("MissionCompleteMarker");
		targetSprite = mySprite.GetSpriteIdByName("Arrow");
		targetSpriteYellow = mySprite.GetSpriteIdByName("ArrowYellow");
		targetSpriteBlue = mySprite.GetSpriteIdByName("ArrowBlue");
		targetSpriteMagenta = mySprite.GetSpriteIdByName("ArrowMagenta");
		
		missionMarkerSmall = Resources.Load<Sprite>("MissionMarker");
		missionCompleteSmall = Resources.Load<Sprite>("MissionCompleteMarker");
		targetSmall = Resources.Load<Sprite>("Arrow");
		targetSmallYellow = Resources.Load<Sprite>("ArrowYellow");
		targetSmallBlue = Resources.Load<Sprite>("ArrowBlue");
		targetSmallMagenta = Resources.Load<Sprite>("ArrowMagenta");
		// The sprite is loaded by the parent's objectName, so the parent must carry a
		// PlayfieldObject.
		nonQuestSprite = Resources.Load<Sprite>(tr.parent.GetComponent<PlayfieldObject>().objectName);
		nonQuestAgentSprite = null;
		
		myObject = tr.parent.GetComponent<PlayfieldObject>();
		
		vis = new Color32(255, 255, 255, 255);
		invis = new Color32(255, 255, 255, 0);
		transparent = new Color32(255, 255, 255, 128);		
		transparentMore = new Color32(255, 255, 255, 96);		
		
		if (nonQuestObject || nonQuestAgent)
		{
			// Non-quest markers start hidden and are revealed by CheckIfSeen.
			mySprite.color = invis;
			smallImage.color = invis;
			smallImage2.color = invis;
			if (questMarkerText != null)
			{
				questMarkerText.canvasGroup.alpha = 0;
			}
		}
		
		// A home-base marker shows the plain arrow straight away; LateUpdate never calls
		// QuestUpdate for it.
		if (homeBaseMarkerType != string.Empty && homeBaseMarkerType != null)
		{
			mySprite.SetSprite(targetSprite);
			mySprite.color = vis;
		}
		
		StartCoroutine(CheckIfSeen());
		
	}
	
	//----------------------------------
	
	IEnumerator CheckIfSeen()
	{
		
		while (playerSeen == false)
		{
			// Polls every 0.1 seconds rather than every frame; the wait comes first, so no check
			// happens on the first frame.
			yield return new WaitForSeconds(0.1f);
			if (Vector2.Distance(gc.playerAgent.tr.position, tr.position) < 13.44f)
			{
				playerSeen = true;
				
				// When the quest has a giver, only the giver's marker discovers it; a quest
				// without a giver is discovered by whichever marker the player reaches.
				if (quest != null)
				{
					if (quest.questGiver != null)
					{
						if (giver)
						{
							quest.discovered = true;
						}
					}
					else
					{
						quest.discovered = true;
					}
				}
			}
			
			if (gc.coopMode)
			{
				// The second player discovers the quest from any marker, giver or not;
				// playerAgent2 is read only in coop mode.
				if (Vector2.Distance(gc.playerAgent2.tr.position, tr.position) < 13.44f)
				{
					playerSeen = true;
					
					if (quest != null)
					{					
						quest.discovered = true;					
					}
				}
			}
			
			if (playerSeen && nonQuestObject)
			{				
				smallImage2.sprite = nonQuestSprite;
				smallImage2.color = vis;
				questMarkerSmall2.myText.text = tr.parent.GetComponent<ObjectReal>().objectRealRealName;
			}
			else if (nonQuestAgent)
			{
				if (myObject.objectName == "Robot")
				{				
					playerSeen = true;
					nonQuestAgentSprite = Resources.Load<Sprite>("RobotHead");
					smallImage.sprite = nonQuestAgentSprite;
					smallImage2.sprite = nonQuestAgentSprite;
					smallImage.color = vis;
					smallImage2.color = vis;
					questMarkerSmall.myText.text = tr.parent.GetComponent<Agent>().agentName;
					questMarkerSmall2.myText.text = tr.parent.GetComponent<Agent>().agentRealName;
				}
			}
		}
	}
	
	//----------------------------------
			
	public void QuestUpdate()
	{	
		// Branches are tested in order and the first match wins; a giver marker appears only after
		// playerSeen.
		if (quest.questStatus == "NotAccepted" && giver && playerSeen)
		{
			mySprite.SetSprite(missionMarker);
			mySprite.color = vis;
			smallImage.sprite = missionMarkerSmall;
			smallImage.color = vis;
			smallImage2.sprite = missionMarkerSmall;
			smallImage2.color = vis;
		}
		else if (quest.questStatus == "NotAccepted" && target && quest.questGiver != null && gc.quests.questSheet.otherAgent != null)
		{
			mySprite.SetSprite(targetSpriteYellow);
			mySprite.color = vis;
			smallImage.sprite = targetSmallYellow;
			smallImage.color = vis;
			smallImage2.sprite = targetSmallYellow;
			smallImage2.color = vis;
		}
		else if (quest.questStatus == "Completed" && ender)
		{		
			mySprite.SetSprite(missionComplete);
			mySprite.color = vis;
			smallImage.sprite = missionCompleteSmall;
			smallImage.color = vis;
			smallImage2.sprite = missionCompleteSmall;
			smallImage2.color = vis;
		}		
		else if (quest.questStatus == "Accepted" && quest.questType == "Deliver" && ender)
		{		
			mySprite.SetSprite(missionComplete);
			mySprite.color = vis;
			smallImage.sprite = missionCompleteSmall;
			smallImage.color = vis;
			smallImage2.sprite = missionCompleteSmall;
			smallImage2.color = vis;
		}
		else if (quest.questStatus == "Accepted" && quest.questType == "Escort" && ender)
		{		
			mySprite.SetSprite(missionComplete);
			mySprite.color = vis;
			smallImage.sprite = missionCompleteSmall;
			smallImage.color = vis;
			smallImage2.sprite = missionCompleteSmall;
			smallImage2.color = vis;
		}
		else if (quest.questStatus == "Accepted" && quest.questType == "Rescue" && quest.tookRetrieveTarget && ender)
		{		
		
			// A rescue ender is fully visible when the rescue target is within half a chunk of the
			// ender, otherwise half transparent; e.g. with halfChunkSize 8, a distance of 5 is
			// opaque and 9 is faded.
			if (Vector2.Distance(quest.questTarget1.transform.position, quest.questEnder.transform.position) < gc.loadLevel.halfChunkSize)
			{		
				mySprite.SetSprite(missionComplete);
				mySprite.color = vis;
				smallImage.sprite = missionCompleteSmall;
				smallImage.color = vis;
				smallImage2.sprite = missionCompleteSmall;
				smallImage2.color = vis;
			}
			else
			{
				mySprite.SetSprite(missionComplete);
				mySprite.color = transparent;
				smallImage.sprite = missionCompleteSmall;
				smallImage.color = transparent;
				smallImage2.sprite = missionCompleteSmall;
				smallImage2.color = transparent;
			}
		}
		else if (quest.questStatus == "Accepted" && target)
		{			
		
			// The arrow color follows the quest's slot in the quest sheet: slot 0 plain, slot 1
			// blue, slot 2 magenta, any other yellow. Slots other than 0 also recolor the label to
			// match.
			if (quest == gc.quests.questSheet.questSlot[0].myQuest)
			{
				mySprite.SetSprite(targetSprite);
				smallImage.sprite = targetSmall;
				smallImage2.sprite = targetSmall;
			}
			else if (quest == gc.quests.questSheet.questSlot[1].myQuest)
			{
				mySprite.SetSprite(targetSpriteBlue);
				smallImage.sprite = targetSmallBlue;
				smallImage2.sprite = targetSmallBlue;
				if (questMarkerText != null)
				{
					questMarkerText.myText.color = Color.cyan;
				}
			}
			else if (quest == gc.quests.questSheet.questSlot[2].myQuest)
			{
				mySprite.SetSprite(targetSpriteMagenta);
				smallImage.sprite = targetSmallMagenta;
				smallImage2.sprite = targetSmallMagenta;
				if (questMarkerText != null)
				{
					questMarkerText.myText.color = Color.magenta;
				}
			}
			else
			{
				mySprite.SetSprite(targetSpriteYellow);
				smallImage.sprite = targetSmallYellow;
				smallImage2.sprite = targetSmallYellow;
				if (questMarkerText != null)
				{
					questMarkerText.myText.color = Color.yellow;
				}
			}
			
			
			// Targets are drawn at the fainter 96 alpha until the quest is discovered.
			if (quest.discovered)
			{
				mySprite.color = vis;
				smallImage.color = vis;
				smallImage2.color = vis;
			}
			else
			{
				mySprite.color = transparentMore;
				smallImage.color = transparentMore;
				smallImage2.color = transparentMore;
			}
			if (questMarkerText != null)
			{
				questMarkerText.canvasGroup.alpha = 1;
			}
		}			
		else if (quest.questStatus == "Accepted")//non-target ones finished, now gray them out
		{			
			mySprite.SetSprite(missionMarker);
			mySprite.color = transparent;
			smallImage.sprite = missionMarkerSmall;
			smallImage.color = transparent;
			smallImage2.sprite = missionMarkerSmall;
			smallImage2.color = transparent;
		}
		else if (quest.questStatus == "Failed")
		{
			// Destroying the marker triggers OnDestroy, which also removes the child sprite, the
			// small markers and the label.
			Destroy(gameObject);
		}
		else if (quest.questStatus == "Completed" && target)
		{
			Destroy(gameObject);
		}
		else if (quest.questStatus == "Done" )
		{		
			Destroy(gameObject);
		}
		else
		{				
			// Any other combination, such as a NotAccepted marker that is neither a seen giver nor
			// a qualifying target, hides the marker and its label.
			mySprite.color = invis;
			smallImage.color = invis;
			smallImage2.color = invis;
			if (questMarkerText != null)
			{
				questMarkerText.canvasGroup.alpha = 0;
			}
		}
		
		//set same color on small mini-map for viewing quest status
		if (quest.player != null && quest.player.interactionHelper.interactionObject == null)
		{
			if (quest.player.mainGUI.questSheetScript.myQuest == quest && mySprite.color == vis)
			{
				//do nothing;
			}
			else if (quest.questStatus == "NotAccepted" && mySprite.color == vis)
			{
				//do nothing
			}
			else
			{
				if (mySprite.color == vis)
				{
					mySprite.color = vis;
					smallImage.color = vis;
					smallImage2.color = vis;
					if (questMarkerText != null)
					{
						questMarkerText.canvasGroup.alpha = 1;
					}
				}
			}
		}
		
	}
	
	//----------------------------------
	
	public void NonQuestUpdate()
	{
	}
	
	//----------------------------------
	
	void OnDestroy ()
	{	
		// Each companion is checked first, since OnDisable may already have destroyed the small
		// markers and the label.
		if (mySprite != null)
		{
			Object.Destroy(mySprite.gameObject);
		}
		if (questMarkerSmall != null)
		{
			Object.Destroy(questMarkerSmall.gameObject);
		}
		if (questMarkerSmall2 != null)
		{
			Object.Destroy(questMarkerSmall2.gameObject);
		}
		if (questMarkerText != null)
		{
			Object.Destroy(questMarkerText.gameObject);
		}
	}
	
	//----------------------------------
	
	void OnDisable ()
	{
		// Disabling the marker destroys the UI companions but keeps the child sprite, which stays
		// under this transform.
		if (questMarkerSmall != null)
		{
			Object.Destroy(questMarkerSmall.gameObject);
		}
		if (questMarkerSmall2 != null)
		{
			Object.Destroy(questMarkerSmall2.gameObject);
		}
		if (questMarkerText != null)
		{
			Object.Destroy(questMarkerText.gameObject);
		}
	}
	
	//----------------------------------
	
	// Update is called once per frame
	void LateUpdate () 
	{
		// Reset every frame so the marker stays upright whatever the parent's rotation.
		tr.rotation = Quaternion.identity;
		
		// Height grows with the parent sprite's x scale; e.g. scale 1 gives 0.85 + 0.625 - 0.625 =
		// 0.85 above the parent, and scale 2 gives 1.475. z is fixed at -6.
		tr.position = new Vector3(tr.parent.transform.position.x, tr.parent.transform.position.y + 0.85f + (myObject.objectSprite.tr.localScale.x / 1.6f  - 0.625f), -6f);
		
		// Only an empty homeBaseMarkerType qualifies, so a null value also skips QuestUpdate, as
		// do non-quest markers.
		if (nonQuestObject == false && nonQuestAgent == false && homeBaseMarkerType == string.Empty)
		{
			QuestUpdate();
		}
	}
}
