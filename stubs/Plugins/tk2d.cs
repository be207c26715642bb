// Stand-in for the 2D Toolkit sprite plug-in (not the real plug-in): a sprite keeps its colour, scale and current sprite name; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

// All sprites share one collection: a name gets an id the first time it is asked for, and keeps it.
public class tk2dSpriteCollectionData : MonoBehaviour
{
    private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
    private static readonly List<tk2dSpriteDefinition> definitions = new List<tk2dSpriteDefinition>();
    private static readonly tk2dSpriteDefinition none = new tk2dSpriteDefinition { name = string.Empty };

    internal static int IdOf(string name)
    {
        int id;
        if (!ids.TryGetValue(name, out id))
        {
            id = definitions.Count;
            ids[name] = id;
            definitions.Add(new tk2dSpriteDefinition { name = name });
        }
        return id;
    }

    internal static tk2dSpriteDefinition DefinitionOf(int id)
    {
        return id >= 0 && id < definitions.Count ? definitions[id] : none;
    }
}

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    private int _spriteId = -1;

    // The current sprite; its name is empty until a sprite is set.
    public tk2dSpriteDefinition CurrentSprite { get { return tk2dSpriteCollectionData.DefinitionOf(_spriteId); } }

    public int GetSpriteIdByName(string name) { return tk2dSpriteCollectionData.IdOf(name); }

    public void SetSprite(int newSpriteId) { _spriteId = newSpriteId; }

    public void SetSprite(string spriteName) { _spriteId = tk2dSpriteCollectionData.IdOf(spriteName); }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) { _spriteId = newSpriteId; }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSpriteAnimator : MonoBehaviour
{
}

// A tile map keeps its size; tiles are tileSize apart from the map's origin (the GameObject's position).
public class tk2dTileMap : MonoBehaviour
{
    public int width;
    public int height;
    // The real plug-in keeps this in the map's data asset; the stand-in defaults to the game's 0.64 tiles.
    public Vector3 tileSize = new Vector3(0.64f, 0.64f, 0f);

    // Nothing is drawn, so there is nothing to rebuild.
    public void Build()
    {
    }

    // The tile under a world position; false when it lies outside the map.
    public bool GetTileAtPosition(Vector3 position, out int x, out int y)
    {
        Vector3 local = transform.InverseTransformPoint(position);
        x = (int)System.Math.Floor(local.x / tileSize.x);
        y = (int)System.Math.Floor(local.y / tileSize.y);
        return x >= 0 && y >= 0 && x < width && y < height;
    }
}
