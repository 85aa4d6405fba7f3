using UnityEngine;

public class TotalTimePlayedManager : MonoBehaviour
{
    public static float totalTimePlayed;
    
    void Start()
    {
        // The saved total is the starting point; 0 when nothing is stored yet.
        totalTimePlayed = PlayerPrefs.GetFloat("TotalTimePlayed", 0f);
    }

    void Update()
    {
        // Play time is added to the saved total, which PlayerPrefs writes on quit.
        totalTimePlayed += Time.deltaTime;
        PlayerPrefs.SetFloat("TotalTimePlayed", totalTimePlayed);
    }

}
