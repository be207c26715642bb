/*
 * Fills a quest panel's title and description for the agent that opened the parent QuestSheet.
 * Start caches the game controller, the parent sheet and three child UI elements found by name.
 * GetQuestInfo relies on those cached references, so it must run only after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestSlotBig : MonoBehaviour {

    GameController gc;

    public GameObject go;

    public Agent agent;
    public QuestSheet questSheet;

    public Image questBackground;
    public Text questTitle;
    public Text questDescription;

    // Use this for initialization
    void Start ()
    {
        gc = GameController.gameController;
        go = gameObject;
        questSheet = transform.parent.GetComponent<QuestSheet>();
        questBackground = transform.FindChild("QuestBackground").GetComponent<Image>();
        questTitle = transform.FindChild("QuestTitle").GetComponent<Text>();
        questDescription = transform.FindChild("QuestDescription").GetComponent<Text>();
	}

    public void GetQuestInfo()
    {

        agent = questSheet.openedByPlayer;

        // Lookup keys come from the agent's name: the title uses the name plus "_Q", and the
        // description adds a "D_" prefix.
        questTitle.text = gc.nameDB.GetName(agent.agentName + "_Q", "Unlock");
        questDescription.text = gc.nameDB.GetName("D_" + agent.agentName + "_Q", "Unlock");

        questTitle.text = "Big Quest\n(Coming Soon)";
        questDescription.text = string.Empty;
    }

    // Update is called once per frame
    void Update ()
    {
	
	}
}
