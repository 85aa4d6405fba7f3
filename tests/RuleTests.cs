/*
 * Each test forces an edge state before or during a start, such as depth, purchase count, coins,
 * quality, or a saved PlayerPrefs value. It then checks the price shown, the refusal message, or
 * the text formatting. Positions follow the same 3-unit walk grid from the start room as the job
 * tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and refusals that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void ShopPotionPriceGrowsWithDepthAndPurchases()
    {
        RoomManager.currentDepth = 3;
        StartDungeon();
        PlayerHealth.health = 10;
        // With depth 3 and two earlier purchases, the shop potion (one step right and one up) must
        // be priced at 1080.
        Get<HealthPotionScale>("ShopPotion").purchaseCount = 2;
        Walk(1, 1);
        Interact();
        Assert.Equal("1080", Text("PriceIcon/PriceText"));
    }

    [Fact]
    public void AWeaponIsPricedOnlyFromAnotherDepthAndUntilBought()
    {
        StartDungeon();
        Walk(1, 0);
        Interact();
        // The sword, which lies on the current depth, shows no price.
        Assert.Null(Find("PriceIcon"));
        Interact();
        CoinManager.coins = 1000;
        Walk(-1, 0, 2);
        Interact();
        // Two steps left lead to the bow, which does show a price.
        Assert.NotNull(Find("PriceIcon"));
        Interact();
        Interact();
        Interact();
        Interact();
        // After the purchase the bow's card reappears with no price, because it has been bought.
        Assert.StartsWith("Bow", Text("CardsMenu/OtherCardOutline/NameText"));
        Assert.Null(Find("PriceIcon"));
    }

    [Fact]
    public void PurchasesAreRefusedWhenShortOnCoinsOrAtFullHealthOrMaximumQuality()
    {
        StartDungeon();
        Walk(0, 1);
        Interact();
        Interact();
        // At full health (100) the free potion is refused: it stays in place, and the message
        // clears within 1.6 s.
        Assert.Equal("Maximum health", Text("PriceIcon/PoorText"));
        Assert.NotNull(Find("SmallPotion"));
        Do("wait 1.6");
        Assert.Null(Find("PoorText"));
        Do("press ControllerBack");
        Walk(0, -1);
        TakeSword();
        Walk(-1, 0);
        Interact();
        Interact();
        // With zero coins, buying the bow is refused and the Poor sound plays.
        Assert.Equal("Not enough coins", Text("PriceIcon/PoorText"));
        Assert.Contains(Sounds(), s => s.Contains("Poor"));
        Do("press ControllerBack");
        Get<WeaponStatsGenerator>("Sword").UpgradeQuality(9);
        CoinManager.coins = 100000;
        Walk(0, 1);
        Interact();
        Interact();
        // After UpgradeQuality(9) the blacksmith refuses further upgrades and leaves the 100000
        // coins untouched.
        Assert.Equal("Maximum quality", Text("QualityPrice/PoorText"));
        Assert.Equal(100000, CoinManager.coins);
    }

    [Fact]
    public void DodgeWhilePausedAndPauseOrMapBeforeTheDungeonStartsAreIgnored()
    {
        Do("click StartScreen StartGame");
        // Waiting in 0.01 s steps stops on the first frame after the dungeon loads, which is when
        // Escape and Map are tested.
        while (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0)
        {
            Do("wait 0.01");
        }
        Do("press Escape", "press Map");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Find("MapMenu"));
        Do("wait 0.1", "press Escape", "press Dodge", "press Escape", "wait 0.5");
        // The dodge is pressed while paused and must not move the player from x = 0.
        Assert.Equal(0f, Position.x);
    }

    [Fact]
    public void VolumesBelowMinusFiftyDecibelsSnapToSilence()
    {
        Do("wait 0.1", "click StartScreen Options", "slide SFXSlider -50");
        Assert.Equal(-50f, Mixer("SFX"));
        Do("slide SFXSlider -51");
        // -50 dB is kept, but -51 is forced to -80 in both the mixer and the saved SFXVolume.
        Assert.Equal((-80f, -80f), (Mixer("SFX"), PlayerPrefs.GetFloat("SFXVolume")));
    }

    [Fact]
    public void TotalTimeIsShownAsHoursMinutesSeconds()
    {
        PlayerPrefs.SetFloat("TotalTimePlayed", 3725f);
        Restart();
        // 3725 s = 3600 + 120 + 5, which is shown as 01:02:05.
        Assert.Equal("Total Time Played: 01:02:05", Text("TotalTimePlayed"));
    }

    [Fact]
    public void CardsShowRomanLevelsAndEachAffixInItsColour()
    {
        StartDungeon();
        TakeSword();
        WeaponStatsGenerator sword = Get<WeaponStatsGenerator>("Sword");
        sword.level = 14;
        sword.affixes = new List<Affix>
        {
            new Affix { type = AffixType.DamageVsEffect, value = 35, targetEffect = "Chilled" },
            new Affix { type = AffixType.ChainLightning, value = 1 },
            new Affix { type = AffixType.EvadeAttack, value = 31 },
            new Affix { type = AffixType.CritialHitChance, value = 20 }
        };
        Do("press Escape");
        // Level 14 is shown in lower-case Roman numerals as xiv.
        Assert.Contains("Lv. xiv (+0)", Text("WeaponCard/NameText"));
        // Splitting on "\n> " and skipping the first part leaves one string per affix, in list
        // order. A ChainLightning value of 1 reads as a 50% chance to reach 1 enemy.
        Assert.Equal(new[]
        {
            "<color=#FFC323>+35% damage to</color> <color=#469AFF>Chilled</color> <color=#FFC323>enemies</color>",
            "<color=#EEA2FF>50% chance to</color> <color=#00FFF8>chain lightning</color> <color=#EEA2FF>to 1 nearby enemy</color>",
            "<color=#FFC323>31% to evade incoming damage</color>",
            "<color=#86D98C>+20%</color> <color=#9BA4FF>critical</color> <color=#86D98C>chance</color>"
        }, Text("WeaponCard/AffixText").Split("\n> ").Skip(1));
    }

    [Fact]
    public void UpgradesAndReforgesRaiseStatsAndPricesWithinTheAffixRanges()
    {
        StartDungeon();
        WeaponStatsGenerator sword = Get<WeaponStatsGenerator>("Sword");
        (float damage, int quality, int reforge) = (sword.trueDamage, sword.qualityPrice, sword.reforgePrice);
        sword.UpgradeQuality(1);
        // One quality step multiplies trueDamage by 1.1 and raises the quality price.
        Assert.Equal(damage * 1.1f, sword.trueDamage, 3);
        Assert.True(sword.qualityPrice > quality);
        reforge = sword.reforgePrice;
        for (int i = 0; i < 20; i++)
        {
            sword.ReRollAffixes();
            // Each reroll must raise the reforge price further, keep evade and critical values
            // between 5 and 40, and set criticalHitChance to 5 plus the sum of the critical
            // affixes.
            Assert.True(sword.reforgePrice > reforge);
            reforge = sword.reforgePrice;
            Assert.All(sword.affixes.Where(a => a.type == AffixType.EvadeAttack || a.type == AffixType.CritialHitChance), a => Assert.InRange(a.value, 5, 40));
            Assert.Equal(5f + sword.affixes.Where(a => a.type == AffixType.CritialHitChance).Sum(a => a.value), sword.criticalHitChance);
        }
        // The buy price is trueDamage × 5, rounded.
        Assert.Equal(Mathf.RoundToInt(sword.trueDamage * 5), sword.price);
    }
}
