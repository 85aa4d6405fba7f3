using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a refusal for a moment, then hides it and puts the plain text back, since callers write
/// special texts such as "Maximum health" into it.
/// </summary>
public class PoorCoroutines : MonoBehaviour
{
    [SerializeField] private string plainText = "Not enough coins";
    [SerializeField] private float showTime = 1.5f;

    public void NotEnoughMoney()
    {
        StopAllCoroutines();
        StartCoroutine(HideAfterShowing());
    }

    private IEnumerator HideAfterShowing()
    {
        // The menus stop time, so the wait is in real time.
        yield return new WaitForSecondsRealtime(showTime);
        GetComponent<TextMeshProUGUI>().text = plainText;
        gameObject.SetActive(false);
    }
}
