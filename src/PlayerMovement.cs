/*
 * Drives the player character: reads move and look input each frame, moves the Rigidbody2D in
 * fixed steps with walk animation and footstep sounds, and performs a timed dodge with a refilling
 * stamina bar. The interact button opens a short window in which OnTriggerStay2D acts on an
 * overlapping weapon, staircase, health potion or anvil by calling PlayerMenuManager. While a card
 * menu is open, the same button buys instead, through PickUpWeapon, DrinkPotion or the blacksmith
 * check. The static moveSpeed is raised for a while by TriggerSpeedBoost, and one instance is kept
 * across scene loads.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class PlayerMovement : MonoBehaviour
{
    [Header("----- Singleton & Components ----")]
    private static PlayerMovement instance;
    private InputSystem_Actions inputActions;
    private Rigidbody2D rb;
    public Animator animator;

    [Header("----- Input Actions ----")]
    private InputAction move;
    private InputAction interact;
    private InputAction look;
    private InputAction dodge;

    [Header("----- UI References ----")]
    [SerializeField]
    private Slider dashSlider;
    [SerializeField]
    private Image fillColor;

    [Header("----- Movement ----")]
    public static float moveSpeed = 9f;
    public Vector2 moveInput;
    public Vector2 lookInput;
    /// <summary>
    /// isDodging suspends normal movement during the dash, isDodgePressed holds a press until
    /// FixedUpdate acts on it, and dodgeCooldown blocks a new dash until the cooldown coroutine
    /// ends.
    /// </summary>
    private bool isDodging;
    private bool isDodgePressed;
    private bool dodgeCooldown;

    [Header("----- Interaction ----")]
    public bool staircaseInteraction = true;
    private bool isInteractPressed;
    /// <summary>
    /// isInteractPressed marks a 0.3 s window in which a trigger interaction may fire; canInteract
    /// keeps a second press from restarting that window.
    /// </summary>
    private bool canInteract = true;
    [SerializeField]
    private PlayerMenuManager playerMenuManager;
    public GameObject switchingWeapon;

    [Header("----- Weapon Handling ----")]
    public GameObject activeWeapon;
    public CardName activeWeaponInformation;
    public GameObject empowerIcon;
    private bool isHoldingWeapon;

    [Header("----- Resources ----")]
    public bool hasEnoughCoins;
    private GameObject healthPotion;

    [Header("----- Clips ----")]
    public AudioClip walk1;
    public AudioClip walk2;
    public AudioClip walk3;
    public AudioClip dash;
    public AudioClip pickUp;
    public AudioClip potion;

    private Coroutine walkCoroutine;
    private Coroutine speedBoostCoroutine;
    /// <summary>
    /// 1 is normal walking and 2 boosted walking, with 3 and 4 the same during a dodge;
    /// PlayWalkSounds uses the short step interval for any value but 1.
    /// </summary>
    public int speedState = 1;



    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        QualitySettings.vSyncCount = 0;
        inputActions = new InputSystem_Actions();
        rb = GetComponent<Rigidbody2D>();
    }


    private void OnEnable()
    {
        move = inputActions.Player.Move;
        move.Enable();

        interact = inputActions.Player.Interact;
        interact.Enable();
        interact.started += Interact;

        look = inputActions.Player.Look;
        look.Enable();

        dodge = inputActions.Player.Dodge;
        dodge.Enable();
        dodge.performed += CheckDodgeValidity;
    }

    private void OnDisable()
    {
        move?.Disable();
        interact?.Disable();
        look?.Disable();
        dodge?.Disable();
        // Unsubscribe only if OnEnable ran.
        if (dodge != null)
        {
            interact.started -= Interact;
            dodge.performed -= CheckDodgeValidity;
        }
    }

    private void Update()
    {
        // Input is sampled every frame, and FixedUpdate moves with the latest value.
        moveInput = move.ReadValue<Vector2>();
        lookInput = look.ReadValue<Vector2>();
    }

    private void FixedUpdate()
    {
        if (!isDodging)
        {
            // Displacement per physics step: full input at speed 9 with a 0.02 s step moves 0.18
            // units.
            Vector2 movement = moveSpeed * Time.fixedDeltaTime * moveInput;
            speedState = (moveSpeed == 9f) ? 1 : 2;

            if (movement.sqrMagnitude > 0)
            {
                // The footstep coroutine starts once when movement begins and is stopped and
                // cleared on idle, so it can restart later.
                animator.CrossFade("CyrusWalkingV2", 0);
                if (walkCoroutine == null)
                {
                    walkCoroutine = StartCoroutine(PlayWalkSounds());
                }
            }
            else
            {
                if (walkCoroutine != null)
                {
                    StopCoroutine(walkCoroutine);
                    walkCoroutine = null;
                }
                animator.CrossFade("CyrusIdleV2", 0);
            }
            // MovePosition is skipped during a dodge, so the impulse from PerformDodge moves the
            // body.
            rb.MovePosition(rb.position + movement);
        }

        // This check sits outside the isDodging branch, so a held press fires as soon as the
        // cooldown flag clears.
        if (isDodgePressed && !dodgeCooldown)
        {
            PerformDodge();
        }
    }

    private IEnumerator PlayWalkSounds()
    {
        // The first footstep comes after 0.1 s and then repeats every 0.4 s at speedState 1 or
        // every 0.22 s otherwise, until FixedUpdate stops the coroutine.
        yield return new WaitForSeconds(0.1f);
        AudioClip[] walkClips = { walk1, walk2, walk3 };
        System.Random rand = new System.Random();

        while (true)
        {
            MusicManager.PlaySFX(walkClips[rand.Next(walkClips.Length)], 0.7f, 1.3f);
            yield return new WaitForSeconds(speedState == 1 ? 0.4f : 0.22f);
        }
    }

    private void CheckDodgeValidity(InputAction.CallbackContext context)
    {
        // Presses are ignored while a menu has frozen time, so no dash is queued for after it
        // closes.
        if (Time.timeScale == 0f)
        {
            return;
        }
        isDodgePressed = true;
    }

    private void PerformDodge()
    {
        MusicManager.PlaySFX(dash, 1.5f, 1.9f);
        dashSlider.value = 0f;
        fillColor.color = new Color32(255, 255, 255, 180);
        isDodging = true;
        animator.CrossFade("CyrusDodge", 0);

        // The dash follows the normalised move input, or goes straight left or right by the sign
        // of the facing scale when standing still.
        Vector2 direction = (moveInput.sqrMagnitude > 0) ? moveInput.normalized : new Vector2(Mathf.Sign(transform.localScale.x), 0);

        // Clearing velocity first lets the impulse alone set the dash: 9×2.5=22.5 at normal speed,
        // 13.95×2.5=34.875 when boosted.
        rb.linearVelocity = Vector2.zero;
        speedState = (moveSpeed == 9f) ? 3 : 4;
        rb.AddForce(direction * (moveSpeed * 2.5f), ForceMode2D.Impulse);
        StartCoroutine(DodgeCooldown());
    }

    /// <summary>
    /// Counted from the dash, normal movement resumes at 0.3 s while the bar starts refilling. A
    /// press held before 0.9 s is discarded, the cooldown ends at 1.0 s, and a press between 0.9
    /// and 1.0 s fires right after.
    /// </summary>
    private IEnumerator DodgeCooldown()
    {
        dodgeCooldown = true;
        yield return new WaitForSeconds(0.3f);
        isDodging = false;
        StartCoroutine(StaminaCooldown());
        yield return new WaitForSeconds(0.6f);
        isDodgePressed = false;
        yield return new WaitForSeconds(0.1f);
        dodgeCooldown = false;
        isDodging = false;
    }

    private IEnumerator StaminaCooldown()
    {
        float duration = 0.7f;
        float elapsed = 0f;

        // The bar fills linearly from 0 to 1 over 0.7 s of scaled time, ending at 1.0 s after the
        // dash, when dodgeCooldown also clears; it is then pinned to 1 and recoloured.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Lerp(0f, 1f, elapsed / duration);
            dashSlider.value = t;
            yield return null;
        }
        dashSlider.value = 1f;
        fillColor.color = new Color32(255, 0, 12, 255);
    }
    
    private void Interact(InputAction.CallbackContext context)
    {
        CheckInteractInMenus();
    }

    public void CheckInteractInMenus()
    {
        // An open card menu takes the press: with hasEnoughCoins it buys, otherwise it shows the
        // refusal label; the blacksmith acts on whichever UI button is selected.
        if (playerMenuManager.cardsOpen && hasEnoughCoins)
        {
            PickUpWeapon();
        }
        else if (playerMenuManager.cardsOpen)
        {
            playerMenuManager.ChoosePoorText(true);
        }
        else if (playerMenuManager.healthPotionCardsOpen && hasEnoughCoins)
        {
            DrinkPotion();
        }
        else if (playerMenuManager.healthPotionCardsOpen)
        {
            playerMenuManager.ChoosePoorText(false);
        }
        else if (playerMenuManager.blacksmithOpen)
        {
            playerMenuManager.CheckBlacksmithPrice(EventSystem.current.currentSelectedGameObject);
        }

        // Separately from the menus, a press opens the 0.3 s interaction window, and presses
        // inside it do not restart it.
        if (canInteract && !isInteractPressed)
        {
            canInteract = false;
            isInteractPressed = true;
            StartCoroutine(ResetInteract());
        }
    }

    private IEnumerator ResetInteract()
    {
        yield return new WaitForSeconds(0.30f);
        canInteract = true;
        isInteractPressed = false;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // No world interaction happens while a menu has frozen time.
        if (Time.timeScale == 0f)
        {
            return;
        }
        // Each branch clears the window flag, so one press triggers at most one interaction.
        // UpdateCards has to run before Cards so prices and hasEnoughCoins are set when the menu
        // opens.
        if (other.CompareTag("Weapon") && isInteractPressed)
        {
            isInteractPressed = false;
            switchingWeapon = other.gameObject;
            playerMenuManager.UpdateCards();
            playerMenuManager.Cards();
        }
        else if (other.CompareTag("Staircase") && isInteractPressed && staircaseInteraction)
        {
            isInteractPressed = false;
            // Cleared so that staying on the stairs cannot request the dungeon load again; nothing
            // here sets it back.
            staircaseInteraction = false;
            GameObject.Find("RoomManager").GetComponent<SingletonManager>().LoadNewDungeon();
        }
        else if (other.CompareTag("HealthPotion") && isInteractPressed &&
            other.gameObject.GetComponent<SpriteRenderer>().color.a > 0.85f)
        {
            // Reached only when the potion's alpha is above 0.85. After a purchase FadeOutPotion
            // raises alpha from 0.25, passing 0.85 after 1.2 of its 1.5 s.
            isInteractPressed = false;
            healthPotion = other.gameObject;
            playerMenuManager.PotionCards(other.gameObject);
        }
        else if (other.CompareTag("Anvil") && isInteractPressed)
        {
            isInteractPressed = false;
            playerMenuManager.BlacksmithCard();
        }
    }

    public void PickUpWeapon()
    {
        // Charges first, which is free unless UpdateCards marked the weapon for sale, then closes
        // the card menu and resumes time before the swap.
        playerMenuManager.UpdateCoins(true);
        playerMenuManager.Cards();
        hasEnoughCoins = false;
        
        // A held weapon is dropped where the new one lay, under the same parent, unrotated and
        // with x scale 1, with its collider on so it can be picked up again.
        if (isHoldingWeapon)
        {
            activeWeapon.transform.parent = switchingWeapon.transform.parent;
            activeWeapon.transform.position = switchingWeapon.transform.position;
            activeWeapon.transform.localScale = new Vector3(1f, activeWeapon.transform.localScale.y, activeWeapon.transform.localScale.z);
            activeWeapon.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            activeWeapon.GetComponent<BoxCollider2D>().enabled = true;
            activeWeapon.GetComponent<SwitchWeaponManager>().Switch();
        }
        switchingWeapon.transform.position = transform.position;

        if (switchingWeapon != null)
        {
            switchingWeapon.transform.parent.GetComponent<WeaponGenerator>().purchased = true;
        }
        switchingWeapon.transform.parent = transform;

        MusicManager.PlaySFX(pickUp, 0.9f, 1f);
        

        activeWeapon = switchingWeapon;
        // Disabling the collider stops the held weapon from overlapping the player as a Weapon
        // pickup.
        activeWeapon.GetComponent<BoxCollider2D>().enabled = false;
        activeWeaponInformation = activeWeapon.GetComponentInChildren<CardName>();
        activeWeapon.GetComponent<SwitchWeaponManager>().Switch();
        if (transform.localScale.x == -1f)
        {
            activeWeapon.transform.localScale = new Vector3(transform.localScale.x * -1f, activeWeapon.transform.localScale.y, activeWeapon.transform.localScale.z);
        }
        isHoldingWeapon = true;
    }

    private void DrinkPotion()
    {
        // Charges the cached potion price, then closes the potion card.
        playerMenuManager.UpdateCoins(false);
        playerMenuManager.PotionCards(null);
        hasEnoughCoins = false;

        HealthPotionScale healthPotionScript = healthPotion.GetComponent<HealthPotionScale>();

        // A shop potion heals 35 and raises purchaseCount, so the next price is higher, and it
        // stays in place; a small potion heals 10 and is destroyed. Health is capped at 100
        // afterwards, so 80+35 gives 100.
        if (healthPotionScript.isShopPotion)
        {
            PlayerHealth.health += 35f;
            healthPotionScript.purchaseCount++;
            StartCoroutine(FadeOutPotion(healthPotion));
        }
        else
        {
            PlayerHealth.health += 10f;
            Destroy(healthPotion);
        }

        //Play sounds
        MusicManager.PlaySFX(potion, 0.9f, 1f);

        if (PlayerHealth.health > 100f)
        {
            PlayerHealth.health = 100f;
        }
    }
    
    private IEnumerator FadeOutPotion(GameObject potion)
    {
        SpriteRenderer potionRenderer = potion.GetComponent<SpriteRenderer>();
        Color potionColor = potionRenderer.color;

        float fadeDuration = 1.5f;
        float elapsedTime = 0f;

        while (elapsedTime < fadeDuration)
        {
            elapsedTime += Time.deltaTime;
            // Alpha climbs from 0.25 to 1 over 1.5 s of scaled time; on the last pass elapsed
            // reaches 1.5, and Lerp clamps the value to exactly 1.
            potionColor.a = Mathf.Lerp(0.25f, 1f, elapsedTime / fadeDuration);
            potionRenderer.color = potionColor;
            yield return null;
        }
    }


    public void TriggerSpeedBoost()
    {
        // A new trigger replaces a running boost, so the 2 s timer starts over rather than an
        // older coroutine restoring speed early.
        if (speedBoostCoroutine != null)
        {
            StopCoroutine(speedBoostCoroutine);
        }
        speedBoostCoroutine = StartCoroutine(SpeedBoost());
    }
    
    
    private IEnumerator SpeedBoost()
    {
        // 13.95 is 1.55 times the base 9; other code detects the boost only by moveSpeed differing
        // from 9.
        moveSpeed = 13.95f;

        yield return new WaitForSeconds(2f);

        moveSpeed = 9f;
        speedBoostCoroutine = null;
    }
}
