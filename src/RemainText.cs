using UnityEngine;

public class RemainText : MonoBehaviour
{   
    /// <summary>
    /// Not referenced here; its name fits an animation event.
    /// </summary>
    void DestroyItself()
    {
        Destroy(gameObject);
    }
}
