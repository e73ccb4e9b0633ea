/*
 * Plays the game scene by keyboard and mouse to check the player's walk, turning, steps and
 * lights, the camera that follows it, and the door's distance-scaled sound.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using Xunit;

public class PlayerTests : SceneTest
{
    [Fact]
    public void HoldingDMovesThePlayerRightTurnsItAnimatesItAndStepsAndTheRightButtonTurnsItToTheCursor()
    {
        StartGame();
        SoundManager.Instance.SetMasterVolume(0.5f);
        var player = Named("Player");
        Key("d", true);
        string log = Run(60);
        // 60 frames make one second, and 5 units a second from x 0 end at x 5, checked to 2
        // decimals.
        Assert.Equal(5f, player.transform.position.x, 2);
        // Facing right reads 270 because eulerAngles gives z in 0..360, not -90.
        Assert.Equal(270f, player.transform.eulerAngles.z, 1);
        var animator = player.GetComponent<Animator>();
        Assert.True(animator.GetBool("IsMoving"));
        Assert.Equal(5f, animator.GetFloat("MoveSpeed"), 3);
        // At full speed a step every 0.18 s, at footstepVolume 0.8 times the master volume.
        Assert.Equal(5, Regex.Matches(log, @"Player: PlayOneShot player step \d at volume 0\.4").Count);

        Key("d", false);
        // With the cursor at the left edge at mid height, the player ends turned to 90 degrees,
        // the opposite of the 270 it had moving right.
        Mouse.current.position.value = new Vector2(0f, 540f);
        Mouse.current.rightButton.isPressed = true;
        Run(60);
        Assert.Equal(90f, player.transform.eulerAngles.z, 1);
        // Turning in place to the cursor does not set IsMoving.
        Assert.False(animator.GetBool("IsMoving"));
    }

    [Fact]
    public void CameraGlidesAfterThePlayerAtItsOwnDepth()
    {
        StartGame();
        var camera = Named("Main Camera").transform;
        var player = Named("Player").transform;
        Key("d", true);
        Run(60);
        // After a second of walking right, the camera trails the player by between 0.5 and 1.
        Assert.InRange(player.position.x - camera.position.x, 0.5f, 1f);
        Key("d", false);
        Run(60);
        // A second after the player stops, the camera has caught up to within 0.01 and never
        // leaves z -10.
        Assert.Equal(player.position.x, camera.position.x, 2);
        Assert.Equal(-10f, camera.position.z);
    }

    [Fact]
    public void FlashlightConeFollowsThePlayerTurnsToTheCursorAndSwitches()
    {
        StartGame();
        var flashlight = Named("Flashlight");
        var light = flashlight.GetComponent<Light2D>();
        var fov = flashlight.GetComponent<PlayerFOVLight>();
        Key("d", true);
        // Ends on a frame with a physics step, so the flashlight moved in its last Update.
        Run(29);
        // Comparing one tuple checks the light's type, both cone angles and reach in a single
        // assertion.
        Assert.Equal((Light2D.LightType.Point, 40f, 70f, 8f), (light.lightType, light.pointLightInnerAngle, light.pointLightOuterAngle, light.pointLightOuterRadius));
        Assert.True(flashlight.transform.position == Named("Player").transform.position);
        Assert.Equal(270f, flashlight.transform.eulerAngles.z, 1);
        Assert.True(fov.IsMoving());

        Key("d", false);
        Mouse.current.position.value = new Vector2(960f, 1080f);
        Mouse.current.rightButton.isPressed = true;
        Run(60);
        // DeltaAngle handles the wrap, so a z near 360 counts as 0; 0 decimals allow rounding to
        // the nearest degree.
        Assert.Equal(0f, Mathf.DeltaAngle(flashlight.transform.eulerAngles.z, 0f), 0);
        Assert.False(fov.IsMoving());

        fov.SetActive(false);
        Assert.False(light.enabled);
    }

    [Fact]
    public void EachGlowLightStartsOnWithItsSettingsAndEachPressOfFFlipsIt()
    {
        StartGame();
        // A fresh action set with ToggleLight enabled is what the glow scripts made here listen
        // to.
        var actions = new InputSystem_Actions();
        actions.Player.ToggleLight.Enable();
        var lights = new[] { Named("Player").GetComponent<Light2D>(), Glow<PlayerGlowLight>(actions), Glow<PlayerGlowLight2>(actions), Glow<PlayerGlowLight3>(actions) };
        Assert.All(lights, l => Assert.True(l.enabled && l.intensity == 0.8f && l.pointLightInnerRadius == 0.5f && l.pointLightOuterRadius == 3.5f));
        // Only PlayerGlowLight2 keeps the 90 degrees set before it woke; the others and the
        // player's own light read 360.
        Assert.Equal(new[] { 360f, 90f, 360f, 360f }, lights.Select(l => l.pointLightOuterAngle));

        Key("f", true);
        Run(1);
        Assert.All(lights, l => Assert.False(l.enabled));
        // F is released between presses, so the second flip needs a new press rather than a held
        // key.
        Key("f", false);
        Run(1);
        Key("f", true);
        Run(1);
        Assert.All(lights, l => Assert.True(l.enabled));
    }

    /// <summary>
    /// A glow light made as a scene would, its light's cone set to 90 degrees first.
    /// </summary>
    private static Light2D Glow<T>(InputSystem_Actions actions) where T : MonoBehaviour
    {
        // The object starts inactive, so AddComponent wakes nothing and the cone and action can be
        // set before Awake and OnEnable run.
        var glow = new GameObject(typeof(T).Name);
        glow.SetActive(false);
        var script = glow.AddComponent<T>();
        // The Light2D is there because AddComponent<T> adds what the script's RequireComponent
        // asks for.
        glow.GetComponent<Light2D>().pointLightOuterAngle = 90f;
        Scenes.Set(script, "toggleLightAction", InputActionReference.Create(actions.Player.ToggleLight));
        glow.SetActive(true);
        return glow.GetComponent<Light2D>();
    }

    [Fact]
    public void DoorSoundFollowsDistanceAndMasterVolumeCreaksInRangeAndALoopPausesOutOfRange()
    {
        StartGame();
        SoundManager.Instance.SetMasterVolume(0.5f);
        var door = Named("Door").GetComponent<ProximityAudioSource>();
        var source = door.GetComponent<AudioSource>();
        var player = Named("Player").transform;
        // 2.5 from the door: halfway between its minDistance 1 and maxDistance 4.
        player.position = new Vector3(4f, 0.5f, 0f);
        string log = Run(300);
        // Halfway between minDistance and maxDistance gives a distance factor of 0.5, times master
        // 0.5, so 0.25.
        Assert.Equal(0.25f, source.volume, 3);
        Assert.Contains("Door: PlayOneShot door creak", log);
        door.SetMasterVolume(0.5f);
        // The door's own master volume multiplies in as well: 0.5 × 0.5 × 0.5 = 0.125.
        Assert.Equal(0.125f, source.volume, 3);

        // With periodic off the source plays as a loop, which starts in range and pauses at volume
        // 0 once the player is 14 away.
        door.periodic = false;
        Run(1);
        Assert.True(source.isPlaying);
        player.position = new Vector3(-10f, 0f, 0f);
        Run(1);
        Assert.False(source.isPlaying);
        Assert.Equal(0f, source.volume);

        door.usePlayerDistance = false;
        Run(1);
        // Without the player's distance the distance factor drops out, leaving 0.5.
        Assert.Equal(0.5f, source.volume);
    }
}
