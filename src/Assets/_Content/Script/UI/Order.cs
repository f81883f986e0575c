/*
 * Fills one row of the ranking list. The base sprite marks player or enemy, and setters write the
 * order, its colour, the name, the rank icon and the experience. Reset returns the row to a blank
 * enemy row so it can be reused.
 */
using HyperCasual;
using UnityEngine;
using UnityEngine.UI;

public class Order : MonoBehaviour
{
    [SerializeField]
    private Sprite BaseImageForPlayer;
    [SerializeField]
    private Sprite BaseImageForEnemy;
    [SerializeField]
    private Image  Base;
    [SerializeField]
    private Text   orderText;
    [SerializeField]
    private Image  rankIcon;
    [SerializeField]
    private Text   playerName;
    [SerializeField]
    private Text   expText;


    /// <summary>
    /// Adds the exp text's local position to the row's local position; for example, (20,0,0) and
    /// (0,-100,0) give (20,-100,0).
    /// </summary>
    public Vector3 StarPos => expText.transform.localPosition + transform.localPosition;

    /// <summary>
    /// 創りなおす
    /// </summary>
    public void Reset()
    {
        Base.sprite       = BaseImageForEnemy;
        playerName.text   = string.Empty;
        expText.text      = string.Empty;
        rankIcon.color = new Color(0, 0, 0, 0);
    }

    /// <summary>
    /// IsPlayer に変更する
    /// </summary>
    public void SetIsPlayer()
    {
        Base.sprite    = BaseImageForPlayer;
        // Changes only the sprite, so after Reset the icon stays transparent until SetIcon sets
        // its colour.
        rankIcon.sprite = SingletonMonoBehaviour<RankIcons>.Instance.GetImageFromIdx(SingletonMonoBehaviour<ScoreManager>.Instance.Rank);
    }

    /// <summary>
    /// 順位を設定する
    /// </summary>
    public void SetOrder(int order, Color color)
    {
        // Orders 4 and above ignore the passed colour and show in white.
        if(order >= 4)
        {
            color = Color.white;
        }
        orderText.text  = ResultUI.NumToOrderText(order);
        orderText.color = color;
    }

    /// <summary>
    /// 名前
    /// </summary>
    public void SetName(string name)
    {
        playerName.text = name;
    }

    /// <summary>
    /// rank icon を変更
    /// </summary>
    public void SetIcon(int rank)
    {
        rankIcon.sprite = SingletonMonoBehaviour<RankIcons>.Instance.GetImageFromIdx(rank);
        rankIcon.color = Color.white;
    }

    /// <summary>
    /// 経験値を表示する
    /// </summary>
    public void SetExp(int exp)
    {
        expText.text = exp.ToString();
    }

}
