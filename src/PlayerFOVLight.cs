/*
 * Drives a cone-shaped Light2D that follows a target transform, the parent by default, and turns
 * toward the mouse cursor. It reports itself as an ILightSource so vision code can detect it while
 * it moves. Start shapes the light from the serialized angles and radius. Update copies the target
 * position, records whether that changed anything, then eases the rotation toward either the
 * cursor or the target's own z rotation.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;

[RequireComponent(typeof(Light2D))]
public class PlayerFOVLight : MonoBehaviour, ILightSource
{
    [SerializeField]
    private Light2D fovLight;
    private bool isActive = true;

    [SerializeField]
    private Transform target;

    [SerializeField]
    private float outerAngle = 70f;
    [SerializeField]
    private float innerAngle = 40f;
    [SerializeField]
    private float radius = 8f;

    [SerializeField]
    private bool followCursor = true;
    [SerializeField]
    private bool followCursorOnRightButton = true;
    [SerializeField]
    private float rotationSpeed = 720f;
    [SerializeField]
    private float rotationOffset = -90f;

    private Camera mainCamera;
    private float targetAngle;
    /// <summary>
    /// Set each Update from whether copying the target position changed it; a light with no target
    /// never counts as moved.
    /// </summary>
    private bool moved;

    private void Awake()
    {
        if (fovLight == null)
        {
            fovLight = GetComponent<Light2D>();
        }

        if (target == null && transform.parent != null)
        {
            target = transform.parent;
        }

        mainCamera = Camera.main;
    }

    public Transform GetTransform() => transform;

    /// <summary>
    /// A light counts as moving while it is on and its last Update changed its position.
    /// </summary>
    public bool IsMoving() => isActive && moved;

    public void SetActive(bool active)
    {
        isActive = active;
        UpdateLightState(isActive);
    }

    private void UpdateLightState(bool active)
    {
        if (fovLight != null)
        {
            fovLight.enabled = active;
        }
    }

    private void Start()
    {
        if (fovLight != null)
        {
            fovLight.lightType = Light2D.LightType.Point;
            fovLight.pointLightInnerAngle = innerAngle;
            fovLight.pointLightOuterAngle = outerAngle;
            fovLight.pointLightOuterRadius = radius;
        }

        UpdateLightState(isActive);
    }

    private void Update()
    {
        Vector3 previousPosition = transform.position;
        if (target != null)
        {
            transform.position = target.position;
        }
        // Computed before the early returns below, so movement is tracked even without a camera or
        // mouse.
        moved = transform.position != previousPosition;

        if (fovLight == null || mainCamera == null || Mouse.current == null)
        {
            return;
        }

        // With followCursorOnRightButton on, the cursor is tracked only while the right button is
        // held; with it off, the cursor is tracked at all times.
        if (followCursor && (!followCursorOnRightButton || Mouse.current.rightButton.isPressed))
        {
            Vector2 mousePos = Mouse.current.position.ReadValue();
            Vector2 direction = mainCamera.ScreenToWorldPoint(mousePos) - transform.position;
            // A cursor almost on top of the light gives no usable direction, so the rotation is
            // left unchanged this frame.
            if (direction.sqrMagnitude < 0.001f)
            {
                return;
            }
            // With the default offset of -90, a cursor directly to the right (atan2 = 0) yields
            // -90 degrees.
            targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + rotationOffset;
        }
        else if (target != null)
        {
            targetAngle = target.eulerAngles.z;
        }

        // Turns at most rotationSpeed degrees per second along the shorter arc; at 720 and 60
        // frames per second that is 12 degrees per frame.
        float angle = Mathf.MoveTowardsAngle(transform.eulerAngles.z, targetAngle, rotationSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Euler(0f, 0f, angle);
    }
}
