using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Builds and switches levels: the tile grid and its chunks, the border, and what the floor's layout
// (Resources/Layout*.txt) places: buildings, walls, objects, people and the player's start; when a
// level is done, clears it and builds the next one around the same players.
public class LoadLevel : MonoBehaviour
{
	public GameController gc;
	public int levelSizeAxis = 4;
	public int chunkTiles = 16;
	public float chunkSize = 10.24f;
	public float halfChunkSize = 5.12f;
	public string switchLevelMessage = string.Empty;
	public bool continueGame;
	public bool loadingLevel;
	public List<Chunk> chunkList = new List<Chunk>();
	public GameObject chunksNest;
	public Vector3 playerStartPos;
	public LevelFeelings levelFeelings;
	List<string[]> layout;
	List<KeyValuePair<Agent, string>> layoutItems = new List<KeyValuePair<Agent, string>>();

	private void Awake()
	{
		gc = GameController.gameController;
		chunkSize = chunkTiles * TileInfo.tileSize;
		halfChunkSize = chunkSize / 2f;
	}

	public Chunk GetChunk(int chunkID)
	{
		foreach (Chunk chunk in chunkList)
		{
			if (chunk != null && chunk.chunkID == chunkID)
				return chunk;
		}
		return null;
	}

	// Lays out the tiles of a level: chunks of 16 x 16 tiles, an unbreakable border, then the walls,
	// buildings and tiles of the floor's layout; the player starts at its starting point.
	public void BuildLevel()
	{
		loadingLevel = true;
		gc.loadComplete = false;
		int tiles = levelSizeAxis * chunkTiles;
		TileInfo tileInfo = gc.tileInfo;
		tileInfo.SetupGrid(tiles, tiles);

		if (chunksNest != null)
			Destroy(chunksNest);
		chunksNest = new GameObject("Chunks");
		chunkList.Clear();
		for (int cy = 0; cy < levelSizeAxis; cy++)
		{
			for (int cx = 0; cx < levelSizeAxis; cx++)
			{
				int chunkID = cy * levelSizeAxis + cx + 1;
				GameObject chunkGo = new GameObject("Chunk" + chunkID);
				chunkGo.transform.SetParent(chunksNest.transform);
				chunkGo.transform.position = tileInfo.TilePosition(cx * chunkTiles, cy * chunkTiles) + new Vector3(halfChunkSize, halfChunkSize, 0f);
				Chunk chunk = chunkGo.AddComponent<Chunk>();
				chunk.chunkID = chunkID;
				chunk.shape = gc.levelShape;
				chunkList.Add(chunk);
				for (int x = cx * chunkTiles; x < (cx + 1) * chunkTiles; x++)
				{
					for (int y = cy * chunkTiles; y < (cy + 1) * chunkTiles; y++)
						tileInfo.tileArray[x, y].chunkID = chunkID;
				}
			}
		}

		// The border: one long steel wall a side (steel, so blasts and chargers do not break it).
		BuildBorder(0, 0, tiles, 1);
		BuildBorder(0, tiles - 1, tiles, 1);
		BuildBorder(0, 0, 1, tiles);
		BuildBorder(tiles - 1, 0, 1, tiles);

		layout = ReadLayout();
		foreach (string[] line in layout)
		{
			int x = int.Parse(line[1]), y = int.Parse(line[2]);
			int w = int.Parse(Field(line, "w", "1")), h = int.Parse(Field(line, "h", "1"));
			switch (line[0])
			{
				case "Building":
					// Walls round it, indoors inside; its chunk takes its name and owner.
					for (int i = x; i < x + w; i++)
					{
						for (int j = y; j < y + h; j++)
						{
							if (i == x || i == x + w - 1 || j == y || j == y + h - 1)
								tileInfo.BuildWallTile(i, j, "Normal");
							else
								tileInfo.tileArray[i, j].indoors = true;
						}
					}
					Chunk chunk = GetChunk(tileInfo.tileArray[x, y].chunkID);
					chunk.description = line[3];
					SetState(chunk, line, null);
					break;
				case "Walls":
					for (int i = x; i < x + w; i++)
					{
						for (int j = y; j < y + h; j++)
							tileInfo.BuildWallTile(i, j, "Normal");
					}
					break;
				case "Tiles":
					for (int i = x; i < x + w; i++)
					{
						for (int j = y; j < y + h; j++)
							SetState(tileInfo.tileArray[i, j], line, null);
					}
					break;
				case "StartingPoint":
					playerStartPos = tileInfo.TilePosition(x, y);
					break;
			}
		}

		if (GameObject.Find("FloorCover") == null)
		{
			GameObject floorCover = new GameObject("FloorCover");
			floorCover.AddComponent<MeshRenderer>();
			floorCover.AddComponent<tk2dSprite>();
		}
		gc.floorName = string.Empty;
		gc.findFloorName();
	}

