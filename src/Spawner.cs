using UnityEngine;

// Base of the level's placement markers: a marker spawns its thing where it stands, once.
public class Spawner : MonoBehaviour
{
	public GameController gc;
	public string spawnerType;
	public bool spawned;
	public int startingChunk;

	protected virtual void Awake()
	{
		gc = GameController.gameController;
		TileData tile = gc.tileInfo != null && gc.tileInfo.tileArray != null ? gc.tileInfo.GetTileData(transform.position) : null;
		if (tile != null)
			startingChunk = tile.chunkID;
	}

	// Places the named thing here: the base marker places an object of that name through the spawner.
	public virtual void spawn(string spawnName)
	{
		if (spawned)
			return;
		gc.spawnerMain.SpawnObjectReal(transform.position, null, spawnName);
		spawned = true;
		Destroy(gameObject);
	}
}
