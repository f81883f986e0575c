/*
 * Runs a global state machine for the game flow. Each State exposes start, end, update and
 * fixed-update streams, and one static current state receives the MonoBehaviour Update and
 * FixedUpdate calls. Allowed transitions are registered in Awake, and a shift is ignored unless it
 * is registered from the current state. Start drives the automatic steps: Init to Title,
 * LosePlayer to Result, and Back to Title.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using System;
using System.Collections.Generic;

public class StateManager : HyperCasual.SingletonMonoBehaviour<StateManager>
{
	public class State
	{
		public State(string name)
		{
			this.Name = name;
		}

		public string Name { private set; get; }

		public IObservable<Unit> OnStart => StartSubject;
		private Subject<Unit> StartSubject = new Subject<Unit>();
		public IObservable<Unit> OnEnd => EndSubject;
		private Subject<Unit> EndSubject = new Subject<Unit>();
		public IObservable<Unit> OnUpdate => UpdateSubject;
		private Subject<Unit> UpdateSubject = new Subject<Unit>();
		public IObservable<Unit> OnFixedUpdate => FixedUpdateSubject;
		private Subject<Unit> FixedUpdateSubject = new Subject<Unit>();

		private HashSet<State> nextStates = new HashSet<State>();

		/// <summary>
		/// Registers next as a successor of current and returns true only if that transition was
		/// already registered.
		/// </summary>
		public static bool operator >(State current, State next)
		{
			return !current.nextStates.Add(next);
		}

		/// <summary>
		/// Reversed form: "next &lt; prev" registers prev to next, so "Title &lt; SkinUI" allows
		/// SkinUI back to Title.
		/// </summary>
		public static bool operator <(State next, State prev)
		{
			return prev > next;
		}

		bool CanShiftTo(State next)
		{
			return nextStates.Contains(next);
		}

		/// <summary>
		/// Checks this state's own successors, which is why StateManager.ShiftTo calls it on
		/// current. OnEnd fires while current is still the old state and OnStart after it changes,
		/// so end handlers see the old state and start handlers the new one; an unregistered shift
		/// returns silently.
		/// </summary>
		public void ShiftTo(State next)
		{
			if (!CanShiftTo(next)) return;

			current.EndSubject.OnNext(Unit.Default);
			current = next;
			next.StartSubject.OnNext(Unit.Default);
		}

		public void Update()
		{
			UpdateSubject.OnNext(Unit.Default);

			if (UnityEngine.Input.GetKeyDown(KeyCode.Escape)) TJApp.Quit();
		}

		public void FixedUdate()
		{
			FixedUpdateSubject.OnNext(Unit.Default);
		}
	}

	//ステートマネージャ
	private static State current;

	public static readonly State Init = new State("Init");
	public static readonly State Title = new State("Title");
	public static readonly State SkinUI = new State("Skin");
	public static readonly State SettingUI = new State("Skin");
	public static readonly State Matching = new State("Matching");
	public static readonly State CountDown = new State("CountDown");
	public static readonly State Game = new State("Game");
	public static readonly State LosePlayer = new State("Lose");
	public static readonly State Success = new State("Success");
	public static readonly State Result = new State("Result");
	public static readonly State RouletteUI = new State("Roulette");
	public static readonly State Back = new State("Back");

	public void ShiftTo(State next)
	{
		current.ShiftTo(next);
	}

	public bool NowStateIs(State dest)
	{
		return current == dest;
	}

	void Awake()
	{
		//あんまいい処理じゃないけどこの書き方しか知らない
		UnityEngine.Application.targetFrameRate = 60;
		current = Init;
		// The non-short-circuit | evaluates every operand, so all transitions are registered; the
		// combined result is discarded.
		_ = Init > Title | Title > SkinUI | Title < SkinUI | Title > SettingUI | Title < SettingUI | Title > Matching | Matching > CountDown | CountDown > Game | Game > LosePlayer | Game > Success | LosePlayer > Result | Success > Result | Result > RouletteUI | Result > Back | RouletteUI > Back;
		_ = Back > Title;
	}

	void Start()
	{
		// Waits two frames before leaving Init, which is when Init.OnEnd subscribers run.
		Observable.TimerFrame(2).Subscribe(_ => 
		{
			ShiftTo(Title);
		});

		// LosePlayer moves on to Result one second after it starts, and Back passes straight on to
		// Title.
		LosePlayer.OnStart.Delay(TimeSpan.FromSeconds(1)).Subscribe(_ => ShiftTo(Result));
		Back.OnStart.Subscribe(_ => ShiftTo(Title));
	}

	void Update()
	{
		current.Update();
	}

	void FixedUpdate()
	{
		current.FixedUdate();
	}

	IEnumerator Timer(float sec)
	{
		yield return new WaitForSeconds(sec);
		ShiftTo(Title);
	}
}
