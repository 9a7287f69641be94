using System.Collections.Generic;

//one orbit of the star system: its main body (bodies[0]), then its moons or the other rocks of its field.
public class systemLocation {
    public int location; //index in planetHandler.systemLocations, 0 = the star
    public int distanceFromStar;
    public List<systemBody> bodies = new List<systemBody>();
}
