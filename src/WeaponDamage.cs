using UnityEngine;

/// <summary>
/// One hit's damage of a weapon's hitbox or of an arrow.
/// </summary>
public class WeaponDamage : MonoBehaviour
{
    public WeaponStatsGenerator weaponStatsGenerator;
    public float Damage;
    public bool empowered;

    public void Initialize()
    {
        // DPS times the attack's length in seconds (attackFrames at 60 per second).
        Damage = weaponStatsGenerator.trueDamage * weaponStatsGenerator.attackFrames / 60f;
    }

    /// <summary>
    /// Takes the damage afresh for each swing, so an upgrade counts from the next one.
    /// </summary>
    public void NewAttack()
    {
        Initialize();
    }
}
