/*
 * Shakes a camera rig's position and rotation with DOTween, taking the movement script and a child
 * named CameraRig from this GameObject in Awake when the Inspector leaves them unset.
 */
using DG.Tweening;
using UnityEngine;

public class CameraActions : MonoBehaviour
{
    [SerializeField] private FirstPersonPlayerMovement _PlayerMovementScript;
    [SerializeField] private Transform _cameraRig;

    private void Awake()
    {
        _PlayerMovementScript = _PlayerMovementScript != null? _PlayerMovementScript : gameObject.GetComponent<FirstPersonPlayerMovement>();
        _cameraRig = _cameraRig != null ? _cameraRig : gameObject.transform.Find("CameraRig");
    }

    public void ShakeCamera(float duration,  float strength = 0.5f, float rotationStrength = 10f, int vibrato = 10, float randomness = 90f)
    {
        // Both tweens start together and share the same duration, vibrato and randomness, so
        // position and rotation shake for the same time.
        _cameraRig.transform.DOShakePosition(duration, strength, vibrato, randomness);
        _cameraRig.transform.DOShakeRotation(duration, rotationStrength, vibrato, randomness);
    }
}
