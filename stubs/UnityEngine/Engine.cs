// Stand-in for Unity (UnityEngine core): the player loop, time, the screen, the camera, the
// animator's parameters and the console. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>
    /// The host's side: Frame advances the game as Unity's player loop would, Reset starts afresh.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static Action sceneToLoad;
        internal static int frame;
        private static int fixedSteps;

        /// <summary>
        /// Each frame is 1/60 s: input, pending Starts, FixedUpdate and the physics step at each
        /// 0.02 s, Update, coroutines and invokes, LateUpdate, then destruction and a scene load.
        /// </summary>
        public static void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                frame++;
                float now = frame / 60f;
                Time.time = now;
                InputAction.UpdateAll();
                Call(null);
                while ((fixedSteps + 1) * Time.fixedDeltaTime <= now + 1e-5f)
                {
                    fixedSteps++;
                    Time.time = fixedSteps * Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Call("FixedUpdate");
                    Physics2D.Simulate();
                }
                Time.time = now;
                Time.deltaTime = 1f / 60f;
                Call("Update");
                foreach (var coroutine in coroutines.ToArray())
                {
                    if (coroutine.owner == null)
                        coroutine.done = true;
                    else if (coroutine.Due)
                        coroutine.Step();
                }
                coroutines.RemoveAll(c => c.done);
                Call("LateUpdate");
                DestroyQueued();
                if (sceneToLoad != null)
                {
                    var build = sceneToLoad;
                    sceneToLoad = null;
                    destroyQueue.AddRange(objects.Where(o => !o.keep));
                    DestroyQueued();
                    build();
                }
            }
        }

        /// <summary>
        /// The host's view of the scene: every object, active or not, in the order it was made.
        /// </summary>
        public static GameObject[] Objects() => objects.ToArray();

        /// <summary>
        /// Unloads everything, kept objects too, and sets time and input back to the start.
        /// </summary>
        public static void Reset()
        {
            destroyQueue.AddRange(objects);
            DestroyQueued();
            coroutines.Clear();
            sceneToLoad = null;
            frame = fixedSteps = 0;
            Time.time = 0f;
            InputAction.enabledActions.Clear();
            Keyboard.current = new Keyboard();
            Mouse.current = new Mouse();
        }

        /// <summary>
        /// Starts each script that hasn't started, then sends it the message.
        /// </summary>
        private static void Call(string message)
        {
            foreach (var behaviour in Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
            {
                if (!behaviour.enabled || !behaviour.gameObject.activeSelf)
                    continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
                if (message != null)
                    behaviour.Send(message);
            }
        }

        private static void DestroyQueued()
        {
            foreach (var obj in destroyQueue.ToArray())
            {
                if (obj is GameObject gameObject)
                {
                    foreach (var component in gameObject.components.ToArray())
                        Remove(component);
                    objects.Remove(gameObject);
                }
                else
                {
                    Remove((Component)obj);
                }
                obj.destroyed = true;
            }
            destroyQueue.Clear();
        }

        private static void Remove(Component component)
        {
            if (component is MonoBehaviour behaviour && !component.destroyed)
            {
                if (behaviour.enabled && component.gameObject.activeSelf)
                    behaviour.Send("OnDisable");
                if (behaviour.awake)
                    behaviour.Send("OnDestroy");
            }
            component.gameObject.components.Remove(component);
            component.destroyed = true;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        /// <summary>
        /// The frame's step, or the fixed step inside FixedUpdate.
        /// </summary>
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; } = true;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>
    /// Editor drawing: nothing is drawn.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * MathF.Sqrt(Range(0f, 1f));
            }
        }
    }

    /// <summary>
    /// An orthographic camera looking down the z axis.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * unitsPerPixel, p.y + (position.y - Screen.height / 2f) * unitsPerPixel, p.z + position.z);
        }
    }

    /// <summary>
    /// Holds the parameters the scripts set; no animation plays.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var value) && (bool)value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var value) ? (float)value : 0f;
    }
}
