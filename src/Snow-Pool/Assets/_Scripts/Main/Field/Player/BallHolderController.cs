/*
 * Drives one snowball-carrying character. It moves and turns a Rigidbody from an input direction,
 * and it keeps a pooled snowball at an anchor that grows as the character travels. The ball can be
 * shot, crashed or replaced. The owner calls _FixedUpdate each physics step; it checks ground
 * contact first and then moves. Landing, being hit, shooting or losing a ball each start a delayed
 * coroutine that rents a new ball once the character stands. Falling into a "DeadArea" either
 * spends a life on a scripted return or credits the last hitter and raises OnDead, after which the
 * killer grows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BallHolderController : MonoBehaviour {
    [SerializeField] private float MoveSensitivity = 1f;
    [SerializeField] private float RotateSensitivity = 1f;
    [SerializeField] private float DefScale = 1f;

    [SerializeField] private SnowBall snowBallPrefab;
    [SerializeField] private GameObject snowBallHoldPos;

    [SerializeField] private ISnowBallInput input;

    [SerializeField] private RescueArm RescueObject;

    public string PlayerName { get; set; }

    public int Rank { get; set; }

    public bool isDead { get; private set; }

    public int killCount { get; private set; }

    public int LifeCount { get; set; }

    private Rigidbody rigid;

    public SnowBall heldBall { get; private set; }

    /// <summary>
    /// Set only by hits big enough to push this character, and credited with the kill on a fall.
    /// Init does not clear it.
    /// </summary>
    public BallHolderController lastBlowPlayer { get; private set; }

    /// <summary>
    /// Ground contact from the latest UpdateStatus raycast. A false-to-true change counts as a
    /// landing, and _MakeSnowBall waits for it.
    /// </summary>
    bool isStanding = true;

    private int onGroundConditionLayerMask;

    /// <summary>
    /// Each MakeSnowBall call overwrites this, so the Back handler can stop only the newest pending
    /// coroutine.
    /// </summary>
    private Coroutine snowballMakingReserve;

    public Animator m_animator;

    public List<Material> mats;
    public Color mColor;

    /// <summary>
    /// Static, so all instances share it. It picks which entry of mats every non-"Player" character
    /// uses in initState.
    /// </summary>
    public static int enemyIndex;

    /// <summary>
    /// While true, UpdatePosition does nothing, so the rescue tweens alone move the body.
    /// </summary>
    bool isRescued = false;

    public event Action OnDead;

    public event Action<Vector3> OnJumping;

    public event Action OnLanding;

    public event Action<int> OnKillPlayer;

    public event Action OnHitSnowballToSnowball;

    public event Action OnHitSnowballToPlayer;

    // Use this for initialization
    void Start() {
        rigid = GetComponent<Rigidbody>();

        onGroundConditionLayerMask = LayerMask.GetMask("FieldCollider");

        StateManager.CountDown.OnStart.Subscribe(_ => {
            Init();
        }).AddTo(this);

        // The victim passes its own killCount, and the growth is (that + 1) * 0.5. A victim with 2
        // kills adds 1.5 to the x scale over 0.3 s.
        OnKillPlayer += (enemyKillCount) => {
            killCount++;
            enemyKillCount = enemyKillCount + 1;
            transform.DOScale(transform.localScale.x + (enemyKillCount * 0.5f), 0.3f)
            .SetEase(Ease.OutBack).OnComplete(() => {
                transform.position = transform.position + Vector3.up * 0.01f;
            });
        };

        // Leaving for the Back state returns any active held ball to the pool. While alive, it
        // also stops the pending make-ball coroutine so no ball appears afterward.
        StateManager.Back.OnStart.Subscribe(_ => {
            try
            {
                if (heldBall != null && heldBall.gameObject.activeSelf)
                {
                    PoolManager.Instance.snowballPool.Return(heldBall);
                    heldBall = null;
                }

                if (!isDead)
                {
                    if (snowballMakingReserve != null)
                    {
                        StopCoroutine(snowballMakingReserve);
                    }
                }
            }
            catch (Exception exception)
            {
            }
        }).AddTo(this);
    }

    public void initState()
    {
        // The object named "Player" takes the circle color at the saved "SkinIndex" (default 0).
        // Every other character takes mats[enemyIndex] with a random circle color.
        if (gameObject.name.Equals("Player"))
        {
            var matColor = m_animator.GetComponentInChildren<SkinnedMeshRenderer>().material;
            m_animator.GetComponentInChildren<MeshRenderer>(true).material = matColor;
            mColor = GameCtrl.instance.ArrayCircleColor[PlayerPrefs.GetInt("SkinIndex", 0)];
            matColor.SetColor("_Color", mColor);
        }
        else
        {
            m_animator.GetComponentInChildren<SkinnedMeshRenderer>().material = mats[enemyIndex];
            m_animator.GetComponentInChildren<MeshRenderer>(true).material = mats[enemyIndex];
            mColor = GameCtrl.instance.ArrayCircleColor[UnityEngine.Random.Range(0, GameCtrl.instance.ArrayCircleColor.Length)];
            mats[enemyIndex].SetColor("_Color", mColor);
        }
        if (m_animator != null)
        {
            m_animator.SetInteger("height", 0);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("DeadArea"))
        {
            // Spending a life makes the body kinematic so physics does not fight the tweens. After
            // 0.3 s it moves over 2 s to (0, 4, 0), then restores physics and dismisses the arm.
            // The return skips the kill and death handling.
            if (LifeCount > 0)
            {
                LifeCount--;
                isRescued = true;
                rigid.isKinematic = true;
                transform.DOMoveX(0, 2f).SetEase(Ease.InOutQuint).SetDelay(0.3f);
                transform.DOMoveZ(0, 2f).SetEase(Ease.InOutQuint).SetDelay(0.3f);
                transform.DOMoveY(4, 2f).SetEase(Ease.OutQuad).SetDelay(0.3f).OnComplete(() =>
                {
                    rigid.isKinematic = false;
                    isRescued = false;
                    RescueObject.Bye();
                });
                RescueObject.Rescue();
                return;
            }

            // The killer receives this victim's killCount, which the OnKillPlayer handler turns
            // into scale growth.
            if (lastBlowPlayer != null)
            {
                if (lastBlowPlayer.OnKillPlayer != null)
                {
                    lastBlowPlayer.OnKillPlayer.Invoke(killCount);
                }
            }

            isDead = true;
            if (OnDead != null)
            {
                OnDead.Invoke();
            }
        }

        if (other.gameObject.CompareTag("Player"))
        {
            var dist = transform.position - other.transform.position;
            // Acceleration mode ignores mass. The push grows with the separation vector, so a
            // wider overlap of centers pushes harder.
            rigid.AddForce(dist * 100f, ForceMode.Acceleration);
        }
    }

    public void _FixedUpdate() {
        // Status runs first so that isStanding and the landing-triggered ball are current before
        // movement.
        UpdateStatus();
        UpdatePosition();
    }

    public void SetSnowBall()
    {
        // A 0.6 ball is exactly the smallest size CannotShoot allows.
        MakeSnowBall(0.6f, 0.5f);
    }

    public void initAttitude() {
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.Euler(0f, 135f, 0f);
        transform.localScale = Vector3.one * DefScale;
    }

    public bool CannotShoot()
    {
        // With no ball the size counts as 0, so shooting is blocked. A 0.5 ball also blocks it,
        // while 0.6 allows it.
        return (heldBall != null ? heldBall.Size : 0f) < 0.6f;
    }

    public void Shoot()
    {
        if (gameObject.name.Equals("Player"))
        {
            Debug.Log("Shoot");
        }

        if (CannotShoot()) return;

        ShootSnowBall();
        // Schedules a size-0 replacement. If ShootSnowBall returned early, the coroutine finds a
        // ball still held and exits.
        MakeSnowBall();
    }

    private void Init() {
        isStanding = true;
        isDead = false;
        killCount = 0;
    }

    private void UpdateStatus() {

        // The ray starts 0.1 above the pivot and is 0.2 long, so it finds FieldCollider up to 0.1
        // below the feet.
        bool nowIsStanding = Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, 0.2f, onGroundConditionLayerMask);
        if (!isStanding && nowIsStanding) {
            if (OnLanding != null) {
                OnLanding.Invoke();
            }

            if (heldBall == null) {

                if (m_animator != null)
                {
                    m_animator.SetInteger("height", 0);
                }
                MakeSnowBall();
            }
        }
        isStanding = nowIsStanding;

        if(heldBall != null && gameObject.transform.position.y < 1f)
        {
            if (m_animator != null)
            {
                m_animator.SetInteger("height", 0);
            }
        }
    }

    private void UpdatePosition() {

        if (isRescued)
        {
            return;
        }

        // Speed factor is 2 with no ball and 0.2 / (0.2 + size) + 1 with one. Size 0.2 gives 1.5
        // and size 1.8 gives 1.1, so a bigger ball slows the character toward 1.
        float ice = 2f;
        if (heldBall != null)
        {
            ice = 0.2f / (0.2f + heldBall.Size) + 1f;
        }


        Vector3 dir = input.Direction;
        // Squaring each component while keeping its sign softens small inputs, so 0.5 becomes 0.25
        // while 1 stays 1.
        dir.x = Mathf.Abs(dir.x) * dir.x;
        dir.y = Mathf.Abs(dir.y) * dir.y;

        if (dir.magnitude > 0f) {
            // RotateSensitivity is the slerp fraction. At 1 the character faces the input at once;
            // lower values turn it partway each step.
            Vector3 forward = Vector3.Slerp(transform.forward, dir, RotateSensitivity);
            Quaternion rotation = Quaternion.LookRotation(forward, Vector3.up);
            rigid.MoveRotation(rotation);

            Vector3 nowPos = transform.position;
            // The step scales with size through (scale - 1) * 0.2 + 1, so scale 3 gives 1.4. It is
            // applied once per physics step, not per second.
            rigid.MovePosition(rigid.position + ice * MoveSensitivity * forward * ((transform.localScale.x - 1) * 0.2f + 1));

            if (heldBall != null) {
                var deltaPos = rigid.position - nowPos;
                // Growth uses the distance actually moved, weighted by (scale - 1) * 0.5 + 1, so
                // scale 3 doubles it.
                heldBall.UpdateSize(deltaPos.magnitude * ((transform.localScale.x - 1) * 0.5f + 1));
            }
        }
    }

    private void MakeSnowBall(float size = 0f, float delayTime = 0.5f)
    {
        if (gameObject.name.Equals("Player"))
        {
            Debug.Log("SetSnowBall");
        }

        // Any earlier coroutine keeps running. The heldBall check in _MakeSnowBall lets only the
        // first one to finish rent a ball.
        snowballMakingReserve = StartCoroutine(_MakeSnowBall(size, delayTime));
    }

    IEnumerator _MakeSnowBall(float size, float delayTime) {

        yield return new WaitForSeconds(delayTime);

        yield return new WaitUntil(() => isStanding);

        // Checked after both waits, because a ball or a menu state may have appeared during the
        // delay.
        if (heldBall != null) yield break;
        if (StateManager.Instance.NowStateIs(StateManager.Title)) yield break;
        if (StateManager.Instance.NowStateIs(StateManager.SkinUI)) yield break;
        if (StateManager.Instance.NowStateIs(StateManager.SettingUI)) yield break;

        heldBall = PoolManager.Instance.snowballPool.Rent();
        heldBall.Init(this, snowBallHoldPos.transform, size);
        // Held balls grow at 0.2 and shot balls at 0.3.
        heldBall.SizeUpRatio = 0.2f;
    }

    /// <summary>
    /// 雪玉を発射する
    /// </summary>
    private void ShootSnowBall() {
        // No shots during the countdown; the ball stays held.
        if (StateManager.Instance.NowStateIs(StateManager.CountDown)) {
            return;
        }

        if (heldBall == null) {
            return;
        }

        // Releasing the ball fires it along the facing, enables its gravity and detaches its
        // anchor. Clearing heldBall lets a new ball be made.
        heldBall.AccelDirection = transform.forward.normalized;
        heldBall.GetComponent<Rigidbody>().useGravity = true;
        heldBall.SizeUpRatio = 0.3f;
        heldBall.HolderAnchor = null;

        heldBall = null;
    }

    /// <summary>
    /// Reacts only when the destroyed ball is the one held, then schedules a replacement.
    /// </summary>
    public void OnDestroyOwnsBall(SnowBall destroiedBall) {
        if (heldBall == null) {
            return;
        }

        if (heldBall != destroiedBall) {
            return;
        }

        heldBall = null;

        MakeSnowBall();
    }

    public void OnHitBySnowBall(Vector3 shotDir, float snowballSize, BallHolderController blowPlayer) {

        if (m_animator != null)
        {
            m_animator.SetInteger("height", 1);
        }

        // Balls under 40% of this character's x scale set the animation but do not push. At scale
        // 2 a ball needs size 0.8.
        if (snowballSize < transform.localScale.x * 0.4f) return;

        // With Acceleration mode, the length of shotDir alone sets the strength.
        rigid.AddForce(shotDir, ForceMode.Acceleration);

        if (OnJumping != null) {
            OnJumping.Invoke(shotDir);
        }

        PoolManager.Instance.blowEffectPool.Rent().Play(1.6f, PoolManager.Instance.blowEffectPool, transform);

        if (heldBall != null) {
            var preBall = heldBall;
            heldBall = null;
            preBall.Crash();

            // The replacement after a crash waits 1.5 s instead of 0.5 s.
            MakeSnowBall(0, 1.5f);
        }

        lastBlowPlayer = blowPlayer;
    }

    public void Destroy() {
        Destroy(gameObject);
    }

    /// <summary>
    /// 雪玉と雪玉がぶつかった時の処理
    /// </summary>
    public void HitSnowballToSnowball() {
        if (OnHitSnowballToSnowball != null) {
            OnHitSnowballToSnowball.Invoke();
        }
    }

    /// <summary>
    /// 雪玉と敵がぶつかった時の処理
    /// </summary>
    public void HitSnowballToEnemy() {
        if (OnHitSnowballToPlayer != null) {
            OnHitSnowballToPlayer.Invoke();
        }
    }
}
