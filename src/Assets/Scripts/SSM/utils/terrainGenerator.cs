/*
 * Builds procedural terrain for a 64 by 64 by 32 cell grid by appending cells and items to the
 * parallel coordinate and ID lists of a gameData. Mineral allocation spreads resource types and
 * richness values over twelve slots, and then each of twelve fixed anchor points gets a matrix
 * cluster whose cell type depends on its slot's minerals. Matrix clusters grow by a recursive
 * random flood fill, asteroids are stamped from the block shape table, and scrap is stamped from a
 * shape table whose per-offset IDs decide between cell and item. The low-level helpers always
 * write to dataController.data, so the overloads that take and return a gameData swap it in around
 * each call. Every cell append touches eight lists and every item append touches five, so those
 * lists stay index-aligned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// Every member shown is static and is reached through the class name, so no instance state of this
/// MonoBehaviour is involved.
/// </summary>
public class terrainGenerator : MonoBehaviour {

    /// <summary>
    /// Eight asteroid chunk shapes, each given as offsets from a randomly jittered node position.
    /// generateAsteroid picks one shape per node and turns every in-range offset into a cell with
    /// ID 5.
    /// </summary>
    static List<List<cord>> blocks = new List<List<cord>>
    {
        new List<cord>
        {
            new cord(0, 0, 0), new cord(1, 0, 0), new cord(-1, 0, 0), new cord(0, 1, 0), new cord(0, -1, 0),
            new cord(0, 0, 1), new cord(0, 0, -1), new cord(-1, -1, 0), new cord(0, -1, 0)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(1, 0, 0), new cord(-1, 0, 0), new cord(0, 1, 0), new cord(0, -1, 0),
            new cord(0, 0, 1), new cord(0, 0, -1), new cord(-1, -1, 0), new cord(0, -1, 0), new cord(1, 0, -1)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(1, 0, 0), new cord(1, 1, 0), new cord(0, 1, 0), new cord(1, 1, 1),
            new cord(0, 1, 1), new cord(1, 0, 1), new cord(0, 0, 1), new cord(0, 0, -1), new cord(-1, 0, 0),
            new cord(0, -1, 0)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(1, 0, 0), new cord(1, 1, 0), new cord(0, 1, 0), new cord(1, 1, 1),
            new cord(0, 1, 1), new cord(1, 0, 1), new cord(0, 0, 1), new cord(0, 0, -1), new cord(0, -1, 0),
            new cord(-1, -1, 0)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(-1, 0, 0), new cord(-1, -1, 0), new cord(0, -1, 0), new cord(-1, -1, -1),
            new cord(0, -1, -1), new cord(-1, 0, -1), new cord(0, 0, -1), new cord(0, 1, 1), new cord(0, 0, 1)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(1, 0, 0), new cord(1, 1, 0), new cord(0, 1, 0), new cord(1, 1, 1),
            new cord(0, 1, 1), new cord(1, 0, 1), new cord(0, 0, 1), new cord(0, -1, 1), new cord(-1, 0, 1)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(1, 0, 0), new cord(1, 1, 0), new cord(0, 1, 0), new cord(1, 1, 1),
            new cord(0, 1, 1), new cord(1, 0, 1), new cord(0, 0, 1), new cord(0, -1, 1), new cord(0, 0, -1),
            new cord(1, 0, -1), new cord(1, 1, -1)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(1, 0, 0), new cord(1, 1, 0), new cord(0, 1, 0), new cord(1, 1, 1),
            new cord(0, 1, 1), new cord(1, 0, 1), new cord(0, 0, 1), new cord(0, 0, 0), new cord(-1, 0, 0),
            new cord(-1, -1, 0), new cord(0, -1, 0), new cord(-1, -1, -1), new cord(0, -1, -1), new cord(-1, 0, -1),
            new cord(0, 0, -1)
        }
    };

    /// <summary>
    /// Nine scrap shapes given as offsets from a jittered center. Entry i of shape r pairs with
    /// scrapID[r][i], so each inner list here must have the same length as its partner in scrapID.
    /// </summary>
    static List<List<cord>> scrapShape = new List<List<cord>>
    {
        new List<cord>
        {
            new cord(-1, 0, 0), new cord(0, 0, 0), new cord(1, 0, 0), new cord(2, 0, 0), new cord(-2, 0, 0),
            new cord(0, 1, 0), new cord(0, -1, 0), new cord(0, 2, 0)
        },
        new List<cord>
        {
            new cord(0, -1, 0), new cord(0, 0, 0), new cord(0, 1, 0), new cord(0, 2, 0), new cord(0, -2, 0),
            new cord(1, 0, 0), new cord(-1, 0, 0), new cord(2, 0, 0), new cord(-2, 0, 0)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(-1, 0, 0), new cord(1, 0, 0), new cord(2, 0, 0), new cord(0, 1, 0),
            new cord(0, -1, 0), new cord(0, -2, 0), new cord(0, 0, 1), new cord(0, 0, 2), new cord(0, 0, -1)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(0, 1, 0), new cord(0, -1, 0), new cord(0, -2, 0), new cord(0, -3, 0),
            new cord(0, 2, 0), new cord(0, 0, 1), new cord(0, 0, 2), new cord(0, 0, -1), new cord(1, 0, 0),
            new cord(-1, 0, 0), new cord(2, 0, 0)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(1, 0, 0), new cord(2, 0, 0), new cord(3, 0, 0), new cord(-1, 0, 0),
            new cord(-2, 0, 0), new cord(0, 0, 1), new cord(0, 0, 2), new cord(0, 0, -1), new cord(0, 0, -2),
            new cord(0, 1, -1), new cord(0, -1, -1)
        },
        new List<cord>
        {
            new cord(0, 1, 0), new cord(1, 1, 0), new cord(1, 0, 0), new cord(-1, 0, 0), new cord(0, -1, 0),
            new cord(-1, -1, 0), new cord(1, -1, 0), new cord(-1, 1, 0), new cord(0, 2, 0), new cord(0, 3, 0),
            new cord(0, -2, 0), new cord(0, -3, 0)
        },
        new List<cord>
        {
            new cord(0, 1, 0), new cord(1, 1, 0), new cord(1, 0, 0), new cord(-1, 0, 0), new cord(0, -1, 0),
            new cord(-1, -1, 0), new cord(1, -1, 0), new cord(-1, 1, 0), new cord(2, 0, 0), new cord(3, 0, 0),
            new cord(-2, 0, 0), new cord(-3, 0, 0)
        },
        new List<cord>
        {
            new cord(1, 1, 0), new cord(1, 0, 0), new cord(0, 1, 0), new cord(1, -1, 0), new cord(-1, 1, 0),
            new cord(-2, 1, 0), new cord(1, -2, 0), new cord(0, -2, 0), new cord(1, 1, -3), new cord(1, 0, -3),
            new cord(0, 1, -3), new cord(1, -1, -3), new cord(-1, 1, -3), new cord(-2, 1, -3), new cord(1, 1, -1),
            new cord(1, 1, -2)
        },
        new List<cord>
        {
            new cord(0, 0, 0), new cord(0, 0, 1), new cord(0, 0, 2), new cord(0, 0, 3), new cord(0, 0, -1),
            new cord(0, 0, -2), new cord(0, 0, -3), new cord(1, 0, 0), new cord(-1, 0, 0), new cord(2, 0, 0),
            new cord(-2, 0, 0), new cord(0, 1, 0), new cord(0, 2, 0), new cord(0, -1, 0), new cord(0, -2, 0),
            new cord(3, 0, 0), new cord(-3, 0, 0), new cord(3, 1, 0), new cord(3, 2, 0), new cord(3, -1, 0),
            new cord(-3, 1, 0), new cord(-3, -1, 0), new cord(-3, -2, 0)
        }
    };

    /// <summary>
    /// Per-offset IDs for scrapShape, matched by the same indices. A value of 3 or 4 becomes an
    /// item with ID value plus 72 (75 or 76). Any other value, which is 1 in this table, becomes a
    /// cell with that ID.
    /// </summary>
    static List<List<int>> scrapID = new List<List<int>>
    {
        new List<int> { 3, 3, 3, 3, 3, 4, 4, 4 },
        new List<int> { 3, 3, 3, 3, 3, 4, 4, 4, 4 },
        new List<int> { 3, 3, 3, 3, 3, 3, 3, 3, 3, 3 },
        new List<int> { 1, 1, 1, 1, 1, 1, 1, 1, 1, 3, 3, 3 },
        new List<int> { 1, 1, 1, 1, 1, 1, 3, 3, 3, 3, 3, 3 },
        new List<int> { 3, 3, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4 },
        new List<int> { 3, 3, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4 },
        new List<int> { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 },
        new List<int> { 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4, 4, 4 }
    };

    public static List<List<cord>> ruins = new List<List<cord>>();
    public static List<List<int>> ruinsCells = new List<List<int>>();
    public static List<List<int>> ruinsItems = new List<List<int>>();
    public static List<List<int>> ruinsRotations = new List<List<int>>();

    /// <summary>
    /// Sets up the opening layout with resources 0 to 4 and base richness 5, 4, 2, 2 and 3, matched
    /// by list position. It then runs the overload that writes into playerBuilder.self and
    /// dataController.data.
    /// </summary>
    public static void generateFirstLocation()
    {
        List<int> resources = new List<int>();
        List<int> richness = new List<int>();

        resources.Add(0);
        richness.Add(5);
        resources.Add(1);
        richness.Add(4);
        resources.Add(2);
        richness.Add(2);
        resources.Add(3);
        richness.Add(2);
        resources.Add(4);
        richness.Add(3);

        generateResourceDispersion(resources, richness);
    }

    /// <summary>
    /// Splits each Vector2Int into a resource type (x) and its base richness (y), keeping list
    /// positions matched. It then delegates to the list-based generateLastAct.
    /// </summary>
    public static gameData generateLastAct(gameData data, List<Vector2Int> minerals)
    {
        List<int> resources = new List<int>();
        List<int> richness = new List<int>();

        for (int i = 0; i < minerals.Count; i++)
        {
            resources.Add(minerals[i].x);
            richness.Add(minerals[i].y);
        }

        return generateLastAct(data, resources, richness);
    }

    /// <summary>
    /// Splits the Vector2Int pairs the same way as generateLastAct, x as resource type and y as
    /// base richness, and then delegates to the list-based overload that returns the updated data.
    /// </summary>
    public static gameData generateResourceDispersion(gameData data, List<Vector2Int> minerals)
    {
        List<int> resources = new List<int>();
        List<int> richness = new List<int>();
        for (int i = 0; i < minerals.Count; i++)
        {
            resources.Add(minerals[i].x);
            richness.Add(minerals[i].y);
        }

        return generateResourceDispersion(data, resources, richness);
    }

    /// <summary>
    /// Spreads resources over twelve slots, appends the prebuilt ruins level to data, and records
    /// the slot minerals. It places no matrix clusters. The resources and richness lists must line
    /// up by index, because each richness value is found through the position of its resource.
    /// </summary>
    public static gameData generateLastAct(gameData data, List<int> resources, List<int> richness)
    {
        List<int>[] asteroidResources = new List<int>[12];
        List<int>[] asteroidRichness = new List<int>[12];

        for (int i = 0; i < asteroidResources.Length; i++)
        {
            asteroidResources[i] = new List<int>();
            asteroidRichness[i] = new List<int>();
        }
        
        List<int> addedResources = new List<int>();

        for (int i = 0; i < asteroidResources.Length; i++)
        {
            // All slots start empty in this method, so this skip only matters if a slot were
            // filled before the loop, as the playerBuilder variant does.
            if (asteroidResources[i].Count > 0)
            {
                continue;
            }

            List<int> resourceSelection = new List<int>();
            // Resources not yet placed in any slot are offered first, and every resource is
            // offered again only once all have been placed. For example, with resources [0,1,2]:
            // slot 0 might take 2 and 0, slot 1 is offered only [1], and slot 2 is offered all
            // three again.
            if (addedResources.Count != resources.Count)
            {
                for (int j = 0; j < resources.Count; j++)
                {
                    if (!addedResources.Contains(resources[j]))
                    {
                        resourceSelection.Add(resources[j]);
                    }
                }
            } else
            {
                resourceSelection.AddRange(resources);
            }

            // The upper bound of int Random.Range is exclusive, so each slot tries for 2 or 3
            // distinct resources. It gets fewer when the selection runs out, as in the slot 1 case
            // above.
            for (int resourceCount = UnityEngine.Random.Range(2, 4), j = 0; j < resourceCount; j++)
            {
                // Random.Range(0, 0) returns 0, so this index is computed safely even when the
                // selection is empty, and the check below then ends the slot.
                int resourceType = UnityEngine.Random.Range(0, resourceSelection.Count);

                if (resourceSelection.Count == 0)
                {
                    break;
                }

                asteroidResources[i].Add(resourceSelection[resourceType]);
                // The base richness gets a random step of -1, 0 or +1 and is clamped to the range
                // 1 to 10. For example, a base of 10 gives 9 or 10, and a base of 1 gives 1 or 2.
                int currentRichness = richness[resources.IndexOf(resourceSelection[resourceType])] + UnityEngine.Random.Range(-1, 2);

                if (currentRichness < 1)
                {
                    currentRichness = 1;
                }

                if (currentRichness > 10)
                {
                    currentRichness = 10;
                }

                asteroidRichness[i].Add(currentRichness);

                if (!addedResources.Contains(resourceSelection[resourceType]))
                {
                    addedResources.Add(resourceSelection[resourceType]);
                }

                // Removing the pick keeps any resource from being chosen twice for the same slot.
                resourceSelection.RemoveAt(resourceType);
            }
        }

        // Loads a serialized gameData from the Resources folder and appends all of its cell lists
        // together and all of its item lists together, so data's parallel lists stay aligned.
        gameData ruins = JsonUtility.FromJson<gameData>(Resources.Load<TextAsset>("CampaignSystems/ruins").text);

        data.cellID.AddRange(ruins.cellID);
        data.LwallID.AddRange(ruins.LwallID);
        data.RwallID.AddRange(ruins.RwallID);
        data.CwallID.AddRange(ruins.CwallID);
        data.cellxcord.AddRange(ruins.cellxcord);
        data.cellycord.AddRange(ruins.cellycord);
        data.cellzcord.AddRange(ruins.cellzcord);
        data.cellbreached.AddRange(ruins.cellbreached);

        data.itemID.AddRange(ruins.itemID);
        data.itemRotation.AddRange(ruins.itemRotation);
        data.itemxcord.AddRange(ruins.itemxcord);
        data.itemycord.AddRange(ruins.itemycord);
        data.itemzcord.AddRange(ruins.itemzcord);

        for (int i = 0; i < asteroidResources.Length; i++)
        {
            for (int j = 0; j < asteroidResources[i].Count; j++)
            {
                // Each entry pairs a value with its slot index, such as (resource, slot) or
                // (richness, slot). These are appended to any entries data already holds.
                data.areaMinerals.Add(new Vector2Int(asteroidResources[i][j], i));
                data.areaRichness.Add(new Vector2Int(asteroidRichness[i][j], i));
            }
        }

        return data;
    }

    /// <summary>
    /// Does the same slot allocation as generateLastAct. It then places one matrix cluster per
    /// anchor into the supplied data, choosing the cluster's cell type from the minerals of the
    /// slot that playerBuilder.getArea gives for that anchor.
    /// </summary>
    public static gameData generateResourceDispersion(gameData data, List<int> resources, List<int> richness)
    {
        List<int>[] asteroidResources = new List<int>[12];
        List<int>[] asteroidRichness = new List<int>[12];

        for (int i = 0; i < asteroidResources.Length; i++)
        {
            asteroidResources[i] = new List<int>();
            asteroidRichness[i] = new List<int>();
        }
        
        List<int> addedResources = new List<int>();

        for (int i = 0; i < asteroidResources.Length; i++)
        {
            if (asteroidResources[i].Count > 0)
            {
                continue;
            }

            List<int> resourceSelection = new List<int>();
            if (addedResources.Count != resources.Count)
            {
                for (int j = 0; j < resources.Count; j++)
                {
                    if (!addedResources.Contains(resources[j]))
                    {
                        resourceSelection.Add(resources[j]);
                    }
                }
            } else
            {
                resourceSelection.AddRange(resources);
            }

            for (int resourceCount = UnityEngine.Random.Range(2, 4), j = 0; j < resourceCount; j++)
            {
                int resourceType = UnityEngine.Random.Range(0, resourceSelection.Count);

                if (resourceSelection.Count == 0)
                {
                    break;
                }

                asteroidResources[i].Add(resourceSelection[resourceType]);
                int currentRichness = richness[resources.IndexOf(resourceSelection[resourceType])] + UnityEngine.Random.Range(-1, 2);

                if (currentRichness < 1)
                {
                    currentRichness = 1;
                }

                if (currentRichness > 10)
                {
                    currentRichness = 10;
                }

                asteroidRichness[i].Add(currentRichness);

                if (!addedResources.Contains(resourceSelection[resourceType]))
                {
                    addedResources.Add(resourceSelection[resourceType]);
                }

                resourceSelection.RemoveAt(resourceType);
            }
        }

        // Twelve anchor corners: the four grid corners plus two points along each edge. x and y
        // are the lower corner of the placement box, and z (5) is passed on as its width.
        List<cord> areas = new List<cord> {
            new cord(5, 5, 5),
            new cord(53, 53, 5),
            new cord(53,5,5),
            new cord(5,53,5),

            new cord(21,5,5),
            new cord(21,53,5),

            new cord(37,5,5),
            new cord(37,53,5),

            new cord(5,21,5),
            new cord(5,37,5),

            new cord(53,21,5),
            new cord(53,37,5)
        };

        for (int i = 0; i < areas.Count; i++)
        {
            List<int> superNodes = new List<int>
            {
                24,
                27,
                30,
                33
            };

            // The slot index comes from playerBuilder.getArea and is used directly as an index
            // into the twelve-entry arrays above.
            int area = playerBuilder.getArea(new cord(areas[i].x, areas[i].y, areas[i].z));
            // The base cell type is drawn from four values. It is then either replaced by 36 or
            // raised by up to 2 according to the slot's richness.
            int currentNode = superNodes[UnityEngine.Random.Range(0, superNodes.Count)];

            //Make sure to always have an IO for the aster's main mineral
            if (asteroidResources[area].Count == 1 && asteroidResources[area][0] == 0)
            {
                currentNode = 36;
            }
            

            if (currentNode != 36)
            {
                int count = 0;
                for (int j = 0; j < asteroidRichness[area].Count; j++)
                {
                    count += asteroidRichness[area][j];
                }

                // The richness values for the slot are added up. For example, values 4 and 3 sum
                // to 7, which raises a base of 27 to 28, while a sum of 11 or more would raise it
                // to 29. A sum of 5 or less leaves the base unchanged.
                if (count > 10)
                {
                    currentNode += 2;
                }
                else if (count > 5)
                {
                    currentNode += 1;
                }
            }
            
            // generateMatrix and the helpers it calls write only to dataController.data, so data
            // is swapped in for the call. The result is read back before the previous value is
            // restored, which leaves the global data untouched.
            gameData original = dataController.data;
            dataController.data = data;
            generateMatrix(currentNode, areas[i].x, areas[i].y, areas[i].z);
            data = dataController.data;
            dataController.data = original;
        }

        for (int i = 0; i < asteroidResources.Length; i++)
        {
            for (int j = 0; j < asteroidResources[i].Count; j++)
            {
                data.areaMinerals.Add(new Vector2Int(asteroidResources[i][j], i));
                data.areaRichness.Add(new Vector2Int(asteroidRichness[i][j], i));
            }
        }

        return data;
    }

    /// <summary>
    /// Does the same allocation and cluster placement as the data-returning overload, but it uses
    /// playerBuilder.self's asteroidResources and asteroidRichness arrays as slots and writes
    /// clusters and mineral entries straight into dataController.data.
    /// </summary>
    public static void generateResourceDispersion(List<int> resources, List<int> richness)
    {
        for (int i = 0; i < playerBuilder.self.asteroidResources.Length; i++)
        {
            playerBuilder.self.asteroidResources[i] = new List<int>();
            playerBuilder.self.asteroidRichness[i] = new List<int>();
        }

        //Make sure to include a base primary resource modifier in a random asteroid
        int cell = UnityEngine.Random.Range(0, playerBuilder.self.asteroidResources.Length);
        // The prefilled slot holds resource 0 at richness 7, so the skip below leaves it
        // untouched. If getArea maps an anchor to this slot, that anchor gets cell type 36.
        playerBuilder.self.asteroidResources[cell].Add(0);
        playerBuilder.self.asteroidRichness[cell].Add(7);

        List<int> addedResources = new List<int>();

        for (int i = 0; i < playerBuilder.self.asteroidResources.Length; i++)
        {
            // This skip is what preserves the slot seeded above. Every other slot starts empty and
            // goes through the normal selection.
            if (playerBuilder.self.asteroidResources[i].Count > 0)
            {
                continue;
            }

            List<int> resourceSelection = new List<int>();
            if (addedResources.Count != resources.Count)
            {
                for (int j = 0; j < resources.Count; j++)
                {
                    if (!addedResources.Contains(resources[j]))
                    {
                        resourceSelection.Add(resources[j]);
                    }
                }
            } else
            {
                resourceSelection.AddRange(resources);
            }

            for (int resourceCount = UnityEngine.Random.Range(2, 4), j = 0; j < resourceCount; j++)
            {
                int resourceType = UnityEngine.Random.Range(0, resourceSelection.Count);

                if (resourceSelection.Count == 0)
                {
                    break;
                }

                playerBuilder.self.asteroidResources[i].Add(resourceSelection[resourceType]);
                int currentRichness = richness[resources.IndexOf(resourceSelection[resourceType])] + UnityEngine.Random.Range(-1, 2);

                if (currentRichness < 1)
                {
                    currentRichness = 1;
                }

                if (currentRichness > 10)
                {
                    currentRichness = 10;
                }

                playerBuilder.self.asteroidRichness[i].Add(currentRichness);

                if (!addedResources.Contains(resourceSelection[resourceType]))
                {
                    addedResources.Add(resourceSelection[resourceType]);
                }

                resourceSelection.RemoveAt(resourceType);
            }
        }

        List<cord> areas = new List<cord> {
            new cord(5, 5, 5),
            new cord(53, 53, 5),
            new cord(53,5,5),
            new cord(5,53,5),

            new cord(21,5,5),
            new cord(21,53,5),

            new cord(37,5,5),
            new cord(37,53,5),

            new cord(5,21,5),
            new cord(5,37,5),

            new cord(53,21,5),
            new cord(53,37,5)
        };

        for (int i = 0; i < areas.Count; i++)
        {
            List<int> superNodes = new List<int>
            {
                24,
                27,
                30,
                33
            };

            int area = playerBuilder.getArea(new cord(areas[i].x, areas[i].y, areas[i].z));
            int currentNode = superNodes[UnityEngine.Random.Range(0, superNodes.Count)];

            //Make sure to always have an IO for the aster's main mineral
            if (playerBuilder.self.asteroidResources[area].Count == 1 && playerBuilder.self.asteroidResources[area][0] == 0)
            {
                currentNode = 36;
            }
            

            if (currentNode != 36)
            {
                int count = 0;
                for (int j = 0; j < playerBuilder.self.asteroidRichness[area].Count; j++)
                {
                    count += playerBuilder.self.asteroidRichness[area][j];
                }

                if (count > 10)
                {
                    currentNode += 2;
                } else if (count > 5)
                {
                    currentNode += 1;
                }
            }
            

            generateMatrix(currentNode, areas[i].x, areas[i].y, areas[i].z);
        }

        for (int i = 0; i < playerBuilder.self.asteroidResources.Length; i++)
        {
            for (int j = 0; j < playerBuilder.self.asteroidResources[i].Count; j++)
            {
                // Mineral entries are appended to dataController.data as (resource, slot) and
                // (richness, slot) pairs, in the same form as in the data-returning overloads.
                dataController.data.areaMinerals.Add(new Vector2Int(playerBuilder.self.asteroidResources[i][j], i));
                dataController.data.areaRichness.Add(new Vector2Int(playerBuilder.self.asteroidRichness[i][j], i));
            }
        }
    }

    /// <summary>
    /// Scatters asteroids around the twelve anchors. The loop bound calls Random.Range again on
    /// every pass, so each further asteroid needs a new draw above the current count. With
    /// Range(0,4), a first asteroid needs a draw of at least 1 (3 in 4), a second needs at least 2
    /// (1 in 2), and a third needs 3 (1 in 4).
    /// </summary>
    public static void generateAsteroidTerrain()
    {


        //General Asteroids
        for (int i = 0; i < UnityEngine.Random.Range(0, 4); i++)
        {
            generateAsteroid(5, 5, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(1, 5); i++)
        {
            generateAsteroid(53, 53, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(1, 5); i++)
        {
            generateAsteroid(5, 53, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(1, 5); i++)
        {
            generateAsteroid(53, 5, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(1, 3); i++)
        {
            generateAsteroid(21, 5, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(0, 4); i++)
        {
            generateAsteroid(37, 5, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(1, 3); i++)
        {
            generateAsteroid(21, 53, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(0, 4); i++)
        {
            generateAsteroid(37, 53, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(0, 4); i++)
        {
            generateAsteroid(5, 21, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(1, 3); i++)
        {
            generateAsteroid(5, 37, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(0, 4); i++)
        {
            generateAsteroid(53, 21, 5);
        }

        for (int i = 0; i < UnityEngine.Random.Range(1, 3); i++)
        {
            generateAsteroid(53, 37, 5);
        }
    }

    /// <summary>
    /// Places one cluster at each of the twelve anchors using the overload that picks a random cell
    /// type, with a box width of 5 and spread 1.45.
    /// </summary>
    public static void generateMatrixTerrain()
    {
        //Static position for matrix
        generateMatrix(5, 5, 5);
        generateMatrix(53, 53, 5);
        generateMatrix(5, 53, 5);
        generateMatrix(53, 5, 5);

        generateMatrix(21, 5, 5);
        generateMatrix(37, 5, 5);
        generateMatrix(21, 53, 5);
        generateMatrix(37, 53, 5);

        generateMatrix(5, 21, 5);
        generateMatrix(5, 37, 5);
        generateMatrix(53, 21, 5);
        generateMatrix(53, 37, 5);
    }

    /// <summary>
    /// Places one cluster at each anchor with a fixed cell type from 5 to 8, using the overload
    /// that takes the type first and its default spread of 1.42.
    /// </summary>
    public static void generateAllResourceTerrain()
    {
        generateMatrix(5, 5, 5, 5);
        generateMatrix(5, 53, 53, 5);
        generateMatrix(5, 5, 53, 5);
        generateMatrix(6, 53, 5, 5);

        generateMatrix(7, 21, 5, 5);
        generateMatrix(6, 37, 5, 5);
        generateMatrix(7, 21, 53, 5);
        generateMatrix(7, 37, 53, 5);

        generateMatrix(8, 5, 21, 5);
        generateMatrix(7, 5, 37, 5);
        generateMatrix(5, 53, 21, 5);
        generateMatrix(6, 53, 37, 5);
    }

    /// <summary>
    /// Places min(richness, 12) clusters. Each cluster's type is drawn with replacement from types,
    /// and each goes to a different anchor. types must not be empty when richness is positive,
    /// because types[0] would then be read from an empty list.
    /// </summary>
    public static void generateWithParameters(List<int> types, int richness)
    {
        List<int> types2 = new List<int>();
        for (int i = 0; i < richness; i++)
        {
            // There are only twelve anchors, and each one is removed after use, so this cap keeps
            // the placement loop from drawing from an empty anchor list.
            if (i == 12)
            {
                break;
            }

            types2.Add(types[UnityEngine.Random.Range(0, types.Count)]);
        }

        List<Vector2Int> areas = new List<Vector2Int>
        {
            new Vector2Int(5, 5),
            new Vector2Int(53, 53),
            new Vector2Int(5,53),
            new Vector2Int(53,5),

            new Vector2Int(21,5),
            new Vector2Int(37,5),
            new Vector2Int(21,53),
            new Vector2Int(37,53),

            new Vector2Int(5,21),
            new Vector2Int(5,37),
            new Vector2Int(53,21),
            new Vector2Int(53,37)
        };

        for (int i = 0; i < types2.Count; i++)
        {
            Vector2Int pos = areas[UnityEngine.Random.Range(0, areas.Count)];
            generateMatrix(types2[i], pos.x, pos.y, 5);
            // Vector2Int compares by value, so Remove drops the anchor that was just used and the
            // next draw cannot pick it again.
            areas.Remove(pos);
        }
    }

    /// <summary>
    /// Gives each of twelve fixed positions a 50 percent chance of a scrap cluster. The three
    /// arguments are used as the exact center x, y and z, and offsets falling outside the grid are
    /// dropped.
    /// </summary>
    public static void generateScrap()
    {
        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(5, 5, 5);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(5, 53, 53);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(5, 5, 53);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(6, 53, 5);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(7, 21, 5);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(6, 37, 5);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(7, 21, 53);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(7, 37, 53);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(8, 5, 21);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(7, 5, 37);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(5, 53, 21);
        }

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            generateScrap(6, 53, 37);
        }
    }

    /// <summary>
    /// Despite the parameter names, the three values are the cluster center x, y and z, as
    /// generateMatrix passes nodePos here. The center is jittered by -2 to 2 in x and y and by -1
    /// to 1 in z. Only grid bounds are checked, and existing cells at a position are not looked
    /// for.
    /// </summary>
    private static void generateScrap(int minx, int miny, int max)
    {
        cord nodePos = new cord(minx, miny, max);
        // For example, a center of (20,30,10) with jitter (1,-2,0) and shape 0's first offset
        // (-1,0,0) lands at (20,28,10). That offset's ID of 3 makes it an item with ID 75.
        cord rand = new cord(UnityEngine.Random.Range(-2, 3), UnityEngine.Random.Range(-2, 3), UnityEngine.Random.Range(-1, 2));
        int r = UnityEngine.Random.Range(0, scrapShape.Count);


        for (int i = 0; i < scrapShape[r].Count; i++)
        {
            if (checkInRange(nodePos.x + rand.x + scrapShape[r][i].x, nodePos.y + rand.y + scrapShape[r][i].y, nodePos.z + rand.z + scrapShape[r][i].z))
            {
                // IDs 3 and 4 become items with rotation 0. Any other ID is written as a cell with
                // zero walls that is not breached.
                if (scrapID[r][i] == 3 || scrapID[r][i] == 4)
                {
                    dataController.data.itemxcord.Add(nodePos.x + rand.x + scrapShape[r][i].x);
                    dataController.data.itemycord.Add(nodePos.y + rand.y + scrapShape[r][i].y);
                    dataController.data.itemzcord.Add(nodePos.z + rand.z + scrapShape[r][i].z);
                    dataController.data.itemID.Add(scrapID[r][i] + 72);
                    dataController.data.itemRotation.Add(0);
                } else
                {
                    dataController.data.cellxcord.Add(nodePos.x + rand.x + scrapShape[r][i].x);
                    dataController.data.cellycord.Add(nodePos.y + rand.y + scrapShape[r][i].y);
                    dataController.data.cellzcord.Add(nodePos.z + rand.z + scrapShape[r][i].z);
                    dataController.data.cellID.Add(scrapID[r][i]);
                    dataController.data.LwallID.Add(0);
                    dataController.data.RwallID.Add(0);
                    dataController.data.CwallID.Add(0);
                    dataController.data.cellbreached.Add(false);
                }
            }
        }
    }

    //Forms aysteroid in defined quadrant
    private static void generateAsteroid(int minx, int miny, int max)
    {
        // Each asteroid has 9 to 14 nodes around one center. The center lies in [min, min+max) in
        // x and y and in 6 to 25 in z.
        int nodeCount = UnityEngine.Random.Range(9, 15);
        cord nodePos = new cord(UnityEngine.Random.Range(minx, minx + max), UnityEngine.Random.Range(miny, miny + max), UnityEngine.Random.Range(6, 26));

        for (int i = 0; i < nodeCount; i++)
        {
            // The z jitter is Random.Range(-2, 2), which gives -2 to 1, while x and y range from
            // -2 to 2. Each node stamps one random block shape, and only grid bounds are checked
            // before adding cells with ID 5.
            cord rand = new cord(UnityEngine.Random.Range(-2, 3), UnityEngine.Random.Range(-2, 3), UnityEngine.Random.Range(-2, 2));
            int r = UnityEngine.Random.Range(0, blocks.Count);
            for (int j = 0; j < blocks[r].Count; j++)
            {
                if (checkInRange(nodePos.x + rand.x + blocks[r][j].x, nodePos.y + rand.y + blocks[r][j].y, nodePos.z + rand.z + blocks[r][j].z))
                {
                    dataController.data.cellxcord.Add(nodePos.x + rand.x + blocks[r][j].x);
                    dataController.data.cellycord.Add(nodePos.y + rand.y + blocks[r][j].y);
                    dataController.data.cellzcord.Add(nodePos.z + rand.z + blocks[r][j].z);
                    dataController.data.cellID.Add(5);
                    dataController.data.LwallID.Add(0);
                    dataController.data.RwallID.Add(0);
                    dataController.data.CwallID.Add(0);
                    dataController.data.cellbreached.Add(false);
                }
            }
        }
    }

    /// <summary>
    /// Places one cluster of the given cell type. A random center is chosen in the box [min,
    /// min+max) in x and y, and then matrixBranch grows the cluster from it starting at chance 100.
    /// spread must be above 1, or the chance never falls and the recursion does not end.
    /// </summary>
    private static void generateMatrix(int type, int minx, int miny, int max, float spread = 1.42f)
    {
        int cond = 0;

        // Anchors with x or y below 16 have their cluster height lowered by 6. This moves the z
        // range from 14–21 to 8–15.
        if (minx < 16 || miny < 16)
        {
            cond = 6;
        }

        cord nodePos = new cord(UnityEngine.Random.Range(minx, minx + max), UnityEngine.Random.Range(miny, miny + max), UnityEngine.Random.Range(14, 22) - cond);
        // There is a 35 percent chance of scrap at the cluster center, and within that a further
        // 25 percent chance of a second scrap, which is 8.75 percent overall. The scrap is written
        // before the cluster, so matrixBranch will not place matrix cells where scrap cells
        // already sit.
        if (UnityEngine.Random.Range(0, 100) < 35)
        {
            generateScrap(nodePos.x, nodePos.y, nodePos.z);

            if (UnityEngine.Random.Range(0, 100) < 25)
            {
                generateScrap(nodePos.x, nodePos.y, nodePos.z);
            }
        }

        matrixBranch(type, nodePos.x, nodePos.y, nodePos.z, 100, spread);
    }

    private static void generateMatrix(int minx, int miny, int max, float spread = 1.45f)
    {
        int cond = 0;

        if (minx < 16 || miny < 16)
        {
            cond = 6;
        }

        cord nodePos = new cord(UnityEngine.Random.Range(minx, minx + max), UnityEngine.Random.Range(miny, miny + max), UnityEngine.Random.Range(14, 22) - cond);
        // The type roll gives 8 for 0–9 (10 percent), 6 for 10–34 (25 percent), 7 for 35–59 (25
        // percent) and 5 for 60–99 (40 percent).
        int type = UnityEngine.Random.Range(0, 100);

        if (type < 10)
        {
            type = 8;
        } else if (type < 35)
        {
            type = 6;
        } else if (type < 60)
        {
            type = 7;
        } else
        {
            type = 5;
        }

        if (UnityEngine.Random.Range(0, 100) < 35)
        {
            generateScrap(nodePos.x, nodePos.y, nodePos.z);

            if (UnityEngine.Random.Range(0, 100) < 25)
            {
                generateScrap(nodePos.x, nodePos.y, nodePos.z);
            }
        }

        matrixBranch(type, nodePos.x, nodePos.y, nodePos.z, 100, spread);
    }

    /// <summary>
    /// Recursive random fill. A position survives if a draw from 0 to 99 is below chance, places a
    /// cell if checkCellAvailable allows it, and then recurses to six neighbours with chance
    /// divided by spread and truncated. With spread 1.42 the chance runs 100, 70, 49, 34, 23, 16,
    /// 11, 7, 4, 2, 1, 0, and at 0 no draw can pass, so the depth is bounded.
    /// </summary>
    private static void matrixBranch(int type, int num1, int num2, int num3, int chance, float spread)
    {
        int newChance = UnityEngine.Random.Range(0, 100);
        if (newChance < chance)
        {
            // Recursion continues whether or not a cell is placed here, so growth passes through
            // occupied or out-of-grid positions as well.
            if (checkCellAvailable(num1, num2, num3))
            {
                dataController.data.cellxcord.Add(num1);
                dataController.data.cellycord.Add(num2);
                dataController.data.cellzcord.Add(num3);
                dataController.data.cellID.Add(type);
                dataController.data.LwallID.Add(0);
                dataController.data.RwallID.Add(0);
                dataController.data.CwallID.Add(0);
                dataController.data.cellbreached.Add(false);
            }

            // The six calls step by +1 and -1 in x, by +1 in y, by 2 downward in y, and by +1 and
            // -1 in z.
            matrixBranch(type, num1 + 1, num2, num3, (int)(chance / (spread)), spread);
            matrixBranch(type, num1 - 1, num2, num3, (int)(chance / (spread)), spread);
            matrixBranch(type, num1, num2 + 1, num3, (int)(chance / (spread)), spread);
            matrixBranch(type, num1, num2 - 2, num3, (int)(chance / (spread)), spread);
            matrixBranch(type, num1, num2, num3 + 1, (int)(chance / (spread)), spread);
            matrixBranch(type, num1, num2, num3 - 1, (int)(chance / (spread)), spread);
        }
    }
    
    /// <summary>
    /// The valid grid is x and y from 0 to 63 and z from 0 to 31.
    /// </summary>
    private static bool checkInRange(int x, int y, int z)
    {
        bool res = false;

        if (x >= 0 && x < 64 && y >= 0 && y < 64 && z >= 0 && z < 32)
        {
            res = true;
        }
        return res;
    }

    /// <summary>
    /// A position is available when it is inside the grid and no existing cell there has a non-zero
    /// ID. Entries with ID 0 count as free.
    /// </summary>
    private static bool checkCellAvailable(int num1, int num2, int num3)
    {
        bool res = checkInRange(num1, num2, num3);

        if (res == true)
        {
            for (int i = 0; i < dataController.data.cellID.Count; i++)
            {
                // Every cell is scanned on each call, so the cost grows with the number of cells
                // already placed. The scan relies on the cell coordinate and ID lists being the
                // same length.
                if (dataController.data.cellxcord[i] == num1 && dataController.data.cellycord[i] == num2
                    && dataController.data.cellzcord[i] == num3 && dataController.data.cellID[i] != 0)
                {
                    res = false;
                }
            }
        }
        return res;
    }

}
