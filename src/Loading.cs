/*
 * Loads the game scene in the background and shows its progress on a bar and a percentage text
 * before letting it activate. The displayed figure climbs one point per frame toward the load
 * progress, and the scene switches only once the display reaches 100.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// 加载场景控制
public class Loading : MonoBehaviour
{
    AsyncOperation async;
    float OriginRight;
    float width;


    [SerializeField] private GameObject mpBar;
    [SerializeField] private Text text;


    int progress;


    #region StartAndAwake
    private void Start() {
        GetWidth();
        StartCoroutine(LoadScenes());
    }
    #endregion

    //加载场景进度条显示完成才切换场景
    IEnumerator LoadScenes()
    {
        int nDisPlayProgress = 0;
        async = SceneManager.LoadSceneAsync("01-GameScene");
        async.allowSceneActivation = false;
        // With activation held back, Unity reports progress only up to 0.9, so this loop waits for
        // that and the bar is filled to 100 afterwards.
        while (async.progress < 0.9f)
        {
            progress = (int)(async.progress * 100);
            while (nDisPlayProgress < progress)
            {
                ++nDisPlayProgress;
                SetMpBarPos(nDisPlayProgress);
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }
        progress = 100;
        while (nDisPlayProgress < progress)
        {
            ++nDisPlayProgress;
            SetMpBarPos(nDisPlayProgress);
            yield return new WaitForEndOfFrame();
        }

        async.allowSceneActivation = true;
    }


    private void GetWidth() {
        width = Mathf.Abs(-2830.76f + 3372.53f);
        OriginRight = mpBar.GetComponent<RectTransform>().offsetMax.x;
    }


    public void SetMpBarPos(int nDisPlayProgress) {    
        // For example, at 50 the right offset becomes OriginRight plus half of width.
        float x = nDisPlayProgress * 1.0f / 100 * 1.0f;
        float right = OriginRight + width * x;
                
        Vector2 offsetMax = mpBar.GetComponent<RectTransform>().offsetMax;
        offsetMax.x = right;
        mpBar.GetComponent<RectTransform>().offsetMax = offsetMax;
        UpdateMpText(nDisPlayProgress);
    }


    private void UpdateMpText(int nDisPlayProgress) {
        text.text = nDisPlayProgress.ToString() + "%";
    }
}
