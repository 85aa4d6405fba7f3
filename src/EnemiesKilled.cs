using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnemiesKilled : MonoBehaviour
{
    
    [SerializeField] TextMeshProUGUI text;
    // Update is called once per frame
    void Update()
    {
        // Reads the static counter every frame, so it needs no update calls.
        text.text = $"Enemies Killed: {RoomManager.enemiesKilled}";
    }
}
