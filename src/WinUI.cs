/*
 * Plays the victory screen each time its object is enabled: the logo, rotating light and
 * background show together. After that, either the last-level panel fades in or the next-level
 * button fades in and becomes clickable. CloseWinUI reverses this and deactivates the object once
 * the fades end. Child components are looked up once in Awake, so they must exist under this
 * transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinUI : MonoBehaviour
{
    
    //WinUI Component
    private WinLogo WinLogo;
    private HighLight hl;

    private RotateLight rl;

    private Button NextLevel;

    private LightBackGroud lbg;

    [SerializeField]private GameObject lastLevel;
    

    private void Awake() 
    {
        WinLogo = transform.GetComponentInChildren<WinLogo>();
        hl = transform.GetComponentInChildren<HighLight>();
        rl = transform.GetComponentInChildren<RotateLight>();
        NextLevel = transform.GetComponentInChildren<Button>();
        lbg = transform.GetComponentInChildren<LightBackGroud>();
    }

    private void OnEnable() 
    {
       ShowWinUI();
    }

    private void ShowWinUI()
    {
        if (GameManager.Instance.CurrentLevel == GameManager.Instance.TotalLevel)
        {
            StartCoroutine(lastLevel.GetComponent<UIAnimation>().FadeIn(1f));
        }
       // The button is made transparent before the show coroutine starts, so the fade in
       // DoShowWinUI begins from alpha 0.
       Color color = NextLevel.GetComponent<Image>().color;
       color.a = 0;
       NextLevel.GetComponent<Image>().color = color;
       StartCoroutine(DoShowWinUI());
    }

    IEnumerator DoShowWinUI()
    {
       WinLogo.SetZero();
       rl.SetZero(); 
       lbg.SetZero();
       StartCoroutine(WinLogo.Show());
       StartCoroutine(lbg.Show());
       // Only the rotating light's Show is awaited; the logo and background run alongside it.
       yield return StartCoroutine(rl.Show());
       Color color = NextLevel.GetComponent<Image>().color;
       NextLevel.interactable = false;
       yield return new WaitForSeconds(0.3f);
       if (GameManager.Instance.CurrentLevel == GameManager.Instance.TotalLevel)
       {
            StartCoroutine(lastLevel.GetComponent<UIAnimation>().FadeIn(1f));
       } 
       else
       {
           // Alpha rises by the frame time, so the fade lasts about one second at any frame rate;
           // at 60 fps that is about 60 steps of 1/60 each.
           while (color.a < 1.0f)
           {
             color.a += Time.deltaTime;
             NextLevel.GetComponent<Image>().color = color;
             yield return null;   
           }
           NextLevel.interactable = true;
       }

    }

    public void CloseWinUI()
    {
        StartCoroutine(DoCloseWinUI());
    }

    IEnumerator DoCloseWinUI()
    {
        StartCoroutine(WinLogo.Close());
        StartCoroutine(lbg.Close());
        StartCoroutine(rl.Close());
        if (GameManager.Instance.CurrentLevel == GameManager.Instance.TotalLevel)
        {
            yield return StartCoroutine(lastLevel.GetComponent<UIAnimation>().FadeOut(1f));
        }
        else
        {
        var color = NextLevel.GetComponent<Image>().color;
        NextLevel.interactable = false;
        // The button stays non-interactable while it fades out.
        while (color.a > 0.0f)
        {
            color.a -= Time.deltaTime;
            NextLevel.GetComponent<Image>().color = color;
            yield return null;   
        }
        }
        this.gameObject.SetActive(false);
    }


}
