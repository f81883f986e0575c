/*
 * Pulses the icon in a loop while enabled. It grows to 1.4x over 0.6 s, bounces back to 1x over 1
 * s, and each cycle lasts 3.6 s.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class NotificationIconMover : MonoBehaviour
{
    void OnEnable()
    {
        transform.localScale = Vector3.one;
        StartCoroutine(Animation());
    }

    private IEnumerator Animation()
    {
        while (true)
        {
            transform.DOScale(1.4f, 0.6f).SetEase(Ease.OutQuad);
            yield return new WaitForSeconds(0.6f);
            transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);
            yield return new WaitForSeconds(3);
        }
    }
}
