using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene of the example afresh and plays it with the example's own commands.
/// </summary>
static class Play
{
    static StringWriter output;

    public static void Start(string scene = "GameView", int seed = 1)
    {
        Host.Reset();
        typeof(Service).GetProperty(nameof(Service.Instance)).SetValue(null, null);
        UnityEngine.Random.InitState(seed);
        Console.SetOut(output = new StringWriter());
        Program.Start(scene);
    }

    /// <summary>GameView with the tutorial skipped and the first fire broken out.</summary>
    public static void FirstFire(int seed = 1)
    {
        Start("GameView", seed);
        Do("press T", "wait 5");
    }

    /// <summary>
    /// A drop minigame entered from GameView through GameManager.EnterDrop, with the first fire
    /// flagged, a full payload and patches of the given fire size.
    /// </summary>
    public static Aircraft MiniGame(string type, TerrainManager.Size size = TerrainManager.Size.LARGE)
    {
        FirstFire();
        Fires[0].GetComponent<FireObject>().flaggedInDrop = true;
        Game.activeUnit = type;
        Game.activePayload = 100;
        Game.EnterDrop("DropMarker(Clone)");
        Game.activeFireSize = size;
        Do("wait 0.1");
        return Get<Aircraft>(type + "M");
    }

    /// <summary>Lets the intro panels close and presses Resume.</summary>
    public static void Resume() => Do("wait 2.5", "button ResumeButton");

    public static CanvasGroup[] Patches => Get<TerrainManager>("TerrainManager").GetTerrObj().Select(p => p.GetComponent<CanvasGroup>()).ToArray();

    /// <summary>Sets the wind, as the wind controller does every 20 s.</summary>
    public static void Wind(Wind direction, int speed = 30)
    {
        Service.Instance.windController.currentDirection = direction;
        Service.Instance.windController.currentSpeed = speed;
    }

    public static void Do(params string[] commands)
    {
        foreach (var command in commands) Program.Execute(command);
    }

    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static GameManager Game => Service.Instance.gameManager;

    public static GameObject[] Fires => Service.Instance.fireController._fireObjects.Where(f => f != null).ToArray();

    /// <summary>How often a sound whose name matches the pattern has played since the start.</summary>
    public static int Heard(string pattern) => Regex.Matches(output.ToString(), "^sound: (" + pattern + ")\r?$", RegexOptions.Multiline).Count;

    /// <summary>Runs frames of the given length, longer than the example's, for long stretches of play.</summary>
    public static void Run(float seconds, float frame)
    {
        for (int i = (int)Math.Round(seconds / frame); i > 0; i--) Host.Frame(frame);
    }
}
