/// <summary>
/// Kinds of weapon bonus that WeaponStatsGenerator rolls and totals into stats.
/// </summary>
public enum AffixType
{
    BaseDamageBoost,
    DamageVsEffect,
    ApplyEffect,
    OnKillSpeedBoost,
    CritialHitChance,
    BelowHalfHealthBoost,
    EvadeAttack,
    EmpowerAttack,
    ChainLightning,
    LifeSteal
}
