/*
 * Plays a clip whose volume rises as the player approaches, from silent at maxDistance to
 * maxVolume at minDistance, scaled by SoundManager's master volume. Update recomputes the volume
 * every frame and then runs one of two modes. In periodic mode a coroutine fires one-shot plays at
 * random intervals while the player is in range. In continuous mode the looping clip plays either
 * always or only while audible. Without a player, or with usePlayerDistance off, the volume stays
 * at maxVolume.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class ProximityAudioSource : MonoBehaviour
{
    [Header("Proximity Settings")]
    public float maxDistance = 8f;
    public float minDistance = 1f;
    [Range(0, 1)]
    public float maxVolume = 1f;

    [Header("Audio Settings")]
    public AudioClip clip;
    public bool loop = true;
    public bool playOnStart = true;

    [Header("Behavior")]
    public bool usePlayerDistance = true;

    [Header("Periodic Playback (Pork)")]
    public bool periodic = false;                 // Toggle mode periodik
    public bool onlyBetweenMinMax = true; // hanya bunyi antara minDistance & maxDistance
    public float minPeriod = 2f;           // minimal waktu antar bunyi
    public float maxPeriod = 4f;
    private AudioSource source;
    private Transform player;
    /// <summary>
    /// Non-null only while the periodic coroutine runs; both Update and the coroutine clear it, and
    /// while it is set a second coroutine cannot start.
    /// </summary>
    private Coroutine periodicCoroutine;

    void Awake()
    {
        source = GetComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = clip;
        source.loop = loop;
        source.spatialBlend = 0f; // 2D sound
        // Starts silent so nothing is heard before the first Update sets the distance-based
        // volume.
        source.volume = 0f;
    }

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player")?.transform;

        if (playOnStart && clip != null && source != null && !source.isPlaying)
        {
            source.Play();
        }
    }

    void Update()
    {
        if (!usePlayerDistance || player == null)
        {
            source.volume = maxVolume * (SoundManager.Instance != null ? SoundManager.Instance.masterVolume : 1f);
            return;
        }

        float dist = Vector2.Distance(transform.position, player.position);
        float targetVol = 0f;

        // hitung volume berdasarkan jarak
        if (dist <= maxDistance)
        {
            // With defaults (8 and 1): at 8 units the volume is 0, at 4.5 it is half of maxVolume,
            // and at 1 unit or closer it is maxVolume.
            targetVol = Mathf.Clamp01(Mathf.InverseLerp(maxDistance, minDistance, dist)) * maxVolume;
        }

        // faktor tambahan dari SoundManager (jika ada)
        if (SoundManager.Instance != null)
            targetVol *= SoundManager.Instance.masterVolume;

        source.volume = targetVol;

        // Derived from the final volume, so a master volume of zero also counts as out of range.
        bool playerInRange = targetVol > 0.001f;

        // =====================================
        // 🚪 Mode Periodik (buka-tutup pintu)
        // =====================================
        if (periodic)
        {


            if (playerInRange && periodicCoroutine == null)
            {
                periodicCoroutine = StartCoroutine(PeriodicPlayback());
            }
            else if (!playerInRange && periodicCoroutine != null)
            {
                StopCoroutine(periodicCoroutine);
                periodicCoroutine = null;

                // berhentikan suara langsung jika keluar dari zona
                if (!onlyBetweenMinMax && source.isPlaying)
                    source.Stop();
            }

            // Skips the continuous-mode handling below while periodic mode is on.
            return; // abaikan mode looping jika periodic aktif
        }

        // =====================================
        // 🎵 Mode Normal (loop terus-menerus)
        // =====================================
        if (onlyBetweenMinMax)
        {
            // bunyikan hanya jika dalam jarak min-max
            if (playerInRange)
            {
                if (!source.isPlaying)
                    source.Play();
            }
            else //jeda
            {
                // Pausing rather than stopping lets a looping clip resume where it left off when
                // the player returns.
                if (source.isPlaying)
                    source.Pause();
            }
        }
        else
        {
            // loop terus-menerus selama clip ada, walau volume nol
            if (clip != null && !source.isPlaying)
                source.Play();
        }
    }

    // 🔁 Coroutine bunyi berkala dalam radius
    private IEnumerator PeriodicPlayback()
    {
        // The first play is delayed by a random period, so entering range is not marked by an
        // instant sound.
        yield return new WaitForSeconds(Random.Range(minPeriod, maxPeriod));

        // Each pass stops once the player is missing or beyond maxDistance, and the field is then
        // cleared so Update can start a fresh coroutine on the next entry.
        while (true)
        {
            // cek apakah pemain masih di dalam jarak
            if (player == null || Vector2.Distance(transform.position, player.position) > maxDistance)
                break;

            // PlayOneShot's scale of 1 is multiplied by the source volume, so one-shots follow the
            // same distance fade.
            if (clip != null)
                source.PlayOneShot(clip, 1f);

            float waitTime = Random.Range(minPeriod, maxPeriod);
            yield return new WaitForSeconds(waitTime);
        }

        periodicCoroutine = null;
    }

    public void SetMasterVolume(float masterVol)
    {
        // Scales the volume currently set; Update recomputes the volume from distance and master
        // volume each frame.
        if (SoundManager.Instance != null)
            source.volume *= Mathf.Clamp01(masterVol);
    }

    public void SetClip(AudioClip newClip)
    {
        clip = newClip;
        source.clip = newClip;
        // Changing the clip restarts playback only when the source is not playing and playOnStart
        // is set.
        if (playOnStart && !source.isPlaying)
            source.Play();
    }
}
