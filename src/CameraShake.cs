/*
 * Remembers the camera's starting position and restores it when shaking stops.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private Vector3 restPosition;

    void Awake()
    {
        restPosition = transform.position;
    }

    public void StopShake()
    {
        StopAllCoroutines();
        transform.position = restPosition;
    }
}
