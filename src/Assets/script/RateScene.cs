/*
 * Shows the rating board when enabled; rating calls RateApp.RateGame, then after a delay saves the
 * Rate flag and closes.
 */
using DG.Tweening;
using UnityEngine;
using VELMENEX.DevKit;

public class RateScene : SceneCtrl
{
    public Transform Tran_Board;
    void OnEnable()
    {
        Tran_Board.gameObject.SetActive(true);
        Tran_Board.localScale = Vector3.one;

        gameObject.SetActive(true);
    }

    public void RateUS()
    {
        AudioManager.PlaySound(AudioRes.ClickForward, false);
        
        RateApp.RateGame();
        // The 0.5 second timer holds off saving the flag, closing the panel and logging the event
        // until after RateGame has run.
        TimerManager.AddDelayTimer("delayGet", 0.5f, (EventArgs) =>
        {
            PlayerPrefs.SetInt("Rate", 1);
            Close();
            TJGsa.Event(new TJGsa.Param() { id = "fxcg" });
        });
    }

    public void Close()
    {
        SceneManager.instance.CloseScene(SceneManager.SceneName.Rate);
    }
}
