using UnityEngine;

/// <summary>
/// The small animated sign over an object or agent that shows its state ("HighVolume" waves from a
/// loud machine, "MusicNotes", "NoAnim", ...). StateIndicatorOn shows it over its object (which
/// then holds it in stateIndicator); StateIndicatorOff hides it; DestroyMe removes it for good.
/// </summary>
public class StateIndicator : MonoBehaviour
{
	public PlayfieldObject playfieldObject;
	public tk2dSprite spr;
	public Vector3 offset = new Vector3(0f, 0.64f, -1f);

	void Awake()
	{
		spr = GetComponentInChildren<tk2dSprite>();
	}

	public void StateIndicatorOn(PlayfieldObject myObject, string myType)
	{
		playfieldObject = myObject;
		myObject.stateIndicator = this;
		if (spr == null)
		{
			spr = GetComponentInChildren<tk2dSprite>();
		}
		if (spr != null)
		{
			spr.SetSprite(myType);
		}
		gameObject.SetActive(true);
		FollowObject();
	}

	public void StateIndicatorOff()
	{
		gameObject.SetActive(false);
	}

	public void DestroyMe()
	{
		if (playfieldObject != null && playfieldObject.stateIndicator == this)
		{
			playfieldObject.stateIndicator = null;
		}
		Destroy(gameObject);
	}

	void FollowObject()
	{
		if (playfieldObject != null)
		{
			transform.position = playfieldObject.transform.position + offset;
		}
	}

	void LateUpdate()
	{
		FollowObject();
	}
}
