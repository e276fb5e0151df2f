/*
 * Drifts a cloud around an anchor point at 0.3 units per second. It picks a new random direction
 * every 5 to 9 s, and also turns whenever it is over 1 unit from the anchor and still heading
 * outward. When the start menu's start button fires, MoveToSide slides the cloud and its anchor
 * sideways for 2 s, so the drift continues around the new spot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cloud : MonoBehaviour
{
    public CloudSide cloudSide;

    float MoveSpeed = 0.3f;
    float MaxDistance = 1f;
    public CloudPos cloudPos;
    Vector3 MoveVector;
    float MovePeriod;
    Vector3 OriginPos;
    float time = 0;
    // Update is called once per frame
    void Update()
    {
        if (time < MovePeriod)
        {
            CloudMove();
            time += Time.deltaTime;
        }
        else
        {
            ChangePeriodAndVector();
            time = 0;
        }
    }

    void OnEnable()
    {
        OriginPos = this.transform.position;
        ChangePeriodAndVector();
    }

    private void Start()
    {
        // Subscribed in Start, which needs StartMenuManager.Instance to exist by then.
        StartMenuManager.Instance.StartButtonClickEvent += OnStartButton;
    }

    private void ChangePeriodAndVector()
    {
        // The int overload excludes the upper bound, giving whole periods of 5 to 9 s.
        MovePeriod = Random.Range(5, 10);
        MoveVector = Random.insideUnitCircle;
    }
    private bool DistanceIsGrowing()
    {
        // A positive dot product means the direction points back toward the anchor, so the
        // distance is shrinking.
        if (Vector3.Dot(OriginPos - transform.position, MoveVector) > 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    private void CloudMove()
    {
        transform.position += MoveVector.normalized * MoveSpeed * Time.deltaTime;
        float TimeOut = 10;
        // Keeps re-rolling the direction while the cloud is outside the radius and moving outward.
        // Each try subtracts the same frame delta from TimeOut, so at 60 fps the loop allows about
        // 600 tries in a single frame.
        while (Vector3.Distance(transform.position, OriginPos) > MaxDistance && DistanceIsGrowing())
        {
            ChangePeriodAndVector();
            TimeOut -= Time.deltaTime;
            if (TimeOut < 0)
            {
                break;
            }
        }
    }

    public void OnStartButton()
    {
        StartCoroutine(MoveToSide());
    }

    IEnumerator MoveToSide()
    {
        Vector3 direction;
        if (cloudSide.Equals(CloudSide.left))
        {
            direction = Vector3.left;
        }
        else
        {
            direction = Vector3.right;
        }
        float t = 0;
        while (t < 2)
        {
            t += Time.deltaTime;
            transform.position += direction * 2 * Time.deltaTime;
            // The anchor moves with the cloud, so the outward-drift check is measured from the new
            // spot.
            OriginPos += direction * 2 * Time.deltaTime;
            yield return null;
        }
    }


}

public enum CloudSide
{
    left,
    right
}

public enum CloudPos
{
}
