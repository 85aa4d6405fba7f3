using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the start's own host, with PlayerPrefs in a file of the test's own,
/// and drives it with the start's typed commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly string prefs = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid()}.txt");
    private readonly TextWriter console = Console.Out;
    private StringWriter sounds = new StringWriter();
    protected GameHost game;

    protected GameTest()
    {
        Console.SetOut(sounds);
        PlayerPrefs.path = prefs;
        RoomManager.currentDepth = 1;
        RoomManager.enemiesKilled = 0;
        RoomManager.timePlayed = 0;
        CoinManager.coins = 0;
        PlayerHealth.health = 100;
        PlayerMovement.moveSpeed = 9f;
        game = new GameHost();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
    }

    /// <summary>Ends the program as the end of input does, and starts it again.</summary>
    protected void Restart()
    {
        PlayerPrefs.Save();
        game = new GameHost();
    }

    protected void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Assert.Equal("", game.Run(line));
        }
    }

    protected void StartDungeon() => Do("click StartScreen StartGame", "wait 1.2");

    /// <summary>Walks one room step (3 units on each axis given) from where the player stands.</summary>
    protected void Walk(int x, int y, int steps = 1) => Do($"move {x} {y}", $"wait {0.33 * steps}", "move 0 0", "wait 0.05");

    /// <summary>Presses Interact and waits out the press's 0.3 s latch.</summary>
    protected void Interact() => Do("press Interact", "wait 0.35");

    /// <summary>Picks up the sword beside the start and walks back.</summary>
    protected void TakeSword()
    {
        Walk(1, 0);
        Interact();
        Interact();
        Walk(-1, 0);
    }

    /// <summary>The sounds played since the last call, one "[sound]" line each.</summary>
    protected string[] Sounds()
    {
        string[] played = sounds.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        sounds.GetStringBuilder().Clear();
        return played;
    }

    protected static GameObject Find(string name) => GameObject.Find(name);

    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    protected static string Text(string path)
    {
        string[] parts = path.Split('/', 2);
        Transform found = Find(parts[0]).transform;
        return (parts.Length > 1 ? found.Find(parts[1]) : found).GetComponent<TextMeshProUGUI>().text;
    }

    protected static GameObject Player => Find("Player");

    protected static Vector3 Position => Player.transform.position;

    protected float Mixer(string name)
    {
        game.Mixer.GetFloat(name, out float value);
        return value;
    }
}
