/*
 * Keeps a name label above a player on screen during CountDown, Game, LosePlayer and Result fixed
 * updates. When no player is set or the player is dead, it parks the label far off-screen.
 * SetPlayer supplies the target and the name.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class NameAnchor : MonoBehaviour
{
    public Camera Camera;
    [SerializeField]
    private Text text;
    [SerializeField]
    private Image rankIcon;

    private BallHolderController Player;
    private Transform            Target;

    private void Start()
    {
        StateManager.CountDown.OnFixedUpdate
            .Merge(StateManager.Game.OnFixedUpdate)
            .Merge(StateManager.LosePlayer.OnFixedUpdate)
            .Merge(StateManager.Result.OnFixedUpdate)
            .Subscribe(_ =>
        {
            if(Player == null || Player.isDead)
            {
                transform.position = Vector3.one * -10000;
                return;
            }

            var pos            = transform.position;
            pos                = RectTransformUtility.WorldToScreenPoint(Camera, Target.position);
            // Raises the label 140 pixels above the target's projected screen point.
            pos.y             += 140;
            transform.position = pos;
        });
    }

    public void SetPlayer(BallHolderController player)
    {
        Player = player;
        Target = player.transform;
        text.text = Player.PlayerName;
    }
}
