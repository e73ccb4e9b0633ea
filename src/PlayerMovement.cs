/*
 * Moves a Rigidbody2D top-down from the input system's Move action and turns it toward the cursor
 * while the right mouse button is held, or otherwise toward the direction of travel. Move
 * callbacks store the latest input vector. Update picks a cursor-based target angle, and
 * FixedUpdate applies velocity, eases the rotation toward the target angle and passes the
 * resulting speed to the animator and to footstep playback. Footsteps play from an AudioSource
 * added in Awake, using random clips spaced by speed and scaled by SoundManager's master volume.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody2D))]
public class PlayerMovement : MonoBehaviour
{
    [SerializeField]
    private float moveSpeed = 5f;
    [SerializeField]
    private bool rotateToMove = true;
    [SerializeField]
    private bool rotateToCursorOnRightButton = true;
    [SerializeField]
    private float rotationSpeed = 720f;
    [SerializeField]
    private float rotationOffset = -90f;

    [Header("Animation")]
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private string moveSpeedParameter = "MoveSpeed";
    [SerializeField]
    private string isMovingParameter = "IsMoving";

    [Header("Footsteps")]
    public AudioClip[] footstepClips = new AudioClip[10];
    [SerializeField]
    private float footstepMinInterval = 0.18f;
    [SerializeField]
    private float footstepMaxInterval = 0.6f;
    [SerializeField]
    private float footstepVolume = 0.8f;

    private AudioSource footstepSource;
    /// <summary>
    /// Seconds since the last footstep while walking; reset to zero when the player stops.
    /// </summary>
    private float footstepTimer;
    private bool footstepWasMoving;
    /// <summary>
    /// Index of the previous clip, used to avoid playing the same clip twice in a row; -1 means
    /// none has played yet.
    /// </summary>
    private int lastFootstepIndex = -1;

    private InputSystem_Actions controls;
    private Rigidbody2D rb;
    private Camera mainCamera;
    private Vector2 moveInput;
    /// <summary>
    /// Shared between Update (cursor aim) and FixedUpdate (movement aim); it keeps its last value
    /// when no new aim applies, so the body holds its facing after stopping.
    /// </summary>
    private float targetAngle;

    private void Awake()
    {
        controls = new InputSystem_Actions();
        rb = GetComponent<Rigidbody2D>();
        mainCamera = Camera.main;
        // Starting from the current rotation stops the body from turning before any input arrives.
        targetAngle = rb.rotation;

        // Footstep AudioSource setup
        footstepSource = gameObject.AddComponent<AudioSource>();
        footstepSource.playOnAwake = false;
        footstepSource.spatialBlend = 0f; // 2D sound
    }

    private void OnEnable()
    {
        controls.Player.Enable();
        controls.Player.Move.performed += OnMove;
        // Listening to canceled as well means releasing the keys delivers a zero vector, which
        // stops the body.
        controls.Player.Move.canceled += OnMove;
    }

    private void OnDisable()
    {
        controls.Player.Move.performed -= OnMove;
        controls.Player.Move.canceled -= OnMove;
        controls.Player.Disable();
    }

    private void OnMove(InputAction.CallbackContext context)
    {
        moveInput = context.ReadValue<Vector2>();
    }

    private void Update()
    {
        if (rotateToCursorOnRightButton && Mouse.current != null && Mouse.current.rightButton.isPressed)
        {
            // Looked up again in case no main camera existed when Awake ran.
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            if (mainCamera != null)
            {
                Vector2 mousePos = Mouse.current.position.ReadValue();
                Vector2 direction = (Vector2)mainCamera.ScreenToWorldPoint(mousePos) - rb.position;
                if (direction.sqrMagnitude > 0.001f)
                {
                    targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + rotationOffset;
                }
            }
        }
    }

    private void FixedUpdate()
    {
        // Velocity is set directly on each physics step, so the body stops at once when the input
        // is zero.
        rb.linearVelocity = moveInput * moveSpeed;

        // The movement direction drives facing only when the cursor is not steering it.
        if (!rotateToCursorOnRightButton || Mouse.current == null || !Mouse.current.rightButton.isPressed)
        {
            if (rotateToMove && moveInput.sqrMagnitude > 0.001f)
            {
                targetAngle = Mathf.Atan2(moveInput.y, moveInput.x) * Mathf.Rad2Deg + rotationOffset;
            }
        }

        // Time.deltaTime inside FixedUpdate is the fixed step, so with 0.02 seconds and 720
        // degrees per second the body turns at most 14.4 degrees per step.
        float angle = Mathf.MoveTowardsAngle(rb.rotation, targetAngle, rotationSpeed * Time.deltaTime);
        rb.MoveRotation(angle);

        // A squared threshold of 0.01 means speeds above 0.1 units per second count as moving.
        bool isMoving = rb.linearVelocity.sqrMagnitude > 0.01f;
        UpdateAnimator(isMoving, rb.linearVelocity.magnitude);
        UpdateFootsteps(isMoving, rb.linearVelocity.magnitude);
    }

    private void UpdateAnimator(bool isMoving, float speed)
    {
        if (animator == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(isMovingParameter))
        {
            animator.SetBool(isMovingParameter, isMoving);
        }

        if (!string.IsNullOrEmpty(moveSpeedParameter))
        {
            animator.SetFloat(moveSpeedParameter, speed);
        }
    }

    private void UpdateFootsteps(bool isMoving, float speed)
    {
        if (footstepClips == null || footstepClips.Length == 0 || footstepSource == null)
        {
            return;
        }

        if (!isMoving)
        {
            footstepTimer = 0f;
            footstepWasMoving = false;
            return;
        }

        // Interval tergantung kecepatan (semakin cepat, semakin sering)
        float speedRatio = Mathf.Clamp01(speed / moveSpeed);
        // Example with moveSpeed 5: at speed 5 the ratio is 1 and steps come every 0.18 seconds;
        // at 2.5 the ratio is 0.5 and the interval is 0.39 seconds.
        float interval = Mathf.Lerp(footstepMaxInterval, footstepMinInterval, speedRatio);
        

        // On the first frame of movement a step plays immediately rather than after a full
        // interval.
        if (!footstepWasMoving)
        {
            PlayFootstep();
            footstepTimer = 0f;
            footstepWasMoving = true;
            return;
        }

        footstepTimer += Time.deltaTime;
        if (footstepTimer >= interval)
        {
            PlayFootstep();
            footstepTimer = 0f;
        }
    }

    private void PlayFootstep()
    {
        int index = GetNextFootstepIndex();
        if (index >= 0 && index < footstepClips.Length && footstepClips[index] != null)
        {
            // Without a SoundManager in the scene, the footstep plays at footstepVolume alone.
            float masterVol = SoundManager.Instance != null ? SoundManager.Instance.masterVolume : 1f;
            footstepSource.PlayOneShot(footstepClips[index], footstepVolume * masterVol);
        }
    }

    private int GetNextFootstepIndex()
    {
        if (footstepClips == null || footstepClips.Length == 0)
        {
            return -1;
        }

        // Random.Range with integers excludes the upper bound, so the result is always a valid
        // index.
        int index = Random.Range(0, footstepClips.Length);
        if (footstepClips.Length == 1)
        {
            lastFootstepIndex = index;
            return index;
        }

        // Re-rolls up to five times to avoid repeating the last clip; after that a repeat is
        // accepted.
        for (int tries = 0; index == lastFootstepIndex && tries < 5; tries++)
        {
            index = Random.Range(0, footstepClips.Length);
        }

        lastFootstepIndex = index;
        return index;
    }
}
