/*
 * Makes the object hop: it starts upward at 5 units per second and rises about 0.83 units under a
 * downward acceleration of 15. Once it is falling and back within 10·deltaTime of its starting
 * local position, it is launched again.
 */
using UnityEngine;

// 菜单场景鼠标闪光
public class MenuCursor : MonoBehaviour
{
    private Vector3 CurrentVector;
    private Vector3 originLocalPos;
    private Vector3 OriginVector = new Vector3 (0, 5f, 0);
    private float accelation;
    
    private void Start() {
        CurrentVector = OriginVector;
        originLocalPos = transform.localPosition;
        accelation = 15f;
    }
    private void Update() {
        Move();
    }

    // 闪光后下坠过程控制
    private void Move() {
        // 运动
        transform.position = transform.position + CurrentVector * Time.deltaTime;
        // 加速度控制
        CurrentVector = CurrentVector + accelation * Vector3.down * Time.deltaTime;
        // 回到原点
        if(CurrentVector.y < 0 && Vector3.Distance(transform.localPosition, originLocalPos) < 10f * Time.deltaTime) {
            CurrentVector = OriginVector;
        }
    }
}
