/// <summary>
/// 结算界面的文字
/// </summary>
public static class ResultUI
{
    /// <summary>
    /// 名次文字：1 -> 第1名
    /// </summary>
    public static string NumToOrderText(int num)
    {
        // Any int is formatted as given, e.g. 3 gives 第3名.
        return "第" + num + "名";
    }
}
