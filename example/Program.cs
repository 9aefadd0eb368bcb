/*
 * Runs the game in a console: builds the scene once, then each loop turns the keys typed since the
 * last frame into held keys, advances the engine by a fixed 1/60 s and sleeps 16 ms. Every 30
 * frames it prints a status line of the scene's state, and it stops once the quitting event sets
 * the flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

// The host's part: builds the scene, then plays about 60 frames a second with the keys waiting in
// the terminal, and prints a status line twice a second until Escape quits.
var scene = Scene.Build();
var quit = false;
Application.quitting += () => quit = true;
Console.WriteLine("Any key starts, Left/Right swim, Escape quits.");

for (var frame = 1; !quit; frame++)
{
    var keys = new List<KeyCode>();
    // Each typed key counts as held for this one frame only, since the next frame starts a new
    // list; a key with no mapping becomes Space, so it still counts as any key.
    while (Console.KeyAvailable)
        keys.Add(Console.ReadKey(true).Key switch
        {
            ConsoleKey.LeftArrow => KeyCode.LeftArrow,
            ConsoleKey.RightArrow => KeyCode.RightArrow,
            ConsoleKey.Escape => KeyCode.Escape,
            _ => KeyCode.Space,
        });
    Engine.Tick(1 / 60f, keys.ToArray());
    // 30 frames of 1/60 s make half a second of game time.
    if (frame % 30 == 0)
        Console.WriteLine(Status());
    Thread.Sleep(16);
}

string Status()
{
    var player = scene.Player;
    var body = player.GetComponent<Rigidbody2D>();
    var looks = player.GetComponent<SpriteRenderer>();
    var sound = player.GetComponent<AudioSource>();
    // Brightness is the HSV value, which is the largest of the three colour channels.
    Color.RGBToHSV(looks.color, out _, out _, out var brightness);
    var push = scene.FinalPush.activeSelf ? "shown " + scene.FinalPush.GetComponent<SpriteRenderer>().sprite?.name : "hidden";
    return $"camera {At(scene.Camera.transform.position)}"
        + $" | player {(player.gameObject.activeSelf ? "shown" : "hidden")} {At(player.transform.position)} v{At(body.velocity)}"
        + $" flip {looks.flipX} bright {brightness:0.00} anim {player.GetComponent<Animator>().speed:0.0} pitch {sound.pitch:0.00} vol {sound.volume:0.00}"
        + $" | fish {At(scene.Fish.transform.position)} flip {scene.Fish.GetComponent<SpriteRenderer>().flipX}"
        + $" | black {scene.Blackscreen.GetComponent<CanvasGroup>().alpha:0.00} prompt {scene.Prompt.GetComponent<CanvasGroup>().alpha:0.00}"
        + $" | music {scene.Music.isPlaying} flow {scene.Flow.GetComponent<AudioSource>().isPlaying}"
        + $" | push {push} shell halves {scene.FinalPush.GetComponentsInChildren<Rigidbody2D>(true).Length}";
}

static string At(Vector2 v) => $"({v.x:0.0},{v.y:0.0})";
