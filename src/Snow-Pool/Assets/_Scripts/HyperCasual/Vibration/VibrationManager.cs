/*
 * A settings asset, reached through SettingsObject's Instance, whose Vibrate starts the device's
 * default vibration through Handheld.Vibrate.
 */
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

        public void Vibrate(VibrationType type)
        {
            Handheld.Vibrate();
        }
    }
}
