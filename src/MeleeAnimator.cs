using UnityEngine;

/// <summary>
/// Plays the swing of a sword, sai, mace or dagger on the weapon's Animator.
/// </summary>
public class MeleeAnimator : MonoBehaviour, IWeapon
{
    [SerializeField] private Animator animator;
    [SerializeField] private string swingAnimation = "Swing";

    public void PlayAnimation()
    {
        animator.CrossFade(swingAnimation, 0);
    }
}
