/*
 * Swaps the sprite of an emote instance so a Music emote looks animated. Music has to be called
 * once per frame of the effect, and it only works on objects whose expressionName is Music. Each
 * call flips between the two music sprites. The ExpressionType enum below names the emote kinds
 * that ExpressionAndAction matches against.
 */
using UnityEngine;

public class Expression : MonoBehaviour
{
    [Header("初始位置")]
    public Vector3 OriginLocalPos;

    [Header("表情符号的名字")]
    public ExpressionType expressionName;

    //音乐的精灵 ---> 用以创造流动的音符效果
    [SerializeField]
    protected Sprite Music1;
    [SerializeField]
    protected Sprite Music2;

    //表示当前精灵是 Music1 或 Music2
    protected Sprite Current;

    /// <summary>
    /// Current starts null, so the first call shows Music1 and the next one shows Music2. Any other
    /// expressionName only logs an error and leaves the sprite as it was.
    /// </summary>
    public void Music()
    {
        if (this.expressionName.Equals(ExpressionType.Music))
        {
            if (this.Current == this.Music1)
            {
                this.GetComponent<SpriteRenderer>().sprite = this.Music2;
                this.Current = this.Music2;
            }
            else
            {
                this.GetComponent<SpriteRenderer>().sprite = this.Music1;
                this.Current = this.Music1;
            }
        }
        else
        {
            Debug.LogError("MUsicSpriteWrong");
        }
    }
}

public enum ExpressionType
{
    ExclamatoryMark,
    FlashLight,
    Chains,
    Music,
    Sweat
}
