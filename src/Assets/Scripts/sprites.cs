/*
 * Holds game sprites in static arrays and lists so other code can read them without an instance,
 * and fills them from Resources in loadOriginalSprites. That method relies on builderUI.simpleTile
 * and builderUI.itemRecipes already being set. It clears the lists it appends to, so it can run
 * again without doubling entries, and it builds tilesheet so that a tile number is also its index.
 * The instance side only offers saveTexturesToFile, which writes the assigned tileTextures out as
 * PNG files.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class sprites : MonoBehaviour {
	public static Sprite[] scaffolding;
	public static Sprite[] utilityScaffolding;
	public static Sprite[] inventory;
	public static Sprite[] unique;
	public static Sprite[] poops;

	public static Sprite[] furnIcons;
	public static Sprite[] tileIcons;
	public static Sprite[] wallIcons;

	public static Sprite ladderHole;


	/// <summary>
	/// Indexed by tile number: slot 0 is empty, slots 1 to 36 hold loaded sheets, and 256 empty
	/// arrays follow.
	/// </summary>
	public static List<Sprite[]> tilesheet = new List<Sprite[]>();

	public Texture2D[] tileTextures;

	public static Dictionary<int, Sprite> researchIcons = new Dictionary<int, Sprite>();
	public static Sprite[] moodlet;
	public static Sprite[] stationIcons;
	public static Sprite[] debrisIcons;

	public static Sprite[] factionStationIcons;
	public static Sprite[] pirateStationIcons;

	public static List<Sprite> channelIcons = new List<Sprite>();

    public static Sprite[] speechMoodlet;

	void Awake () {
	
	}
    void saveTexturesToFile()
    {
        // The loop runs from 1 so files are named tile-1 onward, while i - 1 reads the array from
        // index 0. Files go to the persistent data folder, and an existing file of the same name
        // is overwritten.
        for (int i = 1; i < tileTextures.Length + 1; i++)
        {
            File.WriteAllBytes(Application.persistentDataPath + "/tile-" +  i + ".png", tileTextures[i - 1].EncodeToPNG());
        }
    }

	public static void loadOriginalSprites()
	{
        stationIcons = new Sprite[3];
        stationIcons[0] = (Sprite)Resources.Load<Sprite>("Sprites/planets/station_1");
        stationIcons[1] = (Sprite)Resources.Load<Sprite>("Sprites/planets/station_2");
        stationIcons[2] = (Sprite)Resources.Load<Sprite>("Sprites/planets/station_3");

        factionStationIcons = new Sprite[3];
        factionStationIcons[0] = (Sprite)Resources.Load<Sprite>("Sprites/planets/fac_station_1");
        factionStationIcons[1] = (Sprite)Resources.Load<Sprite>("Sprites/planets/fac_station_2");
        factionStationIcons[2] = (Sprite)Resources.Load<Sprite>("Sprites/planets/fac_station_3");

        debrisIcons = new Sprite[10];
        debrisIcons[0] = (Sprite)Resources.Load<Sprite>("Sprites/planets/debris/debris_0");
        debrisIcons[1] = (Sprite)Resources.Load<Sprite>("Sprites/planets/debris/debris_1");
        debrisIcons[2] = (Sprite)Resources.Load<Sprite>("Sprites/planets/debris/debris_2");
        debrisIcons[3] = (Sprite)Resources.Load<Sprite>("Sprites/planets/debris/debris_3");
        debrisIcons[4] = (Sprite)Resources.Load<Sprite>("Sprites/planets/debris/debris_4");
        debrisIcons[5] = (Sprite)Resources.Load<Sprite>("Sprites/planets/debris/debris_5");
        debrisIcons[6] = (Sprite)Resources.Load<Sprite>("Sprites/planets/debris/debris_6");
        debrisIcons[7] = (Sprite)Resources.Load<Sprite>("Sprites/planets/debris/debris_7");
        debrisIcons[8] = (Sprite)Resources.Load<Sprite>("Sprites/planets/debris/debris_8");
        debrisIcons[9] = (Sprite)Resources.Load<Sprite>("Sprites/planets/debris/debris_9");

        pirateStationIcons = new Sprite[3];
        pirateStationIcons[0] = (Sprite)Resources.Load<Sprite>("Sprites/planets/pir_station_1");
        pirateStationIcons[1] = (Sprite)Resources.Load<Sprite>("Sprites/planets/pir_station_2");
        pirateStationIcons[2] = (Sprite)Resources.Load<Sprite>("Sprites/planets/pir_station_3");

        ladderHole = (Sprite)Resources.Load<Sprite>("Sprites/originals/LadderHole");
        
		scaffolding = Resources.LoadAll<Sprite>("Sprites/originals/scaffolding");
		utilityScaffolding = Resources.LoadAll<Sprite>("Sprites/originals/utilityScaffolding");
        poops = Resources.LoadAll<Sprite>("Sprites/poo");
        moodlet = Resources.LoadAll<Sprite>("Sprites/moodlets");
        speechMoodlet = Resources.LoadAll<Sprite>("Sprites/speechMoodlets");

       

        // Ten slots are made, but only indices 0 and 1 are filled here; the rest stay null.
        unique = new Sprite[10];
        unique[0] = (Sprite)Resources.Load<Sprite>("Sprites/UI/oxygen");
        unique[1] = (Sprite)Resources.Load<Sprite>("Sprites/UI/shieldicon");
        // Clearing first keeps a second call from appending a duplicate set of sheets, which would
        // leave tile numbers no longer matching their index.
        tilesheet.Clear();
        channelIcons.Clear();
        // Empty placeholder at index 0 so that tile 1 lands at index 1.
        tilesheet.Add(new Sprite[0]);
        for (int i = 1; i < 37; i++)
        {
            // Tiles listed in simpleTile load from the simple- sheet instead of the tile- sheet
            // for the same number.
            if (!builderUI.simpleTile.Contains(i))
            {
                Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/originals/tile-" + i);
                tilesheet.Add(sprites);
            }
            else
            {
                Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/originals/simple-" + i);
                tilesheet.Add(sprites);
            }
        }
        // Pads with empty arrays so that lookups past 36 find an empty sheet rather than running
        // off the end of the list.
        for (int i = 0; i < 256; i++)
        {
            tilesheet.Add(new Sprite[0]);
        }


        furnIcons = new Sprite[256];
        // Icons are looked up by recipe index; a missing icon leaves that slot null, since only
        // non-null results are stored.
        for (int i = 0; i < builderUI.itemRecipes.Length; i++)
        {
            Sprite s = (Sprite)Resources.Load<Sprite>("Sprites/BuildIcons/" + i.ToString() + "_icon");
            if (s != null)
            {
                furnIcons[i] = s;
            }
        }
        tileIcons = new Sprite[256];
        for (int i = 0; i < tileIcons.Length; i++)
        {
            // Resources.Load returns null when no asset exists at the path, so tileIcons and
            // wallIcons hold null for every number without an icon.
            Sprite s = (Sprite)Resources.Load<Sprite>("Sprites/BuildIcons/simple_" + i.ToString() + "_tile_icon");
            tileIcons[i] = s;
        }
        wallIcons = new Sprite[256];
        for (int i = 0; i < wallIcons.Length; i++)
        {
            Sprite s = (Sprite)Resources.Load<Sprite>("Sprites/BuildIcons/simple_" + i.ToString() + "_wall_icon");
            wallIcons[i] = s;
        }
	}
}
