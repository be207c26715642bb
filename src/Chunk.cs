using UnityEngine;

// A chunk (room block) of the level: what kind of place it is and whether a quest uses it.
public class Chunk : MonoBehaviour
{
	public int chunkID;
	public string description = "Generic";
	public bool quested;
	public int shape;
	public int owner;
}
