/*
 * Shows a health bar over an agent and hides it by setting the canvas group alpha to 1 or 0.
 * ChangeHealth scales the dynamic bar to the health ratio and starts a visibility timer. Update
 * decides visibility from agent state, and LateUpdate follows the object and runs the timer down.
 */
using UnityEngine;

public class AgentHealthBar : MonoBehaviour
{
	public GameController gc;
	public Transform tr, dTr;
	public PlayfieldObject playfieldObject;
	public Agent agent;
	public CanvasGroup canvasGroup;
	public Canvas canvas;
	public GameObject healthBarDynamic, healthBarStatic;
	public bool isActive = false;
	public float curPosY = 0;
	public float curScale;
	public RectTransform rectTransform;
	/// <summary>
	/// While activeTime is above zero the bar stays visible. ChangeHealth resets it to
	/// defaultActiveTime, and LateUpdate lowers it by frame time.
	/// </summary>
	public float activeTime = 0,
		defaultActiveTime;

	void Awake()
	{
		gc = GameController.gameController;
		tr = transform;

		healthBarStatic = transform.FindChild("HealthBarStatic").gameObject;
		healthBarDynamic = transform.FindChild("HealthBarDynamic").gameObject;
		dTr = healthBarDynamic.transform;

		canvasGroup = GetComponent<CanvasGroup>();
		canvas = GetComponent<Canvas>();

		rectTransform = GetComponent<RectTransform>();
		defaultActiveTime = 5;
		curScale = 0.72f;
	}

	void Start()
	{
		canvas.overrideSorting = true;
		canvas.sortingOrder = 2;

		// Agents carried over from a previous level show their bar at once.
		if (agent.npcFromPreviousLevel > 0)
		{
			ChangeHealth();
		}
	}

	public void ChangeHealth()
	{
		if (!agent.dead && !agent.ghost)
		{
			isActive = true;
			activeTime = defaultActiveTime;

			// For example, 30 of 120 health gives an x scale of 0.25.
			float scaleX = Mathf.Clamp(agent.health / agent.healthMax, 0, 1000);

			dTr.localScale = new Vector3(scaleX, dTr.localScale.y, dTr.localScale.z);
		}
	}

	void Update()
	{
		// These states hide the bar even while the timer is running.
		if (agent.brain.active == false || agent.dead || agent.ghost || (agent.invisible && agent.isPlayer == 0))
		{
			isActive = false;
		}
		else
		{
			if (activeTime > 0 || agent.brain.Goals[0].goalName == "Battle" || agent.brain.Goals[0].goalName == "Flee")
			{
				isActive = true;
			}
			else
			{
				// Once idle, the bar stays visible only when the agent is hurt and a highlight
				// slot reads "Normal".
				if (agent.objectSprite.curHighlight[0] == "Normal" && agent.health != agent.healthMax)
				{
					isActive = true;
				}
				else if (agent.objectSprite.curHighlight[1] == "Normal" && agent.health != agent.healthMax)
				{
					isActive = true;
				}
				else
				{
					isActive = false;
				}
			}
		}

		if (isActive)
		{
			canvasGroup.alpha = 1;
		}
		else
		{
			canvasGroup.alpha = 0;
		}
	}


	void LateUpdate()
	{
		// At a sprite x scale of 1 the offset is 0.56 + curPosY. At 1.6 it grows by a further
		// 0.375.
		tr.position = new Vector3(playfieldObject.tr.position.x, playfieldObject.tr.position.y + 0.56f + curPosY + (((playfieldObject.objectSprite.tr.localScale.x / 1.6f ) - 0.625f)), -8f);

		tr.localScale = new Vector3(curScale, curScale, curScale);


		if (activeTime > 0)
		{
			activeTime -= Time.deltaTime;
		}
	}
}
