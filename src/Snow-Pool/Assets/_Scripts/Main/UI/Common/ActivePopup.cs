/*
 * Shows achievements one at a time. OpenAchievePopup queues the achievement and starts Show only
 * when no Show is marked as running. Show pops up each title with a scale tween, waits showTime
 * seconds, and repeats until the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using HyperCasual.User.AchievementSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 実績達成のポップアップ (順番に一つずつ見せる)
/// </summary>
public class ActivePopup : SingletonMonoBehaviour<ActivePopup>
{
    [SerializeField] private GameObject popup;
    [SerializeField] private Text       titleText;
    [SerializeField] private float      showTime = 2f;

    private readonly Queue<Achievement> queue = new Queue<Achievement>();
    private bool isShowing;

    public void OpenAchievePopup(Achievement achievement)
    {
        queue.Enqueue(achievement);
        // While a Show is running, new entries are only queued and picked up by its loop.
        if (!isShowing) StartCoroutine(Show());
    }

    private IEnumerator Show()
    {
        isShowing = true;
        while (queue.Count > 0)
        {
            titleText.text = "达成成就：" + queue.Dequeue().Title;
            popup.SetActive(true);
            popup.transform.localScale = Vector3.one * 0.1f;
            popup.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(showTime);
            popup.SetActive(false);
        }
        isShowing = false;
    }

    private void OnDisable()
    {
        // Resetting the flag lets the next OpenAchievePopup start a new Show, which also shows
        // entries still in the queue.
        isShowing = false;
    }
}
