/*
 * Drives a follower unit that is either free or owned by the Player held in Master. Draw decides
 * ownership on contact, and Devour transfers it by updating the owner's ListNPC, scores, materials
 * and parent transform. RemoveMaster and a fatal bullet hit undo ownership. CheckPos is called
 * from outside and keeps an owned unit near its owner, turning it toward the owner's heading or,
 * through Shoot and GetClosedEnemy, toward an enemy's follower to fire at. Free units near the
 * first player wander in Update, and every enabled unit destroys itself when GameCtrl raises
 * GameClearEvent.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


[RequireComponent(typeof(MeshCollider))]
[RequireComponent(typeof(Rigidbody))]
public class NPC : MonoBehaviour
{
    private Rigidbody mRigidbody;
    public Player Master;
    private Animator ani;
    public BornEffect bornEffect;
    public GameObject love;
    public int shootSpeed;
    /// <summary>
    /// Counts aiming frames for Shoot: it wraps to 0 after passing 1000, and a shot fires whenever
    /// it is a multiple of shootSpeed.
    /// </summary>
    private int frameCount;
    public GameObject normalFBX;
    public GameObject shootFBX;
    public GameObject numText;
    /// <summary>
    /// Shared between methods: CheckPos stores the offset to the owner here, and Update overwrites
    /// its x and z with the wander direction.
    /// </summary>
    private Vector3 _dir;
    private float _dis;
    /// <summary>
    /// Wander heading in radians, random-walked by Update.
    /// </summary>
    private float OpponentAngle;
    public GameObject bullet;
    public Transform target;
    private Player targetPlayer;
    /// <summary>
    /// True for the first 0.2 seconds after Awake; only during that window does a layer 8 collision
    /// destroy this unit.
    /// </summary>
    bool checkInbuilding = true;

    void Awake()
    {
        // The timer key includes the instance ID, so each unit gets its own timer, which
        // OnCollisionEnter can cancel by the same name.
        TimerManager.AddDelayTimer("waitCheck" + GetInstanceID(), 0.2f, delegate(object[] args)
        {
            checkInbuilding = false;
        });
        mRigidbody = GetComponent<Rigidbody>();
        gameObject.transform.SetEulerAnglesY(Random.Range(0, 360));
        // Free units have mass 150; Devour drops it to 1 once the unit is owned, and RemoveMaster
        // restores 150.
        mRigidbody.mass = 150;
        normalFBX.SetActive(false);
        shootFBX.SetActive(false);
        // Only one of the two models is used, chosen by game mode; its Animator drives every later
        // SetSpeed call and material change.
        if (GameCtrl.instance.GameMode == GameMode.normal)
        {
            ani = normalFBX.GetComponentInChildren<Animator>();
        }
        else
        {
            ani = shootFBX.GetComponentInChildren<Animator>();
        }

        ani.gameObject.SetActive(true);
        SetSpeed(-1f);
    }

    void SetSpeed(float speed)
    {
        ani.SetFloat("speed", speed);
    }


    void OnEnable()
    {
        love.gameObject.SetActive(false);
        bornEffect.Close();
        // Subscribing here and unsubscribing in OnDisable keeps the handler balanced across enable
        // cycles, so a disabled unit is not destroyed by a clear.
        GameCtrl.GameClearEvent += GameInit;
    }

    void OnDisable()
    {
        love.gameObject.SetActive(false);
        bornEffect.Close();
        GameCtrl.GameClearEvent -= GameInit;
    }

    void GameInit()
    {
        Destroy(gameObject);
    }

    public void CheckPos()
    {
        // For a free unit, only the final animator update runs, using whatever velocity the
        // rigidbody already has.
        if (Master != null)
        {
            _dir = Master.transform.position - transform.position;
            _dis = _dir.magnitude;
            if (_dis > 5f)
            {
                RemoveMaster();
            }
            else
            {
                // Example: an owner of Size 2 gives a 1 unit radius. Outside it, velocity is three
                // times the offset, so a unit 4 away moves at 12 and slows as it closes in. Inside
                // it, velocity is left unchanged.
                if (_dis > Master.Size / 2)
                {
                    // Shoot returns true while it is aiming at a target, and in that case the
                    // owner's yaw is not copied.
                    if (gameObject.activeInHierarchy)
                        if (!Shoot())
                            gameObject.transform.SetEulerAnglesY(Master.RoleTran.eulerAngles.y);
                    mRigidbody.velocity = _dir * 3f;
                }
                else
                {
                    if (gameObject.activeInHierarchy)
                        if (!Shoot())
                            gameObject.transform.SetEulerAnglesY(Master.RoleTran.eulerAngles.y);
                }
            }
        }

        // Animator speed follows actual movement and drops to 0 once the rigidbody stops.
        SetSpeed(mRigidbody.velocity.magnitude);
    }


    public Player GetClosedEnemy()
    {
        // Enemies exist only in shoot mode, and only relative to an owner.
        if (Master == null || GameCtrl.instance.GameMode == GameMode.normal)
            return null;
        float dis = 6f;
        Player target = null;
        foreach (Player player in GameCtrl.ListPlayers)
        {
            if (player != Master)
            {
                if (player.isAlive)
                {
                    float temp = Vector3.Distance(player.transform.position, Master.transform.position);
                    // The starting dis of 6 never limits the choice, because temp must already be
                    // under 4; the nearest alive other player within 4 units of the owner wins.
                    if (temp < 4 && temp < dis)
                    {
                        dis = temp;
                        target = player;
                    }
                }
            }
        }

        return target;
    }

    // Update is called once per frame
    public void Update()
    {
        // Only free units wander, and only within 7 units of the first player in ListPlayers.
        if (Master == null && GameCtrl.isStart)
        {
            if ((GameCtrl.ListPlayers[0].transform.position - transform.position).magnitude < 7f)
            {
                // The heading drifts by 0.1 radian per frame, left or right with even odds.
                OpponentAngle += 0.1f * (Random.Range(0, 100) < 50 ? -1 : 1);
                _dir.x = Mathf.Cos(OpponentAngle);
                _dir.z = Mathf.Sin(OpponentAngle);
                mRigidbody.velocity = _dir * 0.5f;
                // Vector3.Angle returns 0 to 180 degrees, so the sign of x restores the left half.
                // Example: direction (-1,0,0) gives 90, which becomes -90.
                gameObject.transform.SetEulerAnglesY(Vector3.Angle(_dir, Vector3.forward) * (_dir.x < 0 ? -1 : 1));
                SetSpeed(-1.1f);
            }
        }
    }

    /// <summary>
    /// Undoes ownership: it decrements both score counters once, resets the material, stops motion,
    /// and reparents the unit under slot 0, which holds free units.
    /// </summary>
    public void RemoveMaster()
    {
        if (Master != null)
        {
            Master.ListNPC.Remove(this);
            Master.Score--;
            Master.PlayerScore--;
            Master = null;
        }

        mRigidbody.velocity = Vector3.zero;
        foreach (var renderer in ani.GetComponentsInChildren<Renderer>())
        {
            renderer.material = GameCtrl.instance.NpcMaterial;
        }

        transform.SetParent(GameCtrl.instance.NPCParentTran[0]);
        SetSpeed(-1);
        mRigidbody.mass = 150;
    }

    public void Draw(Player _p)
    {
        // Every contact resets hit points to 2, replacing the initial 5.
        hp = 2;
        // A dead owner counts as no owner, so the unit is taken without the size check.
        if (Master == null || !Master.isAlive)
        {
            Devour(_p);
            if (GameCtrl.instance.GameMode == GameMode.shoot)
            {
                GameCtrl.instance.AddNpcPoint(transform.position);
            }
        }
        else if (Master != _p)
        {
            // Steals only if the newcomer is more than 0.3 larger, or within 0.3 either way with a
            // higher Score. Example: sizes 1.2 vs 1.0 with scores 8 vs 5 steal, while a difference
            // of exactly 0.3 never steals.
            if (_p.Size - Master.Size > 0.3f ||
                _p.Size - Master.Size < 0.3f && _p.Size - Master.Size > -0.3f && _p.Score > Master.Score)
            {
                Master.Score--;
                Master.PlayerScore--;
                Devour(_p);
            }
        }
    }

    public void Devour(Player _p)
    {
        mRigidbody.mass = 1f;
        // Taking the unit from another owner makes it hop and removes it from that owner's list;
        // that owner's score is decremented by Draw, not here.
        if (Master != null)
        {
            Jump();
            Master.ListNPC.Remove(this);
        }
        else
        {
            // When the first player picks up a free unit, other players may gain a child up to 7 -
            // Rank times. Example: Rank 2 gives 5 tries. Each try picks an index from 1 to Count-1
            // and acts only if that player's arrow is shown, Player.initAdd is false and the
            // player is over 7 units away.
            int d2 = 7 - GameCtrl.ListPlayers[0].Rank;
            if (_p == GameCtrl.ListPlayers[0])
            {
                for (int i = 0; i < d2; i++)
                {
                    int ran2 = Random.Range(1, GameCtrl.ListPlayers.Count);
                    if (GameScene.instance.ArrayArrow[ran2 - 1].gameObject.activeSelf && !Player.initAdd)
                    {
                        if ((GameCtrl.ListPlayers[0].transform.position - GameCtrl.ListPlayers[ran2].transform.position)
                            .magnitude > 7f)
                        {
                            if (GameCtrl.instance.GameMode == GameMode.normal)
                            {
                                GameCtrl.ListPlayers[ran2].AddChild();
                            }
                            else if (Random.Range(0, 5) == 0)
                            {
                                GameCtrl.ListPlayers[ran2].AddChild();
                            }
                        }
                    }
                }
            }
        }

        Master = _p;
        _p.ListNPC.Add(this);
        _p.Score++;
        _p.PlayerScore++;
        foreach (var renderer in ani.GetComponentsInChildren<Renderer>())
        {
            renderer.material = _p.mMaterial;
        }

        // The parent slot is PlayerID + 1 because slot 0 holds free units.
        transform.SetParent(GameCtrl.instance.NPCParentTran[_p.PlayerID + 1]);
        if (!_p.isOpponent)
        {
            AudioManager.PlaySound(3);
        }

        // Turning the object off and then on restarts it even if it was already active.
        love.SetActive(false);
        love.SetActive(true);

        bornEffect.gameObject.SetActive(false);
        bornEffect.ShwoEffect(_p.mColor);
        bornEffect.gameObject.SetActive(true);
    }

    public void Jump()
    {
        // Moves to world height 0.5 in 0.2 s and then back to 0, whatever the starting height.
        transform.DOMoveY(0.5f, 0.2f).OnComplete(() => { transform.DOMoveY(0f, 0.2f); });
    }

    public void OnCollisionEnter(Collision collision)
    {
        // The pending timer is cancelled before the object is destroyed, so its callback is not
        // left waiting.
        if (collision.gameObject.layer == 8 && checkInbuilding)
        {
            TimerManager.Destroy("waitCheck" + GetInstanceID());
            if (Master != null)
            {
                Master.ListNPC.Remove(this);
            }

            Destroy(gameObject);
        }
    }

    public bool Shoot()
    {
        if (!GameCtrl.isStart)
            return false;
        Player _target = GetClosedEnemy();
        // A change of enemy player drops the locked follower, so a new one is picked from the new
        // enemy.
        if (targetPlayer != _target)
        {
            target = null;
        }
        if (_target != null)
        {
            targetPlayer = _target;
            // Picks a random follower of the enemy within 3 units of this unit's owner; if there
            // is none, nothing is locked and the method returns false.
            if (target == null && targetPlayer.ListNPC.Count != 0)
            {
                List<NPC> listNPC = new List<NPC>();
                foreach (var npc in targetPlayer.ListNPC)
                {
                    if (Vector3.Distance(npc.transform.position, Master.transform.position) < 3)
                    {
                        listNPC.Add(npc);
                    }
                }

                if (listNPC.Count > 0)
                    target = listNPC[Random.Range(0, listNPC.Count)].transform;
            }

            if (target != null)
            {
                transform.LookAt(target);
                frameCount++;

                // Example: with shootSpeed 20, shots fire on counts 20, 40 and so on; after 1000
                // the count becomes 0, which also fires.
                if (frameCount > 1000)
                {
                    frameCount = 0;
                }

                if (frameCount % shootSpeed == 0)
                {
                    GameObject bulletObj = Instantiate(bullet);
                    Bullet t = bulletObj.GetComponent<Bullet>();
                    t.Shoot(Master, this);
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Starts at 5, but Draw sets it to 2 on each contact; only bullets that hit an owned unit
    /// lower it.
    /// </summary>
    int hp = 5;
    void OnTriggerEnter(Collider other)
    {
        Bullet bullet = other.GetComponent<Bullet>();
        if (bullet != null)
        {
            // Free units ignore bullets, and so does a unit hit by its own owner's bullet.
            if (Master != null && bullet.player != Master)
            {
                hp--;
                Destroy(bullet.gameObject);
                AudioManager.PlaySound(3);
                // On the last hit, the shooter gets a kill point and ownership and score are
                // removed, but the material is not reset. The unit then stops, stops colliding,
                // shrinks, and is destroyed through desGame after 0.5 s.
                if (hp == 0)
                {
                    bullet.player.killPoint++;
                    if (Master != null)
                    {
                        Master.ListNPC.Remove(this);
                        Master.Score--;
                        Master.PlayerScore--;
                        Master = null;
                    }

                    mRigidbody.velocity = Vector3.zero;
                    mRigidbody.isKinematic = true;
                    transform.SetParent(GameCtrl.instance.NPCParentTran[0]);
                    SetSpeed(-1);
                    GetComponent<Collider>().enabled = false;
                    Invoke("desGame", 0.5f);
                    ani.gameObject.transform.DOScale(Vector3.one * 0.1f, 0.2f).OnComplete(() =>
                    {
                        ani.gameObject.transform.DOScale(Vector3.zero, 0.3f);
                    });
                    // The number popup is shown only when the first player made the kill; it is
                    // unparented and set to a 45 degree pitch.
                    if (bullet.player.Equals(GameCtrl.ListPlayers[0]))
                    {
                        numText.transform.SetParent(null);
                        numText.transform.eulerAngles = new Vector3(45, 0, 0);
                        numText.SetActive(true);
                    }

                    if (GameCtrl.instance.GameMode == GameMode.shoot)
                    {
                        // In shoot mode, GameCtrl is asked to top up units after each kill.
                        GameCtrl.instance.CheckAndCreateNpc();
                    }
                }
            }
        }
    }

    void desGame()
    {
        // numText needs its own Destroy because it was unparented when the kill happened.
        Destroy(numText, 0.08f);
        Destroy(gameObject, 0.1f);
    }
}
