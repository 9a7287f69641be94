using UnityEngine;
using UnityEngine.EventSystems;

// This will restrict your canvas objects to respond to raycasts by clicking *only* on Colliders.
// It will not respond even to UI Images if you don't click on a collider.
[RequireComponent(typeof(RectTransform), typeof(Collider2D))]
public class Collider2DRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    /// <summary>
    /// Both components are guaranteed by RequireComponent, so Awake can cache them without null
    /// checks.
    /// </summary>
    private Collider2D myCollider;
    private RectTransform rectTransform;

    private void Awake()
    {
        myCollider = GetComponent<Collider2D>();
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Checks if the point is inside the collider.
    /// </summary>
    /// <param name="screenPos">The position of the point to check.</param>
    /// <param name="eventCamera">The camera in use.</param>
    /// <returns>Is the point inside the collider.</returns>
    public bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
    {
        // Only used as an out target; its initial value is always overwritten.
        var worldPoint = Vector3.zero;
        // Convert the screen point to world point, checking if it's in the rectangle
        var isValid = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPos, eventCamera, out worldPoint);
        if (isValid)
        {
            // The collider test only runs on a valid world point, so a click inside the rect but
            // outside the collider is ignored too.
            isValid = myCollider.OverlapPoint(worldPoint);
        }
        return isValid;
    }
}
