using UnityEngine;

/// <summary>
/// No caller here; the method is private and parameterless, which fits being fired by an animation
/// event to remove the curtain once it has played.
/// </summary>
public class BlackCurtainAni : MonoBehaviour
{
    private void DestroyItself()
    {
        Destroy(gameObject);
    }
}
