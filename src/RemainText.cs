using UnityEngine;

public class RemainText : MonoBehaviour
{   
    /// <summary>
    /// Called by an animation event when the clip ends.
    /// </summary>
    void DestroyItself()
    {
        Destroy(gameObject);
    }
}
