using UnityEngine;

namespace HyperCasual.Vibration
{
    /// <summary>
    /// 端末の振動
    /// </summary>
    public class VibrationManager : SettingsObject<VibrationManager>
    {
        public enum VibrationType
        {
            ImpactLight,
            ImpactMedium,
            ImpactHeavy,
            NotificationFailure,
        }

        [SerializeField] private bool enableVibration = true;
        // これより弱い振動は鳴らさない (Android の振動は一種類しかない)
        [SerializeField] private VibrationType minimumType = VibrationType.ImpactLight;

        public void Vibrate(VibrationType type)
        {
            if (!enableVibration || type < minimumType) return;
            Handheld.Vibrate();
        }
    }
}
