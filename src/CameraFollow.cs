using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform player;
    public Vector3 offset;
    public float smoothTime = 0.3f;
    public bool useBoundaries;
    public Vector2 minBoundary;
    public Vector2 maxBoundary;

    private Vector3 velocity = Vector3.zero;
    private float highestYPosition; // Track the highest Y position reached

    void Start()
    {
        highestYPosition = transform.position.y; // Initialize with the starting camera position
    }

    /// <summary>
    /// LateUpdate runs after the player moves in Update, so the camera follows this frame's
    /// position.
    /// </summary>
    void LateUpdate()
    {
        Vector3 targetPosition = player.position + offset;
        Vector3 smoothedPosition = Vector3.SmoothDamp(transform.position, targetPosition, ref velocity, smoothTime);

        // Ensure the camera doesn't move downwards
        smoothedPosition.y = Mathf.Max(smoothedPosition.y, highestYPosition);

        // Update the highest Y position reached
        if (smoothedPosition.y > highestYPosition)
        {
            highestYPosition = smoothedPosition.y;
        }

        if (useBoundaries)
        {
            // The boundary clamp comes after the height lock, so a maxBoundary.y below the reached
            // height can still pull the camera down.
            smoothedPosition.x = Mathf.Clamp(smoothedPosition.x, minBoundary.x, maxBoundary.x);
            smoothedPosition.y = Mathf.Clamp(smoothedPosition.y, minBoundary.y, maxBoundary.y);
        }

        transform.position = smoothedPosition;
    }
}
