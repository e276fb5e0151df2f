/*
 * Shows a hint panel whose content depends on the current level and on whether an ad was watched,
 * with a scale animation in and out. Below level 16 the old-level group is shown, with one of two
 * texts picked by AdIsWatched. From level 16 on, the new-level group is shown and the ad texts are
 * left as they were.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintPanel : MonoBehaviour
{
    //主面板组件
    [SerializeField]
    private GameObject Panel;

    //游戏文本
    [SerializeField]
    private GameObject AdIsWatchTexts;
    [SerializeField]
    private GameObject AdNotWatchTexts;

    [SerializeField]
    private GameObject OldLevel;
    [SerializeField]
    private GameObject NewLevel;

    public void SetPanel(bool AdIsWatched)
    {
        // Activated first, because a coroutine cannot start on an inactive object.
        this.gameObject.SetActive(true);

        if (GameManager.Instance.CurrentLevel < 16)
        {
            OldLevel.SetActive(true);
            NewLevel.SetActive(false);

            if (AdIsWatched)
            {
                AdIsWatchTexts.gameObject.SetActive(true);
                AdNotWatchTexts.gameObject.SetActive(false);
            }
            else
            {
                AdIsWatchTexts.gameObject.SetActive(false);
                AdNotWatchTexts.gameObject.SetActive(true);
            }
        }
        else
        {
            OldLevel.SetActive(false);
            NewLevel.SetActive(true);
        }

        //有UI面板动画
        StartCoroutine(this.Panel.GetComponent<UIAnimation>().ScaleIn(0.2f));
    }

    public void OnClose()
    {
        GameManager.Instance.GameContinue();
        StartCoroutine(Close());
    }

    private IEnumerator Close()
    {
        // The object is deactivated only after ScaleOut finishes, since deactivating earlier would
        // stop the animation.
        yield return StartCoroutine(this.Panel.GetComponent<UIAnimation>().ScaleOut(0.2f));
        this.gameObject.SetActive(false);
    }
}
