/*
 * Base panel class: opening fades the CanvasGroup from 0 to 1, closing deactivates the object, and
 * raycasts hit only at full opacity.
 */
using DG.Tweening;
using UnityEngine;
[RequireComponent(typeof(CanvasGroup))]
public class SceneCtrl : MonoBehaviour, ICanvasRaycastFilter
{

    [HideInInspector]
    public CanvasGroup cg;

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // While the fade is running, alpha is below 1, so clicks pass through the panel until the
        // fade ends.
        return CG.alpha == 1;
    }

    public CanvasGroup CG
    {
        get
        {
            if (cg == null)
            {
                cg = GetComponent<CanvasGroup>();
            }
            if (cg == null)
            {
                cg = gameObject.AddComponent<CanvasGroup>();
            }
            return cg;
        }
    }

    public virtual void OpenScene()
    {
        CG.DOKill();
        CG.alpha = 0;
        gameObject.SetActive(true);
        // SetUpdate(true) makes the fade ignore Time.timeScale.
        CG.DOFade(1, 0.2f).SetEase(Ease.Linear).SetUpdate(true);
    }

    public virtual void CloseScene()
    {
        gameObject.SetActive(false);
    }

}
