using UnityEngine;

/// <summary>
/// Run-wide counters and the dungeon's start: pause and map wait for loadPlayer.
/// </summary>
public class RoomManager : MonoBehaviour
{
    public static int currentDepth = 1;
    public static int enemiesKilled;
    public static float timePlayed;

    public bool loadPlayer;

    void Start()
    {
        loadPlayer = true;
        MusicManager.SwitchToMusic("Game");
    }

    void Update()
    {
        // Scaled time, so a pause does not count.
        timePlayed += Time.deltaTime;
    }
}
