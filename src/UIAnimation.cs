/*
 * Fades or scales this object in or out over a given number of seconds, adding a CanvasGroup the
 * first time a fade runs and keeping it for later fades. FadeOut deactivates the object when done,
 * FadeIn activates it first, and both leave the group non-interactive until FadeIn finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UIAnimation : MonoBehaviour {

    private CanvasGroup cg; 

    /// <summary>
    /// 渐隐效果
    /// </summary>
    /// <param name="time">消融时间</param>
    public IEnumerator FadeOut(float time)
    {
        if(cg == null)
        {
            cg = gameObject.AddComponent<CanvasGroup>();
            cg.alpha = 1;
        }
        cg.interactable = false;
        float t = 0;
        while(t < time && cg.alpha > 0)
        {
            // Alpha falls by 1/time per second; for example, time 0.5 drops it by 2 per second.
            // With time 0 the loop never runs and the object is hidden at once.
            cg.alpha -= Time.deltaTime / time;
            t += Time.deltaTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 渐显
    /// </summary>
    /// <param name="time">渐显时间</param>
    public IEnumerator FadeIn(float time)
    {
        if(cg == null)
        {
            cg = gameObject.AddComponent<CanvasGroup>();
            cg.alpha = 0;
        }
        cg.interactable = false;
        gameObject.SetActive(true);
        float t = 0;
        while(t < time && cg.alpha < 1)
        {
            cg.alpha += Time.deltaTime / time;
            t += Time.deltaTime;
            yield return null;
        }
        cg.interactable = true;
    }

    void SetZero()
    {
        transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// 缩放进入
    /// </summary>
    /// <param name="time">进入时间</param>
    public IEnumerator ScaleIn(float time)
    {
        SetZero();
        while(transform.localScale.x < 1)
        {
            // Scale can pass slightly above 1 on the last frame, since the loop stops only after
            // crossing it.
            transform.localScale += Vector3.one * Time.deltaTime / time;
            yield return null;
        }

    }

    void SetOne()
    {
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 缩放退出
    /// </summary>
    /// <param name="time">退出时间</param>
    public IEnumerator ScaleOut(float time)
    {
        SetOne();
        while(transform.localScale.x >0)
        {
            transform.localScale -= Vector3.one * Time.deltaTime / time;
            yield return null;
        }
    }
}
