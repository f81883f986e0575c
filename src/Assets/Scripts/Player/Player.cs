/*
 * Drives one character, either the local player or an opponent, through a round. Each enable or
 * revive runs Init, which resets position, colour, name, scores and size and may spawn starting
 * NPC followers. Score feeds size: reaching a size-dependent threshold grows it by 0.5 and going
 * negative shrinks it, both tweened through the Size setter, which also rescales the model, name
 * label, arrow and rigidbody mass. In normal mode trigger contacts collect NPCs and let a player
 * more than 0.3 larger kill one with no followers; BeKilled shrinks the victim away and Revive
 * reruns Init four seconds later. Opponents steer themselves in Update by fleeing higher-scoring
 * rivals, chasing lower ones, wandering, or turning when stuck.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Player : MonoBehaviour
{
    public Camera FollowCamera;

    public Transform RoleTran;
    public Rigidbody PlayerRig;
    public bool isOpponent;
    public int PlayerID;
    public Material mMaterial;
    public UnityEngine.UI.Text mName;
    public Transform Arrow;
    public SpriteRenderer RangeCircle;
    public int Rank;
    public Animator animator;
    public List<NPC> ListNPC;
    /// <summary>
    /// x is the starting size Init assigns; y is the cap the Size setter clamps to, and no lower
    /// bound is clamped there.
    /// </summary>
    private Vector2 SizeRange = new Vector2(1, 5);

    /// <summary>
    /// Shared by every Player: it is set false 0.2 s after any instance runs Init, and this class
    /// never sets it back to true.
    /// </summary>
    public static bool initAdd = true;
    public float SizeStage
    {
        get
        {
            // Maps scale x to a stage number: 1 → 1, 1.5 → 2, 2 → 3, so each 0.5 of size is one
            // stage; mass and the arrow offset use it.
            return (transform.localScale.x - 1f) / 0.5f + 1f;
        }
    }

    public int killPoint;

    public GameObject normalFBX;
    public GameObject shootFBX;
    public Vector3 norStartPos;
    public Vector3 shootStartPos;

    private float _playerscore;

    public float PlayerScore
    {
        get { return _playerscore; }
        set
        {
            // Clamped at zero, so subtracting past zero leaves 0 rather than a negative score.
            _playerscore = value < 0 ? 0 : value;
        }
    }
    private float _score;

    public float Score
    {
        get { return _score; }
        set
        {
            // Before the round starts, positive values are dropped; zero and negatives still go
            // through, which lets Init reset it.
            if (!GameCtrl.isStart && value > 0)
            {
                return;
            }
            // The growth threshold rises with size: Size 1 needs 10, Size 1.5 needs 15+5=20, Size
            // 2 needs 30. Reaching it grows the player and restarts the count at 0, discarding any
            // excess.
            if (value >= Size * 10 + (Size - 1) * 10)
            {
                Grow();
                _score = 0;
            }
            else if (value < 0)
            {
                // Below size 1.5, including the starting size, a negative score just floors at 0
                // instead of shrinking.
                if (Size < 1.5f)
                {
                    _score = 0;
                    return;
                }
                Smaller();
                // Sets the score to one below the threshold of the size being shrunk to, e.g. Size
                // 2 → realSize 1.5 → 15+5−1 = 19, so a gain of 1 grows it straight back.
                float realSize = Size - 0.5f;
                _score = realSize * 10 + (realSize - 1) * 10 - 1;
            }
            else
            {
                _score = value;
            }
        }
    }
    public float Size
    {
        get
        {
            return transform.localScale.x;
        }
        set
        {
            // Only the upper bound is clamped; at size 1 the role model gets scale 5, the name
            // label sits at y 0.9 with scale 0.1, and this transform becomes (1, 0.2, 1).
            float size = Mathf.Min(SizeRange.y, value);
            RoleTran.localScale = Vector3.one * (size + 4f);
            mName.transform.SetLocalPositionY(RoleTran.localScale.y / 5f * 0.9f);
            mName.transform.localScale = Vector3.one * RoleTran.localScale.y / 50;
            transform.localScale = new Vector3(size, size / 5f, size);
            // Mass follows the stage: 15 at size 1, 30 at 1.5, 45 at 2.
            PlayerRig.mass = 15 * SizeStage;
            if (!isOpponent)
            {
                // Moves the arrow out as size grows; at stage 1 the lerp gives about 0.0291, so z
                // ≈ 0.129. Only the local player's arrow is moved.
                Arrow.SetLocalPositionZ(0.1f + Mathf.Lerp(0.03f, 0.023f, SizeStage / 8) * SizeStage);
            }
        }
    }

    public GameObject matmesh;

    public Vector3 StartPos;
    void Awake()
    {
        // Recorded once so OnDisable can put an opponent back where the scene placed it.
        StartPos = gameObject.transform.position;

    }

    void SetSpeed(float speed)
    {
        // Update feeds this parameter the rigidbody's current speed every frame.
        animator.SetFloat("speed", speed);
    }
    void OnEnable()
    {
        // Only the model matching the game mode stays active, and animator is re-fetched from it,
        // so SetSpeed drives the visible one.
        GameObject _go = null;
        normalFBX.SetActive(false);
        shootFBX.SetActive(false);
        if (GameCtrl.instance.GameMode == GameMode.normal)
        {
            _go = normalFBX;
        }
        else
        {
            _go = shootFBX;
        }
        _go.SetActive(true);
        animator = _go.GetComponentInChildren<Animator>();
        // Each enable fully resets state and subscribes to GameOverEvent; OnDisable unsubscribes,
        // so a disabled player does not receive the event.
        Init();
        GameCtrl.GameOverEvent += GameOver;
    }
    void OnDisable()
    {
        GameCtrl.GameOverEvent -= GameOver;
        if (isOpponent)
        {
            PlayerRig.transform.position = StartPos;
        }
    }
    void GameOver()
    {
        // Stops pending Invoke calls on this component and freezes physics so the character stops
        // moving.
        CancelInvoke();
        PlayerRig.isKinematic = true;
    }
    void ScenedRepeat()
    {
        // Random.Range(0, 50) returns 0–49, so the chance of a jump is Count/50: 20% with 10
        // followers, every call with 50 or more.
        if (ListNPC.Count > 0 && Random.Range(0, 50) < ListNPC.Count)
        {
            ListNPC[Random.Range(0, ListNPC.Count)].Jump();
        }
    }
    private float OpponentAngle;
    private bool checkingConner; //是否正在检查拐角
    private Vector3 checkingdis;//检查拐角时检查的位置
    /// <summary>
    /// Marks an opponent as stuck when it moved under 0.3 units in 0.3 s; checkingConner keeps one
    /// check pending at a time, and a stuck result turns it next frame and forces wandering for 0.5
    /// s.
    /// </summary>
    void CheckInConner()
    {
        if (checkingConner)
        {
            return;
        }
        checkingdis = transform.position;//检查拐角时检查的位置
        checkingConner = true;
        TimerManager.AddDelayTimer(gameObject.GetInstanceID() + "CheckInConner", 0.3f, args =>
        {
            checkingConner = false;
            if (Vector3.Distance(checkingdis, gameObject.transform.position) < 0.3f)
            {
                needChangeDir = true;
                FreeSeek = true;
                TimerManager.AddDelayTimer(gameObject.GetInstanceID() + "FreeSeek", 0.5f, arg1 =>
                {
                    FreeSeek = false;
                    return;
                });

            }
        });
    }
    private bool needChangeDir;
    private bool FreeSeek;
    /// <summary>
    /// Returns a world position, not a direction: the highest-scoring other active player within 5
    /// units whose score exceeds both 10 and this player's, or Vector3.zero if none, and always
    /// zero in shoot mode.
    /// </summary>
    Vector3 GetBiggerEnemyDir()
    {
        if (GameCtrl.instance.GameMode == GameMode.shoot)
        {
            return Vector3.zero;
        }
        float nearScore = 0;//最近位置敌人的分数
        Vector3 nearDir = Vector3.zero;
        foreach (var item in GameCtrl.ListPlayers)
        {
            if (item != this && item.transform.parent.gameObject.activeInHierarchy)
            {
                if (item.PlayerScore > 10 && item.PlayerScore > this.PlayerScore && Vector3.Distance(item.transform.position, transform.position) < 5 && nearScore < item.PlayerScore)
                {
                    nearScore = item.PlayerScore;
                    nearDir = item.transform.position;
                }
            }
        }
        return nearDir;
    }
    /// <summary>
    /// Returns the position of the first other active player in list order within 8 units with a
    /// lower score, only once this player's score passes 10; Vector3.zero means none.
    /// </summary>
    Vector3 GetSmallerEnemyDir()
    {
        if (GameCtrl.instance.GameMode == GameMode.shoot)
        {
            return Vector3.zero;
        }
        Vector3 nearDir = Vector3.zero;
        foreach (var item in GameCtrl.ListPlayers)
        {
            if (item != this && item.transform.parent.gameObject.activeInHierarchy)
            {
                if (PlayerScore > 10 && item.PlayerScore < PlayerScore && Vector3.Distance(item.transform.position, transform.position) < 8)
                {
                    return item.transform.position;
                }
            }
        }
        return nearDir;
    }
    void Update()
    {
        if (isOpponent && GameCtrl.isStart && transform.parent.gameObject.activeInHierarchy)
        {
            CheckInConner();
            // Priority order: a ±90° stuck turn first; wander when nothing is in range or FreeSeek
            // is on; otherwise flee a bigger rival before chasing a smaller one.
            if (needChangeDir)
            {
                needChangeDir = false;
                OpponentAngle += (Random.Range(0, 100) < 50 ? -90 : 90) * Mathf.Deg2Rad;
                _dir.x = Mathf.Cos(OpponentAngle);
                _dir.z = Mathf.Sin(OpponentAngle);
            }
            else if (GetBiggerEnemyDir().Equals(Vector3.zero) && GetSmallerEnemyDir().Equals(Vector3.zero) || FreeSeek)
            {
                // Wandering nudges the heading by 0.1 rad, about 5.7°, per frame in a random
                // direction.
                OpponentAngle += 0.1f * (Random.Range(0, 100) < 50 ? -1 : 1);
                _dir.x = Mathf.Cos(OpponentAngle);
                _dir.z = Mathf.Sin(OpponentAngle);
            }
            else if (!GetBiggerEnemyDir().Equals(Vector3.zero))
            {
                Vector3 dis = GetBiggerEnemyDir() - transform.position;
                // Flees along the negated offset to the bigger player.
                _dir.x = -dis.normalized.x;
                _dir.z = -dis.normalized.z;
            }
            else if (!GetSmallerEnemyDir().Equals(Vector3.zero))
            {
                // Chasing schedules a timer that, after 3–5 s (integer Random.Range excludes 6),
                // turns on FreeSeek for 4 s and pulls the opponent off the chase.
                TimerManager.AddDelayTimer(gameObject.GetInstanceID() + "stopChase", Random.Range(3, 6), args =>
                {
                    FreeSeek = true;
                    TimerManager.AddDelayTimer(gameObject.GetInstanceID() + "FreeSeek1", 4, arg1 =>
                    {
                        FreeSeek = false;
                        return;
                    });
                });
                Vector3 dis = GetSmallerEnemyDir() - transform.position;
                // Jitter of up to ±0.05 per axis keeps _dir close to unit length.
                _dir.x = dis.normalized.x + Random.Range(-0.05f, 0.05f);
                _dir.z = dis.normalized.z + Random.Range(-0.05f, 0.05f);
            }
            // Speed is about 3 because _dir is near unit length with y at 0; the model's yaw is
            // the angle from forward, negated when heading toward -x so left and right turns
            // differ.
            PlayerRig.velocity = _dir * 3;
            RoleTran.SetEulerAnglesY(Vector3.Angle(_dir, Vector3.forward) * (_dir.x < 0 ? -1 : 1));
        }
        SetSpeed(PlayerRig.velocity.magnitude);
        // Opponents farther than 8 units from the first entry of GameCtrl.ListPlayers hide their
        // followers; back in range, each hidden follower is moved onto the opponent and re-shown
        // before CheckPos runs.
        for (int i = 0; i < ListNPC.Count; i++)
        {
            if (isOpponent)
            {
                if ((GameCtrl.ListPlayers[0].transform.position - transform.position).magnitude > 8)
                {
                    if (ListNPC[i] != null && ListNPC[i].gameObject.activeSelf)
                    {
                        ListNPC[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (ListNPC[i] != null && !ListNPC[i].gameObject.activeSelf)
                    {
                        ListNPC[i].transform.position = this.transform.position;
                        ListNPC[i].gameObject.SetActive(true);
                    }
                    ListNPC[i].CheckPos();

                }
            }
            else
            {
                ListNPC[i].CheckPos();
            }
        }
    }
    public Color mColor;

    void Init()
    {
        // Colour comes from ArrayCircleColor, indexed through ListColor (1-based) for opponents
        // and through the saved SkinIndex for the local player.
        PlayerRig.transform.position = GameCtrl.instance.GameMode == GameMode.normal ? norStartPos : shootStartPos;
        PlayerRig.transform.localScale = Vector3.one;
        isAlive = true;
        PlayerRig.isKinematic = false;
        if (isOpponent)
        {
            mColor = GameCtrl.instance.ArrayCircleColor[GameCtrl.ListColor[PlayerID] - 1];
        }
        else
        {
            mColor = GameCtrl.instance.ArrayCircleColor[PlayerPrefs.GetInt("SkinIndex", 0)];
        }
        mMaterial.SetColor("_Color", mColor);
        if (Arrow != null)
        {
            Arrow.GetComponent<SpriteRenderer>().color = mColor;
        }
        if (isOpponent)
        {
            // Opponent PlayerIDs are 1-based here: PlayerID 1 uses arrow and name slot 0.
            GameScene.instance.ArrayArrow[PlayerID - 1].GetComponent<UnityEngine.UI.Image>().color = mColor;
            mName.text = GameCtrl.ListName[PlayerID - 1];
        }
        else
        {
            mName.text = NameCreater.GetPlayerName();
        }
        mName.color = mColor;
        // Followers are forgotten and scores zeroed before Size returns to the starting 1, so a
        // revived player restarts at stage 1 with mass 15.
        ListNPC.Clear();
        PlayerScore = 0;
        killPoint = 0;
        Score = 0;

        Size = SizeRange.x;
        OpponentAngle = Random.Range(0, 360) * Mathf.Deg2Rad;
        // The local player always gets the starting followers; an opponent gets them only when
        // Random.Range(0, 100) returns 0–9, a 10% chance.
        if (!isOpponent || (isOpponent && Random.Range(0, 100) < 10))
        {
            for (int i = 0; i < TitleScene.StartNPCCount; i++)
            {
                AddChild();
            }
        }
        // The key is fixed, so every Player's Init schedules the same named timer to clear the
        // static flag.
        TimerManager.AddDelayTimer("waitinitAdd", 0.2f, args =>
        {
            initAdd = false;

            return;
        });

        // Saved preference flags add bonus followers to the local player only: 2 for Rate and 7
        // for Pay.
        if (PlayerPrefs.GetInt("Rate", 0) == 1 && !isOpponent)
        {
            for (int i = 0; i < 2; i++)
            {
                AddChild();
            }
        }
        if (PlayerPrefs.GetInt("Pay", 0) == 1 && !isOpponent)
        {
            for (int i = 0; i < 7; i++)
            {
                AddChild();

            }
        }

    }

    public bool isAlive = true;



    /// <summary>
    /// Calls AddChild seven times; nothing spawns while the player is dead.
    /// </summary>
    public void AddSixNPC()
    {
        for (int i = 0; i < 7; i++)
        {
            AddChild();
        }
    }
    /// <summary>
    /// Opponent steering direction; y is never written, so movement stays horizontal.
    /// </summary>
    Vector3 _dir = Vector3.zero;
    void OnTriggerStay(Collider other)
    {
        // Repeats the OnTriggerEnter size checks each physics step, so a kill can still happen if
        // sizes change while touching.
        if (GameCtrl.instance.GameMode == GameMode.normal)
        {
            if (!isAlive)
            {
                return;
            }


            NPC npc = other.transform.GetComponent<NPC>();
            if (npc != null)
            {
                npc.Draw(this);
                return;
            }

            Player player = other.transform.GetComponent<Player>();
            if (player != null && player.isAlive)
            {


                // A kill needs a size gap over 0.3 and a victim with no followers, e.g. 1.5
                // against 1 qualifies but 1.5 against 1.25 does not; the smaller side dies
                // whichever Player's trigger fires.
                if (Size - player.Size > 0.3f && player.ListNPC.Count == 0)
                {
                    player.BeKilled(this);
                    GameScene.instance.ShowKillInfo(mName, player.mName);
                    if (!isOpponent)
                    {

                        // Only kills made by the local player count toward GameCtrl.KillCount.
                        GameCtrl.KillCount++;
                    }
                }
                else if (player.Size - Size > 0.3f && ListNPC.Count == 0)
                {
                    BeKilled(player);
                    GameScene.instance.ShowKillInfo(player.mName, mName);
                    if (!player.isOpponent) GameCtrl.KillCount++;   // 主角是吃的一方（被吃者先收到触发）
                }

            }
        }
        else
        {
            // In shoot mode contacts only collect followers without a Master, and players never
            // kill each other.
            NPC npc = other.transform.GetComponent<NPC>();
            if (npc != null)
            {

                if (npc.Master == null)
                {
                    npc.Draw(this);
                }
            }
        }

    }

    void OnTriggerEnter(Collider other)
    {

        // Unlike OnTriggerStay, this alive check also covers shoot mode.
        if (!isAlive)
        {
            return;
        }

        if (GameCtrl.instance.GameMode == GameMode.normal)
        {
            NPC npc = other.transform.GetComponent<NPC>();
            if (npc != null)
            {

                npc.Draw(this);
                return;
            }

            Player player = other.transform.GetComponent<Player>();
            if (player != null && player.isAlive)
            {


                if (Size - player.Size > 0.3f && player.ListNPC.Count == 0)
                {
                    player.BeKilled(this);
                    GameScene.instance.ShowKillInfo(mName, player.mName);
                    if (!isOpponent)
                    {

                        GameCtrl.KillCount++;
                    }
                    return;
                }
                else if (player.Size - Size > 0.3f && ListNPC.Count == 0)
                {
                    BeKilled(player);
                    GameScene.instance.ShowKillInfo(player.mName, mName);
                    if (!player.isOpponent) GameCtrl.KillCount++;
                    return;
                }
            }

        }
        else
        {
            NPC npc = other.transform.GetComponent<NPC>();
            if (npc != null)
            {

                if (npc.Master == null)
                {
                    npc.Draw(this);
                }
            }
        }
    }
    void Grow()
    {
        if (!GameCtrl.isStart)
        {
            return;
        }
        float v = Size;
        // Tweens a local copy from the current size to +0.5 over 0.5 s, writing each step through
        // Size; OutBack overshoots briefly, but the setter still caps at 5.
        DOTween.To(() => { return v; }, x => { v = x; }, Size + 0.5f, 0.5f).OnUpdate(() => { Size = v; }).SetEase(Ease.OutBack);
        if (!isOpponent)
        {
            GameScene.instance.ShowSizeUp();
        }
    }
    void Smaller()
    {
        if (!GameCtrl.isStart)
        {
            return;
        }
        float v = Size;
        // Mirrors Grow with InBack easing; the collider is switched off and waitOpen turns it back
        // on 0.1 s later.
        DOTween.To(() => { return v; }, x => { v = x; }, Size - 0.5f, 0.5f).OnUpdate(() => Size = v).SetEase(Ease.InBack);
        GetComponent<Collider>().enabled = false;
        StartCoroutine(waitOpen());
    }
    IEnumerator waitOpen()
    {
        yield return new WaitForSeconds(0.1f);
        GetComponent<Collider>().enabled = true;
    }

    void BeKilled(Player _killer)
    {
        // isAlive false stops trigger handling and AddChild; physics is frozen and PlayerScore and
        // killPoint are cleared before the shrink-out.
        isAlive = false;

        PlayerRig.isKinematic = true;
        PlayerScore = 0;
        killPoint = 0;
        CancelInvoke();
        // Scales the rigidbody's object to 0 over 0.5 s, then deactivates it; Revive reactivates
        // it.
        PlayerRig.transform.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(() => { PlayerRig.gameObject.SetActive(false); });
        if (!isOpponent)
        {
            TJGsa.Event(new TJGsa.Param() { id = "Frcp" });
            GameScene.instance.ShowRevive();
            // Both branches revive after 4 s under a key built from the instance ID; only the
            // local player also records a TJGsa event and shows the revive UI.
            TimerManager.AddDelayTimer("DelayRevive" + GetInstanceID(), 4, args =>
              {
                  Revive();
              });
        }
        else
        {
            TimerManager.AddDelayTimer("DelayRevive" + GetInstanceID(), 4, args =>
              {
                  Revive();
              });
        }
        AudioManager.PlaySound(AudioType.xiaoshi, false);

    }

    public void Revive()
    {
        // Reactivates the rigidbody's object and reruns Init, which restores position, scale 1,
        // the alive flag and physics.
        PlayerRig.gameObject.SetActive(true);
        Init();
    }

    public void AddChild()
    {
        if (!isAlive)
        {
            return;
        }
        // Spawns a follower prefab here under the first NPC parent; the local player's copy is
        // offset by up to 0.3 on x and z. Nothing here adds it to ListNPC.
        GameObject _go = Instantiate(GameCtrl.instance.PrefNode, transform.position, Quaternion.identity, GameCtrl.instance.NPCParentTran[0]);
        if (!isOpponent)
        {
            _go.transform.position = this.transform.position + new Vector3(Random.Range(-0.3f, 0.3f), 0, Random.Range(-0.3f, 0.3f));
        }
    }
}
