using UnityEngine;

public class Quanquan : MonoBehaviour
{
    void Update()
    {
        // Rotates 3 degrees per frame, so the spin speed depends on frame rate.
        transform.Rotate(Vector3.forward * 3);
    }

    /// <summary>
    /// Called by an animation event when the clip ends.
    /// </summary>
    void DestroyItself()
    {
        Destroy(gameObject);
    }

}
