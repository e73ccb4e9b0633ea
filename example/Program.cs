// The start: does Unity's part for the scripts in src/ on the stand-in in stubs/. It builds the
// Menu and Game scenes in code, as scene files would, and turns typed lines into a person's input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scenes
{
    /// <summary>
    /// Walls are put on this layer, and the masks given to MonsterVision and MonsterController
    /// below are 1 &lt;&lt; 6 = 64, the bit for this layer alone.
    /// </summary>
    public const int WallLayer = 6;

    public static void Register()
    {
        // Pairs each scene name with the method that builds it; Main then calls Menu itself for
        // the first scene.
        SceneManager.AddToBuildSettings("Menu", Menu);
        SceneManager.AddToBuildSettings("Game", Game);
    }

    public static void Menu()
    {
        // Menu is made first so that Activate at the end wakes every object this method makes, in
        // the order they were made.
        var menu = Make("Menu");
        menu.AddComponent<MenuManager>();
        var settings = Make("Settings").AddComponent<SettingsManager>();
        // The mixer exposes only "masterVolume", starting at 0; the volume command reads this
        // parameter back after AudioVolume runs.
        settings.am = new AudioMixer("masterVolume");
        var slider = Make("Volume Slider").AddComponent<Slider>();
        // The slider starts at full volume, 1, while its object is still inactive.
        slider.value = 1f;
        // Set goes through reflection, so a misspelled field name makes GetField return null and
        // this call throw NullReferenceException.
        Set(settings, "slider", slider);
        Make("SoundManager").AddComponent<SoundManager>().ambientClip = AudioClip.Create("ambient");
        Activate(menu);
    }

    /// <summary>
    /// The player starts behind a wall from the monster, and must walk out from behind it to be seen.
    /// </summary>
    public static void Game()
    {
        // The player is made first, so Activate(player) at the end reaches every object in this
        // scene; objects that were already in the list, such as any that outlived the scene load,
        // are left as they are.
        var player = Make("Player");
        player.tag = "Player";
        player.AddComponent<CircleCollider2D>();
        var movement = player.AddComponent<PlayerMovement>();
        Set(movement, "animator", player.AddComponent<Animator>());
        movement.footstepClips = new[] { AudioClip.Create("player step 1"), AudioClip.Create("player step 2") };
        // Unity enables the project-wide actions itself.
        var actions = new InputSystem_Actions();
        actions.Player.ToggleLight.Enable();
        // The reference wraps the action enabled just above, which InputAction.UpdateAll compares
        // against the F key once a frame.
        Set(player.AddComponent<PlayerGlowLight2>(), "toggleLightAction", InputActionReference.Create(actions.Player.ToggleLight));

        var camera = Make("Main Camera");
        camera.tag = "MainCamera";
        // A z of -10 keeps the camera off the z 0 plane the scene lies in; with x and y at 0 and
        // orthographic size 5, screen pixel (960, 540) maps to the origin.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<CameraFollow>();

        var flashlight = Make("Flashlight");
        flashlight.transform.SetParent(player.transform);
        flashlight.AddComponent<PlayerFOVLight>();

        var monster = Make("Monster", 12f, 0f);
        // Euler(0, 0, 180) turns the monster's local +x axis to point along -x, toward the player
        // at the origin.
        monster.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
        monster.AddComponent<Rigidbody2D>();
        monster.AddComponent<CircleCollider2D>();
        var vision = monster.AddComponent<MonsterVision>();
        vision.visionOrigin = monster.transform;
        vision.obstacleMask = 1 << WallLayer;
        var controller = monster.AddComponent<MonsterController>();
        controller.animator = monster.AddComponent<Animator>();
        controller.obstacleLayer = 1 << WallLayer;
        controller.footstepClips = new[] { AudioClip.Create("monster step 1"), AudioClip.Create("monster step 2") };
        controller.dashClip = AudioClip.Create("dash");
        controller.porkClip = AudioClip.Create("pork");

        // Spans x 8.5 to 9.5 and y -1 to 1, across the straight line from the monster at (12, 0)
        // to the player at (0, 0).
        Wall(9f, 0f, 1f, 2f);
        // The two long walls each span x -4 to 16, one at y 7 and one at y -7, closing the area
        // above and below.
        Wall(6f, 7f, 20f, 1f);
        Wall(6f, -7f, 20f, 1f);

        // The door is 5 units from the player's start, the square root of 4² + 3², which is beyond
        // the maxDistance of 4 set below.
        var door = Make("Door", 4f, 3f).AddComponent<ProximityAudioSource>();
        door.clip = AudioClip.Create("door creak");
        door.periodic = true;
        door.loop = false;
        door.playOnStart = false;
        door.maxDistance = 4f;

        Make("LightingManager").AddComponent<LightingManager>();
        Make("GameManager").AddComponent<GameManager>();
        Activate(player);
    }

    private static void Wall(float x, float y, float width, float height)
    {
        var wall = Make("Wall", x, y);
        // Setting the layer is what puts the wall into the 1 << WallLayer masks given to the
        // monster.
        wall.layer = WallLayer;
        wall.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
    }

    /// <summary>
    /// Made inactive, so that its scripts wake only once the scene has set their fields.
    /// </summary>
    private static GameObject Make(string name, float x = 0f, float y = 0f)
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        // Every made object lies at z 0; only the camera is moved off that plane afterwards.
        gameObject.transform.position = new Vector3(x, y, 0f);
        return gameObject;
    }

    /// <summary>
    /// Activates the scene's objects in the order they were made, from the first one on.
    /// </summary>
    private static void Activate(GameObject first)
    {
        // Engine.Objects returns a copy, so objects made while these wake are not activated here;
        // if first is not in the scene, SkipWhile leaves nothing and no object is activated.
        foreach (var gameObject in Engine.Objects().SkipWhile(o => o != first).ToList())
            gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets a serialized field, private or public, as Unity's scene loading does.
    /// </summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}

public static class Program
{
    private const string Help = "commands: play, exit, fullscreen, volume V, press K, release K (K: w a s d f), mouse X Y, right down, right up, run N, status";

    public static void Main()
    {
        // With the invariant culture, "volume 0.5" parses with a dot on any machine, and the float
        // replies print with a dot.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        bool quit = false;
        // Application.Quit raises quitting, which stops the loop before the next line is read; the
        // loop also ends when input runs out.
        Application.quitting += () => quit = true;
        Scenes.Register();
        Scenes.Menu();
        Console.WriteLine("Menu scene. " + Help);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
            Console.WriteLine(Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
    }

    private static string Command(string[] words)
    {
        // A blank line splits into no words, so FirstOrDefault gives null and the default case
        // returns Help.
        switch (words.FirstOrDefault())
        {
            case "play":
                return With<MenuManager>(menu =>
                {
                    menu.PlayPressed();
                    // A scene load asked for during the call runs at the end of Engine.Frame,
                    // after LateUpdate, so one frame is run before the new scene's names are
                    // listed.
                    Engine.Frame();
                    return "scene: " + string.Join(", ", Engine.Objects().Select(o => o.name));
                });
            case "exit":
                return With<MenuManager>(menu =>
                {
                    menu.ExitPressed();
                    return "quitting";
                });
            case "fullscreen":
                return With<SettingsManager>(settings =>
                {
                    settings.FullScreenToggle();
                    return $"Screen.fullScreen: {Screen.fullScreen}";
                });
            // A missing or unparsable number fails the guard and falls through to default, which
            // returns Help.
            case "volume" when words.Length == 2 && float.TryParse(words[1], out float volume):
                return With<SettingsManager>(settings =>
                {
                    // The first slider found gets the value before AudioVolume runs.
                    Object.FindObjectsByType<Slider>(FindObjectsSortMode.None)[0].value = volume;
                    settings.AudioVolume();
                    settings.am.GetFloat("masterVolume", out float decibels);
                    // With no SoundManager, the null-conditional leaves the second value empty.
                    return $"masterVolume: {decibels} dB, master volume: {SoundManager.Instance?.masterVolume}";
                });
            case "press" when words.Length == 2:
            case "release" when words.Length == 2:
                // The keyboard makes a control for any name on first use, so unbound keys are
                // accepted; actions compare keys only in the next frame's InputAction.UpdateAll,
                // so a press changes nothing until a run.
                Keyboard.current[words[1]].isPressed = words[0] == "press";
                return $"{words[1]} {(words[0] == "press" ? "down" : "up")}";
            case "mouse" when words.Length == 3 && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y):
                // Screen pixels count from the bottom left: for a camera at (0, 0) with
                // orthographic size 5, one pixel is 10/1080 units, so "mouse 1500 540" points at
                // world x (1500 - 960) × 10/1080 = 5.
                Mouse.current.position.value = new Vector2(x, y);
                return $"cursor at {x}, {y}";
            case "right" when words.Length == 2 && (words[1] == "down" || words[1] == "up"):
                Mouse.current.rightButton.isPressed = words[1] == "down";
                return "right button " + words[1];
            // "run" alone runs one frame; 60 frames advance Time.time by 1 s, and a negative count
            // parses but runs no frame.
            case "run" when words.Length < 3 && int.TryParse(words.ElementAtOrDefault(1) ?? "1", out int frames):
                Engine.Frame(frames);
                return $"time: {Time.time:0.00} s";
            case "status":
                return string.Join("\n", Engine.Objects().Select(Describe));
            default:
                return Help;
        }
    }

    private static string With<T>(Func<T, string> use) where T : Object
    {
        // The first match found is used; when none is found, the message is returned and use is
        // never called.
        var target = Object.FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
        return target != null ? use(target) : $"there is no {typeof(T).Name} in this scene";
    }

    private static string Describe(GameObject o)
    {
        // eulerAngles gives 0..360, so the monster turned by Euler(0, 0, 180) shows 180 rather
        // than -180.
        string line = $"{o.name}: position {(Vector2)o.transform.position}, z rotation {o.transform.eulerAngles.z:0}";
        var body = o.GetComponent<Rigidbody2D>();
        if (body != null)
            line += $", velocity {body.linearVelocity}";
        var light = o.GetComponent<Light2D>();
        if (light != null)
            line += light.enabled ? ", light on" : ", light off";
        foreach (var source in o.GetComponents<AudioSource>())
            line += $", sound {source.clip?.name ?? "-"} at volume {source.volume:0.##}{(source.isPlaying ? " playing" : "")}";
        var animator = o.GetComponent<Animator>();
        if (animator != null)
            line += $", IsMoving {animator.GetBool("IsMoving")}, MoveSpeed {animator.GetFloat("MoveSpeed"):0.##}";
        return line;
    }
}
