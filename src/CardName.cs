/*
 * Holds the display name and card sprite shown for a weapon.
 */
using UnityEngine;

public class CardName : MonoBehaviour
{
    public string cardName;
    public GameObject cardSprite;
}
