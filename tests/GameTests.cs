/*
 * Checks the game end to end. Each instance builds a fresh scene, drives the engine with fixed
 * 1/60 s frames through the play helpers, and asserts on positions, velocities, sprite flags,
 * overlay alphas and sound state. Keys are held for one frame at a time, so each press reads as a
 * key-down, and PlayUntil caps any wait at a minute of game time.
 */
using System;
using UnityEngine;
using Xunit;

// The stand-in engine's state is static: each test loads a fresh scene, one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private const float Frame = 1 / 60f;
    /// <summary>
    /// xUnit makes a new instance for each test, so each one gets its own scene.
    /// </summary>
    private readonly Scene scene = Scene.Build();

    private GameObject Player => scene.Player.gameObject;
    private Rigidbody2D Body => scene.Player.GetComponent<Rigidbody2D>();
    private Vector3 CameraAt => scene.Camera.transform.position;

    private static float Alpha(OverlayC overlay) => overlay.GetComponent<CanvasGroup>().alpha;

    private static float Brightness(GameObject gameObject)
    {
        Color.RGBToHSV(gameObject.GetComponentInChildren<SpriteRenderer>().color, out _, out _, out var value);
        return value;
    }

    private void Play(float seconds)
    {
        // Counts time in float steps of 1/60, so rounding can run one frame more than seconds ×
        // 60.
        for (var time = 0f; time < seconds; time += Frame)
            Engine.Tick(Frame);
    }

    private void PlayUntil(Func<bool> done)
    {
        // The condition is checked before every frame; after 3600 frames, which is 60 s of game
        // time, the throw in the argument ends the test instead of looping forever.
        for (var frame = 0; !done(); frame++)
            Engine.Tick(Frame, frame < 3600 ? new KeyCode[0] : throw new TimeoutException());
    }

    // Holds the key for one frame, then plays on without keys.
    private void Press(KeyCode key, float seconds = 0)
    {
        Engine.Tick(Frame, key);
        Play(seconds);
    }

    // Any key, then long enough for the camera to hit bottom and unlock control.
    private void StartAndUnlock() => Press(KeyCode.Space, 3);

    private void SwimToEnding()
    {
        StartAndUnlock();
        Press(KeyCode.RightArrow);
        PlayUntil(() => !Player.activeSelf);
    }

    [Fact]
    public void TitleWaitsFrozenUntilAnyKey()
    {
        Play(1);
        Assert.False(Player.activeSelf);
        Assert.Equal(scene.StartPosition.transform.position, Player.transform.position);
        Assert.Equal(new Vector3(0, -8), scene.Fish.transform.position);
        Assert.False(scene.Music.isPlaying);

        Press(KeyCode.Space, 1);
        Assert.True(Player.activeSelf);
        Assert.True(scene.Music.isPlaying);
        Assert.Equal(0, Alpha(scene.Blackscreen));
        Assert.Equal(0, Alpha(scene.Prompt));
    }

    [Fact]
    public void CameraPansDownAndUnlocksControlAtBottom()
    {
        Press(KeyCode.Space);
        // With the camera's tracking speed of 10, one frame moves it from y 10 to 10 - 10/60,
        // about 9.8333; the right arrow that follows is still expected to leave the player at
        // rest.
        Assert.Equal(10 - 10 * Frame, CameraAt.y, 4);
        Press(KeyCode.RightArrow);
        Assert.Equal(0, Body.velocity.x);

        Play(3);
        Assert.Equal(-15, CameraAt.y);
        Press(KeyCode.RightArrow);
        Assert.Equal(2, Body.velocity.x);
    }

    [Fact]
    public void ArrowsSetSidewaysVelocityAndFlip()
    {
        StartAndUnlock();
        Press(KeyCode.RightArrow);
        Assert.Equal(2, Body.velocity.x);
        Assert.True(Player.GetComponent<SpriteRenderer>().flipX);

        Press(KeyCode.LeftArrow, 1);
        Assert.Equal(-2, Body.velocity.x);
        Assert.False(Player.GetComponent<SpriteRenderer>().flipX);
    }

    [Fact]
    public void AnimationAndSoundFollowSidewaysSpeed()
    {
        StartAndUnlock();
        Assert.Equal(0, Player.GetComponent<Animator>().speed);
        Assert.Equal(0, Player.GetComponent<AudioSource>().volume);

        Press(KeyCode.LeftArrow, Frame);
        Assert.Equal(8, Player.GetComponent<Animator>().speed);
        Assert.Equal(1, Player.GetComponent<AudioSource>().pitch);
        Assert.Equal(1, Player.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void BrightnessFollowsDepth()
    {
        StartAndUnlock();
        // The expected value is (y + 30) / 100: 0.105 for the player at -19.5, 0.22 for the fish
        // at -8, and 0.2 for the flow, whose renderer sits on its FlowSprite child at the flow's
        // position.
        Assert.Equal((-19.5f + 30) / 100, Brightness(Player), 4);
        Assert.Equal((-8f + 30) / 100, Brightness(scene.Fish), 4);
        Assert.Equal((-10f + 30) / 100, Brightness(scene.Flow), 4);
    }

    [Fact]
    public void FishPatrolsPointsInOrderAndFlips()
    {
        // At the patroller's speed of 2, the fish takes 3 s to go from x 0 to the first point at
        // -6, then heads right for 0.5 s to -5, facing the flipped second point.
        Press(KeyCode.Space, 3.5f);
        Assert.Equal(-5, scene.Fish.transform.position.x, 1);
        Assert.True(scene.Fish.GetComponent<SpriteRenderer>().flipX);

        Play(6);
        // Six more seconds: 5.5 s to reach 6, then 0.5 s back towards -6, ending at 5.
        Assert.Equal(5, scene.Fish.transform.position.x, 1);
        Assert.False(scene.Fish.GetComponent<SpriteRenderer>().flipX);
    }

    [Fact]
    public void FlowPlaysSoundAtRandomPitchAndPushesUp()
    {
        StartAndUnlock();
        Press(KeyCode.RightArrow);
        var sound = scene.Flow.GetComponent<AudioSource>();
        PlayUntil(() => sound.isPlaying);
        Assert.InRange(sound.pitch, .8f, 1.2f);
        Play(1);
        Assert.True(Body.velocity.y > 1);
    }

    [Fact]
    public void EndingHidesPlayerPlaysFinalPushThenWaitsForKey()
    {
        SwimToEnding();
        Assert.Equal(scene.StartPosition.transform.position, Player.transform.position);
        Assert.True(scene.FinalPush.activeSelf);
        Press(KeyCode.LeftArrow);
        // The hidden player is inactive, so the engine skips its Update and physics, and it keeps
        // the velocity of 2 from the swim right.
        Assert.Equal(2, Body.velocity.x);

        var sprite = scene.FinalPush.GetComponent<SpriteRenderer>();
        PlayUntil(() => sprite.sprite?.name == "push1");
        Assert.Equal(0, Alpha(scene.Blackscreen));
        PlayUntil(() => sprite.sprite.name == "push2");
        Play(.5f);
        var halves = scene.FinalPush.GetComponentsInChildren<Rigidbody2D>();
        // The halves start half a unit either side of the copied shell; the left one comes first
        // because it is made first.
        Assert.True(halves[0].transform.position.x < -1 && halves[1].transform.position.x > 1);

        PlayUntil(() => Alpha(scene.Prompt) == 1);
        Assert.Equal(8, CameraAt.y, 1);
        var fishAt = scene.Fish.transform.position;
        Play(15);
        Assert.Equal(fishAt, scene.Fish.transform.position);
        Assert.Empty(scene.FinalPush.GetComponentsInChildren<Rigidbody2D>());
    }

    [Fact]
    public void KeyAfterEndingRestartsAtStart()
    {
        SwimToEnding();
        PlayUntil(() => Alpha(scene.Prompt) == 1);
        Press(KeyCode.Space);
        PlayUntil(() => Player.activeSelf);
        Assert.Equal(scene.StartPosition.transform.position, Player.transform.position);
        Assert.Equal(new Vector3(0, 10), CameraAt);
        Assert.False(scene.FinalPush.activeSelf);

        Press(KeyCode.LeftArrow);
        Assert.Equal(2, Body.velocity.x);
        Play(3);
        Press(KeyCode.LeftArrow);
        Assert.Equal(-2, Body.velocity.x);
    }

    [Fact]
    public void EscapeQuits()
    {
        var quit = false;
        Action onQuit = () => quit = true;
        // quitting is static and Engine.Clear leaves it alone, so the handler is removed before
        // asserting.
        Application.quitting += onQuit;
        Press(KeyCode.Space);
        Press(KeyCode.Escape);
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void SecondBlinkCancelsTheFirst()
    {
        Press(KeyCode.Space);
        var ran = "";
        scene.Blackscreen.StartBlink(() => ran += "first", () => ran += "first");
        Play(.3f);
        scene.Blackscreen.StartBlink(() => ran += "middle ", () => ran += "post");
        Play(2);
        // Cancelling the first blink at 0.3 s means neither of its actions runs; the second blink
        // runs both of its actions, in order.
        Assert.Equal("middle post", ran);
    }

    [Fact]
    public void CameraStaysInsideItsBounds()
    {
        StartAndUnlock();
        Press(KeyCode.RightArrow);
        PlayUntil(() =>
        {
            Assert.InRange(CameraAt.x, -10, 10);
            Assert.InRange(CameraAt.y, -15, 15);
            return !Player.activeSelf;
        });
        Assert.Equal(10, CameraAt.x);
    }

    [Fact]
    public void OtherCollidersInAFlowPlayNoSound()
    {
        Press(KeyCode.Space);
        var rock = new GameObject("Rock");
        rock.AddComponent<BoxCollider2D>();
        // Gravity off keeps the rock inside the flow's box, and having a body means the flow's
        // trigger messages reach it, so its silence comes from what the rock is, not from missing
        // contact.
        rock.AddComponent<Rigidbody2D>().gravityScale = 0;
        rock.transform.position = scene.Flow.transform.position;
        Play(1);
        Assert.False(scene.Flow.GetComponent<AudioSource>().isPlaying);
    }
}
