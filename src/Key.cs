/*
 * Item subclass whose Start, Update and UseItem do nothing.
 */
using UnityEngine;

public class Key : Item
{
	private void Start()
	{
	}
	
	public override void UseItem()
	{
	}
	
	private void Update()
	{
	}
}
