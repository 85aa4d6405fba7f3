using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Rolls a weapon's stats when it spawns and keeps them in step after a blacksmith's upgrade or
/// reforge.
/// </summary>
public class WeaponStatsGenerator : MonoBehaviour
{
    public enum DamageType { Sword, Sai, Mace, Dagger, Bow }

    [Header("---- Base ----")]
    public DamageType type;
    public float baseDPS;
    public int attackFrames;
    [SerializeField] private float baseCriticalHitChance = 5f;
    [SerializeField] private int affixCount = 2;

    [Header("---- Rolled ----")]
    public int level;
    public int quality;
    public int depth;
    public float trueDamage;
    public float criticalHitChance;
    public float evadeChance;
    public List<Affix> affixes = new List<Affix>();

    [Header("---- Prices ----")]
    public int price;
    public int qualityPrice;
    public int reforgePrice;
    public bool purchased;
    private int reforgeCount;

    // Value ranges stay inside the colour thresholds of PauseMenuCardsUpdater.
    private static readonly (AffixType type, int min, int max)[] affixRanges =
    {
        (AffixType.BaseDamageBoost, 10, 60),
        (AffixType.DamageVsEffect, 15, 35),
        (AffixType.ApplyEffect, 5, 25),
        (AffixType.OnKillSpeedBoost, 0, 0),
        (AffixType.CritialHitChance, 5, 30),
        (AffixType.BelowHalfHealthBoost, 10, 40),
        (AffixType.EvadeAttack, 5, 40),
        (AffixType.EmpowerAttack, 5, 20),
        (AffixType.ChainLightning, 1, 3),
        (AffixType.LifeSteal, 1, 5)
    };

    private static readonly string[] effects = { "burning", "chilled", "poisoned", "bleeding" };

    void Awake()
    {
        // A depth of 0 means the floor the weapon spawns on.
        if (depth == 0)
        {
            depth = RoomManager.currentDepth;
        }
        level = depth;
        RollAffixes();
    }

    public void UpgradeQuality(int amount)
    {
        quality = Mathf.Min(quality + amount, 5);
        UpdateStats();
    }

    public void ReRollAffixes()
    {
        reforgeCount++;
        RollAffixes();
    }

    private void RollAffixes()
    {
        affixes = affixRanges.OrderBy(a => Random.Range(0, 1000)).Take(affixCount)
            .Select(a => new Affix
            {
                type = a.type,
                value = Random.Range(a.min, a.max + 1),
                targetEffect = effects[Random.Range(0, effects.Length)]
            }).ToList();
        UpdateStats();
    }

    private void UpdateStats()
    {
        // Level and quality set the weapon's worth; the blacksmith's prices follow it, not the
        // rolled affixes, so each upgrade or reforge costs more than the last.
        float worth = baseDPS * (1f + 0.1f * (level - 1)) * (1f + 0.1f * quality);
        trueDamage = worth * (1f + Total(AffixType.BaseDamageBoost) / 100f);
        criticalHitChance = baseCriticalHitChance + Total(AffixType.CritialHitChance);
        evadeChance = Total(AffixType.EvadeAttack);

        price = Mathf.RoundToInt(trueDamage * 5f);
        qualityPrice = Mathf.RoundToInt(worth * 2f * (quality + 1));
        reforgePrice = Mathf.RoundToInt(worth * (1f + 0.5f * reforgeCount));
    }

    private float Total(AffixType affixType) => affixes.Where(a => a.type == affixType).Sum(a => a.value);
}
