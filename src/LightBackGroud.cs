/*
 * Fades the attached UI Image: SetZero makes it transparent at once, and the Show and Close
 * coroutines raise or lower its alpha by the frame time each frame, so a full fade from 0 to 1 or
 * back takes about one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LightBackGroud : MonoBehaviour {

    public void SetZero()
    {
        Color color = GetComponent<Image>().color;
        color.a = 0;
        GetComponent<Image>().color = color;
    }
    public IEnumerator Show()
    {
        Color color = GetComponent<Image>().color;
        while(color.a < 1)
        {
            color.a += Time.deltaTime;
            GetComponent<Image>().color = color;
            yield return null;
        }
    }

    public IEnumerator Close()
    {
        Color color = GetComponent<Image>().color;
        while (color.a > 0)
        {
            color.a -= Time.deltaTime;
            GetComponent<Image>().color = color;
            yield return null;
        }
    }
}
