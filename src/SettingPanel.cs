/*
 * Scales the panel in whenever this object is enabled. Closing resumes the game through
 * GameManager at once, then scales the panel out and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettingPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject Panel;

    private void OnEnable()
    {  
        StartCoroutine(Panel.GetComponent<UIAnimation>().ScaleIn(0.2f));
    }

    public void OnClose()
    {
        GameManager.Instance.GameContinue();  
        StartCoroutine(Close());
    }

    IEnumerator Close()
    {
        // Deactivation waits for the 0.2 s scale-out to finish so the animation is seen.
        yield return StartCoroutine(Panel.GetComponent<UIAnimation>().ScaleOut(0.2f));
        gameObject.SetActive(false);
    }

}
