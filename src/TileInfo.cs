using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

// The level's tile grid: walls, floors, doors and prison marks, with the queries the game asks of it.
// Tile (x, y) is centred on world (x * 0.64, y * 0.64); a wall tile also has a GameObject tagged "Wall".
public class TileInfo : MonoBehaviour
{
	public const float tileSize = 0.64f;

	public GameController gc;
	public TileData[,] tileArray;
	public GameObject[,] wallObjects;
	public int width;
	public int height;
	public tk2dTileMap tilemapWalls;
	public tk2dTileMap tilemapFloors;
	public tk2dTileMap tilemapShadows;
	public GameObject wallsNest;
	public List<Vector2> doorShadowsRemoved = new List<Vector2>();

	private void Awake()
	{
		gc = GameController.gameController;
	}

	// Makes an empty floor grid of the given size, all of it outdoors in chunk 0.
	public void SetupGrid(int tilesX, int tilesY)
	{
		if (wallsNest != null)
			Destroy(wallsNest);
		wallsNest = new GameObject("Walls");
		width = tilesX;
		height = tilesY;
		tileArray = new TileData[width, height];
		wallObjects = new GameObject[width, height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				TileData tile = new TileData();
				tile.posX = x;
				tile.posY = y;
				tileArray[x, y] = tile;
			}
		}
		// Each tile map covers the grid; its origin is half a tile down-left so tile x spans x * 0.64 +- 0.32.
		tilemapWalls = MakeTilemap("TilemapWalls");
		tilemapFloors = MakeTilemap("TilemapFloors");
		tilemapShadows = MakeTilemap("TilemapShadows");
	}

	tk2dTileMap MakeTilemap(string mapName)
	{
		GameObject go = new GameObject(mapName);
		go.transform.SetParent(wallsNest.transform);
		go.transform.position = new Vector3(-tileSize / 2f, -tileSize / 2f, 0f);
		tk2dTileMap map = go.AddComponent<tk2dTileMap>();
		map.width = width;
		map.height = height;
		return map;
	}

	public Vector3 TilePosition(int x, int y)
	{
		return new Vector3(x * tileSize, y * tileSize, 0f);
	}

	public void TileAt(Vector3 pos, out int x, out int y)
	{
		x = Mathf.Clamp(Mathf.RoundToInt(pos.x / tileSize), 0, width - 1);
		y = Mathf.Clamp(Mathf.RoundToInt(pos.y / tileSize), 0, height - 1);
	}

	public bool InGrid(int x, int y)
	{
		return x >= 0 && y >= 0 && x < width && y < height;
	}

	public TileData GetTileData(Vector3 pos)
	{
		int x, y;
		TileAt(pos, out x, out y);
		return tileArray[x, y];
	}

	public bool IsIndoors(Vector3 pos)
	{
		return GetTileData(pos).indoors;
	}

	// Puts a wall on a tile: its material ("Normal", "Wood", "Glass", "Steel", "Border" ...) and a solid collider.
	public void BuildWallTile(int x, int y, string material)
	{
		TileData tile = tileArray[x, y];
		tile.wallMaterial = material;
		if (wallObjects[x, y] == null)
		{
			wallObjects[x, y] = MakeWall("Wall", x, y, 1, 1);
		}
	}

	// A solid wall object covering w x h tiles from tile (x0, y0).
	public GameObject MakeWall(string wallName, int x0, int y0, int w, int h)
	{
		GameObject wall = new GameObject(wallName);
		wall.tag = "Wall";
		wall.layer = 8;
		wall.isStatic = true;
		wall.transform.SetParent(wallsNest.transform);
		wall.transform.position = (TilePosition(x0, y0) + TilePosition(x0 + w - 1, y0 + h - 1)) / 2f;
		wall.AddComponent<BoxCollider2D>().size = new Vector2(w * tileSize, h * tileSize);
		wall.AddComponent<GraphUpdateScene>();
		return wall;
	}

	// What lies at a point: "Wall", "ObjectReal", "ObjectRealSprite", "Agent", "Item", "Hole" (by tag), or "Anything".
	public GameObject IsOverlapping(Vector2 pos, string overlapType)
	{
		if (overlapType == "Wall")
		{
			int x, y;
			TileAt(pos, out x, out y);
			if (tileArray[x, y].wallMaterial != string.Empty && wallObjects[x, y] != null && wallObjects[x, y].layer != 1)
				return wallObjects[x, y];
		}
		foreach (Collider2D col in Physics2D.OverlapPointAll(pos))
		{
			if (col.gameObject.layer == 1)
				continue;
			if (overlapType == "Anything")
			{
				if (!col.isTrigger || col.CompareTag("ObjectRealSprite") || col.CompareTag("Hole"))
					return col.gameObject;
			}
			else if (col.CompareTag(overlapType))
				return col.gameObject;
		}
		return null;
	}

	// An object of the given tag and name at a point ("Any" matches every name); the object's root is returned.
	public GameObject IsOverlappingObject(Vector2 pos, string tagName, string objectName)
	{
		foreach (Collider2D col in Physics2D.OverlapCircleAll(pos, 0.2f))
		{
			PlayfieldObject found = col.GetComponentInParent<PlayfieldObject>();
			if (found == null || !found.CompareTag(tagName))
				continue;
			if (objectName == "Any" || found.objectName == objectName || found.name == objectName)
				return found.gameObject;
		}
		return null;
	}

	public bool IsFree(Vector3 pos, bool mustBeIndoors)
	{
		int x, y;
		TileAt(pos, out x, out y);
		TileData tile = tileArray[x, y];
		if (tile.wallMaterial != string.Empty || (mustBeIndoors && !tile.indoors))
			return false;
		return IsOverlapping(pos, "Anything") == null;
	}

	// A free spot between minDistance and maxDistance from pos (indoors only if asked); pos itself if none is found.
	public Vector3 FindLocationNearLocation(Vector3 pos, Agent myAgent, float minDistance, float maxDistance, bool mustBeIndoors, bool sameChunk)
	{
		int startChunk = GetTileData(pos).chunkID;
		for (int i = 0; i < 200; i++)
		{
			float angle = Random.Range(0f, Mathf.PI * 2f);
			float distance = Random.Range(minDistance, maxDistance);
			Vector3 spot = new Vector3(pos.x + Mathf.Cos(angle) * distance, pos.y + Mathf.Sin(angle) * distance, pos.z);
			int x, y;
			TileAt(spot, out x, out y);
			if (Mathf.Abs(x * tileSize - spot.x) > tileSize || Mathf.Abs(y * tileSize - spot.y) > tileSize)
				continue;
			if (sameChunk && tileArray[x, y].chunkID != startChunk)
				continue;
			if (mustBeIndoors && IsIndoors(pos) && !tileArray[x, y].indoors)
				continue;
			if (IsFree(spot, false) && !BlockedBetween(pos, spot))
				return spot;
		}
		return pos;
	}

	bool BlockedBetween(Vector3 from, Vector3 to)
	{
		foreach (RaycastHit2D hit in Physics2D.RaycastAll(from, to - from, Vector2.Distance(from, to)))
		{
			if (hit.collider.CompareTag("Wall") && hit.collider.gameObject.layer != 1)
				return true;
		}
		return false;
	}

	// A random free floor spot of the level that the agent could stand on.
	public Vector3 FindRandLocation(Agent myAgent)
	{
		return FindRandLocationGeneral();
	}

	public Vector2 FindRandLocationGeneral()
	{
		for (int i = 0; i < 500; i++)
		{
			int x = Random.Range(1, width - 1);
			int y = Random.Range(1, height - 1);
			Vector3 spot = TilePosition(x, y);
			if (IsFree(spot, false))
				return spot;
		}
		return Vector2.zero;
	}

	public void DestroyWallTileAtPosition(float x, float y, bool spawnEffects)
	{
		DestroyWallTileAtPosition(x, y, spawnEffects, false);
	}

	// Knocks a wall down: the tile becomes floor, its collider goes, and nearby doors and windows lose their wall.
	public void DestroyWallTileAtPosition(float posX, float posY, bool spawnEffects, bool burned)
	{
		int x, y;
		TileAt(new Vector3(posX, posY, 0f), out x, out y);
		TileData tile = tileArray[x, y];
		if (tile.wallMaterial == string.Empty || tile.wallMaterial == "Border")
			return;
		tile.wallMaterial = string.Empty;
		tile.wallSide = string.Empty;
		GameObject wall = wallObjects[x, y];
		wallObjects[x, y] = null;
		if (wall != null)
		{
			wall.layer = 1;
			Destroy(wall);
		}
		if (spawnEffects)
			gc.spawnerMain.SpawnParticleEffect(burned ? "WallDestroyedBurned" : "WallDestroyed", TilePosition(x, y));
		DestroyDoorsWindowsNearWalls(posX, posY);
		DirtyWalls();
	}

	// A door on the tile opened, closed or went away: the pathing penalties around it are applied again.
	public void ToggleDoorAtPosition(float posX, float posY, bool removeDoor)
	{
		int x, y;
		TileAt(new Vector3(posX, posY, 0f), out x, out y);
		RefreshPenalties(TilePosition(x, y));
	}

	// Shadows drawn under a door that has no wall beside it go away.
	public void DestroyDoorAloneShadows(int x, int y)
	{
		bool wallBeside = false;
		for (int i = -1; i <= 1; i += 2)
		{
			if (InGrid(x + i, y) && tileArray[x + i, y].wallMaterial != string.Empty)
				wallBeside = true;
			if (InGrid(x, y + i) && tileArray[x, y + i].wallMaterial != string.Empty)
				wallBeside = true;
		}
		if (!wallBeside && !doorShadowsRemoved.Contains(new Vector2(x, y)))
			doorShadowsRemoved.Add(new Vector2(x, y));
	}

	// Doors and windows standing where a wall is gone lose their hold and break.
	public void DestroyDoorsWindowsNearWalls(float posX, float posY)
	{
		Vector2 center = new Vector2(posX, posY);
		List<ObjectReal> nearby = new List<ObjectReal>();
		foreach (ObjectReal objectReal in gc.objectRealList)
		{
			if ((objectReal is Door || objectReal is Window) && objectReal != null && !objectReal.destroyed && Vector2.Distance(objectReal.tr.position, center) < tileSize * 1.1f && Vector2.Distance(objectReal.tr.position, center) > 0.01f)
				nearby.Add(objectReal);
		}
		foreach (ObjectReal objectReal in nearby)
		{
			bool wallLeft = false;
			TileData tile = GetTileData(objectReal.tr.position);
			for (int i = -1; i <= 1; i += 2)
			{
				if (InGrid(tile.posX + i, tile.posY) && tileArray[tile.posX + i, tile.posY].wallMaterial != string.Empty)
					wallLeft = true;
				if (InGrid(tile.posX, tile.posY + i) && tileArray[tile.posX, tile.posY + i].wallMaterial != string.Empty)
					wallLeft = true;
			}
			if (!wallLeft)
				objectReal.DestroyMe(null);
		}
	}

	// The wall look and the pathing graph must be worked out again.
	public void DirtyWalls()
	{
		if (tilemapWalls != null)
			tilemapWalls.Build();
		if (tilemapShadows != null)
			tilemapShadows.Build();
	}

	// Pathing costs around pos follow the dangers and walls there now.
	public void RefreshPenalties(Vector3 pos)
	{
		foreach (Collider2D col in Physics2D.OverlapCircleAll(pos, tileSize * 2f))
		{
			GraphUpdateScene graphUpdate = col.GetComponent<GraphUpdateScene>();
			if (graphUpdate != null)
				graphUpdate.Apply();
		}
	}
}
