using UnityEngine;

public class CameraCtrl : MonoBehaviour
{
    //主角对象
    public Transform FollowTarget;

    //偏移量
    public Vector3 Offset;

    // Use this for initialization
    void Start()
    {
        //初始化Camera相对Player的偏移量
        Offset = transform.position - FollowTarget.position;
    }

    // Update is called once per frame
    void Update()
    {
        //保持和Player的偏移为一致
        transform.position = FollowTarget.position + Offset;
    }
}
