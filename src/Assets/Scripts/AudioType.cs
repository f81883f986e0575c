/// <summary>
/// AudioManager.AudioCp 中音效的序号
/// </summary>
public static class AudioType
{
    /// <summary>
    /// 消失（角色被吃掉）
    /// </summary>
    public const int xiaoshi = 4;
}
