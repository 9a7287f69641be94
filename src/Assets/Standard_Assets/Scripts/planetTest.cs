/*
 * Scrolls the sprite's texture sideways to make the body appear to spin, and passes mouse click,
 * hover and exit to planetHandler along with this body's location and bodyID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class planetTest : MonoBehaviour
{
    public SpriteRenderer ren;
    Material material;
    
    [Header("0.1 default (higher is slower)")]
    public float speed = 10;    

    public int bodyID = -1;
    public int location = -1; //0 = space, 1 = stuck to a parent

    void Reset()
    {
        ren = GetComponent<SpriteRenderer>();
    }

    private void OnMouseDown()
    {
        planetHandler.self.showBodyInfo(location, bodyID);
    }

    private void OnMouseOver()
    {
        planetHandler.self.highlight(transform, location, bodyID);
    }

    private void OnMouseExit()
    {
        planetHandler.self.hideHighlight();
    }

    private void OnEnable()
    {
        // Reading ren.material gives this renderer its own material instance, so scrolling here
        // leaves other sprites unchanged.
        material = ren.material;
        StartCoroutine(rotationIncrement());
    }

    IEnumerator rotationIncrement()
    {
        Vector2 offset = material.GetTextureOffset("_MainTex");
        // With speed 10, the offset grows by 0.01 each step.
        offset.x += speed * 0.001f; //shaders offset are weird (..?)
        material.SetTextureOffset("_MainTex", offset);

        // Real-time wait ignores timeScale, giving roughly 50 steps per second.
        yield return new WaitForSecondsRealtime(0.02f);
        StartCoroutine(rotationIncrement());
    }
}
