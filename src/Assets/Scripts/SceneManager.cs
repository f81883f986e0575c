/*
 * Treats named children of MainCanvas as screens and keeps opened ones in a static list whose last
 * entry is the current screen. ChangeTo fades a transparent full-screen overlay in, closes every
 * screen, opens the target and runs the callback, then fades the overlay back out. The same
 * overlay blocks clicks during transitions and for a short time after each OpenScene. Awake must
 * run first to fill Scenes and build the overlay.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SceneManager : MonoBehaviour
{
    public enum SceneName
    {
        Title,
        Game,
        Finish,
        Rate,
        Shop,
        none,
    }

    public static List<SceneName> SceneList=new List<SceneName>();
    public static SceneName CurrentScene
    {
        get
        {
            if (SceneList.Count == 0) return SceneName.none;
            else return SceneList[SceneList.Count - 1];
        }
    }
    public static SceneName LastScene
    {
        get
        {
            if (SceneList.Count <= 1) return SceneName.none;
            else return SceneList[SceneList.Count - 2];
        }
    }
    public static SceneName NextScene;
    public static SceneName LastChangeScene;

    public static SceneManager instance;

    public Transform MainCanvas;

    [HideInInspector]
    public SceneCtrl[] Scenes;

    GameObject ForbidClickObj;

    void Awake()
    {
        instance = this;

        // There is one slot per enum value before none, which makes 5. Each child must be named
        // exactly like its enum value, for example "Shop", or Find returns null and the
        // GetComponent call throws.
        Scenes = new SceneCtrl[(int)SceneName.none];
        for (int i = 0; i < (int)SceneName.none; i++)
        {
            Scenes[i] = MainCanvas.Find(((SceneName)i).ToString()).GetComponent<SceneCtrl>();
        }

        MainCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height) * 2f;

        ForbidClickObj = new GameObject();
        ForbidClickObj.name = "ForbidClick";
        ForbidClickObj.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        ForbidClickObj.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height) * 2f;
        ForbidClickObj.transform.SetParent(MainCanvas);
        // The overlay is kept as the last child so it covers the screens; OpenScene inserts each
        // screen just beneath it.
        ForbidClickObj.transform.SetAsLastSibling();
        ForbidClickObj.transform.SetLocalPositionZ( - 9.5f);
        ForbidClickObj.SetActive(false);
    }

    public void ChangeTo(SceneName scenename, System.Action _action = null)
    {
        StartCoroutine(IE_ChangeScene(scenename, _action));
    }
    IEnumerator IE_ChangeScene(SceneName scenename, System.Action _action = null)
    {
        ForbidClick(true);
        float v = 0;
        DOTween.To(() => v, (x) => v = x, 1f, 0.4f).OnUpdate(() =>
        {
            ForbidClickObj.GetComponent<Image>().SetImageA(v);
        });
        yield return new WaitForSeconds(0.5f);

        // Recorded before CloseAll empties SceneList, because after that CurrentScene would be
        // none.
        LastChangeScene = CurrentScene;
        CloseAll();
        OpenScene(scenename);
        if (_action != null) _action();

        // The fade-out starts 0.1s after the callback and takes 0.5s; clicks are unblocked only
        // when it completes.
        DOTween.To(() => v, (x) => v = x, 0, 0.5f).SetDelay(0.1f).SetEase(Ease.Linear).OnUpdate(() =>
        {
            ForbidClickObj.GetComponent<Image>().SetImageA(v);
        }).OnComplete(() =>
        {
            ForbidClick(false);
        });
    }
    public void OpenScene(SceneName scenename)
    {
        SceneList.Add(scenename);

        // childCount - 2 puts the screen directly below the last child, which is the overlay.
        Scenes[(int)scenename].transform.SetSiblingIndex(MainCanvas.childCount - 2);
        StartCoroutine( CantClick(0.2f));
        Scenes[(int)scenename].OpenScene();
    }

    IEnumerator CantClick(float t)
    {
        // Returns early while a transition fade is showing, so this short block cannot switch the
        // overlay off in the middle of a fade.
        if (ForbidClickObj.GetComponent<Image>().color.a > 0) yield break;

        ForbidClick(true);
        yield return new WaitForSeconds(t);
        ForbidClick(false);
    }

    public void ForbidClick(bool isforbid)
    {
        ForbidClickObj.SetActive(isforbid);
    }

    public void CloseScene(SceneName scenename)
    {
        if (!SceneList.Contains(scenename))
            return;

        Scenes[(int)scenename].CloseScene();
        // List.Remove drops only the first entry, so a screen that was opened twice stays listed
        // once.
        SceneList.Remove(scenename);
    }

    public void CloseAll()
    {
        foreach (var item in SceneList) Scenes[(int)item].CloseScene();
        SceneList.Clear();
    }
    

}
