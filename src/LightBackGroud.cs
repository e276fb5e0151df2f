using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades an Image's alpha at one unit per second. SetZero should run before Show.
/// </summary>
public class LightBackGroud : MonoBehaviour {

    public void SetZero()
    {
        Color tem = GetComponent<Image>().color;
        tem.a = 0;
        GetComponent<Image>().color = tem;
    }
    public IEnumerator Show()
    {
        Color tem = GetComponent<Image>().color;
        while(tem.a < 1)
        {
            tem.a += Time.deltaTime;
            GetComponent<Image>().color = tem;
            yield return null;
        }
    }

    public IEnumerator Close()
    {
        Color tem = GetComponent<Image>().color;
        while (tem.a > 0)
        {
            tem.a -= Time.deltaTime;
            GetComponent<Image>().color = tem;
            yield return null;
        }
    }
}
