/*
 * Sets the camera to a fixed title pose or game pose and switches a following rig on and off as
 * StateManager phases start. A pose is applied by writing its position, Euler rotation and field
 * of view straight onto the camera. The index field remembers the last pose applied, so asking for
 * the same pose again does nothing. On Result in kill-cam mode, the rig follows
 * Player.lastBlowPlayer until that player's OnDead fires.
 */
using UnityEngine;
using UniRx;
using HyperCasual;

public class CameraState : MonoBehaviour {
    [SerializeField]
    private BallHolderController Player;
    [SerializeField]
    private Camera camera;
    [SerializeField]
    private CameraRig cameraRig;
    [SerializeField]
    private CameraSetting InTitleSetting;
    [SerializeField]
    private CameraSetting InGameSetting;

    [System.Serializable]
    class CameraSetting {
        public Vector3 position;
        public Vector3 rotation;
        public float FieldOfView;
    }

    /// <summary>
    /// Last pose applied: -1 means none yet, 1 means game and 2 means title. The two Change methods
    /// return early when it already matches.
    /// </summary>
    int index = -1;

    bool isKillCamMode {
        get {
            return SettingManager.Instance.EnableKillCameraResult && ScoreManager.Instance.playerOrder >= 2;
        }
    }

    private void Awake() {
        ChangeTitleState();
    }

    void Start() {

        // The rig stays off until CountDown starts, so only the title pose written in Awake
        // positions the camera.
        cameraRig.enabled = false;

        StateManager.Title.OnStart.Subscribe(_ => {
            cameraRig.enabled = false;
            ChangeTitleState();
        });

        StateManager.CountDown.OnStart.Subscribe(_ => {
            cameraRig.enabled = true;
            cameraRig.ChangeTarget(Player.transform);
            ChangeGameState();
        });

        StateManager.Success.OnStart.Subscribe(_ => {
            cameraRig.enabled = false;
        });

        StateManager.LosePlayer.OnStart.Subscribe(_ => {
            cameraRig.enabled = false;
        });

        StateManager.Result.OnStart.Subscribe(_ => {
            var lastBlowPlayer = Player.lastBlowPlayer;
            if (isKillCamMode && lastBlowPlayer != null) {

                // A target that is already dead gets no kill cam, and the rig keeps whatever state
                // it had.
                if (lastBlowPlayer.isDead) return;

                cameraRig.enabled = true;
                cameraRig.ChangeTarget(lastBlowPlayer.transform);

                // Each Result with a live target adds another handler, and that handler turns the
                // rig off when the target dies.
                lastBlowPlayer.OnDead += () => {
                    cameraRig.enabled = false;
                };

            }
        });
    }

    public void ChangeGameState() {
        if (index == 1)
            return;

        index = 1;
        ChangeState(InGameSetting);
    }

    public void ChangeTitleState() {
        if (index == 2)
            return;

        index = 2;
        cameraRig.enabled = false;
        ChangeState(InTitleSetting);
    }

    void ChangeState(CameraSetting setting) {
        camera.transform.position = setting.position;
        // rotation holds Euler angles in degrees.
        camera.transform.rotation = Quaternion.Euler(setting.rotation);
        camera.fieldOfView = setting.FieldOfView;
    }
}
