using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Takes the kept player to the next floor; the player, its weapon and menus survive the load.
/// </summary>
public class SingletonManager : MonoBehaviour
{
    [SerializeField] private Vector3 playerSpawn;

    void Start()
    {
        // The player arrives with staircaseInteraction cleared by the staircase it took.
        GameObject player = GameObject.Find("Player");
        player.GetComponent<PlayerMovement>().staircaseInteraction = true;
        player.transform.position = playerSpawn;
    }

    public void LoadNewDungeon()
    {
        RoomManager.currentDepth++;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
