/*
 * Attaches a skin model to a controller and keeps trail effects under its anchors. Trails are
 * rented from the shared pool, detached when the controller jumps or dies, and re-rented on
 * landing. On kills they are widened by the controller's scale. SetColor and ReactiveTrail fill
 * the trails list and CastOffTrail empties it, so the list holds only trails still following the
 * anchors.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class Model : MonoBehaviour
{
    [SerializeField]
    private List<Transform> trailAnchors;
    [SerializeField]
    private int bodyMaterialIndex;
    [SerializeField]
    private float trailWidth = 0.1f;

    private BallHolderController controller;

    private List<TrailForPool> trails = new List<TrailForPool>();

    public void SetColor(Color color)
    {
        // Drops any current trails first, so recolouring never leaves two sets on the same
        // anchors.
        CastOffTrail(Vector3.zero);
        GetComponent<Renderer>().materials[bodyMaterialIndex].color = color;
        foreach (var trailAnchor in trailAnchors)
        {
            var trailController = HyperCasual.SingletonMonoBehaviour<PoolManager>.Instance.wheelTrailPool.Rent();
            trailController.transform.position = trailAnchor.position;
            trailController.startWidth = trailWidth;
            trailController.Init(0, trailAnchor, HyperCasual.SingletonMonoBehaviour<PoolManager>.Instance.wheelTrailPool);
            trails.Add(trailController);
        }
    }

    public Color GetColor()
    {
        return GetComponent<Renderer>().materials[bodyMaterialIndex].color;
    }

    public void RegisterController(BallHolderController controller)
    {
        this.controller = controller;
        transform.SetParent(controller.transform, false);

        // Kept in locals so the same delegate instances can be removed again in the destroy
        // handler.
        Action onDead = () =>
        {
            CastOffTrail(Vector3.zero);
        };
        Action<int> onKillPlayer = _ =>
        {
            foreach (var trail in trails)
            {
                // Width scales with the controller; for example, trailWidth 0.1 on a controller
                // scaled 2 gives width 0.2.
                trail.startWidth = trailWidth * controller.transform.localScale.x;
            }
        };

        controller.OnJumping += CastOffTrail;
        controller.OnLanding += ReactiveTrail;
        controller.OnDead    += onDead;

        gameObject.OnDestroyAsObservable().Subscribe(_ =>
        {
            controller.OnJumping -= CastOffTrail;
            controller.OnLanding -= ReactiveTrail;
            controller.OnDead    -= onDead;
            controller.OnKillPlayer -= onKillPlayer;
        });

        controller.OnKillPlayer += onKillPlayer;
    }

    // トレイル切り離し
    private void CastOffTrail(Vector3 blowDir)
    {
        foreach (var trail in trails)
        {
            trail.CastOffTrail(0);
        }
        trails.Clear();
    }

    // トレイル再生
    private void ReactiveTrail()
    {
        foreach (var trailAnchor in trailAnchors)
        {
            var trailController = HyperCasual.SingletonMonoBehaviour<PoolManager>.Instance.wheelTrailPool.Rent();
            trailController.transform.position = trailAnchor.position;
            trailController.Init(0, trailAnchor, HyperCasual.SingletonMonoBehaviour<PoolManager>.Instance.wheelTrailPool);
            // The ?? applies to the whole product, so without a registered controller the width is
            // 1, not trailWidth.
            trailController.startWidth = trailWidth * (controller != null ? controller.transform.localScale.x : (float?)null) ?? 1;
            trails.Add(trailController);
        }
        //time を長くして徐々に消えるようにする
        foreach (var trail in trails)
        {
            trail.time = 5;
        }
    }
    void   OnEnable()
    {
        Debug.Log("123");
    }
}
