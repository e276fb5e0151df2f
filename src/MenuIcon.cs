/*
 * Lets a cloud drift up, down or not at all from where it was enabled. It picks a new direction
 * and a new period of 5 to 9 whole seconds each time the period runs out.
 */
using UnityEngine;

// 菜单场景漂浮云的控制
public class MenuIcon : MonoBehaviour
{
    private Vector3 MoveVector;
    private float MoveSpeed = 0.3f;
    private float MovePeriod;
    private Vector3 OriginPos;
    private float MaxDistance = 1;

    private float time;
    private void Update() {
        if(time < MovePeriod) {
            CloudMove();
            time += Time.deltaTime;
        }
        else {
            ChangePeriodAndVector();
            time = 0;
        }
        
    }

    private void OnEnable() {
        OriginPos = transform.position;
        ChangePeriodAndVector();
    }
    // 随机漂浮的时间及方向
    private void ChangePeriodAndVector() {
        MovePeriod = UnityEngine.Random.Range(5, 10);
        // The integer overload gives -1, 0 or 1. At 0, normalized is zero, so the cloud stays
        // still for that period.
        MoveVector = new Vector3(0, UnityEngine.Random.Range(-1, 2), 0);
    }

    // 判断是否距离太远
    private bool DistanceIsGrowing() {
        // A non-positive dot product means the cloud is heading away from its origin or standing
        // still.
        if(Vector3.Dot(OriginPos - transform.position, MoveVector) > 0) {
            return false;
        }
        return true;
    }

    // 漂浮控制
    private void CloudMove() {
        //向目标点移动
        transform.position = transform.position + MoveVector.normalized * MoveSpeed * Time.deltaTime;
        
        // 防止走偏
        float t = 10f;
        while((Vector3.Distance(transform.position, OriginPos) > MaxDistance) && DistanceIsGrowing()) {
            ChangePeriodAndVector();
            // Each pass lowers t by the same deltaTime, so rerolls stop after about 10 / deltaTime
            // tries, roughly 600 at 60 frames per second.
            t -= Time.deltaTime;
            if(t < 0) {
                break;
            }
        }
    }
}
