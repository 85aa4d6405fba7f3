/*
 * Holds per-potion data: a shop flag and a purchase count starting at 0.
 */
using UnityEngine;

public class HealthPotionScale : MonoBehaviour
{
    public bool isShopPotion;
    public int purchaseCount;
}
