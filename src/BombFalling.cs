using System.Collections;
using UnityEngine;

// A bomb dropped from the sky: its shadow marks where it will land, it falls for a moment, then it
// explodes there and is gone.
public class BombFalling : MonoBehaviour
{
	public GameController gc;
	public Transform tr;
	public string bombType = "Normal";
	public float fallTime = 1.5f;
	public bool dropped;

	private void Awake()
	{
		gc = GameController.gameController;
		tr = transform;
	}

	public IEnumerator DropBomb()
	{
		if (dropped)
			yield break;
		dropped = true;
		Transform bombSprite = tr.FindChild("BombSprite");
		float height = 6f;
		float timeLeft = fallTime;
		while (timeLeft > 0f)
		{
			if (bombSprite != null)
				bombSprite.localPosition = new Vector3(0f, height * timeLeft / fallTime, 0f);
			timeLeft -= Time.deltaTime;
			yield return null;
		}
		gc.spawnerMain.SpawnExplosion(null, tr.position, bombType == "Huge" ? "Huge" : (bombType == "Big" ? "Big" : "Normal"));
		Destroy(gameObject);
	}
}
