// A grid cell handed out as a free space (builderUI.getChannelSpacesTouchingSpace, playerBuilder.loadTerrain).
public class Cell
{
    public cord pos;

    public Cell(cord pos)
    {
        this.pos = pos;
    }
}
