/*
 * Shows a row of equipped-item slots under this transform and lays them out every frame. The add
 * methods create a slot from the prefab, parent it here, scale it to 0.9 and append it to myBuffs,
 * which sets the display order. The remove methods take the slot out of the list and destroy it.
 * slotsFilled is a separate counter that every add and remove changes, including status effects,
 * which create no object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuffDisplay : MonoBehaviour
{
	private GameController gc;

	public Agent agent;

	public GameObject equippedItemSlotPrefab;

	public GameObject myArmorSlot;

	public GameObject myArmorHeadSlot;

	public GameObject mySpecialAbilitySlot;

	public EquippedItemSlot specialAbilitySlot;

	public int slotsFilled;

	public List<GameObject> myBuffs = new List<GameObject>();
	
    public BuffDisplay()
	{
	}
	
	private void Awake()
	{
	}

	private void Start()
	{
		// LateUpdate reads agent every frame, so this lookup must succeed before the first layout.
		agent = base.transform.GetComponentInParent<NonClickableGUI>().agent;
	}

	public void AddSpecialAbility()
	{
		Vector2 position = new Vector2(100f, 100f);
		// The (100,100) spawn position does not last: LateUpdate overwrites localPosition.
		GameObject slot = (GameObject)Instantiate(equippedItemSlotPrefab, position, base.transform.rotation);
		slot.name = "SpecialAbilitySlot";
		mySpecialAbilitySlot = slot;
		specialAbilitySlot = mySpecialAbilitySlot.GetComponent<EquippedItemSlot>();
		slot.transform.SetParent(base.transform);
		slot.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		slotsFilled++;
		myBuffs.Add(slot);
	}

	public void RemoveSpecialAbility()
	{
		slotsFilled--;
		myBuffs.Remove(mySpecialAbilitySlot);
		UnityEngine.Object.Destroy(mySpecialAbilitySlot);
	}

	public void AddArmor(string armorType)
	{
		Vector2 position = new Vector2(100f, 100f);
		GameObject slot = (GameObject)Instantiate(equippedItemSlotPrefab, position, base.transform.rotation);
		// An unknown armorType still gets a slot in myBuffs, but no field holds it, so RemoveArmor
		// cannot reach it.
		switch (armorType)
		{
		case "Armor":
			slot.name = "ArmorSlot";
			myArmorSlot = slot;
			break;
		case "ArmorHead":
			slot.name = "ArmorHeadSlot";
			myArmorHeadSlot = slot;
			break;
		}
		slot.transform.SetParent(base.transform);
		slot.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		slotsFilled++;
		myBuffs.Add(slot);
	}

	public void RemoveArmor(string armorType)
	{
		switch (armorType)
		{
		case "Armor":
			myBuffs.Remove(myArmorSlot);
			UnityEngine.Object.Destroy(myArmorSlot);
			break;
		case "ArmorHead":
			myBuffs.Remove(myArmorHeadSlot);
			UnityEngine.Object.Destroy(myArmorHeadSlot);
			break;
		}
		slotsFilled--;
	}

	public void AddStatusEffect()
	{
		slotsFilled++;
	}

	public void RemoveStatusEffect()
	{
		slotsFilled--;
	}
	private void LateUpdate()
	{
		float originX = 0f;
		float originY = 0f;
		// Player 1 lays out rightward from column 2: the first slot sits at x = -814 + 160 = -654,
		// the next at -574. Any other value lays out leftward from column -1. For player 2 that
		// gives 173, then 93. For other values the origin stays at (0,0).
		if (agent.isPlayer == 1)
		{
			originX = -814f;
			originY = 434f;
		}
		else if (agent.isPlayer == 2)
		{
			originX = 253f;
			originY = 434f;
		}
		int column = 2;
		int row = 0;
		if (agent.isPlayer == 1)
		{
			for (int i = 0; i < myBuffs.Count; i++)
			{
				myBuffs[i].transform.localPosition = new Vector2(originX + column * 80f, originY + row * 80f);
				column++;
			}
		}
		else
		{
			column = -1;
			for (int j = 0; j < myBuffs.Count; j++)
			{
				myBuffs[j].transform.localPosition = new Vector2(originX + column * 80f, originY + row * 80f);
				column--;
			}
		}
	}
}
