/*
 * Moves this object by coroutines: it eases toward a target, eases back to the stored OriginalPos,
 * or shakes around OriginalPos. Callers start these with StartCoroutine and may yield on them.
 * Instance is set by the first CameraControl to wake, and later ones do not replace it.
 */
using System.Collections;
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public static CameraControl Instance;
    [Tooltip("摄像机移动速度")]
    [SerializeField]
    protected float smooth;
    [Tooltip("摄像机初始位置")]
    [SerializeField]
    protected Vector3 OriginalPos;

    //摄像机震动
    float shakeAmount = 0.7f;
    float decreaseFactor = 1.0f;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    #region 摄像机移动控制
    public IEnumerator CameraMove(Vector3 TargetPosition)
    {
        // The lerp factor deltaTime * smooth covers a fixed share of the remaining distance each
        // frame; for example, smooth 5 at 60 fps closes about 8 %. It stops within 0.05 of the
        // target without snapping, unlike MoveBackToOrigin.
        while (Vector3.Distance(this.transform.position, TargetPosition) > 0.05f)
        {
            this.transform.position = Vector3.Lerp(this.transform.position, TargetPosition,
                                                   Time.deltaTime * smooth);
            yield return null;
        }
    }
    #endregion

    public IEnumerator MoveBackToOrigin()
    {
        while (Vector3.Distance(this.transform.position, OriginalPos) > 0.05f)
        {
            this.transform.position = Vector3.Lerp(this.transform.position, OriginalPos,
                                                   Time.deltaTime * smooth);
            yield return null;
        }
        transform.position = OriginalPos;
    }


    //摄像机震动方法
    public IEnumerator CameraShake()
    {
        // Lasts about 0.5 s when decreaseFactor is 1. Each frame jumps to a random point within
        // 0.7 of OriginalPos rather than of the current position.
        float shake = 0.5f;
        while (shake > 0)
        {
            transform.position = OriginalPos + (Vector3)Random.insideUnitCircle * shakeAmount;
            shake -= Time.deltaTime * decreaseFactor;
            yield return null;
        }
    }
}
