/*
 * Gathers one board row of blocks under this object and slides the row between two local positions
 * in a coroutine. The coroutine raises a flag while it runs so other code can tell whether the row
 * is still moving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Row : MonoBehaviour
{
    public int RowNum;
    private bool RowIsMoving;
    public bool GetRowMoveStation => RowIsMoving;

    [ContextMenu("SetRow")]
    void SetRow()
    {
        Block[] blocks = FindObjectsOfType<Block>();
        for (int i = 0; i < blocks.Length; i++)
        {
            // Each row owns seven consecutive block numbers. For RowNum 2 the test is 7 < n < 15,
            // so it takes blocks 8 through 14.
            if ((RowNum - 1) * 7 < blocks[i].BlockNum && blocks[i].BlockNum < (RowNum) * 7 + 1)
            {
                blocks[i].transform.SetParent(transform);
            }
        }
    }

    public void DoMove(Vector3 TargetPosision, Vector3 BegginAt, float moveSpeed,bool isLeave)
    {
        StartCoroutine(RowMove(TargetPosision, BegginAt, moveSpeed, isLeave));
    }   

    IEnumerator RowMove(Vector3 TargetPosision, Vector3 BegginAt, float moveSpeed,bool isLeave)
    {
        transform.localPosition =BegginAt;
        RowIsMoving = true;
        // The loop ends only on exact equality with the target; the MoveTowards calls are what
        // land the row exactly on it.
        while (!transform.localPosition.Equals(TargetPosision))
        {
            if (!isLeave) {
                // An arriving row eases in with a lerp that slows as it closes. Within a
                // thousandth of a unit it switches to MoveTowards so the position can become
                // exactly equal to the target.
                if (Vector3.Distance(transform.localPosition, TargetPosision) > 0.001f)
                {
                    transform.localPosition = Vector3.LerpUnclamped(transform.localPosition, TargetPosision, moveSpeed * Time.deltaTime);
                }
                else
                {
                    transform.localPosition = Vector3.MoveTowards(transform.localPosition, TargetPosision, moveSpeed * Time.deltaTime);
                }
                yield return null;
            } else
            {
                // A leaving row moves at a constant moveSpeed units per second, with no easing.
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, TargetPosision, moveSpeed * Time.deltaTime);
                yield return null;
            }
        }

        RowIsMoving = false;
    }

}
