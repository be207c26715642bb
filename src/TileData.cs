// One tile of the level grid: its position, chunk, wall and prison marks.
public class TileData
{
	public int posX;
	public int posY;
	public int chunkID;
	public int prison;
	public bool prisonOpened;
	public bool isNearDoorGeneral;
	public bool indoors;
	public string wallMaterial = string.Empty;
	public string wallSide = string.Empty;
}
