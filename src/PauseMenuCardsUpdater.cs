/*
 * Builds a weapon card's icon and text on demand. UpdateCard takes a weapon from PlayerMovement
 * and replaces the previously spawned icon. It then writes name, level, DPS, attack time, critical
 * chance and an affix list into TextMeshPro fields with rich-text color tags. GetAffixDescription
 * turns each affix into one line, tinting values by effect and by value thresholds. The card
 * changes only when UpdateCard is called.
 */
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Fills in a weapon card from the stats and affixes of the player's active weapon, or of the weapon
/// being switched to where the scene sets showSwitchingWeapon.
/// </summary>
public class PauseMenuCardsUpdater : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI damageText;
    [SerializeField] private TextMeshProUGUI attackSpeedText;
    [SerializeField] private TextMeshProUGUI criticalHitChanceText;
    [SerializeField] private TextMeshProUGUI affixText;
    [SerializeField] private PlayerMovement playerMovement;
    [SerializeField] private bool showSwitchingWeapon;
    
    /// <summary>
    /// The icon spawned by the last UpdateCard call. It is destroyed before the next one so icons
    /// don't pile up.
    /// </summary>
    private GameObject weaponIcon;

    private GameObject weaponObject;
    
    private CardName weaponInformation;
    
   
    public void UpdateCard()
    {
        weaponObject = showSwitchingWeapon ? playerMovement.switchingWeapon : playerMovement.activeWeapon;
        
        if (weaponIcon != null)
        {
            Destroy(weaponIcon);
        }

        // With no weapon, the old icon is still removed and the texts keep their previous values.
        if (weaponObject != null)
        {
            // The card data of the weapon being switched to is searched for on its children. The
            // active weapon's card data comes from PlayerMovement's stored reference.
            weaponInformation = showSwitchingWeapon ? weaponObject.GetComponentInChildren<CardName>() : playerMovement.activeWeaponInformation;

            weaponIcon = Instantiate(weaponInformation.cardSprite, new Vector3(0, 30f, 0), Quaternion.identity);
            
            // With worldPositionStays false, the (0, 30, 0) spawn position ends up as an offset
            // relative to this card.
            weaponIcon.transform.SetParent(gameObject.transform, false);
            
            WeaponStatsGenerator weaponStats = weaponObject.GetComponent<WeaponStatsGenerator>();
            
            string GetDescription() {
                if (weaponStats.type == WeaponStatsGenerator.DamageType.Sword)
                    return "Deals +10% damage after resetting";
                if (weaponStats.type == WeaponStatsGenerator.DamageType.Sai)
                    return "Critical hits apply <color=#FF1D58>bleeding</color>";
                if (weaponStats.type == WeaponStatsGenerator.DamageType.Mace)
                    return "Deals +20% damage to enemies with debuffs";
                if (weaponStats.type == WeaponStatsGenerator.DamageType.Dagger)
                    return "Damage scales with <color=#E2FF81>movement speed</color>";
                if (weaponStats.type == WeaponStatsGenerator.DamageType.Bow)
                    return "Arrow damage decreases over flight time";
                return "null";
            }
            
            nameText.text = $"{weaponInformation.cardName} - <color=yellow>Lv. {ToRoman(weaponStats.level)} (+{weaponStats.quality})</color>";
            // The bonus compares trueDamage with baseDPS: trueDamage 60 against baseDPS 50 gives
            // (1.2 - 1) * 100 = +20%.
            damageText.text = $"<color=#FF5B5B><size=6>{Mathf.RoundToInt(weaponStats.trueDamage)} DPS</size></color> <color=yellow>(+{Mathf.RoundToInt(((weaponStats.trueDamage / weaponStats.baseDPS) - 1) * 100)}%)</color>";
            // attackFrames is divided by 60, so 45 frames shows as 0.75s.
            attackSpeedText.text = $"{(weaponStats.attackFrames / 60f):F2}s Attack Speed";
            criticalHitChanceText.text = $"{weaponStats.criticalHitChance}% <color=#9BA4FF>Critical</color> Chance";
            // The affixes are joined with "\n> ", and the same prefix goes before the first one,
            // so each affix sits on its own marked line below the weapon-type description.
            string affixDescriptions = string.Join("\n> ", weaponStats.affixes.Select(GetAffixDescription));
            affixText.text = GetDescription() + "\n> " + affixDescriptions;
        }
    }

    /// <summary>
    /// Levels 0 to 15 map to lowercase numerals, and 0 gives an empty string. ElementAtOrDefault
    /// returns null for any index outside the array, so other levels show nothing.
    /// </summary>
    private string ToRoman(int number) =>
        new[] { "", "i", "ii", "iii", "iv", "v", 
                "vi", "vii", "viii", "ix", "x", 
                "xi", "xii", "xiii", "xiv", "xv" }
            .ElementAtOrDefault(number) ?? "";
    
    private string GetAffixDescription(Affix affix)
    {
        string GetEffectColor(string effect)
        {
            // The match ignores case but keeps the original spelling in the output. Unlisted
            // effects are shown in white.
            return effect.ToLower() switch
            {
                "burning" or "burn" => $"<color=#FF8010>{effect}</color>",
                "chilled" or "chill" => $"<color=#469AFF>{effect}</color>",
                "poisoned" or "poison" => $"<color=#00FF30>{effect}</color>",
                "bleeding" or "bleed" => $"<color=#FF1D58>{effect}</color>",
                _ => $"<color=white>{effect}</color>"
            };
        }
        
        string GetCriticalChanceColor(float chance)
        {
            // Chances up to 20 use green and the shorter "chance" wording. Anything above 20 uses
            // gold with "hit chance".
            return chance <= 20 
                ? $"<color=#86D98C>+{chance}%</color> <color=#9BA4FF>critical</color> <color=#86D98C>chance</color>"
                : $"<color=#FFC323>+{chance}%</color> <color=#9BA4FF>critical</color> <color=#FFC323>hit chance</color>";
        }
        
        string GetEvadeChanceColor(float chance) => chance <= 30
            ? $"<color=#86D98C>{affix.value}% to evade incoming damage</color>" 
            : $"<color=#FFC323>{chance}% to evade incoming damage</color>";
        
        // Damage boosts below 45 are green, and 45 or more are gold.
        string GetBaseDamageColor(float damage) => damage < 45
            ? $"<color=#86D98C>+{damage}%</color> <color=#FF5B5B>damage</color>"
            : $"<color=#FFC323>+{damage}%</color> <color=#FF5B5B>damage</color>";
        
        // Only a value of exactly 35 is shown in gold; every other value is green.
        string GetDamageEffectColor(float value) => value == 35 
            ? $"<color=#FFC323>+{affix.value}% damage to</color> {GetEffectColor(affix.targetEffect)} <color=#FFC323>enemies</color>" 
            : $"<color=#86D98C>+{affix.value}% damage to</color> {GetEffectColor(affix.targetEffect)} <color=#86D98C>enemies</color>";

        return affix.type switch
        {
            AffixType.BaseDamageBoost => GetBaseDamageColor(affix.value),
            AffixType.DamageVsEffect => GetDamageEffectColor(affix.value),
            AffixType.ApplyEffect => $"<color=#86D98C>+{affix.value}% chance to {GetEffectColor(affix.targetEffect)} enemies</color>",
            AffixType.OnKillSpeedBoost => "<color=#86D98C>Increase</color> <color=#E2FF81>movement speed</color> <color=#86D98C>after a kill</color>",
            AffixType.CritialHitChance => GetCriticalChanceColor(affix.value),
            AffixType.BelowHalfHealthBoost => $"<color=#86D98C>+{affix.value}% damage below 50%</color> <color=#FF7DC6>health</color>",
            AffixType.EvadeAttack => GetEvadeChanceColor(affix.value),
            AffixType.EmpowerAttack => $"<color=#EEA2FF>{affix.value}% chance to</color> <color=#FFFFFF>empower</color> <color=#EEA2FF>the weapon after a hit</color>",
            AffixType.ChainLightning => $"<color=#EEA2FF>50% chance to</color> <color=#00FFF8>chain lightning</color> <color=#EEA2FF>to {affix.value} nearby {(affix.value == 1 ? "enemy" : "enemies")}</color>",
            AffixType.LifeSteal => $"<color=#FFC323>Restores {affix.value}%</color> <color=#FF7DC6>health</color> <color=#FFC323>on hit</color>",
            _ => "Unknown affix"
        };
    }
}
