/*
 * Holds the grid size and the Row objects, and animates the rows in and out as coroutines.
 * BlocksShowUp deactivates every row, then reactivates them one at a time 0.1 s apart, starting a
 * DoMove on each. BlocksLeave starts DoMove on each row at three times the speed, again 0.1 s
 * apart. Both return only once no row reports movement, so callers can yield on them to wait for
 * the whole animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Blocks : MonoBehaviour
{
    public int BlocksWide;
    public int BlocksHeight;
    public int LimitSteps;
    public List<Row> RowList;
    public float RowMoveSpeed;

    public IEnumerator BlocksShowUp()
    {
        foreach (Row item in RowList)
        {
            item.gameObject.SetActive(false);
        }
        foreach (Row item in RowList)
        {
            item.gameObject.SetActive(true);
            item.DoMove(Vector3.zero, new Vector3(0, -50, 0), RowMoveSpeed, false);
            yield return new WaitForSeconds(0.1f);
        }
        while (CheckRowMoveStation())
        {
            yield return null;
        }
    }

    public IEnumerator BlocksLeave()
    {
        foreach (Row item in RowList)
        {
            item.DoMove(new Vector3(0, 50, 0), Vector3.zero, RowMoveSpeed * 3, true);
            yield return new WaitForSeconds(0.1f);
        }
        while (CheckRowMoveStation())
        {
            yield return null;
        }
    }

    /// <summary>
    /// True while any row reports that it is moving; an empty RowList returns false at once.
    /// </summary>
    private bool CheckRowMoveStation()
    {
        foreach (Row item in RowList)
        {
            if (item.GetRowMoveStation == true)
            {
                return true;
            }
        }
        return false;
    }
}
