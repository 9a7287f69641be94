using System.Collections.Generic;
using UnityEngine;

// Scene holder of the cells where loaded ships start: startPos by default, or one of
// startPosList by the ship class's index (trader.validShips).
public class shipController : MonoBehaviour
{
    public static shipController self;
    public cord startPos;
    public List<cord> startPosList = new List<cord>();

    void Awake()
    {
        self = this;
    }
}
