/*
 * Runs the pause, options, map and in-world card menus (weapon swap, health potion, blacksmith),
 * along with the coin checks and charges behind them. OnEnable binds the escape, controller-back
 * and map input actions, and PlayerMovement calls the public card and purchase methods from its
 * interaction code. All menus share one isPaused flag that each open and each close flips. The
 * pause and card menus set Time.timeScale from that flag, freezing play, while the map leaves time
 * running. Per-menu open flags decide which menu Escape or back closes, and prices cached when a
 * card opens are read later when a purchase is charged.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using System.Collections;
using UnityEngine.EventSystems;

public class PlayerMenuManager : MonoBehaviour
{
    /// <summary>
    /// Created in Awake; OnEnable pulls its three actions from it, so Awake has to run first.
    /// </summary>
    private InputSystem_Actions inputActions;
    private InputAction escape;
    private InputAction back;
    private InputAction map;
    /// <summary>
    /// Found by object name in Awake; its loadPlayer flag gates opening the pause menu and the map.
    /// </summary>
    private RoomManager roomManager;

    [SerializeField]
    private PlayerMovement playerMovement;

    [Header ("-----Menus-----")]
    [SerializeField]
    private GameObject pauseMenu;
    [SerializeField]
    private GameObject optionsMenu;


    [Header ("-----Cards-----")]
    [SerializeField]
    private GameObject pauseMenuWeaponCard;
    [SerializeField]
    private GameObject cardsMenu;
    /// <summary>
    /// PlayerMovement reads these open flags to route the interact button, and Pause,
    /// ControllerBack and Map read them to decide what to close or whether opening is allowed.
    /// </summary>
    public bool cardsOpen;
    [SerializeField]
    private GameObject healthPotionMenu;
    public bool healthPotionCardsOpen;
    /// <summary>
    /// Computed in PotionCards and charged later by UpdateCoins(false); zero for a non-shop potion.
    /// </summary>
    private int healthPotionPrice;
    [SerializeField]
    private GameObject blacksmithMenu;
    public bool blacksmithOpen;
    /// <summary>
    /// Cached when the blacksmith opens and reused by CheckBlacksmithPrice to refresh the labels
    /// after each purchase.
    /// </summary>
    private GameObject qualityIcon;
    private GameObject reforgeIcon;
    private WeaponStatsGenerator weaponStats;


    [Header("-----Map-----")]
    [SerializeField]
    private GameObject mapMenu;
    [SerializeField]
    private GameObject cyrusIcon;


    [Header ("-----Buttons-----")]
    [SerializeField]
    private GameObject defaultButton;
    [SerializeField]
    private GameObject defaultButtonOptions;
    [SerializeField]
    private GameObject blacksmithButton;
    


    [Header ("--- Audio ---")]
    public AudioClip poor;
    public AudioClip spendCoin;


    /// <summary>
    /// The pause menu, the map and each card menu flip this on open and again on close, so a
    /// balanced open and close leaves it unchanged.
    /// </summary>
    private bool isPaused;
    private bool mapOpen;
    private bool pauseOpen;
    private bool optionsOpen;

    /// <summary>
    /// Set by UpdateCards; UpdateCoins(true) and ChoosePoorText(true) read them, so UpdateCards
    /// must run before either.
    /// </summary>
    private WeaponStatsGenerator switchingWeaponStats;
    private GameObject priceIcon;
    /// <summary>
    /// True when the open offer must be paid for: set for every potion card, and for a weapon only
    /// when UpdateCards finds it for sale; UpdateCoins charges nothing while it is false.
    /// </summary>
    private bool shopWeapon;
    /// <summary>
    /// Found when a potion card opens, so ChoosePoorText(false) depends on PotionCards having run
    /// first.
    /// </summary>
    private GameObject healthPotionPriceIcon;



    private void Awake()
    {
        inputActions = new InputSystem_Actions();
        
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
    }


    private void OnEnable()
    {
        escape = inputActions.Player.Escape;
        escape.Enable();
        // Each subscription here is removed in OnDisable, so a disabled manager stops reacting to
        // input.
        escape.performed += Pause;

        back = inputActions.Player.ControllerBack;
        back.Enable();
        back.performed += ControllerBack;

        map = inputActions.Player.Map;
        map.Enable();
        map.performed += Map;
    }

    private void OnDisable()
    {
        escape?.Disable();
        escape.performed -= Pause;
        back?.Disable();
        back.performed -= ControllerBack;
        map?.Disable();
        map.performed -= Map;
    }


    private void ControllerBack(InputAction.CallbackContext context)
    {
        // Back only acts while something has paused the game and the map is not the cause. It
        // closes the innermost open menu and leaves the pause menu only when nothing else is open;
        // for example, with options over pause it returns to the pause menu instead of resuming.
        if (!isPaused || mapOpen)
        {
            return;
        }
        if (optionsOpen)
        {
            Options();
        }
        else if (cardsOpen)
        {
            Cards();
        }
        else if (healthPotionCardsOpen)
        {
            PotionCards(null);
        }
        else if (blacksmithOpen)
        {
            BlacksmithCard();
        }
        else
        {
            ExitPauseMenu();
        }
    }


    public void ExitPauseMenu()
    {
        isPaused = false;
        pauseOpen = false;
        MusicManager.MenuSFX(true);
        if (isPaused)
        {
            MusicManager.FadeToLobbyMusic();
        }
        else
        {
            MusicManager.FadeToGameMusic();
        }
        pauseMenu.SetActive(false);
        Time.timeScale = 1f;
    }


    private void Pause(InputAction.CallbackContext context)
    {
        // Escape toggles the pause menu only when the player is loaded and alive and no other menu
        // or ghost warning animation is active; otherwise it falls through to close whichever menu
        // is open.
        if (roomManager.loadPlayer && !PlayerHealth.isDead && !mapOpen && !optionsOpen && !cardsOpen
            && !healthPotionCardsOpen && !blacksmithOpen && !GhostWarning.playingGhostWarningAnimation)
        {
            isPaused = !isPaused;
            pauseOpen = isPaused;

            // Camera shake is stopped on both opening and closing, and the camera is looked up by
            // name on each press.
            GameObject.Find("GameCamera").GetComponent<CameraShake>().StopShake();
            pauseMenu.SetActive(isPaused);
            if (isPaused)
            {
                // The weapon card on the pause menu is refreshed each time the menu opens, and
                // selection of the default button is deferred a frame by SelectButton.
                StartCoroutine(SelectButton(defaultButton));
                pauseMenuWeaponCard.GetComponent<PauseMenuCardsUpdater>().UpdateCard();
            }

            if (isPaused)
            {
                MusicManager.FadeToLobbyMusic();
            }
            else
            {
                MusicManager.FadeToGameMusic();
            }

            // At timeScale 0 FixedUpdate and WaitForSeconds coroutines halt, but frame-based
            // coroutines such as SelectButton still run.
            Time.timeScale = isPaused ? 0f : 1f;
        }
        else if (optionsOpen)
        {
            // Escape from options closes both options and pause and resumes time, fading back to the
            // game music as ExitPauseMenu does.
            isPaused = !isPaused;
            // The pause menu needs no hiding here because Options already deactivated it when
            // options opened.
            pauseOpen = isPaused;
            optionsOpen = !optionsOpen;
            optionsMenu.SetActive(false);
            MusicManager.FadeToGameMusic();
            Time.timeScale = 1f;
        }
        else if (cardsOpen)
        {
            Cards();
        }
        else if (healthPotionCardsOpen)
        {
            PotionCards(null);
        }
        else if (blacksmithOpen)
        {
            BlacksmithCard();
        }
    }

    public void Options()
    {
        // Swaps between the options and pause menus, one visible at a time, without touching
        // timeScale, so the game stays frozen; ControllerBack also calls it to go back.
        optionsOpen = !optionsOpen;
        MusicManager.MenuSFX(true);
        optionsMenu.SetActive(optionsOpen);
        pauseMenu.SetActive(!optionsOpen);

        if (optionsOpen)
        {
            StartCoroutine(SelectButton(defaultButtonOptions));
        }
        else
        {
            StartCoroutine(SelectButton(defaultButton));
        }
    }

    private void Map(InputAction.CallbackContext context)
    {
        // Once open, the map can close even if loadPlayer has since turned false, but it cannot
        // open over the pause or a card menu. It flips isPaused without changing timeScale.
        if ((roomManager.loadPlayer || mapOpen) && !PlayerHealth.isDead && !pauseOpen && !cardsOpen && !healthPotionCardsOpen
            && !blacksmithOpen && !GhostWarning.playingGhostWarningAnimation)
        {
            isPaused = !isPaused;
            mapOpen = isPaused;

            mapMenu.SetActive(isPaused);
            cyrusIcon.SetActive(isPaused);
        }
    }



    public void Cards()
    {
        // Returning while the map is open keeps cardsOpen and isPaused from toggling underneath
        // it.
        if (mapOpen)
        {
            return;
        }
        // The open flag, pause state and timeScale flip together, so a second call closes the card
        // and resumes.
        cardsOpen = !cardsOpen;
        isPaused = !isPaused;


        cardsMenu.SetActive(cardsOpen);
        Time.timeScale =  isPaused ? 0f : 1f;
    }

    public void PotionCards(GameObject healthPotion)
    {
        if (mapOpen)
        {
            return;
        }
        // healthPotion is only read when this call opens the card; callers that close pass null.
        healthPotionCardsOpen = !healthPotionCardsOpen;
        isPaused = !isPaused;

        healthPotionMenu.SetActive(healthPotionCardsOpen);

        Time.timeScale = isPaused ? 0f : 1f;

        if (healthPotionCardsOpen)
        {
            shopWeapon = true;
            HealthPotionScale healthPotionScale = healthPotion.GetComponent<HealthPotionScale>();
            // The price grows 20% per depth from 250 at depth 1, and a shop potion multiplies it
            // by the larger of 1 and 1.5×purchaseCount. At depth 3 the base is
            // (int)(250×1.44)=360, so successive purchases cost 360, 540, then 1080; a non-shop
            // potion is free.
            int basePrice = (int)(250f * Mathf.Pow(1.2f, RoomManager.currentDepth - 1));
            healthPotionPrice = healthPotionScale.isShopPotion ? (int)(basePrice * Mathf.Max(1f, 1.5f * healthPotionScale.purchaseCount)) : 0;
            healthPotionPriceIcon = healthPotionMenu.transform.Find("Arrow/PriceIcon").gameObject;
            healthPotionPriceIcon.transform.Find("PriceText").GetComponent<TextMeshProUGUI>().text = healthPotionPrice.ToString();

            Transform otherCardOutline = healthPotionMenu.transform.Find("OtherCardOutline");
            otherCardOutline.Find("HealthText").GetComponent<TextMeshProUGUI>().text = healthPotionScale.isShopPotion ? "Restores 35 <color=#FF7DC6>health" : "Restores 10 <color=#FF7DC6>health";
            otherCardOutline.Find("NameText").GetComponent<TextMeshProUGUI>().text = healthPotionScale.isShopPotion ? "Large Health Potion" : "Small Health Potion";
            
            // Buying is refused at full health as well as when short of coins; PlayerMovement then
            // calls ChoosePoorText instead of drinking.
            if (PlayerHealth.baseHealth == PlayerHealth.health || CoinManager.coins < healthPotionPrice)
            {
                playerMovement.hasEnoughCoins = false;
            }
            else
            {
                playerMovement.hasEnoughCoins = true;
            }
        }
    }


    public void UpdateCoins(bool weapon)
    {
        if (!shopWeapon)
        {
            return;
        }
        // The price comes from the cached weapon stats or from the potion price computed on
        // opening. The coin sound plays only for a nonzero price, but the subtraction runs either
        // way.
        int price = weapon ? switchingWeaponStats.price : healthPotionPrice;
        if (price > 0)
        {
            MusicManager.PlaySFX(spendCoin, 1f, 1f);
        }
        CoinManager.coins -= price;
    }

    public void UpdateCards()
    {
        GetCardUpdater<PauseMenuCardsUpdater>(cardsMenu.transform, "ActiveWeaponCardOutline").UpdateCard();
        GetCardUpdater<PauseMenuCardsUpdater>(cardsMenu.transform, "OtherCardOutline").UpdateCard();


        switchingWeaponStats = playerMovement.switchingWeapon.GetComponent<WeaponStatsGenerator>();
        priceIcon = cardsMenu.transform.Find("Arrow/PriceIcon").gameObject;


        // A weapon is for sale only if its depth differs from the current one and it is not yet
        // purchased. Otherwise it is free, hasEnoughCoins is forced true and the price label is
        // hidden.
        if (switchingWeaponStats.depth != RoomManager.currentDepth && !switchingWeaponStats.purchased)
        {
            if (CoinManager.coins >= switchingWeaponStats.price)
            {
                playerMovement.hasEnoughCoins = true;
            }
            else
            {
                playerMovement.hasEnoughCoins = false;
            }


            ShowPriceText(priceIcon.transform.Find("PriceText").gameObject, switchingWeaponStats.price);

            shopWeapon = true;
            priceIcon.SetActive(true);
        }
        else 
        {
            playerMovement.hasEnoughCoins = true;
            shopWeapon = false;
            priceIcon.SetActive(false);
        }
    }

    public void ChoosePoorText(bool isWeapon)
    {
        // On a potion card at full health the label text is overwritten with a maximum-health
        // note, and the same label is then shown through NotEnoughMoney.
        if (!isWeapon && PlayerHealth.baseHealth == PlayerHealth.health)
        {
            healthPotionPriceIcon.transform.Find("PoorText").GetComponent<TextMeshProUGUI>().text = "Maximum health";
        }
        NotEnoughMoney(isWeapon ? priceIcon.transform.Find("PoorText").gameObject : healthPotionPriceIcon.transform.Find("PoorText").gameObject);
    }



    private void NotEnoughMoney(GameObject poorText)
    {
        // Plays the refusal sound, shows the label and hands it to its PoorCoroutines component.
        MusicManager.PlaySFX(poor, 1f, 1f);
        poorText.SetActive(true);
        poorText.GetComponent<PoorCoroutines>().NotEnoughMoney();
    }



    public void BlacksmithCard()
    {
        if (mapOpen)
        {
            return;
        }
        blacksmithOpen = !blacksmithOpen;
        isPaused = !isPaused;

        blacksmithMenu.SetActive(blacksmithOpen);
        Time.timeScale = isPaused ? 0 : 1;

        if (blacksmithOpen)
        {
            // On opening, caches the active weapon's stats and both price labels, which
            // CheckBlacksmithPrice relies on.
            StartCoroutine(SelectButton(blacksmithButton));

            GetCardUpdater<PauseMenuCardsUpdater>(blacksmithMenu.transform, "ActiveWeaponCardOutline").UpdateCard();
            weaponStats = playerMovement.activeWeapon.GetComponent<WeaponStatsGenerator>();
            qualityIcon = blacksmithMenu.transform.Find("QualityPrice/PriceText").gameObject;
            reforgeIcon = blacksmithMenu.transform.Find("ReforgePrice/PriceText").gameObject;

            ShowPriceText(qualityIcon, weaponStats.qualityPrice);
            ShowPriceText(reforgeIcon, weaponStats.reforgePrice);
        }
    }

    public void ShowPriceText(GameObject textObject, int price)
    {
        textObject.GetComponent<TextMeshProUGUI>().text = price.ToString();
    }



    public void CheckBlacksmithPrice(GameObject gameObject)
    {
        // The currently selected UI button decides the action: QualityButton upgrades quality, and
        // any other selection reforges.
        if (gameObject.name == "QualityButton")
        {
            if (CoinManager.coins >= weaponStats.qualityPrice)
            {
                // At quality 5 or above the upgrade is refused with a maximum-quality message even
                // when coins suffice, and no coins are taken.
                if (weaponStats.quality >= 5)
                {
                    GameObject maximumQualityText = blacksmithMenu.transform.Find("QualityPrice/PoorText").gameObject;
                    maximumQualityText.GetComponent<TextMeshProUGUI>().text = "Maximum quality";
                    NotEnoughMoney(maximumQualityText);
                    return;
                }
                MusicManager.PlaySFX(spendCoin, 1f, 1f);
                // Coins are deducted before the upgrade, then the card and price label are re-read
                // from the weapon stats so they show its new values.
                CoinManager.coins -= weaponStats.qualityPrice;
                weaponStats.UpgradeQuality(1);
                GetCardUpdater<PauseMenuCardsUpdater>(blacksmithMenu.transform, "ActiveWeaponCardOutline").UpdateCard();
                ShowPriceText(qualityIcon, weaponStats.qualityPrice);
            }
            else
            {
                NotEnoughMoney(blacksmithMenu.transform.Find("QualityPrice/PoorText").gameObject);
            }
        }
        else
        {
            if (CoinManager.coins >= weaponStats.reforgePrice)
            {
                MusicManager.PlaySFX(spendCoin, 1f, 1f);
                CoinManager.coins -= weaponStats.reforgePrice;
                weaponStats.ReRollAffixes();
                GetCardUpdater<PauseMenuCardsUpdater>(blacksmithMenu.transform, "ActiveWeaponCardOutline").UpdateCard();
                ShowPriceText(reforgeIcon, weaponStats.reforgePrice);
            }
            else
            {
                NotEnoughMoney(blacksmithMenu.transform.Find("ReforgePrice/PoorText").gameObject);
            }
        }
    }


    private T GetCardUpdater<T>(Transform menu, string cardName) where T : Component
    {
        return menu.Find(cardName).GetComponent<T>();
    }


    /// <summary>
    /// Waits one frame for the newly activated menu, then clears the selection before setting it,
    /// because the event system ignores setting an object that is already selected.
    /// </summary>
    private IEnumerator SelectButton(GameObject button)
    {
        yield return null;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(button);
    }
}
