// A station ship loaded from a save (playerBuilder.LoadShips): a ship object with its grid
// position, type, hull points and hyperdrive state.
public class ship : playerShipObject
{
    public cord p;
    public int shipType;
    public int hp;
    public int hyper;
}
