/*
 * Shows the first child only while the time saved under "BuffTime" is less than sixty minutes old,
 * and rechecks this each time the object is enabled.
 */
using System;
using UnityEngine;

public class BuffCheck : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {
        CheckBuffTryTime();
    }

    public void CheckBuffTryTime()
    {
        var timeStr = PlayerPrefs.GetString("BuffTime");
        // If nothing has been saved yet, the indicator stays hidden and no parsing is attempted.
        if (String.IsNullOrEmpty(timeStr))
        {
            transform.GetChild(0).gameObject.SetActive(false);
            return;
        }
        // The saved string is read as DateTime ticks, so text that is not a number makes
        // Int64.Parse throw. Example: a time saved 30 minutes ago gives 30 < 60, so the child is
        // shown; at 61 minutes it is hidden.
        var lastGetTime = new DateTime(Int64.Parse(timeStr));
        var totalMinute = (DateTime.Now - lastGetTime).TotalMinutes;
        if (totalMinute < 60)
        {
            transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }
}
