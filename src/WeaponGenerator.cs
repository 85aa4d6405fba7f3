using UnityEngine;

/// <summary>
/// The holder of a weapon that lies in a room.
/// </summary>
public class WeaponGenerator : MonoBehaviour
{
    public bool purchased;
}
