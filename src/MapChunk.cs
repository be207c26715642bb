/*
 * Serializable cell of a map grid: integer position, a fill flag, exit, blocked and door flags for
 * each of four sides, an ID, challenge, sector, and two strings that default to empty.
 */
using System;

[Serializable]
public class MapChunk
{
	public int posX;
	
	public int posY;
	
	public bool filled;
	
	public bool exitN;
	
	public bool exitS;
	
	public bool exitE;
	
	public bool exitW;
	
	public bool blockedN;
	
	public bool blockedS;
	
	public bool blockedE;
	
	public bool blockedW;
	
	public bool doorN;
	
	public bool doorS;
	
	public bool doorE;
	
	public bool doorW;
	
	public int chunkID;
	
	public string challenge;
	
	public int sector;
	
	public string special = string.Empty;
	
	public string functionType = string.Empty;
}
