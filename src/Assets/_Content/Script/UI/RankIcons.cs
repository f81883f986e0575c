/*
 * Looks up a rank's icon, clamping out-of-range ranks to the first or last sprite.
 */
using HyperCasual;
using UnityEngine;

public class RankIcons : SingletonMonoBehaviour<RankIcons>
{
    [SerializeField]
    Sprite[] rankIcons;

    public Sprite GetImageFromIdx(int rank)
    {
        return rankIcons[Mathf.Clamp(rank, 0, rankIcons.Length - 1)];
    }
}
