/*
 * Decides what a monster can perceive in 2D: the player, and any moving light sources. Both checks
 * share IsInViewCone, which accepts a target inside closeVisionRadius only when LightingManager
 * reports it lit, and otherwise requires it within viewRadius and within half of viewAngle of
 * transform.right. A Physics2D linecast against obstacleMask then rejects blocked targets, and the
 * player must also be lit. The ILightSource list is rebuilt on start and every two seconds, and
 * GetVisibleMovingLights filters it on each call.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterVision : MonoBehaviour
{
    /// <summary>
    /// Layers whose colliders block line of sight in the linecasts.
    /// </summary>
    public LayerMask obstacleMask;
    /// <summary>
    /// Layers a target must be on to be noticed; leaving it empty (0) accepts every layer.
    /// </summary>
    public LayerMask targetMask;

    // Statistik
    [Header("Vision Settings")]
    public float viewRadius = 10f;
    [Range(0, 360)]
    public float viewAngle = 120f;
    public float closeVisionRadius = 2f;

    [Header("References")]
    public Transform visionOrigin;

    private Transform player;
    /// <summary>
    /// Rebuilt in full by FindMovingLightSources, so a light added since the last scan is missed
    /// until the next one.
    /// </summary>
    private List<ILightSource> movingLights = new();

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player")?.transform;

        FindMovingLightSources();

        // Cari ulang lampu bergerak setiap beberapa detik (untuk efisiensi)
        InvokeRepeating(nameof(FindMovingLightSources), 0f, 2f);
    }

    void FindMovingLightSources()
    {
        movingLights.Clear();

        // Scans every active MonoBehaviour in the scene and keeps those that implement
        // ILightSource; the list is cleared first so no entry is duplicated.
        MonoBehaviour[] allBehaviours = FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None);

        foreach (var behaviour in allBehaviours)
        {
            if (behaviour is ILightSource ls)
            {
                movingLights.Add(ls);
            }
        }
    }

    private bool IsTargetInMask(GameObject obj)
    {
        if (obj == null)
            return false;

        // Jika mask kosong (0), semua layer dianggap target
        if (targetMask == 0)
            return true;

        // Tests the object's layer bit; for example, layer 8 gives 1 << 8 = 256, and that bit must
        // be set in targetMask.
        return (targetMask.value & (1 << obj.layer)) != 0;
    }

    public bool CanSeePlayer()
    {
        if (player == null)
            return false;
        if (visionOrigin == null)
            return false;
        if (!IsTargetInMask(player.gameObject))
            return false;
        if (!IsInViewCone(player.position))
            return false;

        // Linecast reports a hit when any obstacleMask collider lies between the origin and the
        // player.
        bool blocked = Physics2D.Linecast(visionOrigin.position, player.position, obstacleMask);
        if (blocked)
            return false;

        // Even a player who is in view and unblocked is ignored unless standing in light.
        if (!LightingManager.IsPositionInLight(player.position))
            return false;

        return true;
    }

    public List<Transform> GetVisibleMovingLights()
    {
        List<Transform> visibleLights = new();

        foreach (var ls in movingLights)
        {
            Transform lightTransform = ls.GetTransform();

            if (lightTransform == null)
                continue;

            if (!IsTargetInMask(lightTransform.gameObject))
                continue;

            // Lights that are off or stationary are skipped, so only lights that moved count.
            if (!ls.IsMoving())
                continue;

            if (!IsInViewCone(lightTransform.position))
                continue;

            if (Physics2D.Linecast(visionOrigin.position, lightTransform.position, obstacleMask))
                continue;

            visibleLights.Add(lightTransform);
        }

        return visibleLights;
    }

    bool IsInViewCone(Vector2 target)
    {
        // Distance is measured from visionOrigin, while the angle below is taken from this
        // object's right axis.
        Vector2 dirToTarget = target - (Vector2)visionOrigin.position;
        float dist = dirToTarget.magnitude;

        // Inside closeVisionRadius only light matters, not direction: with defaults, a lit target
        // 1.5 units away passes even when it is behind the monster.
        if (dist <= closeVisionRadius)
        {
            if (LightingManager.IsPositionInLight(target))
                return true;
            else
                return false;
        }
        else if (dist > viewRadius)
        {
            return false;
        }

        // With viewAngle 120, a target up to 60 degrees to either side of transform.right passes,
        // and one at 70 degrees fails.
        float angle = Vector2.Angle(transform.right, dirToTarget);
        return angle <= viewAngle / 2f;
    }

    private void OnDrawGizmosSelected()
    {
        if (visionOrigin == null)
            return;

        Gizmos.color = Color.yellow;
        Vector3 forward = transform.right; // forward 2D

        // Rotates forward around z by half the view angle each way to draw the two edges of the
        // cone tested in IsInViewCone.
        Vector3 rightDir = Quaternion.Euler(0, 0, -viewAngle / 2f) * forward;
        Vector3 leftDir = Quaternion.Euler(0, 0, viewAngle / 2f) * forward;

        Gizmos.DrawRay(visionOrigin.position, rightDir * viewRadius);
        Gizmos.DrawRay(visionOrigin.position, leftDir * viewRadius);
        Gizmos.DrawWireSphere(visionOrigin.position, viewRadius);
    }
}
