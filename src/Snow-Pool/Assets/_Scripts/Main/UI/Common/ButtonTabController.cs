/*
 * Makes a list of toggle buttons behave as tabs. Clicking a button writes its list position into a
 * shared integer setting and highlights only that button.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class ButtonTabController : MonoBehaviour
{
    [SerializeField] private List<EffectButtonToggle> buttons;

    public void Init(ReactiveProperty<int> setting)
    {
        var i = 0;

        foreach (var button in buttons)
        {
            // Each iteration takes its own copy of the counter, so every listener keeps its own
            // index instead of the final value of i.
            var index = i;
            button.onClick.AddListener(() =>
            {
                setting.Value = index;
                ChangeState(button);
            });
            i++;
        }
        
        // setting.Value picks the tab shown first and must be a valid index into buttons.
        ChangeState(buttons[setting.Value]);
    }

    private void ChangeState(EffectButtonToggle clicked)
    {
        foreach (var b in buttons)
        {
            b.ChangeContents(false);
        }
        
        clicked.ChangeContents(true);
    }
}
