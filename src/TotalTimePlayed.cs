/*
 * Shows the saved total play time as hh:mm:ss each time the object is enabled. If the key is
 * missing, it is created at zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TotalTimePlayed : MonoBehaviour
{
    private void OnEnable()
    {
        float totalTimePlayed = 0;
        
        if (PlayerPrefs.HasKey("TotalTimePlayed"))
        {
            totalTimePlayed = PlayerPrefs.GetFloat("TotalTimePlayed");
        }
        else
        {
            PlayerPrefs.SetFloat("TotalTimePlayed", 0);
        }
        
        GetComponent<TextMeshProUGUI>().text = "Total Time Played: " + FormatTime(totalTimePlayed);
    }

    private string FormatTime(float time)
    {
        // Example: 3725 seconds gives 1 hour, 125 / 60 = 2 minutes and 5 seconds, shown as
        // 01:02:05.
        int hours = Mathf.FloorToInt(time / 3600);
        int minutes = Mathf.FloorToInt((time % 3600) / 60);
        int seconds = Mathf.FloorToInt(time % 60);
        return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
    }
}
