/*
 * Flies an arrow in a straight line along the bow's aim, lowering its damage with flight time and
 * removing it on wall contact or after five seconds. Initialize copies the bow's stats into the
 * arrow's own WeaponDamage and aims it. Start then records the starting damage and launch time
 * that Update's falloff uses. The empowered flag moves between arrow and bow through their two
 * WeaponDamage components.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    
    [SerializeField] WeaponDamage weaponDamage;

    WeaponDamage bowDamage;

    bool empowered;
    
    BowAnimator bowAnimator;
    private float initialDamage;
    private float startTime;
    
    [SerializeField] private float speed;
    private Vector3 direction;

    public void Initialize(BowAnimator bow, WeaponStatsGenerator weaponStatsGenerator)
    {
        weaponDamage.weaponStatsGenerator = weaponStatsGenerator;
        weaponDamage.Initialize();
        
        bowAnimator = bow;
        bowDamage = bowAnimator.GetComponent<WeaponDamage>();
        
        direction = bowAnimator.direction.normalized;

        if (direction != Vector3.zero)
        {
            // Atan2 turns the aim into a z rotation in degrees, so direction (0, 1) gives 90. A
            // zero direction leaves the rotation as it is.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }
        
        if (bowDamage.empowered)
        {
            weaponDamage.empowered = true;
            empowered = true;
        }
    }

    void Update()
    {
        // An empowered state that this arrow gains after launch, without starting with it, is
        // handed back to the bow for its next shot.
        if (weaponDamage.empowered && !empowered)
        {
            bowDamage.empowered = true;
            weaponDamage.empowered = false;
        }

        // Once this arrow has used its empowered state, the bow's state is cleared as well, once.
        if (!weaponDamage.empowered && empowered)
        {
            bowDamage.empowered = false;
            empowered = false;
        }
        
        transform.position += speed * Time.deltaTime * direction;

        if (weaponDamage != null)
        {
            float timeFlying = Time.time - startTime;

            if (timeFlying < 0.1f)
            {
                weaponDamage.Damage = initialDamage;
                return;
            }

            // After 0.1 s at full damage, damage falls linearly to 15% over the next 0.5 s. At
            // 0.35 s, t is 0.5 and the multiplier is 0.575. From 0.6 s on it stays at 0.15.
            float t = Mathf.Clamp01((timeFlying - 0.1f) / 0.5f);
            float damageMultiplier = Mathf.Lerp(1f, 0.15f, t);
            weaponDamage.Damage = initialDamage * damageMultiplier;
        }
    }

    private void OnTriggerStay2D(Collider2D collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Walls"))
        {
            Destroy(gameObject);
        }
    }
    
    void Start()
    {
        initialDamage = weaponDamage.Damage;
        startTime = Time.time;
        Destroy(gameObject, 5);
    }
}
