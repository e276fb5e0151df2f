/*
 * Keeps a static registry of enabled stairs. Each entry records its parent Block and is snapped to
 * a fixed offset of -0.3 on x from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Stairs : MonoBehaviour
{
    [HideInInspector]
    public Block PlaceOn;
    public static List<Stairs> StairList = new List<Stairs>();


    private void OnEnable()
    {
        StairList.Add(this);
        PlaceOn = GetComponentInParent<Block>();
        transform.localPosition = new Vector3(-0.3f, 0f, 0f);
    }

    private void OnDisable()
    {
        StairList.Remove(this);
    }

}
