/*
 * A pooled snowball is either held, which makes it kinematic and placed in front of its holder's
 * anchor every frame, or free after release. While free, FixedUpdate sets its velocity from
 * AccelDirection, grows it every physics step and crashes it after lifeTime seconds. Triggers
 * crash it on a DeadArea, on another owner's ball, or after it knocks back another player. Crash
 * spawns the pooled effect, returns the ball to the pool and tells the former owner. Init resets
 * owner, size, velocity and anchor for each use.
 */
using UnityEngine;

/// <summary>
/// 雪玉
/// 持っている間は転がすと大きくなり、投げると飛びながら大きくなって、当たると壊れる
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class SnowBall : MonoBehaviour
{
    [SerializeField] private float speed = 12f;
    [SerializeField] private float blowPower = 600f;
    [SerializeField] private float lifeTime = 4f;

    private Rigidbody rigid;
    private BallHolderController owner;
    private Transform holderAnchor;
    private bool isHeld;
    private float flightTime;
    private float size;
    private int onFieldLayerMask;

    public float SizeUpRatio { get; set; }

    public Vector3 AccelDirection { get; set; }

    public float Size
    {
        get { return size; }
        private set
        {
            size = value;
            transform.localScale = Vector3.one * value;
        }
    }

    // 持ち手 (null で手を離れる)
    public Transform HolderAnchor
    {
        get { return holderAnchor; }
        set
        {
            holderAnchor = value;
            // Setting the anchor also switches the physics: held balls are kinematic, free ones
            // are driven by velocity. The flight timer restarts in either case.
            isHeld = value != null;
            Rigid.isKinematic = isHeld;
            flightTime = 0f;
        }
    }

    private Rigidbody Rigid
    {
        get { return rigid != null ? rigid : (rigid = GetComponent<Rigidbody>()); }
    }

    public void Init(BallHolderController holder, Transform anchor, float size)
    {
        owner = holder;
        Size = size;
        AccelDirection = Vector3.zero;
        Rigid.useGravity = false;
        Rigid.velocity = Vector3.zero;
        HolderAnchor = anchor;
        onFieldLayerMask = LayerMask.GetMask("FieldCollider");
        FollowAnchor();
    }

    /// <summary>
    /// 転がした距離だけ大きくなる
    /// </summary>
    public void UpdateSize(float rolledDistance)
    {
        // Example: SizeUpRatio 0.1 and 2 units rolled add 0.2 to Size and to the uniform scale.
        Size += rolledDistance * SizeUpRatio;
    }

    private void LateUpdate()
    {
        if (isHeld) FollowAnchor();
    }

    // 持ち手の前の地面に置く
    private void FollowAnchor()
    {
        if (holderAnchor == null) return;
        // The centre goes half a size ahead of and half a size above the anchor. A ball of size 2
        // sits 1 forward and 1 up, resting at the anchor's height.
        transform.position = holderAnchor.position + (holderAnchor.forward + Vector3.up) * (Size * 0.5f);
    }

    private void FixedUpdate()
    {
        if (isHeld)
        {
            // 持ち主がいなくなった
            if (holderAnchor == null) Crash();
            return;
        }

        // フィールドの上では転がって進み、外に出たら落ちる
        var onField = Physics.Raycast(transform.position, Vector3.down, Size * 0.5f + 0.1f, onFieldLayerMask);
        // The ray above reaches only 0.1 past the ball's bottom (radius Size/2), so only field
        // colliders right under it count as ground.
        var velocity = AccelDirection * speed;
        // On the field, vertical speed is forced to 0 and gravity is off. Off the field, gravity
        // takes over and the current fall speed is kept.
        velocity.y = onField ? 0f : Rigid.velocity.y;
        Rigid.useGravity = !onField;
        Rigid.velocity = velocity;

        // The ball grows as if it had rolled speed times the step each step. With speed 12, a 0.02
        // step and ratio 0.1, that is +0.024 per step.
        Size += speed * Time.fixedDeltaTime * SizeUpRatio;

        flightTime += Time.fixedDeltaTime;
        // With lifeTime 4 and a 0.02 step, a free ball crashes after about 200 steps.
        if (flightTime > lifeTime) Crash();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Crash deactivates the ball through the pool. This guard stops a crashed ball from acting
        // on trigger calls that are still delivered.
        if (!gameObject.activeSelf) return;

        if (other.CompareTag("DeadArea"))
        {
            Crash();
            return;
        }

        // 雪玉同士 (どちらかが投げられたもの) は両方壊れる
        var ball = other.GetComponent<SnowBall>();
        if (ball != null)
        {
            // Balls of the same owner pass through each other, and so do two held balls; only a
            // clash involving a released ball breaks both.
            if (ball.owner == owner || (isHeld && ball.isHeld)) return;
            if (owner != null) owner.HitSnowballToSnowball();
            if (ball.owner != null) ball.owner.HitSnowballToSnowball();
            ball.Crash();
            Crash();
            return;
        }

        // 投げた雪玉がほかのプレイヤーに当たると吹き飛ばす
        var player = other.GetComponentInParent<BallHolderController>();
        // Only released balls knock players back, never their own thrower or a dead player. The
        // force is direction times Size times blowPower: size 2 with 600 gives 1200.
        if (isHeld || player == null || player == owner || player.isDead) return;
        player.OnHitBySnowBall(AccelDirection.normalized * Size * blowPower, Size, owner);
        if (owner != null) owner.HitSnowballToEnemy();
        Crash();
    }

    /// <summary>
    /// 壊れてプールに戻る
    /// </summary>
    public void Crash()
    {
        if (!gameObject.activeSelf) return;

        var pools = PoolManager.Instance;
        var effect = pools.crashEffectPool.Rent();
        effect.transform.position = transform.position;
        effect.Play(1f, pools.crashEffectPool, null);

        // The owner is cleared before the ball goes back to the pool and is kept in a local.
        // OnDestroyOwnsBall then gets a ball that no longer points back at it.
        var holder = owner;
        owner = null;
        HolderAnchor = null;
        pools.snowballPool.Return(this);

        if (holder != null) holder.OnDestroyOwnsBall(this);
    }
}
