namespace HyperCasual
{
    /// <summary>
    /// ゲームの演出設定
    /// </summary>
    public class SettingManager : SingletonMonoBehaviour<SettingManager>
    {
        // マッチング画面を見せる
        public bool EnableMatchingUI = true;
        // 負けた時、倒した相手をカメラで追う
        public bool EnableKillCameraResult = true;
    }
}
