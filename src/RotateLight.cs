/*
 * Spins the object clockwise by half a degree every frame and, through the Show and Close
 * coroutines, scales it evenly from zero up to one or back down at one unit per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RotateLight : MonoBehaviour {

    private void Update()
    {
        transform.Rotate(Vector3.forward * -0.5f);
    }

    public void SetZero()
    {
        transform.localScale = Vector3.zero;
    }
    public IEnumerator Show()
    {
        while(transform.localScale.x < 1)
        {
            transform.localScale += Vector3.one * Time.deltaTime;
            yield return null;
        }
    }

    public IEnumerator Close()
    {
        while (transform.localScale.x > 0)
        {
            transform.localScale -= Vector3.one * Time.deltaTime;
            yield return null;
        }
    }

}
