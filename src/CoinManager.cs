/*
 * Keeps the coin count in a static field, so it outlives scene loads.
 */
using UnityEngine;

public class CoinManager : MonoBehaviour
{
    public static int coins;
}
