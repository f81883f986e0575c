// Stand-in for the VELMENEX SDK (callbacks): delegates kept per key and per signature, run when the SDK answers.
using System;
using System.Collections.Generic;

namespace VELMENEX
{
	public enum EventType { Click, Close, Expose, NoAds, Reward, NoReward, Success, Failure, Error, Cancel, Complete, Statistic }

	public class CallbackInfo
	{
		readonly Dictionary<(object, Type), Delegate> map = new Dictionary<(object, Type), Delegate>();

		T Find<T>(object key) where T : Delegate
		{
			return map.TryGetValue((key, typeof(T)), out var d) ? (T)d : null;
		}

		void Put<T>(object key, T value) where T : Delegate { map[(key, typeof(T))] = value; }

		void Join<T>(object key, T value) where T : Delegate { Put(key, (T)Delegate.Combine(Find<T>(key), value)); }

		public Action Get(object key) { return Find<Action>(key); }
		public void Set(object key, Action value) { Put(key, value); }
		public void Add(object key, Action value) { Join(key, value); }
		public void Run(object key) { Find<Action>(key)?.Invoke(); }

		public Action<T1> Get<T1>(object key) { return Find<Action<T1>>(key); }
		public void Set<T1>(object key, Action<T1> value) { Put(key, value); }
		public void Add<T1>(object key, Action<T1> value) { Join(key, value); }
		public void Run<T1>(object key, T1 t1) { Find<Action<T1>>(key)?.Invoke(t1); }

		public Action<T1, T2> Get<T1, T2>(object key) { return Find<Action<T1, T2>>(key); }
		public void Set<T1, T2>(object key, Action<T1, T2> value) { Put(key, value); }
		public void Add<T1, T2>(object key, Action<T1, T2> value) { Join(key, value); }
		public void Run<T1, T2>(object key, T1 t1, T2 t2) { Find<Action<T1, T2>>(key)?.Invoke(t1, t2); }

		public Action<T1, T2, T3> Get<T1, T2, T3>(object key) { return Find<Action<T1, T2, T3>>(key); }
		public void Set<T1, T2, T3>(object key, Action<T1, T2, T3> value) { Put(key, value); }
		public void Add<T1, T2, T3>(object key, Action<T1, T2, T3> value) { Join(key, value); }
		public void Run<T1, T2, T3>(object key, T1 t1, T2 t2, T3 t3) { Find<Action<T1, T2, T3>>(key)?.Invoke(t1, t2, t3); }

		public Action<T1, T2, T3, T4> Get<T1, T2, T3, T4>(object key) { return Find<Action<T1, T2, T3, T4>>(key); }
		public void Set<T1, T2, T3, T4>(object key, Action<T1, T2, T3, T4> value) { Put(key, value); }
		public void Add<T1, T2, T3, T4>(object key, Action<T1, T2, T3, T4> value) { Join(key, value); }
		public void Run<T1, T2, T3, T4>(object key, T1 t1, T2 t2, T3 t3, T4 t4) { Find<Action<T1, T2, T3, T4>>(key)?.Invoke(t1, t2, t3, t4); }
	}
}

namespace VELMENEX.DevKit
{
	// The keys that the game's CallbackInfo maps onto VELMENEX.EventType.
	public enum EventType { 点击, 关闭, 曝光, 没有广告, 发放奖励, 不发奖励, 成功, 失败, 错误, 取消, 结束, 统计 }
}
