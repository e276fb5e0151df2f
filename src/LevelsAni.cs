/*
 * Makes the object drift up and down within about one unit of where it was when enabled. It moves
 * at 0.3 units per second along a random vertical direction, which is picked again every 5 to 9
 * whole seconds, or at once when the object strays too far and is still heading outward.
 */
using UnityEngine;

public class LevelsAni : MonoBehaviour {

    private float MoveSpeed = 0.3f;
    private Vector3 MoveVector;
    private float MovePeriod;
    private float MaxDistance = 1;

    private Vector3 OriginPos;

    private float time;

    private void Update()
    {
        if(time < MovePeriod)
        {
            CloudMove();
            time += Time.deltaTime;
        }
        else
        {
            ChangePeriodAndVector();
            time = 0f;
        }
    }

    private void OnEnable()
    {
        OriginPos = transform.position;
        ChangePeriodAndVector();
    }

    void ChangePeriodAndVector()
    {
        MovePeriod = UnityEngine.Random.Range(5, 10);
        MoveVector = new Vector3(0, UnityEngine.Random.Range(-1f, 1), 0);
    }

    bool DistanceIsGrowing()
    {
        // True when the direction has no part pointing back toward the origin; a zero direction
        // also counts as growing.
        return !(Vector3.Dot(OriginPos - transform.position, MoveVector) > 0);
    }

    void CloudMove()
    {
        transform.position +=
            MoveVector.normalized * MoveSpeed * Time.deltaTime;
        float TimeOut = 10;
        while (Vector3.Distance(transform.position, OriginPos) > MaxDistance && DistanceIsGrowing())
        {
            ChangePeriodAndVector();
            TimeOut -= Time.deltaTime;
            //防止死循环
            if (TimeOut < 0)
            {
                break;
            }
        }
    }
}
