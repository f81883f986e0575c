public partial class GameManager
{
    /// <summary>
    /// ShowGameData 显示的数据类型（CheckDataEvent 的参数）
    /// </summary>
    public enum DataType
    {
    }
}
