/*
 * Slides the object right by 0.8 world units every frame until two seconds have built up, then
 * snaps it back to its starting local position and starts again.
 */
using UnityEngine;


public class HighLight : MonoBehaviour {

    private Vector3 OriginPos;

    private void Awake()
    {
        OriginPos = transform.localPosition;
    }

    private float time;

    private float timer = 2;

     void Update()
    {
        if (time < timer)
        {
            time += Time.deltaTime;
            transform.position += Vector3.right * 0.8f;
        }
        else
        {
            transform.localPosition = OriginPos;
            time = 0;
        }
    }
}
