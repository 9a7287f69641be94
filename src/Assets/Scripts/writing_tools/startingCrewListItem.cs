using System.Collections.Generic;
using UnityEngine;

// A row of the starting crew set-up list; every row made is kept in crewListItems.
public class startingCrewListItem : MonoBehaviour
{
    public static List<startingCrewListItem> crewListItems = new List<startingCrewListItem>();

    void Awake()
    {
        crewListItems.Add(this);
    }
}
