/*
 * Shows RoomManager.timePlayed as minutes and seconds: 125.4 rounds to 125 and is shown as "2m
 * 5s".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimePlayed : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI text;
    // Update is called once per frame
    void Update()
    {
        int timePlayedInt = Mathf.RoundToInt(RoomManager.timePlayed);
        
        int minutes = timePlayedInt / 60;
        int seconds = timePlayedInt % 60;
        
        text.text = $"Time Played: {minutes}m {seconds}s";
    }
}
