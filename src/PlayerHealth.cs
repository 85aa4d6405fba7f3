/*
 * Static health values that last across scene loads, starting at 100.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    public static float baseHealth = 100f;
    public static float health = 100f;
    public static bool isDead;
    public static float evadeChance;
}
