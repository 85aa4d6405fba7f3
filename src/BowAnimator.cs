using UnityEngine;

/// <summary>
/// Shoots an arrow along the aim: the player's Look input, else the way the player faces.
/// </summary>
public class BowAnimator : MonoBehaviour, IWeapon
{
    [SerializeField] private GameObject arrowPrefab;
    [SerializeField] private WeaponStatsGenerator weaponStatsGenerator;

    public Vector3 direction;

    public void PlayAnimation()
    {
        PlayerMovement player = GetComponentInParent<PlayerMovement>();
        direction = player.lookInput.sqrMagnitude > 0
            ? (Vector3)player.lookInput
            : new Vector3(Mathf.Sign(player.transform.localScale.x), 0, 0);

        GameObject arrow = Instantiate(arrowPrefab, transform.position, Quaternion.identity);
        arrow.GetComponent<Arrow>().Initialize(this, weaponStatsGenerator);
    }
}
