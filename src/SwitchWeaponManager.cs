/*
 * Swaps a weapon between its pickup sprite and the held object. Taking it sets the player's evade
 * chance and marks it purchased. Dropping it resets its y scale to 1 and clears its animation
 * flags, so it isn't stuck mid-swing when taken again.
 */
using UnityEngine;

public class SwitchWeaponManager : MonoBehaviour
{
    [SerializeField] private WeaponStatsGenerator weaponStatsGenerator;
    
    [SerializeField] private GameObject weapon;

    public GameObject sprite;

    private bool isHeld;
    
    public void Switch()
    {
        isHeld = !isHeld;

        if (isHeld)
        {
            PlayerHealth.evadeChance = weaponStatsGenerator.evadeChance;
        }
        
        weaponStatsGenerator.purchased = true;
        
        if (!isHeld)
        {
            weapon.transform.localScale = new Vector3(
                weapon.transform.localScale.x,
                1f,
                weapon.transform.localScale.z);
            
            WeaponAnimationManager weaponAnimationManager = weapon.GetComponent<WeaponAnimationManager>();
            
            weaponAnimationManager.isAttacking = false;
            weaponAnimationManager.isTransitioningAnimation = false;
            weaponAnimationManager.isStartingAnimation = false;
        }
        

        sprite.SetActive(!isHeld);
        weapon.SetActive(isHeld);
    }
}
