/*
 * Turns a press-and-drag into movement on the ground plane, using the pointer-down position as the
 * anchor. Each frame, while pressed and the game has started, the drag direction sets the
 * rigidbody's velocity and the role's facing; otherwise velocity is zeroed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class PlayerCtrl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private float Speed = 3;
    public Camera TargetCamera;
    public Rigidbody Target;

    public Transform Role;
    private bool touching;
    Vector3 TouchPos;
    private void OnDisable()
    {
        touching = false;
    }

    void Update()
    {
        if (touching && GameCtrl.isStart)
        {
            Vector3 dir = (Input.mousePosition - TouchPos);
            if (dir.magnitude > 0.2)
            {
                if (GameScene.instance.TeachCG.alpha == 1)
                {
                    GameScene.instance.FadeOutTeach();
                }
                dir = dir.normalized;
                // Angle is unsigned (0–180), so dir.x supplies the sign: drag right (1,0) gives
                // 90, drag left (-1,0) gives -90.
                Role.SetEulerAnglesY(Vector3.Angle(new Vector3(dir.x, 0, dir.y), Vector3.forward) * (dir.x < 0 ? -1 : 1));
                // Screen y maps to world z, so a vertical drag moves the body forward or back.
                Target.velocity = new Vector3(dir.x, 0, dir.y) * Speed;
            }
            else
            {
                Target.velocity = Vector3.zero;
            }
        }
        else
        {
            Target.velocity = Vector3.zero;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        TouchPos = Input.mousePosition;
        touching = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        touching = false;
        Target.velocity = Vector3.zero;
    }
}
