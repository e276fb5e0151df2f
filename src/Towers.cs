/*
 * Keeps the tower segments in a queue ordered by their order field and moves the top one to below
 * the bottom, every 5.5 seconds while idle and as often as needed during the start-button
 * animation. That animation speeds the segments up, slows them, places Ground on the last segment,
 * stops everything and then opens the level menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public struct TowerQue
{
    public Tower Head;
    public Tower Tail;

    /// <summary>
    /// Orders must run from 1 to Count with no gaps; otherwise FindHeadAndTail leaves Head or Tail
    /// as they were.
    /// </summary>
    public List<Tower> TowerList;

    public void FindHeadAndTail()
    {
        foreach (var i in TowerList)
        {
            if (i.order == 1)
            {
                Head = i;
            }
            if (i.order == TowerList.Count)
            {
                Tail = i;
            }
        }
    }

    public void ExchangeHeadAndTail()
    {
        foreach (var i in TowerList)
        {
            // Example with orders 1, 2, 3: they become 0, 1, 2, the old head is moved 30 units
            // below the tail and given 3, so the old second segment becomes the head.
            i.order--;
        }
        Head.transform.position = Tail.transform.position + Tower.DeltaDistance;
        Head.order = TowerList.Count;
        FindHeadAndTail();
    }
}

public class Towers : MonoBehaviour
{
    public GameObject Ground;

    private Tower[] towers;

    /// <summary>
    /// Static struct field: methods called on it change this one shared value, not a copy.
    /// </summary>
    public static TowerQue towerQue = new TowerQue();

    private float time;

    private float timer = 5.5f;

    private bool isStop;

    private void Awake()
    {
        towers = GetComponentsInChildren<Tower>();
    }

    private void OnEnable()
    {
        towerQue.TowerList = new List<Tower>();
        foreach (var i in towers)
        {
            towerQue.TowerList.Add(i);
        }
        towerQue.FindHeadAndTail();
    }

    private void Start()
    {
        StartMenuManager.Instance.StartButtonClickEvent += OnStartButtonClick;
    }

    void Update()
    {
        if (!isStop)
        {
            if (time < timer)
            {
                time += Time.deltaTime;
            }
            else
            {
                time = 0;
                towerQue.ExchangeHeadAndTail();
            }
        }
    }

    public void OnStartButtonClick()
    {
        StartCoroutine(SpeedUpAndStop());
    }
    //作动画！
    IEnumerator SpeedUpAndStop()
    {
        float t = 0;
        // Raising timer keeps Update from also recycling segments on its 5.5-second beat during
        // the animation.
        timer = 100;

        //变加速垂直！变换！！！
        while (t < 2)
        {
            // Speed gains 0.6 per second of play, so after two seconds it is about 1.3 units per
            // frame instead of 0.1.
            Tower.TowerMoveSpeed += 0.6f * Time.deltaTime;
            t += Time.deltaTime;
            if (towerQue.Tail.transform.localPosition.y > -65)
            {
                towerQue.ExchangeHeadAndTail();
            }
            yield return null;
        }

        t = 0;

        //变减速，出现背景
        while (t < 2)
        {
            Tower.TowerMoveSpeed -= 0.6f * Time.deltaTime;
            t += Time.deltaTime;
            if (towerQue.Tail.transform.localPosition.y > -5)
            {
                break;
            }
            yield return null;
        }
        t = 0;
        timer = 100;

        Instantiate(Ground, towerQue.Tail.transform);

        //关卡图标

        while (t < 100)
        {
            if (towerQue.Tail.transform.localPosition.y > 0)
            {
                StopMoving();
                break;
            }
            t += Time.deltaTime;
            yield return null;
        }

        // Runs even when the 100-second wait ends without the tail reaching y 0.
        StartMenuManager.Instance.ShowLevelIcon();
    }

    void StopMoving()
    {
        Tower.isStop = true;
        isStop = true;
    }
}
