/*
 * One row of the task list. SyncTaskInfo fills its texts, progress bar and buttons from a task,
 * and the two buttons pass clicks on to actions set by the owner. Exactly one of claim,
 * claim-by-ad or claimed is shown, or none when an unfinished task has no ad offer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 任务面板中的一条任务
/// </summary>
public class TaskItem : MonoBehaviour
{
	public Text taskName;
	public Text taskProgress;
	public Slider taskSlider;
	public Text taskCoin;
	/// <summary>
	/// 领取（任务完成后）
	/// </summary>
	public GameObject getBtn;
	/// <summary>
	/// 看广告直接领取（任务未完成时）
	/// </summary>
	public GameObject getByADBtn;
	/// <summary>
	/// 已领取
	/// </summary>
	public GameObject hasGet;
	public GameObject taskCoinPos;
	public Action GetRewardAction;
	public Action GetRewardByADAction;

	static readonly string[] modeNames = { "经典模式", "射击模式", "快乐模式" };

	void Awake()
	{
		getBtn.GetComponent<Button>().onClick.AddListener(GetReward);
		getByADBtn.GetComponent<Button>().onClick.AddListener(GetRewardByAD);
	}

	public void SyncTaskInfo(TaskPanel.Task task, bool showAD)
	{
		int type = (int)task.taskType;
		int count = Mathf.Min(task.Count, task.totleCouint);
		bool done = count >= task.totleCouint;
		// taskType packs mode and goal: type / 2 picks the mode name, even types are play-count
		// goals and odd types are first-place goals; for example, type 3 is shoot mode with N
		// first places.
		taskName.text = modeNames[type / 2] + (type % 2 == 0 ? "游戏" + task.totleCouint + "局" : "获得" + task.totleCouint + "次第一名");
		taskProgress.text = count + "/" + task.totleCouint;
		taskSlider.value = (float)count / task.totleCouint;
		taskCoin.text = "X" + task.TaskReward();
		getBtn.SetActive(!task.taskComplete && done);
		getByADBtn.SetActive(!task.taskComplete && !done && showAD);
		hasGet.SetActive(task.taskComplete);
	}

	public void GetReward()
	{
		if (GetRewardAction != null) GetRewardAction();
	}

	public void GetRewardByAD()
	{
		if (GetRewardByADAction != null) GetRewardByADAction();
	}
}
