/*
 * Plays a one-second coloured spawn effect on four renderers, giving each its own tinted material
 * copy from BornMatHelper. The copies are destroyed and the object hidden, either when the timer
 * fires or when Close is called first.
 */
using System.Collections.Generic;
using UnityEngine;

public class BornEffect : MonoBehaviour
{
    public Renderer renderer1;
    public Renderer renderer2;
    public Renderer renderer3;
    public Renderer renderer4;

    private List<Material> mats;
    public void ShwoEffect(Color color)
    {
        // While an effect is running the list is non-empty, so repeat calls do nothing; emptying
        // the list at cleanup re-arms it.
        if (mats==null || mats.Count==0)
        {
            mats = new List<Material>();
            mats.Add( BornMatHelper.ins.GetMat1(color));
            mats.Add( BornMatHelper.ins.GetMat1(color));
            mats.Add( BornMatHelper.ins.GetMat2(color));
            mats.Add( BornMatHelper.ins.GetMat2(color));
            renderer1.material = mats[mats.Count-4];
            renderer2.material = mats[mats.Count-3];
            renderer3.material = mats[mats.Count-2];
            renderer4.material = mats[mats.Count-1];
            // The timer name is unique per object instance, and any existing timer of that name is
            // removed before the new one-second timer is added.
            TimerManager.Destroy("delayDestory"+gameObject.GetInstanceID());
            TimerManager.AddDelayTimer("delayDestory"+gameObject.GetInstanceID(), 1,
                (args) =>
                {
                    foreach (var mat in mats)
                    {
                        if (mat!=null) DestroyImmediate(mat);
                    }
                    mats.Clear();
                    gameObject.SetActive(false);
                });
        }
    }

    public void Close()
    {
        // Cancelling the timer first keeps the delayed cleanup from also running after this one.
        if (mats==null) return;
        TimerManager.Destroy("delayDestory"+gameObject.GetInstanceID());
        foreach (var mat in mats)
        {
            if (mat!=null) DestroyImmediate(mat);
        }
        mats.Clear();
        gameObject.SetActive(false);
    }
}
