/*
 * Holds one injury's progress, type, body part and placement codes; the constructor leaves the
 * healing, infected and major flags false.
 */
using UnityEngine;

public class injury
{
    public int progress;
    public int type;
    public int part;
    public int placement;
    public bool healing;
    public bool infected;
    public bool major;

    public injury(int injuryProgress, int injuryType, int injuryBodyPart, int injuryPlacement) {
        progress = injuryProgress;
        type = injuryType;
        part = injuryBodyPart;
        placement = injuryPlacement;
    }
}
