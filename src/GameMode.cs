/// <summary>
/// 游戏模式：经典、射击、超级快乐（按数值存为 lastMode）
/// </summary>
public enum GameMode
{
    normal = 0,
    shoot = 1,
    happy = 2,
}
