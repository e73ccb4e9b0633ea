/*
 * Keeps a camera trailing one target on the XY plane with damped motion, at a fixed depth. Awake
 * finds the target, falling back to the object tagged Player, and switches on interpolation on its
 * Rigidbody2D. LateUpdate then eases the camera toward target plus offset each frame.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFollow : MonoBehaviour
{
    [SerializeField] Transform target;
    [SerializeField] Vector3 offset = new Vector3(0, 0 , -10);
    [SerializeField] float smoothTime = 0.15f;

    /// <summary>
    /// SmoothDamp's running velocity; it must persist between frames, or the easing restarts from
    /// rest every frame.
    /// </summary>
    private Vector3 velocity;
    private Rigidbody2D targetRigidbody;

    void Awake()
    {
        if (target == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null) target = player.transform;
        }

        if (target != null)
            targetRigidbody = target.GetComponent<Rigidbody2D>();

        if (targetRigidbody != null && targetRigidbody.interpolation == RigidbodyInterpolation2D.None)
            targetRigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
    }

    void LateUpdate()
    {
        if (target == null) return;

        // Reads the transform, which the interpolation set in Awake moves smoothly between physics
        // steps.
        Vector3 targetPosition = target.position;
        Vector3 desired = new Vector3(targetPosition.x + offset.x, targetPosition.y + offset.y, offset.z);
        Vector3 smoothed = Vector3.SmoothDamp(transform.position, desired, ref velocity, smoothTime);

        transform.position = new Vector3(smoothed.x, smoothed.y, offset.z);
    }
}