	// The floor's layout: Resources/Layout<levelType>.txt (LayoutNormal for a level type that has none),
	// one placement a line, words apart; "#" starts a comment.
	List<string[]> ReadLayout()
	{
		TextAsset asset = Resources.Load<TextAsset>("Layout" + gc.levelType) ?? Resources.Load<TextAsset>("LayoutNormal");
		List<string[]> lines = new List<string[]>();
		foreach (string raw in asset.text.Split('\n'))
		{
			string[] words = raw.Split(new char[] { '\t', ' ', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (words.Length >= 4 && !words[0].StartsWith("#"))
				lines.Add(words);
		}
		return lines;
	}

	static string Field(string[] line, string field, string otherwise)
	{
		for (int i = 4; i < line.Length; i++)
		{
			if (line[i].StartsWith(field + "="))
				return line[i].Substring(field.Length + 1);
		}
		return otherwise;
	}

	// A placement's state: field=value sets the field (a name refers to an earlier placement, added to a
	// list field), item=NAME gives the agent an item once it has started, a bare word calls the method
	// of that name.
	void SetState(object target, string[] line, Dictionary<string, PlayfieldObject> placed)
	{
		for (int i = 4; i < line.Length; i++)
		{
			string[] pair = line[i].Split('=');
			if (pair.Length == 1)
			{
				target.GetType().GetMethod(pair[0], System.Type.EmptyTypes).Invoke(target, null);
				continue;
			}
			if (pair[0] == "w" || pair[0] == "h" || pair[0] == "direction")
				continue;
			if (pair[0] == "item")
			{
				layoutItems.Add(new KeyValuePair<Agent, string>((Agent)target, pair[1]));
				continue;
			}
			System.Reflection.FieldInfo field = target.GetType().GetField(pair[0]);
			if (typeof(PlayfieldObject).IsAssignableFrom(field.FieldType))
				field.SetValue(target, placed[pair[1]]);
			else if (field.FieldType == typeof(List<Agent>))
				((List<Agent>)field.GetValue(target)).Add((Agent)placed[pair[1]]);
			else
				field.SetValue(target, System.Convert.ChangeType(pair[1], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	void BuildBorder(int x0, int y0, int w, int h)
	{
		TileInfo tileInfo = gc.tileInfo;
		GameObject wall = tileInfo.MakeWall("WallBorderSteel", x0, y0, w, h);
		for (int x = x0; x < x0 + w; x++)
		{
			for (int y = y0; y < y0 + h; y++)
			{
				tileInfo.tileArray[x, y].wallMaterial = "Border";
				tileInfo.wallObjects[x, y] = wall;
			}
		}
	}

	// Places the layout's objects and people once the players exist, through the game's spawner while
	// the level loads (sellers are stocked then), then marks the level loaded.
	public void PopulateLevel()
	{
		TileInfo tileInfo = gc.tileInfo;
		Dictionary<string, PlayfieldObject> placed = new Dictionary<string, PlayfieldObject>();
		foreach (string[] line in layout)
		{
			string kind = line[0];
			if (kind == "Building" || kind == "Walls" || kind == "Tiles")
				continue;
			int x = int.Parse(line[1]), y = int.Parse(line[2]);
			Vector3 pos = tileInfo.TilePosition(x, y);
			string name = line[3] == "-" ? kind : line[3];
			if (kind == "SpawnerLight")
			{
				SpawnerLight marker = new GameObject(name).AddComponent<SpawnerLight>();
				marker.transform.position = pos;
				SetState(marker, line, placed);
				marker.spawn(name);
				continue;
			}
			PlayfieldObject made;
			if (SpawnerMain.ObjectScript(kind) != typeof(ObjectReal))
			{
				// In a wall: the tile counts as the building's; a door or bars take the wall's place.
				if (tileInfo.wallObjects[x, y] != null)
				{
					tileInfo.tileArray[x, y].indoors = true;
					if (kind == "Door" || kind == "Bars")
					{
						Destroy(tileInfo.wallObjects[x, y]);
						tileInfo.wallObjects[x, y] = null;
						tileInfo.tileArray[x, y].wallMaterial = string.Empty;
					}
				}
				made = gc.spawnerMain.SpawnObjectReal(pos, null, kind, Field(line, "direction", string.Empty));
			}
			else
				made = gc.spawnerMain.SpawnAgent(pos, null, kind);
			made.gameObject.name = name;
			placed[name] = made;
			SetState(made, line, placed);
		}
		StartCoroutine(FinishLoading());
	}

	IEnumerator FinishLoading()
	{
		// One frame for every placed object's Start, then the level counts as loaded.
		yield return null;
		foreach (KeyValuePair<Agent, string> item in layoutItems)
			item.Key.inventory.AddItem(item.Value, 1);
		layoutItems.Clear();
		gc.tileInfo.DirtyWalls();
		gc.loadComplete = true;
		loadingLevel = false;
		// A run's floor is saved as it starts; the home base's soldier offers to continue it.
		if (gc.levelType == "Normal")
			gc.saveGame.Save();
		if (levelFeelings == null)
			levelFeelings = gc.GetComponent<LevelFeelings>();
		if (levelFeelings != null)
		{
			levelFeelings.StartLevelFeelings();
			levelFeelings.startFeeling = true;
		}
		// The level's quest, of the type its feeling chose.
		gc.quests.StartCoroutine(gc.quests.SetupQuests());
	}

	// The level is done: everything but the players (and the followers that come along) goes, the next
	// floor is built, and the players start it where they start every level.
	public void NextLevel()
	{
		if (loadingLevel)
			return;
		loadingLevel = true;
		// The level's end screens close as the next floor comes (the engine would load a new scene).
		foreach (MainGUI gui in new MainGUI[] { gc.mainGUI, gc.mainGUI2 })
		{
			gui.HideStatsScreen();
			if (gui.openedScrollingMenu)
				gui.HideScrollingMenu();
		}
		// Continuing a saved run goes to its saved floor; the floor after any level is a normal one.
		gc.sessionDataBig.curLevel = continueGame && gc.saveGame.IsValid() ? gc.saveGame.savedLevel : gc.sessionDataBig.curLevel + 1;
		continueGame = false;
		bool newRun = gc.levelType == "HomeBase";
		gc.levelType = gc.sessionDataBig.nextLevelType = "Normal";
		gc.levelFeeling = string.Empty;
		gc.mainGUI.fader.GetComponent<Animator>().Play("FadeOut");
		StartCoroutine(NextLevelRoutine(newRun));
	}

	public IEnumerator NextLevelDelayed()
	{
		yield return new WaitForSeconds(0.5f);
		NextLevel();
	}

	IEnumerator NextLevelRoutine(bool newRun)
	{
		List<Agent> keep = new List<Agent>();
		foreach (Agent agent in gc.agentList)
		{
			if (agent == null)
				continue;
			if (agent.isPlayer > 0 || (agent.canGoBetweenLevels && !agent.dead && (agent.following == gc.playerAgent || agent.employer == gc.playerAgent)))
				keep.Add(agent);
		}
		ClearLevel(keep);
		// The cleared objects are gone at the end of this frame; the floor is built once the screen has
		// faded out (the fade's end, Fader.FadedOut, puts up the next floor's pro tip).
		Animator fade = gc.mainGUI.fader.GetComponent<Animator>();
		do
			yield return null;
		while (!fade.GetCurrentAnimatorStateInfo(0).IsName("FadedOut"));
		gc.finishedLevel = false;
		// A warp (WarpZoner) hid the players and held their buttons until the next floor.
		gc.playerControl.cantPressButtons = false;
		BuildLevel();
		int i = 0;
		foreach (Agent agent in keep)
		{
			agent.finishedLevel = false;
			agent.tr.position = playerStartPos + new Vector3(TileInfo.tileSize * i, 0f, 0f);
			agent.startingChunk = gc.tileInfo.GetTileData(agent.tr.position).chunkID;
			agent.startingChunkReal = GetChunk(agent.startingChunk);
			if (agent.isPlayer == 0)
				agent.npcFromPreviousLevel = gc.sessionDataBig.curLevel;
			else if (agent.fakeDead)
			{
				agent.fakeDead = false;
				agent.statusEffects.Reappear();
			}
			// A run from the home base starts with the kit and the chosen loadout.
			if (agent.isPlayer > 0 && newRun)
				gc.StartCoroutine(gc.GiveStartingItems(agent));
			i++;
		}
		PopulateLevel();
		// The new floor shows the tip kept from the level's end for a while (as a new scene's ProTip
		// does), and fades in.
		gc.mainGUI.proTip.SetProTipLevelStart();
		gc.mainGUI.proTip.textTimer = 5f;
		fade.Play("FadeIn");
	}

	public void ClearLevel(List<Agent> keep)
	{
		foreach (Agent agent in new List<Agent>(gc.agentList))
		{
			if (agent != null && !keep.Contains(agent))
			{
				if (agent.agentHealthBar != null)
					Destroy(agent.agentHealthBar.gameObject);
				gc.agentList.Remove(agent);
				gc.agentListWithBackups.Remove(agent);
				gc.agentDic.Remove(agent.agentID);
				gc.agentDicWithBackups.Remove(agent.agentID);
				gc.playfieldObjectDic.Remove(agent.UID);
				Destroy(agent.gameObject);
			}
		}
		foreach (ObjectReal objectReal in new List<ObjectReal>(gc.objectRealList))
		{
			if (objectReal != null)
			{
				gc.playfieldObjectDic.Remove(objectReal.UID);
				Destroy(objectReal.gameObject);
			}
		}
		foreach (Item item in new List<Item>(gc.itemList))
		{
			if (item != null)
			{
				gc.playfieldObjectDic.Remove(item.UID);
				Destroy(item.gameObject);
			}
		}
		foreach (Bullet bullet in new List<Bullet>(gc.bulletList))
		{
			if (bullet != null)
				Destroy(bullet.gameObject);
		}
		foreach (Fire fire in new List<Fire>(gc.firesList))
		{
			if (fire != null)
				Destroy(fire.gameObject);
		}
		foreach (Noise noise in new List<Noise>(gc.noiseList))
		{
			if (noise != null)
				Destroy(noise.gameObject);
		}
		// A blast still going off must not reach the next level's objects.
		foreach (Explosion explosion in FindObjectsOfType<Explosion>())
			Destroy(explosion.gameObject);
		gc.objectRealList.Clear();
		gc.objectRealDic.Clear();
		gc.chestDic.Clear();
		gc.itemList.Clear();
		gc.itemDic.Clear();
		gc.bulletList.Clear();
		gc.bulletDic.Clear();
		gc.firesList.Clear();
		gc.noiseList.Clear();
		gc.noiseDic.Clear();
		gc.itemModifyEnvironmentList.Clear();
		gc.lightRealsAmbientList.Clear();
		gc.startingPoint = null;
		// The level's clock stops with it.
		gc.clock.countingDown = false;
		gc.clock.timeLeft = -1f;
		gc.clock.clockText.text = string.Empty;
		gc.quests.mainQuestList.Clear();
		gc.quests.oneQuest = string.Empty;
		foreach (Agent agent in keep)
			agent.myQuests.Clear();
		// A level's events end with it; the next level gets its own, as a new scene would.
		if (levelFeelings != null)
			Destroy(levelFeelings);
		levelFeelings = gc.levelFeelings = gc.gameObject.AddComponent<LevelFeelings>();
	}

	// Starts over: 0 goes back to the home base (after a death, or to switch co-op), 101 starts the tutorial.
	public void RestartGame(int restartType)
	{
		if (loadingLevel)
			return;
		continueGame = false;
		gc.sessionDataBig.curLevel = 0;
		gc.levelFeeling = string.Empty;
		gc.levelType = gc.sessionDataBig.nextLevelType = restartType == 101 ? "Tutorial" : "HomeBase";
		loadingLevel = true;
		gc.mainGUI.questNotification.EndDeathSequence();
		gc.mainGUI.HideStatsScreen();
		gc.mainGUI2.HideStatsScreen();
		StartCoroutine(RestartRoutine());
	}

	IEnumerator RestartRoutine()
	{
		List<Agent> none = new List<Agent>();
		foreach (Agent agent in new List<Agent>(gc.agentList))
		{
			if (agent != null && agent.isPlayer > 0)
			{
				if (agent.agentHealthBar != null)
					Destroy(agent.agentHealthBar.gameObject);
				Destroy(agent.gameObject);
			}
		}
		ClearLevel(none);
		gc.agentList.Clear();
		gc.agentListWithBackups.Clear();
		gc.agentDic.Clear();
		gc.agentDicWithBackups.Clear();
		gc.playerAgent = null;
		gc.playerAgent2 = null;
		yield return null;
		gc.finishedLevel = false;
		gc.coopMode = gc.sessionDataBig.coopMode;
		BuildLevel();
		gc.SpawnPlayers();
		PopulateLevel();
	}
}
