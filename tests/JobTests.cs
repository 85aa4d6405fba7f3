/*
 * Each test starts the game through the GameHost built by GameTest and drives it with typed
 * commands (wait, click, press, move, look, slide, toggle, select). It then checks scene objects,
 * UI text, static counters, mixer levels or the captured sound lines. Dungeon tests mostly begin
 * with StartDungeon and often TakeSword, so every Walk is measured from the start room in 3-unit
 * steps. Coins and health are set straight on the static fields to reach a state before the
 * interaction under test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of ../shared/JOBS.md, run as the start runs it.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartGameFadesInTheLoadingImageStopsTheMusicAndLoadsTheDungeon()
    {
        Do("wait 0.1", "click StartScreen StartGame", "wait 0.5");
        // Half a second after the click the image alpha sits between 0.4 and 0.6, so the fade is
        // expected to take about one second.
        Assert.InRange(Get<Image>("LoadingScreen").color.a, 0.4f, 0.6f);
        Assert.False(Get<MusicManager>("MusicManager").musicSource.isPlaying);
        // This brings the total to 1.1 s after the click, by which point build index 1, the
        // dungeon scene with its RoomManager, must be active.
        Do("wait 0.6");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Find("RoomManager"));
    }

    [Fact]
    public void OptionsOpenAndCloseBackDoesNothingOnTheMainScreenSelectionIsKeptAndQuitEnds()
    {
        Do("wait 0.1", "click StartScreen Options", "wait 0.05");
        // Opening the options must move the selection onto BackButton so a controller can act at
        // once.
        Assert.Equal("BackButton", EventSystem.current.currentSelectedGameObject.name);
        // The first ControllerBack closes the options; the second, pressed on the main screen,
        // must change nothing.
        Do("press ControllerBack", "wait 0.05", "press ControllerBack", "wait 0.05");
        Assert.Null(Find("OptionsMenu"));
        // Clearing the selection and waiting a frame checks that the screen puts PlayButton back
        // when nothing is selected.
        EventSystem.current.SetSelectedGameObject(null);
        Do("wait 0.05");
        Assert.Equal("PlayButton", EventSystem.current.currentSelectedGameObject.name);
        Do("click StartScreen Quit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void MusicFadesToTheLobbyOnPauseAndTheGameTrackResumesWhereItStopped()
    {
        Do("wait 0.1");
        Assert.Equal("Lobby", Get<MusicManager>("MusicManager").musicSource.clip.name);
        StartDungeon();
        AudioSource music = Get<MusicManager>("MusicManager").musicSource;
        Do("wait 1");
        // The Game track's playback position is recorded so the resume can be compared against it.
        float stoppedAt = music.time;
        Do("press Escape", "wait 0.25");
        // Checked 0.25 s into the pause, the Music group must lie strictly between -80 and -10 dB,
        // which shows the fade is still running.
        Assert.InRange(Mixer("Music"), -79f, -11f);
        Do("wait 2");
        Assert.Equal(("Lobby", -10f), (music.clip.name, Mixer("Music")));
        Do("press Escape", "wait 0.6");
        // Unpausing must bring back the Game clip within 0.15 s of the saved time, so playback
        // resumes rather than restarting from zero.
        Assert.Equal(("Game", true), (music.clip.name, music.isPlaying));
        Assert.InRange(music.time, stoppedAt, stoppedAt + 0.15f);
        Do("click MusicManager Alert");
        // Alert creates a temporary TempAudio object, which must be gone after 1.1 s.
        Assert.NotNull(Find("TempAudio"));
        Do("wait 1.1");
        Assert.Null(Find("TempAudio"));
        Do("press Escape", "wait 2");
        // Calling the static switch directly, while the pause is fading back, must leave the Game
        // clip playing.
        MusicManager.SwitchToMusic("Game");
        Assert.Equal(("Game", true), (music.clip.name, music.isPlaying));
    }

    [Fact]
    public void SettingsSetTheMixerAndAreLoadedBackOnTheNextStart()
    {
        Do("wait 0.1", "click StartScreen Options", "slide MusicSlider -30", "toggle MouseToggle on", "toggle RotateToggle on");
        Assert.Equal(-30f, Mixer("Music"));
        // Turning MouseToggle on hides the cursor and locks it.
        Assert.Equal((false, CursorLockMode.Locked), (Cursor.visible, Cursor.lockState));
        // Restart saves PlayerPrefs to this test's file and builds a new host, so the checks below
        // only pass if the settings are read back from the file.
        Restart();
        // Clearing the captured sounds limits the final check to this second start.
        Sounds();
        Do("wait 0.1", "click StartScreen Options");
        Assert.Equal(-30f, Mixer("Music"));
        Assert.Equal(-30f, Get<Slider>("MusicSlider").value);
        Assert.True(Get<Toggle>("RotateToggle").isOn);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Loading the saved value into the slider must not play the slider-change sound.
        Assert.DoesNotContain(Sounds(), s => s.Contains("ChangeSlider"));
    }

    [Fact]
    public void WalkingMovesAtMoveSpeedWithStepSoundsAndABoostLastsTwoSecondsFromTheLastOne()
    {
        StartDungeon();
        Sounds();
        Do("move 1 0", "wait 2");
        // At moveSpeed 9, two seconds of movement give 18 units; the half-unit margin allows for
        // frame steps.
        Assert.InRange(Position.x, 17.5f, 18.5f);
        Assert.Equal("CyrusWalkingV2", Get<Animator>("Player").state);
        Assert.Equal(5, Sounds().Count(s => s.Contains("Walk")));
        Do("click Player TriggerSpeedBoost", "wait 1.5", "click Player TriggerSpeedBoost", "wait 1.9");
        // The second boost comes 1.5 s after the first, and 1.9 s later (3.4 s after the first)
        // the speed is still 13.95, which is 9 × 1.55. The two seconds therefore count from the
        // latest boost.
        Assert.Equal(13.95f, PlayerMovement.moveSpeed);
        Do("wait 0.2", "move 0 0", "wait 0.05");
        // At 2.1 s after the second boost the speed is back to the base 9.
        Assert.Equal(9f, PlayerMovement.moveSpeed);
        Assert.Equal("CyrusIdleV2", Get<Animator>("Player").state);
    }

    [Fact]
    public void DodgeThrustsTheFacingWayEmptiesTheDashBarAndWaitsASecond()
    {
        StartDungeon();
        Do("press Dodge", "wait 0.05");
        // The dash bar empties as soon as the dodge starts.
        Assert.Equal(0f, Get<Slider>("DashSlider").value);
        // The second press comes 0.55 s after the first, inside the cooldown. With no movement
        // input the player faces +x, so the position after one dodge is expected to be between 2
        // and 2.5.
        Do("wait 0.5", "press Dodge", "wait 0.5");
        float dodged = Position.x;
        Assert.InRange(dodged, 2f, 2.5f);
        Assert.Equal(1f, Get<Slider>("DashSlider").value);
        Do("press Dodge", "wait 0.5");
        // A third press after the bar refills doubles the distance, which proves the second press
        // was ignored.
        Assert.Equal(2 * dodged, Position.x, 3);
    }

    [Fact]
    public void EscapePausesWithTheWeaponCardAndOptionsCloseInnermostFirst()
    {
        StartDungeon();
        TakeSword();
        Do("press Escape", "wait 0.05");
        Assert.Equal(0f, Time.timeScale);
        Assert.StartsWith("Sword", Text("WeaponCard/NameText"));
        // ControllerBack with options open over the pause closes only the options.
        Do("click Canvas Options", "press ControllerBack");
        Assert.NotNull(Find("PauseMenu"));
        // Escape with options open closes both menus; the 2 s wait lets the music fade back to the
        // Game track.
        Do("click Canvas Options", "press Escape", "wait 2");
        Assert.Null(Find("PauseMenu"));
        Assert.Null(Find("OptionsMenu"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Game", Get<MusicManager>("MusicManager").musicSource.clip.name);
        // Escape immediately followed by ControllerBack opens and then closes the pause, leaving
        // the time scale at 1.
        Do("press Escape", "press ControllerBack");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MapOpensAndClosesButNotOverThePauseMenu()
    {
        StartDungeon();
        Do("press Map");
        Assert.NotNull(Find("MapMenu"));
        Assert.NotNull(Find("CyrusIcon"));
        // This closes the map and pauses, and Map pressed while paused must not reopen it.
        Do("press Map", "press Escape", "press Map");
        Assert.Null(Find("MapMenu"));
    }

    [Fact]
    public void BuyingAWeaponTakesCoinsAndDropsTheHeldOneWhereTheNewOneLay()
    {
        StartDungeon();
        TakeSword();
        Assert.Equal(Player.transform, Find("Sword").transform.parent);
        CoinManager.coins = 1000;
        // With the sword taken, the player is back at the start, and one step left reaches the
        // bow.
        Walk(-1, 0);
        Interact();
        int price = Get<WeaponStatsGenerator>("Bow").price;
        Assert.Equal(price.ToString(), Text("PriceIcon/PriceText"));
        Assert.StartsWith("Bow", Text("CardsMenu/OtherCardOutline/NameText"));
        Assert.StartsWith("Sword", Text("CardsMenu/ActiveWeaponCardOutline/NameText"));
        Interact();
        Assert.Equal(1000 - price, CoinManager.coins);
        Assert.Equal(Player.transform, Find("Bow").transform.parent);
        // The dropped sword is reparented under BowGenerator at x = -3, the spot where the bow
        // lay. It takes its SwordSprite form, while the bow gets its BowWeapon object.
        Assert.Equal("BowGenerator", Find("Sword").transform.parent.gameObject.name);
        Assert.Equal(-3f, Find("Sword").transform.position.x, 0.01f);
        Assert.NotNull(Find("SwordSprite"));
        Assert.NotNull(Find("BowWeapon"));
    }

    [Fact]
    public void PotionsHealUpToOneHundredAndTheShopPotionComesBackPricier()
    {
        StartDungeon();
        PlayerHealth.health = 50;
        Walk(0, 1);
        Interact();
        // The potion one step up is free: its card shows price "0".
        Assert.Equal(("Small Health Potion", "0"), (Text("OtherCardOutline/NameText"), Text("PriceIcon/PriceText")));
        Interact();
        // It heals 10, from 50 to 60, and is then removed.
        Assert.Equal(60f, PlayerHealth.health);
        Assert.Null(Find("SmallPotion"));
        CoinManager.coins = 1000;
        Walk(1, 0);
        Interact();
        // The shop potion, at (3, 3) from the start, costs 250 at depth 1 and heals 35.
        Assert.Equal("250", Text("PriceIcon/PriceText"));
        Interact();
        Assert.Equal((95f, 750), (PlayerHealth.health, CoinManager.coins));
        Do("wait 1.5");
        Interact();
        // After 1.5 s the potion is back at 375 (250 × 1.5). Its heal is capped, reaching 100
        // rather than 130, and 750 - 375 leaves 375 coins.
        Assert.Equal("375", Text("PriceIcon/PriceText"));
        Interact();
        Assert.Equal((100f, 375), (PlayerHealth.health, CoinManager.coins));
    }

    [Fact]
    public void TheBlacksmithUpgradesQualityAndReforgesForItsPrices()
    {
        StartDungeon();
        TakeSword();
        WeaponStatsGenerator sword = Get<WeaponStatsGenerator>("Sword");
        CoinManager.coins = 100000;
        GameObject player = Player;
        player.SetActive(false);
        player.SetActive(true);
        // A diagonal step from the start reaches the blacksmith.
        Walk(-1, 1);
        Interact();
        // The price is read before paying, because the purchase raises qualityPrice.
        int qualityPrice = sword.qualityPrice;
        Assert.Equal(qualityPrice.ToString(), Text("QualityPrice/PriceText"));
        Interact();
        Assert.Equal((1, 100000 - qualityPrice), (sword.quality, CoinManager.coins));
        Assert.Contains("(+1)", Text("BlacksmithMenu/ActiveWeaponCardOutline/NameText"));
        // The label must then show the new, higher quality price.
        Assert.Equal(sword.qualityPrice.ToString(), Text("QualityPrice/PriceText"));
        Do("select ReforgeButton");
        // As with quality, the reforge price is captured before paying and the label must then
        // show the new one.
        int reforgePrice = sword.reforgePrice;
        Interact();
        Assert.Equal(100000 - qualityPrice - reforgePrice, CoinManager.coins);
        Assert.Equal(sword.reforgePrice.ToString(), Text("ReforgePrice/PriceText"));
    }

    [Fact]
    public void TheStaircaseLoadsTheNextFloorWithThePlayerAndItsWeapon()
    {
        StartDungeon();
        TakeSword();
        GameObject player = Player;
        RoomManager firstRoom = Get<RoomManager>("RoomManager");
        Walk(0, -1);
        Interact();
        Assert.Equal(2, RoomManager.currentDepth);
        // The same player object is carried onto the new floor, while the RoomManager is a new
        // instance.
        Assert.Same(player, Player);
        Assert.NotSame(firstRoom, Get<RoomManager>("RoomManager"));
        Assert.Equal(player.transform, Find("Sword").transform.parent);
        Walk(0, -1);
        Interact();
        Assert.Equal(3, RoomManager.currentDepth);
        Do("press Escape");
        // Escape must still pause on the third floor.
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void TheWeaponCardShowsNameLevelDpsSpeedCriticalAndAffixes()
    {
        StartDungeon();
        TakeSword();
        WeaponStatsGenerator sword = Get<WeaponStatsGenerator>("Sword");
        Do("press Escape");
        Assert.Equal("Sword - <color=yellow>Lv. i (+0)</color>", Text("WeaponCard/NameText"));
        // The bonus is the rounded percentage by which trueDamage exceeds baseDPS; for example, 11
        // over 10 gives 10.
        int bonus = Mathf.RoundToInt((sword.trueDamage / sword.baseDPS - 1) * 100);
        Assert.Equal($"<color=#FF5B5B><size=6>{Mathf.RoundToInt(sword.trueDamage)} DPS</size></color> <color=yellow>(+{bonus}%)</color>", Text("WeaponCard/DamageText"));
        Assert.Equal("0.50s Attack Speed", Text("WeaponCard/AttackSpeedText"));
        Assert.Equal($"{sword.criticalHitChance}% <color=#9BA4FF>Critical</color> Chance", Text("WeaponCard/CriticalText"));
        Assert.StartsWith("Deals +10% damage after resetting\n> ", Text("WeaponCard/AffixText"));
        // The affix text has three lines: the fixed line for this weapon, then lines that start
        // with "> ".
        Assert.Equal(3, Text("WeaponCard/AffixText").Split('\n').Length);
    }

    [Fact]
    public void AttackTurnsTheHitboxOnPlaysTheSwingAndIsResetWhenDropped()
    {
        StartDungeon();
        TakeSword();
        Do("click SwordWeapon Attack", "wait 0.05");
        Assert.True(Get<BoxCollider2D>("SwordWeapon").enabled);
        Assert.Equal("Swing", Get<Animator>("SwordWeapon").state);
        // These clicks call the animation event methods directly. After DisableDamage, a further
        // Attack must leave the hitbox off, and DisableRotate sets the static flag.
        Do("click SwordWeapon StartingSwingAnimation", "click SwordWeapon DisableDamage", "click SwordWeapon Attack", "click SwordWeapon DisableRotate", "wait 0.05");
        Assert.False(Get<BoxCollider2D>("SwordWeapon").enabled);
        Assert.True(WeaponAnimationManager.disableRotate);
        WeaponAnimationManager sword = Get<WeaponAnimationManager>("SwordWeapon");
        CoinManager.coins = 1000;
        Walk(-1, 0);
        Interact();
        Interact();
        // Dropping the sword through the bow purchase clears its starting-animation flag and
        // returns it to SwordSprite.
        Assert.False(sword.isStartingAnimation);
        Assert.NotNull(Find("SwordSprite"));
    }

    [Fact]
    public void ArrowsFlyAlongTheAimLoseDamageAndBreakOnWalls()
    {
        StartDungeon();
        CoinManager.coins = 1000;
        Walk(-1, 0);
        // Here the sword is not taken, so two Interacts open and buy the bow.
        Interact();
        Interact();
        WeaponDamage bow = Get<WeaponDamage>("BowWeapon");
        bow.empowered = true;
        Do("look 0 1", "wait 0.05", "click BowWeapon Attack", "wait 0.05");
        GameObject arrow = Find("Arrow(Clone)");
        WeaponDamage damage = arrow.GetComponent<WeaponDamage>();
        float full = damage.Damage;
        // Looking straight up gives the arrow a z rotation of 90 degrees.
        Assert.Equal(90f, arrow.transform.rotation.eulerAngles.z, 3);
        // The empowered flag on the bow is carried over to the arrow.
        Assert.True(damage.empowered);
        damage.empowered = false;
        Do("wait 0.05");
        // After the shot the bow's flag reads false. Setting it again shows that it stays set and
        // is not cleared every frame.
        Assert.False(bow.empowered);
        bow.empowered = true;
        Do("wait 0.05");
        Assert.True(bow.empowered);
        Do("wait 0.2");
        // Damage fades over flight: after 0.3 s the ratio is between 0.5 and 0.65 of the starting
        // value, and by 0.8 s it holds at 0.15.
        Assert.InRange(damage.Damage / full, 0.5f, 0.65f);
        Do("wait 0.5");
        Assert.Equal(0.15f, damage.Damage / full, 3);
        Do("look 1 0", "wait 0.5", "click BowWeapon Attack", "wait 1");
        // Of the two arrows fired, only one is still in Host.Objects; after 4 more seconds none
        // remains.
        Assert.Single(Host.Objects, o => o.name == "Arrow(Clone)");
        Do("wait 4");
        Assert.Null(Find("Arrow(Clone)"));
    }

    [Fact]
    public void CountersShowTheRunAndTheSavedTotalGrowsAcrossStarts()
    {
        StartDungeon();
        RoomManager.enemiesKilled = 3;
        RoomManager.timePlayed = 125.6f;
        Do("wait 0.05");
        Assert.Equal("Enemies Killed: 3", Text("EnemiesKilled"));
        // 125.6 s is shown as 2m 6s, so the seconds are rounded up from 5.6 to 6.
        Assert.Equal("Time Played: 2m 6s", Text("TimePlayed"));
        Do("wait 3");
        Restart();
        // The saved total is 3 seconds, the time that actually elapsed, not the 125.6 written to
        // timePlayed.
        Assert.Equal("Total Time Played: 00:00:03", Text("TotalTimePlayed"));
    }
}
