using UnityEngine;

/// <summary>
/// Removes the curtain once it has played: an animation event calls DestroyItself when the clip
/// ends.
/// </summary>
public class BlackCurtainAni : MonoBehaviour
{
    private void DestroyItself()
    {
        Destroy(gameObject);
    }
}
