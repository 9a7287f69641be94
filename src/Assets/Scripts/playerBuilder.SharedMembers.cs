using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Members of playerBuilder that the other pieces use and no piece declares
/// </summary>
public partial class playerBuilder : MonoBehaviour
{
    //CHANNEL COLOURS (set by furnitureAnimator.createChannels, one per channel)
    public static Color[] channelColor;

    //reset when a load sequence starts, read by the idle logic loop
    public static int instanceCount;

    //LAYER TWEEN TARGETS (changeLayer sets them, layerTween/tweenCameraAndGrid move towards them)
    private Vector3 tweenDestination, gridDestination;
    private Color[] depthDestination;

    //world position of the first cell (from builderUI), where the grid starts
    public static Vector3 firstCellOrigin;

    //CURSOR
    private Vector3 lastMousePos;
    private Color lastpCol;

    //the in-game time carried in the save
    public int actualTimestamp;

    //HYPERJUMP
    public Dictionary<int, List<int>> channelsFromSpace = new Dictionary<int, List<int>>();
    public int[] furnitureCheck = new int[0];
    public float stationStartTimer;

    /// <summary>
    /// maps value from the range fromMin-fromMax onto toMin-toMax (reversed when invert)
    /// </summary>
    public static float fitValue(float value, float fromMin, float fromMax, float toMin, float toMax, bool invert)
    {
        // No clamping is done, so values outside fromMin-fromMax extrapolate. Example:
        // fitValue(2.5, 0, 10, 100, 200, false) gives t = 0.25 and returns 125; with invert, t =
        // 0.75 and it returns 175. When fromMin equals fromMax the float division gives infinity
        // or NaN rather than throwing.
        float t = (value - fromMin) / (fromMax - fromMin);
        if (invert)
            t = 1 - t;
        return toMin + t * (toMax - toMin);
    }

    //after the old terrain is wiped, rooms, areas and channels are worked out again for the station that is left
    void startNewSession()
    {
        // All three recalibrations run together so that areas, rooms and channels are rebuilt from
        // the same post-wipe station state.
        calibrateAreaAssignment();
        calibrateRoomAssignment();
        calibrateChannelAssignments();
    }
}
