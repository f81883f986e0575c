/// <summary>
/// 界面音效在 AudioManager.AudioCp 中的序号
/// </summary>
public static class AudioRes
{
    /// <summary>
    /// 点击
    /// </summary>
    public const int ClickForward = 1;
}
