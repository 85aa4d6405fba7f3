/*
 * Builds the title and dungeon scenes in code. Make creates a named, placed object, Add attaches a
 * component, and Set fills its fields by name through reflection, in the way serialized references
 * would be filled. BuildTitle wires the music manager, the start screen and an options menu.
 * BuildDungeon wires the player with its HUD and menus, two weapons, two potions, and the anvil,
 * staircase and wall. Both scenes share this GameHost's single mixer and SFX group, and some
 * references force an order: an object must exist before a field can point at it.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's two scenes, built in code as the editor's scene files would hold them: only the
/// objects, child names and serialized references that the scripts look up. Art is left blank.
/// </summary>
public partial class GameHost
{
    /// <summary>
    /// One mixer instance for both scenes, so volumes set from the title's options carry into the
    /// dungeon.
    /// </summary>
    private readonly AudioMixer mixer = new AudioMixer { name = "MainMixer" };

    /// <summary>The mixer asset that both scenes share.</summary>
    public AudioMixer Mixer => mixer;
    private readonly AudioMixerGroup sfxGroup = new AudioMixerGroup { name = "SFX" };

    /// <summary>
    /// Mono clips at 44100 Hz of the given length; for example, Clip("Lobby", 90) has 3,969,000
    /// samples, so its length is 90 s.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    private static GameObject Make(string name, Transform parent = null, bool active = true, float x = 0, float y = 0)
    {
        GameObject made = new GameObject(name);
        // False keeps the local position, so the coordinates given are relative to the parent.
        made.transform.SetParent(parent, false);
        made.transform.localPosition = new Vector3(x, y, 0);
        made.SetActive(active);
        return made;
    }

    /// <summary>
    /// Fields come as name, value pairs, which Set applies after the component is added.
    /// </summary>
    private static T Add<T>(GameObject target, params object[] fields) where T : Component, new()
    {
        T component = target.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    private static TextMeshProUGUI Text(string name, Transform parent, string text = "", bool active = true)
    {
        return Add<TextMeshProUGUI>(Make(name, parent, active), "text", text);
    }

    private void BuildTitle()
    {
        GameObject music = Make("MusicManager");
        // The first AudioSource becomes musicSource and the second becomes SFXSource.
        Add<MusicManager>(music, "audioMixer", mixer, "musicSource", music.AddComponent<AudioSource>(), "SFXSource", music.AddComponent<AudioSource>(),
            "lobby", Clip("Lobby", 90), "game", Clip("Game", 120), "alertClip", Clip("Alert", 1), "buttonPress", Clip("ButtonPress", 0.2f),
            "changeSlider", Clip("ChangeSlider", 0.1f), "sfxMixerGroup", sfxGroup);
        Add<EventSystem>(Make("EventSystem"));

        Transform canvas = Make("Canvas").transform;
        Image loading = Add<Image>(Make("LoadingScreen", canvas), "enabled", false);
        GameObject play = Make("PlayButton", canvas);
        // These buttons have no components; commands reach them by name alone.
        Make("OptionsButton", canvas);
        Make("QuitButton", canvas);
        Add<TotalTimePlayed>(Text("TotalTimePlayed", canvas).gameObject);
        GameObject options = BuildOptions(canvas);
        // BackButton is found under the options menu just built, so BuildOptions must run before
        // this line.
        Add<StartScreen>(Make("StartScreen"), "loadingScreen", loading, "backButton", options.transform.Find("BackButton").gameObject,
            "playButton", play, "optionsMenu", options);
    }

    /// <summary>
    /// The options menu, inactive, and its SettingSaver on the always active parent, so the saved
    /// settings load when the scene starts.
    /// </summary>
    private GameObject BuildOptions(Transform parent)
    {
        GameObject options = Make("OptionsMenu", parent, false);
        Make("BackButton", options.transform);
        SettingSaver saver = parent.gameObject.AddComponent<SettingSaver>();
        Slider Volume(string name, System.Action changed)
        {
            // Volume sliders span the mixer range from -80 to 0 dB and start at -10.
            Slider slider = Add<Slider>(Make(name, options.transform), "minValue", -80f, "maxValue", 0f, "current", -10f);
            // The listener drops the new value and calls the saver's method without arguments.
            slider.onValueChanged.AddListener(v => changed());
            return slider;
        }
        Toggle Switch(string name, System.Action changed)
        {
            Toggle toggle = Add<Toggle>(Make(name, options.transform));
            toggle.onValueChanged.AddListener(v => changed());
            return toggle;
        }
        // Volume and Switch run while this argument list is built, so the listeners are attached
        // before the saver's fields point at the controls; they fire only on later changes.
        Set(saver, "audioMixer", mixer, "musicSlider", Volume("MusicSlider", saver.SetMusicVolume), "SFXSlider", Volume("SFXSlider", saver.SetSFXVolume),
            "turningToggle", Switch("TurningToggle", saver.ChangeTurningToggle), "rotateToggle", Switch("RotateToggle", saver.ChangeRotateToggle),
            "mouseToggle", Switch("MouseToggle", saver.ChangeMouseToggle));
        return options;
    }

    private void BuildDungeon()
    {
        GameObject room = Make("RoomManager");
        Add<RoomManager>(room);
        Add<SingletonManager>(room);
        Add<TotalTimePlayedManager>(Make("TotalTimePlayedManager"));
        Add<CameraShake>(Make("GameCamera"));
        Add<EventSystem>(Make("EventSystem"));

        GameObject player = Make("Player");
        player.tag = "Player";
        // Damping 10 slows the player quickly: each Step of 1/60 s scales its velocity by 1 / (1 +
        // 10/60), about 0.857.
        Add<Rigidbody2D>(player, "linearDamping", 10f);
        Add<BoxCollider2D>(player);
        Animator animator = Add<Animator>(player);
        // The HUD and every menu hang under the player, so they move with it and belong to the
        // player's hierarchy.
        Transform canvas = Make("Canvas", player.transform).transform;
        Slider dash = Add<Slider>(Make("DashSlider", canvas), "current", 1f);
        Image fill = Add<Image>(Make("Fill", dash.transform));
        TextMeshProUGUI killed = Text("EnemiesKilled", canvas);
        Add<EnemiesKilled>(killed.gameObject, "text", killed);
        TextMeshProUGUI played = Text("TimePlayed", canvas);
        Add<TimePlayed>(played.gameObject, "text", played);

        GameObject pause = Make("PauseMenu", canvas, false);
        GameObject resume = Make("ResumeButton", pause.transform);
        Make("OptionsButton", pause.transform);
        // This adds a second SettingSaver, on the player's canvas, for the dungeon's own options
        // menu.
        GameObject options = BuildOptions(canvas);
        GameObject cards = Make("CardsMenu", canvas, false);
        GameObject potions = Make("HealthPotionMenu", canvas, false);
        GameObject blacksmith = Make("BlacksmithMenu", canvas, false);
        // Both shop menus get the same child path, Arrow/PriceIcon, holding PriceText and a hidden
        // PoorText.
        foreach (GameObject menu in new[] { cards, potions })
        {
            Transform price = Make("PriceIcon", Make("Arrow", menu.transform).transform).transform;
            Text("PriceText", price);
            Add<PoorCoroutines>(Text("PoorText", price, "Not enough coins", false).gameObject);
        }
        foreach (string price in new[] { "QualityPrice", "ReforgePrice" })
        {
            Transform icon = Make(price, blacksmith.transform).transform;
            Text("PriceText", icon);
            Add<PoorCoroutines>(Text("PoorText", icon, "Not enough coins", false).gameObject);
        }
        GameObject qualityButton = Make("QualityButton", blacksmith.transform);
        Make("ReforgeButton", blacksmith.transform);
        Transform potionCard = Make("OtherCardOutline", potions.transform).transform;
        Text("NameText", potionCard);
        Text("HealthText", potionCard);

        // Added bare because the cards below need the reference; its fields are filled at the end,
        // once the menu manager exists.
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        GameObject Card(string name, Transform menu, bool switching = false)
        {
            Transform card = Make(name, menu).transform;
            Add<PauseMenuCardsUpdater>(card.gameObject, "nameText", Text("NameText", card), "damageText", Text("DamageText", card),
                "attackSpeedText", Text("AttackSpeedText", card), "criticalHitChanceText", Text("CriticalText", card),
                "affixText", Text("AffixText", card), "playerMovement", movement, "showSwitchingWeapon", switching);
            return card.gameObject;
        }
        Card("ActiveWeaponCardOutline", cards.transform);
        // Only the other card in the cards menu shows the switching weapon.
        Card("OtherCardOutline", cards.transform, true);
        Card("ActiveWeaponCardOutline", blacksmith.transform);
        GameObject map = Make("MapMenu", canvas, false);
        GameObject cyrus = Make("CyrusIcon", canvas, false);

        // The pause menu's weapon card is made inside this call; the default buttons are the pause
        // menu's Resume and the options menu's Back.
        PlayerMenuManager menus = Add<PlayerMenuManager>(canvas.gameObject, "playerMovement", movement, "pauseMenu", pause, "optionsMenu", options,
            "pauseMenuWeaponCard", Card("WeaponCard", pause.transform), "cardsMenu", cards, "healthPotionMenu", potions, "blacksmithMenu", blacksmith,
            "mapMenu", map, "cyrusIcon", cyrus, "defaultButton", resume, "defaultButtonOptions", options.transform.Find("BackButton").gameObject,
            "blacksmithButton", qualityButton, "poor", Clip("Poor", 0.5f), "spendCoin", Clip("SpendCoin", 0.5f));
        Set(movement, "animator", animator, "dashSlider", dash, "fillColor", fill, "playerMenuManager", menus,
            "walk1", Clip("Walk1", 0.2f), "walk2", Clip("Walk2", 0.2f), "walk3", Clip("Walk3", 0.2f), "dash", Clip("Dash", 0.3f),
            "pickUp", Clip("PickUp", 0.3f), "potion", Clip("Potion", 0.5f));

        // Depth 0 puts the sword on the current floor: at depth 1, with level 1, quality 0 and no
        // damage affix, trueDamage is 50, and WeaponDamage gives 50 × 30 / 60 = 25 per hit.
        Weapon("Sword", WeaponStatsGenerator.DamageType.Sword, 3, 0, 0, 50f, 30);
        // The bow is one floor deeper: at depth 1 it is level 2, worth 40 × 1.1 = 44, and a
        // 45-frame shot deals 44 × 45 / 60 = 33.
        Weapon("Bow", WeaponStatsGenerator.DamageType.Bow, -3, 0, RoomManager.currentDepth + 1, 40f, 45);
        Potion("SmallPotion", 0, 3, false);
        Potion("ShopPotion", 3, 3, true);
        Add<BoxCollider2D>(Make("Anvil", null, true, -3, 3)).gameObject.tag = "Anvil";
        Add<BoxCollider2D>(Make("Staircase", null, true, 0, -3)).gameObject.tag = "Staircase";
        GameObject wall = Make("Wall", null, true, 10, 0);
        // Walls resolves to index 8 in LayerMask's list.
        wall.layer = LayerMask.NameToLayer("Walls");
        // A 1 by 20 box at x = 10 spans y from -10 to 10.
        Add<BoxCollider2D>(wall, "size", new Vector2(1, 20));
    }

    /// <summary>Sets fields by name, as the inspector does.</summary>
    private static void Set(object target, params object[] fields)
    {
        // An odd count throws IndexOutOfRangeException, and a name with no matching instance field
        // throws NullReferenceException, because GetField returns null.
        for (int i = 0; i < fields.Length; i += 2)
        {
            target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        }
    }

    /// <summary>
    /// A weapon lying in the room: its holder, the pickup object with stats and card, the held
    /// weapon (hitbox, animation, attack) and the pickup sprite. A depth of 0 is this floor.
    /// </summary>
    private void Weapon(string name, WeaponStatsGenerator.DamageType type, float x, float y, int depth, float baseDPS, int attackFrames)
    {
        // Only the holder is placed; the pickup and its parts sit at the holder's position.
        GameObject holder = Make(name + "Generator", null, true, x, y);
        Add<WeaponGenerator>(holder);
        GameObject pickup = Make(name, holder.transform);
        pickup.tag = "Weapon";
        Add<BoxCollider2D>(pickup);
        WeaponStatsGenerator stats = Add<WeaponStatsGenerator>(pickup, "type", type, "depth", depth, "baseDPS", baseDPS, "attackFrames", attackFrames);
        Add<CardName>(pickup, "cardName", name, "cardSprite", Host.Prefab(name + "Card"));

        GameObject held = Make(name + "Weapon", pickup.transform, false);
        Add<BoxCollider2D>(held, "enabled", false);
        Add<WeaponDamage>(held, "weaponStatsGenerator", stats);
        MonoBehaviour animation;
        if (type == WeaponStatsGenerator.DamageType.Bow)
        {
            // BowAnimator clones this prefab for each shot, so the arrow's components go on the
            // prefab itself.
            GameObject arrow = Host.Prefab("Arrow");
            Add<Arrow>(arrow, "weaponDamage", Add<WeaponDamage>(arrow), "speed", 20f);
            Add<BoxCollider2D>(arrow, "size", new Vector2(0.5f, 0.2f));
            animation = Add<BowAnimator>(held, "arrowPrefab", arrow, "weaponStatsGenerator", stats);
        }
        else
        {
            // Melee weapons swing on their own Animator, which MeleeAnimator cross-fades to Swing.
            animation = Add<MeleeAnimator>(held, "animator", Add<Animator>(held));
        }
        // The animation component goes into the field named IWeaponReference.
        Add<WeaponAnimationManager>(held, "IWeaponReference", animation);
        GameObject sprite = Make(name + "Sprite", pickup.transform);
        Add<SpriteRenderer>(sprite);
        Add<SwitchWeaponManager>(pickup, "weaponStatsGenerator", stats, "weapon", held, "sprite", sprite);
    }

    private static void Potion(string name, float x, float y, bool shop)
    {
        GameObject potion = Make(name, null, true, x, y);
        potion.tag = "HealthPotion";
        Add<SpriteRenderer>(potion);
        Add<BoxCollider2D>(potion);
        Add<HealthPotionScale>(potion, "isShopPotion", shop);
    }
}
