/// <summary>
/// A weapon's attack animation, played by WeaponAnimationManager.Attack.
/// </summary>
public interface IWeapon
{
    void PlayAnimation();
}
