/*
 * Pops the logo in and out: SetZero hides it, Show grows it at 5 per second to past 1.25 and then
 * shrinks it at 3 per second back to about 1, and Close shrinks it at 3 per second to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WinLogo : MonoBehaviour
{

    public void SetZero()
    {
        transform.localScale = Vector3.zero;
    }
    public IEnumerator Show()
    {
        while (transform.localScale.x < 1.25)
        {
            transform.localScale += Vector3.one * Time.deltaTime * 5;
            yield return null;
        }
        while (transform.localScale.x > 1)
        {
            transform.localScale -= Vector3.one * Time.deltaTime * 3;
            yield return null;
        }
    }

    public IEnumerator Close()
    {
        while (transform.localScale.x > 0)
        {
            transform.localScale -= Vector3.one * Time.deltaTime * 3;
            yield return null;
        }
    }
}
