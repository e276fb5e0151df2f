/*
 * Popup that scales its Panel in when enabled. A pointer press on it resumes the game, scales the
 * panel out over 0.2 seconds and only then deactivates itself, so the animation stays visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPanel : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private GameObject Panel;

    private void OnEnable() 
    {
        StartCoroutine(Panel.GetComponent<UIAnimation>().ScaleIn(0.2f));
    }

    public void OnPointerDown(PointerEventData data)
    {
        GameManager.Instance.GameContinue();
        StartCoroutine(Close());
    }

    IEnumerator Close()
    {
        yield return StartCoroutine(Panel.GetComponent<UIAnimation>().ScaleOut(0.2f));
        this.gameObject.SetActive(false);
    }
}
