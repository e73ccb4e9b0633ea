/*
 * Drives a 2D enemy from FixedUpdate. UpdateState picks a MonsterState from what MonsterVision
 * reports, one movement routine per state writes the Rigidbody2D velocity, and footsteps and
 * animator then follow from the resulting speed. A seen player is followed, visible moving lights
 * are chased, and a lost target decays into wandering around a centre that drifts back to spawn.
 * Near the player, DashCoroutine runs a windup, a fixed-direction burst and a turn-back; DashMove
 * steers each phase through the isPreDash, isDashing and isPostDash flags. Touching the player
 * either ends the game or, off-light, starts a delayed blind chase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonsterController : MonoBehaviour
{
    [Header("Footsteps")]
    public AudioClip[] footstepClips = new AudioClip[10];
    public float footstepMinInterval = 0.18f; // min time between steps at max speed (s)
    public float footstepMaxInterval = 0.6f;  // max time between steps at min speed (s)
    public float footstepMinSpeed = 0.5f; // speed considered as "not moving"
    public float footstepMaxSpeed = 5f;   // speed at which the min interval is reached
    public float footstepVolume = 0.8f;
    public float dashVolume = 1f;
    public AudioClip dashClip;

    // Animator
    [Header("Animation")]
    public Animator animator; // если есть аниматор - укажите (опционально)

    /// <summary>
    /// Added in Start beside audioSource; UpdateSoundVolume changes only audioSource.volume, so
    /// footsteps are not scaled by distance to the player.
    /// </summary>
    private AudioSource footstepSource;
    /// <summary>
    /// -1 matches no index, so the first pick never needs a reroll.
    /// </summary>
    private int lastFootstepIndex = -1;
    /// <summary>
    /// Time accumulated since the last footstep; it is reset on every step and whenever movement
    /// stops.
    /// </summary>
    private float footstepTimer = 0f;
    /// <summary>
    /// Marks the start of movement, so the first step plays at once instead of after a full
    /// interval.
    /// </summary>
    private bool footstepWasMoving = false;

    [Header("Pork Sound")]
    public AudioClip porkClip;
    public float porkMaxDistance = 10f;
    public float porkMinDistance = 2f;
    public float porkVolume = 1f;
    public float porkMinPeriod =  7.8f;
    public float porkMaxPeriod = 14.2f;
    private ProximityAudioSource proximityAudio;

    [Header("Movement Settings")]
    public float moveSpeed = 3f;
    public float chaseSpeed = 4f;
    public float wanderSpeed = 2f;

    [Header("Combat settings")]
    public float dashDistance = 2f;
    public float dashDelay = 0.3f;
    public float dashSpeed = 8f;
    public float dashDuration = 0.5f;
    public float dashCooldown = 0.6f;




    [Header("AI Settings")]
    public float turnSpeed = 130f;
    public float lostTargetFollowTime = 4f;
    public float blindChaseDelay = 0.3f;
    public float blindChaseDuration = 2f;
    /// <summary>
    /// Counts the pause at a reached wander target, up to wanderStopWaitTime.
    /// </summary>
    private float wanderStopTimer = 0f;
    private bool isWanderWaiting = false;
    private bool hasStartedWandering = true;

    [Header("Wander settings")]
    public float wanderStopWaitTime = 1f;
    public float wanderRadius = 2f;
    public float wanderCenterReturnSpeed = 0.5f;
    public float wanderTargetChangeInterval = 1f;

    public LayerMask obstacleLayer;
    [Header("Obstacle Avoidance Settings")]
    public float avoidRayLength = 1.5f;

    [Header("Sound Settings")]
    public float soundMaxDistance = 10f;
    public float soundMinDistance = 2f;

    private Rigidbody2D rb;
    private AudioSource audioSource;
    private MonsterVision vision;
    private Transform player;


    private MonsterState currentState;
    private Transform currentTarget;
    /// <summary>
    /// Used by MoveToTarget only when both player and currentTarget are null.
    /// </summary>
    private Vector2 lastKnownTargetPosition;
    /// <summary>
    /// Compared with lostTargetFollowTime in IsTargetValid and FinalizeDashState to decide whether
    /// a recent sighting still counts.
    /// </summary>
    private float lastPlayerSeenTime;
    /// <summary>
    /// Grows only while IsTargetValid fails during following or light chasing; it is reset when the
    /// target is valid or the player is seen.
    /// </summary>
    private float lostTargetTimer;

    private Vector2 spawnPoint;
    /// <summary>
    /// Centre for picking wander points; it is moved to the monster's position when the monster
    /// starts wandering and then drifts back to spawnPoint.
    /// </summary>
    private Vector2 wanderCenter;
    private Vector2 wanderTarget;
    private float wanderTimer;

    private Vector2 initialForward;
    private bool needRestoreInitialRotation = false;
    private float initialWanderRadius;

    public float postDashRotateTime = 0.25f; // время “доворота” после рывка
    /// <summary>
    /// Dash phase flags: isPreDash is the windup and isDashing covers windup and burst. isPostDash
    /// is the turn-back after them; DashMove checks them in that order.
    /// </summary>
    private bool isDashing = false;
    private bool isPreDash = false;
    private bool isPostDash = false;
    private float postDashTimer = 0f;
    private bool isBlindChaseInitiating = false;
    private Vector2 dashDirection;
    private float dashTimer;
    private float preDashTimer;

    /// <summary>
    /// Starts far in the past, so the first dash needs no cooldown wait once the player is in
    /// range.
    /// </summary>
    private float lastDashTime = -999f;
    private float blindChaseTimer;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();
        // An AudioSource is added when none is present, so the dash clip and UpdateSoundVolume
        // always have a source.
        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.spatialBlend = 0f; // 2D

        vision = GetComponent<MonsterVision>();
        // The ?. gives null when no object is tagged Player; the blind chase, dash, sound and
        // movement code check player for null in several places.
        player = GameObject.FindGameObjectWithTag("Player")?.transform;
        spawnPoint = transform.position;
        wanderCenter = spawnPoint;

        initialForward = transform.right;
        needRestoreInitialRotation = false;

        footstepSource = gameObject.AddComponent<AudioSource>();
        footstepSource.playOnAwake = false;
        footstepSource.spatialBlend = 0f;

        // The pork settings below apply only when the component is added here; an existing
        // ProximityAudioSource keeps its own values.
        proximityAudio = GetComponent<ProximityAudioSource>();
        if (proximityAudio == null)
        {
            proximityAudio = gameObject.AddComponent<ProximityAudioSource>();
            proximityAudio.clip = porkClip;
            proximityAudio.minDistance = porkMinDistance;
            proximityAudio.maxDistance = porkMaxDistance;
            proximityAudio.maxVolume = porkVolume;
            proximityAudio.loop = false;
            proximityAudio.playOnStart = false;
            proximityAudio.onlyBetweenMinMax = true;
            proximityAudio.periodic = true;
            proximityAudio.minPeriod = porkMinPeriod;
            proximityAudio.maxPeriod = porkMaxPeriod;
            proximityAudio.SetClip(porkClip);
        }
        StartCoroutine(WanderTargetCoroutine());
    }

    void FixedUpdate()
    {
        // The state is chosen first, so the switch below moves by this step's state.
        UpdateState();

        if (currentState == MonsterState.Idle && needRestoreInitialRotation)
        {
            needRestoreInitialRotation = false;
        }
        // Idle has no case here, so during Idle the body keeps whatever velocity was last written.
        switch (currentState)
        {
            case MonsterState.FollowingPlayer:
            case MonsterState.ChasingLight:
                MoveToTarget();
                break;
            case MonsterState.BlindChasing:

                BlindChaseMove();
                break;
            case MonsterState.Wandering:
                WanderMove();
                break;
            case MonsterState.Dash:
                DashMove();
                break;
        }
        UpdateSoundVolume();
        UpdateWalkSound();
    }

    private void UpdateWalkSound()
    {
        if (rb == null)
            return;


        // The one physics speed drives both footstep cadence and animator parameters.
        float speed = rb.linearVelocity.magnitude;


        UpdateFootsteps(speed);

        UpdateAnimator(speed);
    }
    private void UpdateFootsteps(float speed)
    {
        if (footstepSource == null || footstepClips == null || footstepClips.Length == 0)
            return;


        // Dash counts as not moving, so the burst plays no footsteps and the cadence resets.
        bool isMovingNow = speed > footstepMinSpeed && currentState != MonsterState.Dash;

        //  Idle
        if (!isMovingNow)
        {
            footstepTimer = 0f;
            footstepWasMoving = false;
            return;
        }


        if (!footstepWasMoving)
        {
            PlayFootstep();
            footstepTimer = 0f;
            footstepWasMoving = true;
            return;
        }


        // Faster movement means shorter gaps: with defaults, speed 3 gives t 0.6 and an interval
        // of 0.6 - 0.42 * 0.6 = 0.348 s. Any speed of 5 or more gives the 0.18 s floor.
        float t = Mathf.Clamp01(speed / footstepMaxSpeed);
        float desiredInterval = Mathf.Lerp(footstepMaxInterval, footstepMinInterval, t);


        // This runs from FixedUpdate, where Time.deltaTime is the fixed physics step.
        footstepTimer += Time.deltaTime;
        if (footstepTimer >= desiredInterval)
        {
            PlayFootstep();
            footstepTimer = 0f;
        }
    }

    private void PlayFootstep()
    {
        int idx = PickFootstepIndex();
        if (idx >= 0 && idx < footstepClips.Length && footstepClips[idx] != null)
        {
            // Without a SoundManager, the footstep plays at footstepVolume alone.
            float masterVol = SoundManager.Instance != null ? SoundManager.Instance.masterVolume : 1f;
            footstepSource.PlayOneShot(footstepClips[idx], footstepVolume * masterVol);
        }
    }

    private void UpdateAnimator(float speed)
    {
        if (animator == null) return;

        // The threshold differs from footstepMinSpeed, so between 0.01 and 0.5 the animator shows
        // movement while no footsteps play.
        bool isMoving = speed > 0.01f;

        // Устанавливаем параметры
        animator.SetBool("IsMoving", isMoving);
        animator.SetFloat("MoveSpeed", speed);

    }

    private int PickFootstepIndex()
    {
        if (footstepClips == null || footstepClips.Length == 0)
        {
            return -1;
        }

        // The integer Random.Range excludes its upper bound, so the index stays within the array.
        int rnd = Random.Range(0, footstepClips.Length);
        if (footstepClips.Length == 1)
        {
            lastFootstepIndex = rnd;
            return rnd;
        }

        int attempts = 0;
        // Rerolls to avoid repeating the last clip, capped at 10 tries; after that a repeat is
        // accepted, so the loop always ends.
        while (rnd == lastFootstepIndex && attempts < 10)
        {
            rnd = Random.Range(0, footstepClips.Length);
            attempts++;
        }
        lastFootstepIndex = rnd;
        return rnd;
    }

    /// <summary>
    /// Priority order: a pending blind chase freezes everything, blind chasing is handled on its
    /// own, then a lost follow or light target decays, then seeing the player wins over visible
    /// lights. With neither, the current state stays as it is, so Wandering, Idle and Dash persist.
    /// </summary>
    private void UpdateState()
    {
        if (isBlindChaseInitiating) return;

        bool canSeePlayer = vision != null && vision.CanSeePlayer();


        List<Transform> visibleLights = null;
        bool hasVisibleLights = false;
        // Lights are queried only when the player is unseen; visibleLights stays null otherwise
        // and is read only when hasVisibleLights is true.
        if (!canSeePlayer && vision != null)
        {
            visibleLights = vision.GetVisibleMovingLights();
            hasVisibleLights = visibleLights.Count > 0;
        }


        if (currentState == MonsterState.BlindChasing)
        {
            if (canSeePlayer)
            {
                if (currentState != MonsterState.Dash)
                {
                    currentState = MonsterState.FollowingPlayer;
                    currentTarget = player;
                }
                blindChaseTimer = 0f;
            }
            else
            {
                // The timer keeps running while the player is unseen; with the default 2 s the
                // monster then wanders around where it stands.
                blindChaseTimer += Time.deltaTime;
                currentTarget = player;
                if (blindChaseTimer >= blindChaseDuration)
                {
                    blindChaseTimer = 0f;
                    currentState = MonsterState.Wandering;
                    wanderCenter = transform.position;
                    wanderTarget = GetRandomReachablePoint();
                    isWanderWaiting = false;
                    currentTarget = null;
                }
            }
            return;
        }



        // The decay sits on top of IsTargetValid's own grace period. Following a player lost at t
        // = 0 stays valid until t = 4, then lostTargetTimer needs 4 more seconds, so wandering
        // starts about t = 8.
        if (currentState == MonsterState.FollowingPlayer || currentState == MonsterState.ChasingLight)
        {
            if (!IsTargetValid())
            {
                lostTargetTimer += Time.deltaTime;
                if (lostTargetTimer >= lostTargetFollowTime)
                {
                    currentState = MonsterState.Wandering;
                    wanderCenter = transform.position;
                    wanderTarget = GetRandomReachablePoint();
                    isWanderWaiting = false;
                    currentTarget = null;
                    lostTargetTimer = 0f;
                }
            }
            else
            {

                lostTargetTimer = 0f;
            }
        }


        if (canSeePlayer)
        {
            // During a dash only the sighting record is refreshed, so FinalizeDashState later sees
            // a recent sighting.
            if (currentState != MonsterState.Dash)
            {
                currentState = MonsterState.FollowingPlayer;
                currentTarget = player;
            }
            lastKnownTargetPosition = player.position;
            lastPlayerSeenTime = Time.time;
            lostTargetTimer = 0f;
            return;
        }

        if (hasVisibleLights)
        {
            if (currentState != MonsterState.Dash)
            {
                currentState = MonsterState.ChasingLight;
                Transform closest = null;
                float closestDist = float.MaxValue;
                // Picks the nearest light by straight-line distance; on a tie the earlier light in
                // the list is kept.
                foreach (var tLight in visibleLights)
                {
                    float d = Vector2.Distance(transform.position, tLight.position);
                    if (d < closestDist)
                    {
                        closestDist = d;
                        closest = tLight;
                    }
                }
                currentTarget = closest;
            }
            return;
        }


    }

    /// <summary>
    /// Following stays valid while the player is seen or was seen within lostTargetFollowTime.
    /// Light chasing stays valid only while that light is still in the visible moving lights.
    /// </summary>
    private bool IsTargetValid()
    {
        if (currentState == MonsterState.FollowingPlayer)
        {
            if (vision == null) return false;


            if (vision.CanSeePlayer())
                return true;


            return (Time.time - lastPlayerSeenTime) <= lostTargetFollowTime;
        }
        else if (currentState == MonsterState.ChasingLight)
        {

            if (currentTarget == null) return false;
            return vision.GetVisibleMovingLights().Contains(currentTarget);
        }

        // Every other state counts as invalid.
        return false;
    }

    private void MoveToTarget()
    {
        Vector2 targetPos;


        // The target falls back from the player transform to currentTarget and then to the last
        // known position.
        if (currentState == MonsterState.FollowingPlayer)
        {
            if (player != null)
            {
                targetPos = player.position;
            }
            else if (currentTarget != null)
            {
                targetPos = currentTarget.position;
            }
            else
            {
                targetPos = lastKnownTargetPosition;
            }
        }
        else // ChasingLight
        {
            if (currentTarget != null)
            {
                targetPos = currentTarget.position;
            }
            else
            {
                return;
            }
        }

        Vector2 dir = (targetPos - (Vector2)transform.position).normalized;
        // With defaults, chasing a light runs at 4 and following the player at 3.
        Vector2 desiredVelocity = dir * (currentState == MonsterState.ChasingLight ? chaseSpeed : moveSpeed);


        // dash?
        if (currentState == MonsterState.FollowingPlayer)
        {
            float distToPlayer = Vector2.Distance(transform.position, player.position);
            bool cooldownPassed = Time.time - lastDashTime >= dashCooldown;
            // Dashes when within dashDistance and dashCooldown has passed since the last dash
            // ended. StartCoroutine runs DashCoroutine up to its first yield at once, so on return
            // the state is already Dash and the velocity is cut to 20%.
            if (!isDashing && distToPlayer <= dashDistance && cooldownPassed)
            {
                StartCoroutine(DashCoroutine());
                return;
            }
        }
        Vector2 avoidance = ObstacleAvoidance(dir);
        // Avoidance has unit length or zero and is scaled by moveSpeed even when chasing. For
        // example, chase velocity (4, 0) plus avoidance (0, 1) * 3 gives (4, 3), speed 5.
        Vector2 finalVelocity = desiredVelocity + avoidance * moveSpeed;

        rb.linearVelocity = finalVelocity;
        // Turning happens only above speed 0.1, which avoids jitter from tiny velocities.
        if (finalVelocity.sqrMagnitude > 0.01f)
            RotateTowards(finalVelocity.normalized);
    }

    /// <summary>
    /// Heads straight for the player's current position whether or not it is seen, using the same
    /// avoidance as MoveToTarget.
    /// </summary>
    private void BlindChaseMove()
    {
        if (player == null)
        {
            // Switches to wandering but keeps the old wanderTarget.
            currentState = MonsterState.Wandering;
            wanderCenter = transform.position;
            return;
        }

        Vector2 dir = ((Vector2)player.position - (Vector2)transform.position).normalized;
        Vector2 desiredVelocity = dir * chaseSpeed;

        Vector2 avoidance = ObstacleAvoidance(dir);
        Vector2 finalVelocity = desiredVelocity + avoidance * chaseSpeed;

        rb.linearVelocity = finalVelocity;
        if (finalVelocity.sqrMagnitude > 0.01f)
            RotateTowards(finalVelocity.normalized);
    }

    private Vector2 ObstacleAvoidance(Vector2 desiredDirection)
    {
        Vector2 avoidanceForce = Vector2.zero;
        Vector2 origin = transform.position;

        float angleStep = 30f;
        float maxAngle = 60f;
        // ceil(60 / 30) * 2 + 1 = 5 rays, at -60, -30, 0, 30 and 60 degrees from the desired
        // direction.
        int rays = Mathf.CeilToInt(maxAngle / angleStep) * 2 + 1;

        for (int i = 0; i < rays; i++)
        {
            float angle = -maxAngle + i * angleStep;
            Vector2 dir = Quaternion.Euler(0f, 0f, angle) * desiredDirection;

            RaycastHit2D hit = Physics2D.Raycast(origin, dir, avoidRayLength, obstacleLayer);
            if (hit.collider != null)
            {
                // Perpendicular turns the ray 90 degrees counter-clockwise, so every hit pushes to
                // the left of the ray that hit.
                Vector2 avoidanceDir = Vector2.Perpendicular(dir).normalized;
                // Closer hits weigh more: a hit at 0.3 of the 1.5 ray length gives 0.8, and a hit
                // at full length gives 0.
                float weight = 1f - (hit.distance / avoidRayLength);
                avoidanceForce += avoidanceDir * weight;
            }
        }

        // Only the direction is returned; with no hits the zero vector stays zero, and opposite
        // pushes can cancel out.
        return avoidanceForce.normalized;
    }

    private void RotateTowards(Vector2 direction)
    {
        if (direction.sqrMagnitude < 0.0001f)
            return;

        float targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        float currentAngle = transform.eulerAngles.z;
        // The turn is limited per call: 130 degrees per second over a 0.02 s step allows 2.6
        // degrees.
        float maxDelta = turnSpeed * Time.deltaTime;
        // MoveTowardsAngle takes the shorter way round, across the 0/360 wrap.
        float angle = Mathf.MoveTowardsAngle(currentAngle, targetAngle, maxDelta);
        transform.rotation = Quaternion.Euler(0f, 0f, angle);
    }

    private void WanderMove()
    {
        // 1. Центр блуждания плавно возвращается к точке спавна
        wanderCenter = Vector2.MoveTowards(wanderCenter, spawnPoint, wanderCenterReturnSpeed * Time.deltaTime);

        // 3. Остановка у цели
        float distToTarget = Vector2.Distance(transform.position, wanderTarget);
        // Within 0.2 of the target, the first step stops the monster and starts the wait. Later
        // steps count up to wanderStopWaitTime and then pick a new target.
        if (distToTarget <= 0.2f)
        {
            if (!isWanderWaiting)
            {
                isWanderWaiting = true;
                wanderStopTimer = 0f;
                rb.linearVelocity = Vector2.zero;

            }
            else
            {
                // Ждём wanderStopWaitTime
                wanderStopTimer += Time.deltaTime;
                rb.linearVelocity = Vector2.zero;
                if (wanderStopTimer >= wanderStopWaitTime)
                {
                    isWanderWaiting = false;
                    wanderStopTimer = 0f;
                    wanderTarget = GetRandomReachablePoint();
                }
            }
            return; // На время ожидания цели не двигаемся!
        }
        else if (isWanderWaiting)
        {

            // Pushed off the target during the wait, the monster drops the wait and walks back.
            isWanderWaiting = false;
            wanderStopTimer = 0f;
        }

        // 4. Плавный поворот+движение
        Vector2 dir = (wanderTarget - (Vector2)transform.position).normalized;
        // The wander pace comes from wanderSpeed, and avoidance is scaled by it as well.
        Vector2 desiredVelocity = dir * wanderSpeed;
        Vector2 avoidance = ObstacleAvoidance(dir);
        Vector2 finalVelocity = desiredVelocity + avoidance * wanderSpeed;

        rb.linearVelocity = finalVelocity;

        // Плавный поворот
        if (finalVelocity.sqrMagnitude > 0.01f)
            RotateTowards(finalVelocity.normalized);

        // 5. Финиш в Idle *только* если цель достигнута (и wait не в процессе)
        if (Vector2.Distance(transform.position, wanderTarget) <= 0.1f && wanderTarget == (Vector2)transform.position)
        {
            currentState = MonsterState.Idle;
            rb.linearVelocity = Vector2.zero;
        }
    }

    private IEnumerator WanderTargetCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(wanderTargetChangeInterval);
        }
    }

    /// <summary>
    /// Searches in three stages: random points in the wander circle, then a ring sweep outward from
    /// the centre, then the centre itself. If none is free, it returns the current position.
    /// </summary>
    private Vector2 GetRandomReachablePoint()
    {
        float agentRadius = 0.2f;
        // With the default radius 2, this is about 0.77; only the random stage skips candidates
        // this close to the monster.
        float tooCloseRadius = wanderRadius / 2.6f;
        int accessibilityTestSteps = 12;
        int maxCandidateAngle = 24;

        // 1. Попытка найти цель случайно в круге
        for (int i = 0; i < 60; i++)
        {
            Vector2 candidate = wanderCenter + Random.insideUnitCircle * wanderRadius;
            if (Vector2.Distance(transform.position, candidate) < tooCloseRadius)
                continue;
            // A candidate is accepted only if no obstacle collider overlaps a 0.2 circle around
            // it.
            if (Physics2D.OverlapCircle(candidate, agentRadius, obstacleLayer) == null)
                return candidate;
        }

        // 2. FALLBACK: Равномерный радиальный поиск
        for (int stepIndex = 1; stepIndex <= accessibilityTestSteps; stepIndex++)
        {
            // Sweeps 12 rings from radius 2/12 out to 2 with defaults, each with 24 points 15
            // degrees apart, nearest rings first.
            float currentRadius = wanderRadius * stepIndex / accessibilityTestSteps;
            for (int j = 0; j < maxCandidateAngle; j++)
            {
                float angle = j * Mathf.PI * 2f / maxCandidateAngle;
                Vector2 candidate = wanderCenter + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * currentRadius;
                if (Physics2D.OverlapCircle(candidate, agentRadius, obstacleLayer) == null)
                    return candidate;
            }
        }

        // 3. Последняя попытка — если wanderCenter свободен, используем его
        if (Physics2D.OverlapCircle(wanderCenter, agentRadius, obstacleLayer) == null)
            return wanderCenter;

        // если даже центр вокруг стен — stay
        return transform.position;
    }

    /// <summary>
    /// Phases are windup for dashDelay, a burst of dashDuration at dashSpeed in a direction fixed
    /// at the end of the windup, and a post-dash turn that DashMove ends through FinalizeDashState.
    /// </summary>
    private IEnumerator DashCoroutine()
    {
        if (isDashing) yield break;

        isDashing = true;
        isPreDash = true;
        preDashTimer = 0f;
        // Dash is set before the first yield, so UpdateState no longer switches state on its own.
        currentState = MonsterState.Dash;
        currentTarget = player;

        if (dashClip != null && audioSource != null)
        {
            audioSource.PlayOneShot(dashClip, dashVolume * (SoundManager.Instance != null ? SoundManager.Instance.masterVolume : 1f));
        }

        // Предрывок: немного притормаживаем
        rb.linearVelocity *= 0.2f;

        // Пауза/притормаживание перед рывком (погружение)
        while (preDashTimer < dashDelay)
        {
            // Resumes once per frame, so the timer uses frame time while DashMove in FixedUpdate
            // overrides the reduced velocity with its slow approach.
            preDashTimer += Time.deltaTime;
            yield return null;
        }

        isPreDash = false;
        // The direction is taken once here and is not changed during the burst, even if the player
        // moves.
        dashDirection = (player.position - transform.position).normalized;
        dashTimer = 0f;

        // РЫВОК ставим как отдельную фазу
        while (dashTimer < dashDuration)
        {
            // The velocity is written again every frame so that collisions or drag cannot slow the
            // burst; DashMove only turns the body.
            rb.linearVelocity = dashDirection * dashSpeed;
            dashTimer += Time.deltaTime;
            // Оставляем направление (доворота во время рывка НЕТ)
            yield return null;
        }

        isDashing = false;
        isPreDash = false;

        // Постдоворот
        isPostDash = true;
        postDashTimer = 0f;
        // The cooldown runs from the end of the burst, so with defaults the next dash can come 0.6
        // s after it.
        lastDashTime = Time.time;
    }

    /// <summary>
    /// Waits blindChaseDelay, then switches to BlindChasing; the flag keeps a second contact from
    /// starting another wait.
    /// </summary>
    private IEnumerator BlindChaseStartCoroutine()
    {
        if (isBlindChaseInitiating) yield break;

        isBlindChaseInitiating = true;

        yield return new WaitForSeconds(blindChaseDelay);

        isBlindChaseInitiating = false;

        // If the player has gone after the wait, the state set on contact is left unchanged.
        if (player == null)
            yield break;

        currentState = MonsterState.BlindChasing;
        currentTarget = player;
        blindChaseTimer = 0f;
    }

    /// <summary>
    /// The flags are checked in this order. The windup creeps toward the player at half moveSpeed,
    /// the burst only turns, and the post-dash phase creeps while turning until it hands control to
    /// FinalizeDashState.
    /// </summary>
    private void DashMove()
    {
        // если ещё не рывок, а предрывок — медленно разворачиваемся в сторону игрока
        if (isPreDash && player != null)
        {
            Vector2 dirToPlayer = ((Vector2)player.position - (Vector2)transform.position).normalized;
            rb.linearVelocity = dirToPlayer * (moveSpeed * 0.5f); // небольшой "шарк" к игроку
            RotateTowards(dirToPlayer);
            return;
        }
        // Сам рывок: скорость задаёт корутина, здесь только поворот
        if (isDashing)
        {
            RotateTowards(dashDirection);
            return;
        }

        // Постдоворот
        if (isPostDash)
        {
            if (player != null)
            {
                Vector2 dirToPlayer = ((Vector2)player.position - (Vector2)transform.position).normalized;
                rb.linearVelocity = dirToPlayer * (moveSpeed * 0.5f); // "вползать" в сторону игрока
                RotateTowards(dirToPlayer);
            }
            else
            {
                rb.linearVelocity = Vector2.zero; // стек, если вдруг нет игрока
            }
            postDashTimer += Time.deltaTime;
            if (player != null)
            {
                // DeltaAngle gives the signed shortest difference in -180 to 180, so the absolute
                // value is the facing error in degrees.
                float angleToPlayer = Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.z,
                    Mathf.Atan2(player.position.y - transform.position.y, player.position.x - transform.position.x) * Mathf.Rad2Deg));
                // Ends at 0.25 s or within 5 degrees. At 2.6 degrees per 0.02 s step, only about
                // 32 degrees can be turned in 0.25 s, so larger errors end on the timer.
                if (postDashTimer >= postDashRotateTime || angleToPlayer < 5f)
                {
                    isPostDash = false;
                    FinalizeDashState();
                }
            }
            else if (postDashTimer >= postDashRotateTime)
            {
                isPostDash = false;
                FinalizeDashState();
            }
            return;
        }


    }

    private void UpdateSoundVolume()
    {
        if (player == null) return;

        float distance = Vector2.Distance(transform.position, player.position);
        // Интерполируем громкость: между soundMinDistance и soundMaxDistance
        float volume = Mathf.Clamp01(1f - (distance - soundMinDistance) / (soundMaxDistance - soundMinDistance));
        // This scales every clip played through audioSource, including the dash clip.
        audioSource.volume = volume;
    }


    /// <summary>
    /// Chooses what follows a dash: follow a seen player, keep following on a recent sighting, or
    /// wander around the current position.
    /// </summary>
    private void FinalizeDashState()
    {
        if (vision != null && vision.CanSeePlayer())
        {
            currentState = MonsterState.FollowingPlayer;
            currentTarget = player;
            lastKnownTargetPosition = player.position; // обновить, если игрок найден в рывке
            lastPlayerSeenTime = Time.time;           // сбросить таймер отсутствия игрока
        }
        else if (Time.time - lastPlayerSeenTime <= lostTargetFollowTime)
        {
            // игрок недавно был виден, обнуляем target чтобы MoveToTarget() продолжал по последней позиции
            currentState = MonsterState.FollowingPlayer;
            currentTarget = null;
            // lastPlayerSeenTime остается последним моментом, где виден игрок
        }
        else
        {
            currentState = MonsterState.Wandering;
            wanderCenter = transform.position;
            wanderTarget = GetRandomReachablePoint();
            isWanderWaiting = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {

        // Contact with the player has two outcomes: off-light it starts the delayed blind chase,
        // otherwise it ends the game.
        if (collision.gameObject.CompareTag("Player"))
        {
            if (!LightingManager.IsPositionInLight(collision.transform.position))
            {


                if (currentState != MonsterState.BlindChasing && !isBlindChaseInitiating)
                {
                    // The coroutine sets the flag before its first wait, so UpdateState freezes at
                    // once.
                    // Idle has no movement case, so the monster holds its last velocity during the
                    // delay.
                    currentState = MonsterState.Idle;
                    StartCoroutine(BlindChaseStartCoroutine());
                }
                // Returning here means contact in the dark never reaches GameOver.
                return;
            }


            // Requires a GameManager in the scene, since Instance is used without a null check.
            GameManager.Instance.GameOver();
        }

    }



    private void OnDrawGizmosSelected()
    {
        // vision is assigned only in Start, so these gizmos appear in Play mode after Start has
        // run.
        if (vision != null && vision.visionOrigin != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(spawnPoint, 0.2f);          // Точка спавна
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(wanderCenter, wanderRadius); // Radius блуждания
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(wanderTarget, 0.2f);        // Текущая цель блуждания
        }
    }
}
