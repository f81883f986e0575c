/*
 * Runs a daily panel of two tasks whose progress counts and claim flags are stored in PlayerPrefs,
 * keyed by task type. On Awake and on each OnEnable it checks whether the calendar day has
 * changed. On a new day it clears every count and flag, then rebuilds the two tasks for the
 * current rotation day and refreshes their rows and the total bar. Other code reports progress
 * through the static AddTaskCount. Claiming a reward, directly or after a rewarded ad, pays coins,
 * marks the task complete and re-syncs the panel, and once both tasks are claimed GetTotle pays a
 * once-per-day bonus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class TaskPanel : MonoBehaviour
{
	/// <summary>
	/// Whole days elapsed since the stored first-run time, set by InitTask; it selects both the
	/// task pair and the bonus amount.
	/// </summary>
	static int day;
	public static List<Task> tasks;
	public Dictionary<Task, TaskItem> taskItems;
	public TaskItem taskItemPrefab;
	public Transform taskItemRoot;
	public CoinUnit CoinUnit;
	public Text totleCoin;
	public GameObject totleHasGet;
	public GameObject totleGetBtn;
	public Text totleProgress;
	public Slider totleSlider;
	public GameObject totleCoinPos;
	CanvasGroup CG;
	Transform Tran_Board;
	bool needShowAD;
	public class Task
	{
		public enum TaskType
		{
			normalplay2,
			normalGet1,
			shootplay2,
			shootGet1,
			happyplay2,
			happyGet1,
			end,
		}
		/// <summary>
		/// Target count per type; the end value hits no case and keeps 0.
		/// </summary>
		public int totleCouint;
		public bool taskComplete;
		public TaskType taskType;
		/// <summary>
		/// Read live from PlayerPrefs, so increments made by AddTaskCount show up without
		/// rebuilding the Task.
		/// </summary>
		public int Count { get { return PlayerPrefs.GetInt("TaskCount" + taskType); } }
		public Task(TaskType _taskType)
		{
			this.taskType = _taskType;
			if (PlayerPrefs.GetInt("TaskComplete" + taskType, 0) == 1)
			{
				taskComplete = true;
			}
			else
			{
				taskComplete = false;
			}
			switch (taskType)
			{
				case TaskType.normalplay2:
					totleCouint = 2;
					break;
				case TaskType.normalGet1:
					totleCouint = 1;
					break;
				case TaskType.shootplay2:
					totleCouint = 2;
					break;
				case TaskType.shootGet1:
					totleCouint = 1;
					break;
				case TaskType.happyplay2:
					totleCouint = 2;
					break;
				case TaskType.happyGet1:
					totleCouint = 1;
					break;
			}
		}
		public void GetReward()
		{
			PlayerPrefs.SetInt("TaskComplete" + taskType, 1);
			taskComplete = true;
		}
		public int TaskReward()
		{
			switch (taskType)
			{
				case TaskType.normalplay2:
					return 20;
				case TaskType.normalGet1:
					return 25;
				case TaskType.shootplay2:
					return 30;
				case TaskType.shootGet1:
					return 35;
				case TaskType.happyplay2:
					return 40;
				case TaskType.happyGet1:
					return 45;
				default:
					return 0;
			}
		}
	}

	/// <summary>
	/// Uses the same key as Task.Count; nothing clamps the sum, so it can pass totleCouint or go
	/// down with a negative count.
	/// </summary>
	public static void AddTaskCount(Task.TaskType taskType, int count)
	{
		var curCount = PlayerPrefs.GetInt("TaskCount" + taskType);
		curCount += count;
		PlayerPrefs.SetInt("TaskCount" + taskType, curCount);
	}
	/// <summary>
	/// 今天是第几天（日期不同即为新的一天）
	/// </summary>
	public static int Today => (int)(System.DateTime.Today.Ticks / System.TimeSpan.TicksPerDay);
	/// <summary>
	/// Loops over every type below end, not just today's pair, so progress left over from other
	/// rotation days is cleared too.
	/// </summary>
	public static void TaskNewDay()
	{
		for (int i = 0; i < (int)Task.TaskType.end; i++)
		{
			PlayerPrefs.SetInt("TaskComplete" + (Task.TaskType)i, 0);
			PlayerPrefs.SetInt("TaskCount" + (Task.TaskType)i, 0);
		}
		PlayerPrefs.SetInt("TotleTaskGet", 0);
		PlayerPrefs.SetInt("TaskNewDay", Today);
	}
	public void Awake()
	{
		SyncADState();
		// Runs before InitTask so that the tasks built afterwards read the already-reset flags.
		CheckNewDay();
		InitTask();
		SyncTaskState();
	}
	public void OnEnable()
	{
		if (CheckNewDay())
		{
			InitTask();
		}
		SyncADState();
		SyncTaskState();
		CoinUnit.SyncCoin();
		//背景动画
		CG = this.gameObject.FindChild<CanvasGroup>("CG");
		Tran_Board = this.gameObject.FindChild<Transform>("BG");
		Tran_Board.localScale = Vector3.zero;
		CG.DOKill();
		CG.alpha = 0;
		// SetUpdate(true) makes the tweens use unscaled time, so they still play while
		// Time.timeScale is 0.
		CG.DOFade(1f, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
		Tran_Board.DOScale(0.5f, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
	}

	public bool CheckNewDay()
	{
		// With no stored value the default 0 never equals Today, so the very first run also
		// resets.
		if (Today != PlayerPrefs.GetInt("TaskNewDay", 0))
		{
			PlayerPrefs.SetInt("TaskNewDay", Today);
			TaskNewDay();
			return true;
		}
		return false;
	}

	public void InitTask()
	{
		if (!PlayerPrefs.HasKey("TaskFirstDay"))
		{
			PlayerPrefs.SetString("TaskFirstDay", System.DateTime.Now.Ticks.ToString());
		}
		System.DateTime beginTime = new System.DateTime(long.Parse(PlayerPrefs.GetString("TaskFirstDay")));
		// Counted in whole 24-hour spans from the first stored time and not at midnight like
		// Today; for example, 2.7 days truncates to 2. A clock moved backwards gives a negative
		// value, which is clamped to 0.
		day = (int)(System.DateTime.Now - beginTime).TotalDays;
		if (day < 0)
		{
			day = 0;
		}

		tasks = new List<Task>();
		// Each rotation day maps to an adjacent pair of types; for example, day 4 gives 4 % 3 = 1,
		// which selects types 2 and 3 (shootplay2, shootGet1).
		tasks.Add(new Task((Task.TaskType)((day % 3) * 2)));
		tasks.Add(new Task((Task.TaskType)((day % 3) * 2 + 1)));

		// Destroys the rows of the previous build so that calling this again does not stack
		// duplicate rows.
		if (taskItems != null && taskItems.Count > 0)
		{
			foreach (KeyValuePair<Task, TaskItem> kv in taskItems)
			{
				Destroy(kv.Value.gameObject);
			}
			taskItems.Clear();
		}
		else if (taskItems == null)
		{
			taskItems = new Dictionary<Task, TaskItem>();
		}
		foreach (Task _task in tasks)
		{
			TaskItem taskItem = Instantiate(taskItemPrefab, taskItemRoot);
			taskItem.SyncTaskInfo(_task, needShowAD);
			// Each foreach pass has its own _task and taskItem, so each row's callbacks act on
			// that row's task.
			taskItem.GetRewardAction = () =>
			{
				Event("Lqrw");
				CoinUnit.AddCoin(_task.TaskReward(), taskItem.taskCoinPos.transform.position, 0);
				_task.GetReward();
				SyncTaskState();
			};
			taskItem.GetRewardByADAction = () =>
			{
				var param = new TJAds.Param();
				// Coins are paid only in this callback; the other two outcomes just log.
				param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
				{
					Event("Splqrw");
					CoinUnit.AddCoin(_task.TaskReward(), taskItem.taskCoinPos.transform.position, 0);
					_task.GetReward();
					SyncTaskState();
				});
				param.extraAd = true;
				param.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
				{
					Debug.Log("没有广告");
				});
				param.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
				{
					Debug.Log("没有广告");
				});
				TJAds.ShowReward(param);
			};
			taskItem.gameObject.SetActive(true);
			taskItems.Add(_task, taskItem);
		}
	}

	void SyncADState()
	{
		needShowAD = TJAds.RewardReady();
		// For these channel names the ad variant is shown even when no rewarded ad is ready.
		if (TJApp.channel.Equals("4399") || TJApp.channel.Equals("43992"))
		{
			needShowAD = true;
		}
	}

	public void SyncTaskState()
	{
		var totleCount = 0;
		foreach (var _task in tasks)
		{
			if (_task.taskComplete)
			{
				totleCount++;
			}
			// Throws if InitTask has not yet built a row for this task, so InitTask must run
			// first.
			taskItems[_task].SyncTaskInfo(_task, needShowAD);
		}
		totleCoin.text = "X" + GetTotleCoin();
		totleProgress.text = totleCount + "/" + tasks.Count;
		// With two tasks the slider takes only the values 0, 0.5 or 1.
		totleSlider.value = (float)totleCount / tasks.Count;
		// The button shows only when every task is claimed and the bonus is still unclaimed; after
		// GetTotle, totleHasGet shows instead.
		totleGetBtn.SetActive(totleCount >= tasks.Count && PlayerPrefs.GetInt("TotleTaskGet", 0) == 0);
		totleHasGet.SetActive(PlayerPrefs.GetInt("TotleTaskGet", 0) == 1);
	}

	public void GetTotle()
	{
		Event("Rwjllq");
		// Does not check completion itself; its availability depends on the button visibility set
		// in SyncTaskState.
		CoinUnit.AddCoin(GetTotleCoin(), totleCoinPos.transform.position, 0);
		PlayerPrefs.SetInt("TotleTaskGet", 1);
		SyncTaskState();
	}
	public int GetTotleCoin()
	{
		// Follows the same day % 3 rotation as the task pair: 0 pays 100, 1 pays 150, 2 pays 200.
		switch (day % 3)
		{
			case 0:
				return 100;
			case 1:
				return 150;
			case 2:
				return 200;
			default:
				return 0;
		}
	}

	public void CloseTask()
	{
		CG.DOKill();
		CG.DOFade(0f, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
		// The panel is deactivated only after the shrink finishes; the next OnEnable replays the
		// open animation.
		Tran_Board.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() =>
		{
			this.gameObject.SetActive(false);
		});
		TitleScene.ins.coinUnit.SyncCoin();
	}
	public void Event(string s)
	{
		TJGsa.Event(new TJGsa.Param() { id = s });
	}
}
