using System.Timers;
using DG.Tweening;
using UnityEngine;

public class BalloonEffect : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        var to = new Vector3(Random.Range(-20, 20), transform.position.y, Random.Range(-20, 20));
        // Duration is five times the distance, so speed stays constant; the Yoyo loop moves back
        // and forth forever.
        transform.DOMove(to, (to - transform.position).magnitude * 5f).SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
