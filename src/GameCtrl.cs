/*
 * Runs a round through static events that this instance handles while it is enabled. Init builds
 * the map and picks seven distinct color ids plus names; Start spawns NPCs and shows the players;
 * Over resets flags and loads the Finish scene; Clear destroys the map and hides the players. It
 * also works out the player's rank from rule-controller events, keeps level, exp and coin in
 * PlayerPrefs, queues NPC respawn points, and checks a weekly-membership purchase time.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Data;
using UnityEngine;

/// <summary>
/// 游戏控制器
/// </summary>
public class GameCtrl : MonoBehaviour
{
    private static GameCtrl ins;

    public static GameCtrl instance
    {
        get
        {
            // Lazily looks up the object named "Game"; if that object is absent, Find returns null
            // and the GetComponent call throws.
            if (ins == null)
            {
                ins =GameObject.Find("Game").GetComponent<GameCtrl>();
            }

            return ins;
        }
    }
  
    //游戏模式：普通 GameMode.mormal 、大逃杀 = GameMode.shoot 
    public GameMode GameMode;

    //产生NPC的总数量
    public int Count;

    //角色预制体
    public GameObject PrefNode;

    //角色皮肤贴图 
    public Texture2D[] ArrayRoleSkin;

    //NPC皮肤材质
    public Material NpcMaterial;

    //主角
    public GameObject MainPlayer;

    //其它玩家2个，即2个对手
    public List<GameObject> ArrayOppos;

    //地图预制体
    public GameObject PrefMap;
    public GameObject mormalMap;
    public GameObject shootMap;
    //角色属性颜色
    public Color[] ArrayCircleColor;

    //Npc父节点
    public Transform[] NPCParentTran;

    //地图镜像保留变量
    //防止镜像后，地图被销毁
    public GameObject MapObj;


    //游戏状态变量，累统一各类角色的属性
    public static bool isStart;

    public List<NpcPoint> npcPoints = new List<NpcPoint>();
    public class NpcPoint
    {
        public Vector3 point;
        public NpcPoint(Vector3 _point)
        {
            point = _point;
        }
    }
    /// <summary>
    /// 游戏初始化事件
    /// </summary>
    public static System.Action GameInitEvent;


    /// <summary>
    /// 游戏开始事件
    /// </summary>
    public static System.Action GameStartEvent;


    /// <summary>
    /// 游戏结束事件
    /// </summary>
    public static System.Action GameOverEvent;


    /// <summary>
    /// 游戏成功
    /// </summary>
    public static System.Action GameClearEvent;


    /// <summary>
    /// 管理所有角色的列表
    /// </summary>
    public static List<Player> ListPlayers = new List<Player>();

    /// <summary>
    /// 角色属性颜色的索引ID
    /// </summary>
    public static List<int> ListColor = new List<int>();

    /// <summary>
    /// 主角杀死的NPC数量
    /// </summary>
    public static int KillCount = 0;

    /// <summary>
    /// 主角圆形状态的图片列表
    /// </summary>
    public List<Sprite> cirSprites;

    /// <summary>
    /// 玩家排名
    /// </summary>
    public int happyRank;
    
    /// <summary>
    /// 击杀数
    /// </summary>
    public int enemyCount;

    public Camera _camera;
    
    public static List<string> ListName = new List<string>();

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        // The main player is added first, then the opponents in list order.
        ListPlayers.Add(MainPlayer.GetComponentInChildren<Player>());
        for (int i = 0; i < ArrayOppos.Count; i++)
        {
            ListPlayers.Add(ArrayOppos[i].GetComponentInChildren<Player>());
        }
        // Each death raises enemyCount and sets rank = PlayerNum - enemyCount. Example: 8 players
        // after 3 deaths gives rank 5; a win sets the rank to 0.
        GameRuleController.Instance.OnDeadPlayer += ((player) =>
        {
            enemyCount++;
            happyRank = GameRuleController.Instance.PlayerNum - enemyCount;
        });
        GameRuleController.Instance.OnWonPlayer += ((enemy) =>
        {
            happyRank = 0;
        });
    }

    public void resetHappyRank()
    {
        happyRank = 0;
        enemyCount = 0;
    }
    /// <summary>
    /// 订阅事件
    /// </summary>
    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable stops the static events from calling
        // into a disabled or destroyed controller.
        GameClearEvent += GameClear;
        GameInitEvent += GameInit;
        GameStartEvent += GameStart;
        GameOverEvent += GameOver;
    }


    /// <summary>
    /// 取消事件订阅
    /// </summary>
    void OnDisable()
    {
        GameClearEvent -= GameClear;
        GameInitEvent -= GameInit;
        GameStartEvent -= GameStart;
        GameOverEvent -= GameOver;
    }

    /// <summary>
    /// 游戏清除，游戏结束时调用
    /// </summary>
    public void GameClear()
    {
        //销毁地图
        if (MapObj!=null)
        {
         
            Destroy(MapObj);
        }

        //取消主角的显示状态
        MainPlayer.SetActive(false);

        //取消掉对于的2个对手的显示状态
        foreach (var t in ArrayOppos)
        {
            t.SetActive(false);
        } 
    }


    /// <summary>
    /// 游戏初始化，游戏刚启动时调用
    /// 1、初始化地图
    /// 2、初始化颜色属性
    /// 3、初始化杀死NPC的数量
    /// </summary>
    void GameInit()
    {
        MapObj = Instantiate(instance.GameMode == GameMode.normal ? mormalMap : shootMap,
            new Vector3(-20, 0.5f, -8), Quaternion.identity, transform);
        //颜色属性列表
        List<int> colorList = new List<int>();
        // Drawing seven ids from the pool 1..10 without putting them back gives seven different
        // color ids in random order.
        for (int i = 1; i <= 10; i++)
        {
            colorList.Add(i);
        }
        ListColor.Clear();
        for (int i = 0; i < 7; i++)
        {
            //随机分配颜色
           int colorType= colorList[UnityEngine.Random.Range(0, colorList.Count)];
            ListColor.Add(colorType);
            colorList.Remove(colorType);
        }

        ListName.Clear();
        ListName = NameCreater.GetName(6, UnityEngine.Random.Range(1, 4));
        KillCount = 0;
    }


    /// <summary>
    /// 游戏开始
    /// </summary>
    void GameStart()
    {
        switch (this.GameMode)
        {
            case GameMode.normal:
                //创建NPC
                for (int i = 0; i < Count; i++)
                {
                    Instantiate(PrefNode,
                        new Vector3(UnityEngine.Random.Range(-20f, 20.0f), 0, UnityEngine.Random.Range(-20f, 20.0f)),
                        Quaternion.identity, NPCParentTran[0]);
                }

                break;
            default:
                //创建NPC
                for (int i = 0; i < (int)(Count * 0.6f); i++)
                {
                    Instantiate(PrefNode,
                        new Vector3(UnityEngine.Random.Range(-10f, 10.0f), 0, UnityEngine.Random.Range(-10f, 10.0f)),
                        Quaternion.identity, NPCParentTran[0]);
                }

                break;
        }




        MainPlayer.SetActive(true);
        foreach (var t in ArrayOppos)
        {
            t.SetActive(true);
        }
    }


    /// <summary>
    /// GameOver
    /// </summary>
    void GameOver()
    {
        isStart = false;
        Player.initAdd = true;
        SceneManager.instance.ChangeTo(SceneManager.SceneName.Finish,null);
    }

    #region 等级 经验 

    public int level
    {
        get
        {
            // Level starts at 1 and exp at 1 when nothing has been saved.
            return PlayerPrefs.GetInt("level",1);
        }
    }

    public int exp { 
        get {
            return PlayerPrefs.GetInt("exp",1);
        }
        set {
            PlayerPrefs.SetInt("exp",value);
        }
    }

    public int coin
    {
        get
        {
            return PlayerPrefs.GetInt("coin",0);
        }
        set
        {
            PlayerPrefs.SetInt("coin",value);
        }
    }

    /// <summary>
    /// The threshold is read before leveling up. Example: level 2 needs 60, so exp 50 plus reward
    /// 30 gives level 3 with exp 20 and returns true. Each call rises at most one level, even if
    /// the carried-over exp passes the next threshold.
    /// </summary>
    public bool Addexp(int rewardexp) {

        int totlaExp = GetTotleExp();
        if (rewardexp + exp >= totlaExp)
        {
            PlayerPrefs.SetInt("level",level+1);
            exp = (rewardexp+exp) - totlaExp;
            return true;
        }
        else {
            exp= rewardexp + exp;
            return false;
        }

    }

    public int GetTotleExp() {
        return 40+ 10 * level;
    }
    #endregion

    public void AddNpcPoint(Vector3 pos)
    {
        npcPoints.Add(new NpcPoint(pos));
    }

    public void CheckAndCreateNpc()
    {
        // Spawns one NPC per call at the oldest queued point, first in first out, and does nothing
        // when the queue is empty.
        if (npcPoints.Count == 0) return;
        
        Instantiate(PrefNode,npcPoints[0].point,
            Quaternion.identity, NPCParentTran[0]);
        npcPoints.RemoveAt(0);
    }

    public bool IsHaveWeekMember()
    {
        var key = "WeekMemberBuyTime";

        var currNow = DateTime.Now;
        // The saved string is parsed with the current culture; when the key is missing,
        // DateTime.MinValue makes the gap huge and the result false. Any purchase less than 604800
        // seconds (seven days) old returns true.
        var lastTime = System.Convert.ToDateTime(PlayerPrefs.GetString(key,DateTime.MinValue.ToString()));
        var timespan = currNow-lastTime;
        return timespan.TotalSeconds < 24 * 3600 * 7;

    }
}
