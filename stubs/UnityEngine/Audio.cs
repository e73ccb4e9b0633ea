// Stand-in for Unity (UnityEngine audio and UnityEngine.Audio's mixer): nothing is heard. Each Play,
// PlayOneShot, Pause and Stop prints a line with the object, the clip and the volume it would have.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A placeholder: a name and no samples.
    /// </summary>
    public class AudioClip : Object
    {
        public static AudioClip Create(string name) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        private float sourceVolume = 1f;

        public AudioClip clip { get; set; }
        public float volume { get => sourceVolume; set => sourceVolume = Mathf.Clamp01(value); }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public float spatialBlend { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Print("Play", clip, volume);
        }

        public void Pause()
        {
            isPlaying = false;
            Print("Pause", clip, volume);
        }

        public void Stop()
        {
            isPlaying = false;
            Print("Stop", clip, volume);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale) => Print("PlayOneShot", clip, volume * volumeScale);

        private void Print(string what, AudioClip clip, float heard) => Console.WriteLine($"[sound] {gameObject.name}: {what} {clip?.name} at volume {heard:0.##}");
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// The host's part: a mixer with these parameters exposed, each at 0.
        /// </summary>
        public AudioMixer(params string[] exposedParameters)
        {
            foreach (var name in exposedParameters)
                parameters[name] = 0f;
        }

        /// <summary>
        /// False, and nothing set, for a name that is not exposed.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            if (!parameters.ContainsKey(name))
                return false;
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
