/*
 * Keeps one persistent sound manager that plays a looping 2D ambient clip and holds the master
 * volume that other audio components multiply into their own volume. Awake enforces a single
 * instance and builds the ambient AudioSource. Each frame the ambient volume is set to
 * ambientVolume times masterVolume, so changes from the inspector or from the setter methods take
 * effect.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    [Header("Ambient Settings")]
    public AudioClip ambientClip;
    [Range(0f, 1f)]
    public float ambientVolume = 0.5f;
    public bool playOnStart = true;
    public bool loopAmbient = true;

    [Header("Global Volume")]
    [Range(0f, 1f)]
    public float masterVolume = 1f;

    private AudioSource ambientSource;

    private void Awake()
    {
        // Singleton pattern
        if (Instance != null && Instance != this)
        {
            // A second manager, such as one loaded with a later scene, removes itself so the first
            // keeps playing.
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // Survives scene loads so ambient playback and the master volume carry across scenes.
        DontDestroyOnLoad(gameObject);

        // Setup ambient source
        ambientSource = gameObject.AddComponent<AudioSource>();
        ambientSource.loop = loopAmbient;
        ambientSource.playOnAwake = false;
        ambientSource.clip = ambientClip;
        ambientSource.volume = ambientVolume * masterVolume;
        ambientSource.spatialBlend = 0f; // 2D ambient sound

        if (playOnStart && ambientClip != null)
            ambientSource.Play();
    }

    private void Update()
    {
        // update volume secara global kalau berubah saat runtime
        if (ambientSource != null)
            ambientSource.volume = ambientVolume * masterVolume;
    }

    // =====================
    // 🔊 Ambient Methods
    // =====================
    public void PlayAmbient(AudioClip clip, float volume = 1f)
    {
        if (ambientSource == null)
            return;

        ambientSource.clip = clip;
        // The clamped value replaces ambientVolume, so later Update calls keep using it.
        ambientVolume = Mathf.Clamp01(volume);
        ambientSource.volume = ambientVolume * masterVolume;
        ambientSource.Play();
    }

    public void StopAmbient()
    {
        if (ambientSource == null)
            return;

        ambientSource.Stop();
    }

    public void SetMasterVolume(float volume)
    {
        masterVolume = Mathf.Clamp01(volume);
        if (ambientSource != null)
            ambientSource.volume = ambientVolume * masterVolume;
    }
}
