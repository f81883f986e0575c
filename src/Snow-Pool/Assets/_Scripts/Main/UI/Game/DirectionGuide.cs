/*
 * Shows a name-labelled arrow on the screen edge pointing to an off-screen player. It hides the
 * arrow when the player is visible, dead or unset. The owner calls Init and then UpdatePosition
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DirectionGuide : MonoBehaviour {

    public Camera camera;

    [SerializeField] Text nameText;
    
    BallHolderController target;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(BallHolderController player, Color color) {
        target = player;
        nameText.text = string.Format("▲\n{0}", player.PlayerName);
        nameText.color = color;
    }

    public void UpdatePosition() {

        if (target == null || target.isDead) {
            // Moving the arrow far off screen hides it without disabling the object.
            transform.position = Vector3.one * -10000f;
            return;
        }

        var pos = RectTransformUtility.WorldToScreenPoint(camera, target.transform.position);
        // This is the angle from screen centre to the target, measured from straight up. A target
        // directly right gives atan2(-dx, 0) = -90°, which turns the arrow right.
        var angle = Mathf.Atan2(-pos.x + Screen.width * 0.5f, pos.y - Screen.height * 0.5f);

        // A visible target parks the arrow off screen. Otherwise it is clamped onto the nearest
        // screen edge.
        if ( 0f < pos.x && pos.x < Screen.width && 0f < pos.y && pos.y < Screen.height )
        {
            pos.x = -1000;
            pos.y = -1000;
        }
        else
        {
            pos.x = Mathf.Clamp(pos.x, 0f, Screen.width);
            pos.y = Mathf.Clamp(pos.y, 0f, Screen.height);
        }

        transform.position = pos;
        transform.rotation = Quaternion.Euler(0f, 0f, angle * Mathf.Rad2Deg);
    }
}
