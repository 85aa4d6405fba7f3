/*
 * Holds one static flag, shared by every script and across scene loads.
 */
using UnityEngine;

public class GhostWarning : MonoBehaviour
{
    public static bool playingGhostWarningAnimation;
}
