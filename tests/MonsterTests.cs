/*
 * Plays the game scene to check the monster's sight, its states from idling through following,
 * dashing, wandering and chasing lights, where it picks wander points, and the game-over touch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MonsterTests : SceneTest
{
    /// <summary>
    /// Reads the controller's private currentState field through the shared reflection helper,
    /// since the tests have no public way to see it.
    /// </summary>
    private static MonsterState State(MonsterController monster) => Field<MonsterState>(monster, "currentState");

    [Fact]
    public void MonsterSeesThePlayerAndTheMovingFlashlightOnlyOnceOutFromBehindTheWall()
    {
        StartGame();
        var vision = Named("Monster").GetComponent<MonsterVision>();
        Key("d", true);
        // After 60 frames of d the player is at about (5, 0), so the line from the monster at (12,
        // 0) along y 0 runs through the wall and neither the player nor the flashlight beside it
        // is seen.
        Run(60);
        Assert.False(vision.CanSeePlayer());
        Assert.Empty(vision.GetVisibleMovingLights());

        Key("d", false);
        // About 0.68 s of w lifts the player to roughly y 3.4; at the wall's far face, x 9.5, the
        // line from the monster is then near y 1.2, above the wall's top at 1.
        Key("w", true);
        // Ends on a frame with a physics step, so the flashlight moved in its last Update.
        Run(41);
        Assert.True(vision.CanSeePlayer());
        Assert.Equal(new[] { Named("Flashlight").transform }, vision.GetVisibleMovingLights());
    }

    [Fact]
    public void VisionNeedsTheConeOrTheCloseRadiusTheViewRadiusAClearLineAndALightThatMoves()
    {
        StartGame();
        Run(1);
        // Disabling the controller keeps the monster still at its spawn, so the geometry below
        // holds for every check.
        Named("Monster").GetComponent<MonsterController>().enabled = false;
        var vision = Named("Monster").GetComponent<MonsterVision>();
        var player = Named("Player").transform;
        // Moves the player without running a frame and asks the vision at once.
        bool SeenAt(float x, float y)
        {
            player.position = new Vector3(x, y, 0f);
            return vision.CanSeePlayer();
        }

        // The monster stands at (12, 0) facing -x, with a 120 degree cone, a close radius of 2 and a
        // view radius of 10; the wall spans x 8.5..9.5, y -1..1.
        Assert.True(SeenAt(7f, 3.9f));
        // (13.5, 0) is behind the monster and outside the cone, but only 1.5 away, inside the
        // close radius of 2.
        Assert.True(SeenAt(13.5f, 0f));
        // (14.5, 0) is behind and 2.5 away, outside both the cone and the close radius.
        Assert.False(SeenAt(14.5f, 0f));
        // (10, 4) lies 63° off the facing, outside the 60° half-cone, and 4.5 away, beyond the
        // close radius.
        Assert.False(SeenAt(10f, 4f));
        // (2, 6) is 31° off the facing, inside the cone, but 11.7 away, beyond the view radius of
        // 10.
        Assert.False(SeenAt(2f, 6f));
        // (3, 0) is in the cone and 9 away, but the straight line along y 0 crosses the wall.
        Assert.False(SeenAt(3f, 0f));

        // The flashlight follows the player, so this jump moves it once: it counts as moving in
        // the next frame and no longer in the frame after.
        SeenAt(7f, 3.9f);
        Run(1);
        Assert.Single(vision.GetVisibleMovingLights());
        Run(1);
        Assert.Empty(vision.GetVisibleMovingLights());
    }

    [Fact]
    public void MonsterIdlesUntilItSeesThePlayerThenFollowsStepsAndDashesWithTheDashSound()
    {
        StartGame();
        var monster = Named("Monster");
        var controller = monster.GetComponent<MonsterController>();
        var player = Named("Player").transform;
        Run(60);
        Assert.Equal(MonsterState.Idle, State(controller));
        // The monster has not left its spawn point after a second of not seeing the player.
        Assert.True(monster.transform.position == new Vector3(12f, 0f, 0f));
        var grunt = monster.GetComponent<ProximityAudioSource>();
        Assert.True(grunt.periodic && grunt.clip.name == "pork");

        // From (5, 4) the player is 8.1 away at 30° off the facing, and the sight line clears the
        // wall, so the monster notices it.
        player.position = new Vector3(5f, 4f, 0f);
        string log = Run(30);
        Assert.Equal(MonsterState.FollowingPlayer, State(controller));
        // Starting 8.1 apart, a distance under 7.5 shows the monster has moved toward the player.
        Assert.True(Vector2.Distance(monster.transform.position, player.position) < 7.5f);
        Assert.True(controller.animator.GetBool("IsMoving"));
        Assert.Contains("Monster: PlayOneShot monster step", log);

        log = Run(180);
        // The dash clip plays at full volume next to the player.
        Assert.Contains("Monster: PlayOneShot dash at volume 1", log);
    }

    [Fact]
    public void DashesWaitForTheCooldownAfterEachLunge()
    {
        StartGame();
        var controller = Named("Monster").GetComponent<MonsterController>();
        controller.dashCooldown = 2f;
        // Puts the player right behind the monster so it keeps dashing for the whole run.
        Named("Player").transform.position = new Vector3(14f, 0f, 0f);
        var dashes = new List<float>();
        for (int frame = 0; frame < 600; frame++)
        {
            // Records the game time of each frame whose output contains a dash sound.
            if (Run(1).Contains("PlayOneShot dash"))
                dashes.Add(Time.time);
        }
        Assert.True(dashes.Count >= 2);
        float lunge = controller.dashDelay + controller.dashDuration;
        // Each pair of successive dashes must be apart by the lunge plus the cooldown, less 0.03
        // s, about two frames' slack.
        Assert.All(dashes.Zip(dashes.Skip(1), (a, b) => b - a), gap => Assert.True(gap >= lunge + controller.dashCooldown - 0.03f, $"gap {gap}"));
    }

    [Fact]
    public void MonsterKeepsFollowingThroughItsLostTargetTimeThenWanders()
    {
        StartGame();
        var monster = Named("Monster");
        var controller = monster.GetComponent<MonsterController>();
        var player = Named("Player").transform;
        player.position = new Vector3(5f, 4f, 0f);
        Run(5);
        player.position = new Vector3(-40f, 0f, 0f);
        // The memory window and then the lost-target timer: up to twice lostTargetFollowTime.
        Run(60 * 7);
        Assert.Equal(MonsterState.FollowingPlayer, State(controller));
        Run(60 * 2);
        Assert.Equal(MonsterState.Wandering, State(controller));

        Vector2 gaveUpAt = monster.transform.position;
        Run(60 * 3);
        float wandered = Vector2.Distance(gaveUpAt, monster.transform.position);
        // At least 0.2 shows it really wanders; the upper bound allows the wander radius plus 3 s
        // of wanderCenterReturnSpeed.
        Assert.InRange(wandered, 0.2f, controller.wanderRadius + 3f * controller.wanderCenterReturnSpeed);
        Assert.Equal(MonsterState.Wandering, State(controller));
    }

    [Fact]
    public void WanderPointsAreReachableAwayFromWallsAndNotTooClose()
    {
        StartGame();
        var monster = Named("Monster");
        // Spawned right beside the wall, so many points round it fall inside the wall.
        monster.transform.position = new Vector3(10f, 0f, 0f);
        Run(1);
        var controller = monster.GetComponent<MonsterController>();
        // The picker is private, so it is called through reflection.
        var pick = typeof(MonsterController).GetMethod("GetRandomReachablePoint", BindingFlags.Instance | BindingFlags.NonPublic);
        for (int i = 0; i < 50; i++)
        {
            var point = (Vector2)pick.Invoke(controller, null);
            // 1 << WallLayer is a mask of the wall layer alone; null means no wall collider lies
            // within 0.2 of the point.
            Assert.Null(Physics2D.OverlapCircle(point, 0.2f, 1 << Scenes.WallLayer));
            // Each point must lie between wanderRadius / 2.6 and wanderRadius from the spawn at
            // (10, 0).
            Assert.InRange(Vector2.Distance(point, new Vector2(10f, 0f)), controller.wanderRadius / 2.6f, controller.wanderRadius);
        }
    }

    [Fact]
    public void MonsterChasesTheNearestMovingLightWhenThePlayerIsNotATarget()
    {
        StartGame();
        var monster = Named("Monster");
        var controller = monster.GetComponent<MonsterController>();
        var flashlight = Named("Flashlight");
        flashlight.layer = 8;
        // Only layer 8, the flashlight's, counts as a target now, so the player is not one even
        // where the monster can see it.
        monster.GetComponent<MonsterVision>().targetMask = 1 << 8;
        Named("Player").transform.position = new Vector3(8f, 4f, 0f);
        Key("a", true);
        // Holding a moves the player and its flashlight, so the light counts as moving.
        Run(18);
        Assert.Equal(MonsterState.ChasingLight, State(controller));
        Assert.False(monster.GetComponent<MonsterVision>().CanSeePlayer());
        // The monster must have come closer to the flashlight than its spawn at (12, 0) was.
        Assert.True(Vector2.Distance(monster.transform.position, flashlight.transform.position) < Vector2.Distance(new Vector2(12f, 0f), flashlight.transform.position));
    }

    [Fact]
    public void TouchingThePlayerInLightEndsTheGameAndASecondLightingManagerIsDestroyed()
    {
        StartGame();
        Run(1);
        var lighting = LightingManager.Instance;
        var copy = new GameObject("Copy").AddComponent<LightingManager>();
        // (11.2, 0) is 0.8 from the monster at (12, 0), close enough to touch, and the player's
        // own light is on it.
        Named("Player").transform.position = new Vector3(11.2f, 0f, 0f);
        Assert.Contains("Game Over!", Run(2));
        Assert.True(copy == null);
        Assert.Same(lighting, LightingManager.Instance);
    }
}
