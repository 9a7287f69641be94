using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Pirate bombers. Each flies in from a map edge (direction, numbered as playerBuilder.randomEdgeCord)
// towards a cell of the station; the large turrets shoot at it each second; when its timer runs
// out it drops its bomb, which the shields take while they hold, and flies off.
public class bomberHandler : MonoBehaviour
{
    public class bomber
    {
        public bool active;
        public int health;
        public int timer; //seconds left before the bomb drops
        public int direction;
        public cord target;
        public GameObject obj;
    }

    public static bomberHandler self;
    public GameObject bomberPrefab;
    public List<bomber> bombers = new List<bomber>();
    const int startHealth = 3, runLength = 60, bombShieldCost = 50;
    IEnumerator clock;

    void Awake()
    {
        self = this;
    }

    public void spawnBombers(int number)
    {
        for (int i = 0; i < number; i++)
        {
            addBomber(startHealth, runLength, Random.Range(0, 4));
        }
    }

    public void spawnBombers(int number, List<int> health, List<int> timer, List<int> direction)
    {
        for (int i = 0; i < number; i++)
        {
            addBomber(health[i], timer[i], direction[i]);
        }
    }

    void addBomber(int health, int timer, int direction)
    {
        bomber b = bombers.Find(o => !o.active);
        if (b == null)
        {
            b = new bomber();
            b.obj = Instantiate(bomberPrefab, transform);
            bombers.Add(b);
        }
        b.active = true;
        b.health = health;
        b.timer = timer;
        b.direction = direction;
        b.target = getTarget();
        b.obj.transform.position = getPosition(b);
        b.obj.SetActive(true);
        builderUI.self.bomberText.SetActive(true);
        if (clock == null)
        {
            clock = bomberClock();
            StartCoroutine(clock);
        }
    }

    // a random cell of a room, as the meteors pick theirs
    cord getTarget()
    {
        List<List<cord>> rooms = playerBuilder.rooms.FindAll(r => r.Count > 0);
        if (rooms.Count == 0)
        {
            return new cord(32, 32, playerBuilder.self.p.z);
        }
        List<cord> room = rooms[Random.Range(0, rooms.Count)];
        return room[Random.Range(0, room.Count)];
    }

    // along the line from its edge of the map to the target, by the time flown
    Vector3 getPosition(bomber b)
    {
        cord t = b.target;
        cord edge = b.direction == 0 ? new cord(0, t.y, t.z) : b.direction == 1 ? new cord(t.x, 0, t.z) : b.direction == 2 ? new cord(63, t.y, t.z) : new cord(t.x, 63, t.z);
        return Vector3.Lerp(playerBuilder.getCellPosition(edge), playerBuilder.getCellPosition(t), 1f - Mathf.Clamp01(b.timer / (float)runLength));
    }

    IEnumerator bomberClock()
    {
        while (bombers.Exists(o => o.active))
        {
            yield return new WaitForSeconds(1);
            for (int i = 0; i < bombers.Count; i++)
            {
                bomber b = bombers[i];
                if (!b.active)
                {
                    continue;
                }
                b.timer--;
                b.obj.transform.position = getPosition(b);
                if (playerBuilder.self.fireTurret(b.obj.transform.position))
                {
                    b.health--;
                }
                if (b.health <= 0)
                {
                    AudioHandler.PlaySound("Misc/blast" + Random.Range(0, 4).ToString(), -10f);
                    removeBomber(b);
                }
                else if (b.timer <= 0)
                {
                    dropBomb(b.target);
                    removeBomber(b);
                }
            }
        }
        clock = null;
        builderUI.self.bomberText.SetActive(false);
        tutorial.triggerNode(653, 654);
    }

    void dropBomb(cord target)
    {
        if (playerBuilder.shieldPower >= bombShieldCost)
        {
            playerBuilder.shieldPower -= bombShieldCost;
            achievements.stats.shielded++;
        }
        else if (playerBuilder.cellInRange(target))
        {
            playerBuilder.self.meteorHit(target);
        }
    }

    void removeBomber(bomber b)
    {
        b.active = false;
        b.obj.SetActive(false);
    }

    // the station jumps away: every bomber is left behind
    public void removeThreat()
    {
        if (clock != null)
        {
            StopCoroutine(clock);
            clock = null;
        }
        for (int i = 0; i < bombers.Count; i++)
        {
            removeBomber(bombers[i]);
        }
        builderUI.self.bomberText.SetActive(false);
    }
}
