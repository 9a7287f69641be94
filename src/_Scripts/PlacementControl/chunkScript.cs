/*
 * On every enable, drifts the object for 150 steps about 0.02 s apart, with a random sideways and
 * upward velocity, then deactivates it. Re-enabling it runs the animation again.
 */
using System.Collections;
using UnityEngine;

public class chunkScript : MonoBehaviour
{
    public SpriteRenderer ren;

    private void OnEnable()
    {
        StartCoroutine(propel());
    }

    private IEnumerator propel()
    {
        float xProp = 0;
        float yProp = 0;
        xProp = Random.Range(-0.06f, 0.18f);
        yProp = Random.Range(0.001f, 0.18f);

        Vector3 pos = transform.position;
        Color col = Color.white;
        ren.color = col;
        for (int x = 0; x < 150; x++)
        {
            pos.x += xProp;
            pos.y += yProp;
            transform.position = pos;
            // The fade covers steps 101 to 149, 49 steps of 0.02, so alpha ends at 0.02 just
            // before deactivation.
            if (x > 100)
            {
                col.a -= 0.02f;
                ren.color = col;
            }
            yield return new WaitForSeconds(0.02f);
            
        }
        gameObject.SetActive(false);
    }
}
