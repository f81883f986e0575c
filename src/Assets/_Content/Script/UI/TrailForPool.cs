/*
 * Pooled trail that copies its target's position in every LateUpdate and starts emitting once
 * Init's delay has passed. After CastOffTrail it stops emitting and returns itself to its pool
 * when that delay plus the trail's fade time is over. Init must run before use. The pool reference
 * is cleared before Return, so each Init leads to at most one return.
 */
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class TrailForPool : MonoBehaviour
{
    private TrailRenderer              trail;
    private ComponentPool<TrailForPool> pool;
    private Transform                  target;
    private float                      emitTime;
    private float                      returnTime;

    private TrailRenderer Trail
    {
        get { return trail != null ? trail : (trail = GetComponent<TrailRenderer>()); }
    }

    public float startWidth
    {
        get { return Trail.startWidth; }
        set { Trail.startWidth = value; }
    }

    public float time
    {
        get { return Trail.time; }
        set { Trail.time = value; }
    }

    /// <summary>
    /// target を追いかけて、delay 秒後から軌跡を描く
    /// </summary>
    public void Init(float delay, Transform target, ComponentPool<TrailForPool> pool)
    {
        this.target = target;
        this.pool   = pool;
        emitTime    = Time.time + delay;
        transform.position = target.position;
        Trail.Clear();
        Trail.emitting = false;
    }

    /// <summary>
    /// 切り離す: 描いた軌跡が消えたら (delay 秒の後) プールへ戻る
    /// </summary>
    public void CastOffTrail(float delay)
    {
        target         = null;
        // Example: delay 0.5 and time 1 give a return 1.5 s from now, once the last drawn point
        // has faded.
        returnTime     = Time.time + delay + time;
        Trail.emitting = false;
    }

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position;
            Trail.emitting     = Time.time >= emitTime;
        }
        else if (pool != null && Time.time >= returnTime)
        {
            var p = pool;
            pool = null;
            p.Return(this);
        }
    }
}
