// Starts the game as the engine would: the engine is not on this machine, so this does the
// engine's part through the stand-in's host. It builds the Logo scene's objects (a scene file
// would hold them), lets six seconds run and prints what the game did. The game itself, App and
// its managers, starts from MS_Logo.
using System;
using System.IO;
using UnityEngine;

Host.Reset(Path.Combine(Path.GetTempPath(), "toy-car-example"));
Host.Register("Logo", () =>
{
    GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
    camera.AddComponent<Camera>();
    GameObject logo = new GameObject("Logo");
    logo.AddComponent<BoxCollider2D>();
    logo.AddComponent<MS_Logo>();
});
Host.Load("Logo");
Console.WriteLine("Scene: " + Application.loadedLevelName);
Host.Step(6);
foreach (Host.Played sound in Host.Sounds)
{
    Console.WriteLine("Sound: " + sound);
}
Console.WriteLine("Levels loaded: " + string.Join(", ", Host.Loads));
foreach (Exception error in Host.Errors)
{
    Console.WriteLine("Error: " + error.Message);
}
