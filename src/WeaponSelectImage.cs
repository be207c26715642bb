/*
 * Drives one slot of a nine-slot weapon wheel that hovers above an agent. Each slot takes its
 * index from its object name and keeps a position curPos from -4 to 4. SelectUp and SelectDown
 * shift that position by one with wraparound and open the wheel for defaultTime, slowing gameplay
 * outside coop. Each frame every slot slides toward curPos times 80 and fades with its distance
 * from the centre. Slot 0 alone moves the shared parent, counts down the timer, fades the whole
 * wheel and restores the time scale.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;


public class WeaponSelectImage : MonoBehaviour, IComparable<WeaponSelectImage>
{
	private void Start()
	{
		this.gc = GameController.gameController;
		this.tr = base.transform;
		this.go = base.gameObject;
		this.image = base.GetComponent<Image>();
		this.myText = base.GetComponentInChildren<Text>();
		this.canvasGroup = base.GetComponent<CanvasGroup>();
		this.parentTr = this.tr.parent.transform;
		this.parentCanvasGroup = this.parentTr.GetComponent<CanvasGroup>();
		this.parentCanvasGroup.alpha = 0f;
		// Any other name leaves weaponSelectNum at 0, which also makes that slot act as the
		// wheel's controller.
		if (base.name == "WeaponSelectImage1")
		{
			this.weaponSelectNum = 0;
		}
		if (base.name == "WeaponSelectImage2")
		{
			this.weaponSelectNum = 1;
		}
		if (base.name == "WeaponSelectImage3")
		{
			this.weaponSelectNum = 2;
		}
		if (base.name == "WeaponSelectImage4")
		{
			this.weaponSelectNum = 3;
		}
		if (base.name == "WeaponSelectImage5")
		{
			this.weaponSelectNum = 4;
		}
		if (base.name == "WeaponSelectImage6")
		{
			this.weaponSelectNum = 5;
		}
		if (base.name == "WeaponSelectImage7")
		{
			this.weaponSelectNum = 6;
		}
		if (base.name == "WeaponSelectImage8")
		{
			this.weaponSelectNum = 7;
		}
		if (base.name == "WeaponSelectImage9")
		{
			this.weaponSelectNum = 8;
		}
		// Slot 4 starts centred at position 0, so the nine slots take -4 to 4.
		this.curPos = this.weaponSelectNum - 4;
		WeaponSelectImage.weaponSelectNumTotal++;
		// Coop keeps normal game speed and uses a longer timer.
		if (this.gc.coopMode)
		{
			this.defaultTime = 0.8f;
			return;
		}
		this.defaultTime = 0.16000001f;
	}

	/// <summary>
	/// Sorts slots by curPos, left to right.
	/// </summary>
	public int CompareTo(WeaponSelectImage myWSL)
	{
		if (this.curPos > myWSL.curPos)
		{
			return 1;
		}
		if (this.curPos < myWSL.curPos)
		{
			return -1;
		}
		return 0;
	}

	public void SwitchImage()
	{
		this.image.sprite = this.item.itemIcon;
	}

	public void SelectUp()
	{
		this.timeLeft = this.defaultTime;
		this.SlowTime();
		this.isActive = true;
		// At the right end the slot wraps to -4 and jumps there at once instead of sliding across
		// the wheel; Update resets its y the next frame.
		if (this.curPos == 4)
		{
			this.curPos = -4;
			this.tr.localPosition = new Vector3(this.GetCorrectXPos(), 1.28f, 0f);
			return;
		}
		this.curPos++;
	}

	public void SelectDown()
	{
		this.timeLeft = this.defaultTime;
		this.SlowTime();
		this.isActive = true;
		// Mirror of SelectUp: the left end wraps to 4 with an immediate jump.
		if (this.curPos == -4)
		{
			this.curPos = 4;
			this.tr.localPosition = new Vector3(this.GetCorrectXPos(), 1.28f, 0f);
			return;
		}
		this.curPos--;
	}

	public void SlowTime()
	{
		if (!this.gc.coopMode)
		{
			this.gc.mainTimeScale = 0.2f;
		}
	}

	public void SpeedUpTime()
	{
		// Restores the selected time scale only when the agent's GUI allows it.
		if (this.agent.mainGUI.CanSpeedUp())
		{
			this.gc.mainTimeScale = this.gc.selectedTimeScale;
		}
	}

	public float GetCorrectXPos()
	{
		// For example, curPos -2 gives x -160.
		return this.curPos * 80f;
	}

	private void LateUpdate()
	{
		if (this.weaponSelectNum == 0)
		{
			// Height grows with sprite scale: scale 1 adds nothing (1/1.6 − 0.625 = 0) and scale 3
			// adds 1.25.
			this.parentTr.position = new Vector3(this.agent.tr.position.x, this.agent.tr.position.y + 1.28f + (this.agent.agentSpriteTransform.localScale.x / 1.6f - 0.625f), this.agent.tr.position.z);
		}
	}

	private void Update()
	{
		if (Time.timeScale == 0f)
		{
			return;
		}
		// Dividing deltaTime by timeScale undoes the scaling, so the slide keeps its pace while
		// time is slowed. At 60 fps and scale 0.2, a deltaTime of 1/300 becomes 1/60, and each
		// frame closes 0.2 of the gap.
		this.offsetX = Mathf.Lerp(this.tr.localPosition.x, this.GetCorrectXPos(), 0.2f * (Time.deltaTime * 1f / Time.timeScale) * 60f);
		this.tr.localPosition = new Vector3(this.offsetX, 0.8f, this.agent.tr.position.z);
		float fadePerUnit = 0f;
		// More weapons fade more slowly, so more neighbours stay visible. With three weapons a
		// slot at x 80 gets alpha 0.44, while with one weapon the same slot falls below zero.
		if (this.agent.inventory.weaponList.Count == 1)
		{
			fadePerUnit = 0.015f;
		}
		else if (this.agent.inventory.weaponList.Count < 4)
		{
			fadePerUnit = 0.007f;
		}
		else if (this.agent.inventory.weaponList.Count >= 4 && this.agent.inventory.weaponList.Count <= 5)
		{
			fadePerUnit = 0.0045f;
		}
		else
		{
			fadePerUnit = 0.00375f;
		}
		this.canvasGroup.alpha = 1f - Mathf.Abs(this.tr.localPosition.x) * fadePerUnit;
		// The count text refreshes only while the wheel is open, and Fist shows none.
		if (this.isActive && this.item != null)
		{
			if (this.item.invItemName == "Fist")
			{
				this.myText.text = string.Empty;
			}
			else
			{
				this.myText.text = this.item.invItemCount.ToString();
			}
		}
		if (this.weaponSelectNum == 0)
		{
			if (this.timeLeft > 0f)
			{
				// Counts down scaled time, and the agent's death ends it at once.
				this.timeLeft -= Time.deltaTime;
				if (this.agent.dead)
				{
					this.timeLeft = 0f;
				}
				if (this.timeLeft <= 0f && this.isActive)
				{
					this.isActive = false;
					this.SpeedUpTime();
				}
			}
			if (this.isActive)
			{
				// Fades in by 0.25 a frame (four frames) and out by 0.15 (seven frames), clamped
				// to 0 to 1.
				if (this.parentCanvasGroup.alpha < 1f)
				{
					this.parentCanvasGroup.alpha += 0.25f;
				}
				if (this.parentCanvasGroup.alpha > 1f)
				{
					this.parentCanvasGroup.alpha = 1f;
				}
				return;
			}
			if (this.parentCanvasGroup.alpha > 0f)
			{
				this.parentCanvasGroup.alpha -= 0.15f;
			}
			if (this.parentCanvasGroup.alpha < 0f)
			{
				this.parentCanvasGroup.alpha = 0f;
			}
		}
	}

	public GameController gc;

	public Transform tr;

	public GameObject go;

	public Agent agent;

	public Image image;

	public Text myText;

	public InvItem item;

	public Transform parentTr;

	public CanvasGroup canvasGroup;

	public CanvasGroup parentCanvasGroup;

	public float offsetX;

	public int curPos;

	/// <summary>
	/// Incremented in each Start; nothing in this class reads or resets it.
	/// </summary>
	public static int weaponSelectNumTotal;

	public int weaponSelectNum;

	public bool isActive;

	public float timeLeft;

	public float defaultTime;
}
