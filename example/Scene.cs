/*
 * Builds the whole scene in a fixed order. It clears the engine, then makes an inactive Prefabs
 * root that holds the player and shell templates. Next comes a Game root with the camera, the
 * level's patrolling fish and upward flow, the hidden final push, the end trigger, the start
 * points and the floor, followed by the two overlays and the music at the top level. GameC is
 * added last, to the Game root, once every object its fields point at exists. The small helpers
 * make objects, write private fields by name, and build colliders, shell halves, patrol points,
 * animation steps and overlays.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scene as the Unity editor would load it, built in code: the scripts' [SerializeField] fields
/// are set by reflection as the scene file would set them. Sprites are blank placeholders.
/// </summary>
public class Scene
{
    public GameObject Camera, Fish, Flow, FinalPush, StartPosition;
    public OverlayC Blackscreen, Prompt;
    public AudioSource Music;

    /// <summary>The player that GameC creates under the start position.</summary>
    public PlayerC Player => StartPosition.GetComponentInChildren<PlayerC>(true);

    public static Scene Build()
    {
        // The engine's lists are static and each new GameObject registers itself in them, so
        // clearing must come first; otherwise the new objects would be dropped, and objects from
        // an earlier build would keep running.
        Engine.Clear();
        var scene = new Scene();
        var prefabs = Make("Prefabs", null, 0, 0);
        // With the root inactive, its children are inactive in the hierarchy, so the engine gives
        // them no Start, Update or physics; they serve only as templates.
        prefabs.SetActive(false);

        var player = Make("Player", prefabs, 0, 0);
        player.tag = "Player";
        Set(player.AddComponent<PlayerC>(), ("speed", 2f), ("audioPitchMultiplier", .25f), ("audioVolumeMultiplier", .25f));
        player.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "player" };
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        player.AddComponent<AudioSource>();
        player.AddComponent<BoxCollider2D>();

        var shell = Make("Shell", prefabs, 0, 0);
        Set(shell.AddComponent<ShellC>(), ("leftForce", 2f), ("rightForce", 2f),
            ("left", Half(shell, -.5f)), ("right", Half(shell, .5f)));

        var game = Make("Game", null, 0, 0);
        scene.Camera = Make("Camera", game, 0, 10);
        Set(scene.Camera.AddComponent<CameraC>(), ("trackingSpeed", 10f),
            ("minumums", new Vector2(-10, -15)), ("maximums", new Vector2(10, 15)));

        var level = Make("Level", game, 0, 0);
        level.AddComponent<LevelC>();
        var patroller = Make("Patroller", level, 0, 0);
        scene.Fish = Make("Fish", patroller, 0, -8);
        scene.Fish.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "fish" };
        Set(patroller.AddComponent<PatrollerC>(), ("trackingSpeed", 2f), ("entity", scene.Fish.AddComponent<BallyFishC>()),
            ("targets", new[] { Point(patroller, -6, false), Point(patroller, 6, true) }));

        // The current rises from the floor into the end trigger, away to the right of the start.
        scene.Flow = Make("Flow", level, 14, -10);
        Set(scene.Flow.AddComponent<FlowC>(), ("flowForce", 720f));
        scene.Flow.AddComponent<AudioSource>();
        // Centred at (14, -10), the 12 × 20 box spans x 8 to 20 and y -20 to 0, so its top meets
        // the end trigger's box, which spans y 0 to 2.
        Box(scene.Flow, 12, 20).isTrigger = true;
        Make("FlowSprite", scene.Flow, 0, 0).AddComponent<SpriteRenderer>().sprite = new Sprite { name = "flow" };

        scene.FinalPush = Make("FinalPush", game, 0, 8);
        scene.FinalPush.SetActive(false);
        scene.FinalPush.AddComponent<SpriteRenderer>();
        Set(scene.FinalPush.AddComponent<FinalPushC>(), ("cameraOffset", Make("CameraOffset", scene.FinalPush, 0, 0).transform),
            ("animationSteps", new[] { Step("push1", null), Step("push2", shell) }));

        var end = Make("EndTrigger", game, 14, 1);
        end.AddComponent<EndGameTriggerC>();
        Box(end, 12, 2).isTrigger = true;
        scene.StartPosition = Make("Start", game, 0, -19.5f);
        var cameraStart = Make("CameraStart", game, 0, 10);
        // The floor spans x -20 to 24 and y -22 to -20; the 1 × 1 player box at y -19.5 has its
        // bottom at -20, which does not count as overlap because Overlap compares strictly.
        Box(Make("Floor", game, 2, -21), 44, 2);

        scene.Blackscreen = Overlay("Blackscreen");
        scene.Prompt = Overlay("AnyKeyPrompt");
        scene.Music = Make("Music", null, 0, 0).AddComponent<AudioSource>();
        Set(game.AddComponent<GameC>(), ("playerPrefab", player), ("startPositions", new[] { scene.StartPosition.transform }),
            ("cameraStartPositions", new[] { cameraStart.transform }), ("blackscreen", scene.Blackscreen),
            ("anykeyPrompt", scene.Prompt), ("audioSource", scene.Music));
        return scene;
    }

    private static GameObject Make(string name, GameObject parent, float x, float y)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent?.transform;
        gameObject.transform.localPosition = new Vector3(x, y);
        return gameObject;
    }

    /// <summary>
    /// Looks up private instance fields declared on T itself; a misspelled name, or a field
    /// inherited from a base class, gives null from GetField and then a NullReferenceException.
    /// </summary>
    private static T Set<T>(T target, params (string field, object value)[] values)
    {
        foreach (var (field, value) in values)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    private static BoxCollider2D Box(GameObject gameObject, float width, float height)
    {
        var box = gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    private static Rigidbody2D Half(GameObject shell, float x)
    {
        var body = Make(x < 0 ? "Left" : "Right", shell, x, 0).AddComponent<Rigidbody2D>();
        body.gravityScale = 0;
        return body;
    }

    private static PatrollerC.PatrolPoint Point(GameObject patroller, float x, bool flip) =>
        new() { Target = Make("Point", patroller, x, -8).transform, Flip = flip };

    private static FinalPushC.AnimationStep Step(string sprite, GameObject spawnable) =>
        new() { Sprite = new Sprite { name = sprite }, Duration = 1, Spawnable = spawnable };

    private static OverlayC Overlay(string name)
    {
        var overlay = Make(name, null, 0, 0);
        overlay.AddComponent<CanvasGroup>();
        return overlay.AddComponent<OverlayC>();
    }
}
