/*
 * Runs the whole game loop. Start sets Main.Game, initializes the camera, level, ending sequence
 * and overlays, spawns an inactive player and waits for a key. Update gates everything on that key
 * wait, then handles input, the camera and sub-system ticks in order. Player control stays locked
 * until the camera first reaches its bottom bound. Reaching the end trigger chains overlay blinks
 * and the ending animation through callbacks, then waits for another key to restart from the same
 * start position.
 */
using System;
using UnityEngine;

public class GameC : MonoBehaviour
{
    [SerializeField] private GameObject playerPrefab;
    [SerializeField] private Transform[] startPositions;
    [SerializeField] private Transform[] cameraStartPositions;

    /// <summary>
    /// Selects the entries used from both startPositions and cameraStartPositions, so both arrays
    /// need an element at this index.
    /// </summary>
    [SerializeField] private int currentStartPositionIndex;

    [SerializeField] private OverlayC blackscreen;
    [SerializeField] private OverlayC anykeyPrompt;

    [SerializeField] private AudioSource audioSource;

    public Transform CurrentStartPosition => startPositions[currentStartPositionIndex];
    public Transform CurrentCameraStartPosition => cameraStartPositions[currentStartPositionIndex];

    private CameraC mainCamera;
    private LevelC level;
    private PlayerC player;
    private FinalPushC finalPush;

    private Action onAnyKey;
    private bool waitForAnyKey;
    private bool inputLock;

    private void Start()
    {
        // Registered first so the end trigger can reach this instance through Main.Game.
        Main.Game = this;

        mainCamera = GetComponentInChildren<CameraC>(true);
        mainCamera.Initialize();

        level = GetComponentInChildren<LevelC>(true);
        level.Initialize();

        finalPush = GetComponentInChildren<FinalPushC>(true);
        finalPush.Initialize();

        blackscreen.Initialize();
        anykeyPrompt.Initialize();

        // The player prefab is spawned as a child of the start position transform.
        var playerInstance = Instantiate(playerPrefab, CurrentStartPosition);
        player = playerInstance.GetComponentInChildren<PlayerC>();
        player.Initialize();
        // The player stays hidden until the first key press runs Ready.
        player.gameObject.SetActive(false);

        waitForAnyKey = true;
        inputLock = true;
        // At this point Restart only aims and places the camera; input stays locked until the
        // camera hits bottom.
        Restart(player);

        onAnyKey += Ready;
    }

    private void Update()
    {
        // The wait is cleared before the handler runs, so a handler sees waitForAnyKey as false.
        if(waitForAnyKey && Input.anyKeyDown)
        {
            waitForAnyKey = false;
            onAnyKey?.Invoke();
        }

        // While waiting, nothing else ticks: input, camera and patrols are all paused.
        if (waitForAnyKey)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        InputTick();
        CameraTick();
        SubSystemTick();
    }

    public void Ready()
    {
        player.gameObject.SetActive(true);
        // Unsubscribes so that later key waits run only their own handler.
        onAnyKey -= Ready;
        blackscreen.StartFadeOut();
        anykeyPrompt.StartFadeOut();
        audioSource.Play();
    }

    public void Restart(PlayerC player)
    {
        mainCamera.SetStickyTarget(player.Transform);
        mainCamera.Transform.position = CurrentCameraStartPosition.position;

        // Subscribing on every restart pairs with UnlockControl removing itself, so the lock lifts
        // once per run.
        mainCamera.OnCameraHitBottom += UnlockControl;
    }

    private void InputTick()
    {
        if (player == null)
            return;

        if (inputLock)
            return;

        var h = Input.GetAxis("Horizontal");
        // A zero axis value leaves the body's x velocity as it was.
        if (h != 0)
            player.TryMoveHorizontal(h);
    }
    private void CameraTick()
    {
        if (mainCamera == null)
            return;

        mainCamera.Tick();
    }
    private void SubSystemTick()
    {
        level.Tick();
        player.Tick();
    }

    private void UnlockControl()
    {
        mainCamera.OnCameraHitBottom -= UnlockControl;
        inputLock = false;
    }

    public void EndGame()
    {
        // Input is locked before the blink starts so the player cannot move during the ending.
        inputLock = true;
        // EndPhase1 runs while the screen is fully black, and EndPhase2 runs after it clears.
        blackscreen.StartBlink(EndPhase1, EndPhase2);
    }

    public void EndPhase1()
    {
        player.gameObject.SetActive(false);
        
        finalPush.gameObject.SetActive(true);
        mainCamera.SetStickyTarget(finalPush.CameraOffset);
        // The hidden player is moved back to the start for the next run, while the camera now
        // follows the ending sprite's offset.
        player.Transform.position = CurrentStartPosition.position;
    }
    public void EndPhase2()
    {
        finalPush.StartAnimation(EndPhase3);
    }

    public void EndPhase3()
    {
        // Re-entering the key wait also pauses input, camera and level ticks until a key is
        // pressed.
        waitForAnyKey = true;
        onAnyKey += StartRestart;
        anykeyPrompt.StartFadeIn();
    }

    private void StartRestart()
    {
        onAnyKey -= StartRestart;
        blackscreen.StartBlink(RestartPhase1, RestartPhase2);
        anykeyPrompt.StartFadeOut();
    }

    public void RestartPhase1()
    {
        // Runs under full black: the camera snaps to its start position and re-arms the bottom
        // unlock before the player reappears.
        Restart(player);
        player.gameObject.SetActive(true);
        finalPush.gameObject.SetActive(false);
    }

    public void RestartPhase2()
    {

    }
}
