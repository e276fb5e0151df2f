/*
 * Moves one tower segment up 0.1 units every frame while the static isStop is false. The static
 * speed and the 30-unit downward offset used by ChangePos are shared by all segments.
 */
using UnityEngine;

public class Tower : MonoBehaviour
{
    public int order;

    public static Vector3 DeltaDistance = new Vector3(0, -30, 0);
    public static float TowerMoveSpeed = 0.1f;
    public static bool isStop = false;

    private Vector3 MoveVector;
    private void Update()
    {
        if (!isStop)
        {
            TowerMove();
        }    
    }

    void TowerMove()
    {
        transform.position += TowerMoveSpeed * Vector3.up;
    }

    public void ChangePos(Vector3 position)
    {
        transform.position = position + DeltaDistance;
    }
}
