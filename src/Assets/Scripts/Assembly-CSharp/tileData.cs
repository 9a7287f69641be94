// Which slice of a tile's sprite sheet (sprites.tilesheet[id]) shows what, as playerBuilder's
// wall and floor previews index it.
public class tileData {
	public static class variation {
		public const int buildingWallLeftOuter = 1, buildingWallRightOuter = 2, baseTile = 3;
	}
}
