/*
 * Uses a DOTween sequence to rotate and move this transform to targetLocalRotation and
 * targetLocalPosition, each over 0.5 s with an exponential ease-out.
 */
using DG.Tweening;
using UnityEngine;

public class ThrowingRotationSwitcher : MonoBehaviour {

    public Vector3 targetLocalRotation;
    public Vector3 targetLocalPosition;
    public Vector3 clipboardRotation;
    public Vector3 clipboardPosition;

    public void SwitchToThrowing() {
        Sequence sequence = DOTween.Sequence();
        sequence.PrependInterval(0.2f);
        // Both tweens are joined, so rotation and position run side by side.
        sequence.Join(transform.DOLocalRotate(targetLocalRotation, 0.5f).SetEase(Ease.OutExpo));
        sequence.Join(transform.DOLocalMove(targetLocalPosition, 0.5f, false).SetEase(Ease.OutExpo));
    }

}
