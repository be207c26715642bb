using UnityEngine;

/// <summary>
/// A small text shown over an object (its name or state), kept in gc.objectInfoList while it
/// exists. DestroyMe removes it; it leaves the list when it is gone, so a caller may walk the list
/// by index while destroying entries.
/// </summary>
public class ObjectInfo : MonoBehaviour
{
	GameController gc;

	public PlayfieldObject playfieldObject;

	void Awake()
	{
		gc = GameController.gameController;
		gc.objectInfoList.Add(this);
	}

	public void DestroyMe()
	{
		playfieldObject = null;
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		gc.objectInfoList.Remove(this);
	}
}
