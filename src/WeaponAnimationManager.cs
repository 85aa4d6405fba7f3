/*
 * Tracks a weapon's swing state through public methods that set or clear flags. Update turns the
 * weapon's hit collider on only while isAttacking is true. Attack starts a new damage instance and
 * plays the animation, unless a swing is starting or returning to idle. disableRotate is static,
 * so every weapon shares it.
 */
using UnityEngine;

public class WeaponAnimationManager : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector as a MonoBehaviour and cast to IWeapon in Awake, because Unity doesn't
    /// serialize interface-typed fields.
    /// </summary>
    public MonoBehaviour IWeaponReference;
    private IWeapon weapon;
    private BoxCollider2D weaponCollider;
    
    [Header("---- States ----")]
    public bool isAttacking;
    public bool isTransitioningAnimation;
    public bool isStartingAnimation;

    public static bool disableRotate;

    private WeaponDamage weaponDamage;

    private void Awake()
    {
        weapon = IWeaponReference as IWeapon;
        weaponDamage = GetComponent<WeaponDamage>();
        weaponCollider = GetComponent<BoxCollider2D>();
    }

    public void DisableDamage()
    {
        isAttacking = false;
    }

    public void Attack()
    {
        if (isStartingAnimation || isTransitioningAnimation)
        {
            return;
        }

        weaponDamage.NewAttack();
        isAttacking = true;
        weapon.PlayAnimation();
    }

    public void StartingSwingAnimation()
    {
        // Flips rather than sets the flag, so calls must come in pairs to leave it cleared.
        isStartingAnimation = !isStartingAnimation;
    }

    public void EnableTransitionToIdle()
    {
        isTransitioningAnimation = true;
    }

    public void DisableTransitionToIdle()
    {
        isTransitioningAnimation = false;
    }

    public void DisableRotate()
    {
        disableRotate = true;
    }

    public void EnableRotate()
    {
        disableRotate = false;
    }
    
    private void Update()
    {
        if (weaponCollider == null)
        {
            return;
        }

        if (isAttacking)
        {
            weaponCollider.enabled = true;
        }
        else
        {
            weaponCollider.enabled = false;
        }
    }
}
