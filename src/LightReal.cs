/*
 * Registers each light with the GameController on Awake, giving it an ID from a running counter
 * and adding it to lightRealsList. The light is removed from that list when destroyed.
 * LightUpWhenClose shows the mesh only within 15 units of player one and rechecks every 0.2
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Light2D;

public class LightReal : MonoBehaviour
{
	public GameController gc;
	public Transform tr;
	public GameObject go;
	public Agent playerAgent;
	public Agent playerAgent2;
	public Light myLight;
	public MeshRenderer myMeshRenderer;
	public int lightRange;
	public int lightRealID;
	public LightSprite fancyLight;
	public int startingChunk;
	
	private void Awake()
	{
		gc = GameController.gameController;
		go = base.gameObject;
		tr = transform;
		playerAgent = gc.playerAgent;
		playerAgent2 = gc.playerAgent2;
		myLight = GetComponent<Light>();
		myMeshRenderer = GetComponent<MeshRenderer>();
		// Post-increment: this light takes the counter's current value and the shared counter
		// advances by one.
		lightRealID = gc.lightRealCount++;
		gc.lightRealsList.Add(this);
		try
		{
			fancyLight = tr.GetComponentInChildren<LightSprite>();
		}
		catch
		{
		}
	}
	
	private void Start()
	{
	}
	
	private void OnDestroy()
	{
		gc.lightRealsList.Remove(this);
	}
	
	private IEnumerator LightUpWhenClose()
	{
		do
		{
			if (Vector2.Distance(tr.position, playerAgent.tr.position) > 15f)
			{
				myMeshRenderer.enabled = false;
			}
			else
			{
				myMeshRenderer.enabled = true;
			}
			yield return new WaitForSeconds(0.2f);
		}
		while (playerAgent != null);
		yield break;
	}
}
