/*
 * Runs named one-shot and repeating callbacks from a TimerManager object that is created on first
 * use and survives scene loads. Its Update counts each timer down by Time.deltaTime. Adding under
 * an existing name first removes the old timer. Destroy and ClearTimerWithPrefix do nothing before
 * the first timer is added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 计时器管理：按名字的延时和重复计时器，随帧时间推进；同名再加会替换原来的
/// </summary>
public class TimerManager : MonoBehaviour
{
    class Timer
    {
        public string name;
        public float interval;
        public float left;
        public bool repeat;
        public Action<object[]> callback;
        public object[] args;
    }

    static TimerManager ins;
    static TimerManager Ins
    {
        get
        {
            if (ins == null)
            {
                ins = new GameObject("TimerManager").AddComponent<TimerManager>();
                DontDestroyOnLoad(ins.gameObject);
            }
            return ins;
        }
    }

    readonly List<Timer> timers = new List<Timer>();

    public static void AddDelayTimer(string name, float seconds, Action<object[]> callback, object[] args = null)
    {
        Add(name, seconds, callback, args, false);
    }

    public static void AddTimerRepeat(string name, float seconds, Action<object[]> callback, object[] args = null)
    {
        Add(name, seconds, callback, args, true);
    }

    static void Add(string name, float seconds, Action<object[]> callback, object[] args, bool repeat)
    {
        // This Destroy(string) hides Object.Destroy inside the class, so the call here removes
        // timers with this name, not objects.
        Destroy(name);
        Ins.timers.Add(new Timer { name = name, interval = seconds, left = seconds, repeat = repeat, callback = callback, args = args });
    }

    public static void Destroy(string name)
    {
        // Every timer with this exact name is removed.
        if (ins != null) ins.timers.RemoveAll(t => t.name == name);
    }

    public static void ClearTimerWithPrefix(string prefix)
    {
        if (ins != null) ins.timers.RemoveAll(t => t.name.StartsWith(prefix));
    }

    void Update()
    {
        // A snapshot is iterated, so a timer added by a callback starts counting down in the next
        // frame.
        foreach (var timer in timers.ToArray())
        {
            //前面的回调可能已删除或替换了它
            if (!timers.Contains(timer)) continue;
            timer.left -= Time.deltaTime;
            if (timer.left > 0) continue;
            // A repeat keeps its overshoot: interval 1 and left -0.25 after a long frame give
            // 0.75. It fires at most once per frame, however long the frame is.
            if (timer.repeat) timer.left += timer.interval;
            else timers.Remove(timer);
            // The callback runs after the timer is rescheduled or removed, so it can add a new
            // timer under the same name.
            if (timer.callback != null) timer.callback(timer.args);
        }
    }
}
